/*
 * Starts the Windows Forms app: sets rendering defaults, hands the security object two resolved
 * strings, and only if it grants permission shows Form1 over the Tekla Structures main window and
 * runs the message loop on it.
 */
using CS_Exchange_Coordinate_Points_m003;
using System;
using System.Windows.Forms;

namespace CS_Exchange_Coordinate_Points_m003
 {

    public class AllOk
    {
        public bool allDone = true;
    }

}

static class Launcher
 {
    #region COMMON_MAIN_ENTRY_POINT
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main()
     {
        Application.EnableVisualStyles();
        // Must run before Form1 is created, since the text rendering default cannot change once a
        // window exists.
        Application.SetCompatibleTextRenderingDefault(false);

        pelnovel.Security securityManager = pelnovel.Security.GetInstance();
        securityManager.SecretProgramNameString = StringResolver.ResolveString(18796);
        securityManager.SecretVersionNumberString = StringResolver.ResolveString(21782);

        if (securityManager.ObtainPermission(true))
         {
            Form1 ownerForm = new Form1();
            try
             {
                ownerForm.Show(Tekla.Structures.TeklaStructures.MainWindow);
                // The loop runs only when the shown form holds focus; otherwise Main returns right
                // after Show.
                if (ownerForm.ContainsFocus)
                 {
                   Application.Run(ownerForm);
                 }
             }
            catch (Exception ex)
            {
                ex.ToString();
            }
         }
     }
    #endregion COMMON_MAIN_ENTRY_POINT
 }
