/*
 * Lets the user check objects in one tree and pick a target in a second tree, then moves each
 * checked object under that target through the database. AddRoot fills the checkable source tree.
 * AddDestinationRoot fills the destination tree, keeping only nodes whose object type lies in a
 * fixed range. Checking a node checks its descendants, and a child cannot be unchecked while its
 * parent is checked. OK validates the choice, moves the topmost checked nodes that the database
 * accepts, and the dialog returns OK.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;

using DataObjectType = DalleRex.CommonData.DataObjectType;

#endregion // Using Directives

namespace DalleRex.BrowseControl
{
	public class BulkMoveFrm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button m_btnCancel;
		private System.Windows.Forms.Button m_btnOK;
		private System.Windows.Forms.TreeView m_tvItems;
		/// <summary>
		/// Tree of possible targets. Its SelectedNode is read both when OK is validated and again
		/// for every move. HideSelection is off, so the chosen target stays highlighted when the
		/// tree loses focus.
		/// </summary>
		private System.Windows.Forms.TreeView m_tvDestination;
		private System.Windows.Forms.CheckBox m_cbSelectAll;
		/// <summary>
		/// Database passed to the constructor; both the move check and the move itself go through
		/// it.
		/// </summary>
		private DalleRex.DataBaseLibrary.DataBase m_DB;
		private System.Windows.Forms.ImageList imglstDatabase;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.ComponentModel.IContainer components;

		public BulkMoveFrm(DataBase db)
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BulkMoveFrm));
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_btnOK = new System.Windows.Forms.Button();
			this.m_tvItems = new System.Windows.Forms.TreeView();
			this.imglstDatabase = new System.Windows.Forms.ImageList(this.components);
			this.m_cbSelectAll = new System.Windows.Forms.CheckBox();
			this.m_tvDestination = new System.Windows.Forms.TreeView();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.tableLayoutPanel1.SuspendLayout();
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
			// m_tvDestination
			// 
			resources.ApplyResources(this.m_tvDestination, "m_tvDestination");
			this.m_tvDestination.HideSelection = false;
			this.m_tvDestination.ImageList = this.imglstDatabase;
			this.m_tvDestination.ItemHeight = 16;
			this.m_tvDestination.Name = "m_tvDestination";
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.m_cbSelectAll, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.m_tvItems, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.m_tvDestination, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.label2, 1, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// BulkMoveFrm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.m_btnOK);
			this.Controls.Add(this.m_btnCancel);
			this.MinimizeBox = false;
			this.Name = "BulkMoveFrm";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion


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
		/// Same as Add, but builds into m_tvDestination instead of the checkable source tree.
		/// </summary>
		private TreeNode AddDestination(TreeNode parent, string name, object tag, int intImgIndex)
		{
			if(parent == null)
			{
				TreeNode node = m_tvDestination.Nodes.Add(name);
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

		/// <summary>
		/// The root is copied whatever its object type; the type filter in AddDestinationChildren
		/// applies only below it. The tree is then fully expanded so every target is visible.
		/// </summary>
		public void AddDestinationRoot(TreeNode nodeSrc)
		{
			m_tvDestination.ImageList = this.imglstDatabase;
			m_tvDestination.Invalidate();

			TreeNode nodeRoot = AddDestination(null, nodeSrc.Text, nodeSrc.Tag, nodeSrc.ImageIndex);
			foreach(TreeNode nodeChildren in nodeSrc.Nodes)
			{
				AddDestinationChildren(nodeRoot, nodeChildren);
			}
			m_tvDestination.ExpandAll();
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
		/// Each source Tag is cast to PWObject, so a tag of another type throws and a null tag
		/// fails on DataObjectType. A node whose type lies outside OT_PROGRAM up to but excluding
		/// OT_NONE is skipped with its whole subtree, because recursion runs only for accepted
		/// nodes.
		/// </summary>
		private void AddDestinationChildren(TreeNode nodeParent, TreeNode nodeSrc)
		{
			PWObject pwObject = (PWObject)nodeSrc.Tag;

			if(pwObject.DataObjectType >= DataObjectType.OT_PROGRAM && pwObject.DataObjectType < DataObjectType.OT_NONE)
			{
				nodeParent = AddDestination(nodeParent, nodeSrc.Text, nodeSrc.Tag, nodeSrc.ImageIndex);

				foreach(TreeNode nodeChildren in nodeSrc.Nodes)
				{
					AddDestinationChildren(nodeParent, nodeChildren);
				}
			}
		}

		/// <summary>
		/// Returns the tags of all checked nodes in post-order, parents and children alike. Within
		/// this class it is used only by the OK handler for validation; the move walks the tree
		/// itself.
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
		/// Checks in order that at least one object is checked, that a destination is selected, and
		/// that the destination is not itself checked. Each failure shows its own message and
		/// leaves the dialog open. The last test is the list's Equals-based Contains on the
		/// destination's Tag.
		/// </summary>
		private void m_btnOK_Click(object sender, System.EventArgs e)
		{
			ArrayList arSelected = Selected();
			if(arSelected.Count > 0)
			{
				if(m_tvDestination.SelectedNode!= null)
				{
					PWObject pwDestination = (PWObject)m_tvDestination.SelectedNode.Tag;
					if(!arSelected.Contains(pwDestination))
					{
						if(MessageBox.Show(Language.srBulkMoveMsg, Language.srBulkMove, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
						{
							MoveSelected();
							this.DialogResult = DialogResult.OK;
						}
					}
					else
					{
						MessageBox.Show(Language.srSelectedSameToDestination, Language.srMoveError, MessageBoxButtons.OK);
					}
					
				}
				else
				{
					MessageBox.Show(Language.srDestinationNotSelected, Language.srMoveError, MessageBoxButtons.OK);
				}
			}
			else
			{
				MessageBox.Show(Language.srNotSelected, Language.srMoveError, MessageBoxButtons.OK);
			}
		}



		/// <summary>
		/// Walks every root of the source tree. An exception from the database stops the walk and
		/// is shown as a message, and the caller still sets DialogResult to OK afterwards.
		/// </summary>
		private void MoveSelected()
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				foreach(TreeNode nodeRoot in m_tvItems.Nodes)
				{
					MoveNode(nodeRoot, m_DB);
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
		/// A checked node is passed for moving and its children are not visited, while unchecked
		/// nodes are searched further down. Objects that CanMoveObject refuses are skipped without
		/// a message. For root A with checked child B, and unchecked child D holding a checked E, B
		/// and E are each passed once.
		/// </summary>
		private void MoveNode(TreeNode node, DataBase db)
		{
			if(node.Checked)
			{
				PWObject pwDestination = (PWObject)m_tvDestination.SelectedNode.Tag;
				PWObject pwMove = (PWObject)node.Tag;
				if(db.CanMoveObject(pwMove, pwDestination))
				{
					Cursor cur = Cursor.Current;
					Cursor.Current = Cursors.WaitCursor;					
					db.MovePWObject(pwMove, pwDestination, false);					
					Cursor.Current = cur;
				}

				return;
			}
			foreach(TreeNode childNode in node.Nodes)
			{
				MoveNode(childNode, db);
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
		/// Cascading an uncheck still works, because the parent changes before SelectAll reaches
		/// its children.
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
