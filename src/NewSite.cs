/*
 * Shows one dialog listing the site types the host reports as available, and asks the host to
 * create a site of the chosen type. The static Show reuses a single instance until the form
 * closes, and the Closed handler clears it so the next call builds a fresh form. Picking an entry
 * by button or double-click sends a creation command and then closes the form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DalleRex.PlugIn;

namespace DalleRex.BrowseControl
{
	public class NewSite : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Button buttonSelect;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.ListBox listBoxSiteTypes;

		private IHostBI m_objHost;
        /// <summary>
        /// Shared by Show and cleared in NewSite_Closed; while it is set, Show ignores the host it
        /// is passed and brings the existing form forward.
        /// </summary>
        private static NewSite M_Instance = null;
		public static void Show(IHostBI objHost)
		{
            if (M_Instance == null)
			{
                M_Instance = new NewSite(objHost);
			}
            M_Instance.Show();
			// Set the instance focus to front.
            M_Instance.Focus();
			// Bring the instance to foreground.
            M_Instance.BringToFront();
			
		}
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private NewSite(IHostBI objHost)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_objHost =objHost;
            // Needs a non-null host, since MainForm is read from it here.
            Owner = m_objHost.MainForm;

            // Drops the entries the designer loaded from resources, so only what the host reports
            // is listed.
            listBoxSiteTypes.Items.Clear();
            listBoxSiteTypes.Items.AddRange(GetAllowedLoggersList());
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}



        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewSite));
            this.buttonSelect = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.listBoxSiteTypes = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // buttonSelect
            // 
            resources.ApplyResources(this.buttonSelect, "buttonSelect");
            this.buttonSelect.Name = "buttonSelect";
            this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // listBoxSiteTypes
            // 
            resources.ApplyResources(this.listBoxSiteTypes, "listBoxSiteTypes");
            this.listBoxSiteTypes.Items.AddRange(new object[] {
            resources.GetString("listBoxSiteTypes.Items"),
            resources.GetString("listBoxSiteTypes.Items1"),
            resources.GetString("listBoxSiteTypes.Items2"),
            resources.GetString("listBoxSiteTypes.Items3"),
            resources.GetString("listBoxSiteTypes.Items4"),
            resources.GetString("listBoxSiteTypes.Items5")});
            this.listBoxSiteTypes.Name = "listBoxSiteTypes";
            this.listBoxSiteTypes.DoubleClick += new System.EventHandler(this.listBoxSiteTypes_DoubleClick);
            // 
            // NewSite
            // 
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.listBoxSiteTypes);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonSelect);
            this.Name = "NewSite";
            this.Closed += new System.EventHandler(this.NewSite_Closed);
            this.ResumeLayout(false);
        }
        #endregion

        private void listBoxSiteTypes_DoubleClick(object sender, System.EventArgs e)
        {
            OpenSelected();
        }

        private void buttonSelect_Click(object sender, System.EventArgs e)
        {
            OpenSelected();
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private string[] GetAllowedLoggersList()
        {
            List<string> result = new List<string>();
            if (m_objHost != null)
            {
                // Sent through ExecuteReturn; each returned command with a non-null ArgOut adds
                // its string form as one entry.
                PlugCmd info = new PlugCmd((IPlugBI)m_objHost, "", "newsiteavailable", null);
                ArrayList results = new ArrayList();
                m_objHost.ExecuteReturn(info, out results);
                foreach (PlugCmd command in results)
                {
                    if (command.ArgOut != null)
                    {
                        result.Add(command.ArgOut.ToString());
                    }
                }
            }
            // With no host or no replies the list is simply empty.
            result.Sort();
            return result.ToArray();
        }

        private void OpenSelected()
        {
            // With nothing selected, the form stays open and nothing is sent.
            string siteType = listBoxSiteTypes.SelectedItem as string;
            if (siteType == null)
                return;
            ArrayList args = new ArrayList();
            args.Add(siteType);
            PlugCmd creationCommand = new PlugCmd((IPlugBI)m_objHost, "", "createnewsite", args);
            m_objHost.Execute(creationCommand);
            // Posted with BeginInvoke so the close runs after the current click or double-click
            // handler has returned.
            BeginInvoke(new CloseDelegate(this.Close));
        }

        private void NewSite_Closed(object sender, System.EventArgs e)
        {
            M_Instance = null;
        }

        private delegate void CloseDelegate();
    }
}
