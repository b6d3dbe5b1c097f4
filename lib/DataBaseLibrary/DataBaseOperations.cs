using System;
using System.Collections.Generic;
using System.IO;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary.DynamicGroups;

namespace DalleRex.DataBaseLibrary
{
    public partial class DataBase
    {
        /// <summary>
        /// An object owned by this database: its expanded state is written to the file, and a
        /// logging function starts as an empty flow.
        /// </summary>
        private PWObject NewObject(string strName, ObjectType eType, PWObject objParent, bool bIsExpanded)
        {
            PWObject objPWObject = PWObject.Create(eType, strName, objParent, bIsExpanded);
            objPWObject.m_OnChanged = Save;
            if (eType == ObjectType.LoggingFunctions)
                objPWObject.m_LoggingFunction = new LoggingFunction(objPWObject, new LoggingFunctionType(LoggingFunctionEnum.Flow),
                    LoggingFunction.GetDefaultUnits(LoggingFunctionEnum.Flow));
            return objPWObject;
        }

        /// <summary>
        /// Walks the object (the root when null) and everything under it, parents first, until the
        /// handler answers an object, which is returned.
        /// </summary>
        public PWObject RecurseObjects(RecurseObjectsHandler handler, PWObject objStart, object objData)
        {
            objStart = objStart ?? RootPWObject;
            PWObject objAnswer = handler(objStart, objData, true);
            foreach (PWObject objPWObject in objStart.Select(objChild => true, true))
            {
                if (objAnswer != null)
                    break;
                objAnswer = handler(objPWObject, objData, false);
            }
            return objAnswer;
        }

        /// <summary>
        /// The first object of the name and type: among the parent's children, under the whole
        /// parent with bRecursive, or anywhere when the parent is null.
        /// </summary>
        public PWObject FindObject(string strName, ObjectType eType, PWObject objParent, bool bRecursive)
        {
            List<PWObject> found = (objParent ?? RootPWObject).Select(objPWObject => objPWObject.DataObjectType == eType && objPWObject.Name == strName,
                bRecursive || objParent == null);
            return found.Count > 0 ? found[0] : null;
        }

        public PWObject AddPWObject(string strName, ObjectType eType, PWObject objParent)
        {
            return AddPWObject(strName, eType, objParent, false);
        }

        public PWObject AddPWObject(string strName, ObjectType eType, PWObject objParent, bool bIsExpanded)
        {
            PWObject objPWObject = NewObject(strName, eType, objParent, bIsExpanded);
            lock (m_Lock)
            {
                objParent.Children.Add(objPWObject);
            }
            if (OnAddPWObjectEventHandler != null)
                OnAddPWObjectEventHandler(this, new PWObjectEventArgs(objPWObject));
            if (eType == ObjectType.LoggingFunctions && OnAddLoggingFunction != null)
                OnAddLoggingFunction(this, objPWObject, objPWObject.m_LoggingFunction);
            if (eType == ObjectType.Sites)
                ViewMatchesChanged(objPWObject);
            Save();
            return objPWObject;
        }

        /// <summary>
        /// Removes the object with all it holds. The sites it holds are announced first, deepest
        /// last, then the object itself.
        /// </summary>
        public void RemovePWObject(PWObject objPWObject)
        {
            lock (m_Lock)
            {
                objPWObject.Parent.Children.Remove(objPWObject);
            }
            if (OnRemovePWObjectEventHandler != null)
            {
                foreach (PWObject objSite in objPWObject.Select(objChild => objChild.IsSite(), true))
                    OnRemovePWObjectEventHandler(this, new PWObjectEventArgs(objSite));
                OnRemovePWObjectEventHandler(this, new PWObjectEventArgs(objPWObject));
            }
            ViewMatchesChanged(objPWObject);
            Save();
        }

        /// <summary>
        /// Refuses an illegal name, or one another object of the same type under the same parent
        /// already has.
        /// </summary>
        public bool RenamePWObject(PWObject objPWObject, string strNewName)
        {
            if (!IsLegalPWObjectName(ref strNewName) || FindObject(strNewName, objPWObject.DataObjectType, objPWObject.Parent, false) != null)
                return false;
            string strOldName = objPWObject.Name;
            objPWObject.Name = strNewName;
            if (OnRenamePWObjectEventHandler != null)
                OnRenamePWObjectEventHandler(this, new RenamePWObjectEventArgs(objPWObject, strOldName));
            ViewMatchesChanged(objPWObject);
            Save();
            return true;
        }

        /// <summary>
        /// Moves the object under the destination; with bExpand the destination is left expanded.
        /// </summary>
        public void MovePWObject(PWObject objPWObject, PWObject objDestination, bool bExpand)
        {
            lock (m_Lock)
            {
                objPWObject.Parent.Children.Remove(objPWObject);
                objDestination.Children.Add(objPWObject);
                objPWObject.Parent = objDestination;
            }
            if (bExpand)
                objDestination.IsExpanded = true;
            if (OnMove != null)
                OnMove(this, objPWObject, objDestination);
            Save();
        }

