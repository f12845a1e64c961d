// The document jobs of the Word, Excel and PowerPoint add-ins (002, 003, 006, 007, 008), run as Office runs them:
// the module is created in the in-memory host, its ribbon control is clicked, the archive program's journal is read.
using System;
using System.IO;
using System.Linq;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Interop.Word;
using VALNENEX.ComAddIns;
using Xunit;

namespace VALNENEX.Tests
{
    /// <summary>
    /// Each test starts from a fresh environment. The journal file exists only after the archive
    /// program has run a job.
    /// </summary>
    [Collection("Addins")]
    public class OfficeJobTests : IDisposable
    {
        readonly AddinEnv FEnv = new AddinEnv();
        public void Dispose() { FEnv.Dispose(); }

        /// <summary>
        /// Takes the first ribbon item tagged ctDefault; the tests that use it have at most one DB
        /// alias.
        /// </summary>
        static ADXRibbonClickItem Archive(ADXAddinModule AModule)
        {
            return AddinEnv.Buttons(AModule, TBMDCommandType.ctDefault).First();
        }

        // regasm calls the module's own [ComRegisterFunction] / [ComUnregisterFunction] method with the module's type
        static void RegAsm(Type AModule, Type AAttribute)
        {
            // Single requires exactly one method carrying the attribute. It is invoked as a static
            // method with the module's type as its one argument.
            AModule.GetMethods().Single(x => x.IsDefined(AAttribute, false)).Invoke(null, new object[] { AModule });
        }

