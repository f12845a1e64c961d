// The Outlook event jobs (004 Dalrinex): the archive dialog from the menu, on ItemSend and on InspectorClose,
// automatic archiving of new, sent and unread mails by the mail rules, and Quit.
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
    /// xUnit runs the tests of one collection one after another. Every add-in test class here
    /// shares the "Addins" collection, so no two of them touch the settings and job files at the
    /// same time.
    /// </summary>
    [Collection("Addins")]
    public class OutlookEventTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own AddinEnv and
        /// in-memory Outlook. Only FEnv is released in Dispose.
        /// </summary>
        readonly AddinEnv FEnv = new AddinEnv();
        readonly OutlookApplication FOutlook = new OutlookApplication();
        public void Dispose() { FEnv.Dispose(); }

        /// <summary>
        /// The ini lines are written before Load, so the settings are in place when the module is
        /// created. OnStartupComplete is then called, because the event-driven jobs tested here
        /// hang on the startup of the add-in.
        /// </summary>
        Dalrinex.BMDCSOutlookAddInsModule Start(params string[] AIni)
        {
            FEnv.Ini(AIni);
            var m = AddinEnv.Load<Dalrinex.BMDCSOutlookAddInsModule>(FOutlook);
            m.OnStartupComplete();
            return m;
        }

        /// <summary>
        /// Every mail gets the same recipient and the same fixed receive time. A null AFolder is
        /// passed on unchanged to DeliverMail.
        /// </summary>
        MailItem Deliver(string AFrom, string ASubject, MAPIFolder AFolder = null)
        {
            return FOutlook.DeliverMail(AFrom, "Test User <test.user@example.com>", null, ASubject, "Text", null, new DateTime(2024, 3, 5, 7, 8, 9), AFolder);
        }

        /// <summary>
        /// Returns "" when the mail has no "VALNENEX Archiv" property, so StartsWith and Equal
        /// checks need no null test. The job tests' Status returns null instead.
        /// </summary>
        static string Status(MailItem AMail)
        {
            UserProperty p = AMail.UserProperties.Find("VALNENEX Archiv");
            return p == null ? "" : p.Value.ToString();
        }

        /// <summary>
        /// A missing list file reads as "", so Contains and DoesNotContain work before the add-in
        /// has written the list.
        /// </summary>
        string UserFile(string AName)
        {
            string f = Path.Combine(FEnv.UserDir, AName);
            return File.Exists(f) ? File.ReadAllText(f) : "";
        }

        // Answers the archive dialog with one of its choices (rbArchive, rbCancel, rbAllways, rbNever) and Ok.
        static Func<Form, bool> Choose(string AChoice)
        {
            // Any form that is not the archive dialog is left alone with false. True is returned
            // only once the radio button is set and Ok is pressed.
            return f =>
            {
                if (!(f is BMDCSDialogForm)) return false;
                // The choice must be checked before Ok is clicked, because Ok acts on whichever
                // radio button is checked at that moment.
                FormWatch.Find<RadioButton>(f, r => r.Name == AChoice).Checked = true;
                FormWatch.Find<Button>(f, b => b.Name == "bOk").PerformClick();
                return true;
            };
        }

        [Fact]
        public void Dialog_FromTheExplorerMenu_EachChoice()
        {
            // ADDINS_Dialog=1 is what makes the open-dialog command available in the explorer
            // ribbon.
            var m = Start("ADDINS_Dialog=1");
            var button = AddinEnv.Buttons(m, TBMDCommandType.ctMailArchiveOpenDialog, ADXRibbons.msrOutlookExplorer).First();
            string[] choices = { "rbArchive", "rbCancel", "rbAllways", "rbNever" };
            // Each mail's subject is the name of the choice it will be answered with. That lets
            // the C= line of a job tell which choice wrote it.
            var mails = choices.Select(c => Deliver("Anna Berger <anna@kunde.at>", c)).ToArray();
            string shown = "";
            // Mail i is selected and answered with choice i. Every dialog must show the sender's
            // address, which the click returns as text.
            for (int i = 0; i < 4; i++)
            {
                FOutlook.Select(mails[i]);
                shown = AddinEnv.Click(button, null, Choose(choices[i]));
                Assert.Contains("anna@kunde.at", shown);
            }
            // Only rbArchive and rbAllways write a job, so two are expected. Carriage returns are
            // removed so the split on '\n' below yields clean lines.
            string[] jobs = FEnv.Jobs(2).Select(j => j.Replace("\r", "")).ToArray();
            // "  C=" is four characters long, so Substring(4) leaves the subject. Sorting makes
            // the check independent of the order the job files are read in.
            Assert.Equal(new[] { "rbAllways", "rbArchive" }, jobs.Select(j => j.Split('\n').Single(x => x.StartsWith("  C=")).Substring(4)).OrderBy(x => x).ToArray());
            // rbCancel (mails[1]) and rbNever (mails[3]) write no job but mark the mail with the
            // not-archived text.
            Assert.StartsWith("Die Archivierung wurde nicht durchgeführt!", Status(mails[1]));
            Assert.StartsWith("Die Archivierung wurde nicht durchgeführt!", Status(mails[3]));
            // The stored address is upper-cased. The ItemSend test below shows black-list
            // addresses are archived without the dialog, and white-list addresses are skipped
            // without it.
            Assert.Contains("ANNA@KUNDE.AT", UserFile("VALNENEXDialogBlackList.txt"));
            Assert.Contains("ANNA@KUNDE.AT", UserFile("VALNENEXDialogWhiteList.txt"));

            // the white-list tab shows the list; unchecking and saving removes the address
            FOutlook.Select(mails[0]);
            // A second dialog on the first mail is used only to edit the white list, so no choice
            // is made and Ok is never pressed.
            AddinEnv.Click(button, null, f =>
            {
                if (!(f is BMDCSDialogForm)) return false;
                var list = FormWatch.Find<CheckedListBox>(f, c => c.Name == "clbWhitelist");
                var tabs = FormWatch.Find<TabControl>(f, c => true);
                tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(t => t.Contains(list)); // a button on a hidden tab cannot be clicked
                // The list holds exactly the one address stored by the earlier choice, in its
                // upper-case form.
                Assert.Equal(new object[] { "ANNA@KUNDE.AT" }, list.Items.Cast<object>().ToArray());
                // The entry is unchecked first, because the save button keeps only the checked
                // entries; the next assertion proves the unchecked one is gone.
                list.SetItemChecked(0, false);
                FormWatch.Find<Button>(f, b => b.Name == "bSaveWhitelist").PerformClick();
                // The form is closed by hand, since the handler ends without pressing Ok.
                f.Close();
                return true;
            });
            // The saved file no longer holds the unchecked address.
            Assert.DoesNotContain("ANNA@KUNDE.AT", UserFile("VALNENEXDialogWhiteList.txt"));
        }

        [Fact]
        public void Dialog_FromTheMenu_OnAMailInSentItems_ArchivesOnOk_AndMarksItOnCancel()
        {
            // Both mails go straight into Sent Items with the test user as sender, so the dialog
            // has to show the recipient's address.
            MAPIFolder sent = FOutlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
            var a = FOutlook.DeliverMail("Test User <test.user@example.com>", "anna@kunde.at", null, "Gesendet A", "x", null, null, sent);
            var b = FOutlook.DeliverMail("Test User <test.user@example.com>", "anna@kunde.at", null, "Gesendet B", "x", null, null, sent);
            var button = AddinEnv.Buttons(Start("ADDINS_Dialog=1"), TBMDCommandType.ctMailArchiveOpenDialog, ADXRibbons.msrOutlookExplorer).First();
            FOutlook.Select(a);
            Assert.Contains("anna@kunde.at", AddinEnv.Click(button, null, Choose("rbArchive")));
            // Single() proves Ok on the first mail wrote exactly one job.
            Assert.Contains("  C=Gesendet A", FEnv.Jobs(1).Single());
            FOutlook.Select(b);
            AddinEnv.Click(button, null, Choose("rbCancel"));
            // Cancel writes no job and marks the mail with the not-archived text instead.
            Assert.StartsWith("Die Archivierung wurde nicht durchgeführt!", Status(b));
        }

        [Fact]
        public void Dialog_FromTheExplorerMenu_ArchivesTheSelectedMail_NotTheOneOpenInAReadWindow()
        {
            var selected = Deliver("Anna Berger <anna@kunde.at>", "Ausgewaehlt");
            var open = Deliver("Anna Berger <anna@kunde.at>", "Geoeffnet");
            var button = AddinEnv.Buttons(Start("ADDINS_Dialog=1"), TBMDCommandType.ctMailArchiveOpenDialog, ADXRibbons.msrOutlookExplorer).First();
            // A read window is open on a different mail. The explorer button must still act on the
            // selection, which is checked through the subject in the job.
            FOutlook.OpenInspector(open);
            FOutlook.Select(selected);
            AddinEnv.Click(button, null, Choose("rbArchive"));
            Assert.Contains("  C=Ausgewaehlt", FEnv.Jobs(1).Single());
        }

        /// <summary>
        /// Returns an unsent draft. Calling Send() on it raises ItemSend, which the tests below
        /// answer through FormWatch.
        /// </summary>
        MailItem Compose(string ATo, string ASubject)
        {
            var draft = (MailItem)FOutlook.CreateItem(OlItemType.olMailItem);
            draft.To = ATo;
            draft.Subject = ASubject;
            return draft;
        }

        /// <summary>
        /// Looks the sent copy up by subject. Single() throws on zero or several matches, so
        /// subjects must be unique within a test.
        /// </summary>
        MailItem SentCopy(string ASubject)
        {
            return FOutlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail).Items.Cast<MailItem>().Single(x => x.Subject == ASubject);
        }

        [Fact]
        public void ItemSend_WithDialog_ArchiveCancel_WhiteListExceptDomainAndBlackList()
        {
            // The three list files are written before Start so the module sees them from its first
            // send. The except list holds a domain, not a full address.
            File.WriteAllLines(Path.Combine(FEnv.UserDir, "VALNENEXDialogWhiteList.txt"), new[] { "NIE@KUNDE.AT" });
            File.WriteAllLines(Path.Combine(FEnv.UserDir, "VALNENEXDialogBlackList.txt"), new[] { "IMMER@KUNDE.AT" });
            File.WriteAllLines(Path.Combine(FEnv.UserDir, "VALNENEXDialogExceptDomains.txt"), new[] { "@intern.at" });
            Start("ADDINS_Dialog=1");

            // FormWatch.Run sends the mail, answers the dialog with rbArchive, and returns the
            // texts of the forms shown, joined here with '|'.
            string shown = string.Join("|", FormWatch.Run(() => Compose("anna@kunde.at", "Senden 1").Send(), null, Choose("rbArchive")));
            Assert.Contains("anna@kunde.at", shown);
            string job = FEnv.Jobs(1)[0].Replace("\r", "");
            Assert.Contains("  C=Senden 1\n", job);
            // MAIL_SEND=1 marks a job that came from sending, not from the explorer.
            Assert.Contains("  MAIL_SEND=1\n", job);

            // Passing "bCancel" as the button name answers the dialog by pressing that button.
            FormWatch.Run(() => Compose("anna@kunde.at", "Senden 2").Send(), "bCancel");
            Assert.StartsWith("Die Archivierung wurde nicht durchgeführt!", Status(SentCopy("Senden 2")));

            // No form is shown: the lower-case recipient still matches the upper-case white-list
            // entry. The mail gets a status that GetWritePropertyStatus reads back as
            // mpsDialogList.
            Assert.Empty(FormWatch.Run(() => Compose("nie@kunde.at", "Senden 3").Send()));
            Assert.Equal(TBMDMailPropertyStatus.mpsDialogList, new TBMDAddInsParamObj().GetWritePropertyStatus(Status(SentCopy("Senden 3"))));
            // The recipient's domain is on the except list, so no dialog appears and the status
            // reads back as mpsDialogExceptList.
            Assert.Empty(FormWatch.Run(() => Compose("x@intern.at", "Senden 4").Send()));
            Assert.Equal(TBMDMailPropertyStatus.mpsDialogExceptList, new TBMDAddInsParamObj().GetWritePropertyStatus(Status(SentCopy("Senden 4"))));

            // A black-listed recipient gets no dialog but still produces a job, which is the
            // second job after Senden 1.
            Assert.Empty(FormWatch.Run(() => Compose("immer@kunde.at", "Senden 5").Send()));
            Assert.Contains(FEnv.Jobs(2), j => j.Contains("  C=Senden 5"));
            // The pause gives any late job time to appear. The count then shows that Senden 2, 3
            // and 4 wrote none.
            System.Threading.Thread.Sleep(1000);
            Assert.Equal(2, FEnv.Jobs(2).Length);
        }

        [Fact]
        public void ItemSend_ToAnUnlistedAndABlackListedAddress_AsksWithTheDialog()
        {
            File.WriteAllLines(Path.Combine(FEnv.UserDir, "VALNENEXDialogBlackList.txt"), new[] { "IMMER@KUNDE.AT" });
            Start("ADDINS_Dialog=1");
            // One recipient on the black list is not enough; the other, unlisted recipient still
            // brings up the dialog, and Cancel marks the sent copy.
            string shown = string.Join("|", FormWatch.Run(() => Compose("anna@kunde.at; immer@kunde.at", "Gemischt").Send(), "bCancel"));
            Assert.Contains("anna@kunde.at", shown);
            Assert.StartsWith("Die Archivierung wurde nicht durchgeführt!", Status(SentCopy("Gemischt")));
        }

        [Fact]
        public void InspectorClose_OfAnUnreadReceivedMail_MarksItReadAndOpensTheDialog()
        {
            Start("ADDINS_Dialog=1");
            var mail = Deliver("Anna Berger <anna@kunde.at>", "Gelesen");
            // The inspector is kept so its Close can be run inside FormWatch, which answers the
            // dialog that closing raises.
            Inspector i = FOutlook.OpenInspector(mail);
            string shown = string.Join("|", FormWatch.Run(() => i.Close(OlInspectorClose.olSave), null, Choose("rbCancel")));
            Assert.Contains("anna@kunde.at", shown);
            // Closing the window marks the unread mail as read, as well as asking about the
            // archive.
            Assert.False(mail.UnRead);
            Assert.StartsWith("Die Archivierung wurde nicht durchgeführt!", Status(mail));

            // no dialog for a mail opened from a .msg file, nor for one already archived (mpsOk)
            string msg = Path.Combine(FEnv.Root, "alt.msg");
            // The mail is saved as a .msg under the test root, and the inspector is then opened on
            // the file rather than on the stored mail.
            mail.SaveAs(msg, OlSaveAsType.olMSG);
            i = FOutlook.OpenInspector(FOutlook.OpenMailFile(msg));
            Assert.Empty(FormWatch.Run(() => i.Close(OlInspectorClose.olDiscard)));
            var ok = Deliver("Anna Berger <anna@kunde.at>", "Schon archiviert");
            // A mail whose property already carries the mpsOk status gets no dialog on close.
            BMDCSAddInsFunction.WriteMailUserProperty(new TBMDAddInsParamObj(), ok, "OK", TBMDMailPropertyStatus.mpsOk);
            i = FOutlook.OpenInspector(ok);
            Assert.Empty(FormWatch.Run(() => i.Close(OlInspectorClose.olDiscard)));
        }

        /// <summary>
        /// The rules file is written before the ini lines are returned, so callers can pass them
        /// straight to Start. The "!" before the second address turns it into an exception, as the
        /// news status below shows. The third rule's 9 and 9999 match the special company and
        /// person settings.
        /// </summary>
        string[] AutoIni()
        {
            File.WriteAllLines(Path.Combine(FEnv.UserDir, "VALNENEXMailRules.txt"), new[] {
                "@kunde.at;7;1;1000;Post;;;Kunde",
                "!news@kunde.at;;;;;;;Newsletter",
                "spezial@kunde.at;;9;9999;;;;Spezial" });
            // The archive folder is created empty, because the tests count the files the add-in
            // puts in it.
            Directory.CreateDirectory(Path.Combine(FEnv.Root, "archiv"));
            return new[] { "ADDINS_Mail_Enable=1", "ADDINS_ArchivDir=" + Path.Combine(FEnv.Root, "archiv"),
                "ADDINS_ExportFile=" + Path.Combine(FEnv.Root, "export.txt"), "ADDINS_Mail_SpecialCompany=9", "ADDINS_Mail_SpecialPersonenID=9999" };
        }

        [Fact]
        public void NewMail_IsArchivedInTheBackgroundByTheRules()
        {
            Start(AutoIni());
            // The four senders cover a rule match, an exception, an address no rule covers, and
            // the special rule.
            var ok = Deliver("Anna Berger <anna@kunde.at>", "Neu");
            var news = Deliver("Newsletter <news@kunde.at>", "News");
            var none = Deliver("Otto <otto@fremd.at>", "Fremd");
            var special = Deliver("Spezial <spezial@kunde.at>", "Spezial");

            Assert.StartsWith("OK (automatisch, von Anna Berger", Status(ok));
            Assert.StartsWith("Nicht archiviert - Ausnahmeregel", Status(news));
            Assert.Contains("Keine Account-Zuordnung gefunden!", Status(none));
            Assert.Contains("Standardkunde: 9 - 9999", Status(special));
            // Only two of the four mails end up as files in the archive folder and as lines in the
            // export file.
            string[] msgs = Directory.GetFiles(Path.Combine(FEnv.Root, "archiv"));
            Assert.Equal(2, msgs.Length);
            string[] export = File.ReadAllLines(Path.Combine(FEnv.Root, "export.txt"));
            Assert.Equal(2, export.Length);
            // The first export line belongs to the "Neu" mail. It starts with the rule's 7, 1000
            // and Post, then the path of the archived file whose text has "Subject: Neu". The 1
            // after the subject becomes 2 for the sent mail below.
            Assert.StartsWith("7;1000;;Post;" + msgs.Single(x => File.ReadAllText(x).Contains("Subject: Neu")) + ";Neu;;;;1;20240305;", export[0]);
        }

        [Fact]
        public void SentMail_WithMailSendMail_IsMarkedOnSend_AndArchivedInTheBackground()
        {
            // ADDINS_Mail_SendMail=1 adds sent mails to the automatic archiving.
            Start(AutoIni().Concat(new[] { "ADDINS_Mail_SendMail=1" }).ToArray());
            Assert.Empty(FormWatch.Run(() => Compose("anna@kunde.at", "Gesendet").Send()));
            // Unlike a received mail ("von" and the sender), a sent mail's status names the
            // recipient after "an".
            Assert.StartsWith("OK (automatisch, an anna@kunde.at", Status(SentCopy("Gesendet")));
            string line = File.ReadAllLines(Path.Combine(FEnv.Root, "export.txt")).Single();
            Assert.Contains(";Gesendet;;;;2;", line);
            Assert.Contains("$EOD$DOK_DISPLAY_POSTKZ=1$EOD$", line);
        }

        [Fact]
        public void UnreadScan_OnAutoDiscoverComplete_ArchivesUnreadMailsWithoutStatus_InTheInboxTree()
        {
            // The subfolder lets the test show that the scan goes below the Inbox itself.
            MAPIFolder sub = FOutlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Folders.Add("Kunden");
            var a = Deliver("Anna Berger <anna@kunde.at>", "U1");
            var b = Deliver("Anna Berger <anna@kunde.at>", "U2");
            var c = Deliver("Anna Berger <anna@kunde.at>", "U3", sub);
            var read = Deliver("Anna Berger <anna@kunde.at>", "Gelesen");
            // The mail marked read and the mail given a cancel status must both be left out of the
            // scan.
            read.UnRead = false;
            var done = Deliver("Anna Berger <anna@kunde.at>", "Erledigt");
            BMDCSAddInsFunction.WriteMailUserProperty(new TBMDAddInsParamObj(), done, "Die Archivierung wurde nicht durchgeführt!", TBMDMailPropertyStatus.mpsCancel);
            // The progress form is fetched before the event is raised, so its VisibleChanged can
            // be hooked in time.
            var progress = Start(AutoIni().Concat(new[] { "ADDINS_Mail_CheckUnRead=1" }).ToArray()).lADXTools.GetAddInsObj().AddInsProgressFRM;
            string shown = null; // the scan runs inside the event: the form is shown and hidden again before a message loop runs
            progress.VisibleChanged += (s, e) => { if (progress.Visible) shown = progress.Text; };
            // RaiseAutoDiscoverComplete is the trigger for the unread scan when
            // ADDINS_Mail_CheckUnRead=1.
            FormWatch.Run(() => FOutlook.RaiseAutoDiscoverComplete());
            Assert.StartsWith("VALNENEX DMS - Check Unread Mails", shown); // three unread mails in the Inbox
            foreach (var m in new[] { a, b, c })
                Assert.StartsWith("OK (automatisch", Status(m));
            Assert.Equal("", Status(read));
            // Three files means only a, b and c were archived; the read mail and the one with a
            // cancel status were not.
            Assert.Equal(3, Directory.GetFiles(Path.Combine(FEnv.Root, "archiv")).Length);
        }

        [Fact]
        public void Quit_WritesTheSettings_AndRemovesTheItemEvents()
        {
            Start(AutoIni().Concat(new[] { "ADDINS_Mail_SendMail=1" }).ToArray());
            MAPIFolder sent = FOutlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
            string export = Path.Combine(FEnv.Root, "export.txt");
            // Each delivery into Sent Items runs inside FormWatch.Run, because it raises the
            // add-in's item event.
            Action<string> deliverSent = subject => FormWatch.Run(() => FOutlook.DeliverMail("Test User <test.user@example.com>", "anna@kunde.at", null, subject, "x", null, null, sent));
            deliverSent("Vor Quit");
            // Before Quit, the sent mail's item event adds one export line.
            Assert.Single(File.ReadAllLines(export));
            FormWatch.Run(() => FOutlook.Quit());
            // The test never set ADDINS_Dialog, yet the ini holds ADDINS_Dialog=0 after Quit, so
            // Quit wrote the settings out.
            Assert.Contains("ADDINS_Dialog=0", File.ReadAllLines(FEnv.IniFile));
            deliverSent("Nach Quit");
            // Still one line: after Quit the item event on Sent Items no longer runs.
            Assert.Single(File.ReadAllLines(export));
        }
    }
}
