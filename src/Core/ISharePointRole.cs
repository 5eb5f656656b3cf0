/*
 * Role operations that name roles by string, with UpdateRole taking the current name plus a
 * RoleConstruct. Adding and removing a permission each take one PermissionConstruct.
 */
using AutoMate.Plugins.SharePoint.Constructs;
using System.Collections.Generic;

namespace AutoMate.Plugins.SharePoint.Core
{
    public interface ISharePointRole
    {
        List<RoleConstruct> GetRoles();

        void CreateRole(RoleConstruct role);

        void DeleteRole(string roleName);

        void UpdateRole(string roleName, RoleConstruct role);

        void AddPermission(PermissionConstruct permissionConstruct);

        void RemovePermission(PermissionConstruct permissionConstruct);
    }
}
