/*
 * Sends a delimited string to every top-level window whose class name matches a given name
 * case-insensitively, and stops sending once one window replies 9. SendMessageDataList copies a
 * TBMDStringList into a List and hands it to SendMessageData. SendMessageData joins the parts,
 * resets FHandled and runs EnumWindows. Its callback reads the shared fields FClassName,
 * FSenderHandle, FMessageData and FHandled.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace VALNENEX.Tools
{
    public class TBMDIPC
    {
        protected bool FHandled;
        private delegate int EnumWindowsProc(IntPtr hwnd, int lParam);
        [DllImport("user32.dll")]
        private static extern int EnumWindows(EnumWindowsProc lpEnumFunc, int lParam);
        [DllImport("user32.dll")]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
        protected string FClassName = "";
        protected IntPtr FSenderHandle = IntPtr.Zero;
        protected string FMessageData = "";
        protected int FMessageResult = -1;

        public TBMDIPC(string aClassName, IntPtr aSenderHandle)
        {
            // The name is upper-cased once here so the callback can compare it with each window's
            // upper-cased class name.
            FClassName = aClassName.ToUpper();
            FSenderHandle = aSenderHandle;
        }

        private int EnumWindowsProcMethod(IntPtr hwnd, int lParam)
        {
            int rc;
            StringBuilder lAddClassName;
            FMessageResult = -1;
            lAddClassName = new StringBuilder(1000);
            // The count of 100 limits how much of the name is read, so longer class names arrive
            // truncated and cannot match.
            GetClassName(hwnd, lAddClassName, 100);
            if (!FHandled && Equals(lAddClassName.ToString().ToUpper(), FClassName))
            {
                rc = VALNENEXMessageTools.SendMessageWithStringData(hwnd, FSenderHandle, FMessageData).ToInt32();
                // Only a reply of 9 counts as handled, and any other reply leaves FHandled false.
                if (rc == 9)
                {
                    FHandled = true;
                    FMessageResult = rc;
                }
            }
            // Both -1 and 9 are nonzero, so EnumWindows keeps visiting all windows, and only
            // FHandled prevents a second send.
            return FMessageResult;
        }

        /// <summary>
        /// Joins the parts with the delimiter, so a, b and c with ";" give "a;b;c", and an empty
        /// list gives an empty string.
        /// </summary>
        protected string GetMessageData(List<string> aMsg, string aDelimiter)
        {
            string Result = "";
            foreach (string fName in aMsg)
            {
                if (Result == "")
                {
                    Result = fName;
                }
                else
                {
                    Result += aDelimiter + fName;
                }
            }
            return Result;
        }

        public bool SendMessageData(List<string> aMsg, string aDelimiter)
        {
            FHandled = false;
            FMessageData = GetMessageData(aMsg, aDelimiter);
            // An empty joined message skips enumeration, so the method returns false.
            if (!string.IsNullOrEmpty(FMessageData))
            {
                EnumWindows(EnumWindowsProcMethod, 0);
            }
            return FHandled;
        }

        public bool SendMessageDataList(TBMDStringList AParList, string ADelimiter)
        {
            List<string> lParList = new List<string>();
            for (int i = 0; i < AParList.Count(); i++)
            {
                lParList.Add(AParList[i]);
            }
            return SendMessageData(lParList, ADelimiter);
        }

        public bool ConvertMsg(COPYDATASTRUCT aCopyDataStruct, List<string> aList)
        {
            return false;
        }
    }
}
