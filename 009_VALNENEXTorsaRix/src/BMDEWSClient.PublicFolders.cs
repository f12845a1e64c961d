/*
 * Talks to an Exchange server through the EWS Managed API for one sync user. It sets out-of-office
 * replies, lists and reads mails in shared public folders, and renames mail subjects. Every public
 * entry point first obtains an ExchangeService via GetService. It then resolves the folder through
 * IntGetPublicFolderByName, which reads a folder ID cached in the registry under HKCU and falls
 * back to searching PublicFoldersRoot/SUPPORT/<name>. Failures never throw to the caller: each
 * method catches, records a code and text through SetSyncError and returns false, an empty string
 * or null.
 */
namespace VALNENEX.TorsaRix {
    using VALNENEX.Tools;
    using Microsoft.Exchange.WebServices.Data;
    using Microsoft.Win32;
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography.X509Certificates;
    using System.Windows.Forms;
    using System.Xml;

    public partial class BMDEWSClient {
        /// <summary>
        /// Maps the flags to an OOF state: inactive gives Disabled, active and scheduled gives
        /// Scheduled, active and unscheduled gives Enabled. Returns false without a service or on
        /// any exception (code 591).
        /// </summary>
        public bool SetOOFSettings(IBMDSyncUserObj AUserObj, IBMDSyncOOFObj AOOFObj) {
            bool res;
            try {
                OofSettings intSettings;
                ExchangeService intService = this.GetService(AUserObj);
                if (intService != null) {
                    intSettings = new OofSettings();
                    if (AOOFObj.IsActive) {
                        if (AOOFObj.IsScheduled) {
                            intSettings.State = OofState.Scheduled;
                        }
                        else {
                            intSettings.State = OofState.Enabled;
                        }
                    }
                    else {
                        intSettings.State = OofState.Disabled;
                    }
                    // A time window is only set for the Scheduled state, so Enabled and Disabled
                    // carry no dates.
                    if (AOOFObj.IsActive && AOOFObj.IsScheduled) {
                        intSettings.Duration = new TimeWindow(AOOFObj.StartDate, AOOFObj.EndDate);
                    }

                    intSettings.InternalReply = new OofReply(AOOFObj.InternalText);
                    // The external audience is None unless external replies are active;
                    // ExternalOnlyKnown then narrows All to Known.
                    if (AOOFObj.IsExternalActive) {
                        if (AOOFObj.ExternalOnlyKnown) {
                            {
                                intSettings.ExternalAudience = OofExternalAudience.Known;
                            }
                        }
                        else {
                            {
                                intSettings.ExternalAudience = OofExternalAudience.All;
                            }
                        }
                    }
                    else {
                        intSettings.ExternalAudience = OofExternalAudience.None;
                    }

                    // The external reply text is always sent, even when the audience is None.
                    intSettings.ExternalReply = new OofReply(AOOFObj.ExternalText);
                    intService.SetUserOofSettings(AUserObj.MailAddress, intSettings);
                    // SetServerVersion is only reached after the server accepted the settings.
                    this.SetServerVersion(intService);
                    res = true;
                }
                else {
                    res = false;
                }
            } catch(Exception intException) {
                this.SetSyncError(TBMDSyncTypes.INT_ERROR_SETOOFSETTINGS, intException.Message + "\r\n" + intException.StackTrace);
                res = false;
            }
            return res;
        }
        /// <summary>
        /// AMailList is emptied first, so every failure path hands back an empty list.
        /// </summary>
        public bool GetMailListFromFolder(IBMDSyncUserObj AUserObj, string AFolder, DateTime AStartDate, ref string AMailList) {
            bool res;
            AMailList = string.Empty;
            try {
                ExchangeService intService = this.GetService(AUserObj);
                if (intService != null) {
                    // Folder names are upper-cased before the lookup because IntGetFolderByName
                    // compares against upper-cased display names.
                    Folder intFolder = this.IntGetPublicFolderByName(intService, AFolder.ToUpper());
                    if (intFolder != null) {
                        res = this.IntGetMailIDListFromFolder(intService, intFolder.Id, AStartDate, ref AMailList);
                    }
                    else {
                        res = false;
                    }
                }
                else {
                    res = false;
                }
            } catch(Exception intException) {
                this.SetSyncError(TBMDSyncTypes.INT_ERROR_GETMAILLISTFROMFOLDER, intException.Message + " StackTrace: " + intException.StackTrace);
                res = false;
            }
            return res;
        }
        /// <summary>
        /// Builds a CRLF-separated list of KEY=value lines for one mail, or leaves AParamList empty
        /// on failure. On input, AParamList may hold options. Only the exact, case-sensitive text
        /// "CREATEBODYFILE=FALSE" is recognised; it suppresses writing the body to a temp file.
        /// </summary>
        public bool GetMailParamFromFolderByEntryID(IBMDSyncUserObj AUserObj, string AFolder, string AID, ref string AParamList) {
            bool res;
            try {
                bool intCreateBodyFile = true;
                if (AParamList != null) {
                    intCreateBodyFile = !AParamList.Contains("CREATEBODYFILE=FALSE");
                }

                AParamList = string.Empty;
                ExchangeService intService = this.GetService(AUserObj);
                if (intService != null) {
                    EmailMessage intMailObj = null;
                    // The ID is first tried as a direct EWS item ID. IDs starting with "000" skip
                    // that attempt, and a failed attempt also falls through, to a scan of the
                    // named folder that maps the ID to an EWS unique ID.
                    if (AID.Substring(0, 3) == "000" || !this.GetMailFromID(intService, AID, true, ref intMailObj)) {
                        this.SetSyncError(TBMDSyncTypes.NO_ERROR, "");
                        Folder intFolder = this.IntGetPublicFolderByName(intService, AFolder.ToUpper());
                        if (intFolder != null) {
                            AID = this.IntGetMailUniqueIDByEntryID(intFolder, AID);
                            if (AID != string.Empty) {
                                this.GetMailFromID(intService, AID, true, ref intMailObj);
                            }
                        }
                    }

                    if (intMailObj != null) {
                        AParamList = "TPR_TELPROTBETREFF=" + TBMDSyncTypes.GetStringDef(intMailObj.Subject, string.Empty);
                        // The temp file name gets a fresh GUID from GetBMDGUID, so repeated calls
                        // do not overwrite each other's body files.
                        string intBodyFile = Path.Combine(TBMDSyncTypes.GetTempPath(), "HTMLBody_" + TBMDSyncTypes.GetBMDGUID() + ".txt");
                        string intBody = TBMDSyncTypes.GetStringDef(intMailObj.Body.Text, string.Empty);
                        string intAdvancedErrorMsg = string.Empty;
                        bool intWriteFile = true;
                        // With body files disabled, the key is still emitted with an empty value,
                        // so readers always find TPR_TELPROTTEXT.
                        if (intCreateBodyFile) {
                            AParamList = AParamList + "\r\nTPR_TELPROTTEXT=" + intBodyFile;
                            intWriteFile = TBMDSyncTypes.WriteStringToFile(intBodyFile, intBody, ref intAdvancedErrorMsg);
                        }
                        else {
                            AParamList = AParamList + "\r\nTPR_TELPROTTEXT=";
                        }

                        // If writing the body file failed, everything gathered so far is dropped
                        // and the write error text is reported under INT_ERROR_GETPARAMFROMFOLDERBYID.
                        if (intWriteFile) {
                            AParamList = AParamList + "\r\nTPR_TELPROTDATUM=" + intMailObj.DateTimeReceived.ToString("yyyyMMdd_HH:mm:ss");
                            AParamList = AParamList + "\r\nINS_EMAIL=" + TBMDSyncTypes.GetStringDef(intMailObj.Sender.Address, string.Empty);
                            // INS_EMAIL_EMP holds To and CC together. For To a@x;b@x and CC c@x it
                            // becomes "a@x;b@x;c@x", while INS_EMAIL_CC repeats "c@x" alone.
                            AParamList = AParamList + "\r\nINS_EMAIL_EMP=" + this.GetEMailAddressesAsString(intMailObj.ToRecipients);
                            string intTempAdress = this.GetEMailAddressesAsString(intMailObj.CcRecipients).Trim();
                            if (intTempAdress != string.Empty) {
                                AParamList = AParamList + ";" + intTempAdress;
                            }

                            AParamList = AParamList + "\r\nINS_EMAIL_CC=" + this.GetEMailAddressesAsString(intMailObj.CcRecipients);
                            object intValue = null;
                            // The same binary extended property is what
                            // IntGetMailUniqueIDByEntryID compares against, so TPR_EMAILLINK can
                            // be passed back later as AID.
                            ExtendedPropertyDefinition intEntryIDProperty = new ExtendedPropertyDefinition(4095, Microsoft.Exchange.WebServices.Data.MapiPropertyType.Binary);
                            intMailObj.TryGetProperty(intEntryIDProperty, out intValue);
                            AParamList = AParamList + "\r\nTPR_EMAILLINK=" + TBMDSyncTypes.ByteArrayToString((byte[])intValue);


                            // Attachment names are joined with '|'. For example, two files "a.pdf"
                            // and "b.txt" give ATTACHMENT_NAMES=a.pdf|b.txt after
                            // ATTACHMENT_COUNT=2.
                            if (intMailObj.Attachments != null && intMailObj.Attachments.Count > 0) {
                                AParamList = AParamList + "\r\nATTACHMENT_COUNT=" + intMailObj.Attachments.Count.ToString();
                                AParamList = AParamList + "\r\nATTACHMENT_NAMES=";
                                string intNameList = string.Empty;
                                foreach (Attachment intAttachment in intMailObj.Attachments) {
                                    if (intNameList == string.Empty) {
                                        intNameList = intAttachment.Name;
                                    }
                                    else {
                                        intNameList = intNameList + "|" + intAttachment.Name;
                                    }
                                }

                                AParamList = AParamList + intNameList;
                            }
                            else {
                                AParamList = AParamList + "\r\nATTACHMENT_COUNT=0";
                            }

                            // The message is loaded again with the flag false, and the short text
                            // is taken from that second load's body. If this reload fails, the
                            // TPR_TELPROTTEXT_SHORT line is simply omitted while the result stays
                            // true.
                            if (this.GetMailFromID(intService, intMailObj.Id.UniqueId, false, ref intMailObj)) {
                                intBody = TBMDSyncTypes.GetStringDef(intMailObj.Body.Text, string.Empty);
                                // Newlines are removed and carriage returns become spaces, so
                                // "a\r\nb" becomes "a b". The text is then trimmed and cut to at
                                // most 300 characters.
                                intBody = intBody.Replace("\n", "");
                                intBody = intBody.Replace("\r", " ");
                                intBody = intBody.Trim();
                                if (intBody.Length > 300) {
                                    intBody = intBody.Substring(0, 300);
                                }

                                AParamList = AParamList + "\r\nTPR_TELPROTTEXT_SHORT=" + intBody;
                            }

                            res = true;
                        }
                        else {
                            AParamList = string.Empty;
                            this.SetSyncError(TBMDSyncTypes.INT_ERROR_GETPARAMFROMFOLDERBYID, intAdvancedErrorMsg);
                            res = false;
                        }
                    }
                    else {
                        res = false;
                    }
                }
                else {
                    res = false;
                }
            } catch(Exception intException) {
                this.SetSyncError(TBMDSyncTypes.INT_ERROR_GETPARAMFROMFOLDERBYID, intException.Message + " StackTrace: " + intException.StackTrace);
                res = false;
            }
            return res;
        }
        /// <summary>
        /// Overwrites the subject of one mail. The folder must resolve even when the ID loads
        /// directly, because a missing folder returns false before any load is tried.
        /// </summary>
        public bool ChangeMailSubject(IBMDSyncUserObj AUserObj, string AFolder, string AMailEntryID, string ANewSubject) {
            bool res;
            try {
                ExchangeService intService = this.GetService(AUserObj);
                if (intService != null) {
                    Folder intFolder = this.IntGetPublicFolderByName(intService, AFolder.ToUpper());
                    if (intFolder != null) {
                        string intID = AMailEntryID;
                        EmailMessage intMailObj = null;
                        // The entry ID is tried as an EWS unique ID first; only if that load fails
                        // is the folder scanned to translate it.
                        if (!this.GetMailFromID(intService, intID, true, ref intMailObj)) {
                            intID = this.IntGetMailUniqueIDByEntryID(intFolder, AMailEntryID);
                            if (intID != string.Empty) {
                                this.GetMailFromID(intService, intID, true, ref intMailObj);
                            }
                        }

                        if (intMailObj != null) {
                            intMailObj.Subject = ANewSubject;
                            // AlwaysOverwrite replaces the server's subject even if the item
                            // changed since it was loaded.
                            intMailObj.Update(ConflictResolutionMode.AlwaysOverwrite);
                            res = true;
                        }
                        else {
                            res = false;
                        }
                    }
                    else {
                        res = false;
                    }
                }
                else {
                    res = false;
                }
            } catch(Exception intException) {
                this.SetSyncError(TBMDSyncTypes.INT_ERROR_CHANGEMAILSUBJECT, intException.Message + "\r\n" + intException.StackTrace);
                res = false;
            }
            return res;
        }
        /// <summary>
        /// Joins the addresses with ';' in collection order. An empty collection gives "", and any
        /// exception during enumeration also yields "" rather than a partial list.
        /// </summary>
        protected string GetEMailAddressesAsString(EmailAddressCollection ACollection) {
            string res = string.Empty;
            try {
                foreach (EmailAddress intAdress in ACollection) {
                    if (res == string.Empty) {
                        res = intAdress.Address;
                    }
                    else {
                        res = res + ";" + intAdress.Address;
                    }
                }
            } catch {
                res = string.Empty;
            }
            return res;
        }
        /// <summary>
        /// The registry value name is FDBUser + '_' + the upper-cased folder name under
        /// HKCU\SYNC_REG_SUBKEY. For user "u1" and folder "Orders" it reads "u1_ORDERS". Any
        /// exception, including a missing subkey, returns null so the caller searches the server
        /// instead.
        /// </summary>
        protected FolderId GetCachedFolder(string AFolderName) {
            FolderId res = null;
            try {
                RegistryKey intKey = Registry.CurrentUser;
                RegistryKey intSubKey = intKey.OpenSubKey(SYNC_REG_SUBKEY);
                if (intSubKey != null) {
                    res = intSubKey.GetValue(this.FDBUser + '_' + AFolderName.ToUpper(), "").ToString();
                }

                intSubKey.Close();
                intKey.Close();
            } catch {
                res = null;
            }
            return res;
        }
        /// <summary>
        /// Writes the folder's UniqueId under the same value name GetCachedFolder reads. A null ID
        /// stores an empty string, which is how a stale entry is invalidated. Registry errors are
        /// swallowed, so caching is best effort only.
        /// </summary>
        protected void SetCachedFolder(string AFolderName, FolderId AFolderID) {
            try {
                RegistryKey intKey = Registry.CurrentUser;
                RegistryKey intSubKey = intKey.CreateSubKey(SYNC_REG_SUBKEY);
                if (intSubKey != null) {
                    if (AFolderID == null) {
                        intSubKey.SetValue(this.FDBUser + '_' + AFolderName.ToUpper(), "");
                    }
                    else {
                        intSubKey.SetValue(this.FDBUser + '_' + AFolderName.ToUpper(), AFolderID.UniqueId);
                    }
                }

                intSubKey.Close();
                intKey.Close();
            } catch {
            }
        }
        /// <summary>
        /// Resolution order is: the cached ID, then PublicFoldersRoot, its child "SUPPORT", and the
        /// named child below that. AFolderName must already be upper-case for the child match.
        /// Returns null when any step fails, with the failure recorded by the inner call or here
        /// under INT_ERROR_CHANGEMAILSUBJECT.
        /// </summary>
        protected Folder IntGetPublicFolderByName(ExchangeService AService, string AFolderName) {
            Folder res = null;
            try {
                FolderId intCacheFolderID = this.GetCachedFolder(AFolderName);
                if (intCacheFolderID != null) {
                    try {
                        res = Folder.Bind(AService, intCacheFolderID);
                    } catch {
                        res = null;
                        this.SetCachedFolder(AFolderName, null);
                    }
                }

                if (res == null) {
                    Folder intFolder = Folder.Bind(AService, WellKnownFolderName.PublicFoldersRoot);
                    this.SetServerVersion(AService);
                    res = this.IntGetFolderByName(intFolder, "SUPPORT");
                    if (res != null) {
                        res = this.IntGetFolderByName(res, AFolderName);
                        if (res != null) {
                            // Only a fully resolved folder is cached; a missing SUPPORT or child
                            // folder leaves the registry untouched.
                            this.SetCachedFolder(AFolderName, res.Id);
                        }
                    }
                }
            } catch(Exception intException) {
                this.SetSyncError(TBMDSyncTypes.INT_ERROR_CHANGEMAILSUBJECT, intException.Message + " StackTrace: " + intException.StackTrace);
            }
            return res;
        }
        /// <summary>
        /// Maps a mail's hex-string entry ID to its EWS unique ID. It loads every item of the
        /// folder with only its ID and the binary property, converts each property with
        /// ByteArrayToString, and returns the first item whose string equals AMailEntryID exactly.
        /// When nothing matches, or on a null folder or any exception, it records INT_ERROR_INTGETMAILUNIQUEIDBYENTRYID and returns
        /// "".
        /// </summary>
        protected string IntGetMailUniqueIDByEntryID(Folder AFolder, string AMailEntryID) {
            try {
                if (AFolder != null) {
                    ExtendedPropertyDefinition intEntryIDProperty = new ExtendedPropertyDefinition(4095, Microsoft.Exchange.WebServices.Data.MapiPropertyType.Binary);
                    PropertySet intPropSet = new PropertySet(BasePropertySet.IdOnly, intEntryIDProperty);
                    SearchFilter.SearchFilterCollection intSearchFilterCollection = new SearchFilter.SearchFilterCollection(LogicalOperator.And);
                    intSearchFilterCollection.Add(new SearchFilter.IsEqualTo(intEntryIDProperty, AMailEntryID));
                    // The server returns at most its find limit per request, so the folder is
                    // read page by page until no more items are available.
                    ItemView intView = new ItemView(int.MaxValue);
                    intView.PropertySet = intPropSet;
                    FindItemsResults<Item> intResults;
                    do {
                        intResults = AFolder.FindItems(intView);
                        foreach (Item intItem in intResults) {
                            if (intItem != null) {
                                object intValue = null;
                                intItem.TryGetProperty(intEntryIDProperty, out intValue);
                                string intMailID = TBMDSyncTypes.ByteArrayToString((byte[])intValue);
                                if (intMailID == AMailEntryID) {
                                    return intItem.Id.UniqueId;
                                }
                            }
                        }
                        intView.Offset += intResults.Items.Count;
                    } while (intResults.MoreAvailable);

                    this.SetSyncError(TBMDSyncTypes.INT_ERROR_INTGETMAILUNIQUEIDBYENTRYID, "Cannot find Mail by ID (" + AMailEntryID + ")");
                }
                else {
                    this.SetSyncError(TBMDSyncTypes.INT_ERROR_INTGETMAILUNIQUEIDBYENTRYID, "Folder is null in IntGetMailUniqueIDByEntryID (" + AMailEntryID + ")");
                }
            } catch(Exception intException) {
                this.SetSyncError(TBMDSyncTypes.INT_ERROR_INTGETMAILUNIQUEIDBYENTRYID, "Cannot find Mail by ID (" + AMailEntryID + ") Error: " + intException.Message + " StackTrace: " + intException.StackTrace);
            }
            return "";
        }
        /// <summary>
        /// Converts the entry ID to an EWS ID through the server's ConvertId operation instead of
        /// scanning a folder. Returns "" and records INT_ERROR_INTGETMAILUNIQUEIDBYENTRYID if the conversion throws.
        /// </summary>
        protected string IntGetMailUniqueIDByEntryID_XX(ExchangeService AService, Folder AFolder, string AMailEntryID) {
            string res;
            try {
                AlternateId intAlternateID = new AlternateId();
                intAlternateID.Format = IdFormat.EntryId;
                intAlternateID.Mailbox = "MAILUSER@MAILHOST.EXAMPLE";
                intAlternateID.UniqueId = AMailEntryID;
                AlternateId intAltID = (AlternateId)AService.ConvertId(intAlternateID, IdFormat.EwsId);
                res = intAltID.UniqueId;
            } catch(Exception intException) {
                this.SetSyncError(TBMDSyncTypes.INT_ERROR_INTGETMAILUNIQUEIDBYENTRYID, "Cannot find Mail by ID (" + AMailEntryID + ") Error: " + intException.Message + " StackTrace: " + intException.StackTrace);
                res = "";
            }
            return res;
        }
        /// <summary>
        /// Searches only the direct children of AParentFolder and returns the first whose
        /// upper-cased display name equals AFolderName. AFolderName is not upper-cased here, so a
        /// mixed-case argument never matches. Returns null with INT_ERROR_CANNOT_FIND_FOLDER for no match or a null
        /// parent, and INT_ERROR_INTGETFOLDERBYNAME for an exception.
        /// </summary>
        protected Folder IntGetFolderByName(Folder AParentFolder, string AFolderName) {
            Folder res = null;
            try {
                if (AParentFolder != null) {
                    FolderView intFolderView = new FolderView(int.MaxValue);
                    PropertySet intPropSet = new PropertySet(BasePropertySet.IdOnly, new PropertyDefinitionBase[] { FolderSchema.DisplayName });
                    intFolderView.PropertySet = intPropSet;
                    FindFoldersResults intFindFolderResults = AParentFolder.FindFolders(intFolderView);
                    foreach (Folder intFolder in intFindFolderResults) {
                        if (intFolder.DisplayName.ToUpper() == AFolderName) {
                            return intFolder;
                        }
                    }

                    this.SetSyncError(TBMDSyncTypes.INT_ERROR_CANNOT_FIND_FOLDER, "Cannot find Folder (" + AFolderName + ") in Parentfolder (" + AParentFolder.DisplayName + ")");
                }
                else {
                    this.SetSyncError(TBMDSyncTypes.INT_ERROR_CANNOT_FIND_FOLDER, "Parentfolder is null! (" + AFolderName + ")");
                }
            } catch(Exception intException) {
                this.SetSyncError(TBMDSyncTypes.INT_ERROR_INTGETFOLDERBYNAME, "Cannot find Folder (" + AFolderName + ")\r\n" + intException.Message + "\r\n" + intException.StackTrace);
            }
            return res;
        }
        /// <summary>
        /// Time zones are used for every requested version except Exchange2007_SP1.
        /// </summary>
        protected bool UseTimeZones() {
            return this.FRequestExchangeVersion != ExchangeVersion.Exchange2007_SP1;
        }
        /// <summary>
        /// Compares versions through their integer mapping, so the result is true when
        /// FRequestExchangeVersion equals or exceeds AExchangeVersion.
        /// </summary>
        protected bool ServerVersionMin(ExchangeVersion AExchangeVersion) {
            return TBMDSyncTypes.GetExchangeVersionAsInt(this.FRequestExchangeVersion) >= TBMDSyncTypes.GetExchangeVersionAsInt(AExchangeVersion);
        }
        public bool WriteToLogFile(string AText, TBMDLogMessageType AMessageType) {
            bool res;
            try {
                // Every entry is prefixed with "TorsaRix: " and goes to FLogFileName; a logging
                // exception turns into false instead of propagating.
                res = VALNENEXBasicTools.WriteToLogFile("TorsaRix: " + AText, this.FLogFileName, this.FDBUser, AMessageType);
            } catch {
                res = false;
            }
            return res;
        }
        /// <summary>
        /// Debug logging is switched on only by the presence of an "EWSDebug" folder beside the
        /// main log file. Without that folder nothing is written and true is returned. With it, the
        /// function name, result and listener text go to EWSAPIDebug.log inside it.
        /// </summary>
        public bool WriteDebugInfoToLogFile(string AFunction, int AResult) {
            bool res;
            try {
                string intPath = Path.Combine(Path.GetDirectoryName(this.FLogFileName), "EWSDebug");
                if (Directory.Exists(intPath)) {
                    intPath = Path.Combine(intPath, "EWSAPIDebug.log");
                    res = VALNENEXBasicTools.WriteToLogFile("FUNKTION: " + AFunction + " RESULT: " + AResult.ToString() + "\r\n" + this.GetListenerText(true), intPath, this.FDBUser, TBMDLogMessageType.mtInformation);
                }
                else {
                    res = true;
                }
            } catch {
                res = false;
            }
            return res;
        }
        /// <summary>
        /// Writes the text format and body of both the VALNENEX task and the EWS task as four
        /// separate entries. An exception while reading them, for example a null body, is itself
        /// logged as an error instead of escaping.
        /// </summary>
        protected void WriteTaskToLog(IBMDSyncTaskObj ABMDTaskObj, Task AEWSTask) {
            try {
                this.WriteToLogFile("ADD VALNENEX TASK OBJEKT, TextAsHTML: " + ABMDTaskObj.TextAsHTML.ToString(), TBMDLogMessageType.mtInformation);
                this.WriteToLogFile("ADD VALNENEX TASK OBJEKT, BODY: " + ABMDTaskObj.Textdescription, TBMDLogMessageType.mtInformation);
                this.WriteToLogFile("ADD EWS TASK OBJEKT, TextAsHTML: " + AEWSTask.Body.BodyType.ToString(), TBMDLogMessageType.mtInformation);
                this.WriteToLogFile("ADD EWS TASK OBJEKT, BODY: " + ((string)AEWSTask.Body), TBMDLogMessageType.mtInformation);
            } catch(Exception intLogException) {
                this.WriteToLogFile("ERROR Write To Log: " + intLogException.Message + "\r\n" + intLogException.StackTrace, TBMDLogMessageType.mtError);
            }
        }
    }
}
