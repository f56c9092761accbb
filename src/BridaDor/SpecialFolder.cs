/*
 * Looks up the desktop folder and the per-user and all-users Start Menu Programs folders. It does
 * this by calling the shell32 function SHGetSpecialFolderPath with the matching CSIDL value and
 * reading the path it writes into a MAX_PATH-sized buffer.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BridaDor
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Justification="Workaround for a VS2005 compiler bug.")]
    static class SpecialFolder 
    {
	    private const int CSIDL_DESKTOP = 0;            // desktop folder
        private const int CSIDL_PROGRAMS = 2;           // Start Menu\Programs
        private const int CSIDL_COMMON_PROGRAMS = 0x17; // All Users\Start Menu\Programs
        private const int MAX_PATH = 260;

        public static string DesktopPath { get { return GetPath(CSIDL_DESKTOP); } }
        public static string UserStartMenuPath { get { return GetPath(CSIDL_PROGRAMS); } }
        public static string CommonStartMenuPath { get { return GetPath(CSIDL_COMMON_PROGRAMS); } }

        private static string GetPath(int folder)
        {
            StringBuilder buffer = new StringBuilder(MAX_PATH);     
            // The Boolean result is not checked, and passing false for fCreate means a missing
            // folder is not created.
            SHGetSpecialFolderPath(IntPtr.Zero, buffer, folder, false);
            return buffer.ToString();
        }

        [DllImport("shell32.dll")] 
        private static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [Out] StringBuilder lpszPath, int nFolder, bool fCreate);
    }
}
