/*
 * Shows a database of groups, subgroups, sites and logging functions as a tree in a WinForms
 * control that plugs into a host through IPlugBI. It keeps the tree in step with the database by
 * handling the database's events. A build runs between OnBuildDatabaseStart and
 * OnBuildDatabaseFinish. The start handler detaches the change handlers and clears the tree. The
 * finish handler links derived sites, fills the tree and the Views branch, and attaches the
 * handlers again. Events raised off the UI thread are moved back to it with Invoke or BeginInvoke
 * before any node is touched, and derived sites appear again as shadow nodes, marked only by image
 * indices 10 to 12.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;
using System.Globalization;
using DalleRex.BrowseControl;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.DataBaseLibrary.DynamicGroups;
using DalleRex.PlugIn;

namespace DalleRex.BrowseControl
{
	/// <summary>
	/// Init takes the host's database and adds plug-in database tabs; the postinitall command
	/// routed through Exec calls InitialiseDataBase, which starts the first build. Toolbar, menus,
	/// search, drag and drop and the Delete key all act on either SelectedNode or the node recorded
	/// at the last MouseDown, so a maintainer must check which one a handler uses.
	/// </summary>
	public class BrowseControl : UserControl, IBrowseCtrl, IPlugBI
    {
        #region Private Enums
        /// <summary>
        /// FormatDataType has the value 0; the format data menu passes it to the host's
        /// CreatePlugInForm, and CreateForm matches it to decide which form to build.
        /// </summary>
        private enum FormID
        {
            FormatDataType
        }

        /// <summary>
        /// Chooses which link list a shadow chain follows: backward walks m_BackwardDerivedSites
        /// and forward walks m_ForwardDerivedSites. none only picks an image, given to a linked
        /// object that is not itself a derived site.
        /// </summary>
        private enum eDirection
        {
            forward,
            backward,
            none
        }
        #endregion

        #region Private Variables

        /// <summary>
        /// Logging functions waiting for their derived sites to be re-saved. Filled on the thread
        /// that raises the update, drained on a pool thread by the timer, so the stack is a
        /// concurrent one.
        /// </summary>
        private ConcurrentStack<PWObject> DerivedLoggingFns = new ConcurrentStack<PWObject>();
        /// <summary>
        /// True until the first OnBuildDatabaseFinish and never set again; while it is set,
        /// AddLoggingFunction leaves derived-site links alone because the finish step builds them
        /// all at once.
        /// </summary>
        private bool m_bInitialising = true;
        /// <summary>
        /// Name of the history file kept under the entry assembly's folder in local application
        /// data, holding past search strings one per line, at most 100.
        /// </summary>
        private const string m_strSearchFileName = "browsesearch.txt";
        private const string m_TreeViewDataFormat = "System.Windows.Forms.TreeNode";
        /// <summary>
        /// Static, so one value is shared by every instance; the Map item is added to the context
        /// menu only while this is true and the object reports CanMap.
        /// </summary>
        private static bool M_bMappingEnabled;
        /// <summary>
        /// Static, so every instance of the control shares one database; InitialiseDataBase asks
        /// the host for it only while it is still null, and Init replaces it with the host's
        /// database.
        /// </summary>
        private static DataBase m_objDataBase = null;
        /// <summary>
        /// Stored by the changesorttype command, which takes the sort type directly from the
        /// command's ArgIn rather than from an argument list.
        /// </summary>
        private DataBase.NodeSortType m_eSortType;
        /// <summary>
        /// Site and logging function icons set through Exec; if set before ToolBars is first read
        /// they also replace toolbar images 4 to 7, because that toolbar is built once and cached.
        /// </summary>
        private Image m_imgSite;
        private Image m_imgLoggingFunction;
        /// <summary>
        /// Description from changeloggingfunctiondetails; when non-empty it forms the
        /// remove-logging-function tooltip, which is built only once with the toolbar.
        /// </summary>
        string m_strLoggingFunctionDesc = "";
        private IContainer components;
        private TreeNode m_trnSourceNode = new TreeNode();
        //tool tips for the site and logging function icons
        private ToolTip m_objToolTips = new ToolTip();
        /// <summary>
        /// Node for the database itself. AddTreeNode puts the Database object into this node's Tag
        /// instead of creating a child, and FindNode, text search and the bulk dialogs all start
        /// from here.
        /// </summary>
        private TreeNode m_trnRootNode;
        //menus
        private TreeNode m_trnClickedNode = null;
        /// <summary>
        /// Top node of the Views branch and a sibling of the root node; its Tag is a Nothing-type
        /// object marked IsViewRoot, created again at every build finish.
        /// </summary>
        private TreeNode m_trnViews;   
        /// <summary>
        /// Cursor saved by OnBuildDatabaseStart before the wait cursor is shown, and put back by
        /// OnBuildDatabaseFinish.
        /// </summary>
        private Cursor cursor;

        private ImageList imgBrowseList;
        private ImageList imgBrowseBar;
        private IHostBI m_objHost = null;
        private PWMenuItem mniSeparator;
        private MenuItem mniDelete;
        private MenuItem mniRename;
        private MenuItem mniEditViews;
        MenuItem mniEditView;
        private ToolStripButton tlbrBtnAddGroup;
        private ToolStripButton tlbrBtnRemoveGroup;
        private ToolStripButton tlbrBtnAddSubGroup;
        private ToolStripButton tlbrBtnRemoveSubGroup;
        private ToolStripButton tlbrBtnAddSite;
        private ToolStripButton tlbrBtnRemoveSite;
        private ToolStripButton tlbrBtnRemoveLoggingFunction;
        private ToolStripButton m_objbtnSearch;
        private ToolStripButton m_objbtnFindPrevious;
        private ToolStripButton m_objbtnFindNext;
        private ToolStripButton m_objbtnRefreshDatabase;
        /// <summary>
        /// Created on the first read of IPlugBI.ToolBars and cached; it stays null until then, and
        /// the tlbrBtn fields are created at the same time.
        /// </summary>
        private PWToolBar m_objToolBar;
        /// <summary>
        /// Search text box; its items are filled from the history file in the constructor, before
        /// the toolbar that holds it exists.
        /// </summary>
        private ToolStripComboBox m_objcomboSearch = new ToolStripComboBox("Search Combobox");
        private ContextMenu m_objContextMenu;
        /// <summary>
        /// The last text searched, the node that search selected, and every node found for that
        /// text in the order found. Find Next skips nodes already in the list, and Find Previous
        /// steps back through it.
        /// </summary>
        private string m_strLastSearch = "";
        private TreeNode m_objSelectedNodeOnSearch = null;
        private ArrayList m_objSearchList = new ArrayList();
        /// <summary>
        /// Cleared by the hideformatdatamenu and hideaddsiteicon commands; they only change
        /// anything when sent before MenuItems or ToolBars is read.
        /// </summary>
        private bool m_bShowFormatDataMenu = true;        
        private bool m_bShowAddSiteToolButton = true;
        /// <summary>
        /// Menu items created anew each time MenuItems is read; GreyButtons checks each one for
        /// null because they do not exist before that first read.
        /// </summary>
        private PWMenuItem m_mniDelete = null;
        private PWMenuItem m_mniRename = null;
        private PWMenuItem m_mniBulkDelete = null;
        private PWMenuItem m_mniBulkMove = null;
        private PWMenuItem m_mniChangeType = null;
        /// <summary>
        /// Position counter used only while Find Previous walks the search list; it is reset to 0
        /// after each use.
        /// </summary>
        private int m_intObjectCount = 0;
        /// <summary>
        /// LabelEdit value saved by the rename menu before it forces editing on; EditLabel puts it
        /// back when the edit ends.
        /// </summary>
        public bool bOldLabelEdit;
        private PWMenuItem m_mniViews;
        private TabPage m_tpLocal;
        internal TreeView m_objBrowseControl;
        private TabControl m_tabControl;
        /// <summary>
        /// A Windows Forms timer, so its Tick runs on the UI thread; each tick hands the deferred
        /// logging functions to a pool thread for re-saving.
        /// </summary>
        private System.Windows.Forms.Timer m_CreateDerivedSitesTimer;

        #endregion

        #region Public Variables

        public string PlugInID = "BrowseControl";

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the toolbar's image list (imgBrowseBar), not the image list the tree nodes use.
        /// </summary>
        public ImageList BrowseImages
        {
            get
            {
                return this.imgBrowseBar;
            }
            set
            {
                imgBrowseBar = value;
            }
        }

        /// <summary>
        /// Text of the database node. AddTreeNode copies this text into the Database object's Name
        /// during each build, so a value set before a build becomes that object's name.
        /// </summary>
        public string RootNode
        {
            get
            {
                return m_trnRootNode.Text;
            }
            set
            {
                m_trnRootNode.Text = value;
            }
        }
        #endregion

        #region UserControl Overrides

        /// <summary>
        /// Order matters here: the search file path is set before LoadSearch reads it, and the
        /// Views and root nodes exist before any build handler can run.
        /// </summary>
        public BrowseControl()
        {
            // Makes localised UI resources follow the current regional culture of this thread.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;

            InitializeComponent();

            // Builds LocalApplicationData\<entry assembly name>\browsesearch.txt; the folder is
            // not created here, and LoadSearch only reads the file when it exists.
            m_strSearchFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Assembly.GetEntryAssembly().GetName().Name);
            m_strSearchFilePath = Path.Combine(m_strSearchFilePath, m_strSearchFileName);
            m_objBrowseControl.TreeViewNodeSorter = new PWObjectNodeSorter();
            m_trnViews = new TreeNode(Language.srViews);
            m_trnRootNode = new TreeNode(Language.srDataBase);
            // Reading Handle forces the window handle to be created now, which InvokeRequired and
            // BeginInvoke need before the control is shown.
            IntPtr handle = Handle;
            LoadImageList();
            LoadSearch();

            DerivedLoggingFns = new ConcurrentStack<PWObject>();
            m_CreateDerivedSitesTimer = new System.Windows.Forms.Timer();
            // 900000 ms is 15 minutes between drains of the deferred logging function queue.
            m_CreateDerivedSitesTimer.Interval = 900000;
            m_CreateDerivedSitesTimer.Tick += new EventHandler(timer_Tick);
            m_CreateDerivedSitesTimer.Start();
            m_objBrowseControl.ShowNodeToolTips = true;
            // The parent form is unknown while constructing, so its FormClosing event is hooked
            // once the control is given a parent.
            ParentChanged += new EventHandler(BrowseControl_ParentChanged);
        }

        /// <summary>
        /// Stops the timer so no second drain starts while one is running; CreateDerivedSites
        /// enables it again when the queue is empty.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            m_CreateDerivedSitesTimer.Stop();
            // The drain and the derived-site saves it triggers run on a pool thread, so they do
            // not hold up the UI thread.
            ThreadPool.QueueUserWorkItem(p =>
            {
                CreateDerivedSites();
            });
        }

        /// <summary>
        /// Drains the logging functions that OnPreUpdateLoggingFunction deferred during FTP
        /// downloads. The stack returns them newest first, and a function pushed twice is refreshed
        /// twice. A function whose site no longer has forward derived sites is dropped. The timer
        /// is enabled again on the UI thread, whose message loop makes it tick.
        /// </summary>
        public void CreateDerivedSites()
        {
            PWObject loggingFunction;
            while (DerivedLoggingFns.TryPop(out loggingFunction))
            {
                PWObject site = loggingFunction.Parent;
                if (site.m_ForwardDerivedSites.Count > 0)
                    RefreshDerivedSite(site, loggingFunction);
            }
            // Once the form is closing the timer is not re-enabled, so no BeginInvoke is sent to a
            // control that is going away.
            if (!m_FormClosing)
                BeginInvoke((MethodInvoker)delegate { m_CreateDerivedSitesTimer.Enabled = true; });
        }
        /// <summary>
        /// Cloooooooooooooooose!
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Event functions
        /// <summary>
        /// Deal with the imaging of the nodes depending on their types
        /// </summary>
        private void LoadImageList()
        {
            // The order of these Add calls fixes every image index used in this class: 0 database,
            // 1 group, 2 subgroup, 3 site, 4 logging function, 5 setup, 6 event, 7 a second
            // database image, 8 change of state, 9 to 12 the four derived site images, 13 search
            // site and 14 search group. Indices 10 to 12 mark shadow nodes, 13 view entries and 14
            // the Views node.
            imgBrowseList.Images.Add(Images.Database);
            imgBrowseList.Images.Add(Images.Group);
            imgBrowseList.Images.Add(Images.SubGroup);
            imgBrowseList.Images.Add(DalleRex.BrowseControl.Images.Site);
            imgBrowseList.Images.Add(DalleRex.BrowseControl.Images.LoggingFunction);
            imgBrowseList.Images.Add(DalleRex.BrowseControl.Images.Setup);
            imgBrowseList.Images.Add(DalleRex.BrowseControl.Images.Event);
            imgBrowseList.Images.Add(Images.Database);
            imgBrowseList.Images.Add(DalleRex.BrowseControl.Images.ChangeOfState);
            imgBrowseList.Images.Add(DalleRex.BrowseControl.Images.DerivedSite);
            imgBrowseList.Images.Add(DalleRex.BrowseControl.Images.DerivedSite2);
            imgBrowseList.Images.Add(DalleRex.BrowseControl.Images.DerivedSite3);
            imgBrowseList.Images.Add(DalleRex.BrowseControl.Images.DerivedSite4);
            imgBrowseList.Images.Add(DalleRex.BrowseControl.Images.SearchSite);
            imgBrowseList.Images.Add(DalleRex.BrowseControl.Images.SearchGroup);
        }

        /// <summary>
        /// Hooks FormClosing of whatever form now holds the control; the closing flag then stops
        /// database handlers and the timer drain from posting work with BeginInvoke.
        /// </summary>
        private void BrowseControl_ParentChanged(object sender, EventArgs e)
        {
            var f = ParentForm;
            if (f != null)
                f.FormClosing += new FormClosingEventHandler(f_FormClosing);
        }

        /// <summary>
        /// Set once the parent form starts closing and never cleared afterwards.
        /// </summary>
        private bool m_FormClosing = false;
        private void f_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_FormClosing = true;
        }

        /// <summary>
        /// The database node shows the database location; every other node takes the tooltip text
        /// of the PWObject in its Tag. A null node, or a Tag that is not a PWObject, is left
        /// unchanged.
        /// </summary>
        private void SetToolTipText(TreeNode trn)
        {
            if (trn != null)
            {
                if (trn == m_trnRootNode)
                {
                    this.m_trnRootNode.ToolTipText = m_objDataBase.DataBaseLocation;
                }
                else
                {
                    PWObject pw = trn.Tag as PWObject;
                    if (pw != null)
                    {
                        trn.ToolTipText = pw.ToolTipText;
                    }
                }
            }
        }
        /// <summary>
        /// On the start of a build get the cursor, and turn of the notifiers
        /// If we don't turn them off when the build is occuring we get recursive disasters
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="e"></param>
        private void OnBuildDatabaseStart(object Sender, DataBaseBuildEventArgs e)
        {
            //get hold of the current cursor
            this.cursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;

            //turn off all the notification
            m_objDataBase.OnMove -= new OnMoveDelegate(OnMove);
            // These handlers are attached again in OnBuildDatabaseFinish; while they are detached,
            // objects the build creates do not also arrive one at a time through OnAddPWObject.
            m_objDataBase.OnAddPWObjectEventHandler -= new AddPWObjectEventHandler(this.OnAddPWObject);
            m_objDataBase.OnAddLoggingFunction -= new OnAddLoggingFunctionDelegate(this.OnAddLoggingFunction);
            m_objDataBase.OnRemovePWObjectEventHandler -= new RemovePWObjectEventHandler(this.OnRemovePWObject);
            m_objDataBase.OnRenamePWObjectEventHandler -= new RenamePWObjectEventHandler(this.OnRenamePWObject);
            m_objDataBase.OnPreUpdateLoggingFunction -= new OnPreUpdateLoggingFunctionDelegate(this.OnPreUpdateLoggingFunction);
            // Expand and collapse handlers are detached too, so the states restored at finish by
            // ExpandItem are not written back to the objects.
            m_objBrowseControl.AfterCollapse -= m_objBrowseControl_AfterCollapse;
            m_objBrowseControl.AfterExpand -= m_objBrowseControl_AfterExpand;

            // Adds the Views and root nodes on the first build, and on every build clears the
            // root's children.
            this.InitializeTree();
        }

        /// <summary>
        /// Queued with BeginInvoke, so the raiser does not wait; the node appears when the UI
        /// thread runs AddPWObject. Nothing is queued once the form is closing.
        /// </summary>
        private void OnAddPWObject(object Sender, PWObjectEventArgs e)
        {
            if (!m_FormClosing)
                BeginInvoke(new delAddPWObject(AddPWObject), e.PWObject);
        }
        delegate void delAddPWObject(PWObject pw);
        /// <summary>
        /// When the parent has no node yet, the parent is added instead. AddTreeNode walks
        /// Children, so the new object arrives as part of its parent's subtree. This climbs until
        /// it reaches an ancestor that has a node; after a build, the root node always carries the
        /// Database object. An object that already arrived that way is not added again.
        /// </summary>
        private void AddPWObject(PWObject pw)
        {
            // Returns early when the object already has a node, for example because an ancestor
            // added earlier brought it in with its subtree.
            if (FindNode(pw) != null)
                return;
            TreeNode foundNode = FindNode(pw.Parent);

            if (foundNode == null)
            {
                // Adds the missing parent instead, and that parent's subtree walk adds pw too.
                // Example: a new site under a new group with no node yet adds the group, whose
                // Children include the site.
                AddPWObject(pw.Parent);
            }
            else
            {
                // Passing true selects the parent of each node added, so after the walk the
                // selection rests on a parent inside the new subtree.
                var node = AddTreeNode(pw, foundNode, true);

                if (pw.IsDerivedSite)
                    AddShadowNodes(node);
            }
        }

        delegate void AddLoggingFunctionDelegate(object sender, PWObject pw, LoggingFunction loggingFunction);
        /// <summary>
        /// Queued on the UI thread with BeginInvoke, unless the form is closing, in which case the
        /// addition is ignored.
        /// </summary>
        private void OnAddLoggingFunction(object sender, PWObject pw, LoggingFunction loggingFunction)
        {
            if (!m_FormClosing)
                BeginInvoke(new AddLoggingFunctionDelegate(AddLoggingFunction), sender, pw, loggingFunction);
        }

        /// <summary>
        /// Runs on the raising thread. Only functions whose site feeds derived sites matter. During
        /// an FTP download they are pushed for the timer's drain; otherwise the derived sites are
        /// re-saved before this handler returns.
        /// </summary>
        private void OnPreUpdateLoggingFunction(object sender, PWObject loggingFunction, bool isFTPDownload)
        {
            PWObject site = loggingFunction.Parent;

            if (site.m_ForwardDerivedSites.Count > 0)
            {
                if (isFTPDownload)
                {
                    DerivedLoggingFns.Push(loggingFunction);
                }
                else
                {
                    RefreshDerivedSite(site, loggingFunction);
                }
            }
        }

        /// <summary>
        /// Re-posts itself to the UI thread, then refreshes the changed object's tooltip and
        /// rebuilds the Views branch.
        /// </summary>
        private void m_objDataBase_OnSetConfigEventHandler(object sender, PWObjectEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new OnPWObjectDelegate(m_objDataBase_OnSetConfigEventHandler), sender, e);
                return;
            }
            // BeginUpdate and EndUpdate hold painting until all node changes here are done.
            m_objBrowseControl.BeginUpdate();
            SetToolTipText(FindNode(e.PWObject));
            PopulateViews(m_trnViews);
            m_objBrowseControl.EndUpdate();
        }

        delegate void OnPWObjectDelegate(object Sender, PWObjectEventArgs e);

        /// <summary>
        /// Renames by the old name, since the nodes still show it. An empty OldName or the Database
        /// object is skipped. Every node matching the old name, type and parent is renamed in the
        /// main tree and under Views, and the last non-shadow match becomes selected. Each derived
        /// site fed by this object then receives the same event through a fresh skeleton.
        /// </summary>
        private void OnRenamePWObject(object Sender, RenamePWObjectEventArgs e)
        {
            if (InvokeRequired)
            {
                // Posted without waiting, so the raiser carries on before the nodes are renamed.
                BeginInvoke(new OnRenamePWObjectDelegate(this.OnRenamePWObject), Sender, e);
            }
            else if (e.OldName != "" && ((PWObject)FindNode(e.PWObject).Tag).DataObjectType != ObjectType.Database)
            {
                //go through all of the nodes in the database which have the same name as the pw object we're looking at
                foreach (TreeNode trn in this.FindRelatedNodes(e.PWObject, e.OldName))
                {
                    trn.Text = e.PWObject.Name;
                    SetToolTipText(trn);
                    // Shadow copies are renamed but never selected, so the selection lands on a
                    // real node.
                    if (!IsShadowNode(trn))
                        m_objBrowseControl.SelectedNode = trn;
                }
                //make sure the buttons are greyed out correctly
                GreyButtons(m_objBrowseControl.SelectedNode);
                // Each derived site fed by this object gets its own DerivedSiteSkeleton, built
                // without the false option changed, and is handed the sender and event unchanged.
                if (e.PWObject.m_ForwardDerivedSites.Count > 0)
                {
                    foreach (PWObject pwObject in e.PWObject.m_ForwardDerivedSites)
                    {
                        DerivedSiteSkeleton ds = new DerivedSiteSkeleton(m_objDataBase, pwObject, false);
                        ds.OnRename(Sender, e);
                    }
                }
            }
        }
        delegate void OnRenamePWObjectDelegate(object Sender, RenamePWObjectEventArgs e);
        delegate void OnRemovePWObjectDelegate(object Sender, PWObjectEventArgs e);
        /// <summary>
        /// Uses the blocking Invoke, so the nodes are gone before the database event returns to its
        /// raiser. Each node detaches itself from whatever parent holds it, so nested matches,
        /// including copies under Views and shadow nodes, are all removed.
        /// </summary>
        private void OnRemovePWObject(object Sender, PWObjectEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new OnRemovePWObjectDelegate(OnRemovePWObject), new object[] { Sender, e });
            }
            else
            {
                if (e.PWObject.IsSite())
                {
                    PWObject site = e.PWObject;
                    // For a removed site, its links are dropped first and then every forward
                    // derived site is re-saved (null means no flow filter), both before the nodes
                    // disappear.
                    DerivedSiteSkeleton.RemoveLinks(site);
                    RefreshDerivedSite(site, null);
                }

                //go through all of the treenodes relating to this pwobject
                foreach (TreeNode node in FindRelatedNodes(e.PWObject))
                {
                    //remove the node from the tree
                    node.Remove();
                }
            }
        }

        /// <summary>
        /// Blocks the raiser with Invoke until the node has moved. The node is detached from its
        /// parent and added under the new parent's node, taking its child nodes with it; the new
        /// parent is expanded first so the moved node is visible. Both objects must have nodes in
        /// the main tree, since FindNode searches only there.
        /// </summary>
        private void OnMove(object sender, PWObject objPWObject, PWObject objNewParent)
        {
            if (InvokeRequired)
            {
                Invoke(new OnMoveDelegate(OnMove), new object[] { sender, objPWObject, objNewParent });
                return;
            }
            //find the node whos tag is the object being sent to us
            TreeNode objTreeNode = FindNode(objPWObject);
            //remove it from its normal home
            objTreeNode.Parent.Nodes.Remove(objTreeNode);

            //find the node we want to move it to
            TreeNode objNewParentNode = FindNode(objNewParent);

            if (objNewParentNode.IsExpanded == false)
                objNewParentNode.Expand();

            //add it to the new node
            objNewParentNode.Nodes.Add(objTreeNode);

            //Refresh the tree view of the database so this new parent/child relationship will be shown
            objNewParentNode.TreeView.Invalidate();
            m_objBrowseControl.Invalidate();
        }

        /// <summary>
        /// Order matters: the Views Tag must exist before PopulateViews reads it, and derived-site
        /// links must be built before the tree fill adds shadow nodes from them.
        /// </summary>
        private void OnBuildDatabaseFinish(object Sender, DataBaseBuildEventArgs e)
        {
            m_trnViews.Tag = PWObject.Create(ObjectType.Nothing, "Views", null);
            ((PWObject)m_trnViews.Tag).CustomValues.Add("IsViewRoot", true);
            // 14 is the search group image from LoadImageList.
            m_trnViews.ImageIndex = m_trnViews.SelectedImageIndex = 14;

            // Walks the whole object tree once and links every derived site to its sources, so the
            // shadow nodes added next have lists to read.
            BuildDerivedSiteLinks(m_objDataBase.RootPWObject);
            //populate the tree view
            PopulateDataBaseTreeView();
            //restore the cursor to it's original shape
            Cursor.Current = Cursors.Default;
            // From here on AddLoggingFunction rebuilds links for individual changes.
            m_bInitialising = false;

            //get teh database to make all of the items, and the tree nodes expanded.
            m_objDataBase.RecurseObjects(new RecurseObjectsHandler(ExpandItem), null, null);

            //switch the notifyers back on
            m_objDataBase.OnMove += new OnMoveDelegate(OnMove);
            m_objDataBase.OnAddPWObjectEventHandler += new AddPWObjectEventHandler(this.OnAddPWObject);
            m_objDataBase.OnAddLoggingFunction += new OnAddLoggingFunctionDelegate(this.OnAddLoggingFunction);
            m_objDataBase.OnRemovePWObjectEventHandler += new RemovePWObjectEventHandler(this.OnRemovePWObject);
            m_objDataBase.OnRenamePWObjectEventHandler += new RenamePWObjectEventHandler(this.OnRenamePWObject);
            m_objDataBase.OnPreUpdateLoggingFunction += new OnPreUpdateLoggingFunctionDelegate(OnPreUpdateLoggingFunction);
            m_objDataBase.OnSetConfigEventHandler += new OnSetConfigEventHandler(m_objDataBase_OnSetConfigEventHandler);
            m_objDataBase.OnViewUpdateEventHandler += new ViewMatchUpdateHandler(this.OnViewUpdateEventHandler);

            // Attached only after ExpandItem has applied the stored states, so that pass does not
            // write them back through the handlers.
            m_objBrowseControl.AfterCollapse += m_objBrowseControl_AfterCollapse;
            m_objBrowseControl.AfterExpand += m_objBrowseControl_AfterExpand;

            //set the cursor off waiting mode, and back to how it was before
            this.Cursor = this.cursor;
        }
        #endregion

        #region Custom Functions

        /// <summary>
        /// Rebuilds the main tree from the database's root object, adds shadow nodes across it,
        /// then rebuilds Views. Used at build finish and by the refresh button; painting is held
        /// until the end.
        /// </summary>
        private void PopulateDataBaseTreeView()
        {
            m_objBrowseControl.BeginUpdate();
            RecurseTree(m_objDataBase.RootPWObject);
            AddShadowNodes(m_trnRootNode);
            PopulateViews(m_trnViews);
            m_objBrowseControl.EndUpdate();
        }

        /// <summary>
        /// Recreates the Views branch from scratch. Each DynamicGroup becomes a CEData-type entry
        /// under the Views object, marked IsView and carrying the group; every matching site is
        /// placed under it with its own subtree and recorded in ReferencedChildren. The entry's
        /// expand state comes from the group. The parameter hides the field of the same name.
        /// </summary>
        void PopulateViews(TreeNode m_trnViews)
        {
            m_trnViews.Nodes.Clear();
            var viewsPWObject = (PWObject)m_trnViews.Tag;

            foreach (DynamicGroup dg in m_objDataBase.Views)
            {
                PWObject viewPW = PWObject.Create(ObjectType.CEData, dg.Name, viewsPWObject, dg.IsExpanded);
                viewPW.CustomValues.Add("IsView", true);
                viewPW.CustomValues.Add("View", dg);
                TreeNode viewnode = AddTreeNode(viewPW, m_trnViews, true);
                // 13 is the search site image from LoadImageList.
                viewnode.ImageIndex = viewnode.SelectedImageIndex = 13;

                dg.MatchingSites.ForEach(site =>
                {
                    viewPW.ReferencedChildren.Add(site);
                    // false keeps the selection unchanged while view copies are added.
                    AddTreeNode(site, viewnode, false);
                });
                if (dg.IsExpanded)
                    viewnode.Expand();
                else
                    viewnode.Collapse();
            }
            // Shadow nodes under Views are rebuilt once every entry and its sites exist.
            AddShadowNodes(m_trnViews);
        }

        /// <summary>
        /// Depth-first over the object tree; ToArray takes a snapshot of Children, so the loop does
        /// not run over the live list while AddLinks works.
        /// </summary>
        private void BuildDerivedSiteLinks(PWObject pwObject)
        {
            foreach (PWObject child in pwObject.Children.ToArray())
            {
                if (child.IsDerivedSite)
                    new DerivedSiteSkeleton(m_objDataBase, child, false).AddLinks(child);
                BuildDerivedSiteLinks(child);
            }
        }

        /// <summary>
        /// Ignored during the initial build, where OnBuildDatabaseFinish builds all the links at
        /// once. A non-cumulative function added to a derived site changes what it reads from. So
        /// the links are rebuilt, and shadow nodes refreshed, on the derived site and on the node
        /// of the site of every source logging function.
        /// </summary>
        private void AddLoggingFunction(object sender, PWObject pw, LoggingFunction loggingFunction)
        {
            PWObject parent = pw.Parent;
            if (!m_bInitialising && parent.IsDerivedSite && !loggingFunction.IsCumulative())
            {
                DerivedSiteSkeleton d = new DerivedSiteSkeleton(m_objDataBase, parent, false);
                d.AddLinks(parent);
                TreeNode node = FindNode(parent);

                AddShadowNodes(node);
                foreach (LoggingFunctionSkeleton l in d.GetSourceLoggingFunctionSkeletons())
                {
                    node = FindNode(l.m_PWObject.Parent);
                    AddShadowNodes(node);
                }
            }
        }

        /// <summary>
        /// Copies the child list first, so removals do not disturb the loop. Only direct children
        /// are removed; deeper shadow nodes go with the shadow nodes that hold them.
        /// </summary>
        private void RemoveShadowNodes(TreeNode treeNode)
        {
            foreach (TreeNode node in new ArrayList(treeNode.Nodes))
            {
                if (IsShadowNode(node))
                {
                    treeNode.Nodes.Remove(node);
                }
            }
        }

        /// <summary>
        /// Rebuilds shadows for a whole subtree: old shadow children are removed first, then each
        /// real child is handled recursively, then this node's own chains are appended, backward
        /// before forward. Because removal comes first, the recursion never descends into stale
        /// shadows. Every node visited must carry a PWObject in its Tag.
        /// </summary>
        private void AddShadowNodes(TreeNode parentNode)
        {
            RemoveShadowNodes(parentNode);
            foreach (TreeNode node in parentNode.Nodes)
            {
                AddShadowNodes(node);
            }
            var site = parentNode.Tag as PWObject;
            if (site.m_BackwardDerivedSites.Count > 0)
            {
                //has a derived site becuase the cumulative data is pointing at the site, not the logging function
                AddShadowNodes(parentNode, eDirection.backward);
            }
            if (site.m_ForwardDerivedSites.Count > 0)
            {
                //the cumulative data is pointing at the derived site, not the logging function.
                AddShadowNodes(parentNode, eDirection.forward);
            }
        }

        /// <summary>
        /// Follows one direction only, depth first: each linked object becomes a shadow child and
        /// then receives its own linked objects in the same direction. Example: site S feeds
        /// derived D1, which feeds D2; forward from S gives S &gt; D1 &gt; D2, both with image 11.
        /// The recursion ends where an object's list for that direction is empty.
        /// </summary>
        private void AddShadowNodes(TreeNode parentNode, eDirection direction)
        {
            var site = parentNode.Tag as PWObject;
            if (direction == eDirection.backward)
            {
                foreach (PWObject backwardSite in site.m_BackwardDerivedSites)
                {
                    TreeNode tn = AddShadowTreeNode(parentNode, backwardSite, backwardSite.IsDerivedSite ? direction : eDirection.none);
                    AddShadowNodes(tn, direction);
                }
            }

            if (direction == eDirection.forward)
            {
                foreach (PWObject forwardSite in site.m_ForwardDerivedSites)
                {
                    TreeNode tn = AddShadowTreeNode(parentNode, forwardSite, forwardSite.IsDerivedSite ? direction : eDirection.none);
                    AddShadowNodes(tn, direction);
                }
            }
        }


        /// <summary>
        /// Images 10, 11 and 12 are the only mark IsShadowNode reads, so they must not be given to
        /// ordinary nodes. A shadow node shares its Tag object with the real node for that object.
        /// </summary>
        private TreeNode AddShadowTreeNode(TreeNode parent, PWObject sitePWObject, eDirection direction)
        {
            //create a node for the logging function
            TreeNode trn = new TreeNode(sitePWObject.Name);

            //stash the pw object in the tag
            trn.Tag = sitePWObject;

            //sort out images
            if (direction == eDirection.none)
            {
                trn.ImageIndex = 12;
            }
            else if (direction == eDirection.forward)
            {
                trn.ImageIndex = 11;
            }
            else
            {
                trn.ImageIndex = 10;
            }
            trn.SelectedImageIndex = trn.ImageIndex;

            //put it in the tree
            parent.Nodes.Add(trn);
            return trn;
        }

        /// <summary>
        /// GetImageIndex returns at most 9 and view nodes use 13 and 14, so only nodes made by
        /// AddShadowTreeNode carry 10 to 12.
        /// </summary>
        private bool IsShadowNode(TreeNode objTreeNode)
        {
            return
            (
            objTreeNode.ImageIndex == 10 ||
            objTreeNode.ImageIndex == 11 ||
            objTreeNode.ImageIndex == 12
            );
        }

        /// <summary>
        /// Re-saves the derived sites fed by site and cascades down. With a logging function given,
        /// only derived sites whose flows contain it are saved; each one saved then refreshes its
        /// own derived sites with no filter, so all of those are saved. Example: F changes on A, D1
        /// uses F and feeds D2, so D1 is saved and then D2. The list is copied before the loop.
        /// </summary>
        private void RefreshDerivedSite(PWObject site, PWObject loggingFunction)
        {
            ArrayList derivedSiteList = new ArrayList(site.m_ForwardDerivedSites);

            foreach (PWObject pw in derivedSiteList)
            {
                Valmebex.DerivedSite.DerivedSite d = new Valmebex.DerivedSite.DerivedSite(m_objDataBase, pw, false);
                if (loggingFunction == null || d.ContainsFlow(loggingFunction))
                {
                    d.Save();
                    RefreshDerivedSite(pw, null);
                }
            }
        }

        /// <summary>
        /// Function finds all nodes with the same name as the selected PW Object
        /// </summary>
        /// <param name="pwobject">The node we want to search for</param>
        /// <returns>the treenode associated with it</returns>
        private List<TreeNode> FindRelatedNodes(PWObject pwobject)
        {
            // Searches both top-level branches, the main tree and then Views, by the object's
            // current name.
            List<TreeNode> result = new List<TreeNode>();

            //find all related *name* nodes from the top of the tree view
            FindRelatedNodes(pwobject, m_trnRootNode, result, pwobject.Name);
            //find all related *name* nodes from the top of the tree view
            FindRelatedNodes(pwobject, m_trnViews, result, pwobject.Name);

            return result;

        }

        /// <summary>
        /// The same two-branch search by a given name, used after a rename while the nodes still
        /// show the old one.
        /// </summary>
        private List<TreeNode> FindRelatedNodes(PWObject pwobject, string oldName)
        {
            List<TreeNode> result = new List<TreeNode>();

            //find all related *name* nodes from the top of the tree view
            FindRelatedNodes(pwobject, m_trnRootNode, result, oldName);
            //find all related *name* nodes from the top of the tree view
            FindRelatedNodes(pwobject, m_trnViews, result, oldName);

            return result;

        }
        /// <summary>
        /// Recurrsively find all nodes with the same name as the pw object
        /// </summary>
        /// <param name="pwobject">The node on which we are looking at</param>
        /// <param name="treeNode">The current node passed in - the starting point</param>
        /// <param name="answer">The nodes relating to the treenode we are after</param>
        /// <param name="comparedName">The name we are after</param>
        private void FindRelatedNodes(PWObject pwobject, TreeNode treeNode, List<TreeNode> answer, string comparedName)
        {
            // A node matches when it shows the name and its object has the same type and the same
            // parent as pwobject; the object need not be the same instance. Shadow nodes and view
            // copies carry the same object, so they match as well.
            if (
            treeNode.Text == comparedName
            && pwobject.DataObjectType == ((PWObject)treeNode.Tag).DataObjectType
            && pwobject.Parent == ((PWObject)treeNode.Tag).Parent
            )
            {
                //found a qualifying node
                answer.Add(treeNode);
            }

            //Dig down one level
            foreach (TreeNode node in treeNode.Nodes)
            {
                FindRelatedNodes(pwobject, node, answer, comparedName);
            }

        }

        /// <summary>
        /// Clears the root's children and re-adds everything from the Database object down; the
        /// root node itself is reused as that object's node.
        /// </summary>
        private void RecurseTree(PWObject root)
        {
            m_trnRootNode.Nodes.Clear();

            AddTreeNode(root, m_trnRootNode, false);

        }

        /// <summary>
        /// Adds pw and its whole subtree below parent and returns pw's node. The Database object
        /// takes over parent rather than getting a node and is renamed to the root node's text;
        /// Setup objects get no node of their own. Children are walked over a snapshot. The lock is
        /// re-entered by the same thread on each recursive call, which a monitor allows.
        /// </summary>
        private TreeNode AddTreeNode(PWObject pw, TreeNode parent, bool bSelectParentNode)
        {
            TreeNode trn = null;
            //lock the thread - NB: Crude, but effective
            lock (this)
            {

                //set the root of the data base to have the tag of the pw
                if (pw.DataObjectType == ObjectType.Database)
                {
                    parent.Tag = pw;
                    ((PWObject)parent.Tag).Name = m_trnRootNode.Text;
                    trn = parent;

                    SetToolTipText(trn);
                }
                else if (pw.DataObjectType != ObjectType.Setup)
                {
                    //create a node for the logging function
                    trn = new TreeNode(pw.Name);

                    //stash the pw object in the tag
                    trn.Tag = pw;

                    //sort out images
                    trn.ImageIndex = GetImageIndex(pw);
                    trn.SelectedImageIndex = trn.ImageIndex;
                    if (bSelectParentNode)
                        m_objBrowseControl.SelectedNode = parent;

                    //put it in the tree
                    parent.Nodes.Add(trn);
                    SetToolTipText(trn);
                }
                foreach (PWObject child in pw.Children.ToArray())
                {
                    //issue the recurse command
                    AddTreeNode(child, trn, bSelectParentNode);
                }
            }
            return trn;
        }

        /// <summary>
        /// Maps an object type to its LoadImageList index; types not listed keep 0. Derived sites
        /// use 9 instead of 3. For the Last type, the EventDataType custom value picks 8 for 8, 16
        /// or 32-bit blocks and 6 for 1-bit or unknown ones; other block types keep 0.
        /// </summary>
        private int GetImageIndex(PWObject pw)
        {
            int iImageIndex = 0;
            {
                switch (pw.DataObjectType)
                {
                    case ObjectType.Database:
                        //this image is a database
                        iImageIndex = 0;
                        break;
                    case ObjectType.Group:
                        //this image is a group
                        iImageIndex = 1;
                        break;
                    case ObjectType.SubGroup:
                        //this image is a subgroup
                        iImageIndex = 2;
                        break;
                    case ObjectType.Sites:
                        iImageIndex = pw.IsDerivedSite ? 9 : 3;
                        break;
                    case ObjectType.LoggingFunctions:
                        //this image is a logging function
                        iImageIndex = 4;
                        break;
                    case ObjectType.Setup:
                        //make this image the one from the resources
                        iImageIndex = 5;
                        break;
                    case ObjectType.Last:
                        var pwObjectDataBlockType = pw.CustomValues.ContainsKey("EventDataType") ? (EventDataBlockTypes)pw.CustomValues["EventDataType"] : EventDataBlockTypes.DataNotKnown;
                        //this image is a event log
                        switch (pwObjectDataBlockType)
                        {
                            case EventDataBlockTypes.Bits32:
                            case EventDataBlockTypes.Bits16:
                            case EventDataBlockTypes.Bits8:
                                iImageIndex = 8;
                                break;
                            case EventDataBlockTypes.DataNotKnown:
                            case EventDataBlockTypes.Bits1:
                                iImageIndex = 6;
                                break;
                        }
                        break;
                }
            }

            return iImageIndex;
        }

        /// <summary>
        /// Appends startNode and then all its descendants depth first, each parent before its
        /// children.
        /// </summary>
        private void GetAllNodes(TreeNode startNode, ArrayList nodes)
        {
            nodes.Add(startNode);
            foreach (TreeNode newNode in startNode.Nodes)
                GetAllNodes(newNode, nodes);
        }

        /// <summary>
        /// Calling this keeps the databases strung along the left side, like the
        /// the normal V6 CE one, as when the browsecontrol is in the form
        /// of a plug-in on its own.
        /// </summary>
        private void LoadDatabases()
        {
            // With no plug-in databases the tree is moved out of its tab page onto this control,
            // sized to it, and the tab control is hidden.
            if (this.LoadOtherDatabases() == 0)
            {
                m_tpLocal.Controls.Remove(this.m_objBrowseControl);
                this.Controls.Add(this.m_objBrowseControl);
                this.m_objBrowseControl.Height = this.Height;
                this.m_objBrowseControl.Width = this.Width;
                this.m_tabControl.Visible = false;
            }
        }

        /// <summary>
        /// This allows us to make multiple
        /// tab pages, each with a self contained database. This is done uing
        /// the plug-in architecture. This checks if the database has have
        /// any tab pages in them.
        /// </summary>
        private int LoadOtherDatabases()
        {
            int iNumberOfClients = 0;

            try
            {
                //if there are too many tab pages, remove them all
                if (m_tabControl.TabCount > 1)
                {
                    // Keeps only the first, local tab: it is taken out, the rest are cleared, and
                    // it is put back.
                    TabPage tpLocal = m_tabControl.TabPages[0];
                    m_tabControl.TabPages.Remove(tpLocal);
                    m_tabControl.TabPages.Clear();
                    m_tabControl.TabPages.Add(tpLocal);
                }

                ArrayList objArrayList = new ArrayList();
                // Asks the host for every plug-in's database provider; each reply is a PlugCmd
                // whose ArgOut may be an IPlugInDatabase, and replies of other kinds are skipped.
                PlugCmd objPlugCmd = new PlugCmd(this, "", "GetPlugInDatabase", null);

                if (m_objHost.ExecuteReturn(objPlugCmd, out objArrayList) && objArrayList.Count > 0)
                {
                    foreach (Object objMember in objArrayList)
                    {
                        if (objMember is PlugCmd)
                        {
                            IPlugInDatabase iDB = ((PlugCmd)objMember).ArgOut as IPlugInDatabase;
                            if (iDB != null)
                            {
                                iNumberOfClients += AddDatabase(iDB);
                            }
                        }

                    }
                }
            }
            catch (Exception objException)
            {
                // A failure is shown to the user, and the count of tabs added before it is still
                // returned.
                MessageBox.Show(objException.Message);
            }

            return iNumberOfClients;
        }


        /// <summary>
        /// Registers the database with the database interface.
        /// </summary>
        private int AddDatabase(IPlugInDatabase iDB)
        {
            int iNumberOfDBS = 0;
            foreach (Control ctrl in iDB.GetDatabases())
            {
                TabPage tpItem = new TabPage(iDB.Name);
                m_tabControl.TabPages.Add(tpItem);
                ctrl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                ctrl.Location = new Point(0, 0);
                ctrl.Size = new Size(tpItem.Width, tpItem.Height);
                tpItem.Controls.Add(ctrl);

                if (ctrl.Text.Length > 0)
                    tpItem.Text = ctrl.Text;
                iNumberOfDBS++;
            }

            return iNumberOfDBS;
        }

        private void BrowseControl_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Label is null when the edit ends with no change, and an empty label is refused.
        /// IsLegalPWObjectName may adjust the name through ref. After a rename, the node shows the
        /// name the database kept, so a label the name check adjusted is cancelled too. If the user
        /// declines or the rename fails, CancelEdit puts the old text back. The tree is re-sorted
        /// in every case.
        /// </summary>
        private void EditLabel(object sender, NodeLabelEditEventArgs e)
        {
            Cursor objCursor = Cursor.Current;
            try
            {
                PWObject pwObject = (PWObject)e.Node.Tag;

                if (e.Label != null && e.Label.Length > 0)
                {
                    String strNewName = e.Label;
                    bool bRenamed = false;
                    if (DataBase.IsLegalPWObjectName(ref strNewName))
                    {
                        if (MessageBox.Show(String.Format("{0} {1} ({2}) {3} {4}", Language.srWishToRename, pwObject.Name, pwObject.DataObjectTypeDesc, Language.srTo, strNewName),
                            Language.srConfirm, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                        {
                            Cursor.Current = Cursors.WaitCursor;
                            bRenamed = m_objDataBase.RenamePWObject(pwObject, strNewName);
                            e.Node.Text = pwObject.Name;
                        }
                    }
                    else
                    {
                        MessageBox.Show(String.Format(Language.srNameContainsIllegalCharacters, "\\/:*?\"<>|@,!"));
                    }
                    e.CancelEdit = !bRenamed || strNewName != e.Label;
                }
                else
                {
                    e.CancelEdit = true;
                }
                // Puts back the LabelEdit value the rename menu saved before it forced editing on.
                m_objBrowseControl.LabelEdit = bOldLabelEdit;
            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, Language.srDalleRex);
            }
            finally
            {
                // Sorting in finally re-places the node under its final name even when the rename
                // threw.
                m_objBrowseControl.Sort();
                Cursor.Current = objCursor;
            }
        }

        /// <summary>
        /// Greys the toolbar for the node recorded at MouseDown, which is null when the click was
        /// on empty space.
        /// </summary>
        private void Node_Click(object sender, EventArgs e)
        {
            GreyButtons(m_trnClickedNode);
        }

        private void m_objBrowseControl_NodeMouseHover(object sender, TreeNodeMouseHoverEventArgs e)
        {
            SetToolTipText(e.Node);
        }

        #endregion
        #region Initialise()

        /// <summary>
        /// Wires every tree event. The AfterCollapse and AfterExpand handlers added here are
        /// detached and attached again around each build.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowseControl));
            this.m_objContextMenu = new System.Windows.Forms.ContextMenu();
            this.imgBrowseList = new System.Windows.Forms.ImageList(this.components);
            this.imgBrowseBar = new System.Windows.Forms.ImageList(this.components);
            this.m_tpLocal = new System.Windows.Forms.TabPage();
            this.m_objBrowseControl = new System.Windows.Forms.TreeView();
            this.m_tabControl = new System.Windows.Forms.TabControl();
            this.m_tpLocal.SuspendLayout();
            this.m_tabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_objContextMenu
            // 
            this.m_objContextMenu.Popup += new System.EventHandler(this.m_objContextMenu_Popup);
            // 
            // imgBrowseList
            // 
            this.imgBrowseList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imgBrowseList, "imgBrowseList");
            this.imgBrowseList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // imgBrowseBar
            // 
            this.imgBrowseBar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgBrowseBar.ImageStream")));
            this.imgBrowseBar.TransparentColor = System.Drawing.Color.Transparent;
            this.imgBrowseBar.Images.SetKeyName(0, "");
            this.imgBrowseBar.Images.SetKeyName(1, "");
            this.imgBrowseBar.Images.SetKeyName(2, "");
            this.imgBrowseBar.Images.SetKeyName(3, "");
            this.imgBrowseBar.Images.SetKeyName(4, "");
            this.imgBrowseBar.Images.SetKeyName(5, "");
            this.imgBrowseBar.Images.SetKeyName(6, "");
            this.imgBrowseBar.Images.SetKeyName(7, "");
            this.imgBrowseBar.Images.SetKeyName(8, "");
            this.imgBrowseBar.Images.SetKeyName(9, "");
            this.imgBrowseBar.Images.SetKeyName(10, "");
            this.imgBrowseBar.Images.SetKeyName(11, "");
            // 
            // m_tpLocal
            // 
            this.m_tpLocal.Controls.Add(this.m_objBrowseControl);
            resources.ApplyResources(this.m_tpLocal, "m_tpLocal");
            this.m_tpLocal.Name = "m_tpLocal";
            this.m_tpLocal.UseVisualStyleBackColor = true;
            // 
            // m_objBrowseControl
            // 
            this.m_objBrowseControl.AccessibleRole = System.Windows.Forms.AccessibleRole.ScrollBar;
            this.m_objBrowseControl.AllowDrop = true;
            resources.ApplyResources(this.m_objBrowseControl, "m_objBrowseControl");
            this.m_objBrowseControl.ContextMenu = this.m_objContextMenu;
            this.m_objBrowseControl.HideSelection = false;
            this.m_objBrowseControl.HotTracking = true;
            this.m_objBrowseControl.ImageList = this.imgBrowseList;
            this.m_objBrowseControl.ItemHeight = 16;
            this.m_objBrowseControl.Name = "m_objBrowseControl";
            this.m_objBrowseControl.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.m_objBrowseControl_BeforeLabelEdit);
            this.m_objBrowseControl.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.EditLabel);
            this.m_objBrowseControl.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.m_objBrowseControl_AfterCollapse);
            this.m_objBrowseControl.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.m_objBrowseControl_AfterExpand);
            this.m_objBrowseControl.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.trvBrowse_ItemDrag);
            this.m_objBrowseControl.NodeMouseHover += new System.Windows.Forms.TreeNodeMouseHoverEventHandler(this.m_objBrowseControl_NodeMouseHover);
            this.m_objBrowseControl.Click += new System.EventHandler(this.Node_Click);
            this.m_objBrowseControl.DragDrop += new System.Windows.Forms.DragEventHandler(this.trvBrowse_DragDrop);
            this.m_objBrowseControl.DragEnter += new System.Windows.Forms.DragEventHandler(this.trvBrowse_DragEnter);
            this.m_objBrowseControl.DragOver += new System.Windows.Forms.DragEventHandler(this.m_objBrowseControl_DragOver);
            this.m_objBrowseControl.DoubleClick += new System.EventHandler(this.trvBrowse_DoubleClick);
            this.m_objBrowseControl.KeyUp += new System.Windows.Forms.KeyEventHandler(this.trvBrowse_KeyUp);
            this.m_objBrowseControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trvBrowse_MouseDown);
            // 
            // m_tabControl
            // 
            resources.ApplyResources(this.m_tabControl, "m_tabControl");
            this.m_tabControl.Controls.Add(this.m_tpLocal);
            this.m_tabControl.Name = "m_tabControl";
            this.m_tabControl.SelectedIndex = 0;
            this.m_tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.m_tabControl_Selected);
            // 
            // BrowseControl
            // 
            this.AllowDrop = true;
            this.Controls.Add(this.m_tabControl);
            this.Name = "BrowseControl";
            resources.ApplyResources(this, "$this");
            this.Resize += new System.EventHandler(this.BrowseControl_Resize);
            this.m_tpLocal.ResumeLayout(false);
            this.m_tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
        #region IBrowseControl Members

        string IPlugBI.PlugID
        {
            get { return "BrowseWindow"; }
        }

        string IPlugBI.Name
        {
            get { return "BrowseWindow (DalleRex Browse Plug-in"; }
        }

        string IPlugBI.Version
        {
            get { return "1.00.00"; }
        }

        IHostBI IPlugBI.Host
        {
            get
            {
                return m_objHost;
            }
            set
            {
                m_objHost = value;
            }
        }

        /// <summary>
        /// Dispatches host commands by lower-case name and returns true when a command is handled.
        /// Commands that change icons, the toolbar or the menus affect the cached toolbar and menu
        /// only if sent before ToolBars or MenuItems is read. Commands with several arguments pass
        /// them in an ArrayList in ArgIn.
        /// </summary>
        bool IPlugBI.Exec(PlugCmd a_objCmd)
        {
            bool bAnswer = false;

            //an object to store all the arguments being received
            ArrayList arrArguments = a_objCmd.ArgIn as ArrayList;

            switch (a_objCmd.Cmd)
            {
                case "changesorttype":
                    // ArgIn holds the sort type itself here, not an ArrayList.
                    m_eSortType = (DataBase.NodeSortType)a_objCmd.ArgIn;
                    bAnswer = true;
                    break;
                case "changesiteicon":
                    // The icon is taken at 16x16 to match the tree's images.
                    m_imgSite = new Icon(((Icon)arrArguments[0]), 16, 16).ToBitmap();
                    // Index 3 is the site image (written as 4 - 1); the optional second icon
                    // replaces index 7, the image seterrorobject puts on a node.
                    imgBrowseList.Images[4 - 1] = m_imgSite;
                    if (arrArguments.Count > 1)
                        imgBrowseList.Images[8 - 1] = new Icon(((Icon)arrArguments[1]), 16, 16).ToBitmap();
                    bAnswer = true;
                    break;
                case "changesiteerroricon":
                    break;
                case "seterrorobject":
                    TreeNode nodeObject = FindNode(a_objCmd.ArgIn as PWObject);
                    if (nodeObject != null)
                    {
                        // Marks the object's main-tree node with image 7; an object with no node
                        // is ignored, but the command still reports success.
                        nodeObject.ImageIndex = 7;
                        nodeObject.SelectedImageIndex = 7;
                    }
                    bAnswer = true;
                    break;
                case "hideformatdatamenu":
                    m_bShowFormatDataMenu = false;
                    bAnswer = true;
                    break;
                case "changeloggingfunctiondetails":
                    m_strLoggingFunctionDesc = (string)arrArguments[0];
                    m_imgLoggingFunction = new Icon(((Icon)arrArguments[1]),
                        16, 16).ToBitmap();
                    // Index 4 is the logging function image.
                    imgBrowseList.Images[5 - 1] = m_imgLoggingFunction;
                    bAnswer = true;
                    break;
                case "hideaddsiteicon":
                    m_bShowAddSiteToolButton = false;
                    bAnswer = true;
                    break;
                case "getpwimages":
                    GetImages(ref a_objCmd);
                    bAnswer = true;
                    break;
                case "findpwobject":
                    GetPWObject(ref a_objCmd);
                    bAnswer = true;
                    break;
                case "getselectedpwobject":
                    GetSelectedPWObject(ref a_objCmd);
                    bAnswer = true;
                    break;
                case "getselectedloggeddata":
                    GetSelectedLoggedData(ref a_objCmd);
                    bAnswer = true;
                    break;
                case "postinitall":
                    // Gets the database if none is held yet and starts the first build.
                    InitialiseDataBase();
                    bAnswer = true;
                    break;
                case "newsiteavailable":
                    // Reports, under this name, the kind of site this plug-in can create;
                    // createnewsite later matches the same name.
                    a_objCmd.ArgOut = Language.srDerivedSite;
                    return true;
                case "createnewsite":
                    {
                        ArrayList ar = a_objCmd.ArgIn as ArrayList;

                        // Acts only on the derived-site entry announced by newsiteavailable. The
                        // last clicked node is the place it is created for; with none, nothing is.
                        if (ar == null || !ar[0].ToString().Equals(Language.srDerivedSite) || m_trnClickedNode == null)
                        {
                            break;
                        }
                        var pwObject = (PWObject)m_trnClickedNode.Tag;
                        Valmebex.DerivedSite.DerivedSiteView.ShowInstance(m_objDataBase, pwObject, m_objHost, true);
                    }
                    break;
                default:
                    bAnswer = false;
                    break;
            }
            return bAnswer;
        }
        /// <summary>
        /// Case-insensitive match on the single action this plug-in supports.
        /// </summary>
        bool IPlugBI.Support(String strAction)
        {
            return strAction.ToLower() == "$browser";
        }

        /// <summary>
        /// Asks the host to integrate this control, greys every button as for no selection, takes
        /// the host's database, and then adds any plug-in database tabs.
        /// </summary>
        void IPlugBI.Init()
        {
            ////create the plugcommand that we will be sending to get integrate control 
            PlugCmd objPlugCmd = new PlugCmd(this, "Host", "IntegrateControl", this);
            //send the plugcmd
            m_objHost.Execute(objPlugCmd);
            GreyButtons(null);

            m_objDataBase = m_objHost.GetAppInfo().Database as DataBase;
            LoadDatabases();
        }

        /// <summary>
        /// Detaches the handlers added in InitialiseDataBase and OnBuildDatabaseFinish.
        /// </summary>
        void IPlugBI.Term()
        {
            if (m_objDataBase != null)
            {
                m_objDataBase.OnBuildDatabaseStartEventHandler -= new BuildDatabaseStartEventHandler(this.OnBuildDatabaseStart);
                m_objDataBase.OnBuildDatabaseFinishEventHandler -= new BuildDatabaseFinishEventHandler(this.OnBuildDatabaseFinish);
                m_objDataBase.OnViewUpdateEventHandler -= OnViewUpdateEventHandler;
                m_objDataBase.OnViewNameChanged -= m_objDataBase_OnViewNameChanged;
                m_objDataBase.OnViewAdded -= m_objDataBase_OnViewAdded;
                m_objDataBase.OnViewRemoved -= m_objDataBase_OnViewRemoved;
                m_objDataBase.OnMove -= new OnMoveDelegate(OnMove);
                m_objDataBase.OnAddPWObjectEventHandler -= new AddPWObjectEventHandler(this.OnAddPWObject);
                m_objDataBase.OnAddLoggingFunction -= new OnAddLoggingFunctionDelegate(this.OnAddLoggingFunction);
                m_objDataBase.OnRemovePWObjectEventHandler -= new RemovePWObjectEventHandler(this.OnRemovePWObject);
                m_objDataBase.OnRenamePWObjectEventHandler -= new RenamePWObjectEventHandler(this.OnRenamePWObject);
                m_objDataBase.OnPreUpdateLoggingFunction -= new OnPreUpdateLoggingFunctionDelegate(this.OnPreUpdateLoggingFunction);
                m_objDataBase.OnSetConfigEventHandler -= new OnSetConfigEventHandler(m_objDataBase_OnSetConfigEventHandler);
            }
        }

        /// <summary>
        /// Only FormatDataType is known, and objData must then be a LoggingFunction; any other id
        /// returns null.
        /// </summary>
        IPlugInForm IPlugBI.CreateForm(int iPlugInFormID, Object objData)
        {
            IPlugInForm retVal = null;

            if (iPlugInFormID == (int)FormID.FormatDataType)
            {
                retVal = new FormatDataTypeForm(this, (LoggingFunction)objData);
            }

            return retVal;
        }

        PWStatusBarPanel[] IPlugBI.StatusBarPanels
        {
            get
            {
                //there are no status bar panels we need to show here so return null
                return null;
            }
        }

        //This property overides the standard collection of toolbars on the main form.
        PWToolBar[] IPlugBI.ToolBars
        {
            // Built once and then cached. The buttons made by BuildSearchToolBar and
            // BuildRefreshToolBar are moved onto this toolbar. A ToolStripItem has a single owner,
            // so the strips those methods return are left without them and are not used (the
            // refresh strip is emptied first: Mono keeps a moved item listed, and laid out, in its
            // old strip too). The order of the Items.Add calls defines m_enuToolBarButton.
            get
            {
                if (m_objToolBar == null)
                {
                    BuildSearchToolBar();
                    BuildRefreshToolBar().Items.Clear();
                    
                    System.ComponentModel.Container components = new System.ComponentModel.Container();
                    System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BrowseControl));
                    this.m_objToolBar = new PWToolBar();
                    this.tlbrBtnAddGroup = new System.Windows.Forms.ToolStripButton();
                    this.tlbrBtnRemoveGroup = new System.Windows.Forms.ToolStripButton();
                    this.tlbrBtnAddSubGroup = new System.Windows.Forms.ToolStripButton();
                    this.tlbrBtnRemoveSubGroup = new System.Windows.Forms.ToolStripButton();
                    this.tlbrBtnAddSite = new System.Windows.Forms.ToolStripButton();
                    this.tlbrBtnRemoveSite = new System.Windows.Forms.ToolStripButton();
                    this.tlbrBtnRemoveLoggingFunction = new System.Windows.Forms.ToolStripButton();
                    ImageList imageList1 = new ImageList(components);

                    m_objToolBar.Items.Add(m_objcomboSearch);
                    m_objToolBar.Items.Add(m_objbtnSearch);
                    m_objToolBar.Items.Add(m_objbtnFindPrevious);
                    m_objToolBar.Items.Add(m_objbtnFindNext);
                    m_objToolBar.Items.Add(new ToolStripSeparator());
                    m_objToolBar.Items.Add(this.m_objbtnRefreshDatabase);
                    m_objToolBar.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                    // Both branches add the same items in the same order, so the indices in
                    // m_enuToolBarButton hold either way; the add-site button is hidden rather
                    // than left out.
                    if (this.m_bShowAddSiteToolButton)
                    {
                        m_objToolBar.Items.Add(this.tlbrBtnAddGroup);
                        m_objToolBar.Items.Add(this.tlbrBtnRemoveGroup);
                        m_objToolBar.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                        m_objToolBar.Items.Add(this.tlbrBtnAddSubGroup);
                        m_objToolBar.Items.Add(this.tlbrBtnRemoveSubGroup);
                        m_objToolBar.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                        m_objToolBar.Items.Add(this.tlbrBtnAddSite);
                        m_objToolBar.Items.Add(this.tlbrBtnRemoveSite);
                        m_objToolBar.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                        m_objToolBar.Items.Add(this.tlbrBtnRemoveLoggingFunction);
                    }
                    else
                    {
                        m_objToolBar.Items.Add(this.tlbrBtnAddGroup);
                        m_objToolBar.Items.Add(this.tlbrBtnRemoveGroup);
                        m_objToolBar.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                        m_objToolBar.Items.Add(this.tlbrBtnAddSubGroup);
                        m_objToolBar.Items.Add(this.tlbrBtnRemoveSubGroup);
                        m_objToolBar.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                        m_objToolBar.Items.Add(this.tlbrBtnAddSite);
                        this.tlbrBtnAddSite.Visible = false;
                        m_objToolBar.Items.Add(this.tlbrBtnRemoveSite);
                        m_objToolBar.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                        m_objToolBar.Items.Add(this.tlbrBtnRemoveLoggingFunction);
                    }
                    m_objToolBar.ImageList = imageList1;
                    m_objToolBar.Name = "tlbrBrowse";
                    m_objToolBar.Dock = System.Windows.Forms.DockStyle.Top;
                    m_objToolBar.TabIndex = 0;
                    // Every click goes to BrowseButtonClick, which turns the clicked item's index
                    // into an action.
                    m_objToolBar.ItemClicked += new ToolStripItemClickedEventHandler(BrowseButtonClick);
                    // 
                    // tlbrBtnAddGroup
                    // 
                    this.tlbrBtnAddGroup.ImageIndex = 0;
                    this.tlbrBtnAddGroup.ToolTipText = Language.srAddGroup;
                    this.tlbrBtnAddGroup.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
                    // 
                    // tlbrBtnRemoveGroup
                    // 
                    this.tlbrBtnRemoveGroup.ImageIndex = 1;
                    this.tlbrBtnRemoveGroup.ToolTipText = Language.srDeleteGroup;
                    this.tlbrBtnRemoveGroup.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
                    // 
                    // tlbrBtnAddSubGroup
                    // 
                    this.tlbrBtnAddSubGroup.ImageIndex = 2;
                    this.tlbrBtnAddSubGroup.ToolTipText = Language.srAddSubGroup;
                    this.tlbrBtnAddSubGroup.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
                    // 
                    // tlbrBtnRemoveSubGroup
                    // 
                    this.tlbrBtnRemoveSubGroup.ImageIndex = 3;
                    this.tlbrBtnRemoveSubGroup.ToolTipText = Language.srDeleteSubGroup;
                    this.tlbrBtnRemoveSubGroup.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
                    // 
                    // tlbrBtnAddSite
                    // 
                    this.tlbrBtnAddSite.ImageIndex = 4;
                    this.tlbrBtnAddSite.ToolTipText = Language.srAddSite;
                    this.tlbrBtnAddSite.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
                    // 
                    // tlbrBtnRemoveSite
                    // 
                    this.tlbrBtnRemoveSite.ImageIndex = 5;
                    this.tlbrBtnRemoveSite.ToolTipText = Language.srDeleteSite;
                    this.tlbrBtnRemoveSite.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
                    // 
                    // tlbrBtnRemoveLoggingFunction
                    // 
                    this.tlbrBtnRemoveLoggingFunction.ImageIndex = 7;
                    // The description from changeloggingfunctiondetails, when set, replaces the
                    // generic tooltip.
                    if (m_strLoggingFunctionDesc.Length > 0)
                    {
                        this.tlbrBtnRemoveLoggingFunction.ToolTipText = Language.srDelete + " " + m_strLoggingFunctionDesc;
                    }
                    else
                    {
                        this.tlbrBtnRemoveLoggingFunction.ToolTipText = Language.srDeleteLoggingFunction;
                    }
                    this.tlbrBtnRemoveLoggingFunction.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
                    imageList1.ImageSize = new System.Drawing.Size(16, 16);
                    // Loaded from the same resource as imgBrowseBar, so this separate list can be
                    // changed: slots 4 and 5 take the site icon and its delete overlay, 6 and 7
                    // the logging function icon and its overlay.
                    imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgBrowseBar.ImageStream")));
                    imageList1.TransparentColor = System.Drawing.Color.Transparent;
                    if (m_imgSite != null)
                    {
                        imageList1.Images[4] = m_imgSite;
                        imageList1.Images[5] = AddDeleteIcon((Bitmap)m_imgSite);
                    }
                    if (m_imgLoggingFunction != null)
                    {
                        imageList1.Images[6] = m_imgLoggingFunction;
                        imageList1.Images[7] = AddDeleteIcon((Bitmap)m_imgLoggingFunction);
                    }
                    m_objToolBar.GripStyle = ToolStripGripStyle.Hidden;
                }
                return

                new PWToolBar[] { m_objToolBar };
            }
        }

        /// <summary>
        /// Builds fresh items on every read and keeps them in the fields GreyButtons updates. The
        /// format data item and its separator come last, and only while the format data menu has
        /// not been hidden.
        /// </summary>
        PWMenuItem[] IPlugBI.MenuItems
        {
            get
            {
                m_mniDelete = new PWMenuItem(Language.srDelete, Language.srDataBase, this);
                m_mniDelete.Click += new EventHandler(mniDeleteMenuItem_Click);

                m_mniBulkDelete = new PWMenuItem(Language.srBulkDelete, Language.srDataBase, this);
                m_mniBulkDelete.Click += new EventHandler(mniBulkDeleteMenuItem_Click);

                m_mniViews = new PWMenuItem(Language.srViews, Language.srDataBase, this);
                m_mniViews.Click += new EventHandler(m_mniViews_Click);

                m_mniBulkMove = new PWMenuItem(Language.srBulkMove, Language.srDataBase, this);
                m_mniBulkMove.Click += new EventHandler(mniBulkMoveMenuItem_Click);

                m_mniRename = new PWMenuItem(Language.srRename, Language.srDataBase, this);
                m_mniRename.Click += new EventHandler(mniRenameMenuItem_Click);

                mniSeparator = new PWMenuItem("-", Language.srDataBase, this);
                if (m_bShowFormatDataMenu == true)
                {
                    m_mniChangeType = new PWMenuItem(Language.srFormatDataType, Language.srDataBase, this);
                    m_mniChangeType.Click += new EventHandler(m_mniChangeTypeMenuItem_Click);
                }
                if (m_bShowFormatDataMenu == true)
                    return new PWMenuItem[] { m_mniDelete, m_mniBulkDelete, m_mniRename, m_mniBulkMove, m_mniViews, mniSeparator, m_mniChangeType };
                return new PWMenuItem[] { m_mniDelete, m_mniBulkDelete, m_mniRename, m_mniBulkMove, m_mniViews };
            }
        }

        PWContextMenuItem[] IPlugBI.ContextMenuItems(string a_strLoggerName, PWObject objPWObject)
        {
            //no special menu for this plug-in		
            return null;
        }

        PWTabPage[] IPlugBI.PropertyPages
        {
            get
            {
                //there are no tables that need to be displayed on the configuration tabpage
                return null;
            }
        }

        void IPlugBI.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
        {
            //there are no properties associated with this plug in
        }


        #endregion
        #region Custom Stuff

        /// <summary>
        /// Creates the search buttons from toolbar images 8 to 10 and attaches the combo box
        /// handlers; each call would attach them again, and ToolBars calls it only once.
        /// </summary>
        private ToolStrip BuildSearchToolBar()
        {
            //set the functionality of the search combo box
            m_objcomboSearch.TextChanged += new EventHandler(comboSearch_TextChanged);
            m_objcomboSearch.KeyPress += new KeyPressEventHandler(comboSearch_KeyPressed);
            m_objcomboSearch.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;

            //set up the search button
            m_objbtnSearch = new ToolStripButton("", imgBrowseBar.Images[8], new EventHandler(btnSearch_Click), "Search Button");
            m_objbtnSearch.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            m_objbtnSearch.ToolTipText = Language.srSearch;

            //set up the Find Previous button
            m_objbtnFindPrevious = new ToolStripButton("", imgBrowseBar.Images[9], new EventHandler(btnFindPrevious_Click), "Search Previous Button");
            m_objbtnFindPrevious.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            m_objbtnFindPrevious.ToolTipText = Language.srSearchPrevious;

            //set up the Find Next Buttton
            m_objbtnFindNext = new ToolStripButton("", imgBrowseBar.Images[10], new EventHandler(btnFindNext_Click), "Search Next Button");
            m_objbtnFindNext.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            m_objbtnFindNext.ToolTipText = Language.srSearchNext;

            //define the search toolbar and add the components to it.
            return new PWToolBar()
            {
                Items = { m_objcomboSearch, m_objbtnSearch, m_objbtnFindPrevious, m_objbtnFindNext },
                GripStyle = ToolStripGripStyle.Hidden,
                Name = "SearchBar"
            };
        }

        private ToolStrip BuildRefreshToolBar()
        {
            //refresh the database button.
            m_objbtnRefreshDatabase = new ToolStripButton("", Images.RefreshDatabase, new EventHandler(btnRefreshDatabase_Click), "Refresh Database");
            m_objbtnRefreshDatabase.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            m_objbtnRefreshDatabase.ToolTipText = Language.srRefreshDatabase;

            //define and return the refresh toolbar with the componenets set up for the buttons required.
            return new PWToolBar()
            {
                Items = { m_objbtnRefreshDatabase },
                GripStyle = ToolStripGripStyle.Hidden,
                Name = "RefreshDatabaseBar"
            };
        }


        /// <summary>
        /// Values are positions in m_objToolBar.Items: 0 combo box, 1 search, 2 previous, 3 next, 4
        /// separator, 5 refresh, 6 separator, 7 add group, 8 remove group, 9 separator, 10 add
        /// subgroup, 11 remove subgroup, 12 separator, 13 add site, 14 remove site, 15 separator,
        /// 16 remove logging function. Changing the add order in ToolBars shifts them.
        /// </summary>
        enum m_enuToolBarButton
        {
            m_enuAddGroup = 7,
            m_enuRemoveGroup = 8,
            m_enuAddSubGroup = 10,
            m_enuRemoveSubGroup = 11,
            m_enuAddSite = 13,
            m_enuRemoveSite = 14,
            m_enuRemoveLoggingFunction = 16
        } ;

        /// <summary>
        /// Indices with no enum case, such as the search and refresh items, fall through the
        /// switch, since those buttons have their own click handlers. Every branch works on
        /// SelectedNode, and GreyButtons runs after any action.
        /// </summary>
        private void BrowseButtonClick(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs tleTBEA)
        {
            int iButtonIndex = m_objToolBar.Items.IndexOf(tleTBEA.ClickedItem);
            TreeNode trnSelectedItem = m_objBrowseControl.SelectedNode;
            m_enuToolBarButton enuButton = (m_enuToolBarButton)iButtonIndex;

            switch (enuButton)
            {
                case m_enuToolBarButton.m_enuAddGroup:
                    // Takes the first free numbered name under the selected object: with names
                    // ending in 1 and 2 already there, the new group's name ends in 3.
                    int count = 1;
                    while (m_objDataBase.FindObject(Language.srGroup + count.ToString(), ObjectType.Group, (PWObject)trnSelectedItem.Tag, false) != null)
                    {
						count ++;
                    }
                    m_objDataBase.AddPWObject(Language.srGroup + count.ToString(), ObjectType.Group, (PWObject)trnSelectedItem.Tag);
                    break;
                case m_enuToolBarButton.m_enuAddSubGroup:
                    int subGroupCount = 1;
                    // Unlike the group case, the free-name search for subgroups passes no parent
                    // object to FindObject.
                    while (m_objDataBase.FindObject(Language.srSubGroup + subGroupCount.ToString(), ObjectType.SubGroup, null, false) != null)
                    {
                        subGroupCount++;
					}
                    m_objDataBase.AddPWObject(Language.srSubGroup + subGroupCount.ToString(), ObjectType.SubGroup, (PWObject)trnSelectedItem.Tag, false);
                    break;
                case m_enuToolBarButton.m_enuAddSite:
                    NewSite.Show(m_objHost);
                    break;
                case m_enuToolBarButton.m_enuRemoveGroup:
                    // Each remove branch checks the selected object's type again, since the button
                    // alone does not guarantee it, and asks for confirmation before removing.
                    if (((PWObject)trnSelectedItem.Tag).DataObjectType == ObjectType.Group)
                    {
                        if (MessageBox.Show(String.Format("{0} {1} {2}", Language.srDeletionof, trnSelectedItem.Text, Language.srAreYouSure),
							String.Format("{0} {1}",Language.srDelete, trnSelectedItem.Text), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
                        {
                            m_objDataBase.RemovePWObject((PWObject)trnSelectedItem.Tag);
                        }
                    }
                    else
                    {
                        MessageBox.Show(String.Format("{0} {1} {2}", Language.srUnableToRemove, trnSelectedItem.Text, Language.srNode));
                    }
                    break;
                case m_enuToolBarButton.m_enuRemoveSubGroup:
                    if (((PWObject)trnSelectedItem.Tag).DataObjectType == ObjectType.SubGroup)
                    {
                        if (MessageBox.Show(String.Format("{0} {1} {2}", Language.srDeletionof, trnSelectedItem.Text, Language.srAreYouSure),
							String.Format("{0} {1}",Language.srDelete, trnSelectedItem.Text), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
                        {
                            m_objDataBase.RemovePWObject((PWObject)trnSelectedItem.Tag);
                        }
                    }
                    else
                    {
                        MessageBox.Show(String.Format("{0} {1} {2}", Language.srUnableToRemove, trnSelectedItem.Text, Language.srNode));
                    }
                    break;
                case m_enuToolBarButton.m_enuRemoveSite:
                    if (((PWObject)trnSelectedItem.Tag).DataObjectType == ObjectType.Sites)
                    {
                        try
                        {
                            if (MessageBox.Show(String.Format("{0} {1} {2}", Language.srConfirmDeletion, trnSelectedItem.Text, Language.srFromDataBase), String.Format("{0} {1}", Language.srDelete, trnSelectedItem.Text), MessageBoxButtons.OKCancel) == DialogResult.OK)
                            {
                                m_objDataBase.RemovePWObject((PWObject)trnSelectedItem.Tag);
                            }
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show(e.Message, Language.srDalleRex);
                        }
                    }
                    else
                    {
                        MessageBox.Show(String.Format("{0} {1} {2}", Language.srUnableToRemove, trnSelectedItem.Text, Language.srNode));
                    }
                    break;
                case m_enuToolBarButton.m_enuRemoveLoggingFunction:
                    if (((PWObject)trnSelectedItem.Tag).DataObjectType == ObjectType.LoggingFunctions)
                    {
                        if (MessageBox.Show(String.Format("{0} {1} {2}", Language.srConfirmDeletion, trnSelectedItem.Text, Language.srFromDataBase), String.Format("{0} {1}", Language.srDelete, trnSelectedItem.Text), MessageBoxButtons.OKCancel) == DialogResult.OK)
                        {
                            //call the removePWObject function to delete this logging function item from the database
                            m_objDataBase.RemovePWObject((PWObject)trnSelectedItem.Tag);
                        }
                    }
                    else
                    {
                        MessageBox.Show(String.Format("{0} {1} {2}", Language.srUnableToRemove, trnSelectedItem.Text, Language.srNode));
                    }
                    break;
            }
            GreyButtons(m_objBrowseControl.SelectedNode);
        }

        /// <summary>
        /// Enables each toolbar button and menu item for the type of the node's object; a null node
        /// disables them all. Ranges follow ObjectType order: add site is on from Database up to
        /// but not including Sites, delete for Group and above, rename from Group to Sites. Delete
        /// and rename captions get the type's name, or a bare trailing space for other types.
        /// </summary>
        private void GreyButtons(TreeNode a_objTreeNode)
        {
            PWObject pw = a_objTreeNode != null ? (PWObject)a_objTreeNode.Tag : null;

            tlbrBtnAddGroup.Enabled = pw != null && pw.DataObjectType == ObjectType.Database;
            tlbrBtnRemoveGroup.Enabled = pw != null && pw.DataObjectType == ObjectType.Group;
            tlbrBtnAddSubGroup.Enabled = pw != null && pw.DataObjectType == ObjectType.Group;
            tlbrBtnRemoveSubGroup.Enabled = pw != null && pw.DataObjectType == ObjectType.SubGroup;
            tlbrBtnAddSite.Enabled = pw != null && pw.DataObjectType < ObjectType.Sites && pw.DataObjectType >= ObjectType.Database;
            tlbrBtnRemoveSite.Enabled = pw != null && pw.DataObjectType == ObjectType.Sites;
            tlbrBtnRemoveLoggingFunction.Enabled = pw != null && pw.DataObjectType == ObjectType.LoggingFunctions;
            if (m_mniDelete != null)
                m_mniDelete.Enabled = pw != null && pw.DataObjectType >= ObjectType.Group;
            if (m_mniRename != null)
                m_mniRename.Enabled = pw != null && pw.DataObjectType >= ObjectType.Group && pw.DataObjectType <= ObjectType.Sites;
            if (m_mniChangeType != null)
                m_mniChangeType.Enabled = tlbrBtnRemoveLoggingFunction.Enabled;

            if (pw != null)
            {
                string s = "";
                switch (pw.DataObjectType)
                {
                    case ObjectType.Group:
                        s += Language.srGroup;
                        break;
                    case ObjectType.SubGroup:
                        s += Language.srSubGroup;
                        break;
                    case ObjectType.Sites:
                        s += Language.srSite;
                        break;
                    default:
                        break;
                }
                if (m_mniDelete != null)
                    m_mniDelete.Text = String.Format("{0} {1}", Language.srDelete, s);

                if (m_mniRename != null)
                    m_mniRename.Text = String.Format("{0} {1}", Language.srRename, s);
            }
        }

        /// <summary>
        /// Views is added before the root, so it is the first top-level node. Later builds find
        /// both in place and only clear the root's children, leaving Views to PopulateViews.
        /// </summary>
        private void InitializeTree()
        {
            try
            {
                if (m_objBrowseControl.Nodes.Count == 0)
                {
                    m_objBrowseControl.Nodes.Add(m_trnViews);
                    m_objBrowseControl.Nodes.Add(m_trnRootNode);
                }
                m_trnRootNode.Nodes.Clear();
            }
            catch (Exception objException)
            {
                // Any failure is wrapped in a BrowseControlException with a localised message.
                throw new BrowseControlException(Language.srUnableToCreateTreeStructure, objException);
            }
        }

        /// <summary>
        /// Starts at the database root, so the Views branch is never searched through this
        /// overload.
        /// </summary>
        private TreeNode RecurseNodes(RecurseNodesHandler OnRecurseNodesHandler, Object objData)
        {
            return RecurseNodes(OnRecurseNodesHandler, objData, m_trnRootNode);
        }

        public delegate TreeNode RecurseNodesHandler(TreeNode objTreeNode, Object objData);

        /// <summary>
        /// Depth-first, each parent before its children, stopping at the first node for which the
        /// handler returns non-null; that node is returned, or null when none qualifies.
        /// </summary>
        private TreeNode RecurseNodes(RecurseNodesHandler OnRecurseNodesHandler, Object objData, TreeNode objTreeNode)
        {
            TreeNode objAnswer = OnRecurseNodesHandler(objTreeNode, objData);

            if (objAnswer == null)
            {
                foreach (TreeNode objChildNode in objTreeNode.Nodes)
                {
                    objAnswer = RecurseNodes(OnRecurseNodesHandler, objData, objChildNode);
                    if (objAnswer != null)
                    {
                        break;
                    }
                }
            }
            return objAnswer;
        }

        /// <summary>
        /// Case-insensitive substring test on upper-case copies of both strings; an empty search
        /// string matches every node.
        /// </summary>
        private bool Match(String strSearch, String strDest)
        {
            return (strDest.ToUpper().IndexOf(strSearch.ToUpper()) >= 0);
        }

        /// <summary>
        /// Used by Search: returns the first match from the root even if it was found before, and
        /// records it in the search list once. Shadow nodes are skipped.
        /// </summary>
        private TreeNode MatchNodeTextInclusive(TreeNode objTreeNode, Object objData)
        {
            TreeNode objAnswer = null;
            if (Match((String)objData, objTreeNode.Text) && !(IsShadowNode(objTreeNode)))
            {
                if (!m_objSearchList.Contains(objTreeNode))
                {
                    m_objSearchList.Add(objTreeNode);
                }
                objAnswer = objTreeNode;
            }
            return objAnswer;
        }

        /// <summary>
        /// Used by Find Next: skips nodes already in the search list, so each call returns the next
        /// unvisited match in tree order and records it.
        /// </summary>
        private TreeNode MatchNextNodeTextInclusive(TreeNode objTreeNode, Object objData)
        {
            TreeNode objAnswer = null;
            if (!(m_objSearchList.Contains(objTreeNode)))
            {
                if (Match((String)objData, objTreeNode.Text) && !(IsShadowNode(objTreeNode)))
                {
                    m_objSearchList.Add(objTreeNode);
                    objAnswer = objTreeNode;
                }
            }
            return objAnswer;
        }

        /// <summary>
        /// Matches by reference on the Tag, ignoring shadow nodes that share the same object.
        /// </summary>
        private TreeNode MatchNodePWObject(TreeNode objTreeNode, Object objData)
        {
            return (((PWObject)objTreeNode.Tag != (PWObject)objData) || (IsShadowNode(objTreeNode))) ? null : objTreeNode;
        }

        private TreeNode FindNodeInclusive(String strText)
        {
            return RecurseNodes(new RecurseNodesHandler(MatchNodeTextInclusive), strText);
        }

        /// <summary>
        /// Only the main tree is searched, and shadow nodes are never returned.
        /// </summary>
        private TreeNode FindNode(PWObject objPWObject)
        {
            return FindNode(objPWObject, m_trnRootNode);
        }
        public TreeNode FindNode(PWObject objPWObject, TreeNode objRootNode)
        {
            return RecurseNodes(new RecurseNodesHandler(MatchNodePWObject), objPWObject, objRootNode);
        }

        /// <summary>
        /// Passes the exception to the host's showerror command rather than showing it here.
        /// </summary>
        private void ShowFatalException(Exception objException)
        {
            PlugCmd objPlugCmd = new PlugCmd(this, "Host", "showerror", objException);
            m_objHost.Execute(objPlugCmd);
        }

        /// <summary>
        /// PDAPWObject payloads are copied and PWObject payloads moved. Dropping on empty space
        /// targets the root. Structure objects are added only when CopyCEData reports no flows, and
        /// only one level of children. Exceptions in that step are reported.
        /// </summary>
        private void trvBrowse_DragDrop(Object a_objSender, DragEventArgs a_DragEvent)
        {
            if (a_DragEvent.Data.GetDataPresent(typeof(PDAPWObject)))
            {
                PDAPWObject pdaPWObject = (PDAPWObject)a_DragEvent.Data.GetData(typeof(PDAPWObject));
                if (pdaPWObject.DataObjectType != ObjectType.Database)
                {
                    TreeNode trnItem = m_objBrowseControl.GetNodeAt(m_objBrowseControl.PointToClient(new Point(a_DragEvent.X, a_DragEvent.Y)));
                    if (trnItem == null) trnItem = m_trnRootNode;
                    {
                        bool bHasFlows = false;
                        if (m_objDataBase.CopyCEData(pdaPWObject, ref bHasFlows))
                        {
                            try
                            {
                                if (!bHasFlows)
                                {
                                    PWObject pwItem = m_objDataBase.AddPWObject(pdaPWObject.Name, pdaPWObject.DataObjectType, (PWObject)trnItem.Tag);
                                    foreach (PDAPWObject pdaChild in pdaPWObject.Children.ToArray())
                                    {
                                        m_objDataBase.AddPWObject(pdaChild.Name, pdaChild.DataObjectType, pwItem);
                                    }
                                    m_objDataBase.SaveCEFileStructure();
                                }
                            }
                            catch (Exception objException)
                            {
                                ShowFatalException(objException);
                            }
                        }
                    }
                }
            }
            else if (a_DragEvent.Data.GetDataPresent(typeof(PWObject)))
            {
                PWObject pwObjectDestination = (PWObject)(m_objBrowseControl.GetNodeAt(m_objBrowseControl.PointToClient(new Point(a_DragEvent.X, a_DragEvent.Y))) ?? m_trnRootNode).Tag;
                PWObject pwObject = (PWObject)a_DragEvent.Data.GetData(typeof(PWObject));
                if (m_objDataBase.CanMoveObject(pwObject, pwObjectDestination))
                {
                    // View entries and the Views node are neither moved nor used as targets, since
                    // PopulateViews builds them rather than taking them from the database tree.
                    if (!pwObject.CustomValues.ContainsKey("IsViewRoot") && !pwObject.CustomValues.ContainsKey("IsView") && !pwObjectDestination.CustomValues.ContainsKey("IsViewRoot") && !pwObjectDestination.CustomValues.ContainsKey("IsView"))
                    {
                        Cursor objCursor = Cursor.Current;
                        Cursor.Current = Cursors.WaitCursor;
                        m_objDataBase.MovePWObject(pwObject, pwObjectDestination, false);
                        //restore the cursor to the ye olde cursor
                        Cursor.Current = objCursor;
                    }
                }
            }
        }

        /// <summary>
        /// PDAPWObject data is offered as a copy and PWObject data as a move, the same split
        /// DragDrop makes.
        /// </summary>
        private void trvBrowse_DragEnter(object a_objSender, System.Windows.Forms.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(PDAPWObject)))
                e.Effect = DragDropEffects.Copy;
            else if (e.Data.GetDataPresent(typeof(PWObject)))
                e.Effect = DragDropEffects.Move;
            else
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// The type is tested as bit flags: an object whose type shares a bit with Nothing, CEData,
        /// Database or Group cannot be dragged, so the Views entries, the root and groups stay put.
        /// CallOnDragStart runs before DoDragDrop, which blocks until the drop ends.
        /// </summary>
        private void trvBrowse_ItemDrag(object a_objSender, System.Windows.Forms.ItemDragEventArgs a_ItemDragEvent)
        {
            PWObject item = (a_ItemDragEvent.Item as TreeNode).Tag as PWObject;
            if ((item.DataObjectType & (ObjectType.Nothing | ObjectType.CEData | ObjectType.Database | ObjectType.Group)) == 0)
            {
                DataObject objDataObject = new DataObject("DalleRex.CommonData.PWObject", item);
                PWObject.CallOnDragStart(item);
                this.DoDragDrop(objDataObject, DragDropEffects.Copy | DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Appends this control's own items after those already added. Sites get phone and serial
        /// clear items; types above Database up to Sites get Rename, and types above Database get
        /// Delete. When other items come before them, a separator goes just ahead of Rename and
        /// Delete: with 3 items there and both added, the count is 5 and the separator goes in at
        /// index 3.
        /// </summary>
        private void AddBrowseMenuItems(PWObject objOwnerPWObject)
        {
            int iCount = 0;
            if (objOwnerPWObject.DataObjectType == ObjectType.Sites)
            {
                m_objContextMenu.MenuItems.Add(new MenuItem(Language.srRemovePhoneNumber, ClearPhoneNumberClicked));
                m_objContextMenu.MenuItems.Add(new MenuItem(Language.srRemoveSerialNumber, ClearSerialNumberClicked));
            }
            if ((objOwnerPWObject.DataObjectType > ObjectType.Database) && (objOwnerPWObject.DataObjectType <= ObjectType.Sites))
            {
                mniRename = new MenuItem(Language.srRename, new System.EventHandler(this.mniRename_Click));
                m_objContextMenu.MenuItems.Add(mniRename);
                iCount++;
            }

            if (objOwnerPWObject.DataObjectType > ObjectType.Database)
            {
                mniDelete = new MenuItem(Language.srDelete, new System.EventHandler(this.mniDelete_Click));
                m_objContextMenu.MenuItems.Add(mniDelete);
                iCount++;
            }
            if (iCount > 0)
            {
                if (m_objContextMenu.MenuItems.Count > iCount)
                {
                    mniSeparator = new PWContextMenuItem("-", ObjectType.Database, this);
                    m_objContextMenu.MenuItems.Add(m_objContextMenu.MenuItems.Count - iCount, mniSeparator);
                }
            }

            switch (objOwnerPWObject.DataObjectType)
            {
                case ObjectType.Nothing:
                    mniEditViews = new MenuItem(Language.srEditViews, mniEditViews_Click);
                    m_objContextMenu.MenuItems.Add(mniEditViews);
                    iCount++;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// After confirmation, clears the clicked site's stored phone number. The database is taken
        /// from the host here, and when GetConfigData returns null nothing changes.
        /// </summary>
        private void ClearPhoneNumberClicked(object sender, EventArgs args)
        {
            if (MessageBox.Show(m_objHost.MainForm, Language.srPhoneNumberAreYouSure, Language.srRemovePhoneNumber, MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                DalleRex.DataBaseLibrary.DataBase objDataBase = m_objHost.GetAppInfo().Database as DalleRex.DataBaseLibrary.DataBase;
                LoggerConfig objLoggerConfig = objDataBase.GetConfigData((PWObject)(m_trnClickedNode.Tag), true);
                if (objLoggerConfig != null)
                {
                    objLoggerConfig.PhoneNumber = String.Empty;
                    objLoggerConfig.AcceptChanges();
                    objDataBase.SetConfigData(objLoggerConfig);
                }
            }
        }

        /// <summary>
        /// The same steps as the phone number action, applied to the serial number.
        /// </summary>
        private void ClearSerialNumberClicked(object sender, EventArgs args)
        {
            if (MessageBox.Show(m_objHost.MainForm, Language.srSerialNumberAreYouSure, Language.srRemoveSerialNumber, MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                DalleRex.DataBaseLibrary.DataBase objDataBase = m_objHost.GetAppInfo().Database as DalleRex.DataBaseLibrary.DataBase;
                LoggerConfig objLoggerConfig = objDataBase.GetConfigData((PWObject)(m_trnClickedNode.Tag), true);
                if (objLoggerConfig != null)
                {
                    objLoggerConfig.SerialNumber = String.Empty;
                    objLoggerConfig.AcceptChanges();
                    objDataBase.SetConfigData(objLoggerConfig);
                }
            }
        }

        /// <summary>
        /// Callback for RecurseObjects at build finish: applies each object's stored IsExpanded to
        /// its main-tree node. Objects without a node are skipped.
        /// </summary>
        private PWObject ExpandItem(PWObject a_objPWObject, object a_Dummy, bool bPWObjectStart)
        {
            TreeNode objNode = FindNode(a_objPWObject);

            if (objNode != null)
            {
                if (a_objPWObject.IsExpanded)
                {
                    objNode.Expand();
                }
                else
                {
                    objNode.Collapse();
                }
            }

            return null;
        }

        /// <summary>
        /// Collects logged data for every logging function at or below the selected object. ArgOut
        /// gets a flat list of pairs: each function's object followed by its LoggingFunction.
        /// </summary>
        private void GetSelectedLoggedData(ref PlugCmd a_objPlugCmd)
        {
            try
            {
                ArrayList listItem = new ArrayList();
                m_objDataBase.RecurseObjects(new RecurseObjectsHandler(this.ReturnSelectedLoggedData), (PWObject)m_objBrowseControl.SelectedNode.Tag, listItem);
                a_objPlugCmd.ArgOut = listItem;
            }
            catch (Exception objException)
            {
                ShowFatalException(objException);
            }
        }

        /// <summary>
        /// Other types add nothing. A logging function with no data shows a message for that
        /// function and is left out of the list.
        /// </summary>
        private PWObject ReturnSelectedLoggedData(PWObject objPW, Object listItems, bool bPWObjectStart)
        {
            PWObject pwResult = null;

            try
            {
                if (objPW.DataObjectType == ObjectType.LoggingFunctions)
                {
                    LoggingFunction aLoggingFunction = m_objDataBase.GetLoggedData(objPW);
                    if (aLoggingFunction != null)
                    {
                        ((ArrayList)listItems).Add(objPW);
                        ((ArrayList)listItems).Add(aLoggingFunction);
                    }
                    else
                    {
                        MessageBox.Show(Language.srNoSuitableDataFound);
                    }
                }
            }
            catch (Exception objException)
            {
                ShowFatalException(objException);
            }

            return pwResult;
        }

        /// <summary>
        /// Hands the host the tree's own image list, including any icons replaced through Exec.
        /// </summary>
        private void GetImages(ref PlugCmd a_objPlugCmd)
        {
            a_objPlugCmd.ArgOut = imgBrowseList;
        } // GetImages

        /// <summary>
        /// ArgIn holds a site name and a logging function name. ArgOut is the function's object
        /// followed by its data when the function is found under the site, the data only when
        /// present; otherwise it is the site object alone.
        /// </summary>
        private void GetPWObject(ref PlugCmd a_objPlugCmd)
        {
            try
            {
                string strSiteName = ((ArrayList)a_objPlugCmd.ArgIn)[0].ToString();
                string strLoggingFunctionName = ((ArrayList)a_objPlugCmd.ArgIn)[1].ToString();

                PWObject pwSite = m_objDataBase.FindObject(strSiteName, ObjectType.Sites, null, false);
                PWObject pwLoggingFunction = m_objDataBase.FindObject(strLoggingFunctionName, ObjectType.LoggingFunctions, pwSite, false);
                PWObject pwSiteLoggerFunction = null;
                LoggingFunction lfLoggingFunction = null;
                if (pwLoggingFunction != null)
                {
                    pwSiteLoggerFunction = pwLoggingFunction;
                    lfLoggingFunction = m_objDataBase.GetLoggedData(pwLoggingFunction);
                }
                else
                {
                    pwSiteLoggerFunction = pwSite;
                }
                ArrayList listItem = new ArrayList();
                listItem.Add(pwSiteLoggerFunction);
                if (lfLoggingFunction != null)
                    listItem.Add(lfLoggingFunction);
                a_objPlugCmd.ArgOut = listItem;
            }
            catch (Exception objException)
            {
                ShowFatalException(objException);
            }
        }

        /// <summary>
        /// ArgOut holds the selected object, followed by its logged data when it is a logging
        /// function that has data.
        /// </summary>
        private void GetSelectedPWObject(ref PlugCmd a_objPlugCmd)
        {
            try
            {
                PWObject pwSite = (PWObject)m_objBrowseControl.SelectedNode.Tag;
                LoggingFunction lfLoggingFunction = null;
                if (pwSite.DataObjectType == ObjectType.LoggingFunctions)
                {
                    lfLoggingFunction = m_objDataBase.GetLoggedData(pwSite);
                }
                ArrayList listItem = new ArrayList();
                listItem.Add(pwSite);
                if (lfLoggingFunction != null)
                    listItem.Add(lfLoggingFunction);
                a_objPlugCmd.ArgOut = listItem;
            }
            catch (Exception objException)
            {
                ShowFatalException(objException);
            }
        }

        /// <summary>
        /// Draws the named embedded icon at 16x16 over the top-left corner of the bitmap and
        /// returns the same bitmap, changed in place. The bitmap's own top-left pixel colour
        /// becomes transparent first, and the overlay uses its pixel at (13,13) as its transparent
        /// colour.
        /// </summary>
        private Bitmap MergeIcon(Bitmap objIconBitmap, String strMergeDescription)
        {
            objIconBitmap.MakeTransparent(objIconBitmap.GetPixel(0, 0));

            // Graphics object for adding the site error icon.
            Graphics objGraphics = Graphics.FromImage(objIconBitmap);

            // Add the error symbol to site icon.  Make it smaller and place it at 0,0.
            Icon objMergeIcon = new Icon(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(strMergeDescription)), 16, 16);
            Bitmap bmIconBitmap = objMergeIcon.ToBitmap();
            // Set errorbitmap transparency using 13,13 as transparent colour.
            bmIconBitmap.MakeTransparent(bmIconBitmap.GetPixel(13, 13));
            objGraphics.DrawImage(bmIconBitmap, 0, 0);

            return objIconBitmap;

        }

        private Bitmap AddDeleteIcon(Icon objIcon)
        {
            return AddDeleteIcon(objIcon.ToBitmap());
        }

        /// <summary>
        /// Used by ToolBars to make the delete images for the custom site and logging function
        /// icons.
        /// </summary>
        private Bitmap AddDeleteIcon(Bitmap objIconBitmap)
        {
            return MergeIcon(objIconBitmap, "BrowseControl.Delete.ico");

        } // AddDeleteIcon

        private Bitmap AddErrorIcon(Icon objIcon)
        {
            return AddErrorIcon(objIcon.ToBitmap());
        }

        private Bitmap AddErrorIcon(Bitmap objIconBitmap)
        {
            return MergeIcon(objIconBitmap, "BrowseControl.Error.ico");
        } // AddErrorIcon

        /// <summary>
        /// Keeps an item only when its ObjectType has every bit of the object's type. Example: an
        /// item flagged for Sites and LoggingFunctions shows on both, while one for Sites alone
        /// does not show on a logging function. Kept items and their direct sub-items are routed to
        /// mniContextMenuItem_Click.
        /// </summary>
        private void AddContextMenu(PWObject objOwnerPWObject, PWContextMenuItem[] arMenuItems)
        {
            foreach (PWContextMenuItem objMenuItem in arMenuItems)
            {
                if ((objMenuItem.ObjectType & objOwnerPWObject.DataObjectType) == objOwnerPWObject.DataObjectType)
                {
                    ((MenuItem)objMenuItem).Click += new EventHandler(mniContextMenuItem_Click);
                    if (objMenuItem.MenuItems.Count > 0)
                    {
                        foreach (Object objMnuItem in objMenuItem.MenuItems)
                        {
                            ((MenuItem)objMnuItem).Click += new EventHandler(mniContextMenuItem_Click);
                        }
                    }
                    m_objContextMenu.MenuItems.Add(objMenuItem);
                }
            }
        }

        //This function once called gets the data base and stores the object
        public void InitialiseDataBase()
        {
            //ask the host for the data base, and store what we get.

            //don't do all this if we already have a database
            //the database is the root pwobject of the browse control
            if (m_objDataBase == null)
            {
                // Asks the host only when no database is held yet, taking the first reply whose
                // ArgOut is a DataBase.
                PlugCmd objPlugCmd = new PlugCmd(this, "DataBase", "getdatabase", null);
                ArrayList objItems;
                m_objHost.ExecuteReturn(objPlugCmd, out objItems);
                foreach (Object objItem in objItems)
                {
                    if (objItem is PlugCmd)
                    {
                        if (((PlugCmd)objItem).ArgOut is DataBase)
                        {
                            m_objDataBase = (DataBase)((PlugCmd)objItem).ArgOut;
                            break;
                        }
                    }
                }
            }

            // Build handlers are attached before PopulateData, so the start and finish events of
            // this build reach the control; the view handlers are attached here once. The tree is
            // sorted after the build call returns.
            DataBase.Initialising = true;
            //set the notifiers that hook the OnBuildDatabase to the incoming events
            m_objDataBase.OnBuildDatabaseStartEventHandler += new BuildDatabaseStartEventHandler(this.OnBuildDatabaseStart);
            m_objDataBase.OnBuildDatabaseFinishEventHandler += new BuildDatabaseFinishEventHandler(this.OnBuildDatabaseFinish);
            m_objDataBase.OnViewNameChanged += m_objDataBase_OnViewNameChanged;
            m_objDataBase.OnViewAdded += m_objDataBase_OnViewAdded;
            m_objDataBase.OnViewRemoved += m_objDataBase_OnViewRemoved;

            //get our database to build itself
            m_objDataBase.PopulateData(true);
            m_objBrowseControl.Sort();
        }

        /// <summary>
        /// Every view change rebuilds the whole Views branch on the UI thread, with painting held
        /// until it is done.
        /// </summary>
        private void m_objDataBase_OnViewRemoved(object sender, ViewEventArgs e)
        {
            if (InvokeRequired)
            {
                OnViewChangedDelegate d = new OnViewChangedDelegate(m_objDataBase_OnViewRemoved);
                BeginInvoke(d, sender, e);
            }
            else
            {
                m_objBrowseControl.BeginUpdate();
                PopulateViews(m_trnViews);
                m_objBrowseControl.EndUpdate();
            }
        }

        delegate void OnViewChangedDelegate(object sender, ViewEventArgs e);

        private void m_objDataBase_OnViewAdded(object sender, ViewEventArgs e)
        {
            if (InvokeRequired)
            {
                OnViewChangedDelegate d = new OnViewChangedDelegate(m_objDataBase_OnViewAdded);
                BeginInvoke(d, sender, e);
            }
            else
            {
                m_objBrowseControl.BeginUpdate();
                PopulateViews(m_trnViews);
                m_objBrowseControl.EndUpdate();
            }
        }

        /// <summary>
        /// Renames only the first view entry with the old name, both its object and its node text.
        /// </summary>
        private void m_objDataBase_OnViewNameChanged(object sender, RenamedEventArgs e)
        {
            if (InvokeRequired)
            {
                OnViewNameChangedDelegate d = new OnViewNameChangedDelegate(m_objDataBase_OnViewNameChanged);
                BeginInvoke(d, sender, e);
            }
            else
            {
                foreach (TreeNode node in m_trnViews.Nodes)
                {
                    var dg = (PWObject)node.Tag;
                    if (dg.Name == e.OldName)
                    {
                        dg.Name = e.Name;
                        node.Text = dg.Name;
                        break;
                    }
                }
            }
        }

        delegate void OnViewNameChangedDelegate(object sender, RenamedEventArgs e);

        private void OnViewUpdateEventHandler(object sender, PWObjectEventArgs e)
        {
            if (InvokeRequired)
            {
                OnViewUpdateDelegate d = new OnViewUpdateDelegate(OnViewUpdateEventHandler);
                BeginInvoke(d, sender, e);
            }
            else
            {
                m_objBrowseControl.BeginUpdate();
                PopulateViews(m_trnViews);
                m_objBrowseControl.EndUpdate();
            }
        }
        delegate void OnViewUpdateDelegate(object sender, PWObjectEventArgs e);

        /// <summary>
        /// Stores the new state on the object, and for view entries on their DynamicGroup too, so
        /// PopulateViews and the next build restore it.
        /// </summary>
        private void m_objBrowseControl_AfterExpand(object sender, TreeViewEventArgs e)
        {
            var g = (PWObject)e.Node.Tag;
            g.IsExpanded = e.Node.IsExpanded;
            if (g.CustomValues.ContainsKey("IsView"))
                ((DynamicGroup)g.CustomValues["View"]).IsExpanded = e.Node.IsExpanded;
        }

        private void m_objBrowseControl_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            var g = (PWObject)e.Node.Tag;
            g.IsExpanded = e.Node.IsExpanded;
            if (g.CustomValues.ContainsKey("IsView"))
                ((DynamicGroup)g.CustomValues["View"]).IsExpanded = e.Node.IsExpanded;
        }

        /// <summary>
        /// Delete acts on the last clicked node, which may differ from the selected one. The root,
        /// the Views node and view entries are excluded by type. After a confirmed delete the next
        /// sibling becomes the clicked node, so pressing Delete again moves on to it, or to nothing
        /// at the end.
        /// </summary>
        private void trvBrowse_KeyUp(Object a_objSender, System.Windows.Forms.KeyEventArgs a_KeyUpEvent)
        {
            GreyButtons(m_objBrowseControl.SelectedNode);

            if (a_KeyUpEvent.KeyCode == Keys.Delete && m_trnClickedNode != null)
            {
                // Taken before deleting, while the node is still in the tree.
                TreeNode trnNextNode = m_trnClickedNode.NextNode;
                PWObject pwSelectedNode = (PWObject)m_trnClickedNode.Tag;

                //can't delete the root, or we're going to cause havoc
                //there might be some delete error checks in the database, but no 
                //harm in making it extra difficult to make them happen
                if (pwSelectedNode.DataObjectType != ObjectType.Database
                        && pwSelectedNode.DataObjectType != ObjectType.Nothing
                        && pwSelectedNode.DataObjectType != ObjectType.CEData
                        && Delete(pwSelectedNode)
                    )
                {
                    m_trnClickedNode = trnNextNode;
                }
            }
        }

        /// <summary>
        /// Scrolls while dragging near the edges. Example with Height 400: a point at Y 350 gives
        /// yPosition 50, below 200, so the next visible node is scrolled into view; Y 20 gives 380,
        /// above 400 / 1.1 (about 364), so the node two above is shown.
        /// </summary>
        private void m_objBrowseControl_DragOver(object sender, DragEventArgs e)
        {
            Point p = this.PointToClient(new Point(e.X, e.Y));
            TreeNode node = m_objBrowseControl.GetNodeAt(p.X, p.Y);

            if (node != null)
            {
                int height = this.Height;

                int yPosition = height - p.Y;

                //if we are just bellow the tree view ensure that the next visible node is visible

                if (yPosition < height / 2 && yPosition > 0) //if we are in the top half of the window...
                {
                    if (node.NextVisibleNode != null)
                        node.NextVisibleNode.EnsureVisible();


                }

                if (yPosition > height / 1.1 && yPosition < height) //if we are in the bottom half of the window ...
                {
                    if (node.PrevVisibleNode != null && node.PrevVisibleNode.PrevVisibleNode != null)
                        node.PrevVisibleNode.PrevVisibleNode.EnsureVisible();
                }
            }
        }

        /// <summary>
        /// Logging functions and the database cannot be renamed in place; a node with no object is
        /// refused as well.
        /// </summary>
        private void m_objBrowseControl_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            var pwo = (PWObject)e.Node.Tag;
            if(pwo != null)
                e.CancelEdit =
                    pwo.DataObjectType == ObjectType.LoggingFunctions ||
                    pwo.DataObjectType == ObjectType.Database;
            else
                e.CancelEdit = true;
        }

        //If a menu item is clicked then the hole request is sent
        //to the host along with the pw object that the menu
        //item came from
        private void mniContextMenuItem_Click(Object sender, System.EventArgs e)
        {
            try
            {
                PWContextMenuItem objContextMenuItem = (PWContextMenuItem)sender;
                if (m_trnClickedNode != null)
                {
                    PWObject pw = (PWObject)(m_trnClickedNode.Tag);
                    // Items are told apart by their text: Properties and Create derived site open
                    // the derived site view, new only for create, and Map opens the map form.
                    // Other items run only when their type includes Database, or when the clicked
                    // object holds data of a type the item accepts; otherwise a message names the
                    // object and says no data was found.
                    if (objContextMenuItem.Text == Language.srProperties || objContextMenuItem.Text == Language.srCreateDerivedSite)
                    {
                        bool blnNew = objContextMenuItem.Text == Language.srCreateDerivedSite;
                        Valmebex.DerivedSite.DerivedSiteView.ShowInstance(m_objDataBase, pw, m_objHost, blnNew);
                    }
                    else if (objContextMenuItem.Text == Language.srMap)
                    {
                        Valmebex.Mapping.MapForm.ShowInstance(m_objDataBase, pw, m_objHost, this);
                    }
                    else if (objContextMenuItem.ObjectType == ObjectType.Database
                            || ((objContextMenuItem.ObjectType & ObjectType.LoggingFunctions) == ObjectType.LoggingFunctions && DataBase.ContainsLoggingFunctions(pw, m_objHost))
                            || ((objContextMenuItem.ObjectType & ObjectType.Sites) == ObjectType.Sites && DataBase.ContainsSites(pw, m_objHost))
                            || ((objContextMenuItem.ObjectType & ObjectType.Last) == ObjectType.Last && DataBase.ContainsEvents(pw, m_objHost))
                            )
                    {
                        //old behaviour - pass the pwObject to he detail view
                        if (objContextMenuItem.OldStyleTrigger)
                        {
                            // Old-style items also send the object to their source plug-in as a
                            // sentpwobject command, before the item's own Click is raised.
                            PlugCmd objPlugCmd = new PlugCmd(this, objContextMenuItem.SourcePlugIn.PlugID, "sentpwobject", pw);
                            m_objHost.Execute(objPlugCmd);
                        }

                        //Fire and event
                        if (objContextMenuItem.Click != null)
                            objContextMenuItem.Click(this, new PWContextMenuClickedEventArgs(pw));

                    }
                    else
                    {
                        MessageBox.Show(String.Format("{0}\n{1}",
                            pw.Name, Language.srNoSuitableDataFound), Language.srDalleRex, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception objException)
            {
                ShowFatalException(objException);
            }

        }

        /// <summary>
        /// Records the node under the pointer, or null, for every later action that reads
        /// m_trnClickedNode.
        /// </summary>
        private void trvBrowse_MouseDown(Object a_objSender, System.Windows.Forms.MouseEventArgs a_MouseEvent)
        {
            m_trnClickedNode = m_objBrowseControl.GetNodeAt(a_MouseEvent.X, a_MouseEvent.Y);
        }

        /// <summary>
        /// Rebuilds the menu on each opening for the clicked node: the host's plug-in items for the
        /// object's logger family, then Properties for derived sites, Create derived site for
        /// groups, subgroups and the database, and Map when allowed, all filtered by
        /// AddContextMenu, followed by this control's own items. An exception leaves whatever was
        /// added so far.
        /// </summary>
        private void m_objContextMenu_Popup(Object a_objSender, System.EventArgs a_EventArgs)
        {
            string strLoggerFamily = "";
            //Answer if no context menu you can make one for
            try
            {
                if (m_trnClickedNode != null)
                {
                    var objPWObject = m_trnClickedNode.Tag as PWObject;
                    m_objContextMenu.MenuItems.Clear();
                    if (objPWObject != null)
                    {
                        // Objects with no associated site use an empty logger family.
                        if (objPWObject.GetAssociatedSite() != null)
                        {
                            strLoggerFamily = objPWObject.GetAssociatedSite().LoggerFamily;
                        }

                        PWContextMenuItem[] objArMenuItems = m_objHost.GetPlugInContextMenuItems(strLoggerFamily, objPWObject);

                        ArrayList objMenuItems = new ArrayList(objArMenuItems);

                        if (objPWObject.IsDerivedSite)
                        {
                            var pwContextMenuItem = new PWContextMenuItem(Language.srProperties, objPWObject.DataObjectType, this);
                            pwContextMenuItem.Text = Language.srProperties;
                            objMenuItems.Add(pwContextMenuItem);
                        }

                        if (objPWObject.DataObjectType == ObjectType.Group || objPWObject.DataObjectType == ObjectType.SubGroup || objPWObject.DataObjectType == ObjectType.Database)
                        {
                            var pwContextMenuItem = new PWContextMenuItem(Language.srCreateDerivedSite, objPWObject.DataObjectType, this);
                            pwContextMenuItem.Text = Language.srCreateDerivedSite;
                            objMenuItems.Add(pwContextMenuItem);

                        }

                        if (objPWObject.CanMap() && M_bMappingEnabled)
                        {
                            var pwContextMenuItem = new PWContextMenuItem(Language.srMap, objPWObject.DataObjectType, this);
                            pwContextMenuItem.Text = Language.srMap;
                            objMenuItems.Add(pwContextMenuItem);
                        }

                        objArMenuItems = new PWContextMenuItem[objMenuItems.Count];
                        for (int i = 0; i < objMenuItems.Count; i++)
                            objArMenuItems[i] = objMenuItems[i] as PWContextMenuItem;

                        AddContextMenu(objPWObject, objArMenuItems);

                        AddBrowseMenuItems(objPWObject);
                        GreyButtons(m_trnClickedNode);
                    }
                }
                else
                    m_objContextMenu.MenuItems.Clear();
            }
            catch { }
        }

        /// <summary>
        /// The dialog edits deep copies, so cancelling leaves the database's views untouched; only
        /// OK hands the edited list to UpdateViews.
        /// </summary>
        void m_mniViews_Click(object sender, EventArgs e)
        {
            List<DynamicGroup> views = new List<DynamicGroup>();
            foreach (DynamicGroup dg in m_objDataBase.Views)
                views.Add(dg.DeepCopy());
            var cv = new CreateViews(views);
            var dr = cv.ShowDialog(m_objHost.GetAppInfo().FormTop);
            if (dr == DialogResult.OK)
            {
                m_objDataBase.UpdateViews(cv.Views);
            }
        }

        private void mniDelete_Click(Object a_objSender, System.EventArgs a_EventArgs)
        {
            if (m_trnClickedNode != null)
            {
                Delete((PWObject)(m_trnClickedNode.Tag));
            }
        }

        private void mniEditViews_Click(Object a_objSender, System.EventArgs a_EventArgs)
        {
            m_mniViews_Click(a_objSender, a_EventArgs);
        }

        /// <summary>
        /// Returns true only when RemovePWObject was called. The prompts and the removal use
        /// m_trnClickedNode, and both callers pass that node's object. Groups and subgroups get a
        /// plain confirmation; other objects also list the derived sites that Select reports and
        /// that will be removed with them.
        /// </summary>
        private bool Delete(PWObject pwObject)
        {
            var retVal = false;

            try
            {
                switch (pwObject.DataObjectType)
                {
                    case ObjectType.Group:
                    case ObjectType.SubGroup:
                        {

                            if (MessageBox.Show(string.Format("{0} {1} {2}", Language.srDeletionof, m_trnClickedNode.Text, Language.srAreYouSure), string.Format("{0} {1}", Language.srDelete, m_trnClickedNode.Text), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
                            {
                                m_objDataBase.RemovePWObject((PWObject)(m_trnClickedNode.Tag));
                                retVal = true;
                            }
                        }
                        break;
                    default:
                        var message = string.Format("{0} {1} {2}", Language.srConfirmDeletion, m_trnClickedNode.Text, Language.srFromDataBase);
                        // The predicate picks derived sites; true is passed to Select as given.
                        var selChildren = pwObject.Select(child => child.IsDerivedSite, true);
                        if (selChildren.Count > 0)
                        {
                            message += ".\n" + Language.srThe_derived + " " +
                                       (selChildren.Count == 1 ? Language.srSite : Language.srSites);
                            var cnt = 0;
                            foreach (var derivedSite in selChildren)
                            {
                                // A comma follows every name but the last, so two derived sites A
                                // and B appear as 'A', 'B', with the plural words chosen from the
                                // count.
                                message += " '" + derivedSite.Name + "'" +
                                           (selChildren.Count > 1 && cnt < selChildren.Count - 1 ? "," : "");
                                cnt++;
                            }
                            message += " " +
                                       (selChildren.Count == 1 ? Language.srIs : Language.srAre) + " " +
                                       Language.srDependent_on_this_node_and_will_be_removed_as_well;
                        }

                        //call the removePWObject function to delete this item from the database
                        //if we are deleting a site then check first that it doesn't have any associated sites with it.
                        if (MessageBox.Show(message, string.Format("{0} {1}", Language.srDelete, m_trnClickedNode.Text), MessageBoxButtons.OKCancel) == DialogResult.OK)
                        {
                            var continueToRemove = true;
                            var objNode = (PWObject)(m_trnClickedNode.Tag);
                            if (objNode.DataObjectType == ObjectType.Sites)
                            {
                                var objLoggerConfig = m_objDataBase.GetConfigData(objNode, true);
                                if (objLoggerConfig != null)
                                {
                                    //if the delete site check to see whether the site has a virtual 
                                    //setup file. If it does it's associated virtual site needs to be removed first.
                                    if (objLoggerConfig.FileName.IndexOf(".virtual.setup.xml") >= 0
                                        && objNode.Name == objLoggerConfig.SiteName)
                                    {
                                        // A site whose config is a virtual setup file under its
                                        // own name is not removed while its linked virtual site
                                        // still exists; the user is told to remove that one first.
                                        var hasVirtualSite = objLoggerConfig.HasVirtualSite;
                                        if (hasVirtualSite)
                                        {
                                            var virtualSiteExists =
                                                m_objDataBase.Manager.ObjectExists(objLoggerConfig.VirtualSiteName,
                                                                                     ObjectType.Sites, m_objDataBase.Manager.Root);
                                            if (virtualSiteExists)
                                            {
                                                MessageBox.Show(String.Format("{0} {1} {2}", Language.srAssociatedSite, objLoggerConfig.VirtualSiteName, Language.srNeedsRemoving));
                                                continueToRemove = false;
                                            }

                                        }
                                    }
                                }
                            }
                            if (continueToRemove)
                            {
                                m_objDataBase.RemovePWObject((PWObject)(m_trnClickedNode.Tag));
                                retVal = true;
                            }
                        }
                        break;
                }

            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, Language.srDalleRex);
            }
            return retVal;
        }

        //-- For Menu item "Delete ..." in DataBase context menu.
        private void mniDeleteMenuItem_Click(Object a_objSender, System.EventArgs a_EventArgs)
        {
            // Routes the main-menu Delete to the context-menu handler, so it acts on the last
            // clicked node.
            mniDelete_Click(null, null);
        }

        //-- For Menu item "Bulk Delete ..." in DataBase context menu.
        private void mniBulkDeleteMenuItem_Click(Object a_objSender, System.EventArgs a_EventArgs)
        {
            // Nothing is offered when the root has no children.
            if (m_trnRootNode.Nodes.Count < 1)
            {
                return;
            }

            try
            {
                BulkDeleteFrm objBulkDeleteFrm = new BulkDeleteFrm(m_objDataBase);

                foreach (TreeNode trRoot in m_trnRootNode.Nodes)
                {
                    // Each top-level child of the root is a separate root in the dialog.
                    objBulkDeleteFrm.AddRoot(trRoot);
                }
                objBulkDeleteFrm.ShowDialog();
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        //-- For Menu item "Bulk Move ..." in DataBase context menu.
        private void mniBulkMoveMenuItem_Click(Object a_objSender, System.EventArgs a_EventArgs)
        {
            if (m_trnRootNode.Nodes.Count < 1)
            {
                return;
            }

            try
            {
                BulkMoveFrm objBulkMoveFrm = new BulkMoveFrm(m_objDataBase);
                // The root itself is offered as a destination, but only its children as sources.
                objBulkMoveFrm.AddDestinationRoot(m_trnRootNode);

                foreach (TreeNode trRoot in m_trnRootNode.Nodes)
                {
                    objBulkMoveFrm.AddRoot(trRoot);
                }
                objBulkMoveFrm.ShowDialog();
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        //-- For Menu item "Rename ..." in DataBase context menu.
        private void mniRenameMenuItem_Click(Object a_objSender, System.EventArgs a_EventArgs)
        {
            mniRename_Click(a_objSender, a_EventArgs);
        }

        //-- For Menu item "Rename ..." in all context menu.
        private void mniRename_Click(Object a_objSender, System.EventArgs a_EventsArgs)
        {
            if (m_trnClickedNode != null && !m_trnClickedNode.IsEditing)
            {
                // LabelEdit is forced on for this edit only; EditLabel restores the saved value.
                bOldLabelEdit = m_objBrowseControl.LabelEdit;
                m_objBrowseControl.LabelEdit = true;
                m_trnClickedNode.BeginEdit();
            }
        }

        //-- For Menu item "Format Data Type ..." in DataBase context menu.
        private void m_mniChangeTypeMenuItem_Click(Object a_objSender, System.EventArgs a_EventsArgs)
        {
            try
            {
                // Opens the format dialog through the host for the clicked object's logged data
                // and then sets its LoggingFunction; an object with no data gets a message
                // instead.
                LoggingFunction objLoggedData = m_objDataBase.GetLoggedData((PWObject)m_trnClickedNode.Tag);
                if (objLoggedData != null)
                {
                    ((FormatDataTypeForm)m_objHost.CreatePlugInForm(this, (int)FormID.FormatDataType, objLoggedData, PlugInFormFlags.None)).LoggingFunction = objLoggedData;
                }
                else
                {
                    MessageBox.Show(Language.srNoSuitableDataFound);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Language.srDalleRex);
            }
        }

        //This function re-searches the entire branch from the root node downwards.
        //This is a serious killer in big databases.
        private TreeNode trnLastMatch = null;
        /// <summary>
        /// Searches from the top of the database tree each time and selects the first match. The
        /// search list is reset when the text or the selection changed since the last search, so
        /// Find Next starts over. A new text goes to the front of the history, and the history is
        /// saved after each search.
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            if (m_objcomboSearch.Text == "")
            {
                MessageBox.Show(Language.srPleaseTypeSearchText, Language.srSearchError,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (m_objcomboSearch.Text != m_strLastSearch || m_objBrowseControl.SelectedNode != m_objSelectedNodeOnSearch)
                m_objSearchList.Clear();

            m_strLastSearch = m_objcomboSearch.Text;
            TreeNode trn = FindNodeInclusive(m_objcomboSearch.Text);

            if (trn != null)
            {
                // Remembered so the next Search can tell whether the selection has moved since.
                m_objSelectedNodeOnSearch = trn;
                GreyButtons(trn);
                m_objBrowseControl.SelectedNode = trn;
                m_objBrowseControl.Focus();

                //don't update the search combo box if this item already exists
                if (m_objcomboSearch.Items.Contains(m_objcomboSearch.Text) == false)
                {
                    m_objbtnFindNext.Enabled = true;
                    // Inserted at the front so that SaveSearch's 100-entry limit keeps texts added
                    // here.
                    m_objcomboSearch.Items.Insert(0, m_objcomboSearch.Text);
                }
            }
            else
            {
                MessageBox.Show(String.Format("{0} {1} {2}", Language.srUnableToFindMatch,
                    m_objcomboSearch.Text, Language.srPleaseReType), Language.srSearchError, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            SaveSearch();
        }

        string m_strSearchFilePath;

        /// <summary>
        /// Rewrites the file with at most the first 100 history entries, front first; a failure is
        /// shown to the user.
        /// </summary>
        private void SaveSearch()
        {
            try
            {
                if (File.Exists(m_strSearchFilePath))
                    File.Delete(m_strSearchFilePath);

                using (TextWriter tw = new StreamWriter(m_strSearchFilePath))
                {
                    for (int i = 0; i < 100 && i < m_objcomboSearch.Items.Count; i++)
                    {
                        string s = (m_objcomboSearch.Items[i] as string);
                        if (s != null)
                            tw.WriteLine(s);
                    }
                    tw.Close();
                }
            }
            catch(Exception e)
            {
                MessageBox.Show("Failed to save search value\r\n" + e.Message);
            }
        }

        /// <summary>
        /// Adds every saved line in file order; an error is shown and leaves the history partly
        /// loaded.
        /// </summary>
        private void LoadSearch()
        {
            try
            {
                if (File.Exists(m_strSearchFilePath))
                {
                    TextReader tr = new StreamReader(m_strSearchFilePath);
                    while (true)
                    {
                        var line = tr.ReadLine();
                        if (line == null)
                            break;
                        m_objcomboSearch.Items.Add(line);
                    }
                    tr.Close();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Failed to load search value\r\n" + e.Message);
            }
        }

        /// <summary>
        /// Each press returns the next match in tree order that is not yet in the search list. When
        /// none is left, a message is shown and Find Next is disabled. Texts not yet in the history
        /// are appended at its end here.
        /// </summary>
        private void btnFindNext_Click(System.Object sender, System.EventArgs e)
        {
            m_objbtnFindPrevious.Enabled = true;
            TreeNode trn = RecurseNodes(new RecurseNodesHandler(MatchNextNodeTextInclusive), m_objcomboSearch.Text);
            if (trn != null)
            {
                m_objBrowseControl.SelectedNode = trn;
                m_objBrowseControl.Focus();
                //update the list of previously searched items if this one is not already there.
                if (m_objcomboSearch.Items.Contains(m_objcomboSearch.Text) == false)
                {
                    m_objbtnFindNext.Enabled = true;
                    m_objcomboSearch.Items.Add(m_objcomboSearch.Text);
                }
            }
            else
            {
                MessageBox.Show(String.Format("{0} {1} {2}",Language.srMatchesWithString, m_objcomboSearch.Text,
                    Language.srHaveBeenFound), Language.srSearchFinished, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                m_objbtnFindNext.Enabled = false;
            }
        }

        /// <summary>
        /// Walks the search list to the selected node, drops it and selects the entry before it.
        /// Example: list [A, B, C] with C selected: the count reaches 3 at C, C is removed, the
        /// count drops to 2 and entry 1, B, is selected. With A selected the count falls to 0, so a
        /// message is shown and Find Previous is disabled.
        /// </summary>
        private void btnFindPrevious_Click(System.Object sender, System.EventArgs e)
        {
            m_intObjectCount = 0;
            foreach (TreeNode trn in m_objSearchList)
            {
                m_intObjectCount = m_intObjectCount + 1;
                if (m_objBrowseControl.SelectedNode == trn)
                {
                    m_objSearchList.Remove(trn);
                    m_intObjectCount = m_intObjectCount - 1;
                    //this means that we have reached the end of the found list. Display a message to the user to tell them this
                    if (m_intObjectCount <= 0)
                    {
                        MessageBox.Show(String.Format("{0} {1} {2}",Language.srMatchesWithString, m_objcomboSearch.Text,
                            Language.srHaveBeenFound), Language.srSearchFinished, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        m_objbtnFindPrevious.Enabled = false;
                        return;
                    }
                    //select the node before the one in the select list
                    TreeNode trnResult = (TreeNode)m_objSearchList[m_intObjectCount - 1];
                    m_objBrowseControl.SelectedNode = trnResult;
                    m_objBrowseControl.Focus();
                    m_objbtnFindNext.Enabled = true;
                    m_intObjectCount = 0;
                    break;
                }

            }
        }

        /// <summary>
        /// Any change to the text restarts the search sequence.
        /// </summary>
        private void comboSearch_TextChanged(object sender, EventArgs e)
        {
            m_objSearchList.Clear();
            m_intObjectCount = 0;
        }

        private void comboSearch_KeyPressed(object sender, KeyPressEventArgs e)
        {
            // Handled stops the key from reaching the combo box.
            if (e.KeyChar == (char)Keys.Enter)
            {
                btnSearch_Click(sender, null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Derived sites open their view; other objects that hold logging functions are sent to
        /// another plug-in through the host.
        /// </summary>
        private void trvBrowse_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                if (m_trnClickedNode != null)
                {
                    var pwSite = ((PWObject)m_trnClickedNode.Tag);

                    if (pwSite.IsDerivedSite)
                    {
                        Valmebex.DerivedSite.DerivedSiteView.ShowInstance(m_objDataBase, pwSite, m_objHost, false);
                    }
                    else if (DalleRex.DataBaseLibrary.DataBase.ContainsLoggingFunctions(pwSite, m_objHost) == true)
                    {
                        PlugCmd objPlugCmd = new PlugCmd(this, "Phocus.sms", "showsstest", pwSite);
                        m_objHost.Execute(objPlugCmd);
                    }
                }
            }
            catch (Exception objException)
            {
                ShowFatalException(objException);
            }
        }

        /// <summary>
        /// The toolbar is enabled only while the first, local tab is selected.
        /// </summary>
        private void m_tabControl_Selected(object sender, TabControlEventArgs e)
        {
            m_objToolBar.Enabled = m_tabControl.TabPages[0] == e.TabPage;
        }

        /// <summary>
        /// Rebuilds the nodes from the objects already loaded; PopulateData is not called here.
        /// </summary>
        private void btnRefreshDatabase_Click(Object a_objSender, System.EventArgs a_EventArgs)
        {
            PopulateDataBaseTreeView();
        }

        #endregion
    }
}
