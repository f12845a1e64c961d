// The explorer, read-window and compose jobs of the Outlook add-ins (004 Dalrinex, 005 CyteLor) against the in-memory Outlook.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using VALNENEX.ComAddIns;
using Xunit;

namespace VALNENEX.Tests
{
    /// <summary>
    /// Shares the "Addins" collection with the event tests, so the two classes never run against
    /// the settings at the same time.
    /// </summary>
    [Collection("Addins")]
    public class OutlookJobTests : IDisposable
    {
        readonly AddinEnv FEnv = new AddinEnv();
        readonly OutlookApplication FOutlook = new OutlookApplication();
        public void Dispose() { FEnv.Dispose(); }

        /// <summary>
        /// Every mail comes from the same sender at the same fixed time. Its body is "Text zu "
        /// plus the subject, which the task and ticket jobs check for.
        /// </summary>
        MailItem Deliver(string ASubject, params string[] AAttachments)
        {
            return FOutlook.DeliverMail("Anna Berger <anna@kunde.at>", "Test User <test.user@example.com>", null, ASubject, "Text zu " + ASubject,
                null, new DateTime(2024, 3, 5, 7, 8, 9), null, AAttachments);
        }

        /// <summary>
        /// Unlike Start in the event tests, OnStartupComplete is not called; these tests only click
        /// buttons.
        /// </summary>
        ADXAddinModule Load(params string[] AIni)
        {
            FEnv.Ini(AIni);
            return AddinEnv.Load<Dalrinex.BMDCSOutlookAddInsModule>(FOutlook);
        }

        /// <summary>
        /// Clicks the first button of the command on the given ribbon and returns the text of
        /// whatever was shown. The tests expect "" when nothing was shown.
        /// </summary>
        static string Click(ADXAddinModule AModule, TBMDCommandType ACommand, ADXRibbons ARibbons)
        {
            return AddinEnv.Click(AddinEnv.Buttons(AModule, ACommand, ARibbons).First());
        }

        /// <summary>
        /// Returns null, not "", when the mail has no status property.
        /// </summary>
        static string Status(MailItem AMail)
        {
            UserProperty p = AMail.UserProperties.Find("VALNENEX Archiv");
            return p == null ? null : p.Value.ToString();
        }

        /// <summary>
        /// Asks FEnv for ANo jobs and returns the one at index ANo - 1, with carriage returns
        /// removed so lines split on '\n'.
        /// </summary>
        string Job(int ANo = 1) { return FEnv.Jobs(ANo)[ANo - 1].Replace("\r", ""); }

