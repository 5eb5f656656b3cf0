/*
 * Checks the group, user and role-definition steps and the granting and removal of roles at site,
 * list and item scope. Each test runs steps through a runner from the fixture, then inspects the
 * site's groups, role definitions and role assignments through Root from the FarmTests base.
 * NewGroup and WithListItem prepare a group, or a list with one item, in the runner's session, and
 * Roles reduces a scope's assignments to the role names bound to one principal. Group, list and
 * role names differ between tests because all of them act on the fixture's farm.
 */
using System.Linq;
using AutoMate.Core;
using AutoMate.Plugins.SharePoint.Actions;
using SharePointStandIn;
using Xunit;
using static Tests.Steps;

namespace Tests
{
    public class GroupRoleTests : FarmTests
    {
        public GroupRoleTests(SharePointFixture fixture) : base(fixture) { }

        /// <summary>
        /// Looks the new ID up by title, so titles must be unique or Single throws.
        /// </summary>
        private int NewGroup(TaskRunner runner, string title)
        {
            runner.Ok(Step("create_group", $"TITLE=\"{title}\""));
            return Root.Site.Groups.Single(g => g.Title == title).Id;
        }

        /// <summary>
        /// Gathers the role names of every assignment this member has on the scope, in assignment
        /// order; an empty array means none.
        /// </summary>
        private static string[] Roles(Securable scope, Principal member) =>
            scope.RoleAssignments.Where(a => a.Member == member).SelectMany(a => a.RoleDefinitionBindings).Select(r => r.Name).ToArray();

        /// <summary>
        /// The owners group exists before any step runs; the Title column lists each group.
        /// </summary>
        [Fact]
        public void GetGroupsListsTheSitesGroups() =>
            Assert.Contains("Team Site Owners", sp.Open().Ok(Step("get_groups", "RESULTDATASET=\"groups\"")).Column("groups", "Title"));

        [Fact]
        public void CreateGroupGivesTheGroupItsRoleOnTheSite()
        {
            var runner = sp.Open();
            // DESC and ROLETYPE set the description and the one role the group gets on the site.
            runner.Ok(Step("create_group", "TITLE=\"Editors\" DESC=\"Edit things\" ROLETYPE=\"Edit\""));
            var group = Root.Site.Groups.Single(g => g.Title == "Editors");
            Assert.Equal("Edit things", group.Description);
            Assert.Equal(new[] { "Edit" }, Roles(Root, group));
            // Without ROLETYPE the new group gets Read.
            int readers = NewGroup(runner, "Readers");
            Assert.Equal(new[] { "Read" }, Roles(Root, Root.Site.Groups.Single(g => g.Id == readers)));
            // A title already in use is GroupAlreadyExist, and an unknown role name is
            // RoleNotFound.
            runner.Fails(Step("create_group", "TITLE=\"Editors\""), SharePointError.GroupAlreadyExist);
            runner.Fails(Step("create_group", "TITLE=\"Nobody\" ROLETYPE=\"Missing\""), SharePointError.RoleNotFound);
        }

        [Fact]
        public void UpdateGroupChangesWhatTheStepSetsAndAnUnknownIdIsGroupNotFound()
        {
            var runner = sp.Open();
            int id = NewGroup(runner, "Drafts");
            // Only DESC is given, so the title keeps its value.
            runner.Ok(Step("update_group", $"ID=\"{id}\" DESC=\"Final texts\""));
            var group = Root.Site.Groups.Single(g => g.Id == id);
            Assert.Equal(("Drafts", "Final texts"), (group.Title, group.Description));
            runner.Fails(Step("update_group", "ID=\"999\" TITLE=\"x\""), SharePointError.GroupNotFound);
        }

        [Fact]
        public void DeleteGroupRemovesTheGroupAndAnUnknownIdIsGroupNotFound()
        {
            var runner = sp.Open();
            int id = NewGroup(runner, "Old timers");
            runner.Ok(Step("delete_group", $"ID=\"{id}\""));
            Assert.DoesNotContain(Root.Site.Groups, g => g.Id == id);
            // Deleting the same ID again is GroupNotFound.
            runner.Fails(Step("delete_group", $"ID=\"{id}\""), SharePointError.GroupNotFound);
        }

        [Fact]
        public void GetUsersListsTheGroupsMembersAndAnUnknownIdIsGroupNotFound()
        {
            var runner = sp.Open();
            var owners = Root.Site.Groups.Single(g => g.Title == "Team Site Owners");
            // The seeded owners group has exactly one member, listed by LoginName.
            Assert.Equal(new[] { "alice" }, runner.Ok(Step("get_users", $"ID=\"{owners.Id}\" RESULTDATASET=\"users\"")).Column("users", "LoginName"));
            runner.Fails(Step("get_users", "ID=\"999\" RESULTDATASET=\"users\""), SharePointError.GroupNotFound);
        }

