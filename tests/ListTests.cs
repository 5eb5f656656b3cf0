/*
 * Exercises the list, item and view activities against a farm that the whole class shares through
 * the fixture. Each test gets a fresh runner whose session "SP" is already signed in, builds AML
 * with Steps.Step, and checks either the datasets a step fills or the error code it raises. Tests
 * that need a list get it from WithList, which also adds the Amount number column, or from
 * WithView, which adds the view "Big" on top of that. Since every test sees the same farm, each
 * test that creates a list gives it a title no other test in the class uses.
 */
using System.Linq;
using System.Security;
using AutoMate.Plugins.SharePoint.Actions;
using Xunit;
using static Tests.Steps;

namespace Tests
{
    public class ListTests : IClassFixture<SharePointFixture>
    {
        /// <summary>
        /// Column child that adds a Number field named Amount. The field XML is entity-escaped
        /// because it sits inside the SchemaXml attribute value, and AddToDefaultView puts the
        /// column into the list's default view.
        /// </summary>
        private const string AmountColumn = "<ColumnConstruct SchemaXml=\"&lt;Field Type='Number' DisplayName='Amount' Name='Amount' /&gt;\" AddToDefaultView=\"true\" />";
        private readonly SharePointFixture sp;

        public ListTests(SharePointFixture fixture) => sp = fixture;

        /// <summary>
        /// Turns &lt;, &gt;, quotes and &amp; into entities so a CAML query can sit inside a QUERY
        /// attribute value; the step's parser hands the activity the raw query text again.
        /// </summary>
        private static string Caml(string xml) => SecurityElement.Escape(xml);

        /// <summary>
        /// Reads the arguments in pairs as name, value, name, value, so Cells("Title", "A",
        /// "Amount", "5") gives two CellDataConstruct elements. An odd count drops the last name
        /// because Length / 2 rounds down.
        /// </summary>
        private static string Cells(params string[] nameValues) =>
            string.Concat(Enumerable.Range(0, nameValues.Length / 2).Select(i => $"<CellDataConstruct Name=\"{nameValues[2 * i]}\" Value=\"{nameValues[2 * i + 1]}\" />"));

        /// <summary>
        /// Every step here goes through Ok, so a test built on this helper fails at setup if list
        /// creation breaks, not later at its own assertions.
        /// </summary>
        private AutoMate.Core.TaskRunner WithList(string title)
        {
            var runner = sp.Open();
            runner.Ok(Step("create_list", $"LIST=\"{title}\"", AmountColumn));
            return runner;
        }

        [Fact]
        public void GetListsListsTheSitesLists()
        {
            // Relies on the farm already holding a Documents list before any step runs.
            var result = sp.Open().Ok(Step("get_lists", "RESULTDATASET=\"lists\""));
            Assert.Contains("Documents", result.Column("lists", "Title"));
        }

        [Fact]
        public void CreateListMakesTheListWithItsColumnsAndRefusesATitleInUse()
        {
            var runner = WithList("Orders");
            var fields = runner.Ok(Step("describe_list", "LIST=\"Orders\" RESULTDATASET=\"fields\""));
            Assert.Contains("Amount", fields.Column("fields", "ColumnName"));
            // Repeating create_list on a title now in use must be refused with ListAlreadyExist,
            // not make a second list.
            runner.Fails(Step("create_list", "LIST=\"Orders\""), SharePointError.ListAlreadyExist);
        }

        [Fact]
        public void UpdateListRenamesTheListAndChangesItsColumns()
        {
            var runner = WithList("Draft");
            // One step renames the list, sets its description, drops Amount, turns attachments off
            // and adds the Owner text column from the child construct.
            runner.Ok(Step("update_list", "LIST=\"Draft\" NEWTITLE=\"Final\" DESC=\"Kept\" REMOVECOLUMNS=\"Amount\" ENABLEATTACHMENTS=\"no\"",
                "<ColumnConstruct SchemaXml=\"&lt;Field Type='Text' DisplayName='Owner' Name='Owner' /&gt;\" />"));
            var lists = runner.Ok(Step("get_lists", "RESULTDATASET=\"lists\""));
            Assert.Contains("Final", lists.Column("lists", "Title"));
            // Checking that the old title is gone shows the rename replaced the list instead of
            // adding a second one.
            Assert.DoesNotContain("Draft", lists.Column("lists", "Title"));
            var fields = runner.Ok(Step("describe_list", "LIST=\"Final\" RESULTDATASET=\"fields\"")).Column("fields", "ColumnName");
            Assert.Contains("Owner", fields);
            Assert.DoesNotContain("Amount", fields);
        }

