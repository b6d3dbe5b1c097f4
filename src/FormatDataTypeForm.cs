/*
 * Lets the user pick a new type and units for a LoggingFunction and sends the change to the host
 * as a "formatloggingfunctiontype" command for "DataBase". The constructor fills the type lists
 * without Quasi and TagFile and the unit lists without Empty. It then assigns the LoggingFunction
 * property, which stores value.Clone() and preselects the current and new choices. Choosing a new
 * type resets the stored units to that type's default and narrows the new-units list to what
 * GetConvertableUnits offers. OK writes the chosen type and units into the stored object and runs
 * the command; a failure is shown in a message box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Valmebex.Helpers.Attributes;
using DalleRex.CommonData;
using DalleRex.PlugIn;

namespace DalleRex.BrowseControl
{
	/// <summary>
	/// Dialog that converts a logging function to a new type and units
	/// </summary>
	[Version(Object="BrowseControl.FormatDataTypeForm",Version="0.1",Type=typeof(Form))]
  public class FormatDataTypeForm: System.Windows.Forms.Form, IPlugInForm
  {
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.ComboBox cboCurrentType;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ComboBox cboCurrentUnits;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.ComboBox cboNewType;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.ComboBox cboNewUnits;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    private LoggingFunction m_objLoggingFunction;
    private IPlugBI m_objSourcePlugIn;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="objSourcePlugIn"></param>
    /// <param name="objLoggingFunction"></param>
    public FormatDataTypeForm( IPlugBI objSourcePlugIn, LoggingFunction objLoggingFunction )
    {
      m_objSourcePlugIn = objSourcePlugIn;
      this.Visible = false;
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      this.Visible = false;

      // initialize the list
      cboCurrentType.Items.Clear();
      cboNewType.Items.Clear();
      foreach( LoggingFunctionEnum objType in Enum.GetValues( typeof( LoggingFunctionEnum ) ) )
      {
        if( objType != LoggingFunctionEnum.Quasi && objType != LoggingFunctionEnum.TagFile )
        {
          cboCurrentType.Items.Add( new LoggingFunctionType( objType ) );
          cboNewType.Items.Add( new LoggingFunctionType( objType ) );
        }
      }

      // initialize the list
      cboCurrentUnits.Items.Clear();
      cboNewUnits.Items.Clear();
      foreach( DataUnitsEnum objUnits in Enum.GetValues( typeof( DataUnitsEnum ) ) )
      {
        // ignore the empty entry
        if( objUnits != DataUnitsEnum.Empty )
        {
          cboCurrentUnits.Items.Add( new DataUnitsType( objUnits ) );
          cboNewUnits.Items.Add( new DataUnitsType( objUnits ) );
        }
      }

      // Assigned last because the setter selects entries in the lists filled above and runs the
      // new-type handler.
      LoggingFunction = objLoggingFunction;
    }
    /// <summary>
    /// Logging function
    /// </summary>
    public LoggingFunction LoggingFunction
    {
      get
      {
        return m_objLoggingFunction;
      }
      set
      {
        // Stored before any combo text is set, because the cboNewType handler dereferences it and
        // can fire from the Text assignment below. The explicit call fills the new-units list even
        // when that assignment leaves the selected index unchanged.
        m_objLoggingFunction = value.Clone();
        cboCurrentType.Text = m_objLoggingFunction.Type.ToString();
        cboCurrentUnits.Text = m_objLoggingFunction.DataUnits.ToString();

        cboNewType.Text = m_objLoggingFunction.Type.ToString();
        cboNewType_SelectedIndexChanged( null, null );
      }
    }
    /// <summary>
    /// Data Units value
    /// </summary>
    public DataUnitsType DataUnits
    {
      // After the setter, this is the default unit for the selected type, because the new-type
      // handler overwrites DataUnits; after OK it is the chosen new unit.
      get
      {
        return LoggingFunction.DataUnits;
      }
    }
    /// <summary>
    /// Logging function type
    /// </summary>
    public LoggingFunctionType NewLoggingFunctionType
    {

      get
      {
        return LoggingFunctionType.Parse( cboNewType.Text );
      }
    }
    /// <summary>
    /// Units
    /// </summary>
    public DataUnitsType NewDataUnits
    {
      get
      {
        return DataUnitsType.Parse( cboNewUnits.Text );
      }
    }
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if( components != null )
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }
    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormatDataTypeForm));
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.cboCurrentUnits = new System.Windows.Forms.ComboBox();
      this.label2 = new System.Windows.Forms.Label();
      this.cboCurrentType = new System.Windows.Forms.ComboBox();
      this.label1 = new System.Windows.Forms.Label();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.cboNewUnits = new System.Windows.Forms.ComboBox();
      this.label3 = new System.Windows.Forms.Label();
      this.cboNewType = new System.Windows.Forms.ComboBox();
      this.label4 = new System.Windows.Forms.Label();
      this.btnCancel = new System.Windows.Forms.Button();
      this.btnOK = new System.Windows.Forms.Button();
      this.groupBox1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox1
      // 
      this.groupBox1.AccessibleDescription = null;
      this.groupBox1.AccessibleName = null;
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.BackgroundImage = null;
      this.groupBox1.Controls.Add(this.cboCurrentUnits);
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Controls.Add(this.cboCurrentType);
      this.groupBox1.Controls.Add(this.label1);
      this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBox1.Font = null;
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // cboCurrentUnits
      // 
      this.cboCurrentUnits.AccessibleDescription = null;
      this.cboCurrentUnits.AccessibleName = null;
      resources.ApplyResources(this.cboCurrentUnits, "cboCurrentUnits");
      this.cboCurrentUnits.BackgroundImage = null;
      this.cboCurrentUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboCurrentUnits.Font = null;
      this.cboCurrentUnits.Name = "cboCurrentUnits";
      this.cboCurrentUnits.Sorted = true;
      // 
      // label2
      // 
      this.label2.AccessibleDescription = null;
      this.label2.AccessibleName = null;
      resources.ApplyResources(this.label2, "label2");
      this.label2.Font = null;
      this.label2.Name = "label2";
      // 
      // cboCurrentType
      // 
      this.cboCurrentType.AccessibleDescription = null;
      this.cboCurrentType.AccessibleName = null;
      resources.ApplyResources(this.cboCurrentType, "cboCurrentType");
      this.cboCurrentType.BackgroundImage = null;
      this.cboCurrentType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboCurrentType.Font = null;
      this.cboCurrentType.Name = "cboCurrentType";
      this.cboCurrentType.Sorted = true;
      // 
      // label1
      // 
      this.label1.AccessibleDescription = null;
      this.label1.AccessibleName = null;
      resources.ApplyResources(this.label1, "label1");
      this.label1.Font = null;
      this.label1.Name = "label1";
      // 
      // groupBox2
      // 
      this.groupBox2.AccessibleDescription = null;
      this.groupBox2.AccessibleName = null;
      resources.ApplyResources(this.groupBox2, "groupBox2");
      this.groupBox2.BackgroundImage = null;
      this.groupBox2.Controls.Add(this.cboNewUnits);
      this.groupBox2.Controls.Add(this.label3);
      this.groupBox2.Controls.Add(this.cboNewType);
      this.groupBox2.Controls.Add(this.label4);
      this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBox2.Font = null;
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.TabStop = false;
      // 
      // cboNewUnits
      // 
      this.cboNewUnits.AccessibleDescription = null;
      this.cboNewUnits.AccessibleName = null;
      resources.ApplyResources(this.cboNewUnits, "cboNewUnits");
      this.cboNewUnits.BackgroundImage = null;
      this.cboNewUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboNewUnits.Font = null;
      this.cboNewUnits.Name = "cboNewUnits";
      this.cboNewUnits.Sorted = true;
      // 
      // label3
      // 
      this.label3.AccessibleDescription = null;
      this.label3.AccessibleName = null;
      resources.ApplyResources(this.label3, "label3");
      this.label3.Font = null;
      this.label3.Name = "label3";
      // 
      // cboNewType
      // 
      this.cboNewType.AccessibleDescription = null;
      this.cboNewType.AccessibleName = null;
      resources.ApplyResources(this.cboNewType, "cboNewType");
      this.cboNewType.BackgroundImage = null;
      this.cboNewType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboNewType.Font = null;
      this.cboNewType.Name = "cboNewType";
      this.cboNewType.Sorted = true;
      this.cboNewType.SelectedIndexChanged += new System.EventHandler(this.cboNewType_SelectedIndexChanged);
      // 
      // label4
      // 
      this.label4.AccessibleDescription = null;
      this.label4.AccessibleName = null;
      resources.ApplyResources(this.label4, "label4");
      this.label4.Font = null;
      this.label4.Name = "label4";
      // 
      // btnCancel
      // 
      this.btnCancel.AccessibleDescription = null;
      this.btnCancel.AccessibleName = null;
      resources.ApplyResources(this.btnCancel, "btnCancel");
      this.btnCancel.BackgroundImage = null;
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Font = null;
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // btnOK
      // 
      this.btnOK.AccessibleDescription = null;
      this.btnOK.AccessibleName = null;
      resources.ApplyResources(this.btnOK, "btnOK");
      this.btnOK.BackgroundImage = null;
      this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnOK.Font = null;
      this.btnOK.Name = "btnOK";
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // FormatDataTypeForm
      // 
      this.AccessibleDescription = null;
      this.AccessibleName = null;
      resources.ApplyResources(this, "$this");
      this.BackgroundImage = null;
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.groupBox1);
      this.Font = null;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "FormatDataTypeForm";
      this.ShowInTaskbar = false;
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      this.ResumeLayout(false);

    }
    #endregion
    #region IPlugInForm Members
    IPlugBI IPlugInForm.SourcePlugIn
    {
      get
      {
        return m_objSourcePlugIn;
      }
    }
    /// <summary>
    /// The status bar, toolbar and property page members return null, so the form adds none of
    /// these to the host, and ApplyProperties does nothing.
    /// </summary>
    bool IPlugInForm.CloseAfterCreate
    {
      get
      {
        return false;
      }
    }
    PWStatusBarPanel[] IPlugInForm.StatusBarPanels
    {
      get
      {
        return null;
      }
    }
    PWToolBar[] IPlugInForm.ToolBars
    {
      get
      {
        return null;
      }
    }
    PWTabPage[] IPlugInForm.PropertyPages
    {
      get
      {
        return null;
      }
    }
    void IPlugInForm.ApplyProperties( object sender, PlugInPropertiesEventArgs e )
    {
    }
    #endregion
    /// <summary>
    /// Runs from the combo event and also from the LoggingFunction setter with null arguments,
    /// which it never reads. The Type is cast to LoggingFunctionEnum to look up both the default
    /// and the convertible units. Setting cboNewUnits.Text to the default selects it when it is in
    /// the list.
    /// </summary>
    private void cboNewType_SelectedIndexChanged( object sender, System.EventArgs e )
    {
      // change the logging function
      m_objLoggingFunction.Type = LoggingFunctionType.Parse( cboNewType.Text );
      m_objLoggingFunction.DataUnits = LoggingFunction.GetDefaultUnits( (LoggingFunctionEnum)m_objLoggingFunction.Type );

      // update the list
      cboNewUnits.Items.Clear();
      foreach( DataUnitsType objUnits in m_objLoggingFunction.DataUnits.GetConvertableUnits( (LoggingFunctionEnum)m_objLoggingFunction.Type ) )
      {
        cboNewUnits.Items.Add( objUnits );
      }
      cboNewUnits.Text = m_objLoggingFunction.DataUnits.ToString();
    }
    /// <summary>
    /// The wait cursor is restored before Close and again in finally, so it is reset on success and
    /// on failure. An exception from parsing or from Host.Execute shows its message and skips
    /// Close.
    /// </summary>
    private void btnOK_Click( object sender, System.EventArgs e )
    {
      Cursor objCursor = Cursor.Current;
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        // change the logging function
        m_objLoggingFunction.Type = LoggingFunctionType.Parse( cboNewType.Text );
        m_objLoggingFunction.DataUnits = DataUnitsType.Parse( cboNewUnits.Text );
        m_objSourcePlugIn.Host.Execute( new PlugCmd( m_objSourcePlugIn, "DataBase", "formatloggingfunctiontype", m_objLoggingFunction ) );

        Cursor.Current = objCursor;

        Close();
      }
      catch( Exception ex )
      {
        MessageBox.Show( this, ex.Message, Language.srFormatDataType, MessageBoxButtons.OK, MessageBoxIcon.Error );
      }
      finally
      {
        Cursor.Current = objCursor;
      }
    }
    private void btnCancel_Click( object sender, System.EventArgs e )
    {
      Close();
    }
  }
}
