/*
 * Declares the delegates and argument classes that the database's events carry, a small lookup
 * wrapper over the database, and the comparer that orders the browse tree. ObjectManager keeps its
 * DataBase and reads the root through it on every access, so it follows reloads. The comparer
 * ranks tree nodes first by their object's numeric type, then by their displayed text.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary.DynamicGroups;

namespace DalleRex.DataBaseLibrary
{
    public delegate void BuildDatabaseStartEventHandler(object sender, DataBaseBuildEventArgs e);
    public delegate void BuildDatabaseFinishEventHandler(object sender, DataBaseBuildEventArgs e);
    public delegate void AddPWObjectEventHandler(object sender, PWObjectEventArgs e);
    public delegate void RemovePWObjectEventHandler(object sender, PWObjectEventArgs e);
    public delegate void RenamePWObjectEventHandler(object sender, RenamePWObjectEventArgs e);
    public delegate void OnMoveDelegate(object sender, PWObject objPWObject, PWObject objNewParent);
    public delegate void OnAddLoggingFunctionDelegate(object sender, PWObject objPWObject, LoggingFunction objLoggingFunction);
    /// <summary>
    /// Raised when a logging function's data, type or units change, before the file is written.
    /// </summary>
    public delegate void OnPreUpdateLoggingFunctionDelegate(object sender, PWObject objLoggingFunction, bool bIsFTPDownload);
    public delegate void OnSetConfigEventHandler(object sender, PWObjectEventArgs e);
    public delegate void ViewMatchUpdateHandler(object sender, PWObjectEventArgs e);
    /// <summary>
    /// Called for each object RecurseObjects walks; a non-null answer ends the walk.
    /// </summary>
    public delegate PWObject RecurseObjectsHandler(PWObject objPWObject, object objData, bool bPWObjectStart);

    public class DataBaseBuildEventArgs : EventArgs
    {
    }

    public class PWObjectEventArgs : EventArgs
    {
        public PWObjectEventArgs(PWObject objPWObject)
        {
            PWObject = objPWObject;
        }

        public PWObject PWObject { get; private set; }
    }

    public class RenamePWObjectEventArgs : PWObjectEventArgs
    {
        public RenamePWObjectEventArgs(PWObject objPWObject, string strOldName)
            : base(objPWObject)
        {
            OldName = strOldName;
        }

        /// <summary>
        /// Carries the previous name alongside the renamed object.
        /// </summary>
        public string OldName { get; private set; }
    }

    public class ViewEventArgs : EventArgs
    {
        public ViewEventArgs(DynamicGroup objView)
        {
            View = objView;
        }

        public DynamicGroup View { get; private set; }
    }

    /// <summary>
    /// Looks objects up in the database's tree.
    /// </summary>
    public class ObjectManager
    {
        private readonly DataBase m_DataBase;

        internal ObjectManager(DataBase objDataBase)
        {
            m_DataBase = objDataBase;
        }

        public PWObject Root
        {
            // Read through on every access, so after PopulateData reloads the file this returns
            // the new root.
            get { return m_DataBase.RootPWObject; }
        }

        public bool ObjectExists(string strName, ObjectType eType, PWObject objUnder)
        {
            return m_DataBase.FindObject(strName, eType, objUnder, true) != null;
        }
    }

    /// <summary>
    /// Orders the browse tree: Views above the database, then by object type and name.
    /// </summary>
    public class PWObjectNodeSorter : IComparer
    {
        public int Compare(object x, object y)
        {
            TreeNode trnX = (TreeNode)x;
            TreeNode trnY = (TreeNode)y;
            // Nodes whose Tag is not a PWObject, such as view nodes, rank as 0, below Database
            // (4), so they sort first.
            int iTypeX = trnX.Tag is PWObject ? (int)((PWObject)trnX.Tag).DataObjectType : 0;
            int iTypeY = trnY.Tag is PWObject ? (int)((PWObject)trnY.Tag).DataObjectType : 0;
            // Different types sort by their flag values, so a Group (8) comes before a Site (32)
            // whatever their names.
            if (iTypeX != iTypeY)
                return iTypeX.CompareTo(iTypeY);
            // Nodes of the same type sort by displayed text, ignoring case under the current
            // culture, so "pump" and "Pump" compare equal.
            return String.Compare(trnX.Text, trnY.Text, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
