using System;
using System.Collections.Generic;

namespace DalleRex.CommonData
{
    public enum LoggingFunctionEnum
    {
        Flow,
        Pressure,
        Level,
        Volume,
        Quasi,
        TagFile
    }

    public enum DataUnitsEnum
    {
        Empty,
        LitresPerSecond,
        CubicMetresPerHour,
        LitresPerMinute,
        Metres,
        Bar,
        KiloPascal,
        Millimetres,
        CubicMetres,
        Litres
    }

    /// <summary>
    /// The kind of quantity a logging function records. ToString is the text shown, Parse reads
    /// it back.
    /// </summary>
    public class LoggingFunctionType
    {
        private static readonly string[] m_arrNames = { "Flow", "Pressure", "Level", "Volume", "Quasi", "Tag File" };
        private readonly LoggingFunctionEnum m_eType;

        public LoggingFunctionType(LoggingFunctionEnum eType)
        {
            m_eType = eType;
        }

        public static LoggingFunctionType Parse(string strText)
        {
            int iIndex = Array.IndexOf(m_arrNames, strText);
            if (iIndex < 0)
                throw new FormatException("Unknown logging function type: " + strText);
            return new LoggingFunctionType((LoggingFunctionEnum)iIndex);
        }

        public static explicit operator LoggingFunctionEnum(LoggingFunctionType objType)
        {
            return objType.m_eType;
        }

        public override string ToString()
        {
            return m_arrNames[(int)m_eType];
        }
    }

    /// <summary>
    /// The units of a logging function's values. ToString is the text shown, Parse reads it back.
    /// Each type has the units it can be given, and a value converts between them by their
    /// factors to the type's first unit.
    /// </summary>
    public class DataUnitsType
    {
        private static readonly string[] m_arrNames = { "", "l/s", "m3/h", "l/min", "m", "bar", "kPa", "mm", "m3", "l" };
        /// <summary>
        /// How many of each unit make one of the first unit of its type.
        /// </summary>
        private static readonly Dictionary<LoggingFunctionEnum, Dictionary<DataUnitsEnum, double>> m_Units =
            new Dictionary<LoggingFunctionEnum, Dictionary<DataUnitsEnum, double>>
            {
                { LoggingFunctionEnum.Flow, new Dictionary<DataUnitsEnum, double> { { DataUnitsEnum.LitresPerSecond, 1 }, { DataUnitsEnum.CubicMetresPerHour, 3.6 }, { DataUnitsEnum.LitresPerMinute, 60 } } },
                { LoggingFunctionEnum.Pressure, new Dictionary<DataUnitsEnum, double> { { DataUnitsEnum.Metres, 1 }, { DataUnitsEnum.Bar, 0.0980665 }, { DataUnitsEnum.KiloPascal, 9.80665 } } },
                { LoggingFunctionEnum.Level, new Dictionary<DataUnitsEnum, double> { { DataUnitsEnum.Metres, 1 }, { DataUnitsEnum.Millimetres, 1000 } } },
                { LoggingFunctionEnum.Volume, new Dictionary<DataUnitsEnum, double> { { DataUnitsEnum.CubicMetres, 1 }, { DataUnitsEnum.Litres, 1000 } } },
                { LoggingFunctionEnum.Quasi, new Dictionary<DataUnitsEnum, double> { { DataUnitsEnum.Empty, 1 } } },
                { LoggingFunctionEnum.TagFile, new Dictionary<DataUnitsEnum, double> { { DataUnitsEnum.Empty, 1 } } }
            };
        private readonly DataUnitsEnum m_eUnits;

        public DataUnitsType(DataUnitsEnum eUnits)
        {
            m_eUnits = eUnits;
        }

        public static DataUnitsType Parse(string strText)
        {
            int iIndex = Array.IndexOf(m_arrNames, strText);
            if (iIndex < 0)
                throw new FormatException("Unknown units: " + strText);
            return new DataUnitsType((DataUnitsEnum)iIndex);
        }

        public static explicit operator DataUnitsEnum(DataUnitsType objUnits)
        {
            return objUnits.m_eUnits;
        }

