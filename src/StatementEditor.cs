/*
 * Edits one condition of a dynamic-group statement and, at the top level, its child conditions,
 * writing each change straight back into the wrapped StatementOperation. A row holds an And/Or
 * choice (hidden for Start), a field, an operation and a criteria value. The criteria value is a
 * logger-family list for a logger field with an Equal operation, and free text otherwise. A
 * top-level editor builds one child editor per child statement; child editors hide the add button
 * and build no children, so nesting stops at one level. A child asks for its own removal through
 * RemoveFromParentEvent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DalleRex.DataBaseLibrary.DynamicGroups;
using System.Drawing;

namespace DalleRex.BrowseControl
{
    public class StatementEditor : UserControl
    {
        /// <summary>
        /// Carries the statement a child editor wants removed; the parent hands it to
        /// RemoveStatement.
        /// </summary>
        public class StatementEventArgs : EventArgs
        {
            public Statement Child { get; private set; }

            public StatementEventArgs(Statement child)
            {
                Child = child;
            }
        }

        /// <summary>
        /// The add button is disabled once ChildStatements.Count reaches this, e.g. at 5 children.
        /// </summary>
        private const int MAXCHILD = 5;

        public delegate void RemoveFromParentHandler(object sender, StatementEventArgs args);

        public event RemoveFromParentHandler RemoveFromParentEvent;

        public class AndOrVisual
        {
            public BasicOperationType Operation { get; private set; }
            public string TranslatedName { get; private set; }

            public AndOrVisual(BasicOperationType type, string name)
            {
                Operation = type;
                TranslatedName = name;
            }
        }

        public class LoggerFamily
        {
            public string Name { get; private set; }
            public string DisplayName { get; private set; }
            public LoggerFamily(string name, string displayName)
            {
                Name = name;
                DisplayName = displayName;
            }
        }

        private StatementOperation m_statementOperation;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutEditor;
        private System.Windows.Forms.ComboBox cmbField;
        private System.Windows.Forms.ComboBox cmbOperation;
        private System.Windows.Forms.TextBox txtCriteria;
        private System.Windows.Forms.TableLayoutPanel tableLayoutCriteria;
        private System.Windows.Forms.ComboBox cmbCriteria;
        private System.Windows.Forms.Button btnAddChild;
        private System.Windows.Forms.Button btnRemoveChild;
        private System.Windows.Forms.FlowLayoutPanel pnlChildren;
        private System.Windows.Forms.ComboBox cmbAndOr;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutStatement;
        private System.Windows.Forms.ToolTip toolTip1;

        public StatementEditor(DalleRex.DataBaseLibrary.DynamicGroups.StatementOperation statementOperation) :
            this(statementOperation, false)
        { }

        /// <summary>
        /// True for editors built by PopulateChildren; it is set before PopulateControl because
        /// that method reads it.
        /// </summary>
        private bool m_isChild;

        /// <summary>
        /// The combos are filled before their change handlers are attached, so the selections made
        /// while populating don't write into the statement; CheckCriteriaSelection then stores the
        /// criteria once, from whichever control is shown.
        /// </summary>
        private StatementEditor(StatementOperation statementOperation, bool isChild)
        {
            m_statementOperation = statementOperation;
            InitializeComponent();
            m_isChild = isChild;
            PopulateControl();
            CheckCriteriaSelection();
            this.cmbField.SelectedIndexChanged += new System.EventHandler(this.cmbField_SelectedIndexChanged);
            this.cmbOperation.SelectedIndexChanged += new System.EventHandler(this.cmbOperation_SelectedIndexChanged);
            this.txtCriteria.TextChanged += new System.EventHandler(this.txtCriteria_TextChanged);
            this.cmbCriteria.SelectedIndexChanged += new System.EventHandler(this.cmbCriteria_SelectedIndexChanged);
            this.cmbAndOr.SelectedIndexChanged += new System.EventHandler(this.cmbAndOr_SelectedIndexChanged);
            // Only the top level may add children, and a statement that already holds MAXCHILD
            // children starts with the button disabled.
            btnAddChild.Visible = !isChild;
            btnAddChild.Enabled = m_statementOperation.Statement.ChildStatements.Count < MAXCHILD;
        }

        /// <summary>
        /// Wraps a bare statement in a Start operation, so the And/Or box is hidden, and hides the
        /// remove button because no parent editor exists.
        /// </summary>
        public StatementEditor(Statement statement) :
            this(new StatementOperation(BasicOperationType.Start, statement), false)
        {
            btnRemoveChild.Visible = false;
        }

        public void PopulateControl()
        {
            List<AndOrVisual> list = new List<AndOrVisual>
            {
                new AndOrVisual( BasicOperationType.And, Language.srAnd ),
                new AndOrVisual( BasicOperationType.Or, Language.srOr )
            };
            cmbAndOr.DataSource = list;
            cmbAndOr.DisplayMember = "TranslatedName";
            cmbAndOr.ValueMember = "Operation";
            cmbAndOr.SelectedValue = m_statementOperation.BasicOperation;
            cmbAndOr.Visible = m_statementOperation.BasicOperation != BasicOperationType.Start;


            cmbField.DataSource = Field.GetFields();
            cmbField.DisplayMember = "TranslatedName";
            // Selection goes by item, so the statement's field must equal one of the objects
            // returned by Field.GetFields().
            cmbField.SelectedItem = m_statementOperation.Statement.SelectedField;

            SelectOperations(m_statementOperation.Statement.SelectedField.FieldType == FieldType.Logger);

            cmbOperation.DisplayMember = "TranslatedName";
            cmbOperation.SelectedItem = m_statementOperation.Statement.SelectedOperation;

            cmbCriteria.DataSource = new LoggerFamily[]{
                new LoggerFamily("DeltaSeries", "XiLog+"),
                new LoggerFamily("XiLog.WMR", "XiLog.WMR"),
                new LoggerFamily("PrimeLog", "PrimeLog"),
                new LoggerFamily("XiLog", "XiLog")
            };
            cmbCriteria.DisplayMember = "DisplayName";
            cmbCriteria.ValueMember = "Name";
            cmbCriteria.SelectedValue = m_statementOperation.Statement.Criteria;
            //Sometimes the saved criteria used to be a long descriptive name, allow for it
            if (cmbCriteria.SelectedIndex < 0)
            {
                // Falls back to the first family. For a logger field with an Equal operation, the
                // constructor's CheckCriteriaSelection then stores that Name, so an unmatched
                // saved value becomes "DeltaSeries".
                cmbCriteria.SelectedIndex = 0;
            }
            // The text box keeps the raw saved criteria even while the list is shown, so moving
            // away from a logger/Equal pair restores that text.
            txtCriteria.Text = m_statementOperation.Statement.Criteria;

            AutoSizeComboBox(cmbAndOr, typeof(AndOrVisual));
            AutoSizeComboBox(cmbField, typeof(Field));
            AutoSizeComboBox(cmbOperation, typeof(Operation));

            if (!m_isChild)
            {
                PopulateChildren();
            }
        }

        /// <summary>
        /// Sets the width to the widest display string, measured in the combo's font, plus 20; e.g.
        /// a widest width of 87.6 truncates to 87, giving 107, and an empty combo ends at 20. The
        /// type must have a public string property named by DisplayMember, which is read by
        /// reflection.
        /// </summary>
        private void AutoSizeComboBox(ComboBox cmb, Type type)
        {
            int size = 0;
            foreach (object item in cmb.Items)
            {
                string displayedString = (string)type.GetProperty(cmb.DisplayMember).GetValue(item, null);
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(1, 1))
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    System.Drawing.SizeF textSize = graphics.MeasureString(displayedString,
                        cmb.Font);
                    if (textSize.Width > size)
                    {
                        size = (int)textSize.Width;
                    }
                }
            }
            cmb.Width = size + 20; // +20 for the combobox's actual width and from the flow layout
        }
          
     
        private void PopulateChildren()
        {
            // Disposing a control removes it from pnlChildren, so the count falls on each pass and
            // the loop ends.
            while (pnlChildren.Controls.Count > 0)
                pnlChildren.Controls[0].Dispose();
            pnlChildren.Controls.Clear();
            // Children are built with isChild true, so grandchildren in the model get no editors.
            foreach (StatementOperation child in m_statementOperation.Statement.ChildStatements)
            {
                StatementEditor editor = new StatementEditor(child, true);
                editor.RemoveFromParentEvent += new RemoveFromParentHandler(nextStatement_RemoveFromParentEvent);
                pnlChildren.Controls.Add(editor);
            }
        }


        /// <summary>
        /// Removes the statement the child reports, unhooks and disposes that editor, and
        /// re-enables adding once the count is below MAXCHILD.
        /// </summary>
        private void nextStatement_RemoveFromParentEvent(object sender, StatementEventArgs args)
        {
            m_statementOperation.Statement.RemoveStatement(args.Child);
            (sender as StatementEditor).RemoveFromParentEvent -= new RemoveFromParentHandler(nextStatement_RemoveFromParentEvent);
            pnlChildren.Controls.Remove((Control)sender);
            ((Control)sender).Dispose();
            btnAddChild.Enabled = m_statementOperation.Statement.ChildStatements.Count < MAXCHILD;
        }

        private void cmbField_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The operation list is rebuilt only when the field really changes, keeping the
            // earlier operation if the new list contains it; e.g. Date with GreaterThan switched
            // to a logger field leaves only the Equal pair, so GreaterThan is dropped.
            if (m_statementOperation.Statement.SelectedField != (Field)cmbField.SelectedItem)
            {
                bool restricted = ((Field)cmbField.SelectedItem).FieldType == FieldType.Logger;
                Operation selected = (Operation)cmbOperation.SelectedItem;
                SelectOperations(restricted);
                if (cmbOperation.Items.Contains(selected))
                    cmbOperation.SelectedItem = selected;
            }
            m_statementOperation.Statement.SelectedField = (Field)cmbField.SelectedItem;
            CheckCriteriaSelection();
        }

        private void SelectOperations(bool restrictOperations)
        {
            if (restrictOperations)
            {
                cmbOperation.DataSource = new List<Operation>
                {
                   Operation.GetOperation(OperationType.Equal, true), 
                   Operation.GetOperation(OperationType.Equal, false)   
                };
            }
            else
            {
                cmbOperation.DataSource = Operation.GetOperations();
            }
        }

        /// <summary>
        /// Both casts assume the field and operation combos have a selection. Any Equal operation,
        /// with either flag value, counts here.
        /// </summary>
        private void CheckCriteriaSelection()
        {
            bool isLoggerField = ((Field)cmbField.SelectedItem).FieldType == FieldType.Logger;
            bool isEqualOperation = ((Operation)cmbOperation.SelectedItem).OperationType == OperationType.Equal;
            if (isLoggerField && isEqualOperation)
            {
                m_statementOperation.Statement.Criteria = (string)cmbCriteria.SelectedValue;
            }
            else
            {
                m_statementOperation.Statement.Criteria = txtCriteria.Text;
            }

            txtCriteria.Visible = !(isLoggerField && isEqualOperation);
            cmbCriteria.Visible = isLoggerField && isEqualOperation;
        }

        private void cmbOperation_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_statementOperation.Statement.SelectedOperation = (Operation)cmbOperation.SelectedItem;
            CheckCriteriaSelection();
        }

        private void txtCriteria_TextChanged(object sender, EventArgs e)
        {
            m_statementOperation.Statement.Criteria = txtCriteria.Text;
        }

        private void cmbCriteria_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_statementOperation.Statement.Criteria = (string)cmbCriteria.SelectedValue;
        }

        private void cmbAndOr_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_statementOperation.BasicOperation = (BasicOperationType)cmbAndOr.SelectedValue;
        }

        private void btnAddChild_Click(object sender, EventArgs e)
        {
            // A new child starts as Date greater-than with an empty criteria; PopulateChildren
            // then disposes and recreates every child editor, not just the new one.
            if (m_statementOperation.Statement.ChildStatements.Count < MAXCHILD)
            {

                m_statementOperation.Statement.AndAlso(new Statement(Field.GetField(FieldType.Date), Operation.GetOperation(OperationType.GreaterThan, false), ""), true);
                PopulateChildren();
                btnAddChild.Enabled = m_statementOperation.Statement.ChildStatements.Count < MAXCHILD;
            }
        }

        private void btnRemoveChild_Click(object sender, EventArgs e)
        {
            // With no subscriber nothing happens; a parent subscribes to each child editor it
            // builds.
            if (RemoveFromParentEvent != null)
            {
                RemoveFromParentEvent(this, new StatementEventArgs( m_statementOperation.Statement ));
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutEditor = new System.Windows.Forms.TableLayoutPanel();
            this.pnlChildren = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutStatement = new System.Windows.Forms.FlowLayoutPanel();
            this.cmbAndOr = new System.Windows.Forms.ComboBox();
            this.cmbField = new System.Windows.Forms.ComboBox();
            this.cmbOperation = new System.Windows.Forms.ComboBox();
            this.tableLayoutCriteria = new System.Windows.Forms.TableLayoutPanel();
            this.cmbCriteria = new System.Windows.Forms.ComboBox();
            this.txtCriteria = new System.Windows.Forms.TextBox();
            this.btnAddChild = new System.Windows.Forms.Button();
            this.btnRemoveChild = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutEditor.SuspendLayout();
            this.flowLayoutStatement.SuspendLayout();
            this.tableLayoutCriteria.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutEditor
            // 
            this.tableLayoutEditor.AutoSize = true;
            this.tableLayoutEditor.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutEditor.ColumnCount = 1;
            this.tableLayoutEditor.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutEditor.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutEditor.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutEditor.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutEditor.Controls.Add(this.pnlChildren, 0, 1);
            this.tableLayoutEditor.Controls.Add(this.flowLayoutStatement, 0, 0);
            this.tableLayoutEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutEditor.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutEditor.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutEditor.Name = "tableLayoutEditor";
            this.tableLayoutEditor.RowCount = 2;
            this.tableLayoutEditor.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutEditor.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutEditor.Size = new System.Drawing.Size(451, 59);
            this.tableLayoutEditor.TabIndex = 0;
            // 
            // pnlChildren
            // 
            this.pnlChildren.AutoSize = true;
            this.pnlChildren.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlChildren.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlChildren.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.pnlChildren.Location = new System.Drawing.Point(20, 59);
            this.pnlChildren.Margin = new System.Windows.Forms.Padding(20, 0, 0, 0);
            this.pnlChildren.Name = "pnlChildren";
            this.pnlChildren.Size = new System.Drawing.Size(431, 1);
            this.pnlChildren.TabIndex = 11;
            // 
            // flowLayoutStatement
            // 
            this.flowLayoutStatement.AutoSize = true;
            this.flowLayoutStatement.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutStatement.Controls.Add(this.cmbAndOr);
            this.flowLayoutStatement.Controls.Add(this.cmbField);
            this.flowLayoutStatement.Controls.Add(this.cmbOperation);
            this.flowLayoutStatement.Controls.Add(this.tableLayoutCriteria);
            this.flowLayoutStatement.Controls.Add(this.btnAddChild);
            this.flowLayoutStatement.Controls.Add(this.btnRemoveChild);
            this.flowLayoutStatement.Location = new System.Drawing.Point(3, 3);
            this.flowLayoutStatement.Name = "flowLayoutStatement";
            this.flowLayoutStatement.Size = new System.Drawing.Size(445, 53);
            this.flowLayoutStatement.TabIndex = 13;
            this.flowLayoutStatement.WrapContents = false;
            // 
            // cmbAndOr
            // 
            this.cmbAndOr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAndOr.FormattingEnabled = true;
            this.cmbAndOr.Location = new System.Drawing.Point(3, 3);
            this.cmbAndOr.Name = "cmbAndOr";
            this.cmbAndOr.Size = new System.Drawing.Size(14, 21);
            this.cmbAndOr.TabIndex = 11;
            // 
            // cmbField
            // 
            this.cmbField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbField.FormattingEnabled = true;
            this.cmbField.Location = new System.Drawing.Point(23, 3);
            this.cmbField.Name = "cmbField";
            this.cmbField.Size = new System.Drawing.Size(120, 21);
            this.cmbField.TabIndex = 0;
            this.toolTip1.SetToolTip(this.cmbField, "Site field to check");
            // 
            // cmbOperation
            // 
            this.cmbOperation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbOperation.FormattingEnabled = true;
            this.cmbOperation.Location = new System.Drawing.Point(149, 3);
            this.cmbOperation.Name = "cmbOperation";
            this.cmbOperation.Size = new System.Drawing.Size(120, 21);
            this.cmbOperation.TabIndex = 1;
            this.toolTip1.SetToolTip(this.cmbOperation, "Operand");
            // 
            // tableLayoutCriteria
            // 
            this.tableLayoutCriteria.AutoSize = true;
            this.tableLayoutCriteria.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutCriteria.ColumnCount = 1;
            this.tableLayoutCriteria.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutCriteria.Controls.Add(this.cmbCriteria, 0, 1);
            this.tableLayoutCriteria.Controls.Add(this.txtCriteria, 0, 0);
            this.tableLayoutCriteria.Location = new System.Drawing.Point(272, 0);
            this.tableLayoutCriteria.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutCriteria.Name = "tableLayoutCriteria";
            this.tableLayoutCriteria.RowCount = 2;
            this.tableLayoutCriteria.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutCriteria.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutCriteria.Size = new System.Drawing.Size(141, 53);
            this.tableLayoutCriteria.TabIndex = 4;
            // 
            // cmbCriteria
            // 
            this.cmbCriteria.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbCriteria.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCriteria.FormattingEnabled = true;
            this.cmbCriteria.Location = new System.Drawing.Point(3, 29);
            this.cmbCriteria.Name = "cmbCriteria";
            this.cmbCriteria.Size = new System.Drawing.Size(135, 21);
            this.cmbCriteria.TabIndex = 3;
            this.toolTip1.SetToolTip(this.cmbCriteria, "Value to check");
            // 
            // txtCriteria
            // 
            this.txtCriteria.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtCriteria.Location = new System.Drawing.Point(3, 3);
            this.txtCriteria.MaxLength = 100;
            this.txtCriteria.Name = "txtCriteria";
            this.txtCriteria.Size = new System.Drawing.Size(135, 20);
            this.txtCriteria.TabIndex = 2;
            this.toolTip1.SetToolTip(this.txtCriteria, "Value to check");
            // 
            // btnAddChild
            // 
            this.btnAddChild.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddChild.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnAddChild.Location = new System.Drawing.Point(413, 0);
            this.btnAddChild.Margin = new System.Windows.Forms.Padding(0);
            this.btnAddChild.Name = "btnAddChild";
            this.btnAddChild.Size = new System.Drawing.Size(16, 23);
            this.btnAddChild.TabIndex = 9;
            this.btnAddChild.Text = "+";
            this.toolTip1.SetToolTip(this.btnAddChild, "Add Child Statement");
            this.btnAddChild.UseVisualStyleBackColor = true;
            this.btnAddChild.Click += new System.EventHandler(this.btnAddChild_Click);
            // 
            // btnRemoveChild
            // 
            this.btnRemoveChild.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnRemoveChild.Location = new System.Drawing.Point(429, 0);
            this.btnRemoveChild.Margin = new System.Windows.Forms.Padding(0);
            this.btnRemoveChild.Name = "btnRemoveChild";
            this.btnRemoveChild.Size = new System.Drawing.Size(16, 23);
            this.btnRemoveChild.TabIndex = 10;
            this.btnRemoveChild.Text = "-";
            this.toolTip1.SetToolTip(this.btnRemoveChild, "Remove Statement");
            this.btnRemoveChild.UseVisualStyleBackColor = true;
            this.btnRemoveChild.Click += new System.EventHandler(this.btnRemoveChild_Click);
            // 
            // StatementEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutEditor);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "StatementEditor";
            this.Size = new System.Drawing.Size(451, 59);
            this.tableLayoutEditor.ResumeLayout(false);
            this.tableLayoutEditor.PerformLayout();
            this.flowLayoutStatement.ResumeLayout(false);
            this.flowLayoutStatement.PerformLayout();
            this.tableLayoutCriteria.ResumeLayout(false);
            this.tableLayoutCriteria.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