        [Fact]
        public void Load_OutlookModules_RibbonsFollowTheSettings_AndOutlook2007GetsTheCommandBarPopup()
        {
            var m = Load("ADDINS_Send=1", "ADDINS_ArchiveAndClose=1", "ADDINS_MailDelete=0", "ADDINS_Task=1", "ADDINS_Einsatz=1");
            // Buttons are found below on the explorer, read and compose ribbons, which matches the
            // three tabs counted here.
            Assert.Equal(3, m.Components().OfType<ADXRibbonTab>().Count());
            Assert.NotEmpty(AddinEnv.Buttons(m, TBMDCommandType.ctMailArchiveSend, ADXRibbons.msrOutlookMailCompose));
            Assert.NotEmpty(AddinEnv.Buttons(m, TBMDCommandType.ctMailArchiveClose, ADXRibbons.msrOutlookMailRead));
            Assert.NotEmpty(AddinEnv.Buttons(m, TBMDCommandType.ctTask, ADXRibbons.msrOutlookExplorer));
            Assert.NotEmpty(AddinEnv.Buttons(m, TBMDCommandType.ctEinsatz, ADXRibbons.msrOutlookMailRead));
            // With ADDINS_MailDelete=0 there is no delete button on any ribbon, since no ribbon
            // filter is passed.
            Assert.Empty(AddinEnv.Buttons(m, TBMDCommandType.ctMailArchiveDelete));
            Assert.Empty(AddinEnv.Buttons(m, TBMDCommandType.ctTicket));
            // The task button exists on the explorer but not in the compose window.
            Assert.Empty(AddinEnv.Buttons(m, TBMDCommandType.ctTask, ADXRibbons.msrOutlookMailCompose));

            FEnv.Ini("ADDINS_Send=0", "ADDINS_ArchiveAndClose=0", "ADDINS_Dialog=1", "ADDINS_FIBU=1", "ADDINS_Ticket=1", "ADDINS_TicketNew=1", "ADDINS_TicketAdd=1", "ADDINS_ShowLog=1");
            // The admin module is loaded on a new in-memory Outlook with the settings just
            // written.
            var a = AddinEnv.Load<CyteLor.BMDCSOutlookAdminAddinModule>(new OutlookApplication());
            Assert.Empty(AddinEnv.Buttons(a, TBMDCommandType.ctMailArchiveSend));
            Assert.Empty(AddinEnv.Buttons(a, TBMDCommandType.ctMailArchiveClose));
            foreach (var c in new[] { TBMDCommandType.ctMailArchiveOpenDialog, TBMDCommandType.ctFIBU, TBMDCommandType.ctTicket, TBMDCommandType.ctTicketNew,
                TBMDCommandType.ctTicketAdd, TBMDCommandType.ctShowLog, TBMDCommandType.ctMailArchiveDelete, TBMDCommandType.ctMailArchiveAttachment })
                Assert.NotEmpty(AddinEnv.Buttons(a, c, ADXRibbons.msrOutlookExplorer));

            // Outlook 2007: the explorer gets the command bar "VALNENEXArchiv"; its button opens the popup, one sub-item per DB alias
            FEnv.Ini("ADDINS_DBList=DB1,DB2");
            var ol2007 = new OutlookApplication { Version = "12.0" };
            // The mail is selected before the module loads, so the popup's archive entry has a
            // mail to act on.
            var mail = ol2007.DeliverMail("Anna Berger <anna@kunde.at>", "Test User <test.user@example.com>", null, "Alt", "Text");
            ol2007.Select(mail);
            var m7 = AddinEnv.Load<Dalrinex.BMDCSOutlookAddInsModule>(ol2007);
            var bar = m7.Components().OfType<ADXOlExplorerCommandBar>().Single();
            Assert.Equal("VALNENEXArchiv", bar.CommandBarName);
            Assert.Equal(2, m7.Components().OfType<ADXRibbonTab>().Count()); // read and compose windows keep their ribbons
            // Mono's ContextMenuStrip(IContainer) does not join the container: the popup is the tools' own
            var popup = (ContextMenuStrip)typeof(BMDCSADXTools).GetField("FPopUp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(((Dalrinex.BMDCSOutlookAddInsModule)m7).lADXTools);
            // Clicking the bar's first control opens and fills the popup read through reflection
            // above. FormWatch.Run handles any form that appears.
            FormWatch.Run(() => bar.Controls[0].PerformClick());
            // The archive entry is picked by its ctDefault tag rather than by its text.
            var archive = popup.Items.OfType<ToolStripMenuItem>().First(x => (TBMDCommandType)x.Tag == TBMDCommandType.ctDefault);
            // There is one sub-item per alias in ADDINS_DBList, in list order, each named by the
            // entry text plus the alias in parentheses.
            Assert.Equal(new[] { archive.Text + " (DB1)", archive.Text + " (DB2)" }, archive.DropDownItems.OfType<ToolStripMenuItem>().Select(x => x.Text).ToArray());
            // Clicking the second sub-item shows no form and writes a job whose DBALIAS is that
            // alias.
            Assert.Equal("", string.Join("", FormWatch.Run(() => archive.DropDownItems[1].PerformClick())));
            Assert.Contains("DBALIAS=DB2\n", Job());
            // The popup is closed by hand, since nothing else closes it.
            popup.Close();
        }

        [Fact]
        public void ArchiveSelectedMail_WritesTheMsg_TheStatus_AndTheJob()
        {
            var mail = Deliver("Angebot 17");
            FOutlook.Select(mail);
            var m = Load();
            Assert.Equal("", Click(m, TBMDCommandType.ctDefault, ADXRibbons.msrOutlookExplorer));
            string job = Job();
            // The D= line holds the path of the saved .msg file, whose text has the mail's
            // headers.
            string msg = job.Split('\n').Single(x => x.StartsWith("  D=")).Substring(4);
            Assert.Equal(".msg", Path.GetExtension(msg));
            Assert.Contains("Subject: Angebot 17", File.ReadAllText(msg));
            // Z=1 marks a received mail; the sent mail in the last tests gets Z=2. A= is the fixed
            // receive time from Deliver, in the form asserted.
            foreach (string kv in new[] { "C=Angebot 17", "MAIL_ABS=anna@kunde.at", "MAIL_SEND=0", "Z=1", "A=20240305_07:08:09", "FUNC=MCS_DOKEDIT" })
                Assert.Contains("  " + kv + "\n", job);
            // MAIL_EMP holds the recipient, checked only through its address because the display
            // text around it may vary.
            Assert.Contains("  MAIL_EMP=", job);
            Assert.Contains("test.user@example.com", job);
            Assert.StartsWith("OK", Status(mail));
        }

        [Fact]
        public void ArchiveTwoSelectedMails_OneJobWithMultiselect_AMessageWithout_AndNotInANonMailFolder()
        {
            var a = Deliver("Erste");
            var b = Deliver("Zweite");
            FOutlook.Select(a, b);
            // With ADDINS_Multiselect=0, two selected mails give a message instead of a job.
            var m = Load("ADDINS_Multiselect=0");
            Assert.Contains("Es kann nur ein Mail archiviert werden!", Click(m, TBMDCommandType.ctDefault, ADXRibbons.msrOutlookExplorer));

            m = Load("ADDINS_Multiselect=1");
            // The item between the two mails is no mail; it is left out, and the second mail still
            // gets suffix _1.
            FOutlook.Select(a, new object(), b); // an item that is no mail (a meeting request) is left out
            Assert.Equal("", Click(m, TBMDCommandType.ctDefault, ADXRibbons.msrOutlookExplorer));
            string job = Job();
            // The first mail uses the plain keys, and each further mail adds the suffix _1, _2 and
            // so on.
            Assert.Contains("  C=Erste\n", job);
            Assert.Contains("  C_1=Zweite\n", job);
            Assert.Contains("  D_1=", job);

            FOutlook.SelectFolder(FOutlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar));
            // In a calendar folder the click only gives a message. Single() on Jobs(1) shows no
            // second job was written.
            Assert.Contains("Es können nur Mail's archiviert werden!", Click(m, TBMDCommandType.ctDefault, ADXRibbons.msrOutlookExplorer));
            Assert.Single(FEnv.Jobs(1));
        }

