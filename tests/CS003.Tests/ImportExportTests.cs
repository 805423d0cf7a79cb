/*
 * Drives the program's imports and exports through its window on a model folder under the temp
 * directory. The constructor clears the model and starts a timer that answers modal forms. Open
 * inserts and selects a template beam. WriteFile writes point rows in the three formats, and
 * Import or the export button runs the job. Tests read the resulting beams back through Points and
 * their user properties, comparing coordinates to six decimals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using CS_Exchange_Coordinate_Points_m003;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Xunit;
using Model = Tekla.Structures.Model.Model;

/// <summary>The program's jobs through Form1 and ImportExport on the stand-in model; message boxes are answered by a timer.</summary>
public class ImportExportTests : IDisposable
{
    private static readonly string modelPath = Path.Combine(Path.GetTempPath(), "cs003-tests", "model");
    /// <summary>
    /// Joined by plain concatenation, not Path.Combine, so the constant's own text decides whether
    /// the log lands inside the model folder or beside it.
    /// </summary>
    private static readonly string errorLog = modelPath + constants.ERROR_LOG_FILE_NAME;
    private readonly Model model = new Model();
    /// <summary>
    /// A Windows Forms timer ticks on the UI thread. Its ticks can still arrive while a modal form
    /// runs its own message loop, which is what lets the handler below close it.
    /// </summary>
    private readonly Timer answerer = new Timer { Interval = 50 };
    private readonly Form1 form;
    /// <summary>
    /// The reply given to each modal form; tests that check replacing an identical beam change it
    /// before the second import.
    /// </summary>
    private DialogResult answer = DialogResult.OK;
    /// <summary>
    /// Counts every modal form closed by the timer; tests assert it to prove how many questions
    /// were asked.
    /// </summary>
    private int answered;
    private string[] checkedUCSs;

    public ImportExportTests()
    {
        // Deletes the whole cs003-tests folder, including any earlier exports folder, before
        // recreating the model folder.
        if (Directory.Exists(Path.GetDirectoryName(modelPath)))
            Directory.Delete(Path.GetDirectoryName(modelPath), true);
        Directory.CreateDirectory(modelPath);
        Environment.SetEnvironmentVariable("TEKLA_MODEL_PATH", modelPath);
        model.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane());
        // Removes every beam and every top-level object, so the Single() calls and counts in the
        // tests see only what the test itself inserts.
        foreach (ModelObject modelObject in All(ModelObject.ModelObjectEnum.BEAM).Concat(All(null)))
            modelObject.Delete();
        answerer.Tick += (sender, e) =>
        {
            // ToList copies the open forms first, because setting DialogResult closes a form and
            // would change Application.OpenForms during the loop.
            foreach (Form modal in Application.OpenForms.Cast<Form>().Where(open => open.Modal).ToList())
            {
                modal.DialogResult = answer;
                answered++;
            }
        };
        answerer.Start();
        // Created after the timer starts, so any question the form asks while loading is answered
        // too.
        form = new Form1();
    }

    public void Dispose()
    {
        answerer.Dispose();
        form.Dispose();
    }

    /// <summary>The objects of the type, or without one all the top-level objects.</summary>
    private List<ModelObject> All(ModelObject.ModelObjectEnum? type)
    {
        var found = new List<ModelObject>();
        ModelObjectEnumerator enumerator = type == null ? model.GetModelObjectSelector().GetAllObjects()
            : model.GetModelObjectSelector().GetAllObjectsWithType(type.Value);
        while (enumerator.MoveNext())
            found.Add(enumerator.Current);
        return found;
    }

    /// <summary>
    /// Points are beams carrying a coordinate name; the template and any other unnamed beam give ""
    /// from UDA and are left out.
    /// </summary>
    private List<Beam> Points() => All(ModelObject.ModelObjectEnum.BEAM).Cast<Beam>().Where(beam => UDA(beam, constants.USER_COORDINATE_NAME_UDA) != "").ToList();

    private static string UDA(ModelObject modelObject, string name)
    {
        string value = "";
        modelObject.GetUserProperty(name, ref value);
        return value;
    }

    /// <summary>
    /// Searches nested controls too; a name with no control throws on [0].
    /// </summary>
    private T Get<T>(string name) where T : Control => (T)form.Controls.Find(name, true)[0];

    /// <summary>A UCS "Floor" at (1000, 0, 0) with its X axis along global Y: a local point (x, y, z) is global (1000 - y, x, z).</summary>
    private static void InsertFloorUCS()
    {
        var input = new ComponentInput();
        input.AddOneInputPosition(new Point(1000, 0, 0));
        input.AddOneInputPosition(new Point(1000, 1000, 0));
        var component = new Component { Name = constants.USER_COORDINATE_NAME };
        component.SetComponentInput(input);
        component.SetAttribute(constants.USER_COORDINATE_REFERS_TO_UCS, "Floor");
        component.Insert();
    }

    /// <summary>Shows the window and takes a new beam as the template; imports and exports check the UCSs so named.</summary>
    private void Open(params string[] ucsNames)
    {
        // Stored for CheckUCSs, which every Import call and export runs. With no names given, no
        // UCS is checked.
        checkedUCSs = ucsNames;
        var template = new Beam(new Point(0, 0, 0), new Point(0, 0, 500)) { Name = "COLUMN" };
        template.Profile.ProfileString = "HEA200";
        template.Insert();
        new Tekla.Structures.Model.UI.ModelObjectSelector().Select(new ArrayList { template });
        form.Show();
        Get<Button>("templateButton").PerformClick();
    }

    private void CheckUCSs()
    {
        foreach (string list in new[] { "importCheckedListBox", "exportCheckedListBox" })
        {
            CheckedListBox checkedList = Get<CheckedListBox>(list);
            for (int i = 0; i < checkedList.Items.Count; i++)
                checkedList.SetItemChecked(i, checkedUCSs.Any(name => checkedList.Items[i].ToString().StartsWith(name)));
        }
    }

    /// <summary>
    /// Thirteen cells: a number, the CP name, eight fillers "a" to "h" that the tests find again in
    /// the beams' user properties, then x, y and z in the 11th to 13th cells.
    /// </summary>
    private static string[] Row(string name, object x, object y, object z) =>
        new[] { "1", name, "a", "b", "c", "d", "e", "f", "g", "h", x.ToString(), y.ToString(), z.ToString() };

    /// <summary>Writes a header and the rows as .txt (tabs), .csv (;) or .xlsx (sheet "Points").</summary>
    private static string WriteFile(string extension, params string[][] rows)
    {
        string file = Path.Combine(modelPath, "import" + extension);
        // The header row has only two cells; data rows follow it, so the first point is file row
        // 2.
        var allRows = new[] { new[] { constants.ID_NO_STRING, "CP" } }.Concat(rows).ToList();
        if (extension != constants.EXCEL_FILE_EXTENSION)
        {
            File.WriteAllLines(file, allRows.Select(row => string.Join(extension == ".txt" ? "\t" : ";", row)));
            return file;
        }
        using (var book = new XLWorkbook())
        {
            IXLWorksheet sheet = book.AddWorksheet("Points");
            book.AddWorksheet("Other");
            for (int r = 0; r < allRows.Count; r++)
                for (int c = 0; c < allRows[r].Length; c++)
                    sheet.Cell(r + 1, c + 1).Value = allRows[r][c];
            book.SaveAs(file);
        }
        return file;
    }

    private void Import(string file, string startRow = "", string endRow = "")
    {
        Get<TextBox>("importFileTextBox").Text = file;
        Get<TextBox>("startRowTextBox").Text = startRow;
        Get<TextBox>("endRowTextBox").Text = endRow;
        CheckUCSs();
        Get<Button>("importButton").PerformClick();
    }

    private static void AssertAt(double x, double y, double z, Point point)
    {
        Assert.Equal(x, point.X, 6);
        Assert.Equal(y, point.Y, 6);
        Assert.Equal(z, point.Z, 6);
    }

    [Fact]
    public void StartAsksTheLicenceWhichRefuses()
    {
        typeof(Form1).Assembly.EntryPoint.Invoke(null, null);

        Assert.Equal(1, answered);
        Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), open => open is Form1);
    }

    [Fact]
    public void ListsShowTheModelsUCSAndGlobalUCS()
    {
        InsertFloorUCS();
        form.Show();

        // The Floor component is the model's only custom part, so its ID completes the expected
        // item; the global UCS is listed without a suffix while no such part exists.
        string[] expected = { constants.GLOBAL_UCS_NAME, "Floor_" + All(ModelObject.ModelObjectEnum.CUSTOM_PART).Single().Identifier.ID };
        Assert.Equal(expected, Get<CheckedListBox>("importCheckedListBox").Items.Cast<string>());
        Assert.Equal(expected, Get<CheckedListBox>("exportCheckedListBox").Items.Cast<string>());
    }

    [Fact]
    public void TemplateIsTheBeamSelectedInTheModel()
    {
        Open();

        Assert.Equal("HEA200", form.importExport.selectedBeam.Profile.ProfileString);
        Assert.Equal("COLUMN HEA200", Get<Label>("templateLabel").Text);
    }

    [Fact]
    public void ExcelFileFillsTheSheetBoxAndStaysFreeToWrite()
    {
        Open();
        string file = WriteFile(".xlsx", Row("P1", 0, 0, 0));
        Get<TextBox>("importFileTextBox").Text = file;

        Assert.Equal(new[] { "Points", "Other" }, Get<ComboBox>("importSheetComboBox").Items.Cast<string>());
        Assert.Equal("Points", Get<ComboBox>("importSheetComboBox").Text);
        // Opening for writing proves the program released the file after reading its sheet names.
        File.OpenWrite(file).Dispose();
        using (var edited = new XLWorkbook())
        {
            edited.AddWorksheet("Renamed");
            edited.SaveAs(file);
        }
        // The file now holds only the sheet "Renamed", so importing the still-selected "Points"
        // must fail, and the file must stay writable afterwards.
        Assert.ThrowsAny<Exception>(() => Get<Button>("importButton").PerformClick());
        File.OpenWrite(file).Dispose();
    }

    [Theory]
    [InlineData(".txt")]
    [InlineData(".csv")]
    [InlineData(".xlsx")]
    public void ImportPlacesCopiesOfTheTemplateInTheCheckedUCS(string extension)
    {
        InsertFloorUCS();
        Open("Floor");
        Get<CheckBox>("writeToUDACheckBox").Checked = true;

        // Worked example: local (100.5, 50, 10) in Floor gives global (1000 - 50, 100.5, 10) =
        // (950, 100.5, 10). The end point is 500 higher, the length of the template column.
        Import(WriteFile(extension, Row("P1", "100,5", 50, 10)));

        Beam point = Points().Single();
        AssertAt(950, 100.5, 10, point.StartPoint);
        AssertAt(950, 100.5, 510, point.EndPoint);
        Assert.Equal("HEA200", point.Profile.ProfileString);
        Assert.Equal("P1", UDA(point, constants.USER_COORDINATE_NAME_UDA));
        Assert.Equal("h", UDA(point, constants.USER_COORDINATE_WUD_H));
        Assert.Equal("Floor", UDA(point, constants.USER_COORDINATE_WITH_UCS_NAME + 1 + constants.POSITION_COMMENT_PROPERTY_NAME));
        // The separator is normalised, so the check holds whichever decimal separator the stored
        // value uses.
        Assert.Equal("100.5", UDA(point, constants.USER_COORDINATE_WITH_UCS_NAME + 1 + constants.POSITION_TOWARDS_X_PROPERTY_NAME).Replace(',', '.'));
        Assert.Equal(constants.IMPORTCOMPLETED, Get<Label>("statusLabel").Text);
    }

    [Fact]
    public void ImportIntoGlobalUCSCreatesItWhenAbsent()
    {
        Open(constants.GLOBAL_UCS_NAME);

        Import(WriteFile(".csv", Row("P1", 100, 50, 10)));

        AssertAt(100, 50, 10, Points().Single().StartPoint);
        var ucs = (CustomPart)All(ModelObject.ModelObjectEnum.CUSTOM_PART).Single();
        // After the import, the global UCS is a custom part, and its list item gains the "_ID"
        // suffix.
        Assert.Equal(new[] { constants.GLOBAL_UCS_NAME + "_" + ucs.Identifier.ID }, Get<CheckedListBox>("importCheckedListBox").Items.Cast<string>());
    }

    [Theory]
    [InlineData(".csv", false, false)]
    [InlineData(".txt", true, false)]
    [InlineData(".xlsx", false, true)]
    public void ExportedPartsReimportToTheSamePoints(string extension, bool selectedOnly, bool chosenFolder)
    {
        InsertFloorUCS();
        Open("Floor");
        // P1 lands at global (950, 100, 10) and P2 at (1000 - 30.25, -20, 0) = (969.75, -20, 0).
        Import(WriteFile(".csv", Row("P1", 100, 50, 10), Row("P2", -20, 30.25, 0)));
        List<Beam> imported = Points();
        var plate = new ContourPlate();
        plate.Contour.ContourPoints.AddRange(new[] { new Point(990, 5, 0), new Point(990, 105, 0), new Point(890, 105, 0) });
        plate.Insert();
        plate.SetUserProperty(constants.USER_COORDINATE_NAME_UDA, "P3");
        // imported[1] is P2; the plate brings the third name P3 from its own user property.
        new Tekla.Structures.Model.UI.ModelObjectSelector().Select(new ArrayList { imported[1], plate });
        Get<RadioButton>(selectedOnly ? "selectedObjectsRadioButton" : "allObjectsRadioButton").Checked = true;

        // A bare file name is expected in the model folder. The chosen folder gets a full path to
        // a file that already exists, empty, so the export must overwrite it.
        string folder = chosenFolder ? Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(modelPath), "exports")).FullName : modelPath;
        string exported = Path.Combine(folder, "points" + extension);
        if (chosenFolder)
            File.WriteAllText(exported, "");

        Get<TextBox>("exportFileTextBox").Text = chosenFolder ? exported : "points" + extension;
        CheckUCSs();
        Get<Button>("exportButton").PerformClick();
        // The imported beams are deleted before reimporting, so the reimport raises no
        // identical-beam question and the positions come only from the exported file.
        imported.ForEach(beam => beam.Delete());
        Import(exported);

        List<Beam> reimported = Points().OrderBy(beam => UDA(beam, constants.USER_COORDINATE_NAME_UDA)).ToList();
        Assert.Equal(selectedOnly ? new[] { "P2", "P3" } : new[] { "P1", "P2", "P3" }, reimported.Select(beam => UDA(beam, constants.USER_COORDINATE_NAME_UDA)));
        // Sorted by name, the second-to-last beam is P2 and the last is P3. Their unchanged global
        // positions show the export wrote coordinates local to the checked Floor UCS.
        AssertAt(1000 - 30.25, -20, 0, reimported[reimported.Count - 2].StartPoint);
        Assert.Equal("b", UDA(reimported[reimported.Count - 2], constants.USER_COORDINATE_Y_UDA));
        AssertAt(990, 5, 0, reimported.Last().StartPoint);
    }

    [Theory]
    [InlineData(DialogResult.Yes, 1, true)]
    [InlineData(DialogResult.No, 2, false)]
    [InlineData(DialogResult.Cancel, 1, false)]
    public void IdenticalBeamIsReplacedKeptOrNotCopiedAsAnswered(DialogResult reply, int beams, bool originalDeleted)
    {
        Open(constants.GLOBAL_UCS_NAME);
        string file = WriteFile(".csv", Row("P1", 100, 50, 10));
        Import(file);
        int originalID = Points().Single().Identifier.ID;
        answer = reply;

        // The same row at the same place asks once. Yes replaces the original, No keeps both,
        // Cancel places no copy; the log names P1 as replaced whatever the answer.
        Import(file);

        Assert.Equal(1, answered);
        Assert.Equal(beams, Points().Count);
        Assert.Equal(originalDeleted, Points().All(beam => beam.Identifier.ID != originalID));
        Assert.Contains("P1 replaced", File.ReadAllText(errorLog));
    }

    [Fact]
    public void CPNameStandingElsewhereGetsAMarkingObject()
    {
        Open(constants.GLOBAL_UCS_NAME);
        Import(WriteFile(".csv", Row("P1", 100, 50, 10)));

        // The name P1 is reused at (300, 50, 10), 200 away, which must leave a marking beam
        // standing MARKING_OBJECT_HEIGHT tall at the new spot.
        Import(WriteFile(".csv", Row("P1", 300, 50, 10)));

        Beam marking = All(ModelObject.ModelObjectEnum.BEAM).Cast<Beam>().Single(beam => beam.Profile.ProfileString == constants.MARKING_OBJECT_PROFILE);
        AssertAt(300, 50, 10, marking.StartPoint);
        AssertAt(300, 50, 10 + constants.MARKING_OBJECT_HEIGHT, marking.EndPoint);
    }

    [Fact]
    public void ImportTakesTheRowsFromStartToEndInTheChosenUnits()
    {
        Open(constants.GLOBAL_UCS_NAME);
        Get<CheckBox>("unitsCheckBox").Checked = true;
        Get<ComboBox>("unitsComboBox").SelectedIndex = 1;

        // Start and end row 3 count the header as row 1, so only P2 (x = 2) is read; the expected
        // 20 shows unit index 1 multiplies by 10.
        Import(WriteFile(".txt", Row("P1", 1, 0, 0), Row("P2", 2, 0, 0), Row("P3", 3, 0, 0)), "3", "3");

        AssertAt(20, 0, 0, Points().Single().StartPoint);
    }

    [Fact]
    public void ExportWritesUnitsDecimalsAndSeparator()
    {
        Open(constants.GLOBAL_UCS_NAME);
        Import(WriteFile(".csv", Row("P1", 1234.5678, 0, 0)));
        Get<RadioButton>("allObjectsRadioButton").Checked = true;
        Get<CheckBox>("unitsCheckBox").Checked = true;
        Get<ComboBox>("unitsComboBox").SelectedIndex = 2;
        Get<CheckBox>("decimalsCheckBox").Checked = true;
        Get<NumericUpDown>("decimalsNumericUpDown").Value = 3;
        Get<CheckBox>("decimalSeparatorCheckBox").Checked = true;
        Get<ComboBox>("decimalSeparatorComboBox").SelectedIndex = 1;

        Get<TextBox>("exportFileTextBox").Text = "points.csv";
        CheckUCSs();
        Get<Button>("exportButton").PerformClick();

        string[] row = File.ReadAllLines(Path.Combine(modelPath, "points.csv")).Select(line => line.Split(';')).Single(cells => cells[1] == "P1");
        // 1234.5678 under unit index 2 becomes 1.2345678, rounded to three decimals as 1.235;
        // separator index 1 writes it with a comma.
        Assert.Equal(new[] { "1,235", "0,000", "0,000" }, row.Skip(10));
    }

    [Fact]
    public void WrongRowsAndMissingFileAreReportedAndGoodRowsImported()
    {
        Open(constants.GLOBAL_UCS_NAME);

        Import(WriteFile(".csv", Row("P1", 1, 0, 0), Row("P2", 2, "x", 0), Row("P3", 3, 0, 0).Take(11).ToArray()));
        Import(Path.Combine(modelPath, "missing.csv"));

        Assert.Equal(new[] { "P1" }, Points().Select(beam => UDA(beam, constants.USER_COORDINATE_NAME_UDA)));
        // Three questions across the two imports: the rejected rows and the missing file are all
        // reported, while P1 is still placed.
        Assert.Equal(3, answered);
        string log = File.ReadAllText(errorLog);
        Assert.Contains(constants.WRONGFILE + constants.LINE + "3" + constants.COLUMN + "12", log);
        Assert.Contains(constants.LINE + "4" + constants.COLUMN + "12", log);
        Assert.Contains(constants.NOFILE, log);
    }

    [Fact]
    public void ExportWithoutFileNameReportsNoFile()
    {
        Open(constants.GLOBAL_UCS_NAME);

        Get<TextBox>("exportFileTextBox").Text = "";
        Get<Button>("exportButton").PerformClick();

        // An empty export name is rejected with one message before anything is written.
        Assert.Equal(1, answered);
        Assert.Contains(constants.NOFILE, File.ReadAllText(errorLog));
    }
}
