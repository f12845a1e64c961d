/*
 * Static helpers for the client: integer parsing with a fallback, increasing tick-based IDs,
 * message boxes, per-user, all-users and temp folder lookup and creation, an append log with size
 * rollover, code page conversions, and forwarders to GlobalNLSManager. TBMDStringList is a line
 * list with name=value access, delimited text, per-line objects, and file or stream load and save.
 * TBMDNLSManager uses it both for each text file's lines and for its cache of loaded groups.
 */
namespace VALNENEX.Tools{

using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Threading;

    public class VALNENEXBasicTools
    {
        public VALNENEXBasicTools()
        {
        }
        /// <summary>
        /// Convert.ToInt32 tolerates surrounding spaces and returns 0 for null, so " 12 " gives 12
        /// and null gives 0. Only text that fails to parse or overflows Int32, such as "abc" or
        /// "99999999999", gives ADefault.
        /// </summary>
        public static int StrToInt32Def(string AValue, int ADefault)
        {
            try
            {
                return Convert.ToInt32(AValue);
            }
            catch
            {

                return ADefault;
            }
        }
        private static long FLastBMDGUID;
        private static readonly object FBMDGUIDLock = new object();
        /// <summary>
        /// Returns DateTime.Now.Ticks as decimal text, bumped to one past the previous result when
        /// the clock has not moved or went back. Example: two calls in tick 500 return "500" and
        /// "501", and a call at tick 501 then returns "502".
        /// </summary>
        public static string GetBMDGUID()
        {
            // Calls within one clock tick still get distinct values.
            lock (FBMDGUIDLock)
            {
                FLastBMDGUID = Math.Max(DateTime.Now.Ticks, FLastBMDGUID + 1);
                return FLastBMDGUID.ToString();
            }
        }
        public static string GetTempPath()
        {
            return Path.GetTempPath();
        }
        public static string GetCurrentSystemUser()
        {
            return Environment.UserName;
        }
        /// <summary>
        /// The step and the trimmed error are appended only when present. ("Save failed", 3, " disk
        /// full ") shows "Save failed (Step: 3)", a blank line, then "disk full".
        /// </summary>
        public static void ShowVALNENEXErrorMessage(string ACaption, string AText, int AStep, string AError)
        {
            if (AStep > 0)
                AText += " (Step: " + AStep.ToString() + ")";
            if (AError.Trim() != String.Empty)
                AText += "\n\n" + AError.Trim();
            MessageBox.Show(AText, ACaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        public static void ShowVALNENEXMessage(string ACaption, string AText)
        {
            // Message ohne NLS Abfrage
            MessageBox.Show(AText, ACaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        public static bool ShowVALNENEXOkCancelMessage(string ACaption, string AText)
        {
            return (MessageBox.Show(AText, ACaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK);
        }
        public static bool ShowVALNENEXYesNoMessage(string ACaption, string AText)
        {
            return (MessageBox.Show(AText, ACaption, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes);
        }
        /// <summary>
        /// Looks for VALNENEXClient.ini in the per-user folder, then the all-users folder, then the
        /// Windows folder, and returns the first path that exists, else ADefault. A folder helper
        /// that fails returns "", so Path.Combine yields the bare file name, which FileExists then
        /// checks against the current directory.
        /// </summary>
        public static string GetClientIni(string ADefault)
        {
            try
            {
                string IniFilePath = Path.Combine(VALNENEXBasicTools.GetVALNENEXUserDirectory(), "VALNENEXClient.ini");
                if (!VALNENEXFileTools.FileExists(IniFilePath))
                {
                    IniFilePath = Path.Combine(VALNENEXBasicTools.GetVALNENEXAllUsersDirectory(), "VALNENEXClient.ini");
                    if (!VALNENEXFileTools.FileExists(IniFilePath))
                    {
                        IniFilePath = Path.Combine(VALNENEXGetWindowsDirectory(), "VALNENEXClient.ini");
                        if (!VALNENEXFileTools.FileExists(IniFilePath))
                        {
                            IniFilePath = ADefault;
                        }
                    }
                }
                return IniFilePath;
            }
            catch
            {
                return ADefault;
            }

        }
        /// <summary>
        /// Makes sure a "BMDNTCS" subfolder exists under the roaming application data folder and
        /// returns its path. Returns "" if the lookup or the creation throws; the all-users and
        /// temp variants below follow the same pattern.
        /// </summary>
        public static string GetVALNENEXUserDirectory()
        {
            try
            {
                string RetValue = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BMDNTCS");
                if (!Directory.Exists(RetValue))
                    Directory.CreateDirectory(RetValue);
                return RetValue;
            }
            catch
            {
                return "";
            }
        }
        public static string GetVALNENEXAllUsersDirectory()
        {
            try
            {
                string RetValue = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BMDNTCS");
                if (!Directory.Exists(RetValue))
                    Directory.CreateDirectory(RetValue);
                return RetValue;
            }
            catch
            {
                return "";
            }
        }
        public static string VALNENEXGetWindowsDirectory()
        {
            try
            {
                
                string RetValue = Environment.GetEnvironmentVariable("windir");  
                if (!Directory.Exists(RetValue))
                    Directory.CreateDirectory(RetValue);
                return RetValue;
            }
            catch
            {

                return "";
            }
        }
        public static string GetNTCSTmpPath()
        {
            try
            {
                string RetValue = Path.Combine(VALNENEXBasicTools.GetTempPath(), "BMDNTCS");
                if (!Directory.Exists(RetValue))
                    Directory.CreateDirectory(RetValue);
                return RetValue;
            }
            catch
            {
                return "";
            }
        }

        public enum TBMDLogMessageType : int { mtInformation, mtWarning, mtError }
        /// <summary>
        /// Each line starts with a header holding the time, system user, database user ("(None)"
        /// when empty), machine and numeric message type. An existing file is appended to through
        /// AppandFile, which also reports the size; a new file is created with Encoding.Default.
        /// Any unexpected exception yields false.
        /// </summary>
        public static bool WriteToLogFile(string AText, string AFileName, string ADBUser, TBMDLogMessageType AMessageType)
        {
            try
            {
                if (ADBUser == String.Empty)
                    ADBUser = "(None)";

                string UpTimeStamp = DateTime.Now.ToString() + " SU:" + GetCurrentSystemUser().ToUpper() + " BU:" + ADBUser + " C:" + Environment.MachineName + " S:" + ((int)AMessageType).ToString();
                // Pads the header to 66 characters so texts line up: a 58-character header gets 8
                // spaces, then one separator space before the trimmed text. A header of 66 or more
                // characters is left as is.
                while (UpTimeStamp.Length < 66)
                    UpTimeStamp += " ";
                AText = UpTimeStamp + " " + AText.Trim();

                if (AFileName == String.Empty)
                    AFileName = "VALNENEXErr.log";
                // A bare name, such as the default "VALNENEXErr.log", has an empty directory part,
                // so it is placed in the temp folder. A name that includes a folder is used as
                // given.
                if (Path.GetDirectoryName(AFileName) == String.Empty)
                    AFileName = Path.Combine(VALNENEXBasicTools.GetTempPath(), AFileName);

                // Filled only through AppandFile's ref parameter. A freshly created file leaves it
                // at 0, so rollover is first considered on the next append.
                long LogFileSize = 0;
                bool Result = false;
                if (File.Exists(AFileName))
                {
                    Result = VALNENEXFileTools.AppandFile(AFileName, AText, ref LogFileSize, true);
                }
                else
                    try
                    {
                        using (StreamWriter sw = new StreamWriter(AFileName, true, Encoding.Default))
                        {
                            sw.WriteLine(AText);
                        }
                        Result = true;
                    }
                    catch
                    {
                        Result = false;
                    }
                if (LogFileSize > 1100000)
                {
                    string newFilename = VALNENEXFileTools.RenameFile(AFileName, AFileName);
                    // A failed rename leaves the file too large, so logging it here would rename
                    // again without end.
                    if (newFilename != "")
                    {
                        // The rollover notes go through this same method, so they get the normal
                        // header and the same file-name handling.
                        VALNENEXBasicTools.WriteToLogFile("New Logfile Created: " + AFileName + "  " + DateTime.Now.ToString(), AFileName, ADBUser, TBMDLogMessageType.mtInformation);
                        VALNENEXBasicTools.WriteToLogFile("Rename Old Logfile to: " + newFilename, AFileName, ADBUser, TBMDLogMessageType.mtInformation);
                    }
                }
                return Result;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// These three NLS methods only forward to GlobalNLSManager, so they share its single
        /// lazily created manager.
        /// </summary>
        public static void InitNLS(string APath, string ALanguage)
        {
            GlobalNLSManager.InitNLS(APath, ALanguage);
        }
        public static string LoadNLSString(int AGroupID, int ATextID, string ADefaultString)
        {
            return GlobalNLSManager.LoadNLSString(AGroupID, ATextID, ADefaultString);
        }
        public static string LoadNLSStringEx(int AGroupID, int ATextID, char AShortCutChar, string ALanguage, string ADefaultString)
        {
            return GlobalNLSManager.LoadNLSStringEx(AGroupID, ATextID, AShortCutChar, ALanguage, ADefaultString);
        }
        public static void VALNENEXSleep(int AMSec)
        {
            System.Threading.Thread.Sleep(AMSec);
        }
        /// <summary>
        /// Process.Start(APGM, AParams) launches the program or opens the document. Any exception,
        /// such as one for a missing file, is turned into false.
        /// </summary>
        public static bool ShellExceute(string APGM, string AParams, String ADataDirectory)
        {
            try
            {
                System.Diagnostics.Process.Start(APGM, AParams);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Instance method. It encodes the text with code page 1252 and reads those bytes back as
        /// code page 850, so ASCII passes through unchanged while characters above 0x7F are
        /// reinterpreted. A failure is rethrown as a plain Exception that carries only the message.
        /// </summary>
        public string BMDOEMtoANSI(string text)
        {
            try
            {
                return System.Text.Encoding.GetEncoding(850).GetString(System.Text.Encoding.GetEncoding(1252).GetBytes(text));
            }
            catch (Exception e)
            {
                throw (new Exception("Error in BMDOEMtoANSI: " + e.Message));
            }
        }

        /// <summary>
        /// Round-trips the string through code page 1252: characters that page holds come back
        /// unchanged, and others are replaced by the encoding's fallback. A failure is rethrown as
        /// a plain Exception that carries only the message.
        /// </summary>
        public static string VALNENEXEncodeUTF8(string UTF8String)
        {
            try
            {
                Encoding utf16 = Encoding.Unicode;
                Encoding iso8859_1 = Encoding.GetEncoding(1252);

                byte[] utf16Bytes = utf16.GetBytes(UTF8String);
                byte[] iso8859_1Bytes = Encoding.Convert(utf16, iso8859_1, utf16Bytes);

                return iso8859_1.GetString(iso8859_1Bytes);
            }
            catch (Exception e)
            {
                throw (new Exception("Error in VALNENEXEncodeUTF8: " + e.Message));
            }
        }
        /// <summary>
        /// True as soon as one char lies above 0xFF, outside the Latin-1 range; an empty string
        /// gives false.
        /// </summary>
        public static bool ContainsUnicodeCharacter(string AString)
        {
            foreach (char c in AString)
            {
                if (c > 0xFF)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// A string with such a char becomes "!%B64U%!" plus the Base64 of its UTF-16 little-endian
        /// bytes, so "Ā" (U+0100) becomes "!%B64U%!AAE=". Other strings are returned unchanged.
        /// </summary>
        public static string GetASCIIString(string AString)
        {
            if (ContainsUnicodeCharacter(AString))
            {
                byte[] b = Encoding.Unicode.GetBytes(AString);
                string Base64String = Convert.ToBase64String(b);
                return "!%B64U%!" + Base64String;
            }
            else
            {
                return AString;
            }
        }
    }




    /// <summary>
    /// Keeps lines in FIntList and per-line objects in FObjectHash, keyed by the line's text rather
    /// than its position. Names, Values, ValueFromIndex and Objects are views built once in the
    /// constructor over that same list and hashtable, so they see every later change.
    /// </summary>
    public class TBMDStringList : IEnumerable
    { 
        // TStringList
        public class TBMDNamesIndexer
        {
            readonly VALNENEXGenericList <string> FList;
            internal TBMDNamesIndexer(VALNENEXGenericList<string> AList)
            {
                FList = AList;
            }
            /// <summary>
            /// Returns the text before the first '=', so "Key=A=B" gives "Key" and a line without
            /// '=' gives "".
            /// </summary>
            public string this[int AIndex]
            {
                get
                {
                    if (AIndex >= 0 & AIndex < FList.Count &
                        FList[AIndex].Contains("="))
                    {
                        return FList[AIndex].Split('=')[0];
                    }
                    return "";
                }
            }
        }
        public class TBMDValuesIndexer
        {
            readonly VALNENEXGenericList<string> FList;
            readonly TBMDStringList FStringList;
            internal TBMDValuesIndexer(VALNENEXGenericList<string> AList, TBMDStringList AStringList)
            {
                FList = AList;
                FStringList = AStringList;
            }
            /// <summary>
            /// Takes the first line whose name equals AName exactly (case-sensitive) and returns
            /// everything after its first '='. So "Key=A=B" gives "A=B", and an unknown name gives
            /// "".
            /// </summary>
            public string this[string AName]
            {
                get
                {
                    int Index = FStringList.IndexOfName(AName);
                    if (Index >= 0 & Index < FList.Count)
                    {
                        return FList[Index].Split(new char[] { '=' }, 2)[1];
                    }
                    return "";
                }
            }
        }
        public class TBMDValueFromIndexIndexer
        {
            readonly VALNENEXGenericList<string> FList;
            internal TBMDValueFromIndexIndexer(VALNENEXGenericList<string> AList)
            {
                FList = AList;
            }
            /// <summary>
            /// Unlike Names, a line without '=' returns the whole line rather than "", so plain
            /// lines read as their own value.
            /// </summary>
            public string this[int AIndex]
            {
                get
                {
                    if (AIndex >= 0 & AIndex < FList.Count)
                    {
                        if (FList[AIndex].Contains("="))
                        {
                            return FList[AIndex].Split(new char[] { '=' }, 2)[1];
                        }
                        else
                            return (FList[AIndex]);
                    }
                    return "";
                }
            }
        }
        /// <summary>
        /// Objects[i] looks up the hashtable by the text at line i, so lines with equal text share
        /// one object and a line without one gives null. Enumeration yields one entry per line,
        /// nulls included, starting from the cursor at -1.
        /// </summary>
        public class TBMDObjectIndexer : IEnumerable
        {
            readonly VALNENEXGenericList<string> FList;
            readonly Hashtable FObjectHash;

            private class TBMDObjIndexerEnum : IEnumerator
            {
                protected TBMDObjectIndexer FIndexer;
                protected int FCurr = -1;

                public TBMDObjIndexerEnum(TBMDObjectIndexer AIndexer)
                {
                    FIndexer = AIndexer;
                }
                public void Reset()
                {
                    FCurr = -1;
                }
                public bool MoveNext()
                {
                    FCurr++;
                    return (FCurr < FIndexer.Count);
                }
                public object Current
                {
                    get { return FIndexer[FCurr]; }
                }
            }
            internal TBMDObjectIndexer(VALNENEXGenericList<string> AList, Hashtable AObjectHash)
            {
                FList = AList;
                FObjectHash = AObjectHash;
            }
            public object this[int AIndex]
            {
                get
                {
                    if (AIndex >= 0 & AIndex < FList.Count)
                    {
                        string Key = FList[AIndex];
                        return FObjectHash[Key];
                    }
                    return null;
                }
            }
            public IEnumerator GetEnumerator()
            {
                return new TBMDObjIndexerEnum(this);
            }
            public int Count
            {
                get { return FList.Count; }
            }
        }
        // TStringList
        VALNENEXGenericList<string> FIntList;
        Hashtable FObjectHash;
        char FQuoteChar = '"';
        char FDelimiter = ',';
        public readonly TBMDNamesIndexer Names;
        public readonly TBMDValuesIndexer Values;
        public readonly TBMDValueFromIndexIndexer ValueFromIndex;
        public readonly TBMDObjectIndexer Objects;
        /// <summary>
        /// Setting a line changes the key that Objects uses, so an object added under the old text
        /// is no longer found at that index.
        /// </summary>
        public string this[int AIndex]
        {
            get { return FIntList[AIndex]; }
            set { FIntList[AIndex] = value; }
        }
        public char QuoteChar
        {
            get { return FQuoteChar; }
            set { FQuoteChar = value; }
        }
        public char Delimiter
        {
            get { return FDelimiter; }
            set { FDelimiter = value; }
        }
        public string DelimitedText
        {
            get { return GetDelimitedText(); }
            set { SetDelimitedText(value); }
        }

        public TBMDStringList()
        {
            Delimiter = ',';
            FIntList = new VALNENEXGenericList<string>();
            FObjectHash = new Hashtable();
            Names = new TBMDNamesIndexer(FIntList);
            Values = new TBMDValuesIndexer(FIntList, this);
            ValueFromIndex = new TBMDValueFromIndexIndexer(FIntList);
            Objects = new TBMDObjectIndexer(FIntList, FObjectHash);
        }

        /// <summary>
        /// Joins items with Delimiter and wraps an item in QuoteChar only when it contains a space:
        /// ["a", "b c"] gives a,"b c".
        /// </summary>
        protected string GetDelimitedText()
        {
            string ADelimitedText = "";
            foreach (String s in FIntList)
            {
                if (ADelimitedText != "")
                    ADelimitedText += Delimiter;
                if (s.IndexOf(" ") >= 0)
                {
                    ADelimitedText += FQuoteChar+s+FQuoteChar;
                }
                else
                    ADelimitedText += s;
            }
            return ADelimitedText;
        }
        /// <summary>
        /// Clears lines and objects first, then splits on Delimiter and trims QuoteChar from both
        /// ends of each part. a,"b c" gives ["a", "b c"], and "" gives one empty line.
        /// </summary>
        protected void SetDelimitedText(string AText)
        {
            Clear();
            foreach (String s in AText.Split(Delimiter))
            {
                FIntList.Add(s.Trim(FQuoteChar));
            }
        }

        public void SetDelimitedTextEx(string AText, char ASep)
        {
            this.Delimiter = ASep;
            this.DelimitedText = AText;
        }

        /// <summary>
        /// The multi-character separator is replaced by a tab before splitting, so "a;;b" with ";;"
        /// gives ["a", "b"]. Tabs already in the text split too, and Delimiter stays a tab
        /// afterwards.
        /// </summary>
        public void SetDelimitedTextEx2(string AText, string ASep)
        {
            char lTab = (char)9;
            AText = AText.Replace(ASep, lTab.ToString());
            this.Delimiter = lTab;
            this.DelimitedText = AText;
        }
        public int Add(string AString)
        {
            FIntList.Add(AString);
            return FIntList.Count - 1;
        }
        public void Clear()
        {
            FIntList.Clear();
            FObjectHash.Clear();
        }
        public int IndexOf(string AString)
        {
            return FIntList.IndexOf(AString);
        }
        public int Count()
        {
            return FIntList.Count;
        }
        /// <summary>
        /// Linear scan through Names, so an empty AName matches the first line that has no '='.
        /// </summary>
        public int IndexOfName(string AName)
        {
            for (int i = 0; i < FIntList.Count; i++)
            {
                if (Names[i].Equals(AName))
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Removes the object stored under this line's text before removing the line, which also
        /// drops that object for any other line with the same text.
        /// </summary>
        public void Delete(int AIndex)
        {
            FObjectHash.Remove(FIntList[AIndex]);
            FIntList.Delete(AIndex);
        }
        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable)FIntList).GetEnumerator();
        }
        /// <summary>
        /// Hashtable.Add throws ArgumentException when the text is already a key. The line has been
        /// appended by then, so it stays in the list without an object.
        /// </summary>
        public void AddObject(string AString, object AObject)
        {
            Add(AString);
            FObjectHash.Add(AString, AObject);
        }
        /// <summary>
        /// A null name throws ArgumentNullException, and a missing file throws
        /// FileNotFoundException. Lines are read with Encoding.Default.
        /// </summary>
        public void LoadFromFile(string AFileName)
        {
            if (AFileName != null)
            {
                if (System.IO.File.Exists(AFileName))
                {
                    LoadFromStreamReader(new System.IO.StreamReader(AFileName, Encoding.Default));
                }
                else
                    throw new System.IO.FileNotFoundException("File not found", AFileName);
            }
            else
                throw new System.ArgumentNullException("AFileName");
        }

        public void LoadFromStream(System.IO.Stream AStream)
        {
            if (AStream != null)
            {
                LoadFromStreamReader(new System.IO.StreamReader(AStream, Encoding.Default));
            }
        }
        /// <summary>
        /// Replaces all lines and objects with one line per ReadLine until Peek reports the end,
        /// then closes the reader, which also closes its stream.
        /// </summary>
        public void LoadFromStreamReader(System.IO.StreamReader AStreamReader)
        {
            if (AStreamReader != null)
            {
                this.Clear();
                while (AStreamReader.Peek() >= 0)
                {
                    this.Add(AStreamReader.ReadLine());
                }
                AStreamReader.Close();
            }
        }

        /// <summary>
        /// An existing file is deleted first because File.OpenWrite does not truncate, so shorter
        /// new content would otherwise leave old bytes at the end.
        /// </summary>
        public void SaveToFile(string AFileName)
        {
            if (System.IO.File.Exists(AFileName))
                VALNENEXFileTools.DeleteFile(AFileName);
            System.IO.FileStream fs = System.IO.File.OpenWrite(AFileName);
            try
            {
                SaveToStream(fs);
            }
            finally
            {
                fs.Close();
            }
        }
        /// <summary>
        /// Writes each line with Encoding.Default, matching the loaders. Closing the writer also
        /// closes AStream.
        /// </summary>
        public void SaveToStream(System.IO.Stream AStream)
        {
            if (AStream != null)
            {
                System.IO.StreamWriter w = new System.IO.StreamWriter(AStream, Encoding.Default);
                foreach (object s in this)
                {
                    w.WriteLine(s.ToString());
                }
                w.Close();
            }
        }
    }
}
