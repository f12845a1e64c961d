// Example host that plays Office (and the user) for the VALNENEX add-in modules 002-008: it loads one module into an
// in-memory Office application (stubs/Office) as Office loads a COM add-in (stubs/AddinExpress) and drives it from a
// script, one command per line (`#` comments; `help` lists the commands). Modal forms and message boxes are printed and
// closed by a WinForms timer: with the button named by the last `answer`, else with OK.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using AddinExpress.MSO;
using Microsoft.Office.InMemory;
using Microsoft.Win32;
using VALNENEX.ComAddIns;
using VALNENEX.Tools;
using Outlook = Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;
using Excel = Microsoft.Office.Interop.Excel;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace OfficeHost
{
	/// <summary>
	/// All host state lives in static fields and every command runs on the one STA thread. Modal
	/// forms opened by the module are answered from timer ticks, which fire while the form's own
	/// message loop runs.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// Printed by `help` and, with a usage line, when Main gets no script argument.
		/// </summary>
		const string Help = @"commands (paths relative to the working directory, else to the script's directory; @user/ = the add-ins' user directory):
  set KEY=value | set KEY          edit VALNENEXClient.ini (read when a module is loaded) | remove KEY from it
  version 12.0                     Office version of the next module (12.0 = Office 2007)
  module NAME                      create the Office app and load module NAME (Ixvivia BelreVio Dalrinex CyteLor Landeza ElroVo JalveNo)
  connect                          OnConnection + OnStartupComplete
  shutdown | quit                  OnBeginShutdown | the application's Quit (both say whether the settings were written)
  autodiscover [shot=FILE]         Outlook AutoDiscoverComplete; prints the progress window's steps (and shoots it)
  register | unregister            the module's [ComRegisterFunction] / [ComUnregisterFunction] (as regasm), then show its registry keys
  controls                         list the ribbon, command-bar and popup controls
  click [explorer|read|compose|word|excel|powerpoint] COMMAND|CAPTION [DB]   click a ribbon control
  popup COMMAND|CAPTION [DB]       click the Outlook 2007 command-bar button, then the popup item
  answer BUTTON [check=TEXT] [uncheck=TEXT] [tab=TEXT] [press=BUTTON] [shot=FILE]   how to work and close a modal form
                                   of the next command (the options in their order; default: OK)
  write FILE TEXT | mkdir DIR      create a file (\n = new line) or a directory
  open FILE [readonly] | new [TEXT] | type TEXT | docs | beginsave | finishsave   documents
  property NAME VALUE              a built-in property of the active Word document (e.g. Keywords)
  deliver MAILFILE [FOLDER] | mkfolder PATH | folder PATH | list [PATH] | select N...|all
  inspect N | openmsg MAILFILE | compose TO | SUBJECT | BODY | send | close [save|discard]   Outlook
  gal NAME SMTP [EXCHANGEADDRESS]  an entry of the global address list (an Exchange user with an Exchange address)
  journal [SECONDS] | cat FILE | ls DIR | help";

		/// <summary>
		/// LoadModule looks a module up by the namespace of its type, so `module Dalrinex` picks
		/// the Outlook module. The value decides which in-memory application gets created.
		/// </summary>
		static readonly Dictionary<Type, string> ModuleHosts = new Dictionary<Type, string>
		{
			{ typeof(Ixvivia.BMDCSExcelAddinModule), "Excel" }, { typeof(BelreVio.BMDCSExcelAdminAddinModule), "Excel" },
			{ typeof(Dalrinex.BMDCSOutlookAddInsModule), "Outlook" }, { typeof(CyteLor.BMDCSOutlookAdminAddinModule), "Outlook" },
			{ typeof(Landeza.BMDCSPowerPointAddInsModule), "PowerPoint" }, { typeof(ElroVo.BMDCSPowerPointAdminAddInsModule), "PowerPoint" },
			{ typeof(JalveNo.BMDCSWordAdminAddInsModule), "Word" },
		};

		/// <summary>
		/// Stays "." when the script comes from standard input. Resolve falls back to this
		/// directory for paths it cannot find from the working directory.
		/// </summary>
		static string FScriptDir = ".";
		/// <summary>
		/// Used for the application created by the next `module`. The `version` command also pushes
		/// it into the application that is already running.
		/// </summary>
		static string FVersion = "16.0";
		/// <summary>
		/// LoadModule sets these three together. They stay null until a module is loaded, and
		/// Module() turns that into an error.
		/// </summary>
		static Type FModuleType;
		static ADXAddinModule FModule;
		static object FApp;
		/// <summary>
		/// Null for Word, Excel and PowerPoint; OL() reports that as "not an Outlook module".
		/// </summary>
		static Outlook.OutlookApplication FOutlook { get { return FApp as Outlook.OutlookApplication; } }
		/// <summary>
		/// Each `answer` adds one entry, and OnTimer takes one entry per modal form in order. Main
		/// throws away whatever is left after the next non-answer command.
		/// </summary>
		static readonly Queue<string[]> FAnswers = new Queue<string[]>();
		/// <summary>
		/// Forms the timer has already handled, so each form is announced or answered only once.
		/// The set is never cleared.
		/// </summary>
		static readonly HashSet<Form> FSeen = new HashSet<Form>();
		/// <summary>
		/// Byte offset in the journal up to which entries have been printed. Main starts it at the
		/// file's current length, so only entries written during this run are shown.
		/// </summary>
		static long FJournalPos;

		[STAThread]
		static int Main(string[] args)
		{
			// Exit code 2 for wrong usage. The end of Main returns 1 if any command failed and 0
			// otherwise.
			if (args.Length != 1) { Console.WriteLine("usage: OfficeHost.exe SCRIPT|-\n" + Help); return 2; }
			// "-" reads the script from standard input.
			TextReader lScript = args[0] == "-" ? Console.In : new StreamReader(args[0]);
			if (args[0] != "-") FScriptDir = Path.GetDirectoryName(Path.GetFullPath(args[0]));
			string lJournal = JournalFile();
			FJournalPos = File.Exists(lJournal) ? new FileInfo(lJournal).Length : 0;
			// A WinForms timer ticks only while messages are pumped. That happens inside a modal
			// form's ShowDialog, so OnTimer can answer forms the module opens while Run is still
			// blocked inside the command.
			System.Windows.Forms.Timer lTimer = new System.Windows.Forms.Timer { Interval = 300 };
			lTimer.Tick += OnTimer;
			lTimer.Start();
			int lErrors = 0;
			string lLine;
			while ((lLine = lScript.ReadLine()) != null)
			{
				lLine = lLine.Trim();
				if (lLine == "" || lLine.StartsWith("#")) continue;
				Console.WriteLine("> " + lLine);
				// A failing command is counted and reported, but the script goes on with the next
				// line.
				try { Run(lLine); }
				catch (Exception ex)
				{
					lErrors++;
					// Commands that call the module through reflection get its exceptions wrapped
					// in TargetInvocationException. The inner exception is printed so the module's
					// own message shows.
					Console.WriteLine("error: " + (ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex).Message);
				}
				// Answers apply only to the very next command. Consecutive `answer` lines build up
				// a queue for a command that opens several forms, but any left after another
				// command are dropped with a note, so they cannot answer a later, unrelated form.
				if (!lLine.StartsWith("answer", StringComparison.OrdinalIgnoreCase))
					while (FAnswers.Count > 0) Console.WriteLine("(no modal form came up for the answer '" + FAnswers.Dequeue()[0] + "')");
			}
			Console.WriteLine(lErrors == 0 ? "done" : "done, " + lErrors + " command(s) failed");
			return lErrors == 0 ? 0 : 1;
		}

		static void Run(string ALine)
		{
			int lSpace = ALine.IndexOf(' ');
			// Only the command word is lower-cased; the arguments keep their case.
			string lCmd = (lSpace < 0 ? ALine : ALine.Substring(0, lSpace)).ToLowerInvariant();
			string lRest = lSpace < 0 ? "" : ALine.Substring(lSpace + 1).Trim();
			// A token is either an optional unquoted prefix followed by a quoted part, or a run of
			// non-space characters. The quotes are removed, so `check="Send copy"` becomes the
			// single argument `check=Send copy`.
			List<string> lArgs = Regex.Matches(lRest, "([^\\s\"]*)\"([^\"]*)\"|(\\S+)").Cast<Match>()
				.Select(m => m.Groups[3].Success ? m.Groups[3].Value : m.Groups[1].Value + m.Groups[2].Value).ToList();
			// Arguments joined with single spaces. An unquoted path with single spaces comes back
			// unchanged, but quotes are gone and runs of spaces shrink to one.
			string lPath = string.Join(" ", lArgs);
			switch (lCmd)
			{
				case "help": Console.WriteLine(Help); break;
				case "set": SetIni(lRest); break;
				case "version":
					FVersion = lRest;
					// FApp is typed as object, so the version of a running application is set
					// through reflection.
					if (FApp != null) FApp.GetType().GetProperty("Version").SetValue(FApp, FVersion, null);
					Console.WriteLine("Office version " + FVersion);
					break;
				case "module": LoadModule(lRest); break;
				case "connect":
					// OnConnection has to come before OnStartupComplete, as when Office starts an
					// add-in.
					Module().OnConnection(FApp);
					Module().OnStartupComplete();
					Console.WriteLine("connected to " + Module().HostName + " " + FVersion + " (OnConnection, OnStartupComplete)");
					break;
				case "shutdown": Console.WriteLine("OnBeginShutdown raised" + IniWritten(Module().OnBeginShutdown)); break;
				case "quit":
					Console.WriteLine(Module().HostName + " quit" + IniWritten(() => FApp.GetType().GetMethod("Quit", Type.EmptyTypes).Invoke(FApp, null)));
					break;
				// Takes the text after the first '=' of the first argument, so `shot=a.png` gives
				// `a.png`. An argument without '=' is used whole because IndexOf returns -1.
				case "autodiscover": AutoDiscover(lArgs.Count > 0 ? lArgs[0].Substring(lArgs[0].IndexOf('=') + 1) : null); break;
				// Only `register` reports whether the ini file changed. Both commands then list
				// the registry keys.
				case "register": Console.WriteLine("registered" + IniWritten(() => RegAsm(typeof(System.Runtime.InteropServices.ComRegisterFunctionAttribute)))); ShowKeys(); break;
				case "unregister": RegAsm(typeof(System.Runtime.InteropServices.ComUnregisterFunctionAttribute)); ShowKeys(); break;
				case "controls": ListControls(); break;
				case "click": ClickRibbon(lArgs); break;
				case "popup": ClickPopup(lArgs); break;
				case "answer":
					// The whole argument list is stored: element 0 is the button and the rest are
					// options applied in order. With no arguments, lArgs[0] throws.
					FAnswers.Enqueue(lArgs.ToArray());
					Console.WriteLine("the next modal form will be answered with '" + lArgs[0] + "'");
					break;
				case "write":
					// The text is everything after the file name in the rest of the line, with a
					// literal backslash-n turned into a line break. `write @user/a.ini X=1\nY=2`
					// writes two lines into the user directory.
					File.WriteAllText(UserPath(lArgs[0]), lRest.Substring(lRest.IndexOf(lArgs[0]) + lArgs[0].Length).Trim().Replace("\\n", "\n"));
					Console.WriteLine("wrote " + Path.GetFullPath(UserPath(lArgs[0])));
					break;
				// Goes through UserPath only, so a plain relative directory is created relative to
				// the working directory, not the script's.
				case "mkdir": Console.WriteLine("directory " + Directory.CreateDirectory(UserPath(lPath)).FullName); break;
				case "open": OpenDocument(lArgs); break;
				case "new": NewDocument(lRest); break;
				case "docs": ListDocuments(); break;
				case "property":
					((Word.WordDocument)((Word.WordApplication)FApp).ActiveDocument).Properties[lArgs[0]].Value = lArgs[1];
					Console.WriteLine("built-in property " + lArgs[0] + " = " + lArgs[1]);
					break;
				case "type":
					// Picks the active document of whichever application is loaded. Anything that
					// is neither Word nor Excel is treated as PowerPoint.
					OfficeDocument lActive = (OfficeDocument)(FApp is Word.WordApplication ? (object)((Word.WordApplication)FApp).ActiveDocument
						: FApp is Excel.ExcelApplication ? (object)((Excel.ExcelApplication)FApp).ActiveWorkbook : ((PowerPoint.PowerPointApplication)FApp).ActivePresentation);
					// Appends to the document text without saving it.
					lActive.Text += lRest.Replace("\\n", "\n");
					Console.WriteLine(lActive.Name + " changed (not saved)");
					break;
				case "beginsave":
					Word.WordApplication lWord = (Word.WordApplication)FApp;
					// Split into two commands so the script can act between DocumentBeforeSave and
					// the end of the save. BeginSave's result tells whether the handler let the
					// save go on.
					Console.WriteLine("DocumentBeforeSave " + (lWord.BeginSave(lWord.ActiveDocument) ? "raised, the save is under way" : "cancelled"));
					break;
				case "finishsave":
					((Word.WordApplication)FApp).FinishSave(((Word.WordApplication)FApp).ActiveDocument);
					Console.WriteLine("the save is finished");
					break;
				case "deliver":
					// Without a folder argument, null is passed to DeliverMailFile.
					Outlook.MailItem lMail = OL().DeliverMailFile(Resolve(lArgs[0]), lArgs.Count > 1 ? Folder(lArgs[1]) : null);
					Console.WriteLine("delivered \"" + lMail.Subject + "\" to " + ((Outlook.MAPIFolder)lMail.Parent).Name);
					break;
				case "mkfolder":
					// Splits at the last slash: `Inbox/Archive` adds `Archive` under `Inbox`.
					// Without a slash lSlash is -1, so the parent is the root folder and the whole
					// path is the new name.
					int lSlash = lPath.LastIndexOf('/');
					Folder(lPath.Substring(0, Math.Max(lSlash, 0))).Folders.Add(lPath.Substring(lSlash + 1));
					Console.WriteLine("folder " + lPath + " created");
					break;
				case "folder": OL().SelectFolder(Folder(lPath)); Console.WriteLine("explorer shows " + lPath); break;
				// With no path, it lists the folder the explorer currently shows.
				case "list": ListMails(lPath == "" ? OL().ActiveExplorer().CurrentFolder : Folder(lPath)); break;
				case "select": SelectMails(lArgs); break;
				case "inspect":
					// Numbers are 1-based and follow the order Mails() returns, the same order
					// `list` prints.
					OL().OpenInspector(Mails(OL().ActiveExplorer().CurrentFolder)[int.Parse(lRest) - 1]);
					Console.WriteLine("inspector opened on mail " + lRest);
					break;
				case "openmsg":
					OL().OpenInspector(OL().OpenMailFile(Resolve(lPath)));
					Console.WriteLine("inspector opened on the file " + lPath);
					break;
				case "compose": Compose(lRest); break;
				case "gal":
					OL().AddAddressEntry(lArgs[0], lArgs[1], lArgs.Count > 2 ? lArgs[2] : null);
					Console.WriteLine("address entry " + lArgs[0] + " <" + lArgs[1] + ">" + (lArgs.Count > 2 ? " (Exchange: " + lArgs[2] + ")" : ""));
					break;
				case "send":
					Outlook._MailItem lDraft = (Outlook._MailItem)Inspector().CurrentItem;
					lDraft.Send();
					// Counted as sent when the item is marked sent or the inspector has closed.
					// Otherwise an ItemSend handler is taken to have cancelled it.
					Console.WriteLine(lDraft.Sent || OL().ActiveInspector() == null ? "sent" : "not sent (ItemSend cancelled)");
					break;
				case "close":
					// Any word other than "save", including none, discards the item.
					Inspector().Close(lRest == "save" ? Outlook.OlInspectorClose.olSave : Outlook.OlInspectorClose.olDiscard);
					Console.WriteLine("inspector closed");
					break;
				// Waits up to 5 seconds by default.
				case "journal": ShowJournal(lRest == "" ? 5 : int.Parse(lRest)); break;
				case "cat": Console.WriteLine(File.ReadAllText(Resolve(lPath)).TrimEnd()); break;
				case "ls":
					foreach (string lFile in Directory.GetFileSystemEntries(Resolve(lPath)).OrderBy(f => f)) Console.WriteLine("  " + Path.GetFileName(lFile));
					break;
				// Main counts this as a failed command.
				default: throw new ArgumentException("unknown command '" + lCmd + "' (try help)");
			}
		}

		// ---- module, settings, registration ---------------------------------------------------------------------------

		static ADXAddinModule Module() { if (FModule == null) throw new InvalidOperationException("no module loaded (module NAME)"); return FModule; }
		/// <summary>
		/// Calls Module() only for its check, so a missing module gives the same error everywhere.
		/// </summary>
		static Type ModuleType() { Module(); return FModuleType; }
		static Outlook.OutlookApplication OL() { if (FOutlook == null) throw new InvalidOperationException("not an Outlook module"); return FOutlook; }

		/// <summary>
		/// The key is the text before the first '='. `set A=1` replaces the first line starting
		/// with `A=` (ignoring case) or appends one. `set A` deletes that first line. The file is
		/// written back whole and created if it is missing. Modules read it when loaded, so `set`
		/// has to come before `module` to take effect.
		/// </summary>
		static void SetIni(string AKeyValue)
		{
			string lKey = AKeyValue.Split('=')[0].Trim();
			string lIni = VALNENEXBasicTools.GetClientIni(Path.Combine(VALNENEXBasicTools.GetVALNENEXUserDirectory(), "VALNENEXClient.ini"));
			List<string> lLines = File.Exists(lIni) ? File.ReadAllLines(lIni).ToList() : new List<string>();
			int i = lLines.FindIndex(l => l.StartsWith(lKey + "=", StringComparison.OrdinalIgnoreCase));
			if (!AKeyValue.Contains("=")) { if (i >= 0) lLines.RemoveAt(i); }
			else if (i < 0) lLines.Add(AKeyValue.Trim()); else lLines[i] = AKeyValue.Trim();
			File.WriteAllLines(lIni, lLines);
			Console.WriteLine(lIni + ": " + (AKeyValue.Contains("=") ? AKeyValue.Trim() : lKey + " removed"));
		}

		static void LoadModule(string AName)
		{
			// Matches the namespace ignoring case, so `module dalrinex` works.
			Type lType = ModuleHosts.Keys.FirstOrDefault(t => string.Equals(t.Namespace, AName, StringComparison.OrdinalIgnoreCase));
			if (lType == null) throw new ArgumentException("unknown module " + AName);
			switch (ModuleHosts[lType])
			{
				case "Outlook": FApp = new Outlook.OutlookApplication { Version = FVersion }; break;
				case "Word": FApp = new Word.WordApplication { Version = FVersion }; break;
				case "Excel": FApp = new Excel.ExcelApplication { Version = FVersion }; break;
				// PowerPoint is the only host left in ModuleHosts besides the three named above.
				default: FApp = new PowerPoint.PowerPointApplication { Version = FVersion }; break;
			}
			// A new application is created on each load, and the previous module and application
			// references are overwritten.
			FModuleType = lType;
			FModule = ADXAddinModule.CreateModule(lType, FApp);
			Console.WriteLine("module " + FModule.AddinName + " (" + lType.FullName + ", " + FModule.SupportedApps
				+ (FModule.RegisterForAllUsers ? ", all users" : "") + ") loaded into " + ModuleHosts[lType] + " " + FVersion);
		}

		/// <summary>
		/// Tells whether AAction changed the ini file by comparing its last write time before and
		/// after. The 20 ms sleep keeps a write made by the action from getting the same timestamp
		/// as a write just before it. If the file does not exist beforehand, the action creating it
		/// still changes the time and counts as written.
		/// </summary>
		static string IniWritten(Action AAction)
		{
			string lIni = VALNENEXBasicTools.GetClientIni(Path.Combine(VALNENEXBasicTools.GetVALNENEXUserDirectory(), "VALNENEXClient.ini"));
			DateTime lBefore = File.GetLastWriteTimeUtc(lIni);
			Thread.Sleep(20);
			AAction();
			return File.GetLastWriteTimeUtc(lIni) != lBefore ? " (" + Path.GetFileName(lIni) + " written)" : "";
		}

		// regasm's part: the module's own static registration method marked with AAttribute, called with the module's type
		static void RegAsm(Type AAttribute)
		{
			// Single throws unless exactly one static method of the module type carries the
			// attribute. As regasm does, the module's type is passed as the argument.
			ModuleType().GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Single(m => m.IsDefined(AAttribute, false)).Invoke(null, new object[] { FModuleType });
		}

		static void ShowKeys()
		{
			// For each add-in key under the module's hive, prints the value names in sorted order,
			// or "(none)" if the key does not exist.
			foreach (string lKey in Module().AddinKeys(FModuleType))
				using (RegistryKey lAddin = Module().Hive().OpenSubKey(lKey))
					Console.WriteLine(Module().Hive().Name + "\\" + lKey + ": " + (lAddin == null ? "(none)"
						: string.Join(" ", lAddin.GetValueNames().OrderBy(n => n).Select(n => n + "=" + lAddin.GetValue(n)))));
		}

		// ---- ribbon, command bar, popup -------------------------------------------------------------------------------

		static string CommandName(int ATag) { return Enum.IsDefined(typeof(TBMDCommandType), ATag) ? ((TBMDCommandType)ATag).ToString() : ATag.ToString(); }

		static void ListControls()
		{
			// Ribbon tabs are listed as a tree. Outlook explorer command bars are listed with
			// their buttons, and the popup comes last.
			foreach (IComponent lComponent in Module().Components())
			{
				if (lComponent is ADXRibbonTab) ListRibbon((ADXRibbonComponent)lComponent, "");
				if (lComponent is ADXOlExplorerCommandBar)
				{
					ADXOlExplorerCommandBar lBar = (ADXOlExplorerCommandBar)lComponent;
					Console.WriteLine("command bar \"" + lBar.CommandBarName + "\" " + lBar.Position);
					foreach (ADXCommandBarButton lButton in lBar.Controls) Console.WriteLine("  button \"" + lButton.TooltipText + "\" image=" + lButton.Image);
				}
			}
			ContextMenuStrip lPopup = Popup();
			if (lPopup != null)
			{
				Console.WriteLine("popup " + lPopup.Name);
				ListPopup(lPopup.Items, "  ");
			}
		}

		static ContextMenuStrip Popup()
		{
			ContextMenuStrip lPopup = Module().Components().OfType<ContextMenuStrip>().FirstOrDefault();
			if (lPopup != null) return lPopup;
			// Mono's ContextMenuStrip(IContainer) does not add itself to the container: look into the module's BMDCSADXTools
			return FieldOf<ContextMenuStrip>(FieldOf<BMDCSADXTools>(FModule));
		}

		// the first field of type T in AObject (null if AObject is null or has none)
		static T FieldOf<T>(object AObject) where T : class
		{
			// GetFields with NonPublic does not return private fields declared in base classes, so
			// only the object's own type is searched for those.
			return AObject == null ? null : AObject.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Select(f => f.GetValue(AObject)).OfType<T>().FirstOrDefault();
		}

		static void ListRibbon(ADXRibbonComponent AControl, string AIndent)
		{
			// The type name without its "ADXRibbon" prefix, lower-cased: ADXRibbonButton prints as
			// "button".
			string lText = AIndent + AControl.GetType().Name.Replace("ADXRibbon", "").ToLowerInvariant();
			if (AControl is ADXRibbonTab) lText += " \"" + ((ADXRibbonTab)AControl).Caption + "\" IdMso=" + ((ADXRibbonTab)AControl).IdMso + " ribbons=" + AControl.Ribbons;
			if (AControl is ADXRibbonGroup) lText += " \"" + ((ADXRibbonGroup)AControl).Caption + "\" before=" + ((ADXRibbonGroup)AControl).InsertBeforeIdMso;
			ADXRibbonItem lItem = AControl as ADXRibbonItem;
			if (lItem != null) lText += " \"" + lItem.Caption + "\" cmd=" + CommandName(lItem.Tag) + " db=" + lItem.Description + " image=" + lItem.Image + (lItem.Visible ? "" : " (hidden)");
			Console.WriteLine(lText);
			// Children are indented two more spaces per level.
			foreach (ADXRibbonComponent lChild in AControl.Controls) ListRibbon(lChild, AIndent + "  ");
		}

		static void ListPopup(ToolStripItemCollection AItems, string AIndent)
		{
			foreach (ToolStripItem lItem in AItems)
			{
				// The cmd column stays blank when the item's Tag is not an int.
				Console.WriteLine(AIndent + "item \"" + lItem.Text + "\" cmd=" + (lItem.Tag is int ? CommandName((int)lItem.Tag) : ""));
				// Recurses into drop-down items, so sub-items appear indented under their parent.
				if (lItem is ToolStripMenuItem) ListPopup(((ToolStripMenuItem)lItem).DropDownItems, AIndent + "  ");
			}
		}

		static bool Matches(int ATag, string ACaption, string AWanted)
		{
			// AWanted can be a TBMDCommandType name, compared with the control's tag, or a
			// caption. Enum.IsDefined with a string checks names only and is case-sensitive, so a
			// number never matches a tag. The caption comparison ignores case.
			return (Enum.IsDefined(typeof(TBMDCommandType), AWanted) && (int)Enum.Parse(typeof(TBMDCommandType), AWanted) == ATag)
				|| string.Equals(ACaption, AWanted, StringComparison.OrdinalIgnoreCase);
		}

		static void ClickRibbon(List<string> AArgs)
		{
			Dictionary<string, ADXRibbons> lRibbons = new Dictionary<string, ADXRibbons>(StringComparer.OrdinalIgnoreCase) {
				{ "excel", ADXRibbons.msrExcelWorkbook }, { "word", ADXRibbons.msrWordDocument }, { "powerpoint", ADXRibbons.msrPowerPointPresentation },
				{ "explorer", ADXRibbons.msrOutlookExplorer }, { "read", ADXRibbons.msrOutlookMailRead }, { "compose", ADXRibbons.msrOutlookMailCompose } };
			// -1 has every bit set, so without a ribbon argument a control on any ribbon matches.
			long lRibbon = -1;
			// The first argument counts as a ribbon name only if more arguments follow, so `click
			// word` looks for a command or caption named "word".
			if (AArgs.Count > 1 && lRibbons.ContainsKey(AArgs[0]))
			{
				lRibbon = (long)lRibbons[AArgs[0]];
				AArgs.RemoveAt(0);
			}
			// Takes the first click item on the chosen ribbon whose command or caption matches. If
			// a second argument is given, the item's Description must equal it exactly.
			ADXRibbonClickItem lItem = Module().Components().OfType<ADXRibbonClickItem>().FirstOrDefault(c => ((long)c.Ribbons & lRibbon) != 0
				&& Matches(c.Tag, c.Caption, AArgs[0]) && (AArgs.Count < 2 || c.Description == AArgs[1]));
			if (lItem == null) throw new ArgumentException("no ribbon control " + string.Join(" ", AArgs));
			// A hidden control cannot be clicked, as in Office.
			if (!lItem.Visible) throw new InvalidOperationException("the control is hidden");
			Console.WriteLine("click " + lItem.GetType().Name + " \"" + lItem.Caption + "\" cmd=" + CommandName(lItem.Tag) + " db=" + lItem.Description + " on " + lItem.Ribbons);
			lItem.PerformClick();
		}

		static void ClickPopup(List<string> AArgs)
		{
			// Uses the first command-bar button and the module's popup. Both are needed, so this
			// only works where the module builds them.
			ADXCommandBarButton lButton = Module().Components().OfType<ADXCommandBarButton>().FirstOrDefault();
			ContextMenuStrip lPopup = Popup();
			if (lButton == null || lPopup == null) throw new InvalidOperationException("no command bar with a popup (Outlook 2007 only)");
			// Clicking the button is what shows the popup, and its visibility is printed.
			lButton.PerformClick();
			Console.WriteLine("command-bar button clicked, popup " + (lPopup.Visible ? "shown" : "not shown"));
			// Only top-level items with an int Tag are considered, matched by command or caption.
			ToolStripMenuItem lItem = lPopup.Items.OfType<ToolStripMenuItem>().FirstOrDefault(i => i.Tag is int && Matches((int)i.Tag, i.Text, AArgs[0]));
			if (lItem != null && AArgs.Count > 1)
				lItem = lItem.DropDownItems.OfType<ToolStripMenuItem>().FirstOrDefault(i => i.Text.EndsWith("(" + AArgs[1] + ")"));
			if (lItem == null) { lPopup.Close(); throw new ArgumentException("no popup item " + string.Join(" ", AArgs)); }
			// An item that still has sub-items needs a DB argument. Each error path closes the
			// popup before throwing.
			if (lItem.DropDownItems.Count > 0) { lPopup.Close(); throw new ArgumentException("the item has one sub-item per DB: name the DB"); }
			// The popup is closed before the click, so it is gone when the module reacts to the
			// item.
			lPopup.Close();
			Console.WriteLine("popup item \"" + lItem.Text + "\" clicked");
			lItem.PerformClick();
		}

		// ---- modal forms ----------------------------------------------------------------------------------------------

		static void OnTimer(object sender, EventArgs e)
		{
			// Works on a snapshot of the open forms rather than the live collection.
			foreach (Form lForm in Application.OpenForms.Cast<Form>().ToArray())
			{
				// Forms not yet visible are skipped and checked again on a later tick.
				if (!lForm.Visible || FSeen.Contains(lForm)) continue;
				FSeen.Add(lForm);
				// A non-modal form is only announced; nothing answers it.
				if (!lForm.Modal) { Console.WriteLine("[form " + lForm.GetType().Name + " \"" + lForm.Text + "\" shown]"); continue; }
				// With no queued answer, the form is answered with OK.
				string[] lAnswer = FAnswers.Count > 0 ? FAnswers.Dequeue() : new[] { "OK" };
				// Answer is posted through the form's message loop instead of running inside this
				// tick, and it runs once the modal form's loop processes it.
				lForm.BeginInvoke((Action)(() => Answer(lForm, lAnswer)));
			}
		}

		/// <summary>
		/// Depth-first, each parent before its children, hidden controls included.
		/// </summary>
		static IEnumerable<Control> AllControls(Control AParent)
		{
			foreach (Control lChild in AParent.Controls)
			{
				yield return lChild;
				foreach (Control lGrandChild in AllControls(lChild)) yield return lGrandChild;
			}
		}

		static void Answer(Form AForm, string[] AAnswer)
		{
			Console.WriteLine("[modal " + AForm.GetType().Name + "] \"" + AForm.Text + "\"");
			// Prints the form's private string fields whose names contain "text", which holds the
			// message text of message-box-like forms.
			foreach (FieldInfo lField in AForm.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(string) && f.Name.Contains("text")))
				Console.WriteLine("  " + Convert.ToString(lField.GetValue(AForm)).TrimEnd().Replace("\n", "\n  "));
			foreach (string lOption in AAnswer.Skip(1))
			{
				// The text after the first '=' of the option; check= and uncheck= options use it
				// the same way.
				string lValue = lOption.Substring(lOption.IndexOf('=') + 1);
				if (lOption.StartsWith("shot="))
				{
					// Refreshes, then pumps messages for 700 ms so the form is fully painted
					// before the screen is captured.
					AForm.Refresh();
					Pump(700);
					Shot(lValue, "  ");
				}
				else if (lOption.StartsWith("tab="))
				{
					// The tab title must match exactly, and First throws if there is no such tab.
					// After switching, only that page's controls are printed.
					TabPage lPage = AllControls(AForm).OfType<TabPage>().First(t => t.Text == lValue);
					((TabControl)lPage.Parent).SelectedTab = lPage;
					Console.WriteLine("  tab \"" + lValue + "\"");
					ShowControls(lPage);
				}
				else if (lOption.StartsWith("press="))
				{
					Console.WriteLine("  -> [" + lValue + "]");
					// Clicks the first visible button whose text, without '&', equals the value
					// exactly, case included.
					AllControls(AForm).OfType<Button>().First(b => b.Visible && b.Text.Replace("&", "") == lValue).PerformClick();
				}
				else SetChecked(AForm, lValue, lOption.StartsWith("check="));
			}
			List<Button> lButtons = ShowControls(AForm);
			Console.WriteLine("  buttons: " + string.Join(" ", lButtons.Select(b => "[" + b.Text.Replace("&", "") + "]")));
			// Picks the button named by the answer, ignoring '&' and case, so `answer yes` clicks
			// "&Yes". Only "OK" falls back to the form's AcceptButton.
			Button lButton = lButtons.FirstOrDefault(b => string.Equals(b.Text.Replace("&", ""), AAnswer[0], StringComparison.OrdinalIgnoreCase))
				?? (AAnswer[0] == "OK" ? AForm.AcceptButton as Button : null);
			if (lButton != null)
			{
				Console.WriteLine("  -> [" + lButton.Text.Replace("&", "") + "]");
				lButton.PerformClick();
			}
			else
			{
				// With no matching button the form is just closed.
				Console.WriteLine("  -> no button '" + AAnswer[0] + "': closed");
				AForm.Close();
			}
		}

		// prints the visible controls (check boxes, options, lists, texts) and returns the visible buttons
		static List<Button> ShowControls(Control AParent)
		{
			List<Button> lButtons = new List<Button>();
			// Visible is also false for controls whose parent is hidden, so controls on tab pages
			// that are not selected are skipped.
			foreach (Control lControl in AllControls(AParent).Where(c => c.Visible))
			{
				// Buttons are collected rather than printed. CheckBox and RadioButton do not
				// derive from Button, so the branches below handle them.
				if (lControl is Button) lButtons.Add((Button)lControl);
				else if (lControl is CheckBox) Console.WriteLine("  [" + (((CheckBox)lControl).Checked ? "x" : " ") + "] " + lControl.Text);
				else if (lControl is RadioButton) Console.WriteLine("  (" + (((RadioButton)lControl).Checked ? "o" : " ") + ") " + lControl.Text);
				else if (lControl is ListView)
					foreach (ListViewItem lItem in ((ListView)lControl).Items)
						Console.WriteLine("  " + (((ListView)lControl).CheckBoxes ? (lItem.Checked ? "[x] " : "[ ] ") : "- ") + string.Join(" | ", lItem.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)));
				else if (lControl is CheckedListBox)
					for (int i = 0; i < ((CheckedListBox)lControl).Items.Count; i++)
						Console.WriteLine("  [" + (((CheckedListBox)lControl).GetItemChecked(i) ? "x" : " ") + "] " + ((CheckedListBox)lControl).Items[i]);
				else if (lControl is ListBox)
					foreach (object lItem in ((ListBox)lControl).Items) Console.WriteLine("  - " + lItem);
				else if ((lControl is Label || lControl is TextBoxBase) && lControl.Text.Trim() != "") Console.WriteLine("  " + lControl.Text.Trim().Replace("\n", "\n  "));
			}
			return lButtons;
		}

		/// <summary>
		/// Sets every matching entry, not just the first, hidden controls included. Check boxes and
		/// radio buttons match on their text without '&amp;', ListView items on their Text, and
		/// CheckedListBox entries on their ToString().
		/// </summary>
		static void SetChecked(Form AForm, string AText, bool AChecked)
		{
			foreach (Control lControl in AllControls(AForm))
			{
				if (lControl is CheckBox && lControl.Text.Replace("&", "") == AText) ((CheckBox)lControl).Checked = AChecked;
				if (lControl is RadioButton && lControl.Text.Replace("&", "") == AText) ((RadioButton)lControl).Checked = AChecked;
				if (lControl is ListView)
					foreach (ListViewItem lItem in ((ListView)lControl).Items) if (lItem.Text == AText) lItem.Checked = AChecked;
				if (lControl is CheckedListBox)
					for (int i = 0; i < ((CheckedListBox)lControl).Items.Count; i++)
						if (((CheckedListBox)lControl).Items[i].ToString() == AText) ((CheckedListBox)lControl).SetItemChecked(i, AChecked);
			}
		}

		static void Shot(string AFile, string AIndent)
		{
			try
			{
				// Captures the whole screen with the external `import` command. A missing program
				// or a non-zero exit code is printed instead of thrown, so a failed screenshot
				// does not fail the command.
				using (Process lShot = Process.Start("import", "-window root \"" + AFile + "\""))
				{
					lShot.WaitForExit();
					if (lShot.ExitCode != 0) throw new Exception("exited with " + lShot.ExitCode);
				}
				Console.WriteLine(AIndent + "screenshot " + AFile);
			}
			catch (Exception ex) { Console.WriteLine(AIndent + "screenshot " + AFile + " failed: import: " + ex.Message); }
		}

		static void Pump(int AMilliseconds)
		{
			DateTime lEnd = DateTime.Now.AddMilliseconds(AMilliseconds);
			// Keeps the message loop running in 50 ms steps, so timers, painting and posted calls
			// go on while the host waits.
			while (DateTime.Now < lEnd) { Application.DoEvents(); Thread.Sleep(50); }
		}

		// The unread scan runs inside the event: the progress window is printed from its label's TextChanged (and shot once its bar moved).
		static void AutoDiscover(string AShot)
		{
			// The progress form is reached through private fields: the module's first
			// BMDCSADXTools field, then that object's first TBMDAddInsParamObj field.
			Form lProgress = FieldOf<TBMDAddInsParamObj>(FieldOf<BMDCSADXTools>(Module())).AddInsProgressFRM;
			Label lLabel = lProgress.Controls.OfType<Label>().First();
			ProgressBar lBar = lProgress.Controls.OfType<ProgressBar>().First();
			// Marked as seen so OnTimer does not announce it again; lShow prints it instead.
			FSeen.Add(lProgress);
			EventHandler lShow = (sender, e) =>
			{
				// Nothing is printed while the form is hidden or its label is blank.
				if (!lProgress.Visible || lLabel.Text == "") return;
				Console.WriteLine("[form " + lProgress.GetType().Name + " \"" + lProgress.Text + "\" shown] " + lLabel.Text + " (" + lBar.Value + " of " + lBar.Maximum + ")");
				// The screenshot is taken only once, the first time the bar has moved off its
				// minimum. Clearing AShot stops any repeat.
				if (AShot == null || lBar.Value == lBar.Minimum) return;
				string lShotFile = AShot;
				AShot = null;
				Pump(700);
				lProgress.Refresh();
				Shot(lShotFile, "  ");
			};
			lLabel.TextChanged += lShow;
			// The handler is removed in finally, so a failing event does not leave it printing
			// during later commands.
			try { OL().RaiseAutoDiscoverComplete(); }
			finally { lLabel.TextChanged -= lShow; }
			Console.WriteLine("AutoDiscoverComplete raised");
		}

		// ---- documents ------------------------------------------------------------------------------------------------

		static string UserPath(string APath)
		{
			// "@user/" is 6 characters, so the rest of the path is put under the add-ins' user
			// directory.
			return APath.StartsWith("@user/") ? Path.Combine(VALNENEXBasicTools.GetVALNENEXUserDirectory(), APath.Substring(6)) : APath;
		}

		static string Resolve(string APath)
		{
			APath = UserPath(APath);
			// Rooted paths, and relative paths that exist from the working directory, are made
			// absolute. Anything else is joined to the script's directory without checking it
			// exists there: with the script in /s, `cat out.txt` reads /s/out.txt unless out.txt
			// exists in the working directory.
			return Path.IsPathRooted(APath) || File.Exists(APath) || Directory.Exists(APath) ? Path.GetFullPath(APath) : Path.Combine(FScriptDir, APath);
		}

		static void OpenDocument(List<string> AArgs)
		{
			// Only the exact word "readonly" as the second argument opens the document read-only.
			bool lReadOnly = AArgs.Count > 1 && AArgs[1] == "readonly";
			OfficeDocument lDoc = FApp is Word.WordApplication ? ((Word.WordApplication)FApp).OpenDocument(Resolve(AArgs[0]), lReadOnly)
				: FApp is Excel.ExcelApplication ? ((Excel.ExcelApplication)FApp).OpenWorkbook(Resolve(AArgs[0]), lReadOnly)
				: (OfficeDocument)((PowerPoint.PowerPointApplication)FApp).OpenPresentation(Resolve(AArgs[0]), lReadOnly);
			Console.WriteLine("opened " + lDoc.FullName + (lReadOnly ? " (read-only)" : ""));
		}

		static void NewDocument(string AText)
		{
			OfficeDocument lDoc = FApp is Word.WordApplication ? ((Word.WordApplication)FApp).NewDocument()
				: FApp is Excel.ExcelApplication ? ((Excel.ExcelApplication)FApp).NewWorkbook()
				: (OfficeDocument)((PowerPoint.PowerPointApplication)FApp).NewPresentation();
			// Literal backslash-n becomes a line break, as in `write` and `type`.
			lDoc.Text = AText.Replace("\\n", "\n");
			Console.WriteLine("new document " + lDoc.Name + " (not saved)");
		}

		static void ListDocuments()
		{
			OfficeApplication lApp = (OfficeApplication)FApp;
			IEnumerable lDocs = FApp is Word.WordApplication ? (IEnumerable)((Word.WordApplication)FApp).Documents
				: FApp is Excel.ExcelApplication ? (IEnumerable)((Excel.ExcelApplication)FApp).Workbooks : ((PowerPoint.PowerPointApplication)FApp).Presentations;
			foreach (OfficeDocument lDoc in lDocs)
			{
				// Saved and ReadOnly are read by reflection from the concrete document type.
				object lSaved = lDoc.GetType().GetProperty("Saved").GetValue(lDoc, null), lReadOnly = lDoc.GetType().GetProperty("ReadOnly").GetValue(lDoc, null);
				Console.WriteLine("  " + lDoc.Name + " | " + lDoc.FullName + " | saved=" + lSaved + " | readonly=" + lReadOnly);
			}
			// The count is skipped once the application has quit.
			Console.WriteLine(lApp.HasQuit ? "  (the application has quit)" : "  " + lDocs.Cast<object>().Count() + " open");
		}

		// ---- Outlook --------------------------------------------------------------------------------------------------

		static Outlook.MAPIFolder Folder(string APath)
		{
			// Starts at the root of the default store and walks one segment per '/', ignoring
			// case. An empty path returns the root itself.
			Outlook.MAPIFolder lFolder = OL().Session.DefaultStore.GetRootFolder();
			foreach (string lName in APath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				lFolder = lFolder.Folders.Cast<Outlook.MAPIFolder>().FirstOrDefault(f => string.Equals(f.Name, lName, StringComparison.OrdinalIgnoreCase));
				if (lFolder == null) throw new ArgumentException("no folder " + APath);
			}
			return lFolder;
		}

		/// <summary>
		/// Copies the folder's items into a list. `list`, `select` and `inspect` all number mails
		/// through this, so their indices agree.
		/// </summary>
		static List<object> Mails(Outlook.MAPIFolder AFolder) { return AFolder.Items.Cast<object>().ToList(); }

		static void ListMails(Outlook.MAPIFolder AFolder)
		{
			List<object> lItems = Mails(AFolder);
			Console.WriteLine(AFolder.Name + ": " + lItems.Count + " item(s)");
			for (int i = 0; i < lItems.Count; i++)
			{
				// Every item in the folder has to be a mail item, or this cast throws.
				Outlook._MailItem lMail = (Outlook._MailItem)lItems[i];
				Console.WriteLine("  " + (i + 1) + ". " + (lMail.UnRead ? "* " : "") + "\"" + lMail.Subject + "\" from " + lMail.SenderName + " to " + lMail.To
					+ (lMail.Attachments.Count > 0 ? " (" + lMail.Attachments.Count + " attachment(s))" : ""));
				foreach (Outlook.UserProperty lProp in lMail.UserProperties) Console.WriteLine("       " + lProp.Name + " = " + lProp.Value);
			}
		}

		static void SelectMails(List<string> AArgs)
		{
			List<object> lItems = Mails(OL().ActiveExplorer().CurrentFolder);
			// "all" selects every item. Otherwise each argument is a 1-based number, and a bad or
			// out-of-range number throws before anything is selected.
			object[] lSelected = AArgs.Count == 1 && AArgs[0] == "all" ? lItems.ToArray() : AArgs.Select(a => lItems[int.Parse(a) - 1]).ToArray();
			OL().Select(lSelected);
			Console.WriteLine(lSelected.Length + " mail(s) selected: " + string.Join(", ", lSelected.Cast<Outlook._MailItem>().Select(m => "\"" + m.Subject + "\"")));
		}

		static Outlook.Inspector Inspector()
		{
			Outlook.Inspector lInspector = OL().ActiveInspector();
			if (lInspector == null) throw new InvalidOperationException("no inspector open");
			return lInspector;
		}

		static void Compose(string AText)
		{
			// Adding "||" makes sure at least three parts exist: `compose a@b | Hi` gives
			// recipient a@b, subject Hi and an empty body. Anything after a third '|' is dropped.
			string[] lParts = (AText + "||").Split('|').Select(p => p.Trim()).ToArray();
			Outlook._MailItem lMail = (Outlook._MailItem)OL().CreateItem(Outlook.OlItemType.olMailItem);
			lMail.To = lParts[0];
			lMail.Subject = lParts[1];
			lMail.Body = lParts[2].Replace("\\n", "\n");
			OL().OpenInspector(lMail);
			Console.WriteLine("compose window opened: to " + lMail.To + " \"" + lMail.Subject + "\"");
		}

		// ---- archive journal ------------------------------------------------------------------------------------------

		static string JournalFile() { return Environment.GetEnvironmentVariable("ARCHIVEHOST_JOURNAL") ?? "archive-journal.txt"; }

		/// <summary>
		/// Waits up to ASeconds for the journal to grow past FJournalPos. It then waits until the
		/// length stays the same across a 500 ms pump, prints only the new part, and moves
		/// FJournalPos to the end.
		/// </summary>
		static void ShowJournal(int ASeconds)
		{
			string lFile = JournalFile();
			Func<long> lLength = () => File.Exists(lFile) ? new FileInfo(lFile).Length : 0;
			DateTime lEnd = DateTime.Now.AddSeconds(ASeconds);
			while (lLength() <= FJournalPos && DateTime.Now < lEnd) Pump(100);
			// Repeats until two readings taken 500 ms apart agree, so an entry still being written
			// is not cut in half.
			for (long lLast = -1; lLast != lLength(); ) { lLast = lLength(); Pump(500); }
			if (lLength() <= FJournalPos) { Console.WriteLine("(no new journal entries)"); return; }
			// FileShare.ReadWrite lets another process keep the journal open for writing while it
			// is read here.
			using (FileStream lStream = new FileStream(lFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				lStream.Seek(FJournalPos, SeekOrigin.Begin);
				// Each new line is prefixed with "| ", with a trailing carriage return removed.
				foreach (string lLine in new StreamReader(lStream).ReadToEnd().TrimEnd().Split('\n')) Console.WriteLine("| " + lLine.TrimEnd('\r'));
				// After ReadToEnd the stream is at the end of the file, so the next `journal`
				// starts where this one stopped.
				FJournalPos = lStream.Position;
			}
		}
	}
}