        [Fact]
        public void ArchiveAndClose_ArchiveAndDelete_AndArchiveFromCompose()
        {
            var read = Deliver("Lesen");
            FOutlook.OpenInspector(read);
            var m = Load();
            // Archive-and-close on the read window writes the job and closes the window, so no
            // inspector is left active.
            Assert.Equal("", Click(m, TBMDCommandType.ctMailArchiveClose, ADXRibbons.msrOutlookMailRead));
            Assert.Contains("  C=Lesen\n", Job(1));
            Assert.Null(FOutlook.ActiveInspector());

            var del = Deliver("Weg");
            FOutlook.Select(del);
            m = Load("ADDINS_MailDelete=1");
            Assert.Equal("", Click(m, TBMDCommandType.ctMailArchiveDelete, ADXRibbons.msrOutlookExplorer));
            // Archive-and-delete moves the mail into Deleted Items after its job is written.
            Assert.Equal("Deleted Items", ((MAPIFolder)((_MailItem)del).Parent).Name);

            var draft = (MailItem)FOutlook.CreateItem(OlItemType.olMailItem);
            draft.Subject = "Entwurf";
            draft.To = "kunde@example.org";
            FOutlook.OpenInspector(draft);
            // ADDINS_Send=0 leaves the plain archive button, ctDefault, on the compose ribbon; it
            // archives the unsent draft.
            m = Load("ADDINS_Send=0");
            Assert.Equal("", Click(m, TBMDCommandType.ctDefault, ADXRibbons.msrOutlookMailCompose));
            // Three jobs in total: read window, delete, compose. They are found by subject, so
            // their order does not matter.
            string[] jobs = FEnv.Jobs(3).Select(j => j.Replace("\r", "")).ToArray();
            Assert.Contains(jobs, j => j.Contains("  C=Weg\n"));
            string compose = jobs.Single(j => j.Contains("  C=Entwurf\n"));
            Assert.Contains("  MAIL_SEND=0\n", compose);
        }

