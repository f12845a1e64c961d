// Tests of the rules the archive jobs rest on: the job list (GenerateArchivParam), the hand-over to the
// archive program (ExecuteNTCSFunction: param file and command line) and the settings (ReadParameter/WriteParameter).
using System;
using System.IO;
using System.Linq;
using System.Text;
using VALNENEX.ComAddIns;
using VALNENEX.Tools;
using Xunit;

namespace VALNENEX.Tests
{
    /// <summary>
    /// xUnit builds a new instance of the class for every fact, so each test gets its own AddinEnv:
    /// a fresh temp root, user directory and ini file. Dispose deletes that root again.
    /// </summary>
    [Collection("Addins")]
    public class ArchivParamTests : IDisposable
    {
        readonly AddinEnv FEnv = new AddinEnv();
        public void Dispose() { FEnv.Dispose(); }

        /// <summary>
        /// Fixes every argument of GenerateArchivParam except the title, the index and the six
        /// account fields: alias DB1, function MCS_DOKEDIT, keyword K77, both addresses, send flag
        /// "1" and the time 2024-03-05 07:08:09. It then joins the resulting list with "|", so that
        /// a whole job list can be compared as one string.
        /// </summary>
        static string Generate(TBMDAddInsParamObj AObj, int AIndex, string ATitel, string AArchivNo, string ACompany, string ACustomer,
            string ACategory, string AAdmin, string AProject)
        {
            var l = new TBMDStringList();
            Assert.True(BMDCSAddInsFunction.GenerateArchivParam(AObj, l, "DB1", "MCS_DOKEDIT", "/tmp/Brief.doc", TBMDMailKz.mkGetMail, ATitel, "K77",
                "a@x.at", "b@y.at", "1", new DateTime(2024, 3, 5, 7, 8, 9), "", true, AIndex, true, AArchivNo, ACompany, ACustomer, ACategory, AAdmin, AProject));
            return string.Join("|", l.Cast<string>());
        }

        [Fact]
        public void GenerateArchivParam_Keys_Suffix_AndOptionalRules()
        {
            var p = new TBMDAddInsParamObj();
            // Shows the order of the keys. A is the time formatted as yyyyMMdd_HH:mm:ss, giving
            // 20240305_07:08:09, and K comes last. With index 0 the keys carry no suffix, and with
            // every account field empty no E, F, PF, MF or P key is written.
            Assert.Equal("FUNC=MCS_DOKEDIT|D=/tmp/Brief.doc|Z=1|C=Brief|A=20240305_07:08:09|MAIL_ABS=a@x.at|MAIL_EMP=b@y.at|MAIL_SEND=1|NOT_MODAL=1|ADDINS=1|ATTACHMENT=1|K=K77",
                Generate(p, 0, "Brief", "", "", "", "", "", ""));

            // the n-th mail of a job: every key gets _n; E from a numeric company; F: archive no. before ADDINS_ArchiveNumber before ADDINS_Firma
            p.ADDINS_Company = "12"; p.ADDINS_ArchiveNumber = "5"; p.ADDINS_Firma = "ACME";
            // Index 2 with archive no. "9", company "3", customer "100", category "RE", admin
            // "4,200" and project "6,300".
            string s = Generate(p, 2, "Brief", "9", "3", "100", "RE", "4,200", "6,300");
            Assert.All(s.Split('|'), kv => Assert.Matches(@"^[A-Z_]+_2=", kv));
            // E_2 takes ADDINS_Company "12" because it is numeric. F_2 takes the given archive no.
            // "9" ahead of ADDINS_ArchiveNumber "5".
            Assert.Contains("|E_2=12|F_2=9|", s);
            // Each "company,no" value is split at the comma: "4,200" gives MF_2=4 and MID_2=200,
            // and "6,300" gives P_2=6 and PROF_2=300.
            Assert.Contains("|PF_2=3|PID_2=100|K_2=K77|T_2=RE|MF_2=4|MID_2=200|P_2=6|PROF_2=300", s);
            // Without a given archive no., F falls back to ADDINS_ArchiveNumber "5".
            Assert.Contains("|F=5|", Generate(p, 0, "Brief", "", "", "", "", "", ""));
            p.ADDINS_Company = "ACME"; p.ADDINS_ArchiveNumber = "0";
            // Company "3" with an empty customer, admin "200" without a comma, and project "6,"
            // with nothing after the comma.
            s = Generate(p, 0, "Brief", "", "3", "", "", "200", "6,");
            Assert.DoesNotContain("E=", s);
            // ADDINS_ArchiveNumber "0" counts as unset, so F falls through to ADDINS_Firma.
            Assert.Contains("|F=ACME|", s);
            // PF/PID need company and customer, MF/MID and P/PROF need "company,no"
            Assert.DoesNotContain("PF=", s);
            // "200" lacks the comma, so neither MF nor MID is written.
            Assert.DoesNotContain("MF=", s);
            // "6," has an empty number after the comma, so neither P nor PROF is written.
            Assert.DoesNotContain("|P=", s);
            // a title beyond Latin-1 goes base64
            Assert.Contains("|C=!%B64U%!" + Convert.ToBase64String(Encoding.Unicode.GetBytes("Angebot €")) + "|", Generate(p, 0, "Angebot €", "", "", "", "", "", ""));
        }

