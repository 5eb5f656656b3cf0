/*
 * Checks, without any server, how the plugin's assembly registers with the action catalog. It
 * confirms that the assembly holds exactly one action and checks that action's tag, its 64
 * activities and their order, and the error codes it declares. It also checks that every activity
 * can describe a step that gives nothing but its id and a session.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMate.Core;
using AutoMate.Core.Actions;
using AutoMate.Plugins;
using AutoMate.Plugins.SharePoint.Actions;
using Xunit;

namespace Tests
{
    public class RegistrationTests
    {
        [Fact]
        public void ActionLoadsWithItsActivitiesInOrderAndDeclaresEachErrorCodeOnce()
        {
            var action = ActionCatalog.Load(typeof(SharePointAction).Assembly).Single();
            Assert.Equal("amsharepoint", action.Tag);

            var activities = action.GetActivities();
            Assert.Equal(64, activities.Count);
            Assert.Equal("create_session", activities[0].Attribute.Id);
            Assert.Equal("remove_from_role", activities.Last().Attribute.Id);
            // Finding 64 distinct ids among 64 activities means no two activities share an id.
            Assert.Equal(64, activities.Select(a => a.Attribute.Id).Distinct().Count());
            Assert.All(activities, a => Assert.Same(typeof(SharePointAction), a.Attribute.BelongsTo));

            var errors = new List<AutoMateException>();
            action.DeclareExceptions(errors);
            var codes = errors.OfType<ActivityException>().Select(e => e.Code).ToList();
            // The first check needs every SharePointError value to be declared. The second forbids
            // declaring any code twice.
            Assert.Equal(System.Enum.GetValues(typeof(SharePointError)).Length, codes.Distinct().Count());
            Assert.Equal(codes.Count, codes.Distinct().Count());
            Assert.Contains(errors, e => e is MissingRequiredParameterException);
        }

        [Fact]
        public void EveryActivityDescribesADefaultStep()
        {
            var action = ActionCatalog.Load(typeof(SharePointAction).Assembly).Single();
            var runner = new TaskRunner(action);
            foreach (var activity in action.GetActivities())
            {
                // The step carries only the activity id and a session, so Describe must cope with
                // every other parameter being absent.
                var step = AmlParam.Parse($"<AMSHAREPOINT ACTIVITY=\"{activity.Attribute.Id}\" SESSION=\"S\" />");
                Assert.False(string.IsNullOrWhiteSpace(runner.Describe(step).Description), activity.Attribute.Id);
            }
        }
    }
}