        [Fact]
        public void AddUserPutsTheUserIntoTheGroup()
        {
            var runner = sp.Open();
            int id = NewGroup(runner, "Crew");
            runner.Ok(Step("add_user", $"ID=\"{id}\" LOGIN=\"bob\" TITLE=\"Bob\" EMAIL=\"bob@example.com\""));
            // The new group starts empty, so Single finds the one user added, with LOGIN, TITLE
            // and EMAIL stored as given.
            var user = Root.Site.Groups.Single(g => g.Id == id).Users.Single();
            Assert.Equal(("bob", "Bob", "bob@example.com"), (user.LoginName, user.Title, user.Email));
            runner.Fails(Step("add_user", "ID=\"999\" LOGIN=\"bob\" TITLE=\"Bob\""), SharePointError.GroupNotFound);
        }

        [Fact]
        public void RemoveUserTakesTheUserOutByIdEmailOrLogin()
        {
            var runner = sp.Open();
            int id = NewGroup(runner, "Band");
            foreach (var name in new[] { "ann", "ben", "cat" })
                runner.Ok(Step("add_user", $"ID=\"{id}\" LOGIN=\"{name}\" TITLE=\"{name}\" EMAIL=\"{name}@example.com\""));
            var group = Root.Site.Groups.Single(g => g.Id == id);
            // Each of the three users is removed by a different key: the numeric user ID read from
            // the farm, then the e-mail, then the login.
            runner.Ok(Step("remove_user", $"ID=\"{id}\" USERID=\"{group.Users.Single(u => u.LoginName == "ann").Id}\""));
            runner.Ok(Step("remove_user", $"ID=\"{id}\" EMAIL=\"ben@example.com\""));
            runner.Ok(Step("remove_user", $"ID=\"{id}\" LOGIN=\"cat\""));
            Assert.Empty(group.Users);
            // Removing a login that is no longer a member is expected to fail with GroupNotFound.
            runner.Fails(Step("remove_user", $"ID=\"{id}\" LOGIN=\"cat\""), SharePointError.GroupNotFound);
        }

        [Fact]
        public void GetRolesListsTheRoleDefinitions() =>
            Assert.Contains("Contribute", sp.Open().Ok(Step("get_roles", "RESULTDATASET=\"roles\"")).Column("roles", "Name"));

        [Fact]
        public void CreateRoleGivesTheRoleThePermissionsTheStepNames()
        {
            var runner = sp.Open();
            // Permission names match regardless of case and of spaces after commas; each sets one
            // bit of BasePermissions, so three names give the three-bit mask below.
            runner.Ok(Step("create_role", "NAME=\"Auditor\" DESC=\"Reads\" PERMISSIONS=\"view_list_items, Open,view_pages\" ORDER=\"300\""));
            var role = Root.Site.RoleDefinitions.Single(r => r.Name == "Auditor");
            Assert.Equal(("Reads", 300, 1UL | 1UL << 16 | 1UL << 17), (role.Description, role.Order, role.BasePermissions));
            // A second role with the same name is RoleAlreadyExist.
            runner.Fails(Step("create_role", "NAME=\"Auditor\" PERMISSIONS=\"open\""), SharePointError.RoleAlreadyExist);
        }

        [Fact]
        public void UpdateRoleChangesWhatTheStepSetsAndAnUnknownRoleIsRoleNotFound()
        {
            var runner = sp.Open();
            runner.Ok(Step("create_role", "NAME=\"Clerk\" DESC=\"Files\" PERMISSIONS=\"open\" ORDER=\"310\""));
            // Description and order are not given and keep their values; the mask becomes the bits
            // of the two names, open keeping the bit it had before.
            runner.Ok(Step("update_role", "NAME=\"Clerk\" NEWNAME=\"Archivist\" PERMISSIONS=\"open,view_versions\""));
            var role = Root.Site.RoleDefinitions.Single(r => r.Name == "Archivist");
            Assert.Equal(("Files", 310, 1UL << 16 | 1UL << 6), (role.Description, role.Order, role.BasePermissions));
            // After the rename the old name no longer resolves.
            runner.Fails(Step("update_role", "NAME=\"Clerk\" DESC=\"x\""), SharePointError.RoleNotFound);
        }