        [Fact]
        public void ExecuteNTCSFunction_WritesParamFile_AndStartsTheArchiveProgram()
        {
            // The job's ARGS line shows /FORCELOGIN placed before the start parameter, with the
            // parameter's outer spaces gone.
            var p = new TBMDAddInsParamObj { ADDINS_ExeFile = FEnv.ExeFile, ADDINS_ForceLogin = true, ADDINS_StartParameter = " /MANDANT=7 " };
            var l = new TBMDStringList();
            l.Add("FUNC=MCS_DOKEDIT");
            // D names a file that exists, so the journal's "FILE D exists" line can be checked.
            l.Add("D=" + FEnv.ExeFile);
            bool ok = false;
            // FormWatch closes any form the call opens; the empty result proves no message box
            // appeared.
            Assert.Empty(FormWatch.Run(() => ok = BMDCSAddInsFunction.ExecuteNTCSFunction(p, l, "DB2", "MCS_DOKEDIT")));
            Assert.True(ok);
            // Jobs polls the journal for up to 300 × 100 ms, because the archive program writes it
            // from its own process.
            string job = FEnv.Jobs(1)[0];
            Assert.Contains("DBALIAS=DB2\n", job.Replace("\r", ""));
            Assert.Contains("ARGS=/FORCELOGIN /MANDANT=7", job);
            Assert.Contains("  FUNC=MCS_DOKEDIT", job);
            Assert.Contains("  CMD=MCS_DOKEDIT", job);
            Assert.Contains("  DB=DB2", job);
            Assert.Contains("FILE D exists: " + FEnv.ExeFile, job);
            // "PARAMFILE=" is 10 characters long, so Substring(10) leaves the path.
            string paramFile = job.Split('\n').First(x => x.StartsWith("PARAMFILE=")).Substring(10).Trim();
            Assert.StartsWith(VALNENEXBasicTools.GetNTCSTmpPath(), paramFile);
            Assert.Equal("FUNC=MCS_DOKEDIT", File.ReadAllLines(paramFile)[0]);

            // no DB: no /DBALIAS, DB=UNKNOWN; no extra arguments
            p.ADDINS_ForceLogin = false; p.ADDINS_StartParameter = "";
            l.Clear();
            l.Add("FUNC=MCS_TASK");
            // The alias "UNKNOWN" stands for no database, so the call gets no alias and no extra
            // arguments.
            Assert.Empty(FormWatch.Run(() => ok = BMDCSAddInsFunction.ExecuteNTCSFunction(p, l, "UNKNOWN", "MCS_TASK")));
            Assert.True(ok);
            // Jobs(2) waits until the second job has been written; index 1 is that job.
            job = FEnv.Jobs(2)[1].Replace("\r", "");
            Assert.Contains("DBALIAS=\nARGS=\n", job);
            Assert.Contains("  DB=UNKNOWN", job);
        }

        [Fact]
        public void ReadParameter_DefaultsWithoutIni_AndAWrittenIniReadBack()
        {
            // Without an ini, ReadParameter has to fall back to its defaults.
            File.Delete(FEnv.IniFile);
            var p = new TBMDAddInsParamObj();
            p.ReadParameter();
            Assert.Equal("UNKNOWN", p.ADDINS_DBList[0]);
            Assert.Equal(1, p.ADDINS_DBList.Count());
            Assert.True(p.ADDINS_Send && p.ADDINS_Open && !p.ADDINS_Dialog && !p.ADDINS_Mail_Enable);
            Assert.Equal("", p.ADDINS_ExeFile);

            // WriteParameter writes every setting; the test then rewrites four of those lines and
            // keeps the rest as written.
            p.WriteParameter();
            Assert.Contains("ADDINS_Open=1", File.ReadAllLines(FEnv.IniFile));
            string[] lines = File.ReadAllLines(FEnv.IniFile).Select(x =>
                x.StartsWith("ADDINS_DBList=") ? "ADDINS_DBList=DB1, DB2" :
                x.StartsWith("ADDINS_Wait=") ? "ADDINS_Wait=250" :
                x.StartsWith("ADDINS_Send=") ? "ADDINS_Send=0" :
                x.StartsWith("ADDINS_Company=") ? "ADDINS_Company=12" : x).ToArray();
            File.WriteAllLines(FEnv.IniFile, lines);
            var r = new TBMDAddInsParamObj();
            r.ReadParameter();
            // The space after the comma in "DB1, DB2" does not reach the alias.
            Assert.Equal(new[] { "DB1", "DB2" }, new[] { r.ADDINS_DBList[0], r.ADDINS_DBList[1] });
            Assert.Equal(250, r.ADDINS_Wait);
            Assert.False(r.ADDINS_Send);
            Assert.Equal("12", r.ADDINS_Company);
            // ADDINS_Open was left as written (1), so it reads back as true.
            Assert.True(r.ADDINS_Open);

            // Ini always writes ADDINS_ExeFile first, here followed by an empty list and a wait
            // value that is not a number.
            FEnv.Ini("ADDINS_DBList=", "ADDINS_Wait=abc");
            var e = new TBMDAddInsParamObj();
            e.ReadParameter();
            // An empty list falls back to UNKNOWN, and a wait value that cannot be parsed becomes
            // 0.
            Assert.Equal("UNKNOWN", e.ADDINS_DBList[0]);
            Assert.Equal(0, e.ADDINS_Wait);
            Assert.Equal(FEnv.ExeFile, e.ADDINS_ExeFile);
        }
    }
}
