/*
 * Holds the fixed values shared by a tool that moves coordinate points between a spreadsheet or
 * text file and a model, where the tool creates coordinate systems and marking objects. These
 * values cover first data rows, column counts, attribute and property names, file extensions, and
 * the text of user messages. Every field is static readonly, so it is set once when the type is
 * first used and read by name elsewhere. None can be changed at run time.
 */
namespace CS_Exchange_Coordinate_Points_m003
{
    /// <summary>
    /// Every member is static, so callers read values as constants.NAME and never need an instance.
    /// </summary>
    public class constants
    {
        public static readonly int IMPORT_ROW_NOT_SET = -1; // Just to be sure this does not match any normal value in excel.
        /// <summary>
        /// Data reading starts at row 2 in both the spreadsheet and the text file, so loops that
        /// begin at these values skip the first row.
        /// </summary>
        public static readonly int FIRST_EXCEL_ROW_NO = 2;
        public static readonly int FIRST_TEXT_ROW_NO = 2;

        // If something is changed in either excel form or in the text file, this must be changed accordingly.
        public static readonly int NO_OF_USES_IN_EXCEL = 8;
        /// <summary>
        /// Must match the number of fields in one import line; a line split on SEPARATOR into a
        /// different count does not fit this layout.
        /// </summary>
        public static readonly int NO_OF_IMPORT_FILE_COLUMNS = 23;
        /// <summary>
        /// Upper bound of the UCS index appended to USER_COORDINATE_WITH_UCS_NAME, so indexes run
        /// 1, 2, 3, giving CP_UCS1 through CP_UCS3.
        /// </summary>
        public static readonly int NO_OF_POSITIONS_TO_UDA = 3;
        /// <summary>
        /// Has the same value as IMPORT_ROW_NOT_SET, but the two belong to different domains and
        /// should not be compared with each other.
        /// </summary>
        public static readonly int GLOBAL_UCS_SYMBOLIC_ID = -1;
        public static readonly double MARKING_OBJECT_HEIGHT = 1000.0;
        public static readonly string MARKING_OBJECT_PROFILE = "P1";
        public static readonly string MARKING_OBJECT_CLASS = "9";
        public static readonly string USER_COORDINATE_NAME = "CP_Name";  // Must be max 19 characters.
        public static readonly string USER_COORDINATE_X_NAME = "CP_X";
        public static readonly string USER_COORDINATE_Y_NAME = "CP_Y";
        /// <summary>
        /// UNDERSCORE and UNDERLINE hold the same one-character string.
        /// </summary>
        public static readonly string UNDERSCORE = "_";
        public static readonly string SEPARATOR = ";";
        public static readonly string SPACE = " ";
        public static readonly string ID_NO_STRING = "ID_no";       // Must stay equal to the string in header of excel.
        public static readonly string GLOBAL_UCS_NAME = "Global UCS";
        public static readonly string BOOLEAN_PART = "Tekla.Structures.Model.BooleanPart";

        // Component attributes and user defined attributes (UDAs). Must be max 19 characters, the UCS index included.
        public static readonly string USER_COORDINATE_NAME_ATTRIBUTE = "CP_NAME_ATTR";
        public static readonly string USER_COORDINATE_REFERS_TO_UCS = "comment";          // The component hands it on to CP_X ...
        public static readonly string USER_COORDINATE_X_NAME_USER_PROPERTY = "comment";   // ... under the same name.
        public static readonly string USER_COORDINATE_NAME_UDA = "CP_POINT_NAME";
        public static readonly string USER_COORDINATE_X_UDA = "CP_UDA_X";
        public static readonly string USER_COORDINATE_Y_UDA = "CP_UDA_Y";
        public static readonly string USER_COORDINATE_Z_WUD = "CP_Z_WUD";
        public static readonly string USER_COORDINATE_WUD_P = "CP_WUD_P";
        public static readonly string USER_COORDINATE_WUD_Q = "CP_WUD_Q";
        public static readonly string USER_COORDINATE_WUD_L = "CP_WUD_L";
        public static readonly string USER_COORDINATE_WUD_S = "CP_WUD_S";
        public static readonly string USER_COORDINATE_WUD_H = "CP_WUD_H";
        /// <summary>
        /// For example, index 2 gives "CP_UCS2", 7 characters, well inside the 19-character limit
        /// stated above.
        /// </summary>
        public static readonly string USER_COORDINATE_WITH_UCS_NAME = "CP_UCS";           // + UCS index 1 .. NO_OF_POSITIONS_TO_UDA
        public static readonly string POSITION_COMMENT_PROPERTY_NAME = "_NAME";
        public static readonly string POSITION_TOWARDS_X_PROPERTY_NAME = "_X";
        public static readonly string POSITION_TOWARDS_Y_PROPERTY_NAME = "_Y";
        public static readonly string POSITION_TOWARDS_Z_PROPERTY_NAME = "_Z";

