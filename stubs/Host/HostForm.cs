// Stand-in for the host application: the main window that loads the browser plug-in, routes the
// plug-ins' commands and holds the "DataBase" plug-in. Written from what the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace Host
{
    /// <summary>
    /// The main window. It is a plug-in too ("Host"), since plug-ins send commands in its name.
    /// </summary>
    public class HostForm : Form, IHostBI, IPlugBI
    {
        private readonly DataBase m_DataBase;
        private readonly List<IPlugBI> m_PlugIns = new List<IPlugBI>();
        private readonly Panel m_pnlContent = new Panel { Dock = DockStyle.Fill };
        private readonly ListBox m_lstLog = new ListBox { Dock = DockStyle.Bottom, Height = 60 };

        public HostForm(DataBase objDataBase)
        {
            m_DataBase = objDataBase;
            Text = "DalleRex - " + objDataBase.DataBaseLocation;
            ClientSize = new Size(420, 560);
            Menu = new MainMenu();
            Controls.Add(m_pnlContent);
            Controls.Add(m_lstLog);
            m_PlugIns.Add(new DataBasePlugIn(objDataBase));
            // An exception on the UI thread is reported as showerror reports one, and the program
            // goes on.
            Application.ThreadException += ReportThreadException;
            Disposed += delegate { Application.ThreadException -= ReportThreadException; };
            // The browser keeps its search history in LocalApplicationData/<entry assembly name>.
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                Assembly.GetEntryAssembly().GetName().Name));
        }

        /// <summary>
        /// Lines the host writes: errors and commands no plug-in took.
        /// </summary>
        public ListBox.ObjectCollection Log
        {
            get { return m_lstLog.Items; }
        }

        /// <summary>
        /// Loads the plug-ins together: each is added and gets its host first, then, in order,
        /// each one's toolbars and menu items are read just before its Init, so a plug-in loaded
        /// ahead of another can send it commands from its Init.
        /// </summary>
        public void LoadPlugIns(params IPlugBI[] arrPlugIns)
        {
            foreach (IPlugBI objPlugIn in arrPlugIns)
            {
                m_PlugIns.Add(objPlugIn);
                objPlugIn.Host = this;
            }
            foreach (IPlugBI objPlugIn in arrPlugIns)
            {
                PWToolBar[] toolBars = objPlugIn.ToolBars;
                if (toolBars != null)
                {
                    foreach (PWToolBar objToolBar in toolBars)
                        Controls.Add(objToolBar);
                }
                PWMenuItem[] menuItems = objPlugIn.MenuItems;
                if (menuItems != null)
                {
                    foreach (PWMenuItem objItem in menuItems)
                    {
                        MenuItem objMenu = null;
                        foreach (MenuItem objTop in Menu.MenuItems)
                        {
                            if (objTop.Text == objItem.MenuName)
                                objMenu = objTop;
                        }
                        if (objMenu == null)
                            objMenu = Menu.MenuItems.Add(objItem.MenuName);
                        objMenu.MenuItems.Add(objItem);
                    }
                }
                objPlugIn.Init();
            }
        }

        private void ReportThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Execute(new PlugCmd(this, "Host", "showerror", e.Exception));
        }

        /// <summary>
        /// Tells every plug-in that all are loaded.
        /// </summary>
        public void PostInitAll()
        {
            Execute(new PlugCmd(this, "", "postinitall", null));
        }

        private List<IPlugBI> Targets(PlugCmd objCmd)
        {
            List<IPlugBI> targets = m_PlugIns.FindAll(objPlugIn => objCmd.Target == "" || objCmd.Target == objPlugIn.PlugID);
            if (targets.Count == 0)
                Log.Add(String.Format("No plug-in {0} for {1}", objCmd.Target, objCmd.Cmd));
            return targets;
        }

        #region IHostBI Members

        public Form MainForm
        {
            get { return this; }
        }

        public bool Execute(PlugCmd objCmd)
        {
            if (objCmd.Target == "Host")
            {
                switch (objCmd.Cmd)
                {
                    case "IntegrateControl":
                        Control objControl = (Control)objCmd.ArgIn;
                        objControl.Dock = DockStyle.Fill;
                        m_pnlContent.Controls.Add(objControl);
                        return true;
                    case "showerror":
                        Log.Add(((Exception)objCmd.ArgIn).Message);
                        MessageBox.Show(this, ((Exception)objCmd.ArgIn).Message, "Error");
                        return true;
                }
                return false;
            }
            bool bAnswer = false;
            foreach (IPlugBI objPlugIn in Targets(objCmd))
                bAnswer |= objPlugIn.Exec(objCmd);
            return bAnswer;
        }

        public bool ExecuteReturn(PlugCmd objCmd, out ArrayList arrAnswers)
        {
            arrAnswers = new ArrayList();
            foreach (IPlugBI objPlugIn in Targets(objCmd))
            {
                PlugCmd objAnswer = new PlugCmd(objCmd.Source, objCmd.Target, objCmd.Cmd, objCmd.ArgIn);
                if (objPlugIn.Exec(objAnswer))
                    arrAnswers.Add(objAnswer);
            }
            return arrAnswers.Count > 0;
        }

        public AppInfo GetAppInfo()
        {
            return new AppInfo { Database = m_DataBase, FormTop = this };
        }

        public PWContextMenuItem[] GetPlugInContextMenuItems(string strLoggerFamily, PWObject objPWObject)
        {
            List<PWContextMenuItem> items = new List<PWContextMenuItem>();
            foreach (IPlugBI objPlugIn in m_PlugIns)
            {
                PWContextMenuItem[] pluginItems = objPlugIn.ContextMenuItems(strLoggerFamily, objPWObject);
                if (pluginItems != null)
                    items.AddRange(pluginItems);
            }
            return items.ToArray();
        }

        public IPlugInForm CreatePlugInForm(IPlugBI objPlugIn, int iPlugInFormID, object objData, PlugInFormFlags eFlags)
        {
            IPlugInForm objForm = objPlugIn.CreateForm(iPlugInFormID, objData);
            if (objForm is Form)
                ((Form)objForm).Show(this);
            return objForm;
        }

        #endregion

        #region IPlugBI Members

        string IPlugBI.PlugID { get { return "Host"; } }
        string IPlugBI.Name { get { return "Host"; } }
        string IPlugBI.Version { get { return "1.0"; } }
        IHostBI IPlugBI.Host { get { return this; } set { } }
        bool IPlugBI.Exec(PlugCmd objCmd) { return Execute(objCmd); }
        bool IPlugBI.Support(string strAction) { return false; }
        void IPlugBI.Init() { }
        void IPlugBI.Term() { }
        IPlugInForm IPlugBI.CreateForm(int iPlugInFormID, object objData) { return null; }
        PWStatusBarPanel[] IPlugBI.StatusBarPanels { get { return null; } }
        PWToolBar[] IPlugBI.ToolBars { get { return null; } }
        PWMenuItem[] IPlugBI.MenuItems { get { return null; } }
        PWContextMenuItem[] IPlugBI.ContextMenuItems(string strLoggerName, PWObject objPWObject) { return null; }
        PWTabPage[] IPlugBI.PropertyPages { get { return null; } }
        void IPlugBI.ApplyProperties(object sender, PlugInPropertiesEventArgs e) { }

        #endregion
    }
}
