/*
 * Lets the user pick which attachments of one Outlook mail to archive, and turns that choice into
 * a list of temporary file paths for the caller. The caller sets Global_ParamObj, calls
 * SetMailItem to fill the checked list, shows the dialog modally, and afterwards reads the result
 * through GetFileList. The Archive and Pack buttons both close the dialog with OK after their
 * click handlers have filled FFileList. Pack also zips those files into one archive. Cancel
 * empties the list, so the caller then receives nothing.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

using VALNENEX.Tools;
using Microsoft.Office.Interop.Outlook;

namespace VALNENEX.ComAddIns
{
    public partial class BMDCSAddInsAddMailAttachmentForm : Form
    {
        /// <summary>
        /// Temp file paths produced by the last archive action, which GetFileList hands out; empty
        /// after Cancel or a failed save.
        /// </summary>
        protected TBMDStringList FFileList;
        /// <summary>
        /// Kept parallel to CLBAttachments.Items: entry n holds, as a string, the Outlook
        /// attachment Index of list item n, because filtered attachments make list positions differ
        /// from collection positions.
        /// </summary>
        protected TBMDStringList FAttachmentIndexList;
        protected _MailItem FMailItem;
        /// <summary>
        /// Must be assigned before SetMailItem (when the mail has attachments) and before the
        /// dialog is shown, since both dereference it without a check.
        /// </summary>
        public TBMDAddInsParamObj Global_ParamObj;

        public BMDCSAddInsAddMailAttachmentForm()
        {
            this.InitializeComponent();
            this.FFileList = new TBMDStringList();
            this.FAttachmentIndexList = new TBMDStringList();
            this.FMailItem = null;
        }

        /// <summary>
        /// Rebuilds the list from scratch so a reused dialog keeps nothing from an earlier mail; a
        /// null mail leaves an empty list.
        /// </summary>
        public void SetMailItem(_MailItem AMailItem)
        {
            this.FFileList.Clear();
            this.FMailItem = AMailItem;
            this.CLBAttachments.Items.Clear();
            this.FAttachmentIndexList.Clear();
            if (this.FMailItem != null)
                for (int i = 0; i < this.FMailItem.Attachments.Count; i++)
                {
                    // Outlook collections are 1-based, hence i + 1; attachments rejected by
                    // CheckAttachment, which also receives the HTML body, are left out of both
                    // parallel lists.
                    if (Global_ParamObj.CheckAttachment(this.FMailItem.Attachments[i + 1], this.FMailItem.HTMLBody))
                    {
                        this.CLBAttachments.Items.Add(this.FMailItem.Attachments[i + 1].FileName);
                        this.FAttachmentIndexList.Add(this.FMailItem.Attachments[i + 1].Index.ToString());
                        // Selects the first added item so BtOpen has a target without a click.
                        if (this.CLBAttachments.Items.Count == 1)
                            this.CLBAttachments.SelectedIndex = 0;
                        this.CLBAttachments.SetItemChecked(this.CLBAttachments.Items.Count - 1, true);
                    }
                }
            // Called directly with null arguments; the handler ignores them and checks every item
            // again.
            this.BtSelectAll_Click(null, null);
        }

        private void BtSelectAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.CLBAttachments.Items.Count; i++)
                this.CLBAttachments.SetItemChecked(i, true);
        }

        /// <summary>
        /// Replaces the designer captions with localized texts, passing each designer caption as
        /// the fallback.
        /// </summary>
        private void BMDCSAddInsAddMailAttachmentForm_Shown(object sender, EventArgs e)
        {
            this.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, 59, '0', Global_ParamObj.ADDINS_Language,
                                                               "Mail-Dateien für das Archivieren auswählen");

            CBContainerMail.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, 178, '0', Global_ParamObj.ADDINS_Language,
                                                                "Gesamtes Mail und Anhänge archivieren");
            BtArchive.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, 60, '0', Global_ParamObj.ADDINS_Language, "&Archivieren");
            BtPackAndArchive.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, 63, '0', Global_ParamObj.ADDINS_Language,
                                                                 "&Packen und Archivieren");
            BtOpen.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, 61, '0', Global_ParamObj.ADDINS_Language, "&Datei öffnen");
            alleSelektierenToolStripMenuItem.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, 62, '0', Global_ParamObj.ADDINS_Language,
                                                                         "&Alle auswählen");
            alleNichtSelektierenToolStripMenuItem.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, 177, '0', Global_ParamObj.ADDINS_Language,
                                                                               "Alle &nicht auswählen");
            BtCancel.Text = VALNENEXBasicTools.LoadNLSStringEx(1, 1, '0', Global_ParamObj.ADDINS_Language, 
                                                    "Abbrechen");
            // Several checked attachments suggest packing into one zip, so focus goes to that
            // button; otherwise plain archiving gets it.
            if (this.CLBAttachments.CheckedItems.Count > 1)
                this.BtPackAndArchive.Focus();
            else
                this.BtArchive.Focus();

        }

        private void BtCancel_Click(object sender, EventArgs e)
        {
            this.FFileList.Clear();
        }

        /// <summary>
        /// Opens only the selected attachment: it is saved to the temp folder and started through
        /// the shell, so the program associated with its file type shows it. Nothing is added to
        /// FFileList.
        /// </summary>
        private void BtOpen_Click(object sender, EventArgs e)
        {
            Process AProc = new Process();
            string ATempFileName = "";
            if ((this.CLBAttachments.Items.Count > 0) && (this.CLBAttachments.SelectedItem != null))
                 try
                {
                    // An unparsable index becomes -1, which makes GetAttachmentByIndex return
                    // null, so nothing is opened.
                    Attachment AAttachment = GetAttachmentByIndex(VALNENEXBasicTools.StrToInt32Def(this.FAttachmentIndexList[this.CLBAttachments.SelectedIndex], -1));
                    if (AAttachment != null)
                    {
                        ATempFileName = Global_ParamObj.SaveAttachmentToTemp(AAttachment, false);
                        if (VALNENEXFileTools.FileExists(ATempFileName))
                        {
                            AProc.StartInfo.FileName = ATempFileName;
                            AProc.StartInfo.UseShellExecute = true;
                            AProc.StartInfo.RedirectStandardOutput = false;
                            AProc.Start();
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // ATempFileName is still empty here if the failure happened before the save
                    // returned.
                    VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEXBasicTools.LoadNLSStringEx(80061, 5, '0', Global_ParamObj.ADDINS_Language,
                                                                        "Outlook-Mail archivieren") + " (OPEN)",
                                                 VALNENEXBasicTools.LoadNLSStringEx(80061, 6, '0', Global_ParamObj.ADDINS_Language,
                                                                        "Das Attachment konnte nicht in das TEMP-Verzeichnis kopiert werden!") + " (" + ATempFileName + ")");
                }

        }

        /// <summary>
        /// Runs before the dialog closes with OK. On success the separately saved files are
        /// replaced by a single zip in the temp folder. If zipping fails, an error is shown and
        /// FFileList keeps the unzipped files; after a failed save it is emptied.
        /// </summary>
        private void BtPackAndArchive_Click(object sender, EventArgs e)
        {
            if (this.GenerateFileList() && (FFileList.Count() > 0))
            {
                string lZipErrorText = string.Empty;

                BMDZIP BZIP = new BMDZIP();
                string ZipFileName = string.Empty;
                // GetNewFileName derives the zip path from "ArchivZip.Zip" in the temp folder.
                ZipFileName = VALNENEXFileTools.GetNewFileName(Path.Combine(VALNENEXBasicTools.GetTempPath(), "ArchivZip.Zip"));
                if (BZIP.ZipFiles(ZipFileName, this.FFileList, true, ref lZipErrorText))
                {
                    // The originals are deleted only after ZipFiles reports success, so a failed
                    // zip never loses the saved attachments.
                    for (int i = 0; i < this.FFileList.Count(); i++)
                        VALNENEXFileTools.DeleteFile(this.FFileList[i]);
                    this.FFileList.Clear();
                    this.FFileList.Add(ZipFileName);
                }
                else
                    this.Global_ParamObj.ShowErrorMessage(
                        VALNENEXBasicTools.LoadNLSStringEx(80061, 5, '0', Global_ParamObj.ADDINS_Language,
                                                              "Outlook-Mail archivieren") + " (ZIP)",
                        VALNENEXBasicTools.LoadNLSStringEx(80061, 182, '0', Global_ParamObj.ADDINS_Language,
                                                              "Das Attachment konnte nicht gezippt werden!") + " (" +
                        ZipFileName + ")", 0, true, lZipErrorText);
            }
            else
                this.FFileList.Clear();

        }

        /// <summary>
        /// After a failed save the list is emptied, so the caller archives nothing.
        /// </summary>
        private void BtArchive_Click(object sender, EventArgs e)
        {
            if (!this.GenerateFileList())
                this.FFileList.Clear();

        }

        /// <summary>
        /// lSaveFailed is a failure flag and the method returns its negation. Example: three checked items
        /// where the second save returns an empty string: the first path is kept, lSaveFailed becomes true,
        /// the third item is skipped, and false is returned.
        /// </summary>
        private bool GenerateFileList()
        {
            bool lSaveFailed = false;
            string lFileName = string.Empty;
            this.FFileList.Clear();

            if (this.CBContainerMail.Checked)
            {
                lFileName = Global_ParamObj.GetNewOfficeFileName("", ".msg", 0, true);
                // SaveMailToFile returning false marks a failure, and then no attachment is saved
                // at all.
                lSaveFailed = !Global_ParamObj.SaveMailToFile(this.FMailItem, lFileName);    
                if (!lSaveFailed)
                    this.FFileList.Add(lFileName);
            }

            for (int i = 0; i < this.CLBAttachments.Items.Count; i++)
            {
                if (!lSaveFailed)
                    if (CLBAttachments.GetItemChecked(i))
                    {
                        Attachment AAttachment = GetAttachmentByIndex(VALNENEXBasicTools.StrToInt32Def(this.FAttachmentIndexList[i], -1));
                        // An attachment that cannot be found is skipped silently without counting
                        // as a failure.
                        if (AAttachment != null)
                        {
                            lFileName = Global_ParamObj.SaveAttachmentToTemp(AAttachment, true);
                            if (lFileName != string.Empty)
                                this.FFileList.Add(lFileName);
                            else
                                lSaveFailed = true;
                        }
                    }
            }
            return !lSaveFailed;
        }

        /// <summary>
        /// Returns null instead of throwing for a bad index such as -1 or for a missing mail, since
        /// every exception is caught.
        /// </summary>
        private Attachment GetAttachmentByIndex(int AIndex)
        {
            try
            {
                return this.FMailItem.Attachments[AIndex];
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Appends without clearing AFileList, so the caller decides whether earlier entries stay.
        /// </summary>
        public void GetFileList(TBMDStringList AFileList)
        {
            for (int i = 0; i < this.FFileList.Count(); i++)
                AFileList.Add(this.FFileList[i]);
        }

        private void alleSelektierenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.CLBAttachments.Items.Count; i++)
                this.CLBAttachments.SetItemChecked(i, true);
        }

        private void alleNichtSelektierenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.CLBAttachments.Items.Count; i++)
                this.CLBAttachments.SetItemChecked(i, false);
        }
    }
}