        static string Value(string AJob, string AKey)
        {
            // Single() throws when the key is missing or appears twice. The cut skips two spaces,
            // the key and '='. For example, key "C" on "  C=Erste" gives Substring(4) = "Erste".
            return AJob.Split('\n').Single(x => x.StartsWith("  " + AKey + "=")).Substring(AKey.Length + 3);
        }

        [Fact]
        public void ArchiveAttachments_TheFormListsThem_ArchivePackWholeMailAndCancel()
        {
            // The HTML body shows logo.png through a cid: link, which makes it an inline image and
            // not a listed attachment.
            var mail = FOutlook.DeliverMail("Anna Berger <anna@kunde.at>", "Test User <test.user@example.com>", null, "Belege", "Text",
                "<p>Logo <img src=\"cid:logo.png\"></p>", null, null, FEnv.Doc("Rechnung.pdf", "PDF"), FEnv.Doc("Liste.txt", "TXT"), FEnv.Doc("logo.png", "PNG"));
            FOutlook.Select(mail);
            var m = Load();
            var button = AddinEnv.Buttons(m, TBMDCommandType.ctMailArchiveAttachment, ADXRibbons.msrOutlookExplorer).First();
            // Passing "BtArchive" as the button name answers the attachment form by pressing that
            // button.
            string shown = AddinEnv.Click(button, "BtArchive");
            // The form lists the two real attachments one per line, in mail order, and leaves out
            // the inline logo.
            Assert.Contains("Rechnung.pdf\nListe.txt", shown);
            Assert.DoesNotContain("logo.png", shown);
            string job = Job(1);
            // D and D_1 are the attachments' own files. C_1 carries the mail's subject.
            Assert.Equal("PDF", File.ReadAllText(Value(job, "D")));
            Assert.Equal("TXT", File.ReadAllText(Value(job, "D_1")));
            Assert.Equal("Belege", Value(job, "C_1"));

            AddinEnv.Click(button, "BtPackAndArchive");
            job = Job(2);
            // Pack-and-archive puts the attachments into one .zip, so there is no D_1.
            Assert.Equal(".zip", Path.GetExtension(Value(job, "D")).ToLower());
            Assert.DoesNotContain("  D_1=", job);

            AddinEnv.Click(button, null, f =>
            {
                CheckBox whole = FormWatch.Find<CheckBox>(f, c => c.Name == "CBContainerMail");
                // The handler waits for the form that has the whole-mail check box and returns
                // false until it appears.
                if (whole == null) return false;
                whole.Checked = true;
                FormWatch.Find<Button>(f, b => b.Name == "BtArchive").PerformClick();
                return true;
            });
            job = Job(3);
            // With the whole mail checked, D is the mail's .msg. The text attachment then moves to
            // D_2.
            Assert.Equal(".msg", Path.GetExtension(Value(job, "D")));
            Assert.Equal("TXT", File.ReadAllText(Value(job, "D_2")));

            AddinEnv.Click(button, "BtCancel");
            // Cancel must write no job. The pause lets a late one appear before the count is
            // checked.
            System.Threading.Thread.Sleep(1500);
            Assert.Equal(3, FEnv.Jobs(3).Length);
        }

        [Fact]
        public void ArchiveAttachments_TheSameAttachmentTwice_KeepsItsFileNameAndTitle()
        {
            FOutlook.Select(Deliver("Bilanz", FEnv.Doc("bilanz-2026.pdf", "PDF")));
            // ADDINS_Attachment_Betreff=1 makes the title the attachment's file name without its
            // extension.
            var button = AddinEnv.Buttons(Load("ADDINS_Attachment_Betreff=1"), TBMDCommandType.ctMailArchiveAttachment, ADXRibbons.msrOutlookExplorer).First();
            AddinEnv.Click(button, "BtArchive");
            AddinEnv.Click(button, "BtArchive");
            // Archiving the same attachment a second time keeps the same file name and title, with
            // no added suffix.
            foreach (int n in new[] { 1, 2 })
            {
                Assert.Equal("bilanz-2026.pdf", Path.GetFileName(Value(Job(n), "D")));
                Assert.Equal("bilanz-2026", Value(Job(n), "C"));
            }
        }