        [Fact]
        public void RegisterAndUnregister_EachModule_WritesAndRemovesItsKeys_AndTheSettings()
        {
            // User modules register under HKEY_CURRENT_USER and admin modules under
            // HKEY_LOCAL_MACHINE, as the hive choice below checks.
            Type[] user = { typeof(Ixvivia.BMDCSExcelAddinModule), typeof(Dalrinex.BMDCSOutlookAddInsModule), typeof(Landeza.BMDCSPowerPointAddInsModule) };
            Type[] allUsers = { typeof(BelreVio.BMDCSExcelAdminAddinModule), typeof(CyteLor.BMDCSOutlookAdminAddinModule),
                typeof(ElroVo.BMDCSPowerPointAdminAddInsModule), typeof(JalveNo.BMDCSWordAdminAddInsModule) };
            foreach (Type t in user.Concat(allUsers))
            {
                // The ini is removed first, so the check below shows that registration writes it
                // again.
                File.Delete(FEnv.IniFile);
                var hive = allUsers.Contains(t) ? Microsoft.Win32.Registry.LocalMachine : Microsoft.Win32.Registry.CurrentUser;
                // Each module yields exactly one add-in key, ending in its namespace plus
                // ".AddinModule".
                string key = ((ADXAddinModule)Activator.CreateInstance(t)).AddinKeys(t).Single();
                Assert.EndsWith(@"\Addins\" + t.Namespace + ".AddinModule", key);
                FormWatch.Run(() => RegAsm(t, typeof(System.Runtime.InteropServices.ComRegisterFunctionAttribute)));
                using (var k = hive.OpenSubKey(key))
                    Assert.Equal(3, (int)k.GetValue("LoadBehavior"));
                Assert.Contains("ADDINS_DBList=UNKNOWN", File.ReadAllLines(FEnv.IniFile)); // OnRegister -> CloseAddIn -> WriteParameter
                FormWatch.Run(() => RegAsm(t, typeof(System.Runtime.InteropServices.ComUnregisterFunctionAttribute)));
                // After unregistering, the key is gone.
                Assert.Null(hive.OpenSubKey(key));
            }
        }

        [Fact]
        public void Load_DocumentModules_BuildTheRibbon_WithOneSubItemPerDB()
        {
            // Two aliases, so each document module should show one sub-item per alias.
            FEnv.Ini("ADDINS_DBList=DB1,DB2");
            var loads = new Func<ADXAddinModule>[] {
                () => AddinEnv.Load<JalveNo.BMDCSWordAdminAddInsModule>(new WordApplication()),
                () => AddinEnv.Load<Ixvivia.BMDCSExcelAddinModule>(new ExcelApplication()),
                () => AddinEnv.Load<BelreVio.BMDCSExcelAdminAddinModule>(new ExcelApplication()),
                () => AddinEnv.Load<Landeza.BMDCSPowerPointAddInsModule>(new PowerPointApplication()),
                () => AddinEnv.Load<ElroVo.BMDCSPowerPointAdminAddInsModule>(new PowerPointApplication()) };
            foreach (var load in loads)
            {
                ADXAddinModule m = null;
                // Loading must open no form.
                Assert.Empty(FormWatch.Run(() => m = load()));
                var tab = m.Components().OfType<ADXRibbonTab>().Single();
                Assert.Equal("VALNENEX", tab.Caption);
                // The tab holds one group, and that group holds one split button.
                var split = (ADXRibbonSplitButton)tab.Controls.Single().Controls.Single();
                Assert.Equal((int)TBMDCommandType.ctDefault, split.Tag);
                // The split button carries the first alias from the list.
                Assert.Equal("DB1", split.Description);
                // OfType<ADXRibbonButton> leaves out the split button itself, keeping only the
                // sub-items for the aliases.
                var dbItems = AddinEnv.Buttons(m, TBMDCommandType.ctDefault).OfType<ADXRibbonButton>().ToArray();
                Assert.Equal(new[] { "DB1", "DB2" }, dbItems.Select(b => b.Caption).ToArray());
                Assert.Equal(new[] { "DB1", "DB2" }, dbItems.Select(b => b.Description).ToArray());
                Assert.NotEmpty(AddinEnv.Buttons(m, TBMDCommandType.ctInfo));
            }
        }

        [Fact]
        public void Info_ShowsTheInfoBox_AndADisabledHostShowsItsInfoInsteadOfArchiving()
        {
            var word = new WordApplication();
            // A document is open, so the disabled case cannot fail for lack of a document.
            word.OpenDocument(FEnv.Doc("Brief.docx"));
            var m = AddinEnv.Load<JalveNo.BMDCSWordAdminAddInsModule>(word);
            string shown = AddinEnv.Click(AddinEnv.Buttons(m, TBMDCommandType.ctInfo).First());
            Assert.Contains("JalveNo", shown);
            Assert.Contains("MS Word", shown);
            // The info box names the module's namespace and host, and shows DB UNKNOWN because the
            // ini lists no alias.
            Assert.Contains("DB: UNKNOWN", shown);

            FEnv.Ini("ADDINS_Word_Disabled=1");
            // The module is loaded again so that the new ini is read.
            m = AddinEnv.Load<JalveNo.BMDCSWordAdminAddInsModule>(word);
            shown = AddinEnv.Click(Archive(m));
            Assert.Contains("Word-Dokument archivieren", shown);
            Assert.Contains("deaktiviert", shown);
            // The document stays open and no job reaches the archive program.
            Assert.Equal(1, word.Documents.Count);
            Assert.False(File.Exists(FEnv.Journal));
        }

        [Fact]
        public void Word_SavedDocument_IsClosedAndArchived()
        {
            var word = new WordApplication();
            string file = FEnv.Doc("Brief.docx");
            // The document's Keywords property becomes the job's K key.
            word.OpenDocument(file).Properties["Keywords"].Value = "4711";
            var m = AddinEnv.Load<JalveNo.BMDCSWordAdminAddInsModule>(word);
            // An empty result means the click opened no form.
            Assert.Equal("", AddinEnv.Click(Archive(m)));
            string job = FEnv.Jobs(1)[0];
            // The journal lists each key of the param file on its own line, indented by two
            // spaces.
            foreach (string kv in new[] { "FUNC=MCS_DOKEDIT", "D=" + file, "C=Brief.docx", "ADDINS=1", "NOT_MODAL=1", "K=4711", "CMD=MCS_DOKEDIT", "DB=UNKNOWN" })
                Assert.Contains("  " + kv + "\n", job.Replace("\r", ""));
            // A is taken from the file's last write time.
            Assert.Contains("  A=" + File.GetLastWriteTime(file).ToString("yyyyMMdd_HH:mm:ss"), job);
            Assert.Equal(0, word.Documents.Count);
            Assert.False(word.HasQuit); // ADDINS_Open defaults to on
        }

        [Fact]
        public void Word_NewDocument_IsSavedFirst_AndWordQuitsWithoutADDINS_Open()
        {
            FEnv.Ini("ADDINS_Open=0");
            var word = new WordApplication();
            // The new document has never been saved, so the add-in must save it before archiving.
            word.NewDocument().Text = "neu";
            var m = AddinEnv.Load<JalveNo.BMDCSWordAdminAddInsModule>(word);
            Assert.Equal("", AddinEnv.Click(Archive(m)));
            string saved = FEnv.Jobs(1)[0].Split('\n').Single(x => x.StartsWith("  D=")).Substring(4).Trim();
            // The document is saved into the NTCS temp path as .docx, with its text intact.
            Assert.Equal(VALNENEX.Tools.VALNENEXBasicTools.GetNTCSTmpPath(), Path.GetDirectoryName(saved));
            Assert.Equal(".docx", Path.GetExtension(saved));
            Assert.Equal("neu", File.ReadAllText(saved));
            // With ADDINS_Open=0, Word quits after the job.
            Assert.True(word.HasQuit);
            Assert.Contains("ADDINS_DBList=UNKNOWN", File.ReadAllLines(FEnv.IniFile)); // Word unloads the add-in: CloseAddIn -> WriteParameter
        }

        [Fact]
        public void Word_NoDocument_OrASaveUnderWay_IsRefused()
        {
            var word = new WordApplication();
            var m = AddinEnv.Load<JalveNo.BMDCSWordAdminAddInsModule>(word);
            // Clicking with no document open shows a message instead of running a job.
            Assert.Contains("Kein aktives Dokument gefunden!", AddinEnv.Click(Archive(m)));

            var doc = word.OpenDocument(FEnv.Doc("Brief.docx"));
            // The write time is moved back one minute, so the later write by the pending save
            // shows as a change.
            File.SetLastWriteTime(doc.FullName, DateTime.Now.AddMinutes(-1));
            doc.Text = "geändert";
            // BeginSave starts a save that is not finished yet, so the file is still being written
            // when the archive button is clicked.
            Assert.True(word.BeginSave(doc)); // DocumentBeforeSave: Word writes the file later
            // The archive is refused while the save is pending: the document stays open and no job
            // is written.
            Assert.Contains("gerade gesperrt", AddinEnv.Click(Archive(m)));
            Assert.Equal(1, word.Documents.Count);
            Assert.False(File.Exists(FEnv.Journal));
        }

        [Fact]
        public void Excel_SavedAndNewWorkbooks_AreArchived_NoneOpenShowsAMessage()
        {
            // Both Excel modules run, each on its own Excel instance.
            foreach (bool admin in new[] { false, true })
            {
                var excel = new ExcelApplication();
                Func<ADXAddinModule> load = () => admin ? (ADXAddinModule)AddinEnv.Load<BelreVio.BMDCSExcelAdminAddinModule>(excel)
                    : AddinEnv.Load<Ixvivia.BMDCSExcelAddinModule>(excel);
                var m = load();
                Assert.Contains("Kein aktives Worksheet gefunden!", AddinEnv.Click(Archive(m)));
                // The file name carries the loop's flag, giving ListeFalse.xlsx and
                // ListeTrue.xlsx.
                string file = FEnv.Doc("Liste" + admin + ".xlsx");
                excel.OpenWorkbook(file);
                Assert.Equal("", AddinEnv.Click(Archive(m)));
                // The new workbook has no file yet, so it is saved into the temp path first.
                excel.NewWorkbook().Text = "neu";
                Assert.Equal("", AddinEnv.Click(Archive(m)));
            }
            // the archive program runs once per job, so the journal order may differ from the click order
            string[] d = FEnv.Jobs(4).Select(j => j.Replace("\r", "").Split('\n').Single(x => x.StartsWith("  D=")).Substring(4)).OrderBy(x => x).ToArray();
            // Two workbooks were saved and two were new, for four jobs in all.
            Assert.Equal(4, d.Length);
            string tmp = VALNENEX.Tools.VALNENEXBasicTools.GetNTCSTmpPath();
            // The saved workbooks are archived from their own paths, and the sorted order makes
            // the comparison independent of job order.
            Assert.Equal(new[] { Path.Combine(FEnv.Root, "ListeFalse.xlsx"), Path.Combine(FEnv.Root, "ListeTrue.xlsx") }, d.Where(x => x.StartsWith(FEnv.Root)));
            Assert.All(d.Where(x => !x.StartsWith(FEnv.Root)), x => Assert.Equal(tmp, Path.GetDirectoryName(x)));
            // C holds the workbook's file name.
            Assert.Contains("  C=ListeFalse.xlsx\n", File.ReadAllText(FEnv.Journal).Replace("\r", ""));
        }

        [Fact]
        public void PowerPoint_ActivePresentation_IsArchived_AReadOnlyOneShowsTheReadOnlyMessage()
        {
            var pp = new PowerPointApplication();
            var m = AddinEnv.Load<Landeza.BMDCSPowerPointAddInsModule>(pp);
            // With no presentation open, the click shows a message instead of running a job.
            Assert.Contains("Keine aktive Präsentation gefunden!", AddinEnv.Click(Archive(m)));
            string file = FEnv.Doc("Folien.pptx");
            pp.OpenPresentation(file);
            Assert.Equal("", AddinEnv.Click(Archive(m)));
            Assert.Contains("  D=" + file + "\n", FEnv.Jobs(1)[0].Replace("\r", ""));
            // The archived presentation has been closed.
            Assert.Equal(0, pp.Presentations.Count);

            var ro = pp.OpenPresentation(FEnv.Doc("Schutz.pptx"), true);
            ro.Text = "geändert";
            // The changed read-only presentation cannot be saved, so it is refused with a message
            // and stays open.
            Assert.Contains("schreibgeschützt", AddinEnv.Click(Archive(m)));
            Assert.Equal(1, pp.Presentations.Count);
        }

        [Fact]
        public void TwoDBAliases_TheSubItemsAliasReachesTheArchiveProgram()
        {
            FEnv.Ini("ADDINS_DBList=DB1,DB2");
            var pp = new PowerPointApplication();
            string file = FEnv.Doc("Folien.pptx");
            pp.OpenPresentation(file);
            var m = AddinEnv.Load<ElroVo.BMDCSPowerPointAdminAddInsModule>(pp);
            // The sub-item is chosen by its Description, which holds the alias DB2.
            Assert.Equal("", AddinEnv.Click(AddinEnv.Buttons(m, TBMDCommandType.ctDefault, 0, "DB2").OfType<ADXRibbonButton>().Single()));
            string job = FEnv.Jobs(1)[0].Replace("\r", "");
            // The alias reaches both the command line (DBALIAS) and the param file (DB).
            Assert.Contains("DBALIAS=DB2\n", job);
            Assert.Contains("  DB=DB2\n", job);
        }
    }
}
