/*
 * Resolves localized texts from a group number and a text number. GetNLSString maps the language
 * and group to a file name, loads that file through GetNLSList on a cache miss, and keeps the list
 * in NLSObjectList for later lookups. GetNLSList reads either a loose file, falling back to the
 * default language, or an archive entry, as FUseZipNLS chooses. LoadNLSStringList normalises
 * "HASKEYS" files so that the list index equals the text number. Every result passes through
 * InsertShortCut, and any failure yields the caller's default.
 */
namespace VALNENEX.Tools{using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

    public class TBMDNLSManager
    {
        /// <summary>
        /// Chooses the source in GetNLSList. True reads entries from the archive at FZipNLSFile;
        /// false reads loose files under FNLSPath.
        /// </summary>
        private bool FUseZipNLS = false;

        /// <summary>
        /// Cache keyed by the bare file name, such as "OES12.TXT", without the path; each entry's
        /// object is that group's text list. A list from a missing file is cached empty too, and
        /// InitNLS does not clear the cache.
        /// </summary>
        TBMDStringList NLSObjectList;
        public string DEFAULT_LANGUAGE = "OES";
        private char DEFAULT_SHORCUT = '&';
        string FNLSPath = "NLS";
        string FNLSLanguage = "";

        string FZipNLSFile = "";
        string FZipPassWord = "<zip-password>";

        public TBMDNLSManager()
        {
            NLSObjectList = new TBMDStringList();
            FNLSLanguage = DEFAULT_LANGUAGE;
        }

