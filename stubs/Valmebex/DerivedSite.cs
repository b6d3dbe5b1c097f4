// Stand-in for the Valmebex derived-site library: computes a derived site's data from its sources.
using System;
using System.Collections.Generic;
using System.Linq;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;

namespace Valmebex.DerivedSite
{
    /// <summary>
    /// A derived site's data is the sum of its sources, each times its factor, at the times all
    /// of them have a value, in the type and units of the first source. It is kept in one logging
    /// function named after the first source's.
    /// </summary>
    public class DerivedSite
    {
        private readonly DataBase m_DataBase;
        private readonly PWObject m_Site;
        private readonly DerivedSiteSkeleton m_Skeleton;

        public DerivedSite(DataBase objDataBase, PWObject objSite, bool bNew)
        {
            m_DataBase = objDataBase;
            m_Site = objSite;
            m_Skeleton = new DerivedSiteSkeleton(objDataBase, objSite, bNew);
        }

        /// <summary>
        /// Whether the derived site reads the given logging function.
        /// </summary>
        public bool ContainsFlow(PWObject objLoggingFunction)
        {
            return m_Site.DerivedSources.Exists(objSource => objSource.SiteName == objLoggingFunction.Parent.Name
                && objSource.FunctionName == objLoggingFunction.Name);
        }

        /// <summary>
        /// Recomputes the data from the sources and stores it.
        /// </summary>
        public void Save()
        {
            List<LoggingFunctionSkeleton> sources = m_Skeleton.GetSourceLoggingFunctionSkeletons();
            if (sources.Count == 0)
                return;
            List<LoggingFunction> data = sources.ConvertAll(objSource => m_DataBase.GetLoggedData(objSource.m_PWObject));
            if (data.Contains(null))
                return;
            PWObject objOutput = m_Site.Children.Find(objChild => objChild.DataObjectType == ObjectType.LoggingFunctions)
                ?? m_DataBase.AddPWObject(sources[0].m_PWObject.Name, ObjectType.LoggingFunctions, m_Site);
            LoggingFunction objResult = new LoggingFunction(objOutput, data[0].Type, data[0].DataUnits);
            LoggingFunctionEnum eType = (LoggingFunctionEnum)data[0].Type;
            foreach (DateTime dtTime in data.Select(objData => (IEnumerable<DateTime>)objData.Data.Keys).Aggregate((a, b) => a.Intersect(b)))
            {
                double dValue = 0;
                for (int i = 0; i < data.Count; i++)
                    dValue += sources[i].m_Factor * data[i].DataUnits.Convert(data[i].Data[dtTime], data[0].DataUnits, eType);
                objResult.Data[dtTime] = dValue;
            }
            m_DataBase.UpdateLoggingFunction(objResult, false);
        }
    }
}
