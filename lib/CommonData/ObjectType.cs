using System;

namespace DalleRex.CommonData
{
    /// <summary>
    /// The kinds of database object. Flags, so a context item can name several; callers also rely
    /// on the numeric order (Database &lt; Group &lt; SubGroup &lt; Sites &lt; LoggingFunctions).
    /// Last marks event logs.
    /// </summary>
    [Flags]
    public enum ObjectType
    {
        Nothing = 1,
        CEData = 2,
        Database = 4,
        Group = 8,
        SubGroup = 16,
        Sites = 32,
        LoggingFunctions = 64,
        Setup = 128,
        Last = 256
    }

    /// <summary>
    /// Bounds of the container types: from OT_PROGRAM up to, not including, OT_NONE.
    /// </summary>
    public static class DataObjectType
    {
        public const ObjectType OT_PROGRAM = ObjectType.Database;
        public const ObjectType OT_NONE = ObjectType.Sites;
    }

    /// <summary>
    /// Width of the values an event log records.
    /// </summary>
    public enum EventDataBlockTypes
    {
        Bits32,
        Bits16,
        Bits8,
        Bits1,
        DataNotKnown
    }
}