        [Fact]
        public void InternCommands_Task_Ticket_NewAndAddTicket_Einsatz()
        {
            var mail = Deliver("Server down");
            FOutlook.Select(mail);
            var m = Load("ADDINS_Task=1", "ADDINS_Ticket=1", "ADDINS_TicketNew=1", "ADDINS_TicketAdd=1", "ADDINS_Einsatz=1");
            var commands = new[] { TBMDCommandType.ctTask, TBMDCommandType.ctTicket, TBMDCommandType.ctTicketNew, TBMDCommandType.ctTicketAdd, TBMDCommandType.ctEinsatz };
            for (int i = 0; i < commands.Length; i++)
            {
                // Each command is clicked in turn. Calling Jobs(i + 1) and dropping the result
                // keeps each job in place before the next click, so jobs[] below follows the order
                // of commands.
                Assert.Equal("", Click(m, commands[i], ADXRibbons.msrOutlookExplorer));
                FEnv.Jobs(i + 1);
            }
            string[] jobs = FEnv.Jobs(5).Select(j => j.Replace("\r", "")).ToArray();
            Assert.Equal("MCS_MDAUFGABEMGR_COMADDIN", Value(jobs[0], "FUNC"));
            Assert.Equal("Server down", Value(jobs[0], "C"));
            // The task and ticket jobs hand over a file containing the mail body.
            Assert.Contains("Text zu Server down", File.ReadAllText(Value(jobs[0], "D")));
            Assert.Equal("MCS_MDAUFGABEMGR_TICKETADDIN", Value(jobs[1], "FUNC"));
            Assert.Contains("Text zu Server down", File.ReadAllText(Value(jobs[1], "D")));
            // The new-ticket and add-ticket jobs share the same fields: subject, sender, a link by
            // EntryID, the body as an RTF file, and a response file naming the EntryID.
            foreach (var t in new[] { jobs[2], jobs[3] })
            {
                Assert.Equal("Server down", Value(t, "TPR_TELPROTBETREFF"));
                Assert.Equal("anna@kunde.at", Value(t, "INS_EMAIL"));
                Assert.Equal(mail.EntryID, Value(t, "TPR_EMAILLINK"));
                Assert.StartsWith(@"{\rtf1", File.ReadAllText(Value(t, "TPR_TELPROTTEXT")));
                Assert.Contains("MAIL_ENTRYID=" + mail.EntryID, File.ReadAllLines(Value(t, "MAIL_RESPONSE_FILE")));
            }
            Assert.Equal("MCS_MDSUPPORTTRACKERMGR_NEWEMAIL", Value(jobs[2], "FUNC"));
            Assert.Equal("MCS_MDSUPPORTTRACKERMGR_ADDEMAIL", Value(jobs[3], "FUNC"));
            // The last command's job carries the subject as PCK_AG_BEZ and names a file that must
            // exist.
            Assert.Equal("MCS_FRMPEPSHOWALLGAG", Value(jobs[4], "FUNC"));
            Assert.Equal("Server down", Value(jobs[4], "PCK_AG_BEZ"));
            Assert.True(File.Exists(Value(jobs[4], "STP_FILENAME")));
        }

