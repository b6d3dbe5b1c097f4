/*
 * Views select sites by a tree of conditions, drawn from fixed catalogues of fields and
 * comparisons. A DynamicGroup holds a root Statement, and the database fills MatchingSites with
 * the sites for which Matches holds. A Statement tests one field of a site and folds in its child
 * statements left to right; the root then folds in each right-hand statement, whose own children
 * it folds in first. Field and Operation have private constructors, so every instance comes from
 * their static lists and equal choices share one object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DalleRex.CommonData;

namespace DalleRex.DataBaseLibrary.DynamicGroups
{
    /// <summary>
    /// Join treats every value other than Or as And, so Start combines like And.
    /// </summary>
    public enum BasicOperationType
    {
        Start,
        And,
        Or
    }

    public enum FieldType
    {
        SiteName,
        Logger,
        Date
    }

    public enum OperationType
    {
        Equal,
        /// <summary>
        /// An alias with the same value as Equal, so both select the equality test.
        /// </summary>
        EqualTo = Equal,
        GreaterThan
    }

    /// <summary>
    /// A view: a named statement, and the sites it matches.
    /// </summary>
    public class DynamicGroup
    {
        private bool m_bIsExpanded;
        /// <summary>
        /// Told when state kept in the file changes; set by the database that holds the view.
        /// </summary>
        internal Action m_OnChanged;
        /// <summary>
        /// Follows the view through DeepCopy, so the database can tell a renamed view from a new
        /// one.
        /// </summary>
        internal Guid m_Id = Guid.NewGuid();

        public DynamicGroup(string strName)
        {
            Name = strName;
            // Starts empty; UpdateMatches in the database refills it whenever matches are
            // recomputed.
            MatchingSites = new List<PWObject>();
        }

        public string Name { get; set; }
        public Statement Statement { get; set; }
        public List<PWObject> MatchingSites { get; private set; }

        public bool IsExpanded
        {
            get
            {
                return m_bIsExpanded;
            }
            set
            {
                // Only a real change notifies, so setting the same value again does not write the
                // file.
                if (m_bIsExpanded != value)
                {
                    m_bIsExpanded = value;
                    if (m_OnChanged != null)
                        m_OnChanged();
                }
            }
        }

        /// <summary>
        /// The copy keeps m_Id, so UpdateViews counts it as the same view. Its MatchingSites is a
        /// new list holding the same site objects. m_OnChanged is not carried over, so the copy
        /// tells nobody of changes until a database's UpdateMatches sets it.
        /// </summary>
        public DynamicGroup DeepCopy()
        {
            DynamicGroup objCopy = new DynamicGroup(Name);
            objCopy.m_Id = m_Id;
            objCopy.m_bIsExpanded = m_bIsExpanded;
            objCopy.Statement = Statement == null ? null : Statement.DeepCopy();
            objCopy.MatchingSites.AddRange(MatchingSites);
            return objCopy;
        }

        internal bool Matches(PWObject objSite)
        {
            // A view without a statement matches no site.
            return Statement != null && Statement.Matches(objSite);
        }
    }

    /// <summary>
    /// A field of a site that a statement tests. GetField hands out the instances GetFields lists.
    /// </summary>
    public class Field
    {
        /// <summary>
        /// GetFields lists the fields in this order, and every FieldType value has exactly one
        /// entry.
        /// </summary>
        private static readonly List<Field> m_Fields = new List<Field>
        {
            new Field(FieldType.SiteName, "Site name"),
            new Field(FieldType.Logger, "Logger"),
            new Field(FieldType.Date, "Date")
        };

        private Field(FieldType eType, string strName)
        {
            FieldType = eType;
            TranslatedName = strName;
        }

        public FieldType FieldType { get; private set; }
        public string TranslatedName { get; private set; }

        public static Field GetField(FieldType eType)
        {
            return m_Fields.Find(objField => objField.FieldType == eType);
        }

        public static List<Field> GetFields()
        {
            // A new list each call, so callers can reorder or trim it without touching the
            // catalogue; the Field objects themselves are shared.
            return new List<Field>(m_Fields);
        }
    }

    /// <summary>
    /// A comparison, or its negation. GetOperation hands out the instances GetOperations lists.
    /// </summary>
    public class Operation
    {
        /// <summary>
        /// Each comparison appears once plain and once negated; GetOperation picks by both, so all
        /// four pairs resolve.
        /// </summary>
        private static readonly List<Operation> m_Operations = new List<Operation>
        {
            new Operation(OperationType.Equal, false, "equal to"),
            new Operation(OperationType.Equal, true, "not equal to"),
            new Operation(OperationType.GreaterThan, false, "greater than"),
            new Operation(OperationType.GreaterThan, true, "not greater than")
        };

        private Operation(OperationType eType, bool bNegate, string strName)
        {
            OperationType = eType;
            Negate = bNegate;
            TranslatedName = strName;
        }

        public OperationType OperationType { get; private set; }
        public bool Negate { get; private set; }
        public string TranslatedName { get; private set; }

        public static Operation GetOperation(OperationType eType, bool bNegate)
        {
            return m_Operations.Find(objOperation => objOperation.OperationType == eType && objOperation.Negate == bNegate);
        }

        public static List<Operation> GetOperations()
        {
            return new List<Operation>(m_Operations);
        }
    }

    /// <summary>
    /// A statement and how it joins the ones before it.
    /// </summary>
    public class StatementOperation
    {
        public StatementOperation(BasicOperationType eOperation, Statement objStatement)
        {
            BasicOperation = eOperation;
            Statement = objStatement;
        }

        public BasicOperationType BasicOperation { get; set; }
        public Statement Statement { get; private set; }
    }

    /// <summary>
    /// One condition on a site (field, operation, criteria). Its child statements join it first,
    /// in order; the right-hand statements of a view's root then join the result, in order.
    /// </summary>
    public class Statement
    {
        public Statement(Field objField, Operation objOperation, string strCriteria)
        {
            SelectedField = objField;
            SelectedOperation = objOperation;
            Criteria = strCriteria;
            RightHandStatements = new List<StatementOperation>();
            ChildStatements = new List<StatementOperation>();
        }

        public Field SelectedField { get; set; }
        public Operation SelectedOperation { get; set; }
        public string Criteria { get; set; }
        public List<StatementOperation> RightHandStatements { get; private set; }
        public List<StatementOperation> ChildStatements { get; private set; }

        public void AndAlso(Statement objStatement)
        {
            AndAlso(objStatement, false);
        }

        public void AndAlso(Statement objStatement, bool bAsChild)
        {
            (bAsChild ? ChildStatements : RightHandStatements).Add(new StatementOperation(BasicOperationType.And, objStatement));
        }

        public void RemoveStatement(Statement objStatement)
        {
            // Only direct entries of this statement are removed; a matching statement nested
            // deeper stays.
            RightHandStatements.RemoveAll(objOperation => objOperation.Statement == objStatement);
            ChildStatements.RemoveAll(objOperation => objOperation.Statement == objStatement);
        }

        internal Statement DeepCopy()
        {
            // Field and Operation are shared catalogue instances, while the nested statements are
            // copied recursively.
            Statement objCopy = new Statement(SelectedField, SelectedOperation, Criteria);
            foreach (StatementOperation objOperation in RightHandStatements)
                objCopy.RightHandStatements.Add(new StatementOperation(objOperation.BasicOperation, objOperation.Statement.DeepCopy()));
            foreach (StatementOperation objOperation in ChildStatements)
                objCopy.ChildStatements.Add(new StatementOperation(objOperation.BasicOperation, objOperation.Statement.DeepCopy()));
            return objCopy;
        }

        /// <summary>
        /// Example: root A with child B (Or), then right-hand C (And) with child D (Or), gives (A
        /// or B) and (C or D). Right-hand statements are evaluated through MatchesWithChildren, so
        /// their own right-hand lists do not take part.
        /// </summary>
        internal bool Matches(PWObject objSite)
        {
            bool bResult = MatchesWithChildren(objSite);
            foreach (StatementOperation objOperation in RightHandStatements)
                bResult = Join(bResult, objOperation.BasicOperation, objOperation.Statement.MatchesWithChildren(objSite));
            return bResult;
        }

        private bool MatchesWithChildren(PWObject objSite)
        {
            // Each child is evaluated with Test alone, so a child's own children and right-hand
            // statements do not take part.
            bool bResult = Test(objSite);
            foreach (StatementOperation objOperation in ChildStatements)
                bResult = Join(bResult, objOperation.BasicOperation, objOperation.Statement.Test(objSite));
            return bResult;
        }

        /// <summary>
        /// Folding is strictly left to right with no precedence: A and B or C gives (A and B) or C.
        /// Every statement is tested; nothing short-circuits.
        /// </summary>
        private static bool Join(bool bLeft, BasicOperationType eOperation, bool bRight)
        {
            return eOperation == BasicOperationType.Or ? bLeft || bRight : bLeft && bRight;
        }

        /// <summary>
        /// Names and logger families compare without case. A Date statement compares the day of
        /// the site's latest logged value with the criteria's date; a site without data, or
        /// criteria that are no date, never match.
        /// </summary>
        private bool Test(PWObject objSite)
        {
            int iCompare;
            if (SelectedField.FieldType == FieldType.Date)
            {
                DateTime dtCriteria;
                DateTime? dtLatest = LatestData(objSite);
                // Parsing uses the invariant culture, so the accepted date format does not depend
                // on the machine's settings.
                if (dtLatest == null || !DateTime.TryParse(Criteria, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtCriteria))
                    return false;
                // Times of day are dropped, so Equal means the same calendar day and GreaterThan a
                // later day.
                iCompare = dtLatest.Value.Date.CompareTo(dtCriteria.Date);
            }
            else
            {
                // The logger field compares against LoggerFamily rather than any single logger
                // name.
                string strValue = SelectedField.FieldType == FieldType.SiteName ? objSite.Name : objSite.LoggerFamily;
                // A null criteria compares as the empty string. Example: name "Site B" against
                // criteria "site a" compares as "SITE B" to "SITE A", which is positive, so
                // GreaterThan holds.
                iCompare = String.Compare(strValue, Criteria ?? "", StringComparison.OrdinalIgnoreCase);
            }
            // Every operation that is not Equal is treated as GreaterThan.
            bool bResult = SelectedOperation.OperationType == OperationType.Equal ? iCompare == 0 : iCompare > 0;
            // The result is flipped when Negate is set, so "not greater than" holds for equal or
            // smaller values.
            return bResult != SelectedOperation.Negate;
        }

        private static DateTime? LatestData(PWObject objSite)
        {
            DateTime? dtLatest = null;
            // Only the site's direct children are searched; each child's Data keys are the logged
            // times, and the latest one across all children wins.
            foreach (PWObject objChild in objSite.Children)
            {
                if (objChild.m_LoggingFunction != null)
                {
                    foreach (DateTime dtTime in objChild.m_LoggingFunction.Data.Keys)
                    {
                        if (dtLatest == null || dtTime > dtLatest)
                            dtLatest = dtTime;
                    }
                }
            }
            // Null when no child has a logging function holding any data.
            return dtLatest;
        }
    }
}
