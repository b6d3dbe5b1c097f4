using System;
using System.Collections;
using System.Windows.Forms;
using DalleRex.CommonData;

namespace DalleRex.PlugIn
{
    /// <summary>
    /// What every plug-in offers the host. The host sets Host, reads ToolBars and MenuItems, calls
    /// Init, and hands commands on through Exec.
    /// </summary>
    public interface IPlugBI
    {
        string PlugID { get; }
        string Name { get; }
        string Version { get; }
        IHostBI Host { get; set; }
        bool Exec(PlugCmd a_objCmd);
        bool Support(string strAction);
        void Init();
        void Term();
        IPlugInForm CreateForm(int iPlugInFormID, object objData);
        PWStatusBarPanel[] StatusBarPanels { get; }
        PWToolBar[] ToolBars { get; }
        PWMenuItem[] MenuItems { get; }
        PWContextMenuItem[] ContextMenuItems(string a_strLoggerName, PWObject objPWObject);
        PWTabPage[] PropertyPages { get; }
        void ApplyProperties(object sender, PlugInPropertiesEventArgs e);
    }

    /// <summary>
    /// What the host application offers its plug-ins.
    /// </summary>
    public interface IHostBI
    {
        Form MainForm { get; }
        /// <summary>
        /// Hands the command to the plug-in named by its target, or to every plug-in when the
        /// target is "".
        /// </summary>
        bool Execute(PlugCmd a_objCmd);
        /// <summary>
        /// As Execute, and the list holds one answered PlugCmd per plug-in that took the command.
        /// </summary>
        bool ExecuteReturn(PlugCmd a_objCmd, out ArrayList a_arrAnswers);
        AppInfo GetAppInfo();
        /// <summary>
        /// The context items every plug-in offers for the object; never null.
        /// </summary>
        PWContextMenuItem[] GetPlugInContextMenuItems(string a_strLoggerFamily, PWObject objPWObject);
        IPlugInForm CreatePlugInForm(IPlugBI objPlugIn, int iPlugInFormID, object objData, PlugInFormFlags eFlags);
    }

    /// <summary>
    /// The application's shared state: the open database and the form dialogs are owned by.
    /// </summary>
    public class AppInfo
    {
        public object Database { get; set; }
        public Form FormTop { get; set; }
    }

    /// <summary>
    /// A command from one plug-in to another. A Target of "" means every plug-in.
    /// </summary>
    public class PlugCmd
    {
        public PlugCmd(IPlugBI objSource, string strTarget, string strCmd, object objArgIn)
        {
            Source = objSource;
            Target = strTarget;
            Cmd = strCmd;
            ArgIn = objArgIn;
        }

        public IPlugBI Source { get; private set; }
        public string Target { get; private set; }
        public string Cmd { get; private set; }
        public object ArgIn { get; private set; }
        public object ArgOut { get; set; }
    }

    /// <summary>
    /// A form a plug-in creates for the host through IPlugBI.CreateForm.
    /// </summary>
    public interface IPlugInForm
    {
        IPlugBI SourcePlugIn { get; }
        bool CloseAfterCreate { get; }
        PWStatusBarPanel[] StatusBarPanels { get; }
        PWToolBar[] ToolBars { get; }
        PWTabPage[] PropertyPages { get; }
        void ApplyProperties(object sender, PlugInPropertiesEventArgs e);
    }

    public enum PlugInFormFlags
    {
        None
    }

    public class PlugInPropertiesEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A plug-in answering GetPlugInDatabase hands one of these on: each control becomes a tab of
    /// the browser.
    /// </summary>
    public interface IPlugInDatabase
    {
        string Name { get; }
        Control[] GetDatabases();
    }

    /// <summary>
    /// Marks the browse control.
    /// </summary>
    public interface IBrowseCtrl
    {
    }
}
