/*
 * Keeps the logger database in memory as a PWObject tree plus a list of views, and maps both to
 * and from one XML file. PopulateData drives loading: Load reads the file under a lock, ReadObject
 * rebuilds the tree depth first, and ReadView and ReadStatement rebuild each view and its
 * criteria. Save reverses this through WriteObject and WriteStatement, rewriting the whole file
 * each time. Save is also attached to every view that is read in. The static rules check names and
 * containment, and CanMoveObject checks that a move keeps every object out of its own subtree.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DalleRex.CommonData;
using DalleRex.PlugIn;
using DalleRex.DataBaseLibrary.DynamicGroups;

namespace DalleRex.DataBaseLibrary
{
    /// <summary>
    /// The logger-data database: groups, subgroups, sites, logging functions, event logs and views,
    /// kept in one XML file (DataBaseLocation) that is written again after every change. Each
    /// change raises its event once it is made.
    /// </summary>
    public partial class DataBase
    {
        public enum NodeSortType
        {
            Name,
            Type
        }

        /// <summary>
        /// The characters IsLegalPWObjectName rejects; each one is refused on its own, anywhere in
        /// a name, not as a sequence.
        /// </summary>
        private const string m_strIllegalCharacters = "\\/:*?\"<>|@,!";

        /// <summary>
        /// Set while a client builds its view of the database; PopulateData clears it.
        /// </summary>
        public static bool Initialising;

        /// <summary>
        /// Shared by Load and Save, so reading the file and replacing RootPWObject and Views never
        /// overlaps with writing the file on another thread.
        /// </summary>
        private readonly object m_Lock = new object();

        public event BuildDatabaseStartEventHandler OnBuildDatabaseStartEventHandler;
        public event BuildDatabaseFinishEventHandler OnBuildDatabaseFinishEventHandler;
        public event AddPWObjectEventHandler OnAddPWObjectEventHandler;
        public event RemovePWObjectEventHandler OnRemovePWObjectEventHandler;
        public event RenamePWObjectEventHandler OnRenamePWObjectEventHandler;
        public event OnMoveDelegate OnMove;
        public event OnAddLoggingFunctionDelegate OnAddLoggingFunction;
        public event OnPreUpdateLoggingFunctionDelegate OnPreUpdateLoggingFunction;
        public event OnSetConfigEventHandler OnSetConfigEventHandler;
        public event ViewMatchUpdateHandler OnViewUpdateEventHandler;
        public event EventHandler<ViewEventArgs> OnViewAdded;
        public event EventHandler<ViewEventArgs> OnViewRemoved;
        public event RenamedEventHandler OnViewNameChanged;

        /// <summary>
        /// RootPWObject stays null here, and the first PopulateData call sees that and loads the
        /// file, so the tree is empty until then.
        /// </summary>
        public DataBase(string strLocation)
        {
            DataBaseLocation = strLocation;
            Views = new List<DynamicGroup>();
            Manager = new ObjectManager(this);
        }

        public string DataBaseLocation { get; private set; }
        public PWObject RootPWObject { get; private set; }
        public List<DynamicGroup> Views { get; private set; }
        public ObjectManager Manager { get; private set; }

        #region Building

        /// <summary>
        /// Reads the file (on the first call, or whenever bReload is set) between the build start
        /// and finish events. A missing file starts an empty database.
        /// </summary>
        public void PopulateData(bool bReload)
        {
            // The start event fires even when nothing is reloaded, so listeners always get a start
            // and finish pair.
            if (OnBuildDatabaseStartEventHandler != null)
                OnBuildDatabaseStartEventHandler(this, new DataBaseBuildEventArgs());
            // With bReload false, an already built tree is kept as it is, and only the events and
            // the Initialising reset happen.
            if (bReload || RootPWObject == null)
                Load();
            // Cleared before the finish event, so finish handlers already see building as over.
            Initialising = false;
            if (OnBuildDatabaseFinishEventHandler != null)
                OnBuildDatabaseFinishEventHandler(this, new DataBaseBuildEventArgs());
        }

        private void Load()
        {
            lock (m_Lock)
            {
                // A missing file gives an empty DataBase element, so the tree becomes one unnamed,
                // expanded database object with no children and no views.
                XElement xRoot = File.Exists(DataBaseLocation) ? XDocument.Load(DataBaseLocation).Root : new XElement("DataBase");
                // The root's own Type attribute is not read; the root is always taken as the
                // database.
                RootPWObject = ReadObject(xRoot, ObjectType.Database, null);
                // Views are stored beside the root's Object children and are picked out by element
                // name, so their position in the file does not matter.
                Views = xRoot.Elements("View").Select(ReadView).ToList();
                UpdateMatches();
            }
        }

        private PWObject ReadObject(XElement xObject, ObjectType eType, PWObject objParent)
        {
            // When the Expanded attribute is absent, only the database root defaults to expanded;
            // every other object starts collapsed.
            PWObject objPWObject = NewObject((string)xObject.Attribute("Name") ?? "", eType, objParent,
                (bool?)xObject.Attribute("Expanded") ?? eType == ObjectType.Database);
            objPWObject.LoggerFamily = (string)xObject.Attribute("LoggerFamily") ?? "";
            // WriteObject stores the value as the enum's name, and it is parsed back here into an
            // EventDataBlockTypes value.
            if (xObject.Attribute("EventDataType") != null)
                objPWObject.CustomValues["EventDataType"] = Enum.Parse(typeof(EventDataBlockTypes), (string)xObject.Attribute("EventDataType"));
            XElement xConfig = xObject.Element("Config");
            // Only objects saved with a Config element get a LoggerConfig; any absent attribute
            // becomes an empty string or false.
            if (xConfig != null)
            {
                objPWObject.m_Config = new LoggerConfig
                {
                    PhoneNumber = (string)xConfig.Attribute("PhoneNumber") ?? "",
                    SerialNumber = (string)xConfig.Attribute("SerialNumber") ?? "",
                    FileName = (string)xConfig.Attribute("FileName") ?? "",
                    SiteName = (string)xConfig.Attribute("SiteName") ?? "",
                    HasVirtualSite = (bool?)xConfig.Attribute("HasVirtualSite") ?? false,
                    VirtualSiteName = (string)xConfig.Attribute("VirtualSiteName") ?? ""
                };
            }
            // The presence of Derived alone makes DerivedSources non-null, so a site with no
            // Source elements still counts as derived, with an empty list.
            if (xObject.Attribute("Derived") != null)
            {
                // Factor has no fallback: the non-nullable double cast needs the attribute to be
                // present.
                objPWObject.DerivedSources = xObject.Elements("Source").Select(xSource => new DerivedSource
                {
                    SiteName = (string)xSource.Attribute("Site"),
                    FunctionName = (string)xSource.Attribute("Function"),
                    Factor = (double)xSource.Attribute("Factor")
                }).ToList();
            }
            // The object returned by NewObject must already carry a LoggingFunction, because its
            // type, units and values are filled in place. An unknown Function or Units text makes
            // Parse throw FormatException.
            if (eType == ObjectType.LoggingFunctions)
            {
                LoggingFunction objLoggingFunction = objPWObject.m_LoggingFunction;
                objLoggingFunction.Type = LoggingFunctionType.Parse((string)xObject.Attribute("Function"));
                objLoggingFunction.DataUnits = DataUnitsType.Parse((string)xObject.Attribute("Units"));
                // The indexer is used, not Add, so a repeated timestamp keeps the last value read
                // instead of throwing.
                foreach (XElement xValue in xObject.Elements("V"))
                    objLoggingFunction.Data[(DateTime)xValue.Attribute("T")] = (double)xValue.Attribute("V");
            }
            // From here on objParent is this object, so every child is created with it as its
            // parent.
            objParent = objPWObject;
            // Each child's Type attribute is the enum name that WriteObject wrote, such as Sites
            // or LoggingFunctions. A child's whole subtree is read before its next sibling.
            foreach (XElement xChild in xObject.Elements("Object"))
                objPWObject.Children.Add(ReadObject(xChild, (ObjectType)Enum.Parse(typeof(ObjectType), (string)xChild.Attribute("Type")), objParent));
            return objPWObject;
        }

        private DynamicGroup ReadView(XElement xView)
        {
            DynamicGroup objView = new DynamicGroup((string)xView.Attribute("Name"));
            objView.IsExpanded = (bool?)xView.Attribute("Expanded") ?? false;
            // Save is attached only after the expanded state has been restored, so restoring it
            // cannot reach Save through this hook while Load is running.
            objView.m_OnChanged = Save;
            XElement xStatement = xView.Element("Statement");
            if (xStatement != null)
                objView.Statement = ReadStatement(xStatement);
            return objView;
        }

        private Statement ReadStatement(XElement xStatement)
        {
            Statement objStatement = new Statement(
                Field.GetField((FieldType)Enum.Parse(typeof(FieldType), (string)xStatement.Attribute("Field"))),
                Operation.GetOperation((OperationType)Enum.Parse(typeof(OperationType), (string)xStatement.Attribute("Operation")), (bool?)xStatement.Attribute("Not") ?? false),
                (string)xStatement.Attribute("Criteria") ?? "");
            // Nested elements are sub-statements, each holding its own Statement, which is read
            // recursively. A Child element goes to ChildStatements, and any other element, such as
            // the Right that WriteStatement writes, goes to RightHandStatements.
            foreach (XElement xOperation in xStatement.Elements())
            {
                List<StatementOperation> list = xOperation.Name == "Child" ? objStatement.ChildStatements : objStatement.RightHandStatements;
                list.Add(new StatementOperation((BasicOperationType)Enum.Parse(typeof(BasicOperationType), (string)xOperation.Attribute("Op")),
                    ReadStatement(xOperation.Element("Statement"))));
            }
            return objStatement;
        }

        #endregion

        #region Saving

        /// <summary>
        /// Writes the whole database to its file.
        /// </summary>
        internal void Save()
        {
            // This is the same lock as Load, so a save started from a view's hook cannot
            // interleave with a reload.
            lock (m_Lock)
            {
                // The root is written like any other object and then renamed, so it keeps its
                // Type, Name and Expanded attributes and is read back as the document root.
                XElement xRoot = WriteObject(RootPWObject);
                xRoot.Name = "DataBase";
                // Views are written after the object children, and for each view only its name,
                // expanded state and statement are kept.
                foreach (DynamicGroup objView in Views)
                {
                    XElement xView = new XElement("View", new XAttribute("Name", objView.Name), new XAttribute("Expanded", objView.IsExpanded));
                    if (objView.Statement != null)
                        xView.Add(WriteStatement(objView.Statement));
                    xRoot.Add(xView);
                }
                // The whole file is replaced each time; nothing is appended.
                new XDocument(xRoot).Save(DataBaseLocation);
            }
        }

        public void SaveCEFileStructure()
        {
            Save();
        }

        private XElement WriteObject(PWObject objPWObject)
        {
            XElement xObject = new XElement("Object",
                new XAttribute("Type", objPWObject.DataObjectType),
                new XAttribute("Name", objPWObject.Name),
                new XAttribute("Expanded", objPWObject.IsExpanded));
            // An empty family is left out, and ReadObject reads a missing attribute back as empty.
            if (objPWObject.LoggerFamily.Length > 0)
                xObject.Add(new XAttribute("LoggerFamily", objPWObject.LoggerFamily));
            if (objPWObject.CustomValues.ContainsKey("EventDataType"))
                xObject.Add(new XAttribute("EventDataType", objPWObject.CustomValues["EventDataType"]));
            LoggerConfig objConfig = objPWObject.m_Config;
            if (objConfig != null)
            {
                xObject.Add(new XElement("Config",
                    new XAttribute("PhoneNumber", objConfig.PhoneNumber),
                    new XAttribute("SerialNumber", objConfig.SerialNumber),
                    new XAttribute("FileName", objConfig.FileName),
                    new XAttribute("SiteName", objConfig.SiteName),
                    new XAttribute("HasVirtualSite", objConfig.HasVirtualSite),
                    new XAttribute("VirtualSiteName", objConfig.VirtualSiteName)));
            }
            // Derived is written as a marker even when there are no sources, which matches how
            // ReadObject decides that a site is derived.
            if (objPWObject.IsDerivedSite)
            {
                xObject.Add(new XAttribute("Derived", true));
                foreach (DerivedSource objSource in objPWObject.DerivedSources)
                    xObject.Add(new XElement("Source", new XAttribute("Site", objSource.SiteName),
                        new XAttribute("Function", objSource.FunctionName), new XAttribute("Factor", objSource.Factor)));
            }
            LoggingFunction objLoggingFunction = objPWObject.m_LoggingFunction;
            if (objLoggingFunction != null)
            {
                xObject.Add(new XAttribute("Function", objLoggingFunction.Type), new XAttribute("Units", objLoggingFunction.DataUnits));
                // Data is a SortedDictionary, so values are written in time order. XAttribute
                // writes the DateTime and double in XML form, which the casts in ReadObject read
                // back.
                foreach (KeyValuePair<DateTime, double> value in objLoggingFunction.Data)
                    xObject.Add(new XElement("V", new XAttribute("T", value.Key), new XAttribute("V", value.Value)));
            }
            // Children are nested depth first, the same order in which ReadObject rebuilds them.
            foreach (PWObject objChild in objPWObject.Children)
                xObject.Add(WriteObject(objChild));
            return xObject;
        }

        private XElement WriteStatement(Statement objStatement)
        {
            // A null Criteria is saved as empty, which is also what ReadStatement gives when the
            // attribute is missing.
            XElement xStatement = new XElement("Statement",
                new XAttribute("Field", objStatement.SelectedField.FieldType),
                new XAttribute("Operation", objStatement.SelectedOperation.OperationType),
                new XAttribute("Not", objStatement.SelectedOperation.Negate),
                new XAttribute("Criteria", objStatement.Criteria ?? ""));
            foreach (StatementOperation objOperation in objStatement.ChildStatements)
                xStatement.Add(new XElement("Child", new XAttribute("Op", objOperation.BasicOperation), WriteStatement(objOperation.Statement)));
            foreach (StatementOperation objOperation in objStatement.RightHandStatements)
                xStatement.Add(new XElement("Right", new XAttribute("Op", objOperation.BasicOperation), WriteStatement(objOperation.Statement)));
            return xStatement;
        }

        #endregion

        #region Rules

        /// <summary>
        /// Trims the name; a legal name is not empty and holds none of \ / : * ? " &lt; &gt; | @ , !
        /// </summary>
        public static bool IsLegalPWObjectName(ref string strName)
        {
            // The trimmed name is written back through ref even when it is judged illegal. For
            // example, "  Pump A " becomes "Pump A" and is legal, "A/B" fails on the slash, and "
            // " trims to empty and fails.
            strName = strName.Trim();
            return strName.Length > 0 && strName.IndexOfAny(m_strIllegalCharacters.ToCharArray()) < 0;
        }

        public static bool ContainsLoggingFunctions(PWObject objPWObject, IHostBI objHost)
        {
            return Contains(objPWObject, ObjectType.LoggingFunctions);
        }

        public static bool ContainsSites(PWObject objPWObject, IHostBI objHost)
        {
            return Contains(objPWObject, ObjectType.Sites);
        }

        public static bool ContainsEvents(PWObject objPWObject, IHostBI objHost)
        {
            return Contains(objPWObject, ObjectType.Last);
        }

        /// <summary>
        /// Whether the object is of the type, or holds one.
        /// </summary>
        private static bool Contains(PWObject objPWObject, ObjectType eType)
        {
            // The recursive Select searches the whole subtree, so a database with one event log
            // anywhere beneath it counts as containing events. An object of the type itself also
            // counts.
            return objPWObject.DataObjectType == eType || objPWObject.Select(objChild => objChild.DataObjectType == eType, true).Count > 0;
        }

        /// <summary>
        /// Groups, subgroups and sites move into the database, a group or a subgroup, but never
        /// into themselves, their own subtree or where they already are.
        /// </summary>
        public bool CanMoveObject(PWObject objPWObject, PWObject objDestination)
        {
            // Moving an object to its current parent is refused, since it would change nothing.
            if (objPWObject == null || objDestination == null || objPWObject.Parent == objDestination)
                return false;
            // The numeric range Group (8) to Sites (32) covers groups, subgroups and sites. The
            // database, logging functions and event logs cannot be moved.
            if (objPWObject.DataObjectType < ObjectType.Group || objPWObject.DataObjectType > ObjectType.Sites)
                return false;
            // Valid destinations run from Database (4) up to, but not including, Sites (32): the
            // database, groups and subgroups.
            if (objDestination.DataObjectType < DataObjectType.OT_PROGRAM || objDestination.DataObjectType >= DataObjectType.OT_NONE)
                return false;
            // Walking up from the destination finds the moved object only when the destination is
            // that object or lies inside it. For example, moving group G into its own subgroup S
            // fails because S's parent is G.
            for (PWObject objParent = objDestination; objParent != null; objParent = objParent.Parent)
            {
                if (objParent == objPWObject)
                    return false;
            }
            return true;
        }

        #endregion
    }
}
