// Stand-in for the host application's start: opens the database and loads the browser plug-in.
using System;
using System.IO;
using System.Windows.Forms;
using DalleRex.DataBaseLibrary;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Opens the database file given, or else a working copy of the sample database (made
        /// once, in LocalApplicationData/Host), creates the browser and shows the main window.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            string strFile = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Host", "database.xml");
            if (!File.Exists(strFile))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(strFile)));
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.xml"), strFile);
            }
            Application.Run(Start(strFile));
        }

        /// <summary>
        /// The main window with the browser loaded and initialised on the database file.
        /// </summary>
        public static HostForm Start(string strFile)
        {
            HostForm objHost = new HostForm(new DataBase(strFile));
            objHost.LoadPlugIns(new DalleRex.BrowseControl.BrowseControl());
            objHost.PostInitAll();
            return objHost;
        }
    }
}
