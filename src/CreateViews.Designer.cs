namespace DalleRex.BrowseControl {
	partial class CreateViews {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateViews));
			this.tableLayoutCreateViews = new System.Windows.Forms.TableLayoutPanel();
			this.cmbViews = new System.Windows.Forms.ComboBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.pnlStatements = new System.Windows.Forms.FlowLayoutPanel();
			this.flowPnlName = new System.Windows.Forms.FlowLayoutPanel();
			this.btnAdd = new System.Windows.Forms.Button();
			this.imglstButtonImages = new System.Windows.Forms.ImageList(this.components);
			this.txtName = new System.Windows.Forms.TextBox();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.btnNewView = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.tableLayoutCreateViews.SuspendLayout();
			this.flowPnlName.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutCreateViews
			// 
			resources.ApplyResources(this.tableLayoutCreateViews, "tableLayoutCreateViews");
			this.tableLayoutCreateViews.Controls.Add(this.cmbViews, 0, 0);
			this.tableLayoutCreateViews.Controls.Add(this.btnOK, 0, 3);
			this.tableLayoutCreateViews.Controls.Add(this.btnCancel, 1, 3);
			this.tableLayoutCreateViews.Controls.Add(this.pnlStatements, 0, 2);
			this.tableLayoutCreateViews.Controls.Add(this.flowPnlName, 0, 1);
			this.tableLayoutCreateViews.Controls.Add(this.tableLayoutPanel1, 1, 0);
			this.tableLayoutCreateViews.Name = "tableLayoutCreateViews";
			// 
			// cmbViews
			// 
			resources.ApplyResources(this.cmbViews, "cmbViews");
			this.cmbViews.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbViews.FormattingEnabled = true;
			this.cmbViews.Name = "cmbViews";
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// pnlStatements
			// 
			resources.ApplyResources(this.pnlStatements, "pnlStatements");
			this.tableLayoutCreateViews.SetColumnSpan(this.pnlStatements, 2);
			this.pnlStatements.Name = "pnlStatements";
			// 
			// flowPnlName
			// 
			resources.ApplyResources(this.flowPnlName, "flowPnlName");
			this.flowPnlName.Controls.Add(this.btnAdd);
			this.flowPnlName.Controls.Add(this.txtName);
			this.flowPnlName.Name = "flowPnlName";
			// 
			// btnAdd
			// 
			resources.ApplyResources(this.btnAdd, "btnAdd");
			this.btnAdd.ImageList = this.imglstButtonImages;
			this.btnAdd.Name = "btnAdd";
			this.toolTip1.SetToolTip(this.btnAdd, resources.GetString("btnAdd.ToolTip"));
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// imglstButtonImages
			// 
			this.imglstButtonImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			resources.ApplyResources(this.imglstButtonImages, "imglstButtonImages");
			this.imglstButtonImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// txtName
			// 
			resources.ApplyResources(this.txtName, "txtName");
			this.txtName.Name = "txtName";
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.btnNewView, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.btnRemove, 1, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// btnNewView
			// 
			resources.ApplyResources(this.btnNewView, "btnNewView");
			this.btnNewView.ImageList = this.imglstButtonImages;
			this.btnNewView.Name = "btnNewView";
			this.toolTip1.SetToolTip(this.btnNewView, resources.GetString("btnNewView.ToolTip"));
			this.btnNewView.UseVisualStyleBackColor = true;
			this.btnNewView.Click += new System.EventHandler(this.btnNewView_Click);
			// 
			// btnRemove
			// 
			resources.ApplyResources(this.btnRemove, "btnRemove");
			this.btnRemove.ImageList = this.imglstButtonImages;
			this.btnRemove.Name = "btnRemove";
			this.toolTip1.SetToolTip(this.btnRemove, resources.GetString("btnRemove.ToolTip"));
			this.btnRemove.UseVisualStyleBackColor = true;
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// CreateViews
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.tableLayoutCreateViews);
			this.DoubleBuffered = true;
			this.Name = "CreateViews";
			this.ShowInTaskbar = false;
			this.tableLayoutCreateViews.ResumeLayout(false);
			this.tableLayoutCreateViews.PerformLayout();
			this.flowPnlName.ResumeLayout(false);
			this.flowPnlName.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutCreateViews;
		private System.Windows.Forms.ComboBox cmbViews;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.FlowLayoutPanel pnlStatements;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.FlowLayoutPanel flowPnlName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.ImageList imglstButtonImages;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Button btnNewView;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.ToolTip toolTip1;

	}
}
