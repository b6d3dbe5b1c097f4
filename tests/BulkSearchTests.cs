/*
 * Drives the browser through a Session on the UI thread and checks each result twice: in the live
 * tree, and again after Restart, which reloads from the saved file. Prompts are answered from the
 * DialogResult list given to Dialogs, in the order the steps raise them, and the tests compare the
 * recorded Messages. On<T> fills in a form of that type when it opens. Private handlers such as
 * the drop, hover and key handlers are called directly with hand-built event arguments, so no real
 * mouse or keyboard is needed.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalleRex.BrowseControl;
using DalleRex.CommonData;
using Xunit;

namespace BrowseControl.Tests
{
    /// <summary>
    /// Bulk delete and move, drag and drop, search, refresh, tooltips, expanded state, and
    /// removing a site's phone or serial number.
    /// </summary>
    public class BulkSearchTests
    {
        [Fact]
        public void BulkDeleteRemovesTheTickedObjects()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                using (Dialogs d = new Dialogs(DialogResult.Yes).On<BulkDeleteFrm>(f =>
                {
                    // Ticking select all and then unticking North leaves South as the only ticked
                    // object. OK and the Yes answer then delete South alone.
                    Ui.Get<CheckBox>(f, "m_cbSelectAll").Checked = true;
                    Session.Node(Ui.Get<TreeView>(f, "m_tvItems"), "North").Checked = false;
                    Ui.Get<Button>(f, "m_btnOK").PerformClick();
                }))
                {
                    s.MenuClick("Bulk Delete");
                    Assert.Equal(new[] { "North" }, Session.Texts(s.Node("Database")));
                    // The same check after Restart shows the deletion reached the file, not only
                    // the tree.
                    s.Restart();
                    Assert.Equal(new[] { "North" }, Session.Texts(s.Node("Database")));
                }
            });
        }

        [Fact]
        public void BulkMoveChecksTicksAndDestinationBeforeMoving()
        {
            Ui.Run(() =>
            {
                // The four answers match the four messages asserted below: OK for each of the
                // three refusals, then Yes to the confirmation.
                using (Session s = new Session())
                using (Dialogs d = new Dialogs(DialogResult.OK, DialogResult.OK, DialogResult.OK, DialogResult.Yes).On<BulkMoveFrm>(f =>
                {
                    Button ok = Ui.Get<Button>(f, "m_btnOK");
                    TreeView items = Ui.Get<TreeView>(f, "m_tvItems");
                    TreeView destination = Ui.Get<TreeView>(f, "m_tvDestination");
                    // Pressing OK with nothing ticked gives the first refusal.
                    ok.PerformClick();
                    Session.Node(items, "North", "Inlet").Checked = true;
                    // With Inlet ticked but no destination chosen, OK gives the second refusal.
                    ok.PerformClick();
                    Session.Node(items, "South").Checked = true;
                    // Ticking South and also choosing it as destination gives the third refusal,
                    // since the destination may not be among the items moved.
                    destination.SelectedNode = Session.Node(destination, "Database", "South");
                    ok.PerformClick();
                    // Unticking South leaves only Inlet ticked, so this press reaches the
                    // confirmation and Inlet moves under South.
                    Session.Node(items, "South").Checked = false;
                    ok.PerformClick();
                }))
                {
                    s.MenuClick("Bulk Move");
                    Assert.Equal(new[] { "Please select the items to move.", "Please select a destination.",
                        "The destination is one of the items selected to move. Please select another destination.", "Are you sure you want to move the selected items to the selected destination?" }, d.Messages);
                    Assert.NotNull(s.Node("Database", "South", "Inlet"));
                    s.Restart();
                    Assert.NotNull(s.Node("Database", "South", "Inlet"));
                }
            });
        }

        [Fact]
        public void DragAndDropMovesSitesOutsideViewsAndCopiesHandheldStructures()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                {
                    // DragEventArgs takes screen coordinates, so a point five pixels into the
                    // South node and halfway down its height is converted with PointToScreen.
                    Rectangle south = s.Node("Database", "South").Bounds;
                    Point at = s.Tree.PointToScreen(new Point(south.X + 5, south.Y + south.Height / 2));
                    PWObject hilltop = (PWObject)s.Node("Database", "North", "Hills", "Hilltop").Tag;
                    // The PWObject is put in under its full type name as the data format, and the
                    // Move effect moves Hilltop from Hills to South.
                    Ui.Call(s.Browser, "trvBrowse_DragDrop", s.Tree, new DragEventArgs(new DataObject("DalleRex.CommonData.PWObject", hilltop), 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.Move));
                    Assert.NotNull(s.Node("Database", "South", "Hilltop"));

                    Rectangle view = s.Node("Views", "XiLog sites").Bounds;
                    Point onView = s.Tree.PointToScreen(new Point(view.X + 5, view.Y + view.Height / 2));
                    // Dropping on a node under Views does not move Hilltop, so it stays under
                    // South.
                    Ui.Call(s.Browser, "trvBrowse_DragDrop", s.Tree, new DragEventArgs(new DataObject("DalleRex.CommonData.PWObject", hilltop), 0, onView.X, onView.Y, DragDropEffects.Move, DragDropEffects.Move));
                    Assert.NotNull(s.Node("Database", "South", "Hilltop"));

                    // The bounds of South are read again because the earlier move can shift the
                    // rows of the tree.
                    south = s.Node("Database", "South").Bounds;
                    at = s.Tree.PointToScreen(new Point(south.X + 5, south.Y + south.Height / 2));
                    // A PDAPWObject is put in under DataObject's own type format with the Copy
                    // effect. It is copied as a new group named Handheld, holding its child Meter,
                    // and the check comes after Ui.Pump.
                    PDAPWObject handheld = new PDAPWObject(ObjectType.Group, "Handheld");
                    handheld.Children.Add(new PDAPWObject(ObjectType.Sites, "Meter"));
                    Ui.Call(s.Browser, "trvBrowse_DragDrop", s.Tree, new DragEventArgs(new DataObject(handheld), 0, at.X, at.Y, DragDropEffects.Copy, DragDropEffects.Copy));
                    Ui.Pump();
                    Assert.Equal(new[] { "Meter" }, Session.Texts(s.Node("Database", "South", "Handheld")));
                    s.Restart();
                    Assert.NotNull(s.Node("Database", "South", "Handheld", "Meter"));
                    Assert.NotNull(s.Node("Database", "South", "Hilltop"));

                    // Empty space below the last node targets the root.
                    Point below = s.Tree.PointToScreen(new Point(5, s.Tree.ClientSize.Height - 2));
                    hilltop = (PWObject)s.Node("Database", "South", "Hilltop").Tag;
                    Ui.Call(s.Browser, "trvBrowse_DragDrop", s.Tree, new DragEventArgs(new DataObject("DalleRex.CommonData.PWObject", hilltop), 0, below.X, below.Y, DragDropEffects.Move, DragDropEffects.Move));
                    // Dropping below the last node moves Hilltop out of South to directly under
                    // Database.
                    Assert.NotNull(s.Node("Database", "Hilltop"));
                }
            });
        }

        [Fact]
        public void SearchWalksTheMatchesBothWaysAndKeepsItsHistory()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                using (Dialogs d = new Dialogs())
                {
                    // The search handlers are called with the combo box as sender. The first call,
                    // made with empty text, only gives the prompt.
                    ToolStripComboBox combo = Ui.Get<ToolStripComboBox>(s.Browser, "m_objcomboSearch");
                    Ui.Call(s.Browser, "btnSearch_Click", combo, null);
                    Assert.Equal("Please type the text to search for.", d.Messages.Last());
                    combo.Text = "flow";
                    // Enter in the combo box starts the search as the Search button does. The
                    // matches are walked in tree order: Hills/Hilltop/Flow, then Inlet/Flow, then
                    // South/Total/Flow.
                    Ui.Call(s.Browser, "comboSearch_KeyPressed", combo, new KeyPressEventArgs('\r'));
                    Assert.Same(s.Node("Database", "North", "Hills", "Hilltop", "Flow"), s.Tree.SelectedNode);
                    Ui.Call(s.Browser, "btnFindNext_Click", combo, null);
                    Assert.Same(s.Node("Database", "North", "Inlet", "Flow"), s.Tree.SelectedNode);
                    Ui.Call(s.Browser, "btnFindNext_Click", combo, null);
                    Assert.Same(s.Node("Database", "South", "Total", "Flow"), s.Tree.SelectedNode);
                    // A Find Next past the last of the three matches gives the all-found message.
                    Ui.Call(s.Browser, "btnFindNext_Click", combo, null);
                    Assert.Equal("All matches with flow have been found.", d.Messages.Last());
                    Ui.Call(s.Browser, "btnFindPrevious_Click", combo, null);
                    Assert.Same(s.Node("Database", "North", "Inlet", "Flow"), s.Tree.SelectedNode);
                    Ui.Call(s.Browser, "btnFindPrevious_Click", combo, null);
                    Assert.Same(s.Node("Database", "North", "Hills", "Hilltop", "Flow"), s.Tree.SelectedNode);
                    // Find Previous from the first match adds a third message, after the prompt
                    // and the all-found message; its text is not checked.
                    Ui.Call(s.Browser, "btnFindPrevious_Click", combo, null);
                    Assert.Equal(3, d.Messages.Count);
                    // Find Previous from a node outside the matches, then from a match, steps back.
                    Ui.Call(s.Browser, "btnFindNext_Click", combo, null);
                    Ui.Call(s.Browser, "btnFindNext_Click", combo, null);
                    s.Tree.SelectedNode = s.Node("Database", "North");
                    Ui.Call(s.Browser, "btnFindPrevious_Click", combo, null);
                    s.Tree.SelectedNode = s.Node("Database", "North", "Inlet", "Flow");
                    Ui.Call(s.Browser, "btnFindPrevious_Click", combo, null);
                    Assert.Same(s.Node("Database", "North", "Hills", "Hilltop", "Flow"), s.Tree.SelectedNode);
                    // A search with no match gives its message.
                    combo.Text = "zzz";
                    Ui.Call(s.Browser, "btnSearch_Click", combo, null);
                    Assert.Equal("Unable to find a match for zzz - please re-type.", d.Messages.Last());
                    // The history file holds only flow: neither the empty search nor zzz was
                    // saved.
                    Assert.Equal(new[] { "flow" }, File.ReadAllLines(Path.Combine(s.Folder, "xunit.console", "browsesearch.txt")));
                    s.Restart();
                    // After Restart the combo box is filled again from that history.
                    Assert.Equal(new object[] { "flow" }, Ui.Get<ToolStripComboBox>(s.Browser, "m_objcomboSearch").Items.Cast<object>().ToArray());
                }
            });
        }

        [Fact]
        public void RefreshTooltipsAndExpandedStateFollowTheObjects()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                {
                    // Collapse and TreeNode.Remove change only the tree, not the database, so
                    // Refresh has to bring Inlet back.
                    s.Node("Database", "North").Collapse();
                    s.Node("Views", "XiLog sites").Collapse();
                    s.Node("Database", "North", "Inlet").Remove();
                    // Refresh stands between the two separators, and a click redraws the tree.
                    ToolStripItem refresh = s.ToolBar.Items[5];
                    Assert.Equal("Refresh Database", refresh.ToolTipText);
                    // InRange places Refresh's left edge between the right edge of item 4 and the
                    // left edge of item 6 less Refresh's own width, so the whole button lies
                    // between them.
                    Assert.InRange(refresh.Bounds.X, s.ToolBar.Items[4].Bounds.Right, s.ToolBar.Items[6].Bounds.Left - refresh.Width);
                    refresh.PerformClick();
                    TreeNode inlet = s.Node("Database", "North", "Inlet");
                    // Hovering over a site sets its tooltip: the type, then the serial number and
                    // the phone number, each on its own line.
                    Ui.Call(s.Browser, "m_objBrowseControl_NodeMouseHover", s.Tree, new TreeNodeMouseHoverEventArgs(inlet));
                    Assert.Equal("XiLog\nSerial number: XL-1\nPhone number: 0123", inlet.ToolTipText);
                    Ui.Call(s.Browser, "m_objBrowseControl_NodeMouseHover", s.Tree, new TreeNodeMouseHoverEventArgs(s.Node("Database")));
                    // For the database node, the tooltip is the database file's path.
                    Assert.Equal(s.FilePath, s.Node("Database").ToolTipText);
                    s.Restart();
                    // After Restart, North and the view come back collapsed and South comes back
                    // expanded, so each node's expanded state outlives the session.
                    Assert.False(s.Node("Database", "North").IsExpanded);
                    Assert.True(s.Node("Database", "South").IsExpanded);
                    Assert.False(s.Node("Views", "XiLog sites").IsExpanded);
                }
            });
        }

        [Fact]
        public void RemovePhoneAndSerialNumberClearTheConfigAndTooltip()
        {
            Ui.Run(() =>
            {
                // Cancel refuses the first removal, so 0123 stays in the file. The two OK answers
                // confirm removing the phone number and then the serial number.
                using (Session s = new Session())
                using (Dialogs d = new Dialogs(DialogResult.Cancel, DialogResult.OK, DialogResult.OK))
                {
                    TreeNode inlet = s.Node("Database", "North", "Inlet");
                    s.ContextMenuClick(inlet, "Remove Phone Number");
                    Assert.Contains("0123", s.FileText);
                    s.ContextMenuClick(inlet, "Remove Phone Number");
                    s.ContextMenuClick(inlet, "Remove Serial Number");
                    Ui.Pump();
                    // With both numbers gone, the tooltip keeps only the type, and the file keeps
                    // both attributes as empty strings.
                    Assert.Equal("XiLog", inlet.ToolTipText);
                    Assert.Contains("PhoneNumber=\"\" SerialNumber=\"\"", s.FileText);
                }
            });
        }
    }
}
