using System;
using System.Windows.Forms;
using DalleRex.CommonData;

namespace DalleRex.PlugIn
{
    /// <summary>
    /// A main-menu item of a plug-in; MenuName names the menu it goes into. Click is a field, so
    /// callers can test it for null and raise it themselves.
    /// </summary>
    public class PWMenuItem : MenuItem
    {
        public new EventHandler Click;
        /// <summary>
        /// Whether a click on the item raises Click.
        /// </summary>
        protected bool m_bRaiseClick = true;

        public PWMenuItem(string strText, string strMenu, IPlugBI objSourcePlugIn)
            : base(strText)
        {
            MenuName = strMenu;
            SourcePlugIn = objSourcePlugIn;
        }

        public string MenuName { get; private set; }
        public IPlugBI SourcePlugIn { get; private set; }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (m_bRaiseClick && Click != null)
                Click(this, e);
        }
    }

    /// <summary>
    /// A context-menu item of a plug-in, shown on the object types its flags name. The browser
    /// raises Click itself, with the clicked object, so a click on the item does not.
    /// </summary>
    public class PWContextMenuItem : PWMenuItem
    {
        public PWContextMenuItem(string strText, ObjectType eObjectType, IPlugBI objSourcePlugIn)
            : base(strText, "", objSourcePlugIn)
        {
            ObjectType = eObjectType;
            m_bRaiseClick = false;
        }

        public ObjectType ObjectType { get; set; }
        /// <summary>
        /// Set by plug-ins that also want the sentpwobject command.
        /// </summary>
        public bool OldStyleTrigger { get; set; }
    }

    public class PWContextMenuClickedEventArgs : EventArgs
    {
        public PWContextMenuClickedEventArgs(PWObject objPWObject)
        {
            PWObject = objPWObject;
        }

        public PWObject PWObject { get; private set; }
    }

    public class PWToolBar : ToolStrip
    {
    }

    public class PWStatusBarPanel : StatusBarPanel
    {
    }

    public class PWTabPage : TabPage
    {
    }
}
