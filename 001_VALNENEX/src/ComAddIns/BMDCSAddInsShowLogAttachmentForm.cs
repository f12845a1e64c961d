/*
 * Lets the user pick one of a mail's .log or .zip attachments and either open it or hand it over
 * for archiving. SetMailItem fills the checklist from the mail, the Shown handler sets the
 * captions through Global_ParamObj's language, and SetArchivButton leaves at most the selected
 * item checked after each selection change. Open saves the selected attachment to the temp folder
 * and starts it through the shell. Archive saves the checked attachments to temp, zips them into
 * one file when there are several, and leaves the resulting path in FileName for the caller once
 * the dialog closes with OK.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Office = Microsoft.Office.Core;

using Microsoft.Office.Interop.Outlook;
using VALNENEX.Tools;
using System.Drawing;

namespace VALNENEX.ComAddIns
{
    public class BMDCSAddInsShowLogAttachmentForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Holds the dialog's result: the path of the saved attachment or zip, or empty when the
        /// dialog was cancelled or nothing was saved.
        /// </summary>
        public String FileName;
        /// <summary>
        /// Number of .log/.zip attachments listed by the last SetMailItem call.
        /// </summary>
        public int AttachmentCount;
        /// <summary>
        /// Name of the first listed attachment, or empty when no attachment matched.
        /// </summary>
        public String AttachmentName;
        protected Microsoft.Office.Interop.Outlook._MailItem FMailItem;

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Panel PButton;
        private System.Windows.Forms.Panel PAttachment;
        private System.Windows.Forms.Button BtOpen;
        private System.Windows.Forms.Button BtArchive;
        private System.Windows.Forms.Button BtCancel;

        /// <summary>
        /// Must be assigned before the form is shown, because the Shown handler, SetArchivButton
        /// and the Open and Archive handlers all read it.
        /// </summary>
        public TBMDAddInsParamObj Global_ParamObj;
        private System.Windows.Forms.CheckedListBox CLBAttachments;

        //###################################################################################################################################################

        public BMDCSAddInsShowLogAttachmentForm()
        {
            InitializeComponent();
            FileName = "";
            FMailItem = null;
            AttachmentCount = 0;
            AttachmentName = "";
        }

        public void SetMailItem(Microsoft.Office.Interop.Outlook._MailItem AMailItem)
        {
            FMailItem = AMailItem;
            AttachmentName = "";
            CLBAttachments.Items.Clear();
            if (FMailItem != null)
            {
                // Outlook's Attachments collection is 1-based, hence the i + 1 index.
                for (int i = 0; i < FMailItem.Attachments.Count; i++)
                {
                    // The comparison uses the upper-cased extension, so "Trace.Log" and "a.ZIP"
                    // both match.
                    string Ext = System.IO.Path.GetExtension(FMailItem.Attachments[i + 1].FileName).ToUpper();
                    if ((Ext == ".LOG") || (Ext == ".ZIP"))
                    {
                        CLBAttachments.Items.Add(FMailItem.Attachments[i + 1].FileName);
                    }

                    // This runs on every pass, so the first match gets selected and checked, and
                    // the test stops holding once a second match is listed. For example, a.log,
                    // b.txt and c.zip list a.log and c.zip, with a.log preselected and
                    // AttachmentName set to "a.log".
                    if (CLBAttachments.Items.Count == 1)
                    {
                        CLBAttachments.SelectedIndex = 0;
                        CLBAttachments.SetItemChecked(0, true);
                        AttachmentName = CLBAttachments.Items[0].ToString();
                    }
                }
            }
            AttachmentCount = CLBAttachments.Items.Count;
        }

        private void BtSelectAll_Click(System.Object sender, System.EventArgs e)
        {
            for (int i = 0; i < CLBAttachments.Items.Count; i++)
            {
                CLBAttachments.SetItemChecked(i, true);
            }
            SetArchivButton(sender);
        }

        private void BMDCSAddInsAddAttachmentForm_Shown(System.Object sender, System.EventArgs e)
        {
            // Captions come from LoadNLSStringEx for the language held in Global_ParamObj, so that
            // object has to be assigned by now.
            this.Text = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 96, '0', Global_ParamObj.ADDINS_Language, "Logdatei auswählen");
            BtArchive.Text = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 60, '0', Global_ParamObj.ADDINS_Language, "&Archivieren");
            BtOpen.Text = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 61, '0', Global_ParamObj.ADDINS_Language, "&Datei öffnen");
            BtCancel.Text = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(1, 1, '0', Global_ParamObj.ADDINS_Language, "Abbrechen");
            SetArchivButton(sender);
            BtArchive.Focus();
        }

        private void BtCancel_Click(System.Object sender, System.EventArgs e)
        {
            // BtCancel carries DialogResult.Cancel, so the dialog closes, and the empty FileName
            // tells the caller that nothing was chosen.
            FileName = "";
        }

        private void CLBAttachments_SelectedValueChanged(System.Object sender, System.EventArgs e)
        {
            SetArchivButton(sender);
        }

        private void SetArchivButton(System.Object sender)
        {
            // The reset leaves only the selected item checked, and the enabled state follows the
            // checks as they stand after it.
            for (int i = 0; i < CLBAttachments.Items.Count; i++)
            {
                CLBAttachments.SetItemChecked(i, false);
            }
            if (CLBAttachments.SelectedIndex > -1)
            {
                CLBAttachments.SetItemChecked(CLBAttachments.SelectedIndex, true);
            }
            BtArchive.Enabled = CLBAttachments.CheckedItems.Count > 0;
            // This caption replaces the Archive caption set in the Shown handler, and it is set
            // again on every selection change.
            BtArchive.Text = "&" + VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 92, '0', Global_ParamObj.ADDINS_Language, "Logdatei ansehen");
        }

        private void BtOpen_Click(System.Object sender, System.EventArgs e)
        {
            Process NewProzess = new Process();
            string SFileName = "";
            // Works on the highlighted item, not on the checked ones.
            if ((CLBAttachments.Items.Count > 0) && (CLBAttachments.SelectedItem != null))
            {
                try
                {
                    //Mailanhänge speichern
                    Microsoft.Office.Interop.Outlook.Attachment NewAttachment = Global_ParamObj.GetAttachmentByName(FMailItem, CLBAttachments.SelectedItem.ToString());
                    if (NewAttachment != null)
                    {
                        SFileName = Global_ParamObj.SaveAttachmentToTemp(NewAttachment, false);
                        if (VALNENEXFileTools.FileExists(SFileName))
                        {
                            NewProzess.StartInfo.FileName = SFileName;
                            // Shell execution opens the saved file with the program Windows
                            // associates with its extension.
                            NewProzess.StartInfo.UseShellExecute = true;
                            NewProzess.StartInfo.RedirectStandardOutput = false;
                            NewProzess.Start();
                        }
                    }
                }
                catch
                {
                    // SFileName is still empty here if the failure came before the attachment was
                    // saved.
                    VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEXBasicTools.LoadNLSStringEx(80061, 5, '0', Global_ParamObj.ADDINS_Language, "Outlook-Mail archivieren") + " (OPEN)",
                                    VALNENEXBasicTools.LoadNLSStringEx(80061, 6, '0', Global_ParamObj.ADDINS_Language, "Das Attachment konnte nicht in das TEMP-Verzeichnis kopiert werden!") + " (" + SFileName + ")");
                }
            }
        }

        private void BtArchive_Click(System.Object sender, System.EventArgs e)
        {
            // BtArchive carries DialogResult.OK, so the dialog closes after this handler and the
            // caller reads FileName, which stays empty if nothing could be saved.
            FileName = "";
            if (CLBAttachments.CheckedItems.Count > 0)
            {
                int I;
                Microsoft.Office.Interop.Outlook.Attachment NewAttachment;
                // A single checked attachment is passed on unzipped, and its temp path becomes
                // FileName.
                if (CLBAttachments.CheckedItems.Count == 1)
                {
                    for (I = 0; I < CLBAttachments.Items.Count; I++)
                    {
                        if (CLBAttachments.GetItemChecked(I))
                        {
                            NewAttachment = Global_ParamObj.GetAttachmentByName(FMailItem, CLBAttachments.Items[I].ToString());
                            if (NewAttachment != null)
                            {
                                FileName = Global_ParamObj.SaveAttachmentToTemp(NewAttachment, true);
                            }
                        }
                    }
                }
                else
                {
                    string NewFileName = "";
                    VALNENEX.Tools.TBMDStringList FileList = new VALNENEX.Tools.TBMDStringList();

                    for (I = 0; I < CLBAttachments.Items.Count; I++)
                    {
                        if (CLBAttachments.GetItemChecked(I))
                        {
                            //Mailanhänge speichern
                            NewAttachment = Global_ParamObj.GetAttachmentByName(FMailItem, CLBAttachments.Items[I].ToString());
                            if (NewAttachment != null)
                            {
                                NewFileName = Global_ParamObj.SaveAttachmentToTemp(NewAttachment, true);
                                // Attachments whose save returned an empty path are left out of
                                // the zip.
                                if (NewFileName != "")
                                {
                                    FileList.Add(NewFileName);
                                }
                            }
                        }
                    }

                    if (FileList.Count() > 0)
                    {
                        String ShowZIPErr = String.Empty;
                        VALNENEX.Tools.BMDZIP NewZip = new VALNENEX.Tools.BMDZIP();
                        // GetNewFileName receives ArchivZip.Zip in the temp folder as the base for
                        // the archive's path.
                        NewFileName = VALNENEX.Tools.VALNENEXFileTools.GetNewFileName(Path.Combine(VALNENEX.Tools.VALNENEXBasicTools.GetTempPath(), "ArchivZip.Zip"));

                        Boolean Ok = NewZip.ZipFiles(NewFileName, FileList, true, ref ShowZIPErr);

                        // On failure FileName stays empty, and the error shown carries the
                        // ShowZIPErr text that ZipFiles filled in.
                        if (Ok)
                        {
                            FileName = NewFileName;
                            
                        }
                        else
                        {
                            Global_ParamObj.ShowErrorMessage(VALNENEXBasicTools.LoadNLSStringEx(80061, 5, '0', Global_ParamObj.ADDINS_Language, "Outlook-Mail archivieren") + " (ZIP)",
                                            VALNENEXBasicTools.LoadNLSStringEx(80061, 182, '0', Global_ParamObj.ADDINS_Language, "Das Attachment konnte nicht gezippt werden!") + " (" + NewFileName + ")", 0, true, ShowZIPErr);
                        }
                        
                    }
                }
            }
        }

        #region Vom Designer generierter Code

        /// <summary>
        /// Bereinigen, der verwendeten Ressourcen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when disposing is true, that is, on an explicit Dispose
            // and not from the finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.PButton = new System.Windows.Forms.Panel();
            this.BtOpen = new System.Windows.Forms.Button();
            this.BtArchive = new System.Windows.Forms.Button();
            this.BtCancel = new System.Windows.Forms.Button();
            this.PAttachment = new System.Windows.Forms.Panel();
            this.CLBAttachments = new System.Windows.Forms.CheckedListBox();
            this.PButton.SuspendLayout();
            this.PAttachment.SuspendLayout();
            this.SuspendLayout();
            // 
            // PButton
            // 
            this.PButton.BackColor = System.Drawing.SystemColors.ControlLight;
            this.PButton.Controls.Add(this.BtOpen);
            this.PButton.Controls.Add(this.BtArchive);
            this.PButton.Controls.Add(this.BtCancel);
            this.PButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.PButton.Location = new System.Drawing.Point(3, 327);
            this.PButton.Name = "PButton";
            this.PButton.Size = new System.Drawing.Size(497, 42);
            this.PButton.TabIndex = 0;
            // 
            // BtOpen
            // 
            this.BtOpen.BackColor = System.Drawing.SystemColors.Control;
            this.BtOpen.Location = new System.Drawing.Point(6, 10);
            this.BtOpen.Name = "BtOpen";
            this.BtOpen.Size = new System.Drawing.Size(96, 24);
            this.BtOpen.TabIndex = 1;
            this.BtOpen.Text = "&Datei öffnen";
            this.BtOpen.UseVisualStyleBackColor = false;
            this.BtOpen.Click += new System.EventHandler(this.BtOpen_Click);
            // 
            // BtArchive
            // 
            this.BtArchive.BackColor = System.Drawing.SystemColors.Control;
            this.BtArchive.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.BtArchive.Enabled = false;
            this.BtArchive.Location = new System.Drawing.Point(229, 10);
            this.BtArchive.Name = "BtArchive";
            this.BtArchive.Size = new System.Drawing.Size(174, 24);
            this.BtArchive.TabIndex = 3;
            this.BtArchive.Text = "A&rchivieren";
            this.BtArchive.UseVisualStyleBackColor = false;
            this.BtArchive.Click += new System.EventHandler(this.BtArchive_Click);
            // 
            // BtCancel
            // 
            this.BtCancel.BackColor = System.Drawing.SystemColors.Control;
            this.BtCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BtCancel.Location = new System.Drawing.Point(409, 10);
            this.BtCancel.Name = "BtCancel";
            this.BtCancel.Size = new System.Drawing.Size(80, 24);
            this.BtCancel.TabIndex = 4;
            this.BtCancel.Text = "&Abbrechen";
            this.BtCancel.UseVisualStyleBackColor = false;
            this.BtCancel.Click += new System.EventHandler(this.BtCancel_Click);
            // 
            // PAttachment
            // 
            this.PAttachment.Controls.Add(this.CLBAttachments);
            this.PAttachment.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PAttachment.Location = new System.Drawing.Point(3, 3);
            this.PAttachment.Name = "PAttachment";
            this.PAttachment.Size = new System.Drawing.Size(497, 324);
            this.PAttachment.TabIndex = 1;
            // 
            // CLBAttachments
            // 
            this.CLBAttachments.CheckOnClick = true;
            this.CLBAttachments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CLBAttachments.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CLBAttachments.FormattingEnabled = true;
            this.CLBAttachments.IntegralHeight = false;
            this.CLBAttachments.Location = new System.Drawing.Point(0, 0);
            this.CLBAttachments.Name = "CLBAttachments";
            this.CLBAttachments.ScrollAlwaysVisible = true;
            this.CLBAttachments.Size = new System.Drawing.Size(497, 324);
            this.CLBAttachments.TabIndex = 0;
            this.CLBAttachments.ThreeDCheckBoxes = true;
            this.CLBAttachments.SelectedValueChanged += new System.EventHandler(this.CLBAttachments_SelectedValueChanged);
            // 
            // BMDCSAddInsAddAttachmentForm
            // 
            this.AcceptButton = this.BtArchive;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BtCancel;
            this.ClientSize = new System.Drawing.Size(503, 372);
            this.Controls.Add(this.PAttachment);
            this.Controls.Add(this.PButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "BMDCSAddInsAddAttachmentForm";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Mailanhang für das Archivieren auswählen";
            this.Shown += new System.EventHandler(this.BMDCSAddInsAddAttachmentForm_Shown);
            this.PButton.ResumeLayout(false);
            this.PAttachment.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion

    }
}
