// Stand-in for the host application's "DataBase" plug-in: hands out the database and stores a
// logging function given a new type and units.
using System;
using System.Collections.Generic;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace Host
{
    public class DataBasePlugIn : IPlugBI
    {
        private readonly DataBase m_DataBase;

        public DataBasePlugIn(DataBase objDataBase)
        {
            m_DataBase = objDataBase;
        }

        public string PlugID { get { return "DataBase"; } }
        public string Name { get { return "DataBase"; } }
        public string Version { get { return "1.0"; } }
        public IHostBI Host { get; set; }

        /// <summary>
        /// getdatabase answers the database. formatloggingfunctiontype takes a copy of a logging
        /// function with its new type and units, converts the stored values from the units they
        /// are in to the new ones, and stores the result.
        /// </summary>
        public bool Exec(PlugCmd objCmd)
        {
            switch (objCmd.Cmd)
            {
                case "getdatabase":
                    objCmd.ArgOut = m_DataBase;
                    return true;
                case "formatloggingfunctiontype":
                    LoggingFunction objNew = (LoggingFunction)objCmd.ArgIn;
                    LoggingFunction objStored = m_DataBase.GetLoggedData(objNew.PWObject);
                    LoggingFunction objResult = new LoggingFunction(objNew.PWObject, objNew.Type, objNew.DataUnits);
                    foreach (KeyValuePair<DateTime, double> value in objStored.Data)
                        objResult.Data[value.Key] = objStored.DataUnits.Convert(value.Value, objNew.DataUnits, (LoggingFunctionEnum)objNew.Type);
                    m_DataBase.UpdateLoggingFunction(objResult, false);
                    return true;
            }
            return false;
        }

        public bool Support(string strAction) { return false; }
        public void Init() { }
        public void Term() { }
        public IPlugInForm CreateForm(int iPlugInFormID, object objData) { return null; }
        public PWStatusBarPanel[] StatusBarPanels { get { return null; } }
        public PWToolBar[] ToolBars { get { return null; } }
        public PWMenuItem[] MenuItems { get { return null; } }
        public PWContextMenuItem[] ContextMenuItems(string strLoggerName, PWObject objPWObject) { return null; }
        public PWTabPage[] PropertyPages { get { return null; } }
        public void ApplyProperties(object sender, PlugInPropertiesEventArgs e) { }
    }
}
