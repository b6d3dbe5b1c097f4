// Stand-in for the Valmebex derived-site library: the editor of a derived site's name and sources.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace Valmebex.DerivedSite
{
    /// <summary>
    /// Edits a derived site: its name and the logging functions of other sites it adds up (ticked
    /// sources count once; a source already counted another way keeps its factor). New derived
    /// sites are created under the given object.
    /// </summary>
    public class DerivedSiteView : Form
    {
        private static DerivedSiteView m_Instance;
        private readonly DataBase m_DataBase;
        private readonly PWObject m_PWObject;
        private readonly bool m_bNew;
        private readonly TextBox txtName = new TextBox { Name = "txtName", Dock = DockStyle.Top };
        private readonly CheckedListBox lstSources = new CheckedListBox { Name = "lstSources", Dock = DockStyle.Fill, CheckOnClick = true };
        private readonly List<PWObject> m_Functions = new List<PWObject>();

        private DerivedSiteView(DataBase objDataBase, PWObject objPWObject, IHostBI objHost, bool bNew)
        {
            m_DataBase = objDataBase;
            m_PWObject = objPWObject;
            m_bNew = bNew;
            Text = bNew ? "New Derived Site" : "Derived Site " + objPWObject.Name;
            ClientSize = new Size(360, 320);
            Button btnOK = new Button { Name = "btnOK", Text = "OK" };
            Button btnCancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnOK.Click += btnOK_Click;
            btnCancel.Click += delegate { Close(); };
            FlowLayoutPanel pnlButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            pnlButtons.Controls.AddRange(new Control[] { btnCancel, btnOK });
            Controls.Add(lstSources);
            Controls.Add(new Label { Text = "Sources:", Dock = DockStyle.Top, Height = 18 });
            Controls.Add(txtName);
            Controls.Add(new Label { Text = "Name:", Dock = DockStyle.Top, Height = 18 });
            Controls.Add(pnlButtons);

            List<DerivedSource> sources = bNew ? new List<DerivedSource>() : objPWObject.DerivedSources;
            txtName.Text = bNew ? "" : objPWObject.Name;
            foreach (PWObject objFunction in objDataBase.RootPWObject.Select(objChild => objChild.DataObjectType == ObjectType.LoggingFunctions, true))
            {
                if (!bNew && objFunction.Parent == objPWObject)
                    continue;
                m_Functions.Add(objFunction);
                bool bSource = sources.Exists(objSource => objSource.SiteName == objFunction.Parent.Name && objSource.FunctionName == objFunction.Name);
                lstSources.Items.Add(objFunction.Parent.Name + " / " + objFunction.Name, bSource);
            }
            FormClosed += delegate { m_Instance = null; };
        }

        /// <summary>
        /// Opens the editor, or brings the open one to the front.
        /// </summary>
        public static void ShowInstance(DataBase objDataBase, PWObject objPWObject, IHostBI objHost, bool bNew)
        {
            if (m_Instance == null)
            {
                m_Instance = new DerivedSiteView(objDataBase, objPWObject, objHost, bNew);
                m_Instance.Show(objHost.MainForm);
            }
            m_Instance.BringToFront();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string strName = txtName.Text;
            if (!DataBase.IsLegalPWObjectName(ref strName) || lstSources.CheckedIndices.Count == 0)
            {
                MessageBox.Show(this, "Give the derived site a legal name and at least one source.", Text);
                return;
            }
            PWObject objSite = m_PWObject;
            if (m_bNew)
                objSite = m_DataBase.AddPWObject(strName, ObjectType.Sites, m_PWObject);
            else if (strName != objSite.Name && !m_DataBase.RenamePWObject(objSite, strName))
            {
                MessageBox.Show(this, "The name is already taken.", Text);
                return;
            }
            List<DerivedSource> oldSources = objSite.DerivedSources ?? new List<DerivedSource>();
            DerivedSiteSkeleton objSkeleton = new DerivedSiteSkeleton(m_DataBase, objSite, m_bNew);
            List<LoggingFunctionSkeleton> sources = new List<LoggingFunctionSkeleton>();
            foreach (int iIndex in lstSources.CheckedIndices)
            {
                PWObject objFunction = m_Functions[iIndex];
                DerivedSource objOld = oldSources.Find(objSource => objSource.SiteName == objFunction.Parent.Name && objSource.FunctionName == objFunction.Name);
                sources.Add(new LoggingFunctionSkeleton { m_PWObject = objFunction, m_Factor = objOld == null ? 1 : objOld.Factor });
            }
            objSkeleton.SetSourceLoggingFunctionSkeletons(sources);
            objSkeleton.AddLinks(objSite);
            // An edited site's logging function is replaced through the database, so that those
            // who listen for new logging functions (the browser's shadow nodes) see the sources.
            PWObject objOutput = objSite.Children.Find(objChild => objChild.DataObjectType == ObjectType.LoggingFunctions);
            if (!m_bNew && objOutput != null)
            {
                m_DataBase.RemovePWObject(objOutput);
                m_DataBase.AddPWObject(objOutput.Name, ObjectType.LoggingFunctions, objSite);
            }
            new DerivedSite(m_DataBase, objSite, false).Save();
            Close();
        }
    }
}
