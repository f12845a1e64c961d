// Tests of the Outlook rules the mail jobs rest on: subjects, address syntax, X400 names, the archive status
// property, the main folder of a mail and the send list.
using System;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using VALNENEX.ComAddIns;
using Xunit;

namespace VALNENEX.Tests
{
    /// <summary>
    /// The shared "Addins" collection keeps these tests from running in parallel with other test
    /// classes in that collection. xUnit builds a new instance for each test, so FEnv and FObj are
    /// created per test, and Dispose releases FEnv when that test ends.
    /// </summary>
    [Collection("Addins")]
    public class OutlookRuleTests : IDisposable
    {
        readonly AddinEnv FEnv = new AddinEnv();
        /// <summary>
        /// The send list is not bound to this object. The last test finds a mark added through FObj
        /// by way of a second, new TBMDAddInsParamObj.
        /// </summary>
        readonly TBMDAddInsParamObj FObj = new TBMDAddInsParamObj();
        public void Dispose() { FEnv.Dispose(); }

        [Fact]
        public void Subject_Syntax_AndX400Names()
        {
            // The pipe in "A| B" comes back as a comma, giving "A, B". A null subject yields an
            // empty string, not null.
            Assert.Equal("A, B", BMDCSAddInsFunction.GetMailSubject("A| B"));
            Assert.Equal("", BMDCSAddInsFunction.GetMailSubject(null));

            // Only a bare address passes. The loop below rejects null and blank input, a domain
            // without a dot, a missing '@', a display-name form, a trailing comment and a
            // bracketed address.
            Assert.True(BMDCSAddInsFunction.CheckeMailSyntax("anna@kunde.at"));
            foreach (string bad in new[] { null, " ", "anna@kunde", "kunde.at", "Anna <anna@kunde.at>", "anna@kunde.at (Anna)", "[anna@kunde.at]" })
                Assert.False(BMDCSAddInsFunction.CheckeMailSyntax(bad));

            // With ou=firma.at, the last cn is joined to the ou with '@'. With ou=Exchange the
            // result is empty, as it is for a plain SMTP address that has no X400 form.
            Assert.Equal("hhuber@firma.at", BMDCSAddInsFunction.GetNameFromX400(FObj, "/o=Firma/ou=firma.at/cn=Recipients/cn=hhuber"));
            Assert.Equal("", BMDCSAddInsFunction.GetNameFromX400(FObj, "/o=Firma/ou=Exchange/cn=Recipients/cn=hhuber"));
            Assert.Equal("", BMDCSAddInsFunction.GetNameFromX400(FObj, "anna@kunde.at"));
        }

        [Fact]
        public void ArchiveStatus_WrittenAndReadBack_ForEveryStatus()
        {
            // A single delivered mail serves every status in the loop, so each write replaces the
            // status left by the previous pass.
            var ol = new OutlookApplication();
            MailItem mail = ol.DeliverMail("anna@kunde.at", "test.user@example.com", null, "Status", "x");
            foreach (TBMDMailPropertyStatus st in Enum.GetValues(typeof(TBMDMailPropertyStatus)))
            {
                // Name and status must convert both ways, because reading a mail maps the stored
                // name back to a status.
                Assert.Equal(st, FObj.GetWritePropertyStatus(FObj.GetWritePropertyName(st)));
                Assert.True(BMDCSAddInsFunction.WriteMailUserProperty(FObj, mail, "Text", st));
                // read starts at mpsNoStatus, so the next check proves that the read call set it.
                // The returned text only has to start with the written "Text".
                var read = TBMDMailPropertyStatus.mpsNoStatus;
                Assert.StartsWith("Text", BMDCSAddInsFunction.ReadMailUserProperty(FObj, mail, ref read));
                Assert.Equal(st, read);
            }
            // A status name followed by a note in parentheses is still recognised as OK. An empty
            // name maps to mpsNoStatus.
            Assert.Equal(TBMDMailPropertyStatus.mpsOk, FObj.GetWritePropertyStatus("OK (automatisch, von Test User)"));
            Assert.Equal(TBMDMailPropertyStatus.mpsNoStatus, FObj.GetWritePropertyStatus(""));
        }

        [Fact]
        public void MainFolderType_AndSentFolder_FollowTheFolderTree()
        {
            var ol = new OutlookApplication();
            MAPIFolder inbox = ol.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
            // a lies in a subfolder of the inbox, so resolving its main folder has to walk up the
            // folder tree.
            MAPIFolder sub = inbox.Folders.Add("Kunden");
            MAPIFolder sent = ol.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
            MailItem a = ol.DeliverMail("anna@kunde.at", "test.user@example.com", null, "in", "x", null, null, sub);
            MailItem b = ol.DeliverMail("test.user@example.com", "anna@kunde.at", null, "out", "x", null, null, sent);
            // The draft is saved without a target folder, and its main folder is expected to be
            // Drafts.
            var draft = (MailItem)ol.CreateItem(OlItemType.olMailItem);
            draft.Save();
            Assert.Equal(OlDefaultFolders.olFolderInbox, BMDCSAddInsFunction.GetMainOutlookFolderType(FObj, ol, a));
            Assert.Equal(OlDefaultFolders.olFolderSentMail, BMDCSAddInsFunction.GetMainOutlookFolderType(FObj, ol, b));
            Assert.Equal(OlDefaultFolders.olFolderDrafts, BMDCSAddInsFunction.GetMainOutlookFolderType(FObj, ol, draft));
            // A mail in the calendar matches no main folder and yields the enum's default value.
            Assert.Equal(default(OlDefaultFolders), BMDCSAddInsFunction.GetMainOutlookFolderType(FObj, ol,
                ol.DeliverMail("a@b.at", "c@d.at", null, "Kalender", "x", null, null, ol.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar))));
            // Only b counts as sent. A mail in an inbox subfolder and a saved draft do not.
            Assert.False(BMDCSAddInsFunction.IsMailInSentFolder(FObj, ol, a));
            Assert.True(BMDCSAddInsFunction.IsMailInSentFolder(FObj, ol, b));
            Assert.False(BMDCSAddInsFunction.IsMailInSentFolder(FObj, ol, draft));
        }

        [Fact]
        public void SendList_AMarkIsFoundOnce_ForItsUserAndSubject()
        {
            // Two marks for one user that differ only in subject. Only the first one requests
            // archiving.
            FObj.AddGUIDSendList("anna", "Angebot", "DB1", true);
            FObj.AddGUIDSendList("anna", "Absage", "DB2", false);
            string db; bool archive;
            // A lookup needs both user and subject. Another user fails, and "Angebot 2" fails, so
            // the subject is not a prefix match.
            Assert.False(FObj.CheckGUIDSendList("otto", "Angebot", out db, out archive));
            Assert.False(FObj.CheckGUIDSendList("anna", "Angebot 2", out db, out archive));
            // The user differs only in case and is still found, and the mark's database and
            // archive flag are returned.
            Assert.True(FObj.CheckGUIDSendList("ANNA", "Angebot", out db, out archive));
            Assert.Equal("DB1", db);
            Assert.True(archive);
            // A found mark is used up, so the same lookup fails the second time.
            Assert.False(FObj.CheckGUIDSendList("anna", "Angebot", out db, out archive));
            Assert.True(new TBMDAddInsParamObj().CheckGUIDSendList("anna", "Absage", out db, out archive));
            Assert.Equal("DB2", db);
            Assert.False(archive);
        }
    }
}
