/*
 * Edits a caller-owned list of DynamicGroup views in place. The constructor keeps the list
 * reference, so renames, statement edits, additions and removals all land in the caller's list.
 * The combo box is bound to that list and shows each view's Name, and the name box and statement
 * panel follow the combo's selected item. Changes to names or to the list go through UpdateViews,
 * which rebinds with the selection handler unhooked. PopulateStatements rebuilds the editors when
 * the selection moves to another view. OK succeeds only once no two views share a name.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Valmebex.Helpers.Attributes;
using Valmebex.Utilities;

using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.DataBaseLibrary.DynamicGroups;
using System;

namespace DalleRex.BrowseControl {
	[Version(Object = "BrowseControl.CreateViews", Version = "1.6", Type = typeof(Form))]
	public partial class CreateViews : Form {

		/// <summary>
		/// The check Count &lt; MAXVIEWS - 1 disables the new-view button once 99 views exist, and
		/// the default-name search tries suffixes 1 to 99.
		/// </summary>
		private const int MAXVIEWS = 100;
		/// <summary>
		/// Last view whose statements were loaded; the selection handler compares against it so
		/// that reselecting the same item does not rebuild the editors.
		/// </summary>
		private DynamicGroup selectedView { get; set; }
		public List<DynamicGroup> Views { get; private set; }

		public CreateViews(List<DynamicGroup> views) {
			Views = views;

			InitializeComponent();

			this.Icon = Images.DalleRex;

			PopulateControl();
			this.PopulateStatements();
			this.btnNewView.Enabled = this.Views.Count < MAXVIEWS - 1;

			// Hooked only after PopulateStatements has written the first view's name into txtName,
			// so that first assignment does not run the rename handler.
			txtName.TextChanged += this.txtName_TextChanged;
		}

		/// <summary>
		/// Renames the selected view as the user types and rebinds so the combo shows the new name;
		/// the equality check skips the rebind when PopulateStatements writes a view's own name
		/// back.
		/// </summary>
		private void txtName_TextChanged(object sender, EventArgs e) {
			if (cmbViews.SelectedItem != null) {
				DynamicGroup dynamicGroup = (DynamicGroup)cmbViews.SelectedItem;
				if (dynamicGroup.Name != txtName.Text) {
					dynamicGroup.Name = txtName.Text;
					this.UpdateViews();
				}
			}
		}

		private void UpdateViews() {
			// Unhooked so that resetting DataSource and SelectedItem below does not run
			// PopulateStatements, which would rewrite txtName and rebuild the editors mid-edit.
			cmbViews.SelectedIndexChanged -= this.cmbViews_SelectedIndexChanged;
			cmbViews.SuspendLayout();
			var selectedItem = cmbViews.SelectedItem;
			// Clearing first is needed because assigning the same list instance again does not
			// refresh the items or their display names. The display member is set while no list is
			// bound, since setting it over an empty list fails on Mono, and a new binding context
			// drops the list position kept from before a removal.
			cmbViews.DataSource = null;
			cmbViews.BindingContext = new BindingContext();
			cmbViews.DisplayMember = "Name";
			cmbViews.DataSource = this.Views;
			cmbViews.SelectedItem = selectedItem;
			cmbViews.ResumeLayout();
			cmbViews.SelectedIndexChanged += this.cmbViews_SelectedIndexChanged;

			flowPnlName.Visible = cmbViews.Items.Count > 0;
			if (!flowPnlName.Visible) {
				pnlStatements.Controls.Clear();
			}
		}

		private void cmbViews_SelectedIndexChanged(object sender, EventArgs e) {
			if (cmbViews.SelectedItem != null) {
				if (cmbViews.SelectedItem != this.selectedView) {
					this.PopulateStatements();

					this.selectedView = (DynamicGroup)cmbViews.SelectedItem;
				}
			}
			else
				pnlStatements.Controls.Clear();
		}

		/// <summary>
		/// Image indices 0, 1 and 2 follow the order the images are added, and the button texts are
		/// blanked so only the images show.
		/// </summary>
		private void PopulateControl() {
			this.UpdateViews();
			if (Views.Count > 0) {
				cmbViews.SelectedItem = Views[0];
				this.selectedView = Views[0];
			}

			this.imglstButtonImages.Images.Add(Images.NewStatement);
			this.imglstButtonImages.Images.Add(Images.NewSearchGroup);
			this.imglstButtonImages.Images.Add(Images.Remove);

			this.btnAdd.ImageIndex = 0;
			this.btnNewView.ImageIndex = 1;
			this.btnRemove.ImageIndex = 2;

			this.btnAdd.Text = this.btnNewView.Text = this.btnRemove.Text = "";
		}

		/// <summary>
		/// Old editors are disposed one at a time, and disposing takes each out of the panel, so
		/// the while loop ends. The root Statement gets an editor with no remove handler; each
		/// right-hand operation gets one that can remove itself.
		/// </summary>
		private void PopulateStatements() {
			this.SuspendLayout();
			if (cmbViews.SelectedItem != null) {
				DynamicGroup statementgroup = (DynamicGroup)cmbViews.SelectedItem;
				txtName.Text = statementgroup.Name;
				while (pnlStatements.Controls.Count > 0)
					pnlStatements.Controls[0].Dispose();
				pnlStatements.Controls.Clear();
				StatementEditor lastAdded = new StatementEditor(statementgroup.Statement);
				pnlStatements.Controls.Add(lastAdded);

				foreach (StatementOperation statementop in statementgroup.Statement.RightHandStatements) {
					StatementEditor nextStatement = new StatementEditor(statementop);
					nextStatement.RemoveFromParentEvent += new StatementEditor.RemoveFromParentHandler(nextStatement_RemoveFromParentEvent);
					pnlStatements.Controls.Add(nextStatement);
					lastAdded = nextStatement;
				}
				pnlStatements.ScrollControlIntoView(lastAdded);
			}
			this.ResumeLayout();
		}

		/// <summary>
		/// The operation leaves the model before its editor is unsubscribed, taken off the panel
		/// and disposed.
		/// </summary>
		void nextStatement_RemoveFromParentEvent(object sender, StatementEditor.StatementEventArgs args) {
			((DynamicGroup)cmbViews.SelectedItem).Statement.RemoveStatement(args.Child);
			((StatementEditor)sender).RemoveFromParentEvent -= this.nextStatement_RemoveFromParentEvent;
			pnlStatements.Controls.Remove((Control)sender);
			((Control)sender).Dispose();
		}

		/// <summary>
		/// At most 10 right-hand statements; with 10 present the click does nothing.
		/// </summary>
		private void btnAdd_Click(object sender, EventArgs e) {
			if (cmbViews.SelectedItem != null) {
				DynamicGroup group = (DynamicGroup)cmbViews.SelectedItem;
				if (group.Statement.RightHandStatements.Count < 10) {
					Statement newStatement = new Statement(Field.GetField(FieldType.SiteName), Operation.GetOperation(OperationType.EqualTo, false), "");
					group.Statement.AndAlso(newStatement);
					StatementOperation statementOp = null;
					// The wrapping StatementOperation is found by reference to newStatement; if
					// none matches, no editor is added.
					foreach (StatementOperation op in group.Statement.RightHandStatements) {
						if (op.Statement == newStatement) {
							statementOp = op;
							break;
						}
					}
					if (statementOp != null) {
						StatementEditor editor = new StatementEditor(statementOp);
						editor.RemoveFromParentEvent += this.nextStatement_RemoveFromParentEvent;
						pnlStatements.Controls.Add(editor);
					}
				}
			}
		}

		/// <summary>
		/// With names from Language.srView plus 1 and 2 taken, the loop stops at 3; if all 99 are
		/// taken, suffix 99 is kept.
		/// </summary>
		private void btnNewView_Click(object sender, EventArgs e) {
			string DefaultName = "";
			for (int nameid = 0; nameid < MAXVIEWS - 1; nameid++) {
				DefaultName = string.Format("{0} {1}", Language.srView, (nameid + 1));
				if (this.Views.Find(group => group.Name == DefaultName) == null)
					break;
			}
			DynamicGroup newView = new DynamicGroup(DefaultName);
			newView.Statement = new Statement(Field.GetField(FieldType.SiteName), Operation.GetOperation(OperationType.EqualTo, false), "Site1");
			Views.Add(newView);
			this.UpdateViews();
			cmbViews.SelectedItem = newView;
			this.btnNewView.Enabled = Views.Count < MAXVIEWS - 1;
		}

		private void btnRemove_Click(object sender, EventArgs e) {
			Views.Remove((DynamicGroup)cmbViews.SelectedItem);
			this.UpdateViews();
			// Selects the last remaining view; with none left the index is -1 and the selection
			// clears. Where the index stays the same no event fires, so the handler runs here too.
			cmbViews.SelectedIndex = cmbViews.Items.Count - 1;
			this.cmbViews_SelectedIndexChanged(cmbViews, EventArgs.Empty);
			this.btnNewView.Enabled = Views.Count < MAXVIEWS - 1;
		}

		/// <summary>
		/// Each name found more than once yields one message, since repeats are skipped; three
		/// views with the same name give a single entry.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e) {
			List<string> messages = new List<string>();
			this.Views.ForEach(view => {
				List<DynamicGroup> similarnamedviews = this.Views.FindAll(lookforview => view.Name == lookforview.Name);
				if (similarnamedviews != null && similarnamedviews.Count > 1) {
					string message = string.Format(Language.srDuplicateViewNames, similarnamedviews[0].Name);
					if (!messages.Contains(message))
						messages.Add(message);
				}
			});
			if (messages.Count > 0) {
				using (ListMsgBox err = new ListMsgBox(messages.ToArray(), Language.srDuplicateView))
					err.ShowDialog(this);
			}
			else
				this.DialogResult = DialogResult.OK;
		}
	}
}
