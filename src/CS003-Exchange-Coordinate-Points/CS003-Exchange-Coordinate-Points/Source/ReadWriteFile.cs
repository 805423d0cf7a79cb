/*
 * Moves points between point files and the model's parts. Reading turns a file into cell rows,
 * either text lines split on the separators or the used cells of an Excel sheet, and
 * GetImportFileRows keeps the wanted rows and parses them into ImportFileRow objects. Writing
 * builds rows in GetExportRows, taking positions by making each UCS the work plane through
 * SetPlane, then joins them with a tab or CSV_SEPARATOR or puts them in a new workbook. An error
 * shows a message box, is appended to the model's error log and clears allOk.allDone; the work
 * then goes on.
 */
namespace CS_Exchange_Coordinate_Points_m003
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Linq;
  using System.Windows.Forms;
  using Tekla.Structures.Model;
  using Tekla.Structures.Geometry3d;
  using pelnovel;
  using Excel = Microsoft.Office.Interop.Excel;

  /// <summary>
  /// <para>Reads and writes the point files. Text, CSV and Excel files share one format: row 1 a header, then one point a
  /// row: ID_no, CP name, the eight UDAs, then X, Y, Z towards each exported UCS.</para>
  /// </summary>
  public class ReadWriteFile
  {
    /// <summary>
    /// This order fixes both the header and which cells become uda1 to uda8: zero-based columns 2
    /// to 9, after ID_no and the CP name.
    /// </summary>
    private static readonly string[] UDA_NAMES =
    {
      constants.USER_COORDINATE_X_UDA, constants.USER_COORDINATE_Y_UDA, constants.USER_COORDINATE_Z_WUD,
      constants.USER_COORDINATE_WUD_P, constants.USER_COORDINATE_WUD_Q, constants.USER_COORDINATE_WUD_L,
      constants.USER_COORDINATE_WUD_S, constants.USER_COORDINATE_WUD_H
    };
    /// <summary>
    /// Zero-based index of the X cell, after ID_no, the CP name and NO_OF_USES_IN_EXCEL UDA
    /// columns. Import reads only this first X, Y, Z triple, so a file exported towards several
    /// UCSs is read at the first one.
    /// </summary>
    private static readonly int FIRST_COORDINATE_COLUMN = 2 + constants.NO_OF_USES_IN_EXCEL;

    private Tekla.Structures.Model.Model TSmodel;
    private CSLocalization localization;


    public ReadWriteFile(Tekla.Structures.Model.Model model, CSLocalization localization)
    {
      TSmodel = model;
      this.localization = localization;
    }


    public List<ImportFileRow> ImportTextFile(string modelPath, ref AllOk allOk, string importFileName, int startRow, int endRow,
      char[] separators)
    {
      if (!File.Exists(importFileName))
        return ReportMissingFile(modelPath, ref allOk);

      List<string[]> rows = File.ReadAllLines(importFileName).Select(line => line.Split(separators)).ToList();
      return GetImportFileRows(rows, constants.FIRST_TEXT_ROW_NO, startRow, endRow, importFileName, modelPath, ref allOk);
    }


    public List<ImportFileRow> ImportExcelFile(string importFileName, string importFileSheet, int startRow, int endRow,
      string modelPath, ref AllOk allOk)
    {
      if (!File.Exists(importFileName))
        return ReportMissingFile(modelPath, ref allOk);

      Excel.Application excelApp = new Excel.Application();
      excelApp.Visible = false;
      Excel.Workbook workbook = null;
      List<string[]> rows = new List<string[]>();
      try
      {
        workbook = excelApp.Workbooks.Open(importFileName);
        Excel.Worksheet sheet = (Excel.Worksheet)workbook.Sheets[importFileSheet];
        // The whole used height and width are copied to strings first, so GetImportFileRows treats
        // Excel and text files alike.
        int rowCount = sheet.UsedRange.Rows.Count;
        int columnCount = sheet.UsedRange.Columns.Count;
        for (int row = 1; row <= rowCount; row++)
        {
          string[] cells = new string[columnCount];
          for (int column = 1; column <= columnCount; column++)
            cells[column - 1] = Convert.ToString(((Excel.Range)sheet.Cells[row, column]).Value2, CultureInfo.InvariantCulture);
          rows.Add(cells);
        }
      }
      finally
      {
        // Also runs when the sheet name is not found or a read throws, so the file is released
        // before the exception leaves.
        if (workbook != null)
          workbook.Close(false);
        excelApp.Quit();
      }

      return GetImportFileRows(rows, constants.FIRST_EXCEL_ROW_NO, startRow, endRow, importFileName, modelPath, ref allOk);
    }


    /// <summary>
    /// <para>The rows from startRow to endRow (IMPORT_ROW_NOT_SET: from the first data row, to the last row); a row too short
    /// or with a coordinate that is no number is reported and left out</para>
    /// </summary>
    private List<ImportFileRow> GetImportFileRows(List<string[]> rows, int firstDataRow, int startRow, int endRow,
      string importFileName, string modelPath, ref AllOk allOk)
    {
      List<ImportFileRow> importFileRowList = new List<ImportFileRow>();
      // Example: 50 rows with endRow 100 stop at row 50, and IMPORT_ROW_NOT_SET also reads all 50.
      int lastRow = endRow == constants.IMPORT_ROW_NOT_SET ? rows.Count : Math.Min(endRow, rows.Count);

      // Row numbers count from 1 as in the file. Starting no earlier than firstDataRow keeps the
      // header out: startRow 1 with firstDataRow 2 begins at 2. A startRow past lastRow gives an
      // empty list.
      for (int rowNo = Math.Max(startRow, firstDataRow); rowNo <= lastRow; rowNo++)
      {
        string[] cells = rows[rowNo - 1];
        // Rows with only blank cells are left out without a report.
        if (cells.All(cell => cell.Trim() == "")) continue;

        double[] coordinates = new double[3];
        // wrongColumn stays 0 while the row is good; otherwise it holds the 1-based number of the
        // first bad column for the message. An X at zero-based index c reports column c + 1, and Y
        // and Z are then not tried.
        int wrongColumn = 0;
        for (int i = 0; i < 3 && wrongColumn == 0; i++)
        {
          int column = FIRST_COORDINATE_COLUMN + i;
          // A comma becomes a point, so "12,5" reads as 12.5; a row too short to hold the column
          // counts as bad.
          if (cells.Length <= column || !double.TryParse(cells[column].Replace(',', '.'), NumberStyles.Float,
                CultureInfo.InvariantCulture, out coordinates[i]))
            wrongColumn = column + 1;
        }
        if (wrongColumn != 0)
        {
          ReportError(modelPath, ref allOk, localization.GetText(constants.WRONGFILE) + localization.GetText(constants.LINE) +
            rowNo.ToString() + localization.GetText(constants.COLUMN) + wrongColumn.ToString() + Environment.NewLine +
            localization.GetText(constants.FILE) + importFileName);
          continue;
        }

        // ID_no in column 0 is not read; the CP name and the UDAs are kept as text.
        importFileRowList.Add(new ImportFileRow()
        {
          cpName = cells[1],
          origin = new Point(coordinates[0], coordinates[1], coordinates[2]),
          uda1 = cells[2], uda2 = cells[3], uda3 = cells[4], uda4 = cells[5],
          uda5 = cells[6], uda6 = cells[7], uda7 = cells[8], uda8 = cells[9]
        });
      }
      return importFileRowList;
    }


    private List<ImportFileRow> ReportMissingFile(string modelPath, ref AllOk allOk)
    {
      ReportError(modelPath, ref allOk, localization.GetText(constants.NOFILE));
      return new List<ImportFileRow>();
    }


    private void ReportError(string modelPath, ref AllOk allOk, string message)
    {
      MessageBox.Show(message);
      // The log name is joined straight onto modelPath; FileMode.Append creates the log when it is
      // missing and adds to its end otherwise.
      var errorStream = new StreamWriter(new FileStream(modelPath + constants.ERROR_LOG_FILE_NAME, FileMode.Append, FileAccess.Write));
      errorStream.WriteLine(message);
      errorStream.Close();
      allOk.allDone = false;
    }


    /// <summary>
    /// <para>Millimetres per file unit: mm, cm, m, inch</para>
    /// </summary>
    public void GetDivideNumber(ref double part_of_a_meter, int divideUnitsIndex)
    {
      // Example: 2500 mm with index 2 (m) becomes 2.5; an index outside 0 to 3 leaves the value
      // the caller set.
      switch (divideUnitsIndex)
      {
        case 0: part_of_a_meter = 1;
          break;
        case 1: part_of_a_meter = 10;
          break;
        case 2: part_of_a_meter = 1000;
          break;
        case 3: part_of_a_meter = constants.INCH;
          break;
      }
    }


    /// <summary>
    /// <para>Writes the objects to a .csv file (CSV_SEPARATOR) or a .txt file (tabs)</para>
    /// </summary>
    public void CreateAndWriteToFile(string fileName, ArrayList filteredModel, List<UCSData> checkedUCSList, int decimalSeparator,
      int divideUnitsIndex, string optDecimalNumber, bool checkUnits, bool checkDecimalNumber, bool checkDecimalSeparator,
      ref AllOk allOk)
    {
      // Any name not ending in TEXT_FILE_EXTENSION gets CSV_SEPARATOR; cells are not quoted, so a
      // UDA holding the separator splits into two columns.
      string separator = fileName.EndsWith(constants.TEXT_FILE_EXTENSION) ? "\t" : constants.CSV_SEPARATOR;
      List<string[]> rows = GetExportRows(filteredModel, checkedUCSList, optDecimalNumber, decimalSeparator, divideUnitsIndex,
        checkUnits, checkDecimalNumber, checkDecimalSeparator);
      File.WriteAllLines(fileName, rows.Select(row => string.Join(separator, row)));
    }


    /// <summary>
    /// <para>Writes the objects to an Excel file</para>
    /// </summary>
    public void CreateXLSFile(string fileName, ArrayList filteredModel, List<UCSData> checkedUCSList, string optDecimalNumber,
      int decimalSeparator, int divideUnitsIndex, bool checkUnits, bool checkDecimalNumber, bool checkDecimalSeparator,
      ref AllOk allOk)
    {
      List<string[]> rows = GetExportRows(filteredModel, checkedUCSList, optDecimalNumber, decimalSeparator, divideUnitsIndex,
        checkUnits, checkDecimalNumber, checkDecimalSeparator);

      Excel.Application excelApp = new Excel.Application();
      excelApp.Visible = false;
      // With alerts off, SaveAs may replace an existing file.
      excelApp.DisplayAlerts = false;
      Excel.Workbook workbook = excelApp.Workbooks.Add();
      try
      {
        Excel.Worksheet sheet = (Excel.Worksheet)workbook.Sheets[1];
        for (int row = 0; row < rows.Count; row++)
          for (int column = 0; column < rows[row].Length; column++)
            ((Excel.Range)sheet.Cells[row + 1, column + 1]).Value2 = rows[row][column];
        workbook.SaveAs(fileName);
      }
      finally
      {
        // Also runs when SaveAs throws, so the workbook is closed unsaved.
        workbook.Close(false);
        excelApp.Quit();
      }
    }


    /// <summary>
    /// <para>The header and, for each object, its ID_no, CP name, UDAs and its position towards each UCS</para>
    /// </summary>
    private List<string[]> GetExportRows(ArrayList filteredModel, List<UCSData> checkedUCSList, string optDecimalNumber,
      int decimalSeparator, int divideUnitsIndex, bool checkUnits, bool checkDecimalNumber, bool checkDecimalSeparator)
    {
      List<string> header = new List<string>() { constants.ID_NO_STRING, constants.USER_COORDINATE_NAME_UDA };
      header.AddRange(UDA_NAMES);
      foreach (UCSData ucs in checkedUCSList)
        header.AddRange(new[] { "X", "Y", "Z" }.Select(axis => ucs.GetFullName() + constants.UNDERSCORE + axis));
      List<string[]> rows = new List<string[]>() { header.ToArray() };

      // Stays 1 when units are unchecked, so values are written in model millimetres.
      double part_of_a_meter = 1;
      if (checkUnits)
        GetDivideNumber(ref part_of_a_meter, divideUnitsIndex);
      // Example: optDecimalNumber "2" gives "F2", which writes 1234.567 as 1234.57.
      string format = checkDecimalNumber ? "F" + optDecimalNumber : constants.ROUNDINGSTRING;

      List<Point>[] positions = GetPositionsTowardsUCSs(filteredModel, checkedUCSList);
      for (int i = 0; i < filteredModel.Count; i++)
      {
        Part part = (Part)filteredModel[i];
        // ID_no is the 1-based place in filteredModel, not a model id.
        List<string> row = new List<string>() { (i + 1).ToString() };
        // The CP name UDA comes first, then the eight in UDA_NAMES, matching the header.
        foreach (string uda in new[] { constants.USER_COORDINATE_NAME_UDA }.Concat(UDA_NAMES))
        {
          string value = "";
          part.GetUserProperty(uda, ref value);
          row.Add(value);
        }
        foreach (Point position in positions[i])
          foreach (double coordinate in new[] { position.X, position.Y, position.Z })
          {
            string number = (coordinate / part_of_a_meter).ToString(format, CultureInfo.InvariantCulture);
            // Invariant formatting gives a point; it becomes a comma only when the box is checked
            // and the second separator entry (index 1) is chosen.
            row.Add(checkDecimalSeparator && decimalSeparator == 1 ? number.Replace(".", ",") : number);
          }
        rows.Add(row.ToArray());
      }
      return rows;
    }


    /// <summary>
    /// <para>Each object's position (a beam's start point, a plate's or polybeam's first contour point) towards each UCS</para>
    /// </summary>
    private List<Point>[] GetPositionsTowardsUCSs(ArrayList filteredModel, List<UCSData> checkedUCSList)
    {
      List<Point>[] positions = filteredModel.Cast<object>().Select(part => new List<Point>()).ToArray();
      SetPlane setPlane = new SetPlane(TSmodel);
      // Registered objects are selected again after each plane change, so StartPoint and Contour
      // are read in the current UCS.
      setPlane.AddModelObjects(filteredModel.Cast<ModelObject>());
      foreach (UCSData ucs in checkedUCSList)
      {
        // Each UCS is read in the plane that was current before this loop, since End below returns
        // to that plane before the next Begin.
        setPlane.Begin(ucs.origin, ucs.vectorX, ucs.vectorY);
        for (int i = 0; i < filteredModel.Count; i++)
        {
          object part = filteredModel[i];
          if (part is Beam)
            positions[i].Add(new Point(((Beam)part).StartPoint));
          else
            positions[i].Add(new Point((Point)(part is PolyBeam ? ((PolyBeam)part).Contour : ((ContourPlate)part).Contour).ContourPoints[0]));
        }
        setPlane.End();
      }
      // After the last End the work plane is the starting one again; the objects are then dropped
      // from the SetPlane.
      setPlane.RemoveAllModelObjects();
      return positions;
    }
  }
}