        /// <summary>
        /// Sets the folder and the current language, with an empty language falling back to
        /// DEFAULT_LANGUAGE. The archive path for zip mode becomes APath combined with ALanguage
        /// plus ".DAT".
        /// </summary>
        public void InitNLS(string APath, string ALanguage)
        {
            FNLSPath = APath;
            if (ALanguage == "")
                FNLSLanguage = DEFAULT_LANGUAGE;
            else
                FNLSLanguage = ALanguage;

            FZipNLSFile = Path.Combine(FNLSPath, ALanguage + ".DAT");
        }
        /// <summary>
        /// Both numbers must be positive, or the default comes back with only the shortcut applied.
        /// An empty ALanguage means the language set by InitNLS. The group's list is found or
        /// loaded, then indexed by ATextID.
        /// </summary>
        public string GetNLSString(int AGroupID, int ATextID, char AShortCutChar, string ALanguage, string ADefaultString)
        {
            string RetValue = ADefaultString;
            try
            {
                if (AGroupID > 0 && ATextID > 0)
                {
                    if (ALanguage == "")
                    {
                        ALanguage = FNLSLanguage;
                    }
                    string FileName = GetNLSFileName(AGroupID, ALanguage);
                    int Index = NLSObjectList.IndexOf(FileName);
                    if (Index < 0)
                    {
                        TBMDStringList NLSList = GetNLSList(AGroupID, ALanguage);
                        NLSObjectList.AddObject(FileName, NLSList);
                        Index = NLSObjectList.IndexOf(FileName);
                    }
                    if (Index >= 0)
                    {
                        RetValue = GetNLSText((TBMDStringList)NLSObjectList.Objects[Index], ATextID, ADefaultString);
                    }
                }
            }
            catch
            {
                RetValue = ADefaultString;
            }
            // Runs after the catch, so defaults and failed lookups get the same shortcut marking
            // as found texts.
            RetValue = InsertShortCut(RetValue, AShortCutChar);
            return RetValue;
        }
        /// <summary>
        /// The language is upper-cased before the group number is appended: ("oes", 12) gives
        /// "OES12.TXT", so "oes" and "OES" share one cache entry.
        /// </summary>
        private string GetNLSFileName(int AGroupID, string ALanguage)
        {
            return ALanguage.ToUpper() + AGroupID.ToString() + ".TXT";
        }
        private string GetNLSFileNameWithPath(int AGroupID, string ALanguage)
        {
            return Path.Combine(FNLSPath, GetNLSFileName(AGroupID, ALanguage));
        }
        private TBMDStringList GetNLSList(int AGroupID, string ALanguage)
        {
            if (FUseZipNLS)
            {
                return GetNLSListZip(AGroupID, ALanguage);
            }
            else
                return GetNLSListFile(AGroupID, ALanguage);
        }
        private TBMDStringList GetNLSListZip(int AGroupID, string ALanguage)
        {
            string AErrorText = "";
            TBMDStringList List = new TBMDStringList();
            if (VALNENEXFileTools.FileExists(FZipNLSFile))
            {
                BMDZIP BMDZIP1 = new BMDZIP();
                string ZipFileName = GetNLSFileName(AGroupID, ALanguage);
                Stream PlainStream = new MemoryStream();
                if (BMDZIP1.UnZipSpecFileToStream(FZipNLSFile, ZipFileName, FZipPassWord, ref PlainStream, ref AErrorText))
                {
                    try
                    {
                        // Rewound so that LoadFromStream reads from the first byte, whatever
                        // position the unzip left the stream at.
                        PlainStream.Position = 0;
                        List.LoadFromStream(PlainStream);
                        LoadNLSStringList(List);

                    }
                    catch
                    {
                        AErrorText = "GetNLSListZip: Error in LoadFromStream: " + FZipNLSFile;
                    }
                }
            }
            else
                AErrorText = "GetNLSListZip: ZipFile not exists: " + FZipNLSFile;
            return List;
        }
        /// <summary>
        /// If the requested language's file is missing or fails to load, the DEFAULT_LANGUAGE file
        /// is read instead. The result is still cached under the requested language's file name.
        /// </summary>
        private TBMDStringList GetNLSListFile(int AGroupID, string ALanguage)
        {
            // normale NLS ini ohne Zip
            TBMDStringList List = new TBMDStringList();
            string FileName = GetNLSFileNameWithPath(AGroupID, ALanguage);
            if (!LoadNLSDLL(List, FileName) && ALanguage != DEFAULT_LANGUAGE)
            {
                FileName = GetNLSFileNameWithPath(AGroupID, DEFAULT_LANGUAGE);
                LoadNLSDLL(List, FileName);
            }
            return List;
        }
        /// <summary>
        /// True only when the file exists and loads. LoadNLSStringList also returns true for files
        /// without the HASKEYS header, so plain files count as loaded.
        /// </summary>
        private bool LoadNLSDLL(TBMDStringList AList, string AFile)
        {
            bool RetValue = false;
            try
            {
                if (VALNENEXFileTools.FileExists(AFile))
                {
                    AList.LoadFromFile(AFile);
                    RetValue = LoadNLSStringList(AList);
                }
            }
            catch
            {
                RetValue = false;
            }
            return RetValue;
        }
        private bool LoadNLSStringList(TBMDStringList AList)
        {
            bool RetValue = false;
            try
            {
                if (AList.Count() > 0 && AList[0].ToUpper() == "HASKEYS")
                {
                    TBMDStringList SortList = new TBMDStringList();
                    for (int k = 1; k < AList.Count(); k++)
                        SortList.Add(AList[k]);
                    AList.Clear();
                    for (int i = 0; i < SortList.Count(); i++)
                    {
                        int ID = VALNENEXBasicTools.StrToInt32Def(SortList.Names[i], -1);
                        // Zero, negative and non-numeric names (StrToInt32Def gives -1) are
                        // dropped. A repeated ID keeps the later line's text, and a value may
                        // itself contain '=', as in "2=a=b" giving "a=b".
                        if (ID > 0)
                        {
                            string Value = SortList.ValueFromIndex[i];
                            while (AList.Count() <= ID)
                                AList.Add("");
                            AList[ID] = Value;
                        }
                    }
                }
                RetValue = true;
            }
            catch
            {
                RetValue = false;
            }
            return RetValue;
        }
        /// <summary>
        /// A text number at or beyond the list's length gives the default, but a gap slot filled
        /// with "" returns "".
        /// </summary>
        private string GetNLSText(TBMDStringList ANLSList, int ATextID, string ADefaultString)
        {
            string RetValue = ADefaultString;
            try
            {
                if (ANLSList != null && ATextID > 0 && ATextID < ANLSList.Count())
                {
                    RetValue = ANLSList[ATextID];
                }
            }
            catch
            {
                RetValue = ADefaultString;
            }
            return RetValue;
        }

        /// <summary>
        /// '0' means no shortcut, and a text that already holds '&amp;' is left alone. Otherwise
        /// '&amp;' goes before the first match of AShortCutChar in the upper-cased text, or in
        /// front when there is no match. ("Open", 'P') gives "O&amp;pen", while ("Open", 'p') finds
        /// no match and gives "&amp;Open".
        /// </summary>
        private string InsertShortCut(string AText, char AShortCutChar)
        {
            string RetValue = AText;
            try
            {
                if (AShortCutChar != '0' && AText.IndexOf(DEFAULT_SHORCUT) < 0)
                {
                    int Pos = AText.ToUpper().IndexOf(AShortCutChar);
                    if (Pos >= 0)
                    {
                        RetValue = AText.Insert(Pos, DEFAULT_SHORCUT.ToString());
                    }
                    else
                    {
                        RetValue = DEFAULT_SHORCUT.ToString() + AText;
                    }
                }
            }
            catch
            {
                RetValue = AText;
            }
            return RetValue;
        }

        /// <summary>
        /// Drops a leading "§§" marker and everything up to the first space, so "§§12 Save" gives
        /// "Save". With no space, IndexOf returns -1 and Substring(0) keeps the whole text.
        /// </summary>
        public static string ConvertNLSText(string aNLSText)
        {
            if (aNLSText.StartsWith("§§"))
                aNLSText = aNLSText.Substring(aNLSText.IndexOf(" ") + 1);
            return aNLSText;
        }
    }
}
