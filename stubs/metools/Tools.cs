// Stand-in for the maker's tools library (metools.dll), written from its caller, MeTools.Run.
using System.Windows.Forms;

namespace MeTools
{
    public class Tools
    {
        /// <summary>
        /// Takes "magic|version|licence flag" and shows the version and the licence flag.
        /// </summary>
        public bool Show(string parameters)
        {
            string[] parts = parameters.Split('|');
            if (parts.Length < 3 || parts[0] != "aag9786") return false;
            MessageBox.Show("TalraBex " + parts[1] + "\r\nLicensed: " + parts[2], "Tools");
            return true;
        }
    }
}
