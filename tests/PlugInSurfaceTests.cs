/*
 * Tests how the browse control behaves toward other plug-ins in the same host: double clicks
 * forwarded as showsstest, context items that plug-ins contribute, databases they offer as extra
 * tabs, and commands sent to it under the name BrowseWindow. Each test runs on the shared UI
 * thread through Ui.Run and opens a Session on a freshly written database file. Fake plug-ins join
 * the host in one of two ways: through LoadPlugIns after start, or through StartWith, which loads
 * them ahead of the browser. Answers are read back as the PlugCmd copies the host collects. The
 * host's Log, which holds entries such as "No plug-in Phocus.sms for showsstest" when a command
 * finds no receiver, is mostly expected to stay empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DalleRex.BrowseControl;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using Host;
using Xunit;

namespace BrowseControl.Tests
{
    /// <summary>
    /// The browser as other plug-ins meet it through the host: the double click, their context
    /// items and databases, and the commands they send it.
    /// </summary>
    public class PlugInSurfaceTests
    {
        /// <summary>
        /// Another plug-in: records the commands it gets, answers through OnExec and offers the
        /// context items Items makes, new ones each time as the host asks.
        /// </summary>
        class FakePlugIn : IPlugBI
        {
            /// <summary>
            /// Every command Exec has received, in arrival order; ArgsOf filters it by command
            /// name.
            /// </summary>
            public readonly List<PlugCmd> Received = new List<PlugCmd>();
            /// <summary>
            /// Decides what Exec returns. The default false declines every command, and a test can
            /// replace it to set ArgOut and answer.
            /// </summary>
            public Func<PlugCmd, bool> OnExec = c => false;
            /// <summary>
            /// Called again on each ContextMenuItems request, so a lambda that builds new items
            /// gives each menu its own objects. The default null offers none.
            /// </summary>
            public Func<PWContextMenuItem[]> Items = () => null;
            /// <summary>
            /// Runs when the host calls Init, so a test can send commands from inside the plug-in's
            /// start-up.
            /// </summary>
            public Action OnInit = () => { };

            public FakePlugIn(string id) { PlugID = id; }

            /// <summary>
            /// ArgIn of each received command whose Cmd equals cmd exactly, oldest first; empty
            /// when none matched.
            /// </summary>
            public object[] ArgsOf(string cmd) { return Received.Where(c => c.Cmd == cmd).Select(c => c.ArgIn).ToArray(); }

            public string PlugID { get; private set; }
            public string Name { get { return PlugID; } }
            public string Version { get { return "1"; } }
            public IHostBI Host { get; set; }
            public bool Exec(PlugCmd c) { Received.Add(c); return OnExec(c); }
            public bool Support(string strAction) { return false; }
            public void Init() { OnInit(); }
            public void Term() { }
            public IPlugInForm CreateForm(int id, object data) { return null; }
            public PWStatusBarPanel[] StatusBarPanels { get { return null; } }
            public PWToolBar[] ToolBars { get { return null; } }
            public PWMenuItem[] MenuItems { get { return null; } }
            public PWContextMenuItem[] ContextMenuItems(string family, PWObject o) { return Items(); }
            public PWTabPage[] PropertyPages { get { return null; } }
            public void ApplyProperties(object sender, PlugInPropertiesEventArgs e) { }
        }

        /// <summary>
        /// A database another plug-in offers. The browser is expected to show its Name as a tab
        /// title, and GetDatabases builds a single new TreeView on each call.
        /// </summary>
        class FakeDatabase : IPlugInDatabase
        {
            public string Name { get { return "Remote"; } }
            public Control[] GetDatabases() { return new Control[] { new TreeView() }; }
        }

        /// <summary>
        /// The double-click handler is given only the tree and empty EventArgs, so the node is
        /// first made the clicked and selected one through Session.Click.
        /// </summary>
        private static void DoubleClick(Session s, TreeNode node)
        {
            s.Click(node);
            Ui.Call(s.Browser, "trvBrowse_DoubleClick", s.Tree, EventArgs.Empty);
        }

        /// <summary>
        /// Restarts the session's program as Program.Start does, with the plug-in loaded together
        /// with the browser, ahead of it.
        /// </summary>
        private static void StartWith(Session s, IPlugBI first)
        {
            // The old host is closed and disposed first, leaving only the new one open over the
            // same database file.
            s.Host.Close();
            s.Host.Dispose();
            s.Host = new HostForm(new DataBase(s.FilePath));
            s.Browser = new DalleRex.BrowseControl.BrowseControl();
            // Order matters: first is passed to LoadPlugIns ahead of the browser, and PostInitAll
            // runs only once both are loaded.
            s.Host.LoadPlugIns(first, s.Browser);
            s.Host.PostInitAll();
            s.Host.Show();
            Ui.Pump();
        }

        /// <summary>
        /// Loads a fake plug-in named Other into the running host, after the browser, for tests
        /// that only need something to send commands.
        /// </summary>
        private static FakePlugIn Other(Session s)
        {
            FakePlugIn other = new FakePlugIn("Other");
            s.Host.LoadPlugIns(other);
            return other;
        }

        /// <summary>
        /// Sends the command to the browser as the plug-in would, and returns the answered copy.
        /// </summary>
        private static PlugCmd Ask(IPlugBI from, string cmd, object arg)
        {
            ArrayList answers;
            // ExecuteReturn must report success, and Single fails unless exactly one answer came
            // back.
            Assert.True(from.Host.ExecuteReturn(new PlugCmd(from, "BrowseWindow", cmd, arg), out answers));
            return answers.Cast<PlugCmd>().Single();
        }

        /// <summary>
        /// A 16x16 icon of one colour, so a test can tell where it ended up by sampling a single
        /// pixel.
        /// </summary>
        private static Icon Solid(Color colour)
        {
            using (Bitmap bitmap = new Bitmap(16, 16))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(colour);
                return Icon.FromHandle(bitmap.GetHicon());
            }
        }

        /// <summary>
        /// The pixel at (8, 8), the middle of a 16x16 image, as an ARGB int so it compares directly
        /// with Color.ToArgb.
        /// </summary>
        private static int Centre(ImageList list, int index)
        {
            return ((Bitmap)list.Images[index]).GetPixel(8, 8).ToArgb();
        }

        /// <summary>
        /// Inlet holds logging functions, so double-clicking it sends showsstest. Before Phocus.sms
        /// is loaded, the host logs that nothing took the command. The Empty site added later holds
        /// no data, and double-clicking it sends nothing, so sms sees Inlet only once and the log
        /// keeps its first entry alone.
        /// </summary>
        [Fact]
        public void DoubleClickOnASiteWithLoggingFunctionsAsksPhocusSmsToShowIt()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                {
                    TreeNode inlet = s.Node("Database", "North", "Inlet");
                    DoubleClick(s, inlet);
                    Assert.Equal(new object[] { "No plug-in Phocus.sms for showsstest" }, s.Host.Log.Cast<object>());
                    FakePlugIn sms = new FakePlugIn("Phocus.sms");
                    s.Host.LoadPlugIns(sms);
                    DoubleClick(s, inlet);
                    // Added straight through the database after start; the pump lets the tree show
                    // the new node before it is looked up.
                    s.DataBase.AddPWObject("Empty", ObjectType.Sites, (PWObject)s.Node("Database", "North").Tag);
                    Ui.Pump();
                    DoubleClick(s, s.Node("Database", "North", "Empty"));
                    Assert.Equal(new[] { inlet.Tag }, sms.ArgsOf("showsstest"));
                    Assert.Single(s.Host.Log);
                }
            });
        }

        [Fact]
        public void PlugInContextItemsShowOnTheirTypesAndHandTheClickedObjectOn()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                using (Dialogs d = new Dialogs())
                {
                    List<EventArgs> clicks = new List<EventArgs>();
                    FakePlugIn viewer = new FakePlugIn("Viewer");
                    Func<string, ObjectType, bool, PWContextMenuItem> item = (text, type, old) =>
                    {
                        PWContextMenuItem i = new PWContextMenuItem(text, type, viewer) { OldStyleTrigger = old };
                        i.Click = (sender, e) => clicks.Add(e);
                        return i;
                    };
                    // Two site items that differ only in OldStyleTrigger, plus one declared for
                    // the combined flags LoggingFunctions | Group.
                    viewer.Items = () => new[] { item("Show", ObjectType.Sites, false), item("Old show", ObjectType.Sites, true),
                        item("Group chart", ObjectType.LoggingFunctions | ObjectType.Group, false) };
                    s.Host.LoadPlugIns(viewer);
                    TreeNode inlet = s.Node("Database", "North", "Inlet");
                    PWObject north = (PWObject)s.Node("Database", "North").Tag;

                    // On the group North, only Group chart of the three is offered; the site items
                    // are left off.
                    Assert.Equal(new[] { "Group chart" }, s.ContextMenu(s.Node("Database", "North")).Intersect(new[] { "Show", "Old show", "Group chart" }));
                    // On a site, both site items head the menu in the order the plug-in returned
                    // them.
                    Assert.Equal(new[] { "Show", "Old show" }, s.ContextMenu(inlet).Take(2));
                    // A new-style item reaches its Click with PWContextMenuClickedEventArgs
                    // carrying the clicked node's object, and no sentpwobject command is sent.
                    s.ContextMenuClick(inlet, "Show");
                    Assert.Same(inlet.Tag, Assert.IsType<PWContextMenuClickedEventArgs>(clicks.Single()).PWObject);
                    Assert.Empty(viewer.ArgsOf("sentpwobject"));
                    // The old-style item also reaches Click, and in addition sends the plug-in
                    // sentpwobject with the object as ArgIn.
                    s.ContextMenuClick(inlet, "Old show");
                    Assert.Equal(2, clicks.Count);
                    Assert.Equal(new[] { inlet.Tag }, viewer.ArgsOf("sentpwobject"));
                    Assert.Empty(s.Host.Log);

                    // An item is refused on an object holding none of the data it declares.
                    s.DataBase.AddPWObject("Empty", ObjectType.Group, north.Parent);
                    Ui.Pump();
                    // Empty is a new group straight under the root, so it holds no logging
                    // functions for Group chart to use.
                    s.ContextMenuClick(s.Node("Database", "Empty"), "Group chart");
                    // The refusal is a message box whose text is the object's name, a newline,
                    // then the reason; Dialogs records and answers it, and the click count stays
                    // at 2.
                    Assert.Equal(new[] { "Empty\nNo suitable data found" }, d.Messages);
                    Assert.Equal(2, clicks.Count);
                }
            });
        }

        /// <summary>
        /// With no plug-in offering a database, the tree sits directly in the browser and the tab
        /// control is hidden. After a restart with Remote, which answers GetPlugInDatabase, the
        /// tree moves to the first tab and Remote gets another.
        /// </summary>
        [Fact]
        public void OtherPlugInsDatabasesBecomeTabsAndOnlyTheFirstTabHasTheToolbar()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                {
                    Assert.Same(s.Browser, s.Tree.Parent);
                    Assert.False(Ui.Get<TabControl>(s.Browser, "m_tabControl").Visible);

                    FakePlugIn remote = new FakePlugIn("Remote");
                    // Answers only GetPlugInDatabase, by setting ArgOut to the database; every
                    // other command is declined.
                    remote.OnExec = c =>
                    {
                        if (c.Cmd != "GetPlugInDatabase")
                            return false;
                        c.ArgOut = new FakeDatabase();
                        return true;
                    };
                    StartWith(s, remote);
                    TabControl tabs = Ui.Get<TabControl>(s.Browser, "m_tabControl");
                    Assert.True(tabs.Visible);
                    Assert.Equal("Remote", tabs.TabPages.Cast<TabPage>().Single(p => p != s.Tree.Parent).Text);
                    Assert.Same(tabs.TabPages[0], s.Tree.Parent);
                    // The toolbar follows the selected tab: it is disabled on the Remote tab and
                    // enabled again back on the first.
                    tabs.SelectedIndex = 1;
                    Assert.False(s.ToolBar.Enabled);
                    tabs.SelectedIndex = 0;
                    Assert.True(s.ToolBar.Enabled);
                    // The browser's own tree is still populated after the restart.
                    Assert.NotNull(s.Node("Database", "North", "Inlet"));
                }
            });
        }

        [Fact]
        public void ImageAndSortCommandsChangeWhatTheBrowserShows()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                {
                    FakePlugIn other = Other(s);
                    // getpwimages answers with the very ImageList the browser keeps in
                    // imgBrowseList, not a copy.
                    ImageList images = (ImageList)Ask(other, "getpwimages", null).ArgOut;
                    Assert.Same(Ui.Get<ImageList>(s.Browser, "imgBrowseList"), images);

                    // changesorttype goes through Execute, which reports true, and the browser
                    // keeps the new sort type in m_eSortType.
                    Assert.True(other.Host.Execute(new PlugCmd(other, "BrowseWindow", "changesorttype", DataBase.NodeSortType.Type)));
                    Assert.Equal(DataBase.NodeSortType.Type, Ui.Get<DataBase.NodeSortType>(s.Browser, "m_eSortType"));

                    TreeNode inlet = s.Node("Database", "North", "Inlet");
                    // seterrorobject sets both the normal and the selected image of that object's
                    // node to index 7.
                    Ask(other, "seterrorobject", inlet.Tag);
                    Assert.Equal(7, inlet.ImageIndex);
                    Assert.Equal(7, inlet.SelectedImageIndex);
                    Assert.Empty(s.Host.Log);
                }
            });
        }

        [Fact]
        public void CommandsSentBeforeTheToolbarIsReadChangeItsImagesButtonsAndMenu()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                using (Dialogs d = new Dialogs(DialogResult.OK))
                {
                    FakePlugIn first = new FakePlugIn("First");
                    // The commands are sent from the plug-in's Init. Because StartWith loads this
                    // plug-in ahead of the browser, they arrive before the browser's toolbar is
                    // read.
                    first.OnInit = () =>
                    {
                        // changesiteicon takes a list holding one icon;
                        // changeloggingfunctiondetails takes a name and then an icon.
                        Ask(first, "changesiteicon", new ArrayList { Solid(Color.Green) });
                        Ask(first, "changeloggingfunctiondetails", new ArrayList { "Meter", Solid(Color.Blue) });
                        Ask(first, "hideaddsiteicon", null);
                        Ask(first, "hideformatdatamenu", null);
                    };
                    StartWith(s, first);
                    ImageList images = Ui.Get<ImageList>(s.Browser, "imgBrowseList");
                    // Browse images 3 and 4 now hold the site and logging-function icons.
                    Assert.Equal(Color.Green.ToArgb(), Centre(images, 3));
                    Assert.Equal(Color.Blue.ToArgb(), Centre(images, 4));

                    // The toolbar's site and logging-function images, each with its delete variant.
                    ImageList toolImages = s.ToolBar.ImageList;
                    // In the toolbar images, 4 and 6 are the new icons. Image 5, the site's delete
                    // variant, must match Delete.ico at mark, which is the first fully opaque
                    // pixel of that icon at 16x16, scanned row by row.
                    Assert.Equal(Color.Green.ToArgb(), Centre(toolImages, 4));
                    Assert.Equal(Color.Blue.ToArgb(), Centre(toolImages, 6));
                    Bitmap delete = new Icon(new Icon(typeof(DalleRex.BrowseControl.BrowseControl).Assembly.GetManifestResourceStream("BrowseControl.Delete.ico")), 16, 16).ToBitmap();
                    Point mark = Enumerable.Range(0, 256).Select(i => new Point(i % 16, i / 16)).First(p => delete.GetPixel(p.X, p.Y).A == 255);
                    Assert.Equal(delete.GetPixel(mark.X, mark.Y).ToArgb(), ((Bitmap)toolImages.Images[5]).GetPixel(mark.X, mark.Y).ToArgb());
                    // The tooltip of item 16 uses the name given with the icon, Meter.
                    Assert.Equal("Delete Meter", s.ToolBar.Items[16].ToolTipText);

                    // Compared with the default menu checked in StartTests, the separator and
                    // Format Data Type are gone, and Delete and Rename lose the word Site.
                    MenuItem menu = s.Host.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Database");
                    Assert.Equal(new[] { "Delete", "Bulk Delete", "Rename", "Bulk Move", "Views" },
                        menu.MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray());

                    // Add Site is hidden in its place; Delete Site still removes a site.
                    Assert.Equal(17, s.ToolBar.Items.Count);
                    // Add Site at 13 is hidden through Available, so the other items keep their
                    // positions. Dialogs answers OK to any message box the delete raises.
                    Assert.False(s.ToolBar.Items[13].Available);
                    Assert.True(s.ToolBar.Items[14].Available);
                    s.Click(s.Node("Database", "North", "Inlet"));
                    s.ToolBarClick(14);
                    Assert.Null(s.Node("Database", "North", "Inlet"));

                    Assert.Empty(s.Host.Log);
                }
            });
        }

        [Fact]
        public void QueryCommandsAnswerTheObjectsAndTheirData()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                {
                    FakePlugIn other = Other(s);
                    TreeNode flow = s.Node("Database", "North", "Inlet", "Flow");
                    // findpwobject takes a site name and then a function name. It answers the
                    // object followed by its LoggingFunction, whose values 2 and 3 come from the
                    // session file.
                    ArrayList found = (ArrayList)Ask(other, "findpwobject", new ArrayList { "Inlet", "Flow" }).ArgOut;
                    Assert.Same(flow.Tag, found[0]);
                    Assert.Equal(new[] { 2.0, 3.0 }, Assert.IsType<LoggingFunction>(found[1]).Data.Values);
                    // For a function the site does not have, only the site object comes back.
                    found = (ArrayList)Ask(other, "findpwobject", new ArrayList { "Inlet", "Pressure" }).ArgOut;
                    Assert.Equal(new[] { s.Node("Database", "North", "Inlet").Tag }, found.Cast<object>());

                    s.Click(flow);
                    // getselectedpwobject answers the selected object paired with its
                    // LoggingFunction.
                    ArrayList selected = (ArrayList)Ask(other, "getselectedpwobject", null).ArgOut;
                    Assert.Same(flow.Tag, selected[0]);
                    Assert.Same(flow.Tag, ((LoggingFunction)selected[1]).PWObject);

                    s.Click(s.Node("Database", "North"));
                    // getselectedloggeddata on the group North answers an object and data pair for
                    // each logging function below it, here Inlet's Flow and Hilltop's Flow under
                    // Hills. The objects are ordered by parent so the check does not depend on the
                    // answer order.
                    ArrayList logged = (ArrayList)Ask(other, "getselectedloggeddata", null).ArgOut;
                    Assert.Equal(new[] { flow.Tag, s.Node("Database", "North", "Hills", "Hilltop", "Flow").Tag },
                        logged.Cast<object>().Where((o, i) => i % 2 == 0).OrderBy(o => ((PWObject)o).Parent.Name == "Inlet" ? 0 : 1));
                    Assert.All(logged.Cast<object>().Where((o, i) => i % 2 == 1), o => Assert.IsType<LoggingFunction>(o));

                    Assert.Equal("Derived Site", Ask(other, "newsiteavailable", null).ArgOut);
                    ArrayList none;
                    // An unknown command gets false with an empty answer list, and nothing is
                    // logged for it.
                    Assert.False(other.Host.ExecuteReturn(new PlugCmd(other, "BrowseWindow", "nosuchcommand", null), out none));
                    Assert.Empty(none);
                    Assert.Empty(s.Host.Log);
                }
            });
        }

        [Fact]
        public void SupportAndCreateForm()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                {
                    IPlugBI browser = s.Browser;
                    Assert.True(browser.Support("$BROWSER"));
                    Assert.False(browser.Support("$viewer"));
                    PWObject flow = (PWObject)s.Node("Database", "North", "Inlet", "Flow").Tag;
                    // Form id 0 with the logged data of Flow builds a FormatDataTypeForm, which
                    // the using block disposes.
                    using (Form form = (Form)browser.CreateForm(0, s.DataBase.GetLoggedData(flow)))
                        Assert.IsType<FormatDataTypeForm>(form);
                    // Another id, here 1, gives null.
                    Assert.Null(browser.CreateForm(1, null));
                }
            });
        }

        [Fact]
        public void TermDetachesTheDatabaseHandlers()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                {
                    ((IPlugBI)s.Browser).Term();
                    // After Term, the views are replaced with an empty list and the data is
                    // reloaded. The tree still shows the old view and groups, so the browser no
                    // longer follows the database.
                    s.DataBase.UpdateViews(new System.Collections.Generic.List<DalleRex.DataBaseLibrary.DynamicGroups.DynamicGroup>());
                    s.DataBase.PopulateData(true);
                    Ui.Pump();
                    Assert.Equal(new[] { "XiLog sites" }, Session.Texts(s.Node("Views")));
                    Assert.Equal(new[] { "North", "South" }, Session.Texts(s.Node("Database")));
                }
            });
        }
    }
}
