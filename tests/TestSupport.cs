using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DalleRex.DataBaseLibrary;
using Host;
using Xunit;
using Timer = System.Windows.Forms.Timer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrowseControl.Tests
{
    /// <summary>
    /// Runs test bodies on one long-lived UI thread, and reaches private members.
    /// </summary>
    static class Ui
    {
        private static readonly BlockingCollection<Action> m_Work = new BlockingCollection<Action>();

        static Ui()
        {
            Thread thread = new Thread(() => { foreach (Action work in m_Work.GetConsumingEnumerable()) work(); });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action body)
        {
            Exception error = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                m_Work.Add(() =>
                {
                    try { body(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                done.WaitOne();
            }
            if (error != null)
                throw new Exception(error.Message, error);
        }

        /// <summary>
        /// Lets posted work (BeginInvoke) and timers run.
        /// </summary>
        public static void Pump()
        {
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(target);
        }

        public static object Call(object target, string method, params object[] args)
        {
            MethodInfo info = target.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length);
            try { return info.Invoke(target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }
    }

    /// <summary>
    /// Answers the dialogs a test's step opens: message boxes get the next answer (OK when none is
    /// left) and their text is kept; forms of a driven type are handed to their driver once.
    /// </summary>
    class Dialogs : IDisposable
    {
        private readonly Timer m_Timer = new Timer { Interval = 20 };
        private readonly List<Form> m_Seen = new List<Form>();
        private readonly Queue<DialogResult> m_Answers;
        private readonly Dictionary<Type, Action<Form>> m_Drivers = new Dictionary<Type, Action<Form>>();
        public readonly List<string> Messages = new List<string>();
        private Exception m_Error;

        public Dialogs(params DialogResult[] answers)
        {
            m_Answers = new Queue<DialogResult>(answers);
            m_Seen.AddRange(Application.OpenForms.Cast<Form>());
            m_Timer.Tick += delegate { Answer(); };
            m_Timer.Start();
        }

        public Dialogs On<T>(Action<T> driver) where T : Form
        {
            m_Drivers[typeof(T)] = form => driver((T)form);
            return this;
        }

        private void Answer()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (m_Seen.Contains(form) || !form.Visible)
                    continue;
                if (form.GetType().Name == "MessageBoxForm")
                {
                    m_Seen.Add(form);
                    Messages.Add(Ui.Get<string>(form, "msgbox_text"));
                    form.DialogResult = m_Answers.Count > 0 ? m_Answers.Dequeue() : DialogResult.OK;
                }
                else if (m_Drivers.ContainsKey(form.GetType()))
                {
                    m_Seen.Add(form);
                    // Posted, so the tick ends and the timer can answer what the driver opens.
                    Form driven = form;
                    form.BeginInvoke((Action)(() =>
                    {
                        try { m_Drivers[driven.GetType()](driven); }
                        catch (Exception e) { m_Error = m_Error ?? e; driven.Close(); }
                    }));
                }
            }
        }

        /// <summary>
        /// Rethrows what a driver failed with.
        /// </summary>
        public void Dispose()
        {
            m_Timer.Dispose();
            if (m_Error != null)
                throw new Exception(m_Error.Message, m_Error);
        }
    }

    /// <summary>
    /// The host stand-in started on a database file the test writes, in a folder of its own that
    /// also holds the search history.
    /// </summary>
    class Session : IDisposable
    {
        public const string Database = @"<DataBase>
  <Object Type='Group' Name='North' Expanded='true'>
    <Object Type='Sites' Name='Inlet' Expanded='true' LoggerFamily='XiLog'>
      <Config PhoneNumber='0123' SerialNumber='XL-1' FileName='Inlet.setup.xml' SiteName='Inlet' HasVirtualSite='false' VirtualSiteName='' />
      <Object Type='LoggingFunctions' Name='Flow' Function='Flow' Units='l/s'>
        <V T='2026-12-01T00:00:00' V='2' /><V T='2026-12-01T00:15:00' V='3' />
      </Object>
      <Object Type='Last' Name='Events' EventDataType='Bits1' />
    </Object>
    <Object Type='SubGroup' Name='Hills' Expanded='true'>
      <Object Type='Sites' Name='Hilltop' LoggerFamily='DeltaSeries'>
        <Object Type='LoggingFunctions' Name='Flow' Function='Flow' Units='l/s'>
          <V T='2026-12-01T00:00:00' V='1' /><V T='2026-12-01T00:15:00' V='1.5' />
        </Object>
      </Object>
    </Object>
  </Object>
  <Object Type='Group' Name='South' Expanded='true'>
    <Object Type='Sites' Name='Total' Derived='true'>
      <Source Site='Inlet' Function='Flow' Factor='1' />
      <Source Site='Hilltop' Function='Flow' Factor='1' />
      <Object Type='LoggingFunctions' Name='Flow' Function='Flow' Units='l/s'>
        <V T='2026-12-01T00:00:00' V='3' /><V T='2026-12-01T00:15:00' V='4.5' />
      </Object>
    </Object>
  </Object>
  <View Name='XiLog sites' Expanded='true'>
    <Statement Field='Logger' Operation='Equal' Not='false' Criteria='XiLog' />
  </View>
</DataBase>";

        public readonly string Folder = Path.Combine(Path.GetTempPath(), "browsetest-" + Guid.NewGuid().ToString("N"));
        public HostForm Host;
        public DalleRex.BrowseControl.BrowseControl Browser;

        public Session(string xml = Database)
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
            File.WriteAllText(FilePath, xml);
            Start();
        }

        public string FilePath
        {
            get { return Path.Combine(Folder, "database.xml"); }
        }

        public DataBase DataBase
        {
            get { return (DataBase)Host.GetAppInfo().Database; }
        }

        public TreeView Tree
        {
            get { return Ui.Get<TreeView>(Browser, "m_objBrowseControl"); }
        }

        public void Start()
        {
            Host = Program.Start(FilePath);
            Host.Show();
            Browser = Host.Controls.Find("BrowseControl", true).OfType<DalleRex.BrowseControl.BrowseControl>().First();
            Ui.Pump();
        }

        /// <summary>
        /// Closes the program and starts it again on the same file.
        /// </summary>
        public void Restart()
        {
            Host.Close();
            Host.Dispose();
            Start();
        }

        /// <summary>
        /// The node at the path of texts, from the top of the tree, or null.
        /// </summary>
        public TreeNode Node(params string[] path)
        {
            return Node(Tree, path);
        }

        /// <summary>
        /// The node of the tree at the path of texts, or null.
        /// </summary>
        public static TreeNode Node(TreeView tree, params string[] path)
        {
            TreeNodeCollection nodes = tree.Nodes;
            TreeNode node = null;
            foreach (string text in path)
            {
                node = nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == text);
                if (node == null)
                    return null;
                nodes = node.Nodes;
            }
            return node;
        }

        public static string[] Texts(TreeNode node)
        {
            return node.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }

        /// <summary>
        /// Clicks the node as the mouse would: it becomes the clicked and the selected node.
        /// </summary>
        public void Click(TreeNode node)
        {
            Tree.SelectedNode = node;
            Browser.GetType().GetField("m_trnClickedNode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Browser, node);
            Ui.Call(Browser, "Node_Click", Tree, EventArgs.Empty);
        }

        public ToolStrip ToolBar
        {
            get { return Host.Controls.OfType<ToolStrip>().First(); }
        }

        /// <summary>
        /// Clicks the toolbar item at the position.
        /// </summary>
        public void ToolBarClick(int index)
        {
            Ui.Call(Browser, "BrowseButtonClick", ToolBar, new ToolStripItemClickedEventArgs(ToolBar.Items[index]));
            Ui.Pump();
        }

        /// <summary>
        /// Clicks the Database menu's item whose text starts with the given text.
        /// </summary>
        public void MenuClick(string text)
        {
            MenuItem menu = Host.Menu.MenuItems.Cast<MenuItem>().First(m => m.Text == "Database");
            menu.MenuItems.Cast<MenuItem>().First(m => m.Text.StartsWith(text)).PerformClick();
            Ui.Pump();
        }

        /// <summary>
        /// Opens the context menu on the node and returns its item texts.
        /// </summary>
        public string[] ContextMenu(TreeNode node)
        {
            Click(node);
            Ui.Call(Browser, "m_objContextMenu_Popup", Tree, EventArgs.Empty);
            return Tree.ContextMenu.MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray();
        }

        public void ContextMenuClick(TreeNode node, string text)
        {
            ContextMenu(node);
            Tree.ContextMenu.MenuItems.Cast<MenuItem>().First(m => m.Text == text).PerformClick();
            Ui.Pump();
        }

        public string FileText
        {
            get { return File.ReadAllText(FilePath); }
        }

        public void Dispose()
        {
            Host.Close();
            Host.Dispose();
            Ui.Pump();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
