using System;
using System.Collections.Generic;

namespace DalleRex.CommonData
{
    /// <summary>
    /// One object of the database tree: the database, a group, subgroup, site, logging function
    /// or event log.
    /// </summary>
    public class PWObject
    {
        /// <summary>
        /// Raised by CallOnDragStart when an object starts being dragged.
        /// </summary>
        public static event EventHandler OnDragStart;

        private bool m_bIsExpanded;
        /// <summary>
        /// Told when state kept in the file changes; set by the database that owns the object.
        /// </summary>
        internal Action m_OnChanged;
        internal LoggerConfig m_Config;
        internal LoggingFunction m_LoggingFunction;

        public List<PWObject> m_ForwardDerivedSites = new List<PWObject>();
        public List<PWObject> m_BackwardDerivedSites = new List<PWObject>();

        protected PWObject(ObjectType eType, string strName, PWObject objParent, bool bIsExpanded)
        {
            DataObjectType = eType;
            Name = strName;
            Parent = objParent;
            m_bIsExpanded = bIsExpanded;
            Children = new List<PWObject>();
            ReferencedChildren = new List<PWObject>();
            CustomValues = new Dictionary<string, object>();
            LoggerFamily = "";
        }

        public static PWObject Create(ObjectType eType, string strName, PWObject objParent)
        {
            return Create(eType, strName, objParent, false);
        }

        public static PWObject Create(ObjectType eType, string strName, PWObject objParent, bool bIsExpanded)
        {
            return new PWObject(eType, strName, objParent, bIsExpanded);
        }

        public static void CallOnDragStart(PWObject objPWObject)
        {
            if (OnDragStart != null)
                OnDragStart(objPWObject, EventArgs.Empty);
        }

        public string Name { get; set; }
        public ObjectType DataObjectType { get; private set; }
        public PWObject Parent { get; internal set; }
        public List<PWObject> Children { get; private set; }
        /// <summary>
        /// Objects shown under this one that belong elsewhere, such as the sites of a view.
        /// </summary>
        public List<PWObject> ReferencedChildren { get; private set; }
        public Dictionary<string, object> CustomValues { get; private set; }
        /// <summary>
        /// The logger family of a site, such as XiLog or DeltaSeries.
        /// </summary>
        public string LoggerFamily { get; set; }
        /// <summary>
        /// The sources of a derived site; null for every other object.
        /// </summary>
        public List<DerivedSource> DerivedSources { get; set; }

        public bool IsExpanded
        {
            get
            {
                return m_bIsExpanded;
            }
            set
            {
                if (m_bIsExpanded != value)
                {
                    m_bIsExpanded = value;
                    if (m_OnChanged != null)
                        m_OnChanged();
                }
            }
        }

        public bool IsDerivedSite
        {
            get { return DerivedSources != null; }
        }

        public bool IsSite()
        {
            return DataObjectType == ObjectType.Sites;
        }

        public string DataObjectTypeDesc
        {
            get
            {
                switch (DataObjectType)
                {
                    case ObjectType.SubGroup:
                        return "Sub Group";
                    case ObjectType.Sites:
                        return IsDerivedSite ? "Derived Site" : "Site";
                    case ObjectType.LoggingFunctions:
                        return "Logging Function";
                    case ObjectType.Last:
                        return "Event Log";
                    default:
                        return DataObjectType.ToString();
                }
            }
        }

        /// <summary>
        /// A site shows its logger family, serial and phone number; a logging function its type
        /// and units; anything else its kind and name.
        /// </summary>
        public string ToolTipText
        {
            get
            {
                if (IsSite())
                {
                    List<string> lines = new List<string> { IsDerivedSite ? DataObjectTypeDesc : LoggerFamily };
                    if (m_Config != null)
                    {
                        lines.Add(m_Config.SerialNumber.Length > 0 ? "Serial number: " + m_Config.SerialNumber : "");
                        lines.Add(m_Config.PhoneNumber.Length > 0 ? "Phone number: " + m_Config.PhoneNumber : "");
                    }
                    return String.Join("\n", lines.FindAll(strLine => strLine.Length > 0));
                }
                if (m_LoggingFunction != null)
                    return String.Format("{0} ({1})", m_LoggingFunction.Type, m_LoggingFunction.DataUnits);
                return String.Format("{0} {1}", DataObjectTypeDesc, Name);
            }
        }

        /// <summary>
        /// The site this object is or belongs to, or null.
        /// </summary>
        public PWObject GetAssociatedSite()
        {
            PWObject objPWObject = this;
            while (objPWObject != null && !objPWObject.IsSite())
                objPWObject = objPWObject.Parent;
            return objPWObject;
        }

        public bool CanMap()
        {
            return IsSite();
        }

        /// <summary>
        /// The children, or with bRecursive all descendants, that the predicate accepts, parents
        /// before their children.
        /// </summary>
        public List<PWObject> Select(Func<PWObject, bool> predicate, bool bRecursive)
        {
            List<PWObject> result = new List<PWObject>();
            foreach (PWObject child in Children)
            {
                if (predicate(child))
                    result.Add(child);
                if (bRecursive)
                    result.AddRange(child.Select(predicate, true));
            }
            return result;
        }
    }

    /// <summary>
    /// An object dragged in from a handheld (PDA) browser.
    /// </summary>
    public class PDAPWObject
    {
        public PDAPWObject(ObjectType eType, string strName)
        {
            DataObjectType = eType;
            Name = strName;
            Children = new List<PDAPWObject>();
        }

        public ObjectType DataObjectType { get; private set; }
        public string Name { get; private set; }
        public List<PDAPWObject> Children { get; private set; }
    }

    /// <summary>
    /// One source of a derived site: a logging function of another site, counted with Factor
    /// (1 adds it, -1 takes it away).
    /// </summary>
    public class DerivedSource
    {
        public string SiteName { get; set; }
        public string FunctionName { get; set; }
        public double Factor { get; set; }
    }
}
