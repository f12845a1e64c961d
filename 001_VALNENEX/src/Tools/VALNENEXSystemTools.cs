/*
 * Windows helpers read paths from the environment and the registry. The application data folders
 * come from Environment.GetFolderPath. Shell folder paths come from the Explorer Shell Folders
 * key, and the program for a file extension comes from the association chain under
 * HKEY_CLASSES_ROOT. Registry errors are caught and returned as an empty string.
 */
using System;
using System.Text;
using Microsoft.Win32;

namespace VALNENEX.Tools
{
    public static class VALNENEXSystemTools
    {
        #region Const for Max Path
        /// <summary>
        /// Windows path length limit in characters.
        /// </summary>
        private const int MAX_PATH = 260;
        #endregion

        #region Import Statements
        /// <summary>
        /// call Windows dll
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetWindowsDirectory", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        internal static extern Int32 GetWindowsDirectory(
           System.Text.StringBuilder sb, Int32 length);
        #endregion

        #region Public Functions
        /// <summary>
        /// Reads iValue from the Explorer Shell Folders key under HKCU or HKLM. Any other hive, a
        /// missing key or value, or an exception gives an empty string.
        /// </summary>
        private static String VALNENEXGetShellFolder(String iValue,
                                                RegistryHive iHive)
        {
            RegistryKey regKey = null;
            String result = "";

            // Holen des Shell-Ordners aus der Registry
            try
            {
                if (iHive == RegistryHive.CurrentUser)
                {
                    regKey = Registry.CurrentUser;
                }
                else if (iHive == RegistryHive.LocalMachine)
                {
                    regKey = Registry.LocalMachine;
                }

                if (regKey != null)
                {
                    // regKey now holds the subkey handle; only this subkey is closed, not the root
                    // key.
                    regKey = regKey.OpenSubKey(
                              "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders");
                    if (regKey != null)
                    {
                        result = regKey.GetValue(iValue, "").ToString();
                        regKey.Close();
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// return user application data path
        /// </summary>
        /// <returns></returns>
        public static string VALNENEXGetAppDataFolderUser()
        {
            return System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }

        /// <summary>
        /// return common application data path
        /// </summary>
        /// <returns></returns>
        public static string VALNENEXGetAppDataFolderCommon()
        {
            return System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }


        /// <summary>
        /// return executable app name thge with file extension
        /// </summary>
        /// <param name="AExt"></param>
        /// <returns></returns>
        public static string GetExeByExtension(string AExt)
        {
            string Result = "";
            string Key = "";
            int Pos = 0;
            RegistryKey CurKey = null;
            try
            {
                // Two steps: the extension's default value names its file type, and that type's
                // Shell\Open\Command default value holds the full command line.
                CurKey = Registry.ClassesRoot.OpenSubKey(AExt, false);
                if (CurKey != null) 
                {
                    Key = CurKey.GetValue("", "").ToString();             
                    CurKey.Close();
                }

                if (Key != "")
                {
                    Key = Key + "\\Shell\\Open\\Command";
                    CurKey = Registry.ClassesRoot.OpenSubKey(Key, false);
                    Result = CurKey.GetValue("", "").ToString();                 
                }
                
                // A missing key leaves CurKey null, so a call on it throws; the catch maps that,
                // like any registry error, to an empty result.
                CurKey.Close();
            }
            catch 
            {
                Result = "";             
            }
            Result = Result.Trim();
            if (Result != "")
            {
                // A command line that starts with a quote is cut to the text between the first two
                // quotes, e.g. "C:\App\app.exe" "%1" becomes C:\App\app.exe.
                Pos = Result.IndexOf('"', 0);
                if (Pos == 0)
                {
                    Result = Result.Substring(1);
                    Pos = Result.IndexOf('"', 0);
                    if (Pos > 0)
                    {
                        Result = Result.Substring(0, Pos);
                    }
                }
                // Everything from the first slash on is dropped, which removes switches such as
                // /p; an unquoted line without a slash is returned whole, arguments included.
                Pos = Result.IndexOf('/', 0);
                if (Pos >= 0)
                {
                    Result = Result.Substring(0, Pos);
                }
            }
            return Result;
        }
        #endregion
    }
}
