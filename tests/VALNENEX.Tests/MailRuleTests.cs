// Tests of the rules automatic archiving and the archive dialog rest on: the mail rules (Account-Zuordnung),
// the dialog lists and the export line.
using System;
using System.IO;
using VALNENEX.ComAddIns;
using VALNENEX.Tools;
using Xunit;

namespace VALNENEX.Tests
{
    /// <summary>
    /// Each test gets a fresh user directory. FObj is shared by all the Match calls within one
    /// test.
    /// </summary>
    [Collection("Addins")]
    public class MailRuleTests : IDisposable
    {
        readonly AddinEnv FEnv = new AddinEnv();
        readonly TBMDAddInsParamObj FObj = new TBMDAddInsParamObj();
        public void Dispose() { FEnv.Dispose(); }

        static TBMDStringList List(params string[] AItems)
        {
            var l = new TBMDStringList();
            foreach (string s in AItems) l.Add(s);
            return l;
        }

        /// <summary>
        /// Runs GetMailArchivParams with one sender and one recipient and joins the seven ref
        /// fields with ";". AResult starts as mrrFound, so the assertion that follows checks that
        /// the method's bool result matches the result value it reports.
        /// </summary>
        string Match(string ASender, string ARecipient, out bool AIsSenderDefined, out TBMDMailRuleResult AResult)
        {
            string no = "", company = "", customer = "", category = "", admin = "", project = "", message = "";
            AIsSenderDefined = false;
            AResult = TBMDMailRuleResult.mrrFound;
            bool ok = FObj.GetMailArchivParams(List(ASender), List(ARecipient), ref no, ref company, ref customer, ref category, ref admin, ref project,
                ref AIsSenderDefined, ref message, ref AResult);
            Assert.Equal(ok, AResult == TBMDMailRuleResult.mrrFound);
            return string.Join(";", no, company, customer, category, admin, project, message);
        }

        [Fact]
        public void MailRules_AddressBeforeDomain_SenderBeforeRecipient_Exceptions()
        {
            // Holds a comment line, a domain rule, an address rule, an exception marked by "!",
            // and a second domain rule.
            File.WriteAllLines(Path.Combine(FEnv.UserDir, "VALNENEXMailRules.txt"), new[] {
                "# Kommentar",
                "@kunde.at;8;1;2000;Post;;;Kunde",
                "Anna@Kunde.at;7;1;1000;RE;1,7;1,42;Anna",
                "!news@kunde.at;;;;;;;Newsletter",
                "@firma.at;9;2;3000;Intern;;;" });
            bool sender; TBMDMailRuleResult r;
            // The address rule wins over the @kunde.at domain rule even though it comes later in
            // the file, and the address is compared without regard to case.
            Assert.Equal("7;1;1000;RE;1,7;1,42;Anna", Match("ANNA@kunde.AT", "x@y.at", out sender, out r));
            // The flag stays false when the sender matched and turns true below, where only the
            // recipient matched.
            Assert.False(sender);
            // The sender's domain rule is used even though the recipient matches the more specific
            // address rule: senders are checked before recipients.
            Assert.Equal("8;1;2000;Post;;;Kunde", Match("otto@kunde.at", "anna@kunde.at", out sender, out r));
            // The rule's empty message field is filled with the matching domain "@firma.at".
            Assert.Equal("9;2;3000;Intern;;;@firma.at", Match("x@y.at", "max@firma.at", out sender, out r));
            Assert.True(sender);
            // The exception on the sender gives mrrRuleExcept even though the recipient would
            // match @firma.at.
            Match("news@kunde.at", "max@firma.at", out sender, out r);
            Assert.Equal(TBMDMailRuleResult.mrrRuleExcept, r);
            // "@firmax.at" does not match the rule "@firma.at".
            Match("x@y.at", "z@firmax.at", out sender, out r);
            Assert.Equal(TBMDMailRuleResult.mrrNotFound, r);
        }

