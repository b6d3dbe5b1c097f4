/*
 * Checks that edits made from the toolbar, the context menu, the Delete key and the Database menu
 * change the tree, and, after Restart, the saved file. Toolbar buttons are pressed by position,
 * using the constants below, on the node clicked just before. Dialogs supplies the answers to the
 * confirmations in the order given.
 */
using System.Linq;
using System.Windows.Forms;
using DalleRex.CommonData;
using Xunit;

namespace BrowseControl.Tests
{
    /// <summary>
    /// Add, remove, delete and rename, in the tree and in the file.
    /// </summary>
    public class DatabaseEditTests
    {
        /// <summary>
        /// These are the positions passed to ToolBarClick for the add and remove buttons.
        /// </summary>
        private const int AddGroup = 7, RemoveGroup = 8, AddSubGroup = 10, RemoveSubGroup = 11, RemoveSite = 14, RemoveLoggingFunction = 16;

        [Fact]
        public void AddGroupAndSubGroupTakeTheFirstFreeNameAndPersist()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                {
                    // Database is clicked before each press so both groups go to the root. They
                    // take Group1 and then Group2, and sort ahead of North and South.
                    s.Click(s.Node("Database"));
                    s.ToolBarClick(AddGroup);
                    s.Click(s.Node("Database"));
                    s.ToolBarClick(AddGroup);
                    Assert.Equal(new[] { "Group1", "Group2", "North", "South" }, Session.Texts(s.Node("Database")));
                    s.Click(s.Node("Database", "Group2"));
                    // A subgroup added to an empty group takes SubGroup1.
                    s.ToolBarClick(AddSubGroup);
                    Assert.Equal(new[] { "SubGroup1" }, Session.Texts(s.Node("Database", "Group2")));
                    s.Restart();
                    Assert.NotNull(s.Node("Database", "Group2", "SubGroup1"));
                    Assert.NotNull(s.Node("Database", "Group1"));
                }
            });
        }

        [Fact]
        public void ToolbarRemoveConfirmsAndRefusesTheWrongKindOfNode()
        {
            Ui.Run(() =>
            {
                // The six answers pair in turn with: the refusal for South, removing South,
                // cancelling the removal of Hills, removing Hills, removing Flow and removing
                // Inlet.
                using (Session s = new Session())
                using (Dialogs d = new Dialogs(DialogResult.OK, DialogResult.OK, DialogResult.Cancel, DialogResult.OK, DialogResult.OK, DialogResult.OK))
                {
                    s.Click(s.Node("Database", "South"));
                    // South is a group, so Remove SubGroup refuses it.
                    s.ToolBarClick(RemoveSubGroup);
                    Assert.Equal("Unable to remove South node", d.Messages.Last());
                    s.ToolBarClick(RemoveGroup);
                    Assert.Null(s.Node("Database", "South"));
                    s.Click(s.Node("Database", "North", "Hills"));
                    s.ToolBarClick(RemoveSubGroup);
                    Assert.NotNull(s.Node("Database", "North", "Hills"));
                    // The first Remove SubGroup was cancelled and left Hills in place; this press
                    // removes it together with its site Hilltop.
                    s.ToolBarClick(RemoveSubGroup);
                    s.Click(s.Node("Database", "North", "Inlet", "Flow"));
                    s.ToolBarClick(RemoveLoggingFunction);
                    s.Click(s.Node("Database", "North", "Inlet"));
                    s.ToolBarClick(RemoveSite);
                    Assert.Empty(Session.Texts(s.Node("Database", "North")));
                    s.Restart();
                    // After Restart only North is left, and it is still empty, so each removal
                    // reached the file.
                    Assert.Equal(new[] { "North" }, Session.Texts(s.Node("Database")));
                    Assert.Empty(Session.Texts(s.Node("Database", "North")));
                }
            });
        }

        [Fact]
        public void DeleteFromContextMenuKeyAndDatabaseMenuConfirmsFirst()
        {
            Ui.Run(() =>
            {
                // Cancel answers the context menu Delete, so South stays. OK answers the Delete
                // key, which acts on South as the selected node.
                using (Session s = new Session())
                using (Dialogs d = new Dialogs(DialogResult.Cancel, DialogResult.OK))
                {
                    s.ContextMenuClick(s.Node("Database", "South"), "Delete");
                    Assert.NotNull(s.Node("Database", "South"));
                    Ui.Call(s.Browser, "trvBrowse_KeyUp", s.Tree, new KeyEventArgs(Keys.Delete));
                    Assert.Null(s.Node("Database", "South"));
                    s.Click(s.Node("Database", "North", "Inlet"));
                    s.MenuClick("Delete");
                    // Both prompts for South are worded alike, while the Database menu's prompt
                    // for Inlet is worded differently.
                    Assert.Equal(new[] { "Deletion of South - are you sure?", "Deletion of South - are you sure?", "Confirm deletion of Inlet from the database" }, d.Messages);
                    Assert.Null(s.Node("Database", "North", "Inlet"));
                    // Deleting Inlet also empties the XiLog sites view, where Inlet was the only
                    // site.
                    Assert.Empty(Session.Texts(s.Node("Views", "XiLog sites")));
                }
            });
        }

        [Fact]
        public void DeleteOfASiteNamesItsDerivedChildrenAndKeepsASiteWithAVirtualSite()
        {
            // The database text is edited so that Inlet has Hilltop as its virtual site.
            string xml = Session.Database.Replace("FileName='Inlet.setup.xml' SiteName='Inlet' HasVirtualSite='false' VirtualSiteName=''",
                "FileName='Inlet.virtual.setup.xml' SiteName='Inlet' HasVirtualSite='true' VirtualSiteName='Hilltop'");
            Ui.Run(() =>
            {
                using (Session s = new Session(xml))
                using (Dialogs d = new Dialogs(DialogResult.OK, DialogResult.OK, DialogResult.Cancel))
                {
                    s.ContextMenuClick(s.Node("Database", "North", "Inlet"), "Delete");
                    // The second message refuses the deletion and names Hilltop, and Inlet stays
                    // in the tree.
                    Assert.Equal("The associated site Hilltop must be removed first.", d.Messages[1]);
                    Assert.NotNull(s.Node("Database", "North", "Inlet"));
                }
            });
        }

        [Fact]
        public void RenameFollowsEveryNodeOfTheObjectAndRefusesIllegalNames()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                using (Dialogs d = new Dialogs(DialogResult.OK, DialogResult.Yes))
                {
                    TreeNode inlet = s.Node("Database", "North", "Inlet");
                    // Rename puts the node into label editing. EditLabel is then called as the
                    // tree's label-edit handler with the proposed names.
                    s.ContextMenuClick(inlet, "Rename");
                    Assert.True(inlet.IsEditing);
                    NodeLabelEditEventArgs bad = new NodeLabelEditEventArgs(inlet, "In/let");
                    Ui.Call(s.Browser, "EditLabel", s.Tree, bad);
                    // A name with a slash is refused: the edit is cancelled and the message lists
                    // every character that is not allowed.
                    Assert.True(bad.CancelEdit);
                    Assert.Equal("The name contains illegal characters. A name cannot contain any of the following: \\/:*?\"<>|@,!", d.Messages[0]);
                    Ui.Call(s.Browser, "EditLabel", s.Tree, new NodeLabelEditEventArgs(inlet, "Intake"));
                    // After Pump, the good name shows on the site node, on its node under the view
                    // and on the shadow node under Total, which reads Inlet.
                    Ui.Pump();
                    Assert.Equal("Intake", inlet.Text);
                    Assert.Equal(new[] { "Intake" }, Session.Texts(s.Node("Views", "XiLog sites")));
                    Assert.Contains("Intake", Session.Texts(s.Node("Database", "South", "Total")));
                    s.Restart();
                    Assert.NotNull(s.Node("Database", "North", "Intake"));
                    // The derived site still reads the renamed source.
                    Assert.Contains("Intake", Session.Texts(s.Node("Database", "South", "Total")));
                }
            });
        }
    }
}
