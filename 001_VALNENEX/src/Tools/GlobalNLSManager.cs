/*
 * Keeps one TBMDNLSManager for the whole process, created on first use by either method, and
 * forwards lookups and initialisation to it. LoadNLSString passes '0' (no shortcut) and an empty
 * language, which the manager reads as its current language.
 */
namespace VALNENEX.Tools{using System;
using System.Windows.Forms;

    static class GlobalNLSManager
    {
        /// <summary>
        /// Shared by all callers. Lookups made before InitNLS use the manager's default "NLS"
        /// folder and language.
        /// </summary>
        static TBMDNLSManager TheBMDNLSManager;
        
        public static string LoadNLSString(int AGroupID, int ATextID, string ADefaultString)
        {
            return LoadNLSStringEx(AGroupID, ATextID, '0', "", ADefaultString);
        }

        public static string LoadNLSStringEx(int AGroupID, int ATextID, char AShortCutChar, string ALanguage, string ADefaultString)
        {
            if (TheBMDNLSManager == null)
            {
                TheBMDNLSManager = new TBMDNLSManager();
            }
            return TheBMDNLSManager.GetNLSString(AGroupID, ATextID, AShortCutChar, ALanguage, ADefaultString);
        }

        public static void InitNLS(string APath, string ALanguage)
        {
            if (TheBMDNLSManager == null)
            {
                TheBMDNLSManager = new TBMDNLSManager();
            }
            TheBMDNLSManager.InitNLS(APath, ALanguage);
        }
    }
}