        [Fact]
        public void DialogLists_AreFilesInTheUserDirectory_MembershipIgnoresCase()
        {
            File.WriteAllLines(Path.Combine(FEnv.UserDir, "VALNENEXDialogExceptDomains.txt"), new[] { "@Intern.at" });
            // The two addresses differ only in case.
            Assert.True(FObj.SaveDialogWhiteList(List("Anna@Kunde.at", "anna@kunde.at")));
            Assert.True(FObj.SaveDialogBlackList(List("chef@firma.at")));
            var p = new TBMDAddInsParamObj();
            // A second object reads back the three lists the first one wrote.
            p.LoadDialogParamater();
            Assert.True(p.ExistsInWhiteList("ANNA@kunde.at"));
            Assert.False(p.ExistsInWhiteList("chef@firma.at"));
            // The leading space and the differing case are both ignored.
            Assert.True(p.ExistsInBlackList(" Chef@Firma.AT"));
            Assert.True(p.ExistsInExceptDomaen("x@INTERN.AT"));
            // "@nichtintern.at" does not match "@Intern.at".
            Assert.False(p.ExistsInExceptDomaen("x@nichtintern.at"));
            // The white list is stored in upper case, with the duplicate written only once.
            Assert.Equal(new[] { "ANNA@KUNDE.AT" }, File.ReadAllLines(Path.Combine(FEnv.UserDir, "VALNENEXDialogWhiteList.txt")));
        }

        [Fact]
        public void ExportLine_HoldsTheFieldsAndSequences()
        {
            // The export folder does not exist yet; the asserted success and the read that follows
            // show that the export creates it.
            FObj.ADDINS_ExportFile = Path.Combine(FEnv.Root, "export", "archiv.txt");
            var date = new DateTime(2024, 3, 5, 7, 8, 9);
            // The ";" in the title becomes ":" in the line, because ";" separates the fields.
            Assert.True(BMDCSAddInsFunction.StartArchivExport(FObj, "/a/m.msg", TBMDMailKz.mkGetMail, "Titel; mit Strichpunkt", "anna@kunde.at", date, "7", "1", "1000", "RE", "1,7", "1,42"));
            Assert.True(BMDCSAddInsFunction.StartArchivExport(FObj, "/a/n.msg", TBMDMailKz.mkSendMail, "Antwort", "test@firma.at", date, "", "", "", "", "", ""));
            string[] lines = File.ReadAllLines(FObj.ADDINS_ExportFile);
            string user = VALNENEXBasicTools.GetCurrentSystemUser().ToUpper();
            // The line starts with archive no. 7, customer 1000, category RE, the path and the
            // title, then mail kind 1 and the date. Company "1" gives DOCSPERSFIRMENNR=1, project
            // "1,42" gives PRO_FIRMENNR=1 and PROJEKTNR=42, and admin "1,7" gives MIT_FIRMENNR=1
            // and MITARBEITERID=7.
            Assert.Equal("7;1000;;RE;/a/m.msg;Titel: mit Strichpunkt;;;;1;20240305;$EOD$DOCSPERSFIRMENNR=1$EOD$DOK_DISPLAY_POSTKZ=0$EOD$DOK_EMAIL=anna@kunde.at$EOD$SYSTEMUSER="
                + user + "$EOD$DOK_PRO_FIRMENNR=1$EOD$DOK_PRO_PROJEKTNR=42$EOD$DOK_MIT_FIRMENNR=1$EOD$DOK_MITARBEITERID=7$EOD$FORMATED_DATE=20240305070809$EOD$", lines[0]);
            // A sent mail gives kind 2 and POSTKZ=1, and the empty account fields add no entries.
            Assert.Equal(";;;;/a/n.msg;Antwort;;;;2;20240305;$EOD$DOK_DISPLAY_POSTKZ=1$EOD$DOK_EMAIL=test@firma.at$EOD$SYSTEMUSER=" + user + "$EOD$FORMATED_DATE=20240305070809$EOD$", lines[1]);
        }
    }
}