        MailItem DeliverScanAndLogMail()
        {
            string zip = Path.Combine(FEnv.Root, "belege.zip");
            // The using block closes the stream, so the zip is complete before it is attached.
            using (var z = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(zip)))
            {
                z.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry("scan1.tif"));
                z.Write(new byte[] { 1, 2, 3 }, 0, 3);
            }
            // The mail has a zip, a pdf, a text file and a log, so each form can show which of
            // them it accepts.
            var mail = FOutlook.DeliverMail("Anna Berger <anna@kunde.at>", "Test User <test.user@example.com>", null, "Belege", "Text", null, null, null,
                zip, FEnv.Doc("rechnung.pdf", "PDF"), FEnv.Doc("notiz.txt"), FEnv.Doc("server.log", "LOG"));
            FOutlook.Select(mail);
            return mail;
        }

        [Fact]
        public void Fibu_SavesAndUnzipsTheScanAttachmentsIntoTheScanFolder()
        {
            var mail = DeliverScanAndLogMail();
            // The scan folder is named after the mail's EntryID under BMDNTCS\BMDSCAN in the temp
            // path.
            string scan = Path.Combine(VALNENEX.Tools.VALNENEXBasicTools.GetTempPath(), "BMDNTCS", "BMDSCAN", mail.EntryID);
            if (Directory.Exists(scan))
                Directory.Delete(scan, true); // a folder left from an earlier run counts as "already imported"
            var m = Load("ADDINS_FIBU=1");
            Assert.Equal("", Click(m, TBMDCommandType.ctFIBU, ADXRibbons.msrOutlookExplorer));
            string job = Job(1);
            Assert.Equal("MCS_FRMSCAN_CREATE", Value(job, "FUNC"));
            // FILE_NAME points into that scan folder, so its directory must equal the expected
            // path.
            string dir = Path.GetDirectoryName(Value(job, "FILE_NAME"));
            Assert.Equal(scan, dir);
            // Only the pdf and the file unpacked from the zip land in the scan folder; the text
            // file, the log and the zip itself do not.
            Assert.Equal(new[] { "rechnung.pdf", "scan1.tif" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(x => x).ToArray());

            // a zip that cannot be read after a pdf: its error shows, and the pdf still goes to the scan
            FOutlook.Select(Deliver("Belege 2", FEnv.Doc("beleg.pdf", "PDF"), FEnv.Doc("kaputt.zip", "kein zip")));
            // The same module is clicked again on a new selection. The returned text holds the
            // unzip error, and the pdf's job is still written.
            Assert.Contains("UnZipFileToPath", Click(m, TBMDCommandType.ctFIBU, ADXRibbons.msrOutlookExplorer));
            Assert.Equal("beleg.pdf", Path.GetFileName(Value(Job(2), "FILE_NAME")));
        }

        [Fact]
        public void ShowLog_TheFormListsLogAndZipAttachments_AndHandsTheChosenOne()
        {
            DeliverScanAndLogMail();
            var m = Load("ADDINS_ShowLog=1");
            bool enabled = false;
            string shown = AddinEnv.Click(AddinEnv.Buttons(m, TBMDCommandType.ctShowLog, ADXRibbons.msrOutlookExplorer).First(), null, f =>
            {
                // The handler returns false until a form with a checked list box is shown.
                var list = FormWatch.Find<CheckedListBox>(f, c => true);
                if (list == null) return false;
                // the user unchecks the selected item, then selects another one
                list.SelectedIndex = list.Items.IndexOf("belege.zip");
                list.SetItemChecked(list.SelectedIndex, false);
                list.SelectedIndex = list.Items.IndexOf("server.log");
                Button archive = FormWatch.Find<Button>(f, b => b.Name == "BtArchive");
                // Enabled is read before the click: the button stays usable while an item is
                // selected, even after the earlier one was unchecked.
                enabled = archive.Enabled;
                archive.PerformClick();
                return true;
            });
            Assert.True(enabled);
            // The list offers the log and the zip but not the plain text file.
            Assert.Contains("server.log", shown);
            Assert.Contains("belege.zip", shown);
            Assert.DoesNotContain("notiz.txt", shown);
            string job = Job(1);
            Assert.Equal("MCS_FRMLOGVIEWER_CREATE", Value(job, "FUNC"));
            // The job's log file holds the content of server.log, so the selected item was handed
            // over and not the unchecked zip.
            Assert.Equal("LOG", File.ReadAllText(Value(job, "STP_LOG_FILENAME")));
        }

        [Fact]
        public void ArchiveAndSend_NeedsAnAddress_ThenTheSentMailIsArchivedFromEverySentFolder()
        {
            // The cast is needed to reach lADXTools, which the second-store part below uses.
            var m = (Dalrinex.BMDCSOutlookAddInsModule)Load("ADDINS_Send=1");
            var draft = (MailItem)FOutlook.CreateItem(OlItemType.olMailItem);
            draft.Subject = "Auftrag";
            FOutlook.OpenInspector(draft);
            // Without a recipient the send command only shows the message, and the draft stays
            // unsent.
            Assert.Contains("Sie müssen eine Mailadresse angeben!", Click(m, TBMDCommandType.ctMailArchiveSend, ADXRibbons.msrOutlookMailCompose));
            Assert.False(draft.Sent);

            draft.To = "kunde@example.org";
            Assert.Equal("", Click(m, TBMDCommandType.ctMailArchiveSend, ADXRibbons.msrOutlookMailCompose));
            // After the recipient is set, one click sends the mail, and its copy in Sent Items is
            // what gets archived.
            Assert.Equal(1, FOutlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail).Items.Count);
            string job = Job(1);
            Assert.Equal("Auftrag", Value(job, "C"));
            Assert.Equal("1", Value(job, "MAIL_SEND"));
            // Z=2 marks a sent mail, against Z=1 for a received one. MAIL_EMP is the To address
            // set above.
            Assert.Equal("2", Value(job, "Z"));
            Assert.Equal("kunde@example.org", Value(job, "MAIL_EMP"));

            // the Sent Items of another store are connected too, and a mark is used once
            var store2 = FOutlook.AddStore("Archiv-Postfach");
            // The second store's Sent Items is found by its name among the root folder's
            // subfolders.
            MAPIFolder sent2 = store2.GetRootFolder().Folders.Cast<MAPIFolder>().Single(f => f.Name == "Sent Items");
            var obj = m.lADXTools.GetAddInsObj();
            // MarkSendMailItem registers a mark for the subject "Zweitpostfach" without showing a
            // form. The next mail with that subject arriving in any Sent Items is then archived.
            Assert.Empty(FormWatch.Run(() => BMDCSAddInsFunction.MarkSendMailItem(FOutlook, obj, "Zweitpostfach", TBMDCommandType.ctMailArchiveSend, "", true)));
            FormWatch.Run(() => FOutlook.DeliverMail("Test User <test.user@example.com>", "kunde@example.org", null, "Zweitpostfach", "x", null, null, sent2));
            Assert.Equal("Zweitpostfach", Value(Job(2), "C"));
            // A second mail with the same subject arrives. The pause and the count of two show
            // that the mark was used up by the first mail.
            FormWatch.Run(() => FOutlook.DeliverMail("Test User <test.user@example.com>", "kunde@example.org", null, "Zweitpostfach", "x", null, null, sent2));
            System.Threading.Thread.Sleep(1500);
            Assert.Equal(2, FEnv.Jobs(2).Length);
        }

        [Fact]
        public void Addresses_ResolveThroughRecipient_ExchangeUser_GlobalAddressList_AndX400()
        {
            // The first entry has an SMTP address and a directory path; the second has only a path
            // whose ou is a domain.
            FOutlook.AddAddressEntry("Max Muster", "max@firma.at", "/o=Firma/ou=Exchange/cn=Recipients/cn=mmuster");
            FOutlook.AddAddressEntry("Hans Huber", "/o=Firma/ou=firma.at/cn=Recipients/cn=hhuber");
            var p = new TBMDAddInsParamObj();
            // Spaces, quotes and the trailing CR LF are stripped from a plain address.
            Assert.Equal("anna@kunde.at", BMDCSAddInsFunction.CheckeMailAddress(p, FOutlook, " 'anna@kunde.at'\r\n"));
            Assert.Equal("max@firma.at", BMDCSAddInsFunction.CheckeMailAddress(p, FOutlook, "Max Muster"));
            // With no SMTP address, the result joins the path's cn value and its ou value with
            // '@'.
            Assert.Equal("hhuber@firma.at", BMDCSAddInsFunction.CheckeMailAddress(p, FOutlook, "Hans Huber"));
            // A name with no address entry comes back unchanged, and null gives "".
            Assert.Equal("Niemand Bekannt", BMDCSAddInsFunction.CheckeMailAddress(p, FOutlook, "Niemand Bekannt"));
            Assert.Equal("", BMDCSAddInsFunction.CheckeMailAddress(p, FOutlook, null));
        }
    }
}
