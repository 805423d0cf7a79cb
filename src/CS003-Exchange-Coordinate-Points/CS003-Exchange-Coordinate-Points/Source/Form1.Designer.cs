namespace CS_Exchange_Coordinate_Points_m003
{
  using System.Drawing;
  using System.Windows.Forms;

  partial class Form1
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      this.importGroupBox = new GroupBox() { Text = "Import", Location = new Point(8, 8), Size = new Size(300, 380) };
      this.importFileLabel = new Label() { Text = "File", Location = new Point(8, 22), AutoSize = true };
      this.importFileTextBox = new TextBox() { Name = "importFileTextBox", Location = new Point(80, 19), Size = new Size(180, 20) };
      this.importBrowseButton = new Button() { Name = "importBrowseButton", Text = "...", Location = new Point(264, 18), Size = new Size(28, 22) };
      this.importSheetLabel = new Label() { Text = "Sheet", Location = new Point(8, 50), AutoSize = true };
      this.importSheetComboBox = new ComboBox() { Name = "importSheetComboBox", Location = new Point(80, 47), Size = new Size(212, 21), DropDownStyle = ComboBoxStyle.DropDownList };
      this.startRowLabel = new Label() { Text = "Start row", Location = new Point(8, 78), AutoSize = true };
      this.startRowTextBox = new TextBox() { Name = "startRowTextBox", Location = new Point(80, 75), Size = new Size(60, 20) };
      this.endRowLabel = new Label() { Text = "End row", Location = new Point(160, 78), AutoSize = true };
      this.endRowTextBox = new TextBox() { Name = "endRowTextBox", Location = new Point(232, 75), Size = new Size(60, 20) };
      this.writeToUDACheckBox = new CheckBox() { Name = "writeToUDACheckBox", Text = "Write positions to UDAs", Location = new Point(8, 102), AutoSize = true };
      this.templateButton = new Button() { Name = "templateButton", Text = "Selected beam as template", Location = new Point(8, 128), Size = new Size(160, 23) };
      this.templateLabel = new Label() { Name = "templateLabel", Location = new Point(176, 133), Size = new Size(116, 18) };
      this.importCheckedListBox = new CheckedListBox() { Name = "importCheckedListBox", Location = new Point(8, 160), Size = new Size(284, 180), CheckOnClick = true };
      this.importButton = new Button() { Name = "importButton", Text = "Import", Location = new Point(217, 348), Size = new Size(75, 23) };
      this.importGroupBox.Controls.AddRange(new Control[] { importFileLabel, importFileTextBox, importBrowseButton, importSheetLabel, importSheetComboBox,
        startRowLabel, startRowTextBox, endRowLabel, endRowTextBox, writeToUDACheckBox, templateButton, templateLabel, importCheckedListBox, importButton });

      this.exportGroupBox = new GroupBox() { Text = "Export", Location = new Point(316, 8), Size = new Size(300, 380) };
      this.exportFileLabel = new Label() { Text = "File", Location = new Point(8, 22), AutoSize = true };
      this.exportFileTextBox = new TextBox() { Name = "exportFileTextBox", Location = new Point(80, 19), Size = new Size(180, 20) };
      this.exportBrowseButton = new Button() { Name = "exportBrowseButton", Text = "...", Location = new Point(264, 18), Size = new Size(28, 22) };
      this.dateCheckBox = new CheckBox() { Name = "dateCheckBox", Text = "Date", Location = new Point(8, 48), AutoSize = true };
      this.timeCheckBox = new CheckBox() { Name = "timeCheckBox", Text = "Time", Location = new Point(70, 48), AutoSize = true };
      this.separatorComboBox = new ComboBox() { Name = "separatorComboBox", Location = new Point(152, 47), Size = new Size(140, 21), DropDownStyle = ComboBoxStyle.DropDownList };
      this.separatorComboBox.Items.AddRange(new object[] { "No separator", "Space", "Minus", "Underline" });
      this.separatorComboBox.SelectedIndex = 0;
      this.selectedObjectsRadioButton = new RadioButton() { Name = "selectedObjectsRadioButton", Text = "Selected objects", Location = new Point(8, 76), AutoSize = true, Checked = true };
      this.allObjectsRadioButton = new RadioButton() { Name = "allObjectsRadioButton", Text = "All objects", Location = new Point(152, 76), AutoSize = true };
      this.exportCheckedListBox = new CheckedListBox() { Name = "exportCheckedListBox", Location = new Point(8, 160), Size = new Size(284, 180), CheckOnClick = true };
      this.exportButton = new Button() { Name = "exportButton", Text = "Export", Location = new Point(217, 348), Size = new Size(75, 23) };
      this.exportGroupBox.Controls.AddRange(new Control[] { exportFileLabel, exportFileTextBox, exportBrowseButton, dateCheckBox, timeCheckBox,
        separatorComboBox, selectedObjectsRadioButton, allObjectsRadioButton, exportCheckedListBox, exportButton });

      this.unitsCheckBox = new CheckBox() { Name = "unitsCheckBox", Text = "Units", Location = new Point(16, 398), AutoSize = true };
      this.unitsComboBox = new ComboBox() { Name = "unitsComboBox", Location = new Point(90, 396), Size = new Size(80, 21), DropDownStyle = ComboBoxStyle.DropDownList };
      this.unitsComboBox.Items.AddRange(new object[] { "mm", "cm", "m", "inch" });
      this.unitsComboBox.SelectedIndex = 0;
      this.decimalsCheckBox = new CheckBox() { Name = "decimalsCheckBox", Text = "Decimals", Location = new Point(190, 398), AutoSize = true };
      this.decimalsNumericUpDown = new NumericUpDown() { Name = "decimalsNumericUpDown", Location = new Point(270, 396), Size = new Size(50, 20), Maximum = 10, Value = 2 };
      this.decimalSeparatorCheckBox = new CheckBox() { Name = "decimalSeparatorCheckBox", Text = "Decimal separator", Location = new Point(340, 398), AutoSize = true };
      this.decimalSeparatorComboBox = new ComboBox() { Name = "decimalSeparatorComboBox", Location = new Point(470, 396), Size = new Size(50, 21), DropDownStyle = ComboBoxStyle.DropDownList };
      this.decimalSeparatorComboBox.Items.AddRange(new object[] { ".", "," });
      this.decimalSeparatorComboBox.SelectedIndex = 0;
      this.statusLabel = new Label() { Name = "statusLabel", Location = new Point(16, 430), Size = new Size(600, 18) };

      this.importFileTextBox.TextChanged += new System.EventHandler(this.importFileTextBox_TextChanged);
      this.importBrowseButton.Click += new System.EventHandler(this.importBrowseButton_Click);
      this.templateButton.Click += new System.EventHandler(this.templateButton_Click);
      this.importButton.Click += new System.EventHandler(this.importButton_Click);
      this.exportBrowseButton.Click += new System.EventHandler(this.exportBrowseButton_Click);
      this.exportButton.Click += new System.EventHandler(this.exportButton_Click);

      this.ClientSize = new Size(624, 456);
      this.Controls.AddRange(new Control[] { importGroupBox, exportGroupBox, unitsCheckBox, unitsComboBox, decimalsCheckBox, decimalsNumericUpDown,
        decimalSeparatorCheckBox, decimalSeparatorComboBox, statusLabel });
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.Name = "Form1";
      this.Text = "CS003 Exchange Coordinate Points";
      this.Load += new System.EventHandler(this.Form1_Load);
    }

    #endregion

    private GroupBox importGroupBox;
    private Label importFileLabel;
    private TextBox importFileTextBox;
    private Button importBrowseButton;
    private Label importSheetLabel;
    private ComboBox importSheetComboBox;
    private Label startRowLabel;
    private TextBox startRowTextBox;
    private Label endRowLabel;
    private TextBox endRowTextBox;
    private CheckBox writeToUDACheckBox;
    private Button templateButton;
    private Label templateLabel;
    private CheckedListBox importCheckedListBox;
    private Button importButton;
    private GroupBox exportGroupBox;
    private Label exportFileLabel;
    private TextBox exportFileTextBox;
    private Button exportBrowseButton;
    private CheckBox dateCheckBox;
    private CheckBox timeCheckBox;
    private ComboBox separatorComboBox;
    private RadioButton selectedObjectsRadioButton;
    private RadioButton allObjectsRadioButton;
    private CheckedListBox exportCheckedListBox;
    private Button exportButton;
    private CheckBox unitsCheckBox;
    private ComboBox unitsComboBox;
    private CheckBox decimalsCheckBox;
    private NumericUpDown decimalsNumericUpDown;
    private CheckBox decimalSeparatorCheckBox;
    private ComboBox decimalSeparatorComboBox;
    private Label statusLabel;
  }
}
