/*
 * Imports point rows from Excel, text or CSV files into a Tekla model and exports model parts back
 * to a file. On import, each row becomes a copy of the selected beam, placed at the row's
 * coordinates for every checked user coordinate system (UCS), with the row's values written to
 * user properties. Duplicates are checked against the beams already in the model. The work plane
 * is switched to global around the import and restored afterwards. The model is committed at the
 * end. Export gathers beams, contour plates and polybeams, sorts them by their point-name property
 * and hands them to ReadWriteFile under a file name that can carry a date and time stamp.
 */
namespace CS_Exchange_Coordinate_Points_m003
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows.Forms;
  using System.IO;
  using Tekla.Structures.Model;
  using Tekla.Structures.Geometry3d;
  using pelnovel;



  /// <summary>
  /// Shares one model, its owning form and a ReadWriteFile helper across import, export and UCS
  /// handling; ImportData and WriteToFile are the two entry flows.
  /// </summary>
  public class ImportExport
  {
    /// <summary>
    /// Used to refresh the UCS check lists and to read its listUCSData, the source list that both
    /// import and export filter by the checked items.
    /// </summary>
    private Form1 controllingForm;
    private Tekla.Structures.Model.Model TSmodel;
    private ReadWriteFile readWriteFile;

    /// <summary>
    /// Template for every imported copy; it must be set before ImportData runs, because
    /// CreateObjectCopy copies it and measures its direction.
    /// </summary>
    public Beam selectedBeam;
    /// <summary>
    /// Holds the rows from the last ImportData call, replaced on each import.
    /// </summary>
    public List<ImportFileRow> importFileRowList;
    private CSLocalization localization;


    public ImportExport(Form1 form, Tekla.Structures.Model.Model model, CSLocalization localization)
    {
      controllingForm = form;
      TSmodel = model;
      this.localization = localization;
      // The file helper gets the same model and localization, so its messages and the paths it
      // reads follow this instance.
      readWriteFile = new ReadWriteFile(model, localization);
    }


    /// <summary>
    /// Opens the workbook in a hidden Excel instance and lists its worksheet names in workbook
    /// order; on any error it shows the exception and returns the names gathered so far.
    /// </summary>
    public ArrayList ReadSheetsNames(string pathToImportFile)
    {
      ArrayList arraylist = new ArrayList();
      Microsoft.Office.Interop.Excel.Application excelApp = null;
      Microsoft.Office.Interop.Excel.Workbook excelWorkbook = null;
      try
      {
        excelApp = new Microsoft.Office.Interop.Excel.Application();
        if (excelApp == null)
        {
          Console.WriteLine("Excel are not properly installed!!");
        }
        excelApp.Visible = false;
        excelWorkbook = excelApp.Workbooks.Open(pathToImportFile, Type.Missing, Type.Missing, Type.Missing,
                 Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                 Type.Missing, Type.Missing);
        
        for (int i = 0; i < excelWorkbook.Sheets.Count; i++)
        {
          Microsoft.Office.Interop.Excel.Worksheet sheet;
          // Excel sheet collections are 1-based, hence i + 1; chart sheets are not Worksheet, so
          // the cast yields null and they are skipped.
          sheet = excelWorkbook.Sheets[i + 1] as Microsoft.Office.Interop.Excel.Worksheet;
          if (sheet == null)
            continue;
          arraylist.Add(sheet.Name);
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString());
      }
      finally
      {
        // Closing without saving and quitting in finally keeps no Excel process or unsaved change
        // behind, even after an exception.
        if (excelWorkbook != null)
          excelWorkbook.Close(false);
        if (excelApp != null)
          excelApp.Quit();
      }
      return arraylist;
    }



    /// <summary>
    /// Turns the dialog's row text into a number; empty, non-numeric or out-of-range text gives
    /// constants.IMPORT_ROW_NOT_SET instead of throwing, and "12" gives 12.
    /// </summary>
    public int GetExcelRowFromText(string text)
    {
      try
      {
        return System.Convert.ToInt32(text);
      }
      catch (Exception)
      {
        return constants.IMPORT_ROW_NOT_SET;
      }
    }


    public void ImportData(ref AllOk allOk, string importFileName, string importFileSheet, string startRowText,
      string endRowText, CheckedListBox importCheckedList, CheckedListBox exportCheckedList, CheckBox importWriteToUDAcheck,
      int divideUnitsIndex, bool checkUnits, string optDecimalNumber)
    {
      // Refreshing first makes the form's listUCSData match the model before the checked items are
      // matched against it.
      controllingForm.FillCheckListsUCS();

      List<UCSData> checkedListUCSData;
      // Work in the global plane so row coordinates and UCS data are read in model coordinates;
      // the previous plane is kept to be restored at the end.
      TransformationPlane oldPlane = ChangeToCoord(new TransformationPlane());

      int startRow = GetExcelRowFromText(startRowText);
      int endRow = GetExcelRowFromText(endRowText);

      importFileRowList = GetImportFileRowList(startRow, endRow, importFileName, importFileSheet, ref allOk);

      checkedListUCSData = GetCheckedUCSData(controllingForm.listUCSData, importCheckedList.CheckedItems);
      // Runs before the copies are made, so a checked global entry is replaced by a real UCS
      // component whose data the copies then use.
      CreateGlobalUCSIfNeeded(ref checkedListUCSData, importCheckedList, exportCheckedList);

      List<Beam> listOfCopies = CreateObjectCopiesForAllUCSs(checkedListUCSData, importFileRowList, optDecimalNumber, divideUnitsIndex,
        checkUnits, ref allOk);
      
      if (importWriteToUDAcheck.Checked == true)
        WritePositionsTowardsUCSIntoUDA(ref listOfCopies, checkedListUCSData);

      // Restoring the old plane before refreshing and committing leaves the user's view plane as
      // it was; the second refresh shows any global UCS created above.
      ChangeToCoord(oldPlane);
      controllingForm.FillCheckListsUCS();
      ModelCommitChanges();
    }


    /// <summary>
    /// <para>Gets all import file rows with the settings from the dialog</para>
    /// </summary>
    public List<ImportFileRow> GetImportFileRowList(int startRow, int endRow, string importFileName, string importFileSheet,
      ref AllOk allOk)
    {
      List<ImportFileRow> lastImportRowList = new List<ImportFileRow>();
      // The model folder is passed to the readers, which can use it for their own output.
      string tmp_modelPath = TSmodel.GetInfo().ModelPath;

      /// EXCEL
      if (importFileName.Contains(".xls") || importFileName.Contains(".xlsx"))
      {
        // With no sheet chosen, nothing is read from an Excel file and the empty list is returned.
        if (importFileSheet != "")
          lastImportRowList = readWriteFile.ImportExcelFile(importFileName, importFileSheet, startRow, endRow, tmp_modelPath,
            ref allOk);
        else
          return lastImportRowList;
      }
      else
      /// TEXT files
      if (importFileName.Contains(constants.TEXT_FILE_EXTENSION))
      {
        // Text files are split on tabs and spaces, while CSV files are split only on semicolons.
        lastImportRowList =
          readWriteFile.ImportTextFile(tmp_modelPath, ref allOk, importFileName, startRow, endRow, new char[]{'\t', ' '});
      }
      else
      if (importFileName.Contains(constants.CSV_FILE_EXTENSION))
      {
        lastImportRowList =
          readWriteFile.ImportTextFile(tmp_modelPath, ref allOk, importFileName, startRow, endRow, new char[]{';'});
      }

      return lastImportRowList;
    }

    /// <summary>
    /// <para>Gets all checked user coordinate systems from the original list</para>
    /// </summary>
    public List<UCSData> GetCheckedUCSData(List<UCSData> listUCSData, CheckedListBox.CheckedItemCollection checkedItems)
    {
      // Keeps the order of listUCSData, not the order of checking; an item counts as checked when
      // its text equals the entry's full name.
      int i = 0;
      List<UCSData> checkedListUCSData = new List<UCSData>();
      for (i = 0; i < listUCSData.Count; i++)
      {
        if (!checkedItems.Contains(listUCSData[i].GetFullName())) continue;
        checkedListUCSData.Add(listUCSData[i]);
      }
      return checkedListUCSData;
    }


    /// <summary>
    /// For each entry with the symbolic global ID, inserts a real UCS component, reads its data
    /// back from the model and swaps it into the list, so later steps see a real ID. Both check
    /// lists are renamed to the new full name so they still match. Returns the last component
    /// created, or an empty Component when no global entry was checked.
    /// </summary>
    public Component CreateGlobalUCSIfNeeded(ref List<UCSData> listUCSData, CheckedListBox importCheckedList,
      CheckedListBox exportCheckedList)
    {
      Component globalUCS = new Component();
      for (int i = 0; i < listUCSData.Count; i++)
      {
        if (listUCSData[i].UCS_ID == constants.GLOBAL_UCS_SYMBOLIC_ID)
        {
          globalUCS = CreateUCS(listUCSData[i]);

          // The inserted component is looked up again by its identifier as a CustomPart, because
          // GetUCSData reads origin and axes from the custom part's child beams.
          CustomPart cp = TSmodel.SelectModelObject(globalUCS.Identifier) as CustomPart;
          listUCSData[i] = GetUCSData(cp);

          int insertOfGlobalUCS = importCheckedList.Items.IndexOf(constants.GLOBAL_UCS_NAME);
          importCheckedList.Items[insertOfGlobalUCS] = listUCSData[i].GetFullName();

          insertOfGlobalUCS = exportCheckedList.Items.IndexOf(constants.GLOBAL_UCS_NAME);
          exportCheckedList.Items[insertOfGlobalUCS] = listUCSData[i].GetFullName();
        }
      }
      return globalUCS;
    }




    /// <summary>
    /// <para>Create one new UCS with the selected UCS Data</para>
    /// </summary>
    public Component CreateUCS(UCSData newUCSData)
    {
      // The two input points lie along global X from the origin, 1000 apart, so the inserted UCS
      // matches the global axes.
      ComponentInput ci = new ComponentInput();
      ci.AddOneInputPosition(new Point(0, 0, 0));
      ci.AddOneInputPosition(new Point(1000, 0, 0));

      Component c = new Component();
      c.SetComponentInput(ci);
      c.Name = constants.USER_COORDINATE_NAME;
      c.SetAttribute(constants.USER_COORDINATE_NAME_ATTRIBUTE, constants.USER_COORDINATE_NAME);
      c.SetAttribute(constants.USER_COORDINATE_REFERS_TO_UCS, constants.GLOBAL_UCS_NAME);
      // The component must be inserted here; its identifier is used by the caller to select it
      // from the model.
      c.Insert();

      return c;
    }




    /// <summary>
    /// Makes one copy of the selected beam per row for each UCS, so 3 UCSs and 10 rows give 30
    /// copies, returned in UCS order, then row order.
    /// </summary>
    public List<Beam> CreateObjectCopiesForAllUCSs(List<UCSData> listUCSData, List<ImportFileRow> importFileRowList,
      string optDecimalNumber, int divideUnitsIndex, bool checkUnits, ref AllOk allOk)
    {
      List<Beam> listAllImportedCopies = new List<Beam>();

      for (int j = 0; j < listUCSData.Count; j++)
      {
        SetPlane setPlane = new SetPlane(TSmodel);
        // The plane is begun with this UCS's origin and axes before the copies are positioned and
        // inserted, and each copy is registered with it.
        setPlane.Begin(listUCSData[j].origin, listUCSData[j].vectorX, listUCSData[j].vectorY);

        for (var i = 0; i < importFileRowList.Count; i++)
        {
          var actualRow = importFileRowList[i];
          var copiedBeam = CreateObjectCopy(actualRow, selectedBeam, j, optDecimalNumber, divideUnitsIndex, checkUnits, ref allOk);
          setPlane.AddModelObjects(new ModelObject[]{copiedBeam});
          listAllImportedCopies.Add(copiedBeam);
        }

        setPlane.End();
        // Registered objects are cleared, though a new SetPlane is made for each UCS anyway.
        setPlane.RemoveAllModelObjects();
      }

      return listAllImportedCopies;
    }



    /// <summary>
    /// Copies the template, places it at the row's point and writes the row values into user
    /// properties. It then checks for identical beams and for other beams with the same name
    /// elsewhere, and marks the latter.
    /// </summary>
    public Beam CreateObjectCopy(ImportFileRow actualRow, Beam selectedBeam, int actualUCSNumber, string optDecimalNumber,
      int divideUnitsIndex, bool checkUnits, ref AllOk allOk)
    {
      Beam copiedBeam = pelnovel.Model.CopyBeam(selectedBeam);

      // Stays 1 unless unit checking is on, in which case ReadWriteFile sets the factor for the
      // chosen unit index.
      double part_of_a_meter = 1;
      Vector selectedBeamVector = new Vector(selectedBeam.EndPoint - selectedBeam.StartPoint);
      if (checkUnits)
        readWriteFile.GetDivideNumber(ref part_of_a_meter, divideUnitsIndex);

      // Only the row point is scaled; the end point adds the unscaled template vector, so copies
      // keep the template's length and direction. A row of (2, 3, 0) with a factor of 1000 and a
      // template vector of (0, 0, 500) gives start (2000, 3000, 0) and end (2000, 3000, 500).
      copiedBeam.StartPoint = new Point(actualRow.origin.X * part_of_a_meter, actualRow.origin.Y * part_of_a_meter,
        actualRow.origin.Z * part_of_a_meter);
      copiedBeam.EndPoint = new Point(actualRow.origin.X * part_of_a_meter + selectedBeamVector.X,
        actualRow.origin.Y * part_of_a_meter + selectedBeamVector.Y,
        actualRow.origin.Z * part_of_a_meter + selectedBeamVector.Z);

      // The copy must be inserted before user properties are written, and it needs an identifier
      // for the duplicate checks to skip itself.
      copiedBeam.Insert();

      string tmp_cpName = actualRow.cpName;
      // Copies for the first UCS keep the plain row name, while later UCSs get the separator and
      // their index, so row P1 under the third UCS becomes P1 + separator + 2.
      if (actualUCSNumber > 0) tmp_cpName = tmp_cpName + constants.SEPARATOR + actualUCSNumber.ToString();
      copiedBeam.SetUserProperty(constants.USER_COORDINATE_NAME_UDA, tmp_cpName);
      copiedBeam.SetUserProperty(constants.USER_COORDINATE_X_UDA, actualRow.uda1);
      copiedBeam.SetUserProperty(constants.USER_COORDINATE_Y_UDA, actualRow.uda2);
      copiedBeam.SetUserProperty(constants.USER_COORDINATE_Z_WUD, actualRow.uda3);
      copiedBeam.SetUserProperty(constants.USER_COORDINATE_WUD_P, actualRow.uda4);
      copiedBeam.SetUserProperty(constants.USER_COORDINATE_WUD_Q, actualRow.uda5);
      copiedBeam.SetUserProperty(constants.USER_COORDINATE_WUD_L, actualRow.uda6);
      copiedBeam.SetUserProperty(constants.USER_COORDINATE_WUD_S, actualRow.uda7);
      copiedBeam.SetUserProperty(constants.USER_COORDINATE_WUD_H, actualRow.uda8);

      // The name check runs only if the copy survived the duplicate dialog; a cancel deletes the
      // copy and no marker is added.
      if (HandleDuplicitiesInTheModel(ref copiedBeam, actualRow, optDecimalNumber, ref allOk))
      {
        if (IsAnotherObjectWithTheSameNameInTheModel(tmp_cpName, copiedBeam))
        {
          AddMarkingObject(copiedBeam.StartPoint, copiedBeam.Position);
        }
      }

      return copiedBeam;
    }



    /// <summary>
    /// <para>Writes all objects with UDAs to file </para>
    /// </summary>
    public void WriteToFile(string originPath, CheckBox timeCheckBox, CheckBox dateCheckBox, CheckedListBox exportCheckedList,
      string optDecimalNumber, int decimalSeparator, int divideUnitsIndex, int signSeparatorIndex,
      bool checkUnits, bool checkDecimalNumber, bool checkDecimalSeparator, bool selectedObject,
      bool allObjectSelected)
    {
      // The last backslash part is the file name and the parts before it form the folder; a path
      // ending in a backslash or an empty path leaves an empty file name.
      string[] pathArray = originPath.Split('\\');

      string tmp_modelPath = TSmodel.GetInfo().ModelPath;
      AllOk allOk = new AllOk();

      List<UCSData> checkedUCSList;

      /// If no file name is given, display error message
      if (pathArray[pathArray.Length - 1] == "")
      {
        MessageBox.Show(localization.GetText(constants.NOFILE));
        // Appends the error to the log file in the model folder; the export stops before any file
        // is written.
        var errorStream = new StreamWriter(new FileStream(TSmodel.GetInfo().ModelPath + constants.ERROR_LOG_FILE_NAME,
          FileMode.Append, FileAccess.Write));
        errorStream.WriteLine(localization.GetText(constants.NOFILE));
        errorStream.Close();
        allOk.allDone = false;
        return;
      }

      #region Filename format definition
      DateTime dt = DateTime.Now;
      string[] tmp_split = pathArray[pathArray.Length - 1].Split('.');
      string rootFileName = "";
      string fileExtension = "";

      // With exactly one dot the part after it is kept as the extension, with "points." falling
      // back to CSV; with no dot or several dots only the first part is kept and CSV is used, so
      // "a.b.c" becomes "a" + CSV extension.
      if (tmp_split.Length == 2)
      {
        rootFileName = tmp_split[0];
        if (tmp_split[1] != "")
          fileExtension = constants.DOT_CHARACTER + tmp_split[1];
        else
          fileExtension = constants.CSV_FILE_EXTENSION;
      }
      else
      {
        rootFileName = tmp_split[0];
        fileExtension = constants.CSV_FILE_EXTENSION;
      }

      int day = dt.Day, month = dt.Month, year = dt.Year, hour = dt.Hour, minute = dt.Minute;
      string zeroHour = "", zeroMin = "", zeroDay = "", zeroMonth = "";
      // Each number under 10 gets a leading zero, so hour 9 and minute 7 give the time stamp
      // "0907" and month 3, day 5 end the date stamp with "0305".
      if (minute <= 9) zeroHour = "0";
      if (hour <= 9) zeroMin = "0";
      if (day <= 9) zeroDay = "0";
      if (month <= 9) zeroMonth = "0";

      string timeStamp = zeroMin + hour.ToString() + zeroHour + minute.ToString();
      string dateStamp = year.ToString() + zeroMonth + month.ToString() + zeroDay + day.ToString();

      string stringSeparator = "";
      GetSeparatorSign(ref stringSeparator, signSeparatorIndex);

      // The date stamp comes before the time stamp, each preceded by the chosen separator, so
      // "points.txt" with both, underline, gives points_<date>_<time>.txt.
      if (dateCheckBox.Checked == true)
        rootFileName += stringSeparator + dateStamp;
      if (timeCheckBox.Checked == true)
        rootFileName += stringSeparator + timeStamp;

      rootFileName += fileExtension;
      #endregion


      string concatenatedPaths = "";

      // A bare file name with no folder is saved in the model folder.
      if (pathArray.Length != 1)
      {
        for (int i = 0; i < pathArray.Length - 1; i++)
        {
          var pathString = pathArray[i];
          concatenatedPaths += pathString + constants.RIGHT_BACKSLASH;
        }
      }
      else
        concatenatedPaths = tmp_modelPath + constants.RIGHT_BACKSLASH;

      concatenatedPaths += rootFileName;

      checkedUCSList = GetCheckedUCSData(controllingForm.listUCSData, exportCheckedList.CheckedItems);

      ArrayList filteredModel = new ArrayList();

      #region Selected objects
      // Both choices can add to the same list; either way only beams, contour plates and polybeams
      // are kept and sorted.
      if (selectedObject)
      {
        ModelObjectEnumerator _selectedObjects = new Tekla.Structures.Model.UI.ModelObjectSelector().GetSelectedObjects();
        GetFilteredImportRows(ref filteredModel, _selectedObjects);
      }
      #endregion Selected objects

      #region All the objects in the model
      if (allObjectSelected)
      {
        ModelObjectEnumerator allModelObjects = TSmodel.GetModelObjectSelector().GetAllObjects();
        GetFilteredImportRows(ref filteredModel, allModelObjects);
      }
      #endregion All the objects in the model

      // The full path, folder included, is searched for the Excel extension to choose between the
      // Excel writer and the text writer.
      if (concatenatedPaths.Contains(constants.EXCEL_FILE_EXTENSION))
        readWriteFile.CreateXLSFile(concatenatedPaths, filteredModel, checkedUCSList, optDecimalNumber, decimalSeparator,
          divideUnitsIndex, checkUnits, checkDecimalNumber, checkDecimalSeparator, ref allOk);
      else
        readWriteFile.CreateAndWriteToFile(concatenatedPaths, filteredModel, checkedUCSList, decimalSeparator, divideUnitsIndex,
          optDecimalNumber, checkUnits, checkDecimalNumber, checkDecimalSeparator, ref allOk);
    }



    /// <summary>
    /// Maps the dialog index to the text placed before each stamp; an index outside 0 to 3 leaves
    /// the caller's value unchanged.
    /// </summary>
    private void GetSeparatorSign(ref string stringSeparator, int signSeparatorIndex)
    {
      switch (signSeparatorIndex)
      {
        case 0: stringSeparator = "";
          break;
        case 1: stringSeparator = constants.SPACE;
          break;
        case 2: stringSeparator = constants.MINUS_SIGN;
          break;
        case 3: stringSeparator = constants.UNDERLINE;
          break;
        default:
          return;
      }
    }



    /// <summary>
    /// Adds only objects whose runtime type is exactly Beam, ContourPlate or PolyBeam, since
    /// ToString gives the full type name.
    /// </summary>
    private void GetFilteredImportRows(ref ArrayList filteredModel, ModelObjectEnumerator enumerator)
    {
      while (enumerator.MoveNext())
      {
        var model = enumerator.Current;

        if (model.ToString() == "Tekla.Structures.Model.Beam")
        {
          filteredModel.Add(model);
        }
        else
        if (model.ToString() == "Tekla.Structures.Model.ContourPlate")
        {
          filteredModel.Add(model);
        }
        else
        if (model.ToString() == "Tekla.Structures.Model.PolyBeam")
        {
          filteredModel.Add(model);
        }
      }
      IComparer myComparer = new myCompare();
      // Sorting the whole list after adding keeps the export in point-name order, including
      // objects added by an earlier call.
      filteredModel.Sort(myComparer);
    }



    /// <summary>
    /// Compares the new copy with every other beam in the model. For each identical one the user
    /// chooses: Yes deletes the existing beam, No keeps both, Cancel deletes the copy and returns
    /// false at once. Every match is logged and clears allOk.allDone whatever the answer.
    /// </summary>
    public bool HandleDuplicitiesInTheModel(ref Beam copiedBeam, ImportFileRow actualRow, string optDecimalNumber,
      ref AllOk allOk)
    {
      var allBeams = TSmodel.GetModelObjectSelector().GetAllObjectsWithType(ModelObject.ModelObjectEnum.BEAM);
      while (allBeams.MoveNext())
      {
        Beam originalBeam = allBeams.Current as Beam;
        if (originalBeam == null) continue;

        int oldModelID = originalBeam.Identifier.ID;
        int newModelID = copiedBeam.Identifier.ID;
        // The copy is already inserted and would match itself, so it is skipped by identifier.
        if (oldModelID == newModelID) continue;

        if (AreTwoBeamsIdentical(copiedBeam, originalBeam))
        {
          DialogResult message = MessageBox.Show(
            localization.GetText(constants.EXISTSIMILAR) + actualRow.cpName + localization.GetText(constants.ISBEINGCREATED),
            localization.GetText(constants.TSCREATE), MessageBoxButtons.YesNoCancel);

          string modelFileName = TSmodel.GetInfo().ModelPath;
          modelFileName += constants.ERROR_LOG_FILE_NAME;

          var tmpTimeOfDay = DateTime.Now;

          string decimalNumberField = optDecimalNumber;
          int numberOfDecimals = 2;
          // The number of decimals for the logged coordinates is 2 unless the dialog gives a
          // value.
          if (decimalNumberField != "") numberOfDecimals = int.Parse(decimalNumberField);

          // TimeOfDay prints as hours:minutes:seconds followed by a dot and a fraction; the part
          // before the dot is kept, so 14:05:09.1234567 gives 14:05:09.
          string[] dateOfModification = tmpTimeOfDay.TimeOfDay.ToString().Split('.');
          string messageInFile =
            tmpTimeOfDay.Year.ToString() + "." + tmpTimeOfDay.Month.ToString() + "." + tmpTimeOfDay.Day.ToString() + "_" +
            dateOfModification[0] + "_";

          var errorStream = new StreamWriter(new FileStream(modelFileName, FileMode.Append, FileAccess.Write));
          errorStream.WriteLine(messageInFile + "ID: " + originalBeam.Identifier.ID.ToString() + ", X: " +
                                Math.Round(originalBeam.StartPoint.X, numberOfDecimals).ToString() + ", Y: " +
                                Math.Round(originalBeam.StartPoint.Y, numberOfDecimals).ToString() + ", Z: " +
                                Math.Round(originalBeam.StartPoint.Z, numberOfDecimals).ToString() + ", UDA: " +
                                actualRow.cpName + " replaced ");

          errorStream.Close();
          allOk.allDone = false;

          if (message == DialogResult.Yes)
          {
            originalBeam.Delete();
          }
          else if (message == DialogResult.Cancel)
          {
            copiedBeam.Delete();
            return false;
          }
          // After Yes or No the scan goes on, so several identical beams can each be reported.
          continue;
        }
      }
      return true;
    }



    /// <summary>
    /// Returns true only when another beam has the same point-name property and a start point at a
    /// nonzero distance; same name at the same spot, or the copy itself, does not count.
    /// </summary>
    public bool IsAnotherObjectWithTheSameNameInTheModel(string cpName, Beam originalBeam)
    {
      var allBeams = TSmodel.GetModelObjectSelector().GetAllObjectsWithType(ModelObject.ModelObjectEnum.BEAM);

      while (allBeams.MoveNext())
      {
        Beam tmpFoundBeam = allBeams.Current as Beam;
        if (tmpFoundBeam == null) continue;
        string beamName = "";

        tmpFoundBeam.GetUserProperty(constants.USER_COORDINATE_NAME_UDA, ref beamName);
        if (cpName != beamName) continue;
        if (originalBeam.Identifier.ID == tmpFoundBeam.Identifier.ID) continue;
        var distance = Distance.PointToPoint(originalBeam.StartPoint, tmpFoundBeam.StartPoint);
        if (pelnovel.Compare.NE(distance, 0)) return true;
      }

      return false;
    }



    /// <summary>
    /// Inserts a vertical beam from the point upward by the marker height in the current plane's Z,
    /// with the copy's position settings, to draw attention to a clashing name.
    /// </summary>
    public void AddMarkingObject(Point startPoint, Position position)
    {
      Point pt1 = new Point(startPoint.X, startPoint.Y, startPoint.Z + constants.MARKING_OBJECT_HEIGHT);

      Beam markingBeam = new Beam(startPoint, pt1);
      markingBeam.Profile.ProfileString = constants.MARKING_OBJECT_PROFILE;
      markingBeam.Class = constants.MARKING_OBJECT_CLASS;
      markingBeam.Position = position;

      markingBeam.Insert();
    }



    /// <summary>
    /// All copies are registered once, then the plane is begun for each of the first
    /// NO_OF_POSITIONS_TO_UDA UCSs in turn, and each copy's start point is read and stored per UCS.
    /// </summary>
    public void WritePositionsTowardsUCSIntoUDA(ref List<Beam> listOfCopies, List<UCSData> listUCSData)
    {
      SetPlane setPlane = new SetPlane(TSmodel);
      int i = 0;
      while (i < listOfCopies.Count)
      {
        setPlane.AddModelObjects(new ModelObject[]{listOfCopies[i]});
        i = i + 1;
      }
      for (int x = 0; x < listUCSData.Count; x++)
      {
        if (x >= constants.NO_OF_POSITIONS_TO_UDA)
          break;
        int ucsOrder = x + 1;
        string UCS_ID_this;
        UCSData ucsTemp = listUCSData[x];
        // UCS order is 1-based in the property names, so the first UCS writes under the prefix
        // plus "1".
        UCS_ID_this = constants.USER_COORDINATE_WITH_UCS_NAME + ucsOrder;
        setPlane.Begin(listUCSData[x].origin, listUCSData[x].vectorX, listUCSData[x].vectorY);
        for (int b = 0; b < listOfCopies.Count; b++)
        {
          listOfCopies[b].SetUserProperty(UCS_ID_this + constants.POSITION_COMMENT_PROPERTY_NAME, ucsTemp.UCS_X_comment);
          // Coordinates are rounded to 4 decimals with midpoints away from zero, so 1500.123456 is
          // written as "1500.1235".
          listOfCopies[b].SetUserProperty(UCS_ID_this + constants.POSITION_TOWARDS_X_PROPERTY_NAME,
            Math.Round(listOfCopies[b].StartPoint.X, 4, MidpointRounding.AwayFromZero).ToString());
          listOfCopies[b].SetUserProperty(UCS_ID_this + constants.POSITION_TOWARDS_Y_PROPERTY_NAME,
            Math.Round(listOfCopies[b].StartPoint.Y, 4, MidpointRounding.AwayFromZero).ToString());
          listOfCopies[b].SetUserProperty(UCS_ID_this + constants.POSITION_TOWARDS_Z_PROPERTY_NAME,
            Math.Round(listOfCopies[b].StartPoint.Z, 4, MidpointRounding.AwayFromZero).ToString());
        }
        setPlane.End();
      }

      setPlane.RemoveAllModelObjects();
    }



    /// <summary>
    /// Sets the given plane and returns the one it replaced, so callers pair two calls to restore
    /// the user's plane; a new TransformationPlane is the global one.
    /// </summary>
    public TransformationPlane ChangeToCoord(TransformationPlane newPlane)
    {
      var planeHandler = TSmodel.GetWorkPlaneHandler();
      var retPlane = planeHandler.GetCurrentTransformationPlane();
      planeHandler.SetCurrentTransformationPlane(newPlane);
      return retPlane;
    }



    /// <summary>
    /// Appends the model's UCS components to the given list in the global plane; if none sits on
    /// the global origin and axes, a synthetic global entry is put at index 0.
    /// </summary>
    public void SelectAllUCS(ref List<UCSData> listUCSData)
    {
      TransformationPlane oldWorkingPlane = ChangeToCoord(new TransformationPlane());

      bool ucsInGlobal = false;

      var modelObEnumerator = TSmodel.GetModelObjectSelector().GetAllObjectsWithType(ModelObject.ModelObjectEnum.CUSTOM_PART);

      while (modelObEnumerator.MoveNext())
      {
        var cp = modelObEnumerator.Current as CustomPart;
        // Only custom parts named as UCS components are read; any other custom part is ignored.
        if (cp.Name != constants.USER_COORDINATE_NAME) continue;
        UCSData listUserUCStmp = GetUCSData(cp);
        listUCSData.Add(listUserUCStmp);
        if (ucsInGlobal == false && IsUCSInGlobal(listUserUCStmp) == true)
          ucsInGlobal = true;
      }

      if (ucsInGlobal != true)
      {
        UCSData globalUcsData = GetGlobalUCSData();
        // This synthetic entry carries the symbolic global ID that CreateGlobalUCSIfNeeded later
        // turns into a real component.
        listUCSData.Insert(0, globalUcsData);
      }

      ChangeToCoord(oldWorkingPlane);
    }



    public bool IsUCSInGlobal(UCSData listUCSData)
    {
      // The origin must be at 0,0,0 within pelnovel.Compare.EQ, and both axes must be parallel to
      // global X and Y.
      bool originInGlobal = pelnovel.Compare.EQ(Distance.PointToPoint(listUCSData.origin, new Point(0, 0, 0)), 0);
      if (originInGlobal == true
          && Parallel.VectorToVector(listUCSData.vectorX, new Vector(1000, 0, 0)) == true
          && Parallel.VectorToVector(listUCSData.vectorY, new Vector(0, 1000, 0)) == true)
        return true;
      return false;
    }


    public UCSData GetGlobalUCSData()
    {
      return new UCSData()
      {
        origin = new Point(0, 0, 0),
        vectorX = new Vector(1000, 0, 0),
        vectorY = new Vector(0, 1000, 0),
        UCS_X_comment = constants.GLOBAL_UCS_NAME,
        UCS_ID = constants.GLOBAL_UCS_SYMBOLIC_ID
      };
    }


    /// <summary>
    /// Builds UCS data from the custom part's child beams: the X beam gives origin, X axis, its
    /// identifier and comment, and the Y beam gives the Y axis. A null part, or one with no
    /// children, gives default data with no ID.
    /// </summary>
    public UCSData GetUCSData(CustomPart cp)
    {
      UCSData returnedUcsData = new UCSData();
      /// Study all modelObjects for each CP
      if (cp != null)
      {
        var allCP = cp.GetChildren();
        while (allCP != null && allCP.MoveNext())
        {
          returnedUcsData.UCS_ID = cp.Identifier.ID;
          Beam beam = null;

          ModelObject separateObjects = allCP.Current;
          // A child can be a plain beam or a boolean part whose operative part is a beam; children
          // of any other kind are skipped.
          if (separateObjects.ToString() == "Tekla.Structures.Model.Beam")
            beam = separateObjects as Beam;
          else
          if (separateObjects.ToString() == constants.BOOLEAN_PART)
          {
            var boolBeam = separateObjects as BooleanPart;
            if (boolBeam.OperativePart.ToString() == "Tekla.Structures.Model.Beam")
              beam = boolBeam.OperativePart as Beam;
          }
          if (beam == null) continue;

          /// Find CP with name Coordinate X and fill ucs data
          if (beam.Name == constants.USER_COORDINATE_X_NAME)
          {
            returnedUcsData.origin = new Point(beam.StartPoint);
            returnedUcsData.vectorX = new Vector(beam.EndPoint - beam.StartPoint);
            returnedUcsData.UCS_X_ID = beam.Identifier.ID;
            beam.GetUserProperty(constants.USER_COORDINATE_X_NAME_USER_PROPERTY, ref returnedUcsData.UCS_X_comment);
          }
          else if (beam.Name == constants.USER_COORDINATE_Y_NAME)
          {
            returnedUcsData.vectorY = new Vector(beam.EndPoint - beam.StartPoint);
          }
        }
      }

      return returnedUcsData;
    }


    /// <summary>
    /// Saving the model
    /// </summary>
    public void ModelCommitChanges()
    {
      TSmodel.CommitChanges();
    }



    /// <summary>
    /// <para>Detects whether two beams are similar in location, properties and offset</para>
    /// </summary>
    public bool AreTwoBeamsIdentical(Beam b1, Beam b2)
    {
      if (pelnovel.Compare.EQ(Distance.PointToPoint(b1.StartPoint, b2.StartPoint), 0)
          && pelnovel.Compare.EQ(Distance.PointToPoint(b1.EndPoint, b2.EndPoint), 0)
          && (b1.Profile.ProfileString == b2.Profile.ProfileString)

          && (b1.Position.Depth == b2.Position.Depth) && (b1.Position.Plane == b2.Position.Plane)
          && (b1.Position.Rotation == b2.Position.Rotation)
          && pelnovel.Compare.EQ(b1.Position.DepthOffset, b2.Position.DepthOffset)
          && pelnovel.Compare.EQ(b1.Position.PlaneOffset, b2.Position.PlaneOffset)
          && pelnovel.Compare.EQ(b1.Position.RotationOffset, b2.Position.RotationOffset)

          && pelnovel.Compare.EQ(b1.StartPointOffset.Dx, b2.StartPointOffset.Dx)
          && pelnovel.Compare.EQ(b1.StartPointOffset.Dy, b2.StartPointOffset.Dy)
          && pelnovel.Compare.EQ(b1.StartPointOffset.Dz, b2.StartPointOffset.Dz)

          && pelnovel.Compare.EQ(b1.EndPointOffset.Dx, b2.EndPointOffset.Dx)
          && pelnovel.Compare.EQ(b1.EndPointOffset.Dy, b2.EndPointOffset.Dy)
         && pelnovel.Compare.EQ(b1.EndPointOffset.Dz, b2.EndPointOffset.Dz)) return true;

      return false;
    }



    /// <summary>
    /// Appends, without clearing the list first, every exact Beam whose name equals the given one.
    /// </summary>
    public void GetObjectsWithCPBall(ref List<Beam> beamWithBallText, ModelObjectEnumerator MOE, string cpBallName)
    {
      while (MOE.MoveNext())
      {
        ModelObject modelObject = MOE.Current;
        if (modelObject.ToString() != "Tekla.Structures.Model.Beam") continue;
        Beam tmpBeam = modelObject as Beam;
        if (tmpBeam.Name != cpBallName) continue;
        beamWithBallText.Add(tmpBeam);
      }
    }



    /// <summary>
    /// Sorts parts ascending by their point-name property using String.Compare, which is
    /// culture-aware.
    /// </summary>
    public class myCompare : IComparer
    {
      int IComparer.Compare(object x, object y)
      {
        Part part1 = x as Part;
        Part part2 = y as Part;
        string val1 = "";
        part1.GetUserProperty(constants.USER_COORDINATE_NAME_UDA, ref val1);
        string val2 = "";
        part2.GetUserProperty(constants.USER_COORDINATE_NAME_UDA, ref val2);
        if ((String.Compare(val1, val2) > 0))
        {
          return (1);
        }
        else if ((String.Compare(val1, val2) == 0))
        {
          return (0);
        }

        return (-1);
      }
    }
  }
}
