using System.Collections.Generic;
using DalleRex.CommonData;

namespace DalleRex.DataBaseLibrary
{
    /// <summary>
    /// One source logging function of a derived site, and how it counts.
    /// </summary>
    public class LoggingFunctionSkeleton
    {
        public PWObject m_PWObject;
        public double m_Factor = 1;
    }

    /// <summary>
    /// The definition of a derived site (its sources, kept by site and function name in the
    /// database file) and the links between it and its source sites: a source site lists it in
    /// m_ForwardDerivedSites, and it lists its source sites in m_BackwardDerivedSites.
    /// </summary>
    public class DerivedSiteSkeleton
    {
        private readonly DataBase m_DataBase;
        private readonly PWObject m_Site;

        /// <summary>
        /// With bNew the site becomes a derived site with no sources yet.
        /// </summary>
        public DerivedSiteSkeleton(DataBase objDataBase, PWObject objSite, bool bNew)
        {
            m_DataBase = objDataBase;
            m_Site = objSite;
            if (bNew)
                m_Site.DerivedSources = new List<DerivedSource>();
        }

        /// <summary>
        /// The sources that exist in the database; a source whose site or function is gone is left
        /// out.
        /// </summary>
        public List<LoggingFunctionSkeleton> GetSourceLoggingFunctionSkeletons()
        {
            List<LoggingFunctionSkeleton> result = new List<LoggingFunctionSkeleton>();
            foreach (DerivedSource objSource in m_Site.DerivedSources)
            {
                PWObject objSourceSite = m_DataBase.FindObject(objSource.SiteName, ObjectType.Sites, null, true);
                PWObject objFunction = objSourceSite == null ? null : m_DataBase.FindObject(objSource.FunctionName, ObjectType.LoggingFunctions, objSourceSite, false);
                if (objFunction != null)
                    result.Add(new LoggingFunctionSkeleton { m_PWObject = objFunction, m_Factor = objSource.Factor });
            }
            return result;
        }

        /// <summary>
        /// Replaces the sources of the derived site and writes the file.
        /// </summary>
        public void SetSourceLoggingFunctionSkeletons(List<LoggingFunctionSkeleton> sources)
        {
            m_Site.DerivedSources = sources.ConvertAll(objSkeleton => new DerivedSource
            {
                SiteName = objSkeleton.m_PWObject.Parent.Name,
                FunctionName = objSkeleton.m_PWObject.Name,
                Factor = objSkeleton.m_Factor
            });
            m_DataBase.Save();
        }

        /// <summary>
        /// Links the derived site to the sites of its sources, dropping the links to sites it no
        /// longer reads from.
        /// </summary>
        public void AddLinks(PWObject objDerivedSite)
        {
            foreach (PWObject objOldSource in objDerivedSite.m_BackwardDerivedSites)
                objOldSource.m_ForwardDerivedSites.Remove(objDerivedSite);
            objDerivedSite.m_BackwardDerivedSites.Clear();
            foreach (LoggingFunctionSkeleton objSkeleton in GetSourceLoggingFunctionSkeletons())
            {
                PWObject objSourceSite = objSkeleton.m_PWObject.Parent;
                if (!objSourceSite.m_ForwardDerivedSites.Contains(objDerivedSite))
                    objSourceSite.m_ForwardDerivedSites.Add(objDerivedSite);
                if (!objDerivedSite.m_BackwardDerivedSites.Contains(objSourceSite))
                    objDerivedSite.m_BackwardDerivedSites.Add(objSourceSite);
            }
        }

        /// <summary>
        /// Takes the site out of the links of every site it is linked to, and drops its own links
        /// to its sources. Its list of dependants stays, so they can still be found.
        /// </summary>
        public static void RemoveLinks(PWObject objSite)
        {
            foreach (PWObject objDerivedSite in objSite.m_ForwardDerivedSites)
                objDerivedSite.m_BackwardDerivedSites.Remove(objSite);
            foreach (PWObject objSourceSite in objSite.m_BackwardDerivedSites)
                objSourceSite.m_ForwardDerivedSites.Remove(objSite);
            objSite.m_BackwardDerivedSites.Clear();
        }

        /// <summary>
        /// A renamed source site keeps its place in the definition under its new name.
        /// </summary>
        public void OnRename(object sender, RenamePWObjectEventArgs e)
        {
            if (!e.PWObject.IsSite())
                return;
            foreach (DerivedSource objSource in m_Site.DerivedSources)
            {
                if (objSource.SiteName == e.OldName)
                    objSource.SiteName = e.PWObject.Name;
            }
            m_DataBase.Save();
        }
    }
}