        /// <summary>
        /// A handheld structure that holds logging functions (flows) is copied in under the root,
        /// whole; one without flows is left for the caller to add where it was dropped.
        /// </summary>
        public bool CopyCEData(PDAPWObject objPDAPWObject, ref bool bHasFlows)
        {
            bHasFlows = HasFlows(objPDAPWObject);
            if (bHasFlows)
                CopyPDAObject(objPDAPWObject, RootPWObject);
            return true;
        }

        private static bool HasFlows(PDAPWObject objPDAPWObject)
        {
            return objPDAPWObject.DataObjectType == ObjectType.LoggingFunctions || objPDAPWObject.Children.Exists(HasFlows);
        }

        private void CopyPDAObject(PDAPWObject objPDAPWObject, PWObject objParent)
        {
            PWObject objPWObject = AddPWObject(objPDAPWObject.Name, objPDAPWObject.DataObjectType, objParent);
            foreach (PDAPWObject objChild in objPDAPWObject.Children)
                CopyPDAObject(objChild, objPWObject);
        }

        /// <summary>
        /// A copy of the site's logger configuration; a site without one gets an empty one when
        /// bCreate is set, null otherwise.
        /// </summary>
        public LoggerConfig GetConfigData(PWObject objPWObject, bool bCreate)
        {
            PWObject objSite = objPWObject.GetAssociatedSite();
            if (objSite == null || (objSite.m_Config == null && !bCreate))
                return null;
            return (objSite.m_Config ?? new LoggerConfig { SiteName = objSite.Name }).Copy(objSite);
        }

        public void SetConfigData(LoggerConfig objConfig)
        {
            PWObject objSite = objConfig.m_Site;
            objSite.m_Config = objConfig.Accepted;
            if (OnSetConfigEventHandler != null)
                OnSetConfigEventHandler(this, new PWObjectEventArgs(objSite));
            ViewMatchesChanged(objSite);
            Save();
        }

        /// <summary>
        /// The logging function's data, or null when it is no logging function or has no data.
        /// </summary>
        public LoggingFunction GetLoggedData(PWObject objPWObject)
        {
            LoggingFunction objLoggingFunction = objPWObject == null ? null : objPWObject.m_LoggingFunction;
            return objLoggingFunction == null || objLoggingFunction.Data.Count == 0 ? null : objLoggingFunction;
        }

        /// <summary>
        /// Stores new data, type or units for the logging function it belongs to (an FTP download
        /// sets bIsFTPDownload) and tells the listeners before the file is written.
        /// </summary>
        public void UpdateLoggingFunction(LoggingFunction objLoggingFunction, bool bIsFTPDownload)
        {
            PWObject objPWObject = objLoggingFunction.PWObject;
            lock (m_Lock)
            {
                objPWObject.m_LoggingFunction = objLoggingFunction.Clone();
            }
            if (OnPreUpdateLoggingFunction != null)
                OnPreUpdateLoggingFunction(this, objPWObject, bIsFTPDownload);
            ViewMatchesChanged(objPWObject);
            Save();
        }

        /// <summary>
        /// Takes the new set of views: each view that is new, gone or renamed is announced, then
        /// the matches of all are recomputed.
        /// </summary>
        public void UpdateViews(List<DynamicGroup> views)
        {
            List<DynamicGroup> oldViews = Views;
            Views = views;
            UpdateMatches();
            Save();
            foreach (DynamicGroup objView in views)
            {
                DynamicGroup objOld = oldViews.Find(objOldView => objOldView.m_Id == objView.m_Id);
                if (objOld == null && OnViewAdded != null)
                    OnViewAdded(this, new ViewEventArgs(objView));
                else if (objOld != null && objOld.Name != objView.Name && OnViewNameChanged != null)
                    OnViewNameChanged(this, new RenamedEventArgs(WatcherChangeTypes.Renamed, "", objView.Name, objOld.Name));
            }
            foreach (DynamicGroup objOld in oldViews)
            {
                if (!views.Exists(objView => objView.m_Id == objOld.m_Id) && OnViewRemoved != null)
                    OnViewRemoved(this, new ViewEventArgs(objOld));
            }
            if (OnViewUpdateEventHandler != null)
                OnViewUpdateEventHandler(this, new PWObjectEventArgs(null));
        }

        private void UpdateMatches()
        {
            List<PWObject> sites = RootPWObject.Select(objPWObject => objPWObject.IsSite(), true);
            foreach (DynamicGroup objView in Views)
            {
                objView.m_OnChanged = Save;
                objView.MatchingSites.Clear();
                objView.MatchingSites.AddRange(sites.FindAll(objView.Matches));
            }
        }

        /// <summary>
        /// Recomputes the views' matches after a change to the object, and tells the listeners.
        /// </summary>
        private void ViewMatchesChanged(PWObject objPWObject)
        {
            UpdateMatches();
            if (OnViewUpdateEventHandler != null)
                OnViewUpdateEventHandler(this, new PWObjectEventArgs(objPWObject));
        }
    }
}
