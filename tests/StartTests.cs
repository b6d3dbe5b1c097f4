/*
 * Checks what the program shows just after start on the standard session file: the tree, the
 * derived site's shadow nodes, which toolbar buttons are enabled, and the Database menu. Also
 * checks that Select in the New Site dialog, with no type chosen, sends nothing. That second test
 * clicks with the external xdotool program, so it needs a display that tool can reach.
 */
using System.Linq;
using DalleRex.BrowseControl;
using System.Windows.Forms;
using Xunit;

namespace BrowseControl.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsViewsAboveTheDatabaseWithItsObjectsToolbarAndMenu()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                {
                    Assert.Equal(new[] { "Views", "Database" }, s.Tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
                    Assert.Equal(new[] { "XiLog sites" }, Session.Texts(s.Node("Views")));
                    Assert.Equal(new[] { "Inlet" }, Session.Texts(s.Node("Views", "XiLog sites")));
                    Assert.Equal(new[] { "North", "South" }, Session.Texts(s.Node("Database")));
                    Assert.NotNull(s.Node("Database", "North", "Hills", "Hilltop", "Flow"));
                    TreeNode inlet = s.Node("Database", "North", "Inlet");
                    Assert.Contains("Events", Session.Texts(inlet));
                    // The derived site shows its sources as shadow nodes, and each source shows it.
                    Assert.Equal(new[] { "Hilltop", "Inlet", "Flow" }, Session.Texts(s.Node("Database", "South", "Total")));
                    Assert.Contains("Total", Session.Texts(inlet));
                    // The derived site Total's node uses image 9.
                    Assert.Equal(9, s.Node("Database", "South", "Total").ImageIndex);
                    Assert.Equal(17, s.ToolBar.Items.Count);
                    s.Click(s.Node("Database"));
                    // Only enabled buttons among items 7 to 16 are counted. With the Database node
                    // clicked, those are 7 and 13; with a site clicked, only 14.
                    Assert.Equal(new[] { 7, 13 }, Enumerable.Range(7, 10).Where(i => s.ToolBar.Items[i].Enabled && s.ToolBar.Items[i] is ToolStripButton));
                    s.Click(inlet);
                    Assert.Equal(new[] { 14 }, Enumerable.Range(7, 10).Where(i => s.ToolBar.Items[i].Enabled && s.ToolBar.Items[i] is ToolStripButton));
                    MenuItem menu = s.Host.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Database");
                    Assert.Equal(new[] { "Delete Site", "Bulk Delete", "Rename Site", "Bulk Move", "Views", "-", "Format Data Type" },
                        menu.MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray());
                    Assert.Empty(s.Host.Log);
                }
            });
        }

        [Fact]
        public void SelectWithNoTypeChosenSendsNothing()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                using (Dialogs d = new Dialogs())
                {
                    // New Site -> Select with no type chosen, then Cancel, pressed as a user presses them.
                    s.Click(s.Node("Database", "North"));
                    // Item 13, clicked with the group North selected, opens the NewSite form.
                    s.ToolBarClick(13);
                    NewSite newSite = Application.OpenForms.OfType<NewSite>().Single();
                    Button select = Ui.Get<Button>(newSite, "buttonSelect"), cancel = Ui.Get<Button>(newSite, "buttonCancel");
                    System.Drawing.Point centre = select.PointToScreen(new System.Drawing.Point(select.Width / 2, select.Height / 2));
                    System.Drawing.Point centre2 = cancel.PointToScreen(new System.Drawing.Point(cancel.Width / 2, cancel.Height / 2));
                    // xdotool moves to and clicks Select, then Cancel, at their screen centres, so
                    // the form's own handlers run as they would for a user.
                    System.Diagnostics.Process.Start("xdotool", string.Format("mousemove {0} {1} click 1 mousemove {2} {3} click 1", centre.X, centre.Y, centre2.X, centre2.Y)).WaitForExit();
                    // Pumps up to 100 times, each Pump sleeping 20 times 5 ms, until the form has
                    // closed.
                    for (int i = 0; i < 100 && Application.OpenForms.OfType<NewSite>().Any(); i++)
                        Ui.Pump();
                    Assert.Empty(Application.OpenForms.OfType<NewSite>());
                    Assert.Empty(d.Messages);
                    Assert.Empty(s.Host.Log);
                }
            });
        }
    }
}
