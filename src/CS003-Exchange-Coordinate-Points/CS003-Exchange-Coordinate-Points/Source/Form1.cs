/*
 * Gathers the user's choices from the controls and passes them to one ImportExport, which is built
 * over the same Model and localization as the window and is also given the window itself. On load,
 * FillCheckListsUCS has ImportExport put the model's UCSs into listUCSData and shows their names
 * in both checked lists, in that order. The template button stores the first selected beam in
 * importExport.selectedBeam. The import and export buttons hand over file names, row bounds,
 * checked lists and format options, then show a completion text in the status label.
 */
namespace CS_Exchange_Coordinate_Points_m003
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Windows.Forms;
  using Tekla.Structures.Model;
  using pelnovel;

  /// <summary>
  /// <para>The main window: the model's UCSs, the import of points as copies of a template beam and their export</para>
  /// </summary>
  public partial class Form1 : Form
  {
    public List<UCSData> listUCSData = new List<UCSData>();
    public ImportExport importExport;
    private Tekla.Structures.Model.Model TSmodel;
    private CSLocalization localization;


    public Form1()
    {
      InitializeComponent();
      // InitializeComponent has already made the controls; ImportExport is built last so that it
      // gets the model and localization set just above.
      TSmodel = new Tekla.Structures.Model.Model();
      localization = new CSLocalization();
      importExport = new ImportExport(this, TSmodel, localization);
    }


    private void Form1_Load(object sender, EventArgs e)
    {
      FillCheckListsUCS();
    }


    /// <summary>
    /// <para>Fills both lists with the model's UCSs; an item whose name is still listed keeps its check</para>
    /// </summary>
    public void FillCheckListsUCS()
    {
      // A fresh list each time, passed by ref so SelectAllUCS can fill it; item i of each list box
      // then matches listUCSData[i].
      listUCSData = new List<UCSData>();
      importExport.SelectAllUCS(ref listUCSData);
      FillCheckList(importCheckedListBox);
      FillCheckList(exportCheckedListBox);
    }


    private void FillCheckList(CheckedListBox checkedList)
    {
      // The checked texts are saved before Clear drops every check. Items are strings, so Contains
      // matches by text: a UCS renamed since the last fill comes back unchecked, and two UCSs
      // sharing one name are both checked.
      List<object> checkedNames = checkedList.CheckedItems.Cast<object>().ToList();
      checkedList.Items.Clear();
      foreach (UCSData ucs in listUCSData)
        checkedList.Items.Add(ucs.GetFullName(), checkedNames.Contains(ucs.GetFullName()));
    }


    private void importBrowseButton_Click(object sender, EventArgs e)
    {
      OpenFileDialog dialog = new OpenFileDialog() { Filter = "Point files (*.txt;*.csv;*.xlsx)|*.txt;*.csv;*.xlsx" };
      if (dialog.ShowDialog() == DialogResult.OK)
        importFileTextBox.Text = dialog.FileName;
    }


    /// <summary>
    /// <para>An Excel file fills the sheet box</para>
    /// </summary>
    private void importFileTextBox_TextChanged(object sender, EventArgs e)
    {
      importSheetComboBox.Items.Clear();
      // Clearing first leaves the sheet box and its Text empty for any path that is not an
      // existing file ending in EXCEL_FILE_EXTENSION, a case-sensitive match.
      if (!importFileTextBox.Text.EndsWith(constants.EXCEL_FILE_EXTENSION) || !File.Exists(importFileTextBox.Text))
        return;
      importSheetComboBox.Items.AddRange(importExport.ReadSheetsNames(importFileTextBox.Text).ToArray());
      if (importSheetComboBox.Items.Count > 0)
        importSheetComboBox.SelectedIndex = 0;
    }


    /// <summary>
    /// <para>The beam selected in the model becomes the template that the imported points copy</para>
    /// </summary>
    private void templateButton_Click(object sender, EventArgs e)
    {
      // The first Beam in the selection wins and other objects are skipped; with no beam selected,
      // the template and its label stay as they were.
      ModelObjectEnumerator selectedObjects = new Tekla.Structures.Model.UI.ModelObjectSelector().GetSelectedObjects();
      while (selectedObjects.MoveNext())
      {
        Beam beam = selectedObjects.Current as Beam;
        if (beam == null) continue;
        importExport.selectedBeam = beam;
        templateLabel.Text = beam.Name + " " + beam.Profile.ProfileString;
        return;
      }
    }


    private void importButton_Click(object sender, EventArgs e)
    {
      AllOk allOk = new AllOk();
      // The decimals count goes as text, for example "2", or as an empty string when the Decimals
      // box is unchecked.
      importExport.ImportData(ref allOk, importFileTextBox.Text, importSheetComboBox.Text, startRowTextBox.Text, endRowTextBox.Text,
        importCheckedListBox, exportCheckedListBox, writeToUDACheckBox, unitsComboBox.SelectedIndex, unitsCheckBox.Checked,
        decimalsCheckBox.Checked ? decimalsNumericUpDown.Value.ToString() : "");
      statusLabel.Text = localization.GetText(constants.IMPORTCOMPLETED);
    }


    private void exportBrowseButton_Click(object sender, EventArgs e)
    {
      SaveFileDialog dialog = new SaveFileDialog() { Filter = "Point files (*.csv;*.txt;*.xlsx)|*.csv;*.txt;*.xlsx" };
      if (dialog.ShowDialog() == DialogResult.OK)
        exportFileTextBox.Text = dialog.FileName;
    }


    private void exportButton_Click(object sender, EventArgs e)
    {
      // Unlike import, the decimals count is passed even when its box is unchecked, with the check
      // boxes passed alongside it.
      importExport.WriteToFile(exportFileTextBox.Text.Replace(Path.DirectorySeparatorChar, '\\'), timeCheckBox, dateCheckBox, exportCheckedListBox,
        decimalsNumericUpDown.Value.ToString(), decimalSeparatorComboBox.SelectedIndex, unitsComboBox.SelectedIndex,
        separatorComboBox.SelectedIndex, unitsCheckBox.Checked, decimalsCheckBox.Checked, decimalSeparatorCheckBox.Checked,
        selectedObjectsRadioButton.Checked, allObjectsRadioButton.Checked);
      statusLabel.Text = localization.GetText(constants.EXPORTCOMPLETED);
    }
  }
}
