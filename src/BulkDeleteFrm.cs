/*
 * Shows a checkable copy of one or more object trees and deletes the checked objects through the
 * database it was constructed with. Callers fill the tree with AddRoot, which copies each source
 * node's text, tag and image index but not its check state. Checking a node also checks all its
 * descendants, and a child cannot be unchecked while its parent is checked. After the user
 * confirms, the tree is walked from each root, the object of every topmost checked node is passed
 * to the database, and the dialog returns OK.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;

#endregion // Using Directives

namespace DalleRex.BrowseControl
{
	public class BulkDeleteFrm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button m_btnCancel;
		private System.Windows.Forms.Button m_btnOK;
		private System.Windows.Forms.TreeView m_tvItems;
		private System.Windows.Forms.CheckBox m_cbSelectAll;
		/// <summary>
		/// Database passed to the constructor; every removal goes through it.
		/// </summary>
		private DalleRex.DataBaseLibrary.DataBase m_DB;
		private System.Windows.Forms.ImageList imglstDatabase;
		private System.ComponentModel.IContainer components;

		public BulkDeleteFrm(DataBase db)
		{
			InitializeComponent();

			m_DB = db;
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BulkDeleteFrm));
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_btnOK = new System.Windows.Forms.Button();
			this.m_tvItems = new System.Windows.Forms.TreeView();
			this.imglstDatabase = new System.Windows.Forms.ImageList(this.components);
			this.m_cbSelectAll = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_btnCancel
			// 
			resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.Name = "m_btnCancel";
			// 
			// m_btnOK
			// 
			resources.ApplyResources(this.m_btnOK, "m_btnOK");
			this.m_btnOK.Name = "m_btnOK";
			this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
			// 
			// m_tvItems
			// 
			resources.ApplyResources(this.m_tvItems, "m_tvItems");
			this.m_tvItems.CheckBoxes = true;
			this.m_tvItems.ImageList = this.imglstDatabase;
			this.m_tvItems.ItemHeight = 16;
			this.m_tvItems.Name = "m_tvItems";
			this.m_tvItems.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.m_tvItems_BeforeCheck);
			this.m_tvItems.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.m_tvItems_AfterCheck);
			// 
			// imglstDatabase
			// 
			this.imglstDatabase.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglstDatabase.ImageStream")));
			this.imglstDatabase.TransparentColor = System.Drawing.Color.Transparent;
			this.imglstDatabase.Images.SetKeyName(0, "");
			this.imglstDatabase.Images.SetKeyName(1, "");
			this.imglstDatabase.Images.SetKeyName(2, "");
			this.imglstDatabase.Images.SetKeyName(3, "");
			this.imglstDatabase.Images.SetKeyName(4, "");
			this.imglstDatabase.Images.SetKeyName(5, "");
			this.imglstDatabase.Images.SetKeyName(6, "");
			this.imglstDatabase.Images.SetKeyName(7, "");
			this.imglstDatabase.Images.SetKeyName(8, "");
			// 
			// m_cbSelectAll
			// 
			resources.ApplyResources(this.m_cbSelectAll, "m_cbSelectAll");
			this.m_cbSelectAll.Name = "m_cbSelectAll";
			this.m_cbSelectAll.CheckedChanged += new System.EventHandler(this.m_cbSelectAll_CheckedChanged);
			// 
			// BulkDeleteFrm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.m_cbSelectAll);
			this.Controls.Add(this.m_tvItems);
			this.Controls.Add(this.m_btnCancel);
			this.Controls.Add(this.m_btnOK);
			this.Name = "BulkDeleteFrm";
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Creates a root of m_tvItems when parent is null, otherwise a child of parent. The same
		/// image index is used for the selected image, so the icon does not change when the node is
		/// selected.
		/// </summary>
		private TreeNode Add(TreeNode parent, string name, object tag, int intImgIndex)
		{
			if(parent == null)
			{
				TreeNode node = m_tvItems.Nodes.Add(name);
				node.Tag = tag;
				node.ImageIndex = intImgIndex;
				node.SelectedImageIndex = intImgIndex;
				return node;
			}
			TreeNode nodeNew = parent.Nodes.Add(name);
			nodeNew.Tag = tag;
			nodeNew.ImageIndex = intImgIndex;
			nodeNew.SelectedImageIndex = intImgIndex;
			return nodeNew;
		}

		/// <summary>
		/// Copies nodeSrc and its whole subtree into m_tvItems as a new root. The source nodes are
		/// only read, and the new nodes start unchecked.
		/// </summary>
		public void AddRoot(TreeNode nodeSrc)
		{
			m_tvItems.ImageList = this.imglstDatabase;
			m_tvItems.Invalidate();

			TreeNode nodeRoot = Add(null, nodeSrc.Text, nodeSrc.Tag, nodeSrc.ImageIndex);
			foreach(TreeNode nodeChildren in nodeSrc.Nodes)
			{
				AddChildren(nodeRoot, nodeChildren);
			}
		}
		
		private void AddChildren(TreeNode nodeParent, TreeNode nodeSrc)
		{
			nodeParent = Add(nodeParent, nodeSrc.Text, nodeSrc.Tag, nodeSrc.ImageIndex);

			foreach(TreeNode nodeChildren in nodeSrc.Nodes)
			{
				AddChildren(nodeParent, nodeChildren);
			}
		}

		/// <summary>
		/// Returns the tags of all checked nodes in post-order, so children come before their
		/// parent. A checked parent and its checked children are all listed, and nodes without a
		/// tag are left out.
		/// </summary>
		public ArrayList Selected()
		{
			ArrayList arList = new ArrayList();
			foreach(TreeNode nodeRoot in m_tvItems.Nodes)
			{
				GetSelected(arList, nodeRoot);
			}
			return arList;
		}

		public void GetSelected(ArrayList arList, TreeNode nodeParent)
		{
			foreach(TreeNode nodeChild in nodeParent.Nodes)
			{
				GetSelected(arList, nodeChild);
			}
			if(nodeParent.Tag!= null && nodeParent.Checked)
				arList.Add(nodeParent.Tag);
		}

		private void m_cbSelectAll_CheckedChanged(object sender, System.EventArgs e)
		{
			foreach(TreeNode nodeChild in m_tvItems.Nodes)
			{
				SelectAll(nodeChild, m_cbSelectAll.Checked);
			}
		}

		private void SelectAll(TreeNode parent, bool newState)
		{
			parent.Checked = newState;
			foreach(TreeNode nodeChildren in parent.Nodes)
			{
				SelectAll(nodeChildren, newState);
			}
		}

		/// <summary>
		/// Nothing is deleted unless the user answers Yes. DialogResult is set to OK even after
		/// DeleteSelected has shown an error, because that method catches the error itself.
		/// </summary>
		private void m_btnOK_Click(object sender, System.EventArgs e)
		{
			if(MessageBox.Show(Language.srBulkDeleteMsg, Language.srBulkDelete, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
			{
				DeleteSelected();
				this.DialogResult = DialogResult.OK;
			}
		}

		private void DeleteSelected()
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				foreach(TreeNode nodeRoot in m_tvItems.Nodes)
				{
					Delete(nodeRoot, m_DB);
				}
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Removes the topmost checked node's object and returns without visiting its children.
		/// Unchecked nodes are searched further down. For a root A with checked child B and B's
		/// checked child C, only B's object is passed to RemovePWObject.
		/// </summary>
		private void Delete(TreeNode node, DataBase db)
		{
			if(node.Checked)
			{
				db.RemovePWObject(node.Tag as PWObject);
				return;
			}
			foreach(TreeNode childNode in node.Nodes)
			{
				Delete(childNode, db);
			}
		}

		/// <summary>
		/// Pushes the node's new state to all its descendants. SelectAll sets Checked, which raises
		/// these check events again for each node it changes.
		/// </summary>
		private void m_tvItems_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			foreach(TreeNode nodeChild in e.Node.Nodes)
			{
				SelectAll(nodeChild, e.Node.Checked);
			}
		}

		/// <summary>
		/// Cancels unchecking a child while its parent is checked; roots are never blocked.
		/// Cascading an uncheck from a parent still works, because the parent's state changes
		/// before SelectAll reaches its children.
		/// </summary>
		private void m_tvItems_BeforeCheck(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			if(e.Node.Parent!= null)
			{
				if(e.Node.Checked && e.Node.Parent.Checked)
				{
					e.Cancel = true;
				}
				else
				{
					e.Cancel = false;
				}
			}
		}
	}
}