        /// <summary>
        /// The units of the type these units convert to: the type's units when they hold these,
        /// otherwise these alone.
        /// </summary>
        public List<DataUnitsType> GetConvertableUnits(LoggingFunctionEnum eType)
        {
            List<DataUnitsType> result = new List<DataUnitsType>();
            if (!m_Units[eType].ContainsKey(m_eUnits))
            {
                result.Add(this);
                return result;
            }
            foreach (DataUnitsEnum eUnits in m_Units[eType].Keys)
                result.Add(new DataUnitsType(eUnits));
            return result;
        }

        /// <summary>
        /// The value, in these units, expressed in the given units of the type. Units the type
        /// cannot convert between leave the value as it is.
        /// </summary>
        public double Convert(double dValue, DataUnitsType objTo, LoggingFunctionEnum eType)
        {
            Dictionary<DataUnitsEnum, double> factors = m_Units[eType];
            if (!factors.ContainsKey(m_eUnits) || !factors.ContainsKey(objTo.m_eUnits))
                return dValue;
            return dValue / factors[m_eUnits] * factors[objTo.m_eUnits];
        }

        public override string ToString()
        {
            return m_arrNames[(int)m_eUnits];
        }
    }

    /// <summary>
    /// The logged values of one logging function of one site, with their type and units.
    /// </summary>
    public class LoggingFunction
    {
        public LoggingFunction(PWObject objPWObject, LoggingFunctionType objType, DataUnitsType objUnits)
        {
            PWObject = objPWObject;
            Type = objType;
            DataUnits = objUnits;
            Data = new SortedDictionary<DateTime, double>();
        }

        /// <summary>
        /// The logging function's object in the database tree; its parent is the site.
        /// </summary>
        public PWObject PWObject { get; private set; }
        public LoggingFunctionType Type { get; set; }
        public DataUnitsType DataUnits { get; set; }
        public SortedDictionary<DateTime, double> Data { get; private set; }

        public LoggingFunction Clone()
        {
            LoggingFunction objClone = new LoggingFunction(PWObject, Type, DataUnits);
            foreach (KeyValuePair<DateTime, double> value in Data)
                objClone.Data.Add(value.Key, value.Value);
            return objClone;
        }

        public static DataUnitsType GetDefaultUnits(LoggingFunctionEnum eType)
        {
            switch (eType)
            {
                case LoggingFunctionEnum.Flow:
                    return new DataUnitsType(DataUnitsEnum.LitresPerSecond);
                case LoggingFunctionEnum.Pressure:
                case LoggingFunctionEnum.Level:
                    return new DataUnitsType(DataUnitsEnum.Metres);
                case LoggingFunctionEnum.Volume:
                    return new DataUnitsType(DataUnitsEnum.CubicMetres);
                default:
                    return new DataUnitsType(DataUnitsEnum.Empty);
            }
        }

        /// <summary>
        /// Volumes are totals that only grow; the other types are readings.
        /// </summary>
        public bool IsCumulative()
        {
            return (LoggingFunctionEnum)Type == LoggingFunctionEnum.Volume;
        }
    }

    /// <summary>
    /// The configuration of a site's logger. Edits on a copy from GetConfigData count once
    /// AcceptChanges has been called; SetConfigData stores what was accepted.
    /// </summary>
    public class LoggerConfig
    {
        internal PWObject m_Site;
        private LoggerConfig m_Accepted;

        public LoggerConfig()
        {
            PhoneNumber = SerialNumber = FileName = SiteName = VirtualSiteName = "";
        }

        public string PhoneNumber { get; set; }
        public string SerialNumber { get; set; }
        /// <summary>
        /// The logger's setup file; a virtual site's ends in .virtual.setup.xml.
        /// </summary>
        public string FileName { get; set; }
        public string SiteName { get; set; }
        public bool HasVirtualSite { get; set; }
        public string VirtualSiteName { get; set; }

        public void AcceptChanges()
        {
            m_Accepted = null;
        }

        /// <summary>
        /// A copy for the given site whose edits count only once accepted.
        /// </summary>
        internal LoggerConfig Copy(PWObject objSite)
        {
            LoggerConfig objCopy = (LoggerConfig)MemberwiseClone();
            objCopy.m_Site = objSite;
            objCopy.m_Accepted = (LoggerConfig)MemberwiseClone();
            return objCopy;
        }

        /// <summary>
        /// What SetConfigData stores: the accepted values.
        /// </summary>
        internal LoggerConfig Accepted
        {
            get { return m_Accepted ?? this; }
        }
    }
}
