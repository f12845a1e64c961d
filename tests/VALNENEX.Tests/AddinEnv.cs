// Test helper: a fresh user directory (XDG_CONFIG_HOME under Mono) with VALNENEXClient.ini naming the archive
// program stand-in (ArchiveHost.exe) as ADDINS_ExeFile, and that stand-in's journal. The settings live in the
// process environment, so every test using it sits in the collection "Addins" and runs alone.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using AddinExpress.MSO;
using VALNENEX.ComAddIns;
using VALNENEX.Tools;
using Xunit;

namespace VALNENEX.Tests
{
    [CollectionDefinition("Addins", DisableParallelization = true)]
    public class AddinsCollection { }

    public class AddinEnv : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "vnx-" + Guid.NewGuid().ToString("N"));
        public readonly string UserDir, Journal, ExeFile;

        public AddinEnv()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            UserDir = VALNENEXBasicTools.GetVALNENEXUserDirectory();
            Journal = Path.Combine(Root, "journal.txt");
            Environment.SetEnvironmentVariable("ARCHIVEHOST_JOURNAL", Journal);
            ExeFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ArchiveHost.exe");
            Ini();
        }

        public string IniFile { get { return Path.Combine(UserDir, "VALNENEXClient.ini"); } }

        // Writes the ini: the archive program plus the given KEY=value lines.
        public void Ini(params string[] ALines)
        {
            File.WriteAllLines(IniFile, new[] { "ADDINS_ExeFile=" + ExeFile }.Concat(ALines).ToArray(), Encoding.Default);
        }

        // The journal's jobs, waiting (the archive program runs as its own process) until there are ACount.
        public string[] Jobs(int ACount)
        {
            string[] lJobs = new string[0];
            for (int i = 0; i < 300 && lJobs.Length < ACount; i++)
            {
                if (File.Exists(Journal))
                    lJobs = File.ReadAllText(Journal).Split(new[] { "=== JOB" }, StringSplitOptions.RemoveEmptyEntries);
                if (lJobs.Length < ACount)
                    Thread.Sleep(100);
            }
            return lJobs;
        }

        // A document file in the test folder.
        public string Doc(string AName, string AText = "Inhalt")
        {
            string lFile = Path.Combine(Root, AName);
            File.WriteAllText(lFile, AText);
            return lFile;
        }

        // Office loading the add-in: the module is created inside the host and connected to it.
        public static T Load<T>(object AApp) where T : ADXAddinModule
        {
            T lModule = (T)ADXAddinModule.CreateModule(typeof(T), AApp);
            lModule.OnConnection(AApp);
            return lModule;
        }

        // The module's ribbon buttons for a command (optionally on one ribbon and for one DB alias).
        public static ADXRibbonClickItem[] Buttons(ADXAddinModule AModule, TBMDCommandType ACommand, ADXRibbons ARibbons = 0, string ADB = null)
        {
            return AModule.Components().OfType<ADXRibbonClickItem>().Where(b => b.Tag == (int)ACommand
                && (ARibbons == 0 || b.Ribbons == ARibbons) && (ADB == null || b.Description == ADB)).ToArray();
        }

        // Clicks a button as Office does; the forms it opens are recorded and closed.
        public static string Click(ADXRibbonClickItem AButton, string AAnswer = null, Func<System.Windows.Forms.Form, bool> AForm = null)
        {
            return string.Join("\n---\n", FormWatch.Run(() => AButton.PerformClick(), AAnswer, AForm));
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch { }
        }
    }
}
