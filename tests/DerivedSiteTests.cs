/*
 * Builds derived sites through the editor form and checks the nodes drawn for them and the values
 * they compute. A derived site adds up its sources, each times its factor. With Inlet/Flow at 2
 * and 3 and Hilltop/Flow at 1 and 1.5, a site over both reads 3 and 4.5. Its node holds a shadow
 * node for each source site, and each source holds one for the derived site. Edits, deletions and
 * source updates re-save the derived data.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DalleRex.BrowseControl;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using Valmebex.DerivedSite;
using Xunit;

namespace BrowseControl.Tests
{
    /// <summary>
    /// Derived sites created, edited, drawn with shadow nodes, and re-saved from their sources.
    /// </summary>
    public class DerivedSiteTests
    {
        /// <summary>
        /// These are the two sample times written by the source-update test, fifteen minutes apart.
        /// </summary>
        private static readonly DateTime T0 = new DateTime(2026, 12, 1, 0, 0, 0), T1 = T0.AddMinutes(15);

        /// <summary>
        /// Reads the values logged for the logging function at path, in the order the data holds
        /// them.
        /// </summary>
        private static double[] Values(Session s, params string[] path)
        {
            return s.DataBase.GetLoggedData((PWObject)s.Node(path).Tag).Data.Values.ToArray();
        }

        /// <summary>
        /// Ticks the named sources in the open editor, names the site and presses OK.
        /// </summary>
        private static void Edit(string name, params string[] sources)
        {
            // Single fails the test unless exactly one editor is open.
            DerivedSiteView view = Application.OpenForms.OfType<DerivedSiteView>().Single();
            CheckedListBox list = Ui.Find<CheckedListBox>(view, "lstSources");
            // Every item is set, not only the named ones, so a source no longer named is unticked.
            // Items read as site / function.
            for (int i = 0; i < list.Items.Count; i++)
                list.SetItemChecked(i, sources.Contains((string)list.Items[i]));
            Ui.Find<TextBox>(view, "txtName").Text = name;
            Ui.Find<Button>(view, "btnOK").PerformClick();
            Ui.Pump();
        }

        [Fact]
        public void CreateAndEditADerivedSiteWithItsShadowNodes()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                {
                    // Create Derived Site on South opens the editor, and the new site is placed
                    // under South.
                    s.ContextMenuClick(s.Node("Database", "South"), "Create Derived Site");
                    Edit("Sum", "Inlet / Flow", "Hilltop / Flow");
                    TreeNode sum = s.Node("Database", "South", "Sum");
                    Assert.Equal(9, sum.ImageIndex);
                    Assert.Equal(new[] { 3, 4.5 }, Values(s, "Database", "South", "Sum", "Flow"));
                    // The derived node lists a shadow node for each source site, Hilltop and
                    // Inlet, before its own Flow function.
                    Assert.Equal(new[] { "Hilltop", "Inlet", "Flow" }, Session.Texts(sum));
                    Assert.Equal(12, sum.Nodes[0].ImageIndex);
                    // Inlet, as a source, gets a shadow node for Sum.
                    Assert.Equal(11, s.Node("Database", "North", "Inlet", "Sum").ImageIndex);

                    s.Click(sum);
                    // Double-clicking the selected derived site reopens its editor.
                    Ui.Call(s.Browser, "trvBrowse_DoubleClick", s.Tree, EventArgs.Empty);
                    Edit("Sum", "Hilltop / Flow");
                    // With Hilltop alone, Sum reads 1 and 1.5.
                    Assert.Equal(new[] { 1, 1.5 }, Values(s, "Database", "South", "Sum", "Flow"));
                    s.Restart();
                    Assert.Equal(new[] { "Hilltop", "Flow" }, Session.Texts(s.Node("Database", "South", "Sum")));
                    // Dropping Inlet as a source also removes Inlet's shadow node for Sum, and
                    // both changes survive Restart.
                    Assert.DoesNotContain("Sum", Session.Texts(s.Node("Database", "North", "Inlet")));

                    // Properties gives it a new source: both nodes follow at once.
                    s.ContextMenuClick(s.Node("Database", "South", "Sum"), "Properties");
                    Edit("Sum", "Inlet / Flow");
                    Assert.Equal(new[] { "Inlet", "Flow" }, Session.Texts(s.Node("Database", "South", "Sum")));
                    Assert.Contains("Sum", Session.Texts(s.Node("Database", "North", "Inlet")));
                    // With Inlet alone, Sum reads 2 and 3.
                    Assert.Equal(new[] { 2.0, 3 }, Values(s, "Database", "South", "Sum", "Flow"));
                }
            });
        }

        [Fact]
        public void AddSiteOffersDerivedSiteAndOpensTheEditor()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                {
                    s.Click(s.Node("Database", "North"));
                    // Button 13 opens the NewSite form, which offers only Derived Site.
                    s.ToolBarClick(13);
                    NewSite newSite = Application.OpenForms.OfType<NewSite>().Single();
                    ListBox types = Ui.Get<ListBox>(newSite, "listBoxSiteTypes");
                    Assert.Equal(new object[] { "Derived Site" }, types.Items.Cast<object>().ToArray());
                    types.SelectedIndex = 0;
                    Ui.Get<Button>(newSite, "buttonSelect").PerformClick();
                    Edit("Copy", "Inlet / Flow");
                    // The copy of Inlet/Flow reads 2 and 3, and NewSite has closed after the
                    // choice.
                    Assert.Equal(new[] { 2.0, 3 }, Values(s, "Database", "North", "Copy", "Flow"));
                    Assert.Empty(Application.OpenForms.OfType<NewSite>());

                    // With the last press on empty tree space there is no place for it: nothing opens.
                    s.ToolBarClick(13);
                    Ui.Call(s.Browser, "trvBrowse_MouseDown", s.Tree, new MouseEventArgs(MouseButtons.Left, 1, 5, s.Tree.ClientSize.Height - 2, 0));
                    newSite = Application.OpenForms.OfType<NewSite>().Single();
                    Ui.Get<ListBox>(newSite, "listBoxSiteTypes").SelectedIndex = 0;
                    Ui.Get<Button>(newSite, "buttonSelect").PerformClick();
                    Ui.Pump();
                    Assert.Empty(Application.OpenForms.OfType<DerivedSiteView>());
                }
            });
        }

        [Fact]
        public void SourceUpdatesReSaveDependantsAndDownloadsWaitForTheDrain()
        {
            // Hilltop's factor is set to -1, so Total reads Inlet minus Hilltop.
            string xml = Session.Database.Replace("<Source Site='Hilltop' Function='Flow' Factor='1' />", "<Source Site='Hilltop' Function='Flow' Factor='-1' />");
            Ui.Run(() =>
            {
                using (Session s = new Session(xml))
                {
                    LoggingFunction inlet = s.DataBase.GetLoggedData((PWObject)s.Node("Database", "North", "Inlet", "Flow").Tag).Clone();
                    // An update with false re-saves Total at once: 10 - 1 = 9 at T0 and 3 - 1.5 =
                    // 1.5 at T1.
                    inlet.Data[T0] = 10;
                    s.DataBase.UpdateLoggingFunction(inlet, false);
                    Assert.Equal(new[] { 9, 1.5 }, Values(s, "Database", "South", "Total", "Flow"));
                    inlet.Data[T1] = 20;
                    // An update with true leaves Total unchanged until CreateDerivedSites re-saves
                    // it, giving 20 - 1.5 = 18.5.
                    s.DataBase.UpdateLoggingFunction(inlet, true);
                    Assert.Equal(new[] { 9, 1.5 }, Values(s, "Database", "South", "Total", "Flow"));
                    s.Browser.CreateDerivedSites();
                    Assert.Equal(new[] { 9, 18.5 }, Values(s, "Database", "South", "Total", "Flow"));

                    // The timer drains the downloads, and again after each drain.
                    Ui.Get<Timer>(s.Browser, "m_CreateDerivedSitesTimer").Interval = 50;
                    foreach (double value in new[] { 30.0, 40 })
                    {
                        inlet.Data[T1] = value;
                        s.DataBase.UpdateLoggingFunction(inlet, true);
                        for (int i = 0; i < 50 && Values(s, "Database", "South", "Total", "Flow")[1] != value - 1.5; i++)
                            Ui.Pump();
                        Assert.Equal(new[] { 9, value - 1.5 }, Values(s, "Database", "South", "Total", "Flow"));
                    }
                }
            });
        }

        [Fact]
        public void RemovingASourceSiteDropsItsLinksAndReSaves()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                using (Dialogs d = new Dialogs(DialogResult.OK))
                {
                    // Deleting Hilltop removes it as a source of Total. Its shadow node goes,
                    // Total reads Inlet alone at 2 and 3, and only Inlet is left in Total's
                    // backward links.
                    s.ContextMenuClick(s.Node("Database", "North", "Hills", "Hilltop"), "Delete");
                    Assert.Equal(new[] { "Inlet", "Flow" }, Session.Texts(s.Node("Database", "South", "Total")));
                    Assert.Equal(new[] { 2.0, 3 }, Values(s, "Database", "South", "Total", "Flow"));
                    PWObject total = (PWObject)s.Node("Database", "South", "Total").Tag;
                    Assert.Equal(new[] { "Inlet" }, total.m_BackwardDerivedSites.Select(p => p.Name));
                }
            });
        }
    }
}
