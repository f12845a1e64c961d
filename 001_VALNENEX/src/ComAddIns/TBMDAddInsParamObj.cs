/*
 * TBMDAddInsParamObj: the settings of the ComAddIns (VALNENEXClient.ini, KEY=value), the log, the file helpers,
 * the mail helpers, the dialog lists, the send list and the mail rules (plain text files in the user directory).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Outlook = Microsoft.Office.Interop.Outlook;

using VALNENEX.Tools;

namespace VALNENEX.ComAddIns
{
	/// <summary>
	/// Each instance field whose name starts with "ADDINS_" doubles as an ini key. ReadParameter
	/// and WriteParameter find these fields by reflection, so adding such a field adds a setting
	/// with no other change. ADDINS_LogShortStr and the two dialog-list fields are excluded by
	/// IsSettingField.
	/// </summary>
	public class TBMDAddInsParamObj
	{
		public const string CONST_INIFILE = "VALNENEXClient.ini";
		public const string CONST_WHITELIST_FILE = "VALNENEXDialogWhiteList.txt";
		public const string CONST_BLACKLIST_FILE = "VALNENEXDialogBlackList.txt";
		public const string CONST_EXCEPTDOMAIN_FILE = "VALNENEXDialogExceptDomains.txt";
		public const string CONST_MAILRULES_FILE = "VALNENEXMailRules.txt";
		/// <summary>
		/// This is a prefix only: GetSendListFile appends the upper-cased user name and ".txt".
		/// </summary>
		public const string CONST_SENDLIST_FILE = "VALNENEXSendList_";

		// Settings (ini keys = field names) ------------------------------------------------------------------------------
		public string ADDINS_Language = "";
		public TBMDStringList ADDINS_DBList = new TBMDStringList();
		public int ADDINS_Icon = 0;
		public bool ADDINS_PosFirst = false;
		public bool ADDINS_Send = true;
		public bool ADDINS_ArchiveAndClose = true;
		public bool ADDINS_MailDelete = true;
		public bool ADDINS_Attachment = true;
		public bool ADDINS_Attachment_Betreff = false;
		public bool ADDINS_Dialog = false;
		public bool ADDINS_FIBU = false;
		public bool ADDINS_Task = false;
		public bool ADDINS_Ticket = false;
		public bool ADDINS_TicketNew = false;
		public bool ADDINS_TicketAdd = false;
		public bool ADDINS_ShowLog = false;
		public bool ADDINS_Einsatz = false;
		public bool ADDINS_Blacklist = true;
		public bool ADDINS_Whitelist = true;
		public bool ADDINS_Multiselect = false;
		public bool ADDINS_NTCS_Confirm = false;
		public bool ADDINS_Open = true;
		public bool ADDINS_AskOnSaveError = true;
		public int ADDINS_Wait = 0;
		public string ADDINS_ExeFile = "";
		public string ADDINS_StartDir = "";
		public string ADDINS_StartParameter = "";
		public bool ADDINS_ForceLogin = false;
		public string ADDINS_Company = "";
		public string ADDINS_ArchiveNumber = "";
		public string ADDINS_Firma = "";
		public string ADDINS_Kategorie = "";
		public bool ADDINS_Check_All_Stores_Off = false;
		public bool ADDINS_Mail_Enable = false;
		public bool ADDINS_Mail_SendMail = false;
		public bool ADDINS_Mail_CheckUnRead = false;
		public string ADDINS_ArchivDir = "";
		public string ADDINS_ExportFile = "";
		public string ADDINS_Mail_ArchivNummer = "";
		public string ADDINS_Mail_SpecialCompany = "";
		public string ADDINS_Mail_SpecialPersonenID = "";
		public bool ADDINS_Word_Disabled = false;
		public bool ADDINS_Excel_Disabled = false;
		public bool ADDINS_OutLook_Disabled = false;
		public bool ADDINS_PowerPoint_Disabled = false;
		/// <summary>
		/// The field is private, yet it is still read and written as a setting, because the
		/// reflection calls include BindingFlags.NonPublic. It decides whether ShowStepInfo logs
		/// anything.
		/// </summary>
		private bool ADDINS_Log = false;

		// State ---------------------------------------------------------------------------------------------------------------------
		public string ADDINS_LogShortStr = "";
		public TBMDStringList ADDINS_DialogWhiteList = new TBMDStringList();
		public TBMDStringList ADDINS_DialogBlackList = new TBMDStringList();
		/// <summary>
		/// Unlike the white and black lists, this list is only filled from its file and read by
		/// ExistsInExceptDomaen. It has no save method.
		/// </summary>
		private TBMDStringList FDialogExceptDomains = new TBMDStringList();
		public BMDCSADXTools ADXObj;
		/// <summary>
		/// Not a setting: IsSettingField only accepts names with the "ADDINS_" prefix, so these
		/// state fields never reach the ini file.
		/// </summary>
		public bool SentFromAddInSwitch = false;
		public string SentFromAddInDB = "";
		public DateTime DocumentLastSaveDate = DateTime.MinValue;
		private string FIniFile = "";
		private BMDCSAddInsImagesForm FImagesFRM;
		private VALNENEXProgressForm FProgressFRM;

		public TBMDAddInsParamObj()
		{
			// The constructor seeds "UNKNOWN", so ADDINS_DBList[0] exists before any ini is read.
			// GetDBString depends on that fallback entry.
			ADDINS_DBList.Add("UNKNOWN");
		}

		/// <summary>
		/// The form is created lazily on first access and then reused. GetIconIndex also touches
		/// it, so asking for an icon index creates the form.
		/// </summary>
		public BMDCSAddInsImagesForm AddInsImagesFRM
		{
			get
			{
				if (FImagesFRM == null)
					FImagesFRM = new BMDCSAddInsImagesForm();
				return FImagesFRM;
			}
		}

		public VALNENEXProgressForm AddInsProgressFRM
		{
			get
			{
				if (FProgressFRM == null)
					FProgressFRM = new VALNENEXProgressForm();
				return FProgressFRM;
			}
		}

		// Parameter ----------------------------------------------------------------------------------------------------------
		private static bool IsSettingField(FieldInfo AField)
		{
			// A field counts as a setting when it has the "ADDINS_" prefix, is not
			// ADDINS_LogShortStr, and is not a string list, except ADDINS_DBList. That keeps
			// ADDINS_DialogWhiteList and ADDINS_DialogBlackList out of the ini file.
			return AField.Name.StartsWith("ADDINS_") && AField.Name != "ADDINS_LogShortStr" &&
				(AField.FieldType != typeof(TBMDStringList) || AField.Name == "ADDINS_DBList");
		}

		private string GetSettingText(FieldInfo AField)
		{
			object lValue = AField.GetValue(this);
			// Booleans are written as "1" or "0", and SetSettingText reads them back the same way.
			if (lValue is bool)
				return (bool)lValue ? "1" : "0";
			if (lValue is TBMDStringList)
			{
				TBMDStringList lList = (TBMDStringList)lValue;
				string lText = "";
				// The list is joined with commas and no spaces; for example DB1, DB2 becomes
				// "DB1,DB2". SetSettingText splits on the same comma.
				for (int i = 0; i < lList.Count(); i++)
					lText += (i > 0 ? "," : "") + lList[i];
				return lText;
			}
			return Convert.ToString(lValue);
		}

		private void SetSettingText(FieldInfo AField, string AValue)
		{
			if (AField.FieldType == typeof(bool))
				AField.SetValue(this, AValue == "1" || AValue.ToUpper() == "TRUE" || AValue.ToUpper() == "JA");
			else if (AField.FieldType == typeof(int))
				AField.SetValue(this, VALNENEXBasicTools.StrToInt32Def(AValue, (int)AField.GetValue(this)));
			else if (AField.FieldType == typeof(TBMDStringList))
			{
				// Every list-typed setting lands in ADDINS_DBList, whatever field was passed.
				// IsSettingField admits no other list, so the two always match. Example: " DB1,
				// ,DB2" gives DB1 and DB2. A value with no entries falls back to "UNKNOWN".
				ADDINS_DBList.Clear();
				foreach (string lDB in AValue.Split(','))
					if (lDB.Trim() != "")
						ADDINS_DBList.Add(lDB.Trim());
				if (ADDINS_DBList.Count() == 0)
					ADDINS_DBList.Add("UNKNOWN");
			}
			else
				AField.SetValue(this, AValue);
		}

		private FieldInfo GetSettingField(string AName)
		{
			FieldInfo lField = GetType().GetField(AName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			// Returns null for unknown names and for fields IsSettingField rejects, so the ini
			// cannot set state fields such as ADXObj.
			return (lField != null && IsSettingField(lField)) ? lField : null;
		}

		public void ReadParameter()
		{
			int lStep = 1;
			try
			{
				// GetClientIni receives the default path in the user directory and may return
				// another path. FIniFile keeps that result, so WriteParameter later writes to the
				// same file.
				FIniFile = VALNENEXBasicTools.GetClientIni(Path.Combine(VALNENEXBasicTools.GetVALNENEXUserDirectory(), CONST_INIFILE));
				lStep = 2;
				if (File.Exists(FIniFile))
				{
					foreach (string lLine in File.ReadAllLines(FIniFile, Encoding.Default))
					{
						// Lines without "=" or starting with "=" are ignored, and so are unknown
						// keys. If a key appears twice, the later line wins because it is applied
						// last.
						int lPos = lLine.IndexOf('=');
						FieldInfo lField = (lPos > 0) ? GetSettingField(lLine.Substring(0, lPos).Trim()) : null;
						if (lField != null)
							SetSettingText(lField, lLine.Substring(lPos + 1).Trim());
					}
				}
				lStep = 3;
				string lNLSPath = "NLS";
				// The NLS folder sits next to ADDINS_ExeFile when that path has a directory part;
				// otherwise the relative "NLS" is used. The ini must therefore be read first,
				// because ADDINS_Language and ADDINS_ExeFile come from it.
				if (ADDINS_ExeFile.Trim() != "" && Path.GetDirectoryName(ADDINS_ExeFile) != "")
					lNLSPath = Path.Combine(Path.GetDirectoryName(ADDINS_ExeFile), "NLS");
				VALNENEXBasicTools.InitNLS(lNLSPath, ADDINS_Language);
				lStep = 4;
				// The dialog lists are reloaded on every ReadParameter call, after the settings.
				LoadDialogParamater();
				ShowStepInfo("TBMDAddInsParamObj.ReadParameter", lStep, "Parameter gelesen: " + FIniFile);
			}
			catch (Exception ex)
			{
				ShowErrorMessage("VALNENEXAddIn", "Error in TBMDAddInsParamObj.ReadParameter (" + FIniFile + ")", lStep, false, ex.ToString());
			}
		}

		public void WriteParameter()
		{
			int lStep = 1;
			try
			{
				// If ReadParameter never set the file name, the default path in the user directory
				// is used directly, without GetClientIni.
				if (FIniFile == "")
					FIniFile = Path.Combine(VALNENEXBasicTools.GetVALNENEXUserDirectory(), CONST_INIFILE);
				List<string> lLines = new List<string>();
				// The existing lines are kept, so comments, unknown keys and their order survive a
				// save. Only setting lines are replaced in place; missing ones are appended at the
				// end.
				if (File.Exists(FIniFile))
					lLines.AddRange(File.ReadAllLines(FIniFile, Encoding.Default));
				lStep = 2;
				foreach (FieldInfo lField in GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
				{
					if (!IsSettingField(lField))
						continue;
					// Only the first line with the key is replaced; any later duplicate stays. On
					// the next read, that duplicate then overrides the value just written.
					int lIndex = lLines.FindIndex(delegate(string s) { return s.IndexOf('=') > 0 && s.Substring(0, s.IndexOf('=')).Trim() == lField.Name; });
					if (lIndex >= 0)
						lLines[lIndex] = lField.Name + "=" + GetSettingText(lField);
					else
						lLines.Add(lField.Name + "=" + GetSettingText(lField));
				}
				lStep = 3;
				File.WriteAllLines(FIniFile, lLines.ToArray(), Encoding.Default);
				ShowStepInfo("TBMDAddInsParamObj.WriteParameter", lStep, "Parameter geschrieben: " + FIniFile);
			}
			catch (Exception ex)
			{
				ShowErrorMessage("VALNENEXAddIn", "Error in TBMDAddInsParamObj.WriteParameter (" + FIniFile + ")", lStep, false, ex.ToString());
			}
		}

		// Log / Messages ------------------------------------------------------------------------------------------------
		public void ShowStepInfo(string AFunction, int AStep, string AText)
		{
			// Step information is written only when ADDINS_Log is set; errors go through
			// ShowErrorMessage and are always logged.
			if (ADDINS_Log)
				VALNENEXBasicTools.WriteToLogFile(ADDINS_LogShortStr + " " + AFunction + " (Step: " + AStep.ToString() + "): " + AText, "", "", VALNENEXBasicTools.TBMDLogMessageType.mtInformation);
		}

		public void ShowErrorMessage(string ACaption, string AText, int AStep, bool AShowMessage, string AError)
		{
			// Every exception is swallowed, so the many catch blocks that call this method cannot
			// throw a second time while reporting.
			try
			{
				VALNENEXBasicTools.WriteToLogFile(ADDINS_LogShortStr + " " + ACaption + ": " + AText + " (Step: " + AStep.ToString() + ") " + AError, "", "", VALNENEXBasicTools.TBMDLogMessageType.mtError);
				if (AShowMessage)
					VALNENEXBasicTools.ShowVALNENEXErrorMessage(ACaption, AText, AStep, AError ?? "");
			}
			catch
			{
			}
		}

		public void ShowInfo(string ACaption, string AHostName, string AText, string ADB)
		{
			string lVersion = "";
			try
			{
				// GetHint fails when ADXObj is null, among other cases. The dialog then shows an
				// empty version line instead of failing.
				lVersion = ADXObj.GetHint(TBMDCommandType.ctDefault, true);
			}
			catch
			{
				lVersion = "";
			}
			VALNENEXBasicTools.ShowVALNENEXMessage(ACaption, ACaption + "\n" + AHostName + "\nDB: " + ADB + "\n" + lVersion + "\n\n" + AText);
		}

		public string GetNameFromCommandType(TBMDCommandType ACommandType)
		{
			return ACommandType.ToString();
		}

		public string GetTypeName(object AObject)
		{
			if (AObject == null)
				return "Nothing";
			// Mail items are named by their interface, because GetType on a COM object does not
			// give a meaningful class name.
			if (AObject is Outlook._MailItem)
				return "_MailItem";
			return AObject.GetType().Name;
		}

		public void AddInsReleaseComObject(string AFunction, string AName, int AStep, object AObject)
		{
			try
			{
				// Null and non-COM objects are ignored, so callers can pass any field without
				// checking it first.
				if (AObject != null && Marshal.IsComObject(AObject))
					Marshal.ReleaseComObject(AObject);
			}
			catch (Exception ex)
			{
				ShowErrorMessage("VALNENEXAddIn", "Error in " + AFunction + ": ReleaseComObject " + AName, AStep, false, ex.ToString());
			}
		}

		// Host / Ribbon ----------------------------------------------------------------------------------------------------
		public bool CheckOffiveVersion(TBMDOfficeVersion AVersion, bool AOrHigher)
		{
			TBMDOfficeVersion lVersion = GetOfficeVersion();
			return AOrHigher ? (lVersion >= AVersion) : (lVersion == AVersion);
		}

		// the version of the running host: the application the module is connected to, else the process (e.g. OUTLOOK.EXE)
		private TBMDOfficeVersion GetOfficeVersion()
		{
			// The host's version is tried first. Only when it gives 0 is the file version of the
			// current process's main module read.
			int lMajor = (ADXObj != null) ? ADXObj.GetHostMajorVersion() : 0;
			try
			{
				if (lMajor == 0)
					lMajor = VALNENEXFileTools.GetMajorVersion(Process.GetCurrentProcess().MainModule.FileName);
			}
			catch
			{
				lMajor = 0;
			}
			// 0 means no version could be found, and it is treated like the newest value. Example:
			// majors up to 9 give ov2000, 10 and 11 give ov2003, 12 gives ov2007, 14 gives ov2010,
			// and 13, 15, 16 and above all give ov2013.
			if (lMajor == 0)
				return TBMDOfficeVersion.ov2013;
			if (lMajor <= 9)
				return TBMDOfficeVersion.ov2000;
			if (lMajor <= 11)
				return TBMDOfficeVersion.ov2003;
			if (lMajor == 12)
				return TBMDOfficeVersion.ov2007;
			if (lMajor == 14)
				return TBMDOfficeVersion.ov2010;
			return TBMDOfficeVersion.ov2013;
		}

		public int GetIconIndex(int AImageIndex)
		{
			// An index outside the 16-pixel list falls back to 0, the first image.
			if (AImageIndex >= 0 && AImageIndex < AddInsImagesFRM.VALNENEXImageList16.Images.Count)
				return AImageIndex;
			return 0;
		}

		public string GetDBString(string AMenuText)
		{
			// Takes the text inside the last " (...)" suffix. For "Archiv (DB2)", lPos is 6, so
			// Substring(8, 12 - 6 - 3) gives "DB2". It is returned only if ADDINS_DBList contains
			// it; otherwise the first database is used.
			int lPos = AMenuText.LastIndexOf(" (");
			if (lPos >= 0 && AMenuText.EndsWith(")"))
			{
				string lDB = AMenuText.Substring(lPos + 2, AMenuText.Length - lPos - 3);
				if (ADDINS_DBList.IndexOf(lDB) >= 0)
					return lDB;
			}
			return ADDINS_DBList[0];
		}

		// Files ------------------------------------------------------------------------------------------------------------------
		public bool CheckNTCSPathes()
		{
			// The temp path is checked before the exe, and each failure shows its own message and
			// returns false at once.
			if (VALNENEXBasicTools.GetNTCSTmpPath() == "")
			{
				VALNENEXBasicTools.ShowVALNENEXMessage("VALNENEX-Archiv", "Das Temp-Verzeichnis konnte nicht angelegt werden! (" + Path.Combine(VALNENEXBasicTools.GetTempPath(), "BMDNTCS") + ")");
				return false;
			}
			if (!VALNENEXFileTools.FileExists(ADDINS_ExeFile))
			{
				VALNENEXBasicTools.ShowVALNENEXMessage("VALNENEX-Archiv", "Das Archivprogramm wurde nicht gefunden! (ADDINS_ExeFile: " + ADDINS_ExeFile + ")");
				return false;
			}
			return true;
		}

		public bool CheckPathForArchiveDialog()
		{
			// Same checks as CheckNTCSPathes plus the user directory, but silent: no message is
			// shown.
			return VALNENEXBasicTools.GetNTCSTmpPath() != "" && VALNENEXFileTools.FileExists(ADDINS_ExeFile) && VALNENEXBasicTools.GetVALNENEXUserDirectory() != "";
		}

		public string GetNewOfficeFileName(string APath, string AExtension, int AIndex, bool AUnique)
		{
			string lPath = (APath == "") ? VALNENEXBasicTools.GetNTCSTmpPath() : APath;
			// Index 0 or less adds no suffix. Example: index 2 with ".docx", not unique, gives
			// "<tmp>\VALNENEXDokument_2.docx". With AUnique a GUID is appended before the
			// extension.
			string lName = "VALNENEXDokument" + ((AIndex > 0) ? "_" + AIndex.ToString() : "");
			if (AUnique)
				return VALNENEXFileTools.GetNewFileName(Path.Combine(lPath, lName + "_" + VALNENEXBasicTools.GetBMDGUID() + AExtension));
			return Path.Combine(lPath, lName + AExtension);
		}

		public string GetNewArchivFileName()
		{
			return VALNENEXFileTools.GetNewFileName(Path.Combine(ADDINS_ArchivDir, VALNENEXBasicTools.GetBMDGUID() + ".msg"));
		}

		public static string GetAddInsNewTempFile(string APath, string AExtension)
		{
			string lPath = (APath == "") ? VALNENEXBasicTools.GetNTCSTmpPath() : APath;
			// An empty extension becomes ".ini", so the default temp file is a parameter file.
			return VALNENEXFileTools.GetNewFileName(Path.Combine(lPath, VALNENEXBasicTools.GetBMDGUID() + ((AExtension == "") ? ".ini" : AExtension)));
		}

		public bool IntRenameFile(string AFileName)
		{
			// A missing file counts as success, because there is nothing to move out of the way.
			if (!File.Exists(AFileName))
				return true;
			string lNewFileName = VALNENEXFileTools.RenameFile(AFileName, AFileName);
			ShowStepInfo("TBMDAddInsParamObj.IntRenameFile", 1, AFileName + " -> " + lNewFileName);
			// RenameFile is given the same name as source and target. An empty result counts as
			// failure.
			return lNewFileName != "";
		}

		public bool SaveArchivResponseParams(string AParamFile, string AFolderEntryID, string AStoreID, string AMailEntryID, string ASubject, string AArchivID, TBMDCommandType ACommand)
		{
			try
			{
				TBMDStringList lList = new TBMDStringList();
				// Plain KEY=value lines for the archive program's response. MAIL_COMMAND stores
				// the enum's numeric value, not its name.
				lList.Add("MAIL_FOLDERENTRYID=" + AFolderEntryID);
				lList.Add("MAIL_STOREID=" + AStoreID);
				lList.Add("MAIL_ENTRYID=" + AMailEntryID);
				lList.Add("MAIL_SUBJECT=" + ASubject);
				lList.Add("MAIL_ARCHIVID=" + AArchivID);
				lList.Add("MAIL_COMMAND=" + ((int)ACommand).ToString());
				lList.SaveToFile(AParamFile);
				return true;
			}
			catch (Exception ex)
			{
				ShowErrorMessage("VALNENEXAddIn", "Error in TBMDAddInsParamObj.SaveArchivResponseParams (" + AParamFile + ")", 1, false, ex.ToString());
				return false;
			}
		}

		// Mail --------------------------------------------------------------------------------------------------------------------
		public string GetPlainBody(Outlook._MailItem AMailItem)
		{
			// A null body is turned into "", so callers can search the text without a null check.
			return AMailItem.Body ?? "";
		}

		public bool SaveMailToFile(Outlook._MailItem AMailItem, string AFileName)
		{
			try
			{
				AMailItem.SaveAs(AFileName, Outlook.OlSaveAsType.olMSG);
				return true;
			}
			catch (Exception ex)
			{
				ShowErrorMessage("VALNENEXAddIn", "Error in TBMDAddInsParamObj.SaveMailToFile (" + AFileName + ")", 1, false, ex.ToString());
				return false;
			}
		}

		public bool CheckAttachment(Outlook.Attachment AAttachment, string AHTMLBody)
		{
			// An attachment counts as real when the HTML body does not reference it through "cid:"
			// plus its file name, compared without regard to case. A mail without an HTML body
			// counts every attachment.
			return AHTMLBody == null || AHTMLBody.IndexOf("cid:" + AAttachment.FileName, StringComparison.OrdinalIgnoreCase) < 0;
		}

		public bool CheckAttachments(Outlook._MailItem AMailItem)
		{
			// Outlook collections are 1-based, hence i runs from 1 to Count. The loop stops at the
			// first real attachment.
			for (int i = 1; i <= AMailItem.Attachments.Count; i++)
				if (CheckAttachment(AMailItem.Attachments[i], AMailItem.HTMLBody))
					return true;
			return false;
		}

		public Outlook.Attachment GetAttachmentByName(Outlook._MailItem AMailItem, string AFileName)
		{
			for (int i = 1; i <= AMailItem.Attachments.Count; i++)
				if (AMailItem.Attachments[i].FileName == AFileName)
					return AMailItem.Attachments[i];
			return null;
		}

		public string SaveAttachmentToTemp(Outlook.Attachment AAttachment, bool AForArchive)
		{
			string lFileName = "";
			try
			{
				// For archiving, each call gets a new GUID subfolder, so equal file names from
				// several mails do not overwrite each other. Viewing reuses one "View" folder and
				// deletes the old file first.
				string lPath = Path.Combine(VALNENEXBasicTools.GetNTCSTmpPath(), AForArchive ? VALNENEXBasicTools.GetBMDGUID() : "View");
				VALNENEXFileTools.ForceDirectories(lPath);
				lFileName = Path.Combine(lPath, AAttachment.FileName);
				if (!AForArchive)
					VALNENEXFileTools.DeleteFile(lFileName);
				AAttachment.SaveAsFile(lFileName);
				// Returns the full path; on any error it logs and returns "".
				return lFileName;
			}
			catch (Exception ex)
			{
				ShowErrorMessage("VALNENEXAddIn", "Error in TBMDAddInsParamObj.SaveAttachmentToTemp (" + lFileName + ")", 1, false, ex.ToString());
				return "";
			}
		}

		public void GetMailAttachmentFiles(Outlook._MailItem AMailItem, TBMDStringList AFileList)
		{
			int lStep = 1;
			try
			{
				using (BMDCSAddInsAddMailAttachmentForm lForm = new BMDCSAddInsAddMailAttachmentForm())
				{
					lForm.Global_ParamObj = this;
					lForm.SetMailItem(AMailItem);
					lStep = 2;
					// AFileList is filled only when the user confirms with OK. Cancelling leaves
					// it as the caller passed it.
					if (lForm.ShowDialog() == DialogResult.OK)
						lForm.GetFileList(AFileList);
					ShowStepInfo("TBMDAddInsParamObj.GetMailAttachmentFiles", lStep, ListToText(AFileList));
				}
			}
			catch (Exception ex)
			{
				ShowErrorMessage("VALNENEXAddIn", "Error in TBMDAddInsParamObj.GetMailAttachmentFiles", lStep, true, ex.ToString());
			}
		}

		public string GetShowLogFiles(Outlook._MailItem AMailItem)
		{
			int lStep = 1;
			string lFileName = "";
			try
			{
				using (BMDCSAddInsShowLogAttachmentForm lForm = new BMDCSAddInsShowLogAttachmentForm())
				{
					lForm.Global_ParamObj = this;
					lForm.SetMailItem(AMailItem);
					lStep = 2;
					// The dialog opens only when the mail has attachments for it; otherwise the
					// result stays "".
					if (lForm.AttachmentCount > 0 && lForm.ShowDialog() == DialogResult.OK)
						lFileName = lForm.FileName;
					ShowStepInfo("TBMDAddInsParamObj.GetShowLogFiles", lStep, lFileName);
				}
			}
			catch (Exception ex)
			{
				ShowErrorMessage("VALNENEXAddIn", "Error in TBMDAddInsParamObj.GetShowLogFiles", lStep, true, ex.ToString());
			}
			return lFileName;
		}

		public string GetMailKz(TBMDMailKz AMailKz)
		{
			// The enum's numeric value is passed on as text.
			return ((int)AMailKz).ToString();
		}

		public string GetWritePropertyName(TBMDMailPropertyStatus AStatus)
		{
			return "(Status " + ((int)AStatus).ToString() + ")";
		}

		public TBMDMailPropertyStatus GetWritePropertyStatus(string AText)
		{
			// Reverses GetWritePropertyName: a text ending in "(Status 3)" yields status 3.
			// Without that suffix, a text starting with "OK" counts as mpsOk, and anything else,
			// null included, as mpsNoStatus.
			Match lMatch = Regex.Match(AText ?? "", @"\(Status (\d+)\)$");
			if (lMatch.Success)
				return (TBMDMailPropertyStatus)int.Parse(lMatch.Groups[1].Value);
			if ((AText ?? "").StartsWith("OK"))
				return TBMDMailPropertyStatus.mpsOk;
			return TBMDMailPropertyStatus.mpsNoStatus;
		}

		// Send list: one line GUID\dbalias\vorgelegt?\Betreff per mark, one file per user -----------------------------
		private string GetSendListFile(string AUser)
		{
			return Path.Combine(VALNENEXBasicTools.GetVALNENEXUserDirectory(), CONST_SENDLIST_FILE + AUser.ToUpper() + ".txt");
		}

		public string AddGUIDSendList(string AUser, string ASubject, string ADB, bool ADoArchive)
		{
			string lGUID = VALNENEXBasicTools.GetBMDGUID();
			try
			{
				// One line per entry, made of GUID, database, archive flag "1" or "0", and the
				// subject with CR and LF turned into spaces, all separated by backslashes. The
				// subject is last, so it may itself contain backslashes. A single-line subject
				// keeps the entry to one line.
				File.AppendAllText(GetSendListFile(AUser), lGUID + "\\" + ADB + "\\" + (ADoArchive ? "1" : "0") + "\\" + (ASubject ?? "").Replace("\r", " ").Replace("\n", " ") + Environment.NewLine, Encoding.Default);
				ShowStepInfo("TBMDAddInsParamObj.AddGUIDSendList", 1, lGUID + " " + ADB + " " + ADoArchive.ToString() + " " + ASubject);
			}
			catch (Exception ex)
			{
				ShowErrorMessage("VALNENEXAddIn", "Error in TBMDAddInsParamObj.AddGUIDSendList (" + AUser + ")", 1, false, ex.ToString());
			}
			// The GUID is returned even when the append failed; that failure is only logged.
			return lGUID;
		}

		public bool CheckGUIDSendList(string AUser, string ASubject, out string ADB, out bool AArchivIt)
		{
			int lStep = 1;
			ADB = "";
			AArchivIt = false;
			try
			{
				string lFile = GetSendListFile(AUser);
				if (!File.Exists(lFile))
					return false;
				lStep = 2;
				List<string> lLines = new List<string>(File.ReadAllLines(lFile, Encoding.Default));
				// The subject is normalised exactly as in AddGUIDSendList, or a multi-line subject
				// would never match its stored entry.
				string lSubject = (ASubject ?? "").Replace("\r", " ").Replace("\n", " ");
				for (int i = 0; i < lLines.Count; i++)
				{
					// Splitting into at most 4 parts keeps backslashes inside the subject intact.
					// Lines with fewer than four parts are skipped.
					string[] lParts = lLines[i].Split(new char[] { '\\' }, 4);
					if (lParts.Length == 4 && lParts[3] == lSubject)
					{
						lStep = 3;
						ADB = lParts[1];
						AArchivIt = (lParts[2] == "1");
						// Only the first entry with this subject is consumed and the file is
						// rewritten at once. A second mail with the same subject then matches the
						// next entry.
						lLines.RemoveAt(i);
						File.WriteAllLines(lFile, lLines.ToArray(), Encoding.Default);
						ShowStepInfo("TBMDAddInsParamObj.CheckGUIDSendList", lStep, lParts[0] + " " + ADB + " " + AArchivIt.ToString() + " " + ASubject);
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				ShowErrorMessage("VALNENEXAddIn", "Error in TBMDAddInsParamObj.CheckGUIDSendList (" + AUser + ")", lStep, false, ex.ToString());
			}
			return false;
		}

		// Dialog lists: one upper-cased address (or domain) per line ------------------------------------------------
		private void LoadListFile(TBMDStringList AList, string AFileName)
		{
			// The list is cleared before loading, so a missing file leaves it empty. Entries are
			// trimmed and upper-cased, and duplicates and blank lines are dropped.
			AList.Clear();
			string lFile = Path.Combine(VALNENEXBasicTools.GetVALNENEXUserDirectory(), AFileName);
			if (File.Exists(lFile))
				foreach (string lLine in File.ReadAllLines(lFile, Encoding.Default))
					if (lLine.Trim() != "" && AList.IndexOf(lLine.Trim().ToUpper()) < 0)
						AList.Add(lLine.Trim().ToUpper());
		}

		private bool SaveListFile(TBMDStringList AList, string AFileName, TBMDStringList AAddList)
		{
			try
			{
				// With entries to add, the file is reloaded first and the new entries are merged
				// in, so changes other code wrote to the file are kept. With null, the list in
				// memory is saved as it is.
				if (AAddList != null)
				{
					LoadListFile(AList, AFileName);
					for (int i = 0; i < AAddList.Count(); i++)
						if (AAddList[i].Trim() != "" && AList.IndexOf(AAddList[i].Trim().ToUpper()) < 0)
							AList.Add(AAddList[i].Trim().ToUpper());
				}
				AList.SaveToFile(Path.Combine(VALNENEXBasicTools.GetVALNENEXUserDirectory(), AFileName));
				return true;
			}
			catch (Exception ex)
			{
				ShowErrorMessage("VALNENEXAddIn", "Error in TBMDAddInsParamObj.SaveListFile (" + AFileName + ")", 1, true, ex.ToString());
				return false;
			}
		}

		public void LoadDialogParamater()
		{
			LoadDialogWhiteList();
			LoadDialogBlackList();
			LoadListFile(FDialogExceptDomains, CONST_EXCEPTDOMAIN_FILE);
		}

		public void LoadDialogWhiteList()
		{
			LoadListFile(ADDINS_DialogWhiteList, CONST_WHITELIST_FILE);
		}

		public void LoadDialogBlackList()
		{
			LoadListFile(ADDINS_DialogBlackList, CONST_BLACKLIST_FILE);
		}

		public bool SaveDialogWhiteList(TBMDStringList AAddList)
		{
			return SaveListFile(ADDINS_DialogWhiteList, CONST_WHITELIST_FILE, AAddList);
		}

		public bool SaveDialogBlackList(TBMDStringList AAddList)
		{
			return SaveListFile(ADDINS_DialogBlackList, CONST_BLACKLIST_FILE, AAddList);
		}

		public bool ExistsInWhiteList(string AAddress)
		{
			// A plain, case-insensitive lookup of the whole address; the lists hold upper-cased
			// entries.
			return ADDINS_DialogWhiteList.IndexOf(AAddress.Trim().ToUpper()) >= 0;
		}

		public bool ExistsInBlackList(string AAddress)
		{
			return ADDINS_DialogBlackList.IndexOf(AAddress.Trim().ToUpper()) >= 0;
		}

		public bool ExistsInExceptDomaen(string AAddress)
		{
			// An address without "@" never matches a domain.
			int lPos = AAddress.LastIndexOf('@');
			if (lPos < 0)
				return false;
			string lDomain = AAddress.Substring(lPos + 1).Trim().ToUpper();
			for (int i = 0; i < FDialogExceptDomains.Count(); i++)
				if (FDialogExceptDomains[i].TrimStart('@') == lDomain)
					return true;
			return false;
		}

		public void ShowArchiveDialog(Outlook._Application AOutlookApp, bool AIsSendDialog, TBMDStringList AMailAddressList, Outlook._MailItem AMailItem, bool AIsSendItem, OnDialogHandler AOnClose)
		{
			int lStep = 1;
			try
			{
				using (BMDCSDialogForm lForm = new BMDCSDialogForm())
				{
					lStep = 2;
					lForm.Init(this, AIsSendDialog, AMailAddressList, AOutlookApp, AMailItem, AIsSendItem, AOnClose);
					lStep = 3;
					// Mono closes a modal form as soon as a button with a DialogResult is clicked, before its Click
					// handler runs; Ok and Cancel close the dialog themselves.
					ClearButtonDialogResults(lForm);
					lForm.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				ShowErrorMessage("Archivdialog öffnen", "Error in TBMDAddInsParamObj.ShowArchiveDialog", lStep, true, ex.ToString());
			}
		}

		private static void ClearButtonDialogResults(Control AControl)
		{
			foreach (Control lControl in AControl.Controls)
			{
				if (lControl is Button)
					((Button)lControl).DialogResult = DialogResult.None;
				// The call recurses into every child control, so buttons inside panels or group
				// boxes are reset too.
				ClearButtonDialogResults(lControl);
			}
		}

		// Mail rules (Account-Zuordnung): Adresse|@Domäne;ArchivNr;Firma;Kunde;Kategorie;Admin;Projekt;Beschreibung, "!" before the address = exception
		private string[] FindMailRule(TBMDStringList AAddresses)
		{
			string lFile = Path.Combine(VALNENEXBasicTools.GetVALNENEXUserDirectory(), CONST_MAILRULES_FILE);
			if (!File.Exists(lFile))
				return null;
			string[] lRules = File.ReadAllLines(lFile, Encoding.Default);
			// Addresses are tried in list order. For each address, pass 0 looks for an exact
			// address rule before pass 1 tries domain rules. So the first address's domain rule
			// wins over an exact rule for a later address.
			for (int i = 0; i < AAddresses.Count(); i++)
			{
				string lAddress = AAddresses[i].Trim().ToUpper();
				for (int lPass = 0; lPass < 2; lPass++)
					foreach (string lRule in lRules)
					{
						// Seven extra semicolons guarantee at least eight fields, so indexes 0 to
						// 7 are safe for short rules.
						string[] lFields = (lRule + ";;;;;;;").Split(';');
						// The "!" is stripped only for matching, so exception rules are found like
						// normal ones. GetMailArchivParams then recognises them by their raw first
						// field.
						string lKey = lFields[0].Trim().TrimStart('!').ToUpper();
						if (lRule.Trim() == "" || lRule.StartsWith("#") || lKey == "")
							continue;
						if ((lPass == 0 && lKey == lAddress) || (lPass == 1 && lKey.StartsWith("@") && lAddress.EndsWith(lKey)))
							return lFields;
					}
			}
			return null;
		}

		public bool GetMailArchivParams(TBMDStringList ASender, TBMDStringList ARecipients, ref string AArchivNo, ref string ACompany, ref string ACustomer, ref string ACategory,
			ref string AAdmin, ref string AProject, ref bool AIsSenderDefined, ref string AOutputMessage, ref TBMDMailRuleResult ARuleResult)
		{
			string[] lRule = FindMailRule(ASender);
			AIsSenderDefined = false;
			if (lRule == null)
			{
				lRule = FindMailRule(ARecipients);
				// AIsSenderDefined is true only when the sender list had no rule and a recipient
				// rule was found.
				AIsSenderDefined = (lRule != null);
			}
			if (lRule == null)
			{
				ARuleResult = TBMDMailRuleResult.mrrNotFound;
				return false;
			}
			// The message is the rule's description field or, when that is empty, its address key.
			// An exception rule keeps its "!" in this text.
			AOutputMessage = (lRule[7].Trim() != "") ? lRule[7].Trim() : lRule[0].Trim();
			// A matching exception rule returns false with mrrRuleExcept and leaves the ref
			// parameters untouched, except the output message.
			if (lRule[0].Trim().StartsWith("!"))
			{
				ARuleResult = TBMDMailRuleResult.mrrRuleExcept;
				return false;
			}
			AArchivNo = lRule[1].Trim();
			ACompany = lRule[2].Trim();
			ACustomer = lRule[3].Trim();
			ACategory = lRule[4].Trim();
			AAdmin = lRule[5].Trim();
			AProject = lRule[6].Trim();
			ARuleResult = TBMDMailRuleResult.mrrFound;
			return true;
		}

		public bool GetMailArchivParams2(string AMailABS, string AMailEMP, ref string AArchivNo, ref string ACompany, ref string ACustomer, ref string ACategory,
			ref string AAdmin, ref string AProject, ref string ARuleDescription)
		{
			TBMDStringList lSender = new TBMDStringList();
			TBMDStringList lRecipients = new TBMDStringList();
			// Both address strings are split on ";". The sender flag and rule result are not
			// passed back, and only the returned bool tells whether a rule was found.
			lSender.SetDelimitedTextEx(AMailABS ?? "", ';');
			lRecipients.SetDelimitedTextEx(AMailEMP ?? "", ';');
			bool lIsSenderDefined = false;
			TBMDMailRuleResult lRuleResult = TBMDMailRuleResult.mrrNotFound;
			return GetMailArchivParams(lSender, lRecipients, ref AArchivNo, ref ACompany, ref ACustomer, ref ACategory, ref AAdmin, ref AProject,
				ref lIsSenderDefined, ref ARuleDescription, ref lRuleResult);
		}

		// Static helpers -----------------------------------------------------------------------------------------------------
		public static string ListToText(TBMDStringList AList)
		{
			string lText = "";
			for (int i = 0; i < AList.Count(); i++)
				lText += (i > 0 ? "; " : "") + AList[i];
			return lText;
		}

		public static string GetStringDef(string AValue, string ADefault)
		{
			// Only null is replaced by the default; an empty string is returned as it is.
			return AValue ?? ADefault;
		}

		public static string IntToStrLen(string AValue, int ALen)
		{
			// Pads on the left with zeros: "7" with length 3 gives "007". Longer values are not
			// cut.
			return AValue.PadLeft(ALen, '0');
		}
	}
}
