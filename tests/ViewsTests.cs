/*
 * Tests drive the Create Views dialog and the Views tree branch through a Session, checking that
 * built views list their matching sites, persist across a restart, reject duplicate names, and
 * match by their statement rules. Each dialog test registers handlers per form type on Dialogs,
 * fires the menu action that opens the dialog, then pumps messages so the handlers and the tree
 * refresh finish before asserting. The theory builds statements directly and evaluates them
 * through DataBase.UpdateViews without any dialog.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DalleRex.BrowseControl;
using DalleRex.DataBaseLibrary;
using DalleRex.DataBaseLibrary.DynamicGroups;
using Xunit;

namespace BrowseControl.Tests
{
    /// <summary>
    /// The Create Views dialog, the Views branch, and the rules views match sites by.
    /// </summary>
    public class ViewsTests
    {
        /// <summary>
        /// Controls holds only direct children, so this returns just the top-level editors in
        /// display order; child editors live inside their parent's pnlChildren and are left out.
        /// </summary>
        private static StatementEditor[] Editors(CreateViews f)
        {
            return Ui.Find<FlowLayoutPanel>(f, "pnlStatements").Controls.OfType<StatementEditor>().ToArray();
        }

        [Fact]
        public void CreateViewsAddsConditionsAndTheBranchShowsTheMatchingSites()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                using (Dialogs d = new Dialogs().On<CreateViews>(f =>
                {
                    Ui.Find<Button>(f, "btnNewView").PerformClick();
                    Assert.Equal("View 1", Ui.Find<TextBox>(f, "txtName").Text);
                    StatementEditor root = Editors(f)[0];
                    Ui.Find<ComboBox>(root, "cmbField").SelectedItem = Field.GetField(FieldType.Logger);
                    // The Logger field offers exactly two operations, unlike fields such as
                    // SiteName that also allow GreaterThan.
                    Assert.Equal(2, Ui.Find<ComboBox>(root, "cmbOperation").Items.Count);
                    // Logger criteria come from a list, so the value is chosen by SelectedValue
                    // rather than typed.
                    Ui.Find<ComboBox>(root, "cmbCriteria").SelectedValue = "DeltaSeries";
                    Ui.Find<Button>(f, "btnAdd").PerformClick();
                    StatementEditor second = Editors(f)[1];
                    // Joining with Or makes the view match DeltaSeries loggers plus any site named
                    // inlet; the expected pair of sites follows from that union.
                    Ui.Find<ComboBox>(second, "cmbAndOr").SelectedValue = BasicOperationType.Or;
                    Ui.Find<TextBox>(second, "txtCriteria").Text = "inlet";
                    Ui.Find<Button>(f, "btnOK").PerformClick();
                }))
                {
                    s.MenuClick("Views");
                    Ui.Pump();
                    // The new view is listed ahead of the existing 'XiLog sites' view in the
                    // branch.
                    Assert.Equal(new[] { "View 1", "XiLog sites" }, Session.Texts(s.Node("Views")));
                    // Sorted because the order of site nodes under a view is not what is being
                    // checked.
                    Assert.Equal(new[] { "Hilltop", "Inlet" }, Session.Texts(s.Node("Views", "View 1")).OrderBy(t => t).ToArray());
                    // After a restart the view must still produce its two sites, which shows it
                    // was saved and not just kept in memory.
                    s.Restart();
                    Assert.Equal(2, Session.Texts(s.Node("Views", "View 1")).Length);
                }
            });
        }

        [Fact]
        public void ConditionsSwitchedToLoggerFromGreaterThanTakeTheFamilyList()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                using (Dialogs d = new Dialogs().On<CreateViews>(f =>
                {
                    Ui.Find<Button>(f, "btnNewView").PerformClick();
                    StatementEditor root = Editors(f)[0];
                    // Starting from GreaterThan checks that switching the field to Logger
                    // afterwards still swaps in the criteria list.
                    Ui.Get<ComboBox>(root, "cmbOperation").SelectedItem = Operation.GetOperation(OperationType.GreaterThan, false);
                    Ui.Get<Button>(root, "btnAddChild").PerformClick();
                    StatementEditor child = Ui.Get<FlowLayoutPanel>(root, "pnlChildren").Controls.OfType<StatementEditor>().Single();
                    // The root and its child are both switched, so the family list must appear in
                    // nested editors as well as top-level ones.
                    foreach (StatementEditor editor in new[] { root, child })
                    {
                        Ui.Get<ComboBox>(editor, "cmbField").SelectedItem = Field.GetField(FieldType.Logger);
                        Assert.True(Ui.Get<ComboBox>(editor, "cmbCriteria").Visible);
                        Ui.Get<ComboBox>(editor, "cmbOperation").SelectedItem = Operation.GetOperation(OperationType.Equal, false);
                    }
                    Ui.Get<ComboBox>(root, "cmbCriteria").SelectedValue = "XiLog";
                    Ui.Get<ComboBox>(child, "cmbCriteria").SelectedValue = "DeltaSeries";
                    // XiLog Or DeltaSeries gives the same two sites as the first test, matching
                    // the last theory row.
                    Ui.Get<ComboBox>(child, "cmbAndOr").SelectedValue = BasicOperationType.Or;
                    Ui.Find<Button>(f, "btnOK").PerformClick();
                }))
                {
                    s.MenuClick("Views");
                    Ui.Pump();
                    Assert.Equal(new[] { "Hilltop", "Inlet" }, Session.Texts(s.Node("Views", "View 1")).OrderBy(t => t).ToArray());
                }
            });
        }

        [Fact]
        public void DuplicateNamesKeepTheDialogOpenAndCancelChangesNothing()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                using (Dialogs d = new Dialogs().On<CreateViews>(f =>
                {
                    Ui.Find<Button>(f, "btnNewView").PerformClick();
                    Ui.Find<TextBox>(f, "txtName").Text = "XiLog sites";
                    Ui.Find<Button>(f, "btnOK").PerformClick();
                    // The duplicate-name message box has closed, yet the form is still visible, so
                    // OK did not accept the views.
                    Assert.True(f.Visible);
                    Ui.Find<Button>(f, "btnRemove").PerformClick();
                    Ui.Find<Button>(f, "btnRemove").PerformClick();
                    // The branch still showing only 'XiLog sites' afterwards proves Cancel
                    // discards the removals made above.
                    Ui.Find<Button>(f, "btnCancel").PerformClick();
                }).On<Valmebex.Utilities.ListMsgBox>(m =>
                {
                    Assert.Equal(new object[] { "More than one view is named 'XiLog sites'. Each view must have a unique name." },
                        Ui.Find<ListBox>(m, "lstMessages").Items.Cast<object>().ToArray());
                    // Closing the box hands control back to the CreateViews handler.
                    m.Close();
                }))
                {
                    s.ContextMenuClick(s.Node("Views"), "Edit Views");
                    Ui.Pump();
                    Assert.Equal(new[] { "XiLog sites" }, Session.Texts(s.Node("Views")));
                }
            });
        }

        /// <summary>
        /// The view's matches by the rules: children join their parent first, then the right-hand
        /// statements join in order; negation, GreaterThan and Date.
        /// </summary>
        [Theory]
        [InlineData("Hilltop,Inlet", "Logger|Equal|False|XiLog;Or|SiteName|Equal|False|Hilltop")]
        [InlineData("Hilltop,Total", "SiteName|Equal|True|Inlet")]
        [InlineData("", "Logger|Equal|False|XiLog;And|SiteName|Equal|False|Hilltop;Or|SiteName|Equal|False|Nowhere")]
        [InlineData("Hilltop", "Logger|Equal|False|XiLog;Or|SiteName|Equal|False|Hilltop;And|Logger|Equal|False|DeltaSeries")]
        [InlineData("Total", "SiteName|GreaterThan|False|Inlet")]
        [InlineData("Hilltop,Inlet,Total", "Date|Equal|False|2026-12-01")]
        [InlineData("", "Date|GreaterThan|False|2026-12-01")]
        [InlineData("Inlet", "Date|GreaterThan|False|2026-11-30;Child And|Logger|Equal|False|XiLog")]
        [InlineData("Hilltop,Inlet", "Logger|Equal|False|XiLog;Child Or|Logger|Equal|False|DeltaSeries")]
        public void ViewsMatchByTheirStatements(string matches, string statements)
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                {
                    Statement root = null;
                    // Each part reads 'join|Field|Operation|Negated|Criteria', the first part
                    // having no join; the last four fields are indexed from the end, so both the
                    // four-field and five-field forms parse the same way.
                    foreach (string part in statements.Split(';'))
                    {
                        string[] p = part.Split('|');
                        Statement statement = new Statement(Field.GetField((FieldType)System.Enum.Parse(typeof(FieldType), p[p.Length - 4])),
                            Operation.GetOperation((OperationType)System.Enum.Parse(typeof(OperationType), p[p.Length - 3]), bool.Parse(p[p.Length - 2])), p[p.Length - 1]);
                        if (root == null)
                            root = statement;
                        else
                        {
                            // A part starting with 'Child' joins as a child of the root, otherwise
                            // as a right-hand statement.
                            root.AndAlso(statement, p[0].StartsWith("Child"));
                            List<StatementOperation> list = p[0].StartsWith("Child") ? root.ChildStatements : root.RightHandStatements;
                            // The last entry of the chosen list is the one just added, and its
                            // join is set to Or or And from the suffix.
                            list.Last().BasicOperation = p[0].EndsWith("Or") ? BasicOperationType.Or : BasicOperationType.And;
                        }
                    }
                    DynamicGroup view = new DynamicGroup("Test") { Statement = root };
                    s.DataBase.UpdateViews(new List<DynamicGroup> { view });
                    // Sites are Hilltop (DeltaSeries), Inlet (XiLog) and Total, as the rows imply;
                    // e.g. 'XiLog Or Hilltop And DeltaSeries' evaluates left to right: (Inlet,
                    // Hilltop) And DeltaSeries leaves Hilltop. An empty expected string means no
                    // site matched.
                    Assert.Equal(matches, string.Join(",", view.MatchingSites.Select(site => site.Name).OrderBy(n => n)));
                }
            });
        }
    }
}
