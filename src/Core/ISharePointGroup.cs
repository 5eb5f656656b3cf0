/*
 * Group and membership operations that name groups by integer ID. The exception is CreateGroup,
 * which takes only a GroupConstruct. Users are passed as UserConstruct values.
 */
using AutoMate.Plugins.SharePoint.Constructs;
using System.Collections.Generic;

namespace AutoMate.Plugins.SharePoint.Core
{
    public interface ISharePointGroup
    {
        List<GroupConstruct> GetGroups();

        List<UserConstruct> GetUsers(int goupId);

        void CreateGroup(GroupConstruct group);

        void DeleteGroup(int groupId);

        void UpdateGroup(int groupId, GroupConstruct group);

        void AddUserToGroup(int groupId, UserConstruct user);

        void RemoveUserFromGroup(int groupId, UserConstruct user);
    }
}