        [Fact]
        public void DeleteRoleRemovesTheRoleAndAnUnknownRoleIsRoleNotFound()
        {
            var runner = sp.Open();
            runner.Ok(Step("create_role", "NAME=\"Temp\" PERMISSIONS=\"open\""));
            runner.Ok(Step("delete_role", "NAME=\"Temp\""));
            Assert.DoesNotContain(Root.Site.RoleDefinitions, r => r.Name == "Temp");
            runner.Fails(Step("delete_role", "NAME=\"Temp\""), SharePointError.RoleNotFound);
        }

        private TaskRunner WithListItem(string list)
        {
            var runner = sp.Open();
            // The item is expected to get ID 1, which the item-scoped steps address.
            runner.Ok(Step("create_list", $"LIST=\"{list}\""));
            runner.Ok(Step("add_listitem", $"LIST=\"{list}\"", "<CellDataConstruct Name=\"Title\" Value=\"One\" />"));
            return runner;
        }

        [Fact]
        public void AddToRoleGrantsTheRoleOnTheSiteAListOrAnItem()
        {
            var runner = WithListItem("Budget");
            int id = NewGroup(runner, "Auditors");
            // Without LIST the grant is on the site, where the group already holds Read from
            // create_group, so Design follows it.
            runner.Ok(Step("add_to_role", $"NAME=\"Design\" ID=\"{id}\""));
            // LOGIN names a user instead of a group ID; BREAKROLE accompanies every list and item
            // grant here.
            runner.Ok(Step("add_to_role", "NAME=\"Contribute\" LIST=\"Budget\" LOGIN=\"dave\" BREAKROLE=\"true\""));
            // With COPYROLES false the item ends with Edit as its only role across all its
            // assignments, as the last check shows.
            runner.Ok(Step("add_to_role", $"NAME=\"Edit\" LIST=\"Budget\" ITEMID=\"1\" ID=\"{id}\" BREAKROLE=\"true\" COPYROLES=\"false\""));
            var group = Root.Site.Groups.Single(g => g.Id == id);
            var list = Root.GetList("Budget");
            Assert.Equal(new[] { "Read", "Design" }, Roles(Root, group));
            Assert.Equal(new[] { "Contribute" }, Roles(list, Root.Site.EnsureUser("dave")));
            Assert.Equal(new[] { "Edit" }, list.GetItem(1).RoleAssignments.SelectMany(a => a.RoleDefinitionBindings).Select(r => r.Name).ToArray());
        }

        [Fact]
        public void AFailedGrantOrRemovalIsNamedByItsScope()
        {
            var runner = WithListItem("Ledger");
            // Each failing step lacks one thing, the role, the list or the item, and the error
            // names that one.
            runner.Fails(Step("add_to_role", "NAME=\"Missing\" LOGIN=\"dave\""), SharePointError.RoleNotFound);
            runner.Fails(Step("add_to_role", "NAME=\"Read\" LIST=\"Nowhere\" LOGIN=\"dave\" BREAKROLE=\"true\""), SharePointError.WrongTitle);
            runner.Fails(Step("add_to_role", "NAME=\"Read\" LIST=\"Ledger\" ITEMID=\"9\" LOGIN=\"dave\" BREAKROLE=\"true\""), SharePointError.ItemNotExist);
            // Removing a login with no assignment on the site is RoleNotFound.
            runner.Fails(Step("remove_from_role", "LOGIN=\"nobody\""), SharePointError.RoleNotFound);
        }

        [Fact]
        public void RemoveFromRoleTakesTheAssignmentOffTheSiteAListOrAnItem()
        {
            var runner = WithListItem("Archive");
            int id = NewGroup(runner, "Keepers");
            runner.Ok(Step("add_to_role", "NAME=\"Read\" LIST=\"Archive\" ITEMID=\"1\" LOGIN=\"erin\" BREAKROLE=\"true\""));
            // Removal takes the same scope attributes as the grant, without a role name.
            runner.Ok(Step("remove_from_role", "LIST=\"Archive\" ITEMID=\"1\" LOGIN=\"erin\""));
            // With only ID, the group's site assignment, the Read from create_group, is removed.
            runner.Ok(Step("remove_from_role", $"ID=\"{id}\""));
            Assert.Empty(Roles(Root.GetList("Archive").GetItem(1), Root.Site.EnsureUser("erin")));
            Assert.Empty(Roles(Root, Root.Site.Groups.Single(g => g.Id == id)));
            // A list-scoped removal for a group with no assignment on that list is expected to
            // fail with WrongTitle.
            runner.Fails(Step("remove_from_role", $"LIST=\"Archive\" ID=\"{id}\""), SharePointError.WrongTitle);
        }
    }
}