        /// <summary>
        /// Each extension includes its leading dot, so it can be compared directly with the end of
        /// a file name.
        /// </summary>
        public static readonly string TEXT_FILE_EXTENSION = ".txt";
        public static readonly string CSV_FILE_EXTENSION = ".csv";
        public static readonly string EXCEL_FILE_EXTENSION = ".xlsx";
        public static readonly string DOT_CHARACTER = ".";
        /// <summary>
        /// Comes from the running platform, for example "\" on Windows.
        /// </summary>
        public static readonly string RIGHT_BACKSLASH = System.IO.Path.DirectorySeparatorChar.ToString();
        public static readonly string MINUS_SIGN = "-";
        public static readonly string UNDERLINE = "_";
        /// <summary>
        /// Starts with the directory separator, so a model path without a trailing separator still
        /// becomes a valid path, such as folder + "\CS003_ErrorLog.txt".
        /// </summary>
        public static readonly string ERROR_LOG_FILE_NAME = System.IO.Path.DirectorySeparatorChar + "CS003_ErrorLog.txt";  // Appended to the model path.

        /// <summary>
        /// Multiplying an inch value by this factor gives millimetres, for example 2 × 25.4 = 50.8.
        /// </summary>
        public static readonly double INCH = 25.4;  // millimetres

        /// <summary>
        /// Same character as SEPARATOR.
        /// </summary>
        public static readonly string CSV_SEPARATOR = ";";
        public static readonly string NOFILE = "Selected file does not exist.";
        public static readonly string EXISTSIMILAR = "should contain similar UCS points with the same ID numbers.";
        public static readonly string ISBEINGCREATED = "This error is most likely because the temp.points file is being created at the same time. Please try again after the temp.points file has been completed.";
        public static readonly string TSCREATE = "Next time when making a assembly with TeklaStructures, save the points before.";
        public static readonly string BEAMALLOWED = "Once again: Only top plates, bottom plates and beams are allowed. Please check the input file before importing again.";
        public static readonly string WRONGFILE = "The selected file did not contain the correct information.";
        public static readonly string LINE = "       Line ";
        public static readonly string COLUMN = ", column ";
        public static readonly string FILE = "In file:    ";
        public static readonly string COULDNTREAD = "Could not read the content of the file. Please check that it is empty or unreadable.";
        public static readonly string WRONGFORMAT = "The selected file should end with .xlsx or .txt.";
        /// <summary>
        /// Joined as OBJECTID + id + NOOBJECT + object name, which gives one sentence.
        /// </summary>
        public static readonly string OBJECTID = "ID Number ";
        public static readonly string NOOBJECT = " does not exist on selected object: ";
        /// <summary>
        /// Passed to ToString, it turns 3.14159 into "3.14". The decimal mark follows the current
        /// culture unless a culture is given.
        /// </summary>
        public static readonly string ROUNDINGSTRING = "F2";   // One part is: Floating point format with two decimals. All formats can be seen at: https://msdn.microsoft.com/en-us/library/dwhawy9k.aspx
        public static readonly string SAMEUDACPNAME = " UDAs and UCS points can only have a name with a maximum of 18 characters (2 used for index). ";

        /// <summary>
        /// SUCCEXPORT and EXPORTCOMPLETED hold identical text. The two import messages differ only
        /// by "for selected model".
        /// </summary>
        public static readonly string SUCCEXPORT = "Exporting completed.";
        public static readonly string SUCCIMPORT = "Creating UCS and Marking objects for selected model is complete.";
        public static readonly string EXPORTCOMPLETED = "Exporting completed.";
        public static readonly string IMPORTCOMPLETED = "Creating UCS and Marking objects is complete.";
    }
}