        [Fact]
        public void DeleteListRemovesTheListAndAnUnknownTitleIsWrongTitle()
        {
            var runner = WithList("Scratch");
            runner.Ok(Step("delete_list", "LIST=\"Scratch\""));
            Assert.DoesNotContain("Scratch", runner.Ok(Step("get_lists", "RESULTDATASET=\"lists\"")).Column("lists", "Title"));
            // The second delete finds no list, which proves the first took effect; delete_list
            // reports the missing title as WrongTitle.
            runner.Fails(Step("delete_list", "LIST=\"Scratch\""), SharePointError.WrongTitle);
        }

        [Fact]
        public void DescribeListGivesEachColumnWithItsType()
        {
            var result = sp.Open().Ok(Step("describe_list", "LIST=\"Documents\" RESULTDATASET=\"fields\""));
            // Single also asserts that FileLeafRef appears exactly once among the described
            // columns.
            var row = result.Datasets["fields"].Rows.Single(r => (string)r["InternalName"] == "FileLeafRef");
            Assert.False(string.IsNullOrEmpty((string)row["Type"]));
        }

        [Fact]
        public void GetListItemsTakesTheItemsTheQuerySelects()
        {
            var runner = WithList("Sales");
            // The amounts 5, 15 and 25 fall on both sides of the query's threshold of 10.
            foreach (var (title, amount) in new[] { ("A", "5"), ("B", "15"), ("C", "25") })
                runner.Ok(Step("add_listitem", "LIST=\"Sales\"", Cells("Title", title, "Amount", amount)));
            // Gt on Amount keeps B (15) and C (25), and ordering Title descending puts C before B,
            // which is the exact sequence asserted below.
            var query = Caml("<View><Query><Where><Gt><FieldRef Name='Amount'/><Value Type='Number'>10</Value></Gt></Where><OrderBy><FieldRef Name='Title' Ascending='FALSE'/></OrderBy></Query></View>");
            var result = runner.Ok(Step("get_listitems", $"LIST=\"Sales\" QUERY=\"{query}\" RESULTDATASET=\"items\""));
            Assert.Equal(new[] { "C", "B" }, result.Column("items", "Title"));
            // A query that matches nothing must still create the named dataset with zero rows;
            // indexing Datasets["none"] would throw if the step left it out.
            Assert.Empty(runner.Ok(Step("get_listitems", "LIST=\"Sales\" QUERY=\"" + Caml("<View><Query><Where><Eq><FieldRef Name='Title'/><Value Type='Text'>Z</Value></Eq></Where></Query></View>") + "\" RESULTDATASET=\"none\"")).Datasets["none"].Rows);
        }

        [Fact]
        public void AddListItemStoresTheCells()
        {
            var runner = WithList("Notes");
            runner.Ok(Step("add_listitem", "LIST=\"Notes\"", Cells("Title", "First", "Amount", "7")));
            var items = runner.Ok(Step("get_listitems", "LIST=\"Notes\" RESULTDATASET=\"items\""));
            // The cell comes back as the string "7" whatever type it is stored as, because Column
            // passes every value through Convert.ToString.
            Assert.Equal("7", items.Column("items", "Amount").Single());
            // add_listitem reports a missing list as WrongTitle, the same code delete_list uses.
            runner.Fails(Step("add_listitem", "LIST=\"Missing\"", Cells("Title", "x")), SharePointError.WrongTitle);
        }

        [Fact]
        public void UpdateListItemChangesTheItemAndAnUnknownIdIsItemNotExist()
        {
            var runner = WithList("Tasks2");
            runner.Ok(Step("add_listitem", "LIST=\"Tasks2\"", Cells("Title", "Old")));
            // The first item of the new list is addressed as ID 1.
            runner.Ok(Step("update_listitem", "LIST=\"Tasks2\" ID=\"1\"", Cells("Title", "New")));
            Assert.Equal(new[] { "New" }, runner.Ok(Step("get_listitems", "LIST=\"Tasks2\" RESULTDATASET=\"items\"")).Column("items", "Title"));
            // An ID the list never issued is reported as ItemNotExist.
            runner.Fails(Step("update_listitem", "LIST=\"Tasks2\" ID=\"99\"", Cells("Title", "x")), SharePointError.ItemNotExist);
        }

