// Stand-in for the maker's licence service (pelnovel.Security), which can't be had here. It always refuses: no key,
// setting or date lets it pass.
namespace pelnovel
{
    using System.Windows.Forms;

    public class Security
    {
        private static readonly Security instance = new Security();

        public string SecretProgramNameString { get; set; }
        public string SecretVersionNumberString { get; set; }

        public static Security GetInstance() => instance;

        public bool ObtainPermission(bool showMessage)
        {
            if (showMessage)
                MessageBox.Show("No licence for " + SecretProgramNameString + " " + SecretVersionNumberString + ": the licence service refused.",
                    SecretProgramNameString);
            return false;
        }
    }
}