        [Fact]
        public void RemoveListItemRemovesByIdOrByQuery()
        {
            var runner = WithList("Queue");
            foreach (var title in new[] { "keep", "drop1", "drop2", "gone" })
                runner.Ok(Step("add_listitem", "LIST=\"Queue\"", Cells("Title", title)));
            // Items are added in order, so ID 4 is "gone". The BeginsWith query below then removes
            // drop1 and drop2, which leaves only keep.
            runner.Ok(Step("remove_listitem", "LIST=\"Queue\" ID=\"4\""));
            runner.Ok(Step("remove_listitem", "LIST=\"Queue\" QUERY=\"" + Caml("<View><Query><Where><BeginsWith><FieldRef Name='Title'/><Value Type='Text'>drop</Value></BeginsWith></Where></Query></View>") + "\""));
            Assert.Equal(new[] { "keep" }, runner.Ok(Step("get_listitems", "LIST=\"Queue\" RESULTDATASET=\"items\"")).Column("items", "Title"));
        }

        /// <summary>
        /// Builds on WithList and adds the view "Big" showing Title and Amount with a row limit of
        /// 10; the view tests read it back through View.
        /// </summary>
        private AutoMate.Core.TaskRunner WithView(string list)
        {
            var runner = WithList(list);
            runner.Ok(Step("add_view", $"LIST=\"{list}\" VIEW=\"Big\" COLUMNS=\"Title,Amount\" ROWLIMIT=\"10\""));
            return runner;
        }

        /// <summary>
        /// Returns the row of the view with this title, or null when the list has none by that
        /// name, which is how the delete test shows the view is gone.
        /// </summary>
        private static AutoMate.Plugins.Types.DataRow View(AutoMate.Core.TaskRunner runner, string list, string title) =>
            runner.Ok(Step("get_views", $"LIST=\"{list}\" RESULTDATASET=\"views\"")).Datasets["views"].Rows.SingleOrDefault(r => (string)r["Title"] == title);

        [Fact]
        public void GetViewsListsANewListsDefaultView()
        {
            var views = WithList("Plain").Ok(Step("get_views", "LIST=\"Plain\" RESULTDATASET=\"views\"")).Datasets["views"].Rows;
            // A list made without any add_view step has exactly one view, and that view is flagged
            // as the default; Assert.Single fails if there are more.
            Assert.Equal(true, Assert.Single(views)["IsDefaultView"]);
        }

        [Fact]
        public void AddViewAddsTheViewWithItsColumnsAndRowLimit()
        {
            var view = View(WithView("Issues"), "Issues", "Big");
            // RowLimit is compared with the boxed int 10, so the dataset must hold it as an int.
            // ViewFields holds the column names joined by commas.
            Assert.Equal(10, view["RowLimit"]);
            Assert.Equal("Title,Amount", view["ViewFields"]);
        }

        [Fact]
        public void UpdateViewChangesOnlyWhatTheStepSets()
        {
            var runner = WithView("Bugs");
            // The step renames the view, changes its row limit and makes it the default, but gives
            // no COLUMNS, so ViewFields must stay Title,Amount.
            runner.Ok(Step("update_view", "LIST=\"Bugs\" VIEW=\"Big\" NEWVIEW=\"Huge\" ROWLIMIT=\"50\" ISDEFAULT=\"yes\""));
            var view = View(runner, "Bugs", "Huge");
            Assert.Equal(50, view["RowLimit"]);
            Assert.Equal(true, view["IsDefaultView"]);
            Assert.Equal("Title,Amount", view["ViewFields"]);
            // After the rename nothing is called Big, so a step that still names it fails with
            // ViewNotExist.
            runner.Fails(Step("update_view", "LIST=\"Bugs\" VIEW=\"Big\" ROWLIMIT=\"5\""), SharePointError.ViewNotExist);
        }

        [Fact]
        public void DeleteViewRemovesTheViewAndAnUnknownViewIsViewNotExist()
        {
            var runner = WithView("Risks");
            runner.Ok(Step("delete_view", "LIST=\"Risks\" VIEW=\"Big\""));
            Assert.Null(View(runner, "Risks", "Big"));
            // Deleting the same view twice fails on the second call with ViewNotExist.
            runner.Fails(Step("delete_view", "LIST=\"Risks\" VIEW=\"Big\""), SharePointError.ViewNotExist);
        }
    }
}
