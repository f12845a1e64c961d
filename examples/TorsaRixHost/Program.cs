// TorsaRixHost: plays the RemObjects Hydra host for the TorsaRix plug-in. It loads TorsaRix.dll,
// creates the class marked [Plugin] and runs a script (a file or "-" for stdin) against ITorsaRix;
// a few commands set up the outside world in the stand-in Exchange server. See README / sample.txt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Win32;
using RemObjects.Hydra;
using VALNENEX.TorsaRix;

namespace TorsaRixHost
{
  static class Program
  {
    /// <summary>
    /// The plug-in instance that Run and Call invoke; Main creates it before reading the script and
    /// disposes it after the last line.
    /// </summary>
    static ITorsaRix FPlugin;
    /// <summary>
    /// Script variables, with names matched case-insensitively: carriers made by obj, results of
    /// deliver, and values written back from ref parameters; Tokens substitutes them into later
    /// lines.
    /// </summary>
    static readonly Dictionary<string, object> FVars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Returns 2 for wrong usage, 1 if any script line failed, and 0 otherwise.
    /// </summary>
    static int Main(string[] AArgs)
    {
      if (AArgs.Length != 1) { Console.Error.WriteLine("usage: TorsaRixHost SCRIPT|-"); return 2; }
      Assembly lAsm = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TorsaRix.dll"));
      // First throws if no type carries [Plugin]; if several do, the first in GetTypes order is
      // used.
      Type lType = lAsm.GetTypes().First(t => t.IsDefined(typeof(PluginAttribute), false));
      PluginAttribute lAttr = (PluginAttribute)lType.GetCustomAttributes(typeof(PluginAttribute), false)[0];
      Console.WriteLine("plug-in " + lAttr.Name + " (" + lAttr.Description + "): " + lType.FullName);
      // The instance must implement ITorsaRix, and the cast before Dispose at the end also
      // requires IDisposable.
      FPlugin = (ITorsaRix)Activator.CreateInstance(lType);
      int lErrors = 0, lNo = 0;
      using (TextReader lIn = AArgs[0] == "-" ? Console.In : new StreamReader(AArgs[0]))
        for (string lLine; (lLine = lIn.ReadLine()) != null; )
        {
          // Every physical line is counted, including blank and # lines, so the line number in an
          // error message matches the script file.
          lNo++;
          lLine = lLine.Trim();
          if (lLine == "" || lLine.StartsWith("#")) continue;
          Console.WriteLine("> " + lLine);
          // One failing line does not stop the script: it is counted and the next line runs;
          // InnerException unwraps reflection's TargetInvocationException so that the plug-in's
          // own message is printed.
          try { Run(Tokens(lLine)); }
          catch (Exception e) { lErrors++; Console.WriteLine("  ERROR (line " + lNo + "): " + (e.InnerException ?? e).Message); }
        }
      ((IDisposable)FPlugin).Dispose();
      return lErrors == 0 ? 0 : 1;
    }

    // Splits a line at blanks; "..." keeps blanks (\n, \" inside); {var} and {carrier.Prop} are replaced.
    static List<string> Tokens(string ALine)
    {
      List<string> lResult = new List<string>();
      // A token is a run of non-blank characters and quoted sections, so a"b c"d is one token; for
      // example, set m Subject="Hi there" gives set, m and Subject="Hi there".
      foreach (Match m in Regex.Matches(ALine, "(?:\"(?:[^\"\\\\]|\\\\.)*\"|[^\\s\"])+"))
      {
        // Strips the quotes and turns only \r, \n and \" into their characters; for example,
        // "a\"b" becomes a"b, and other backslash pairs stay as written.
        string lTok = Regex.Replace(m.Value, "\"((?:[^\"\\\\]|\\\\.)*)\"", q => q.Groups[1].Value.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\\"", "\""));
        // Substitution runs after splitting, so a value containing blanks still stays inside one
        // token; an unknown variable throws and fails the line.
        lResult.Add(Regex.Replace(lTok, "\\{(\\w+)(?:\\.(\\w+))?\\}", v =>
        {
          object lVal = FVars[v.Groups[1].Value];
          // {m.Subject} reads the property from the variable's runtime type by reflection; a
          // missing property name makes GetProperty return null and the line fail.
          if (v.Groups[2].Success) lVal = lVal.GetType().GetProperty(v.Groups[2].Value).GetValue(lVal, null);
          return Text(lVal);
        }));
      }
      return lResult;
    }

    static void Run(List<string> t)
    {
      // Host commands are matched case-insensitively first; any other first word is treated as an
      // ITorsaRix method name in Call.
      switch (t[0].ToLower())
      {
        case "obj":     // obj NAME CreateXxxObj [Prop=value ...]
          // The named factory method is invoked with no arguments, so it must take no parameters.
          FVars[t[1]] = typeof(ITorsaRix).GetMethod(t[2]).Invoke(FPlugin, null);
          SetProps(FVars[t[1]], t.Skip(3));
          Show(t[1]);
          break;
        case "set":     // set NAME Prop=value ...
          SetProps(FVars[t[1]], t.Skip(2));
          Show(t[1]);
          break;
        case "mailbox": // mailbox ADDRESS [DISPLAYNAME]
          ExchangeServer.AddMailbox(t[1], t.Count > 2 ? t[2] : null);
          break;
        case "userfolder": // userfolder ADDRESS Calendar|Contacts|Tasks|Notes|Inbox NAME
          Console.WriteLine("  folder id " + ExchangeServer.AddFolder(t[1], (WellKnownFolderName)Enum.Parse(typeof(WellKnownFolderName), t[2], true), t[3]));
          break;
        case "publicfolder": // publicfolder PATH (below the public folders root)
          Console.WriteLine("  folder id " + ExchangeServer.AddPublicFolder(t[1]));
          break;
        case "deliver": // deliver VAR TARGET FROM TO CC BCC SUBJECT BODY html|text RECEIVED [FILE ...]
          // Needs at least 11 tokens; only a lowercase html marks an HTML body, and tokens after
          // RECEIVED are attachment file paths.
          FVars[t[1]] = ExchangeServer.DeliverMail(t[2], t[3], t[4], t[5], t[6], t[7], t[8], t[9] == "html",
            DateTime.Parse(t[10], CultureInfo.InvariantCulture), t.Skip(11).ToArray());
          Console.WriteLine("  " + t[1] + " = " + FVars[t[1]]);
          break;
        case "file":    // file PATH TEXT
          // Creates missing parent folders so that the write does not fail on a new path.
          Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(t[1])));
          File.WriteAllText(t[1], t[2]);
          break;
        case "mkdir":   // mkdir DIR (made empty; only below the current directory)
          // Compares against the current directory plus a separator, so the current directory
          // itself and siblings such as cwd2 are refused; with cwd C:\w, out resolves to C:\w\out
          // and passes, while ..\x does not.
          if (!Path.GetFullPath(t[1]).StartsWith(Directory.GetCurrentDirectory().TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar))
            throw new ArgumentException("mkdir: " + t[1] + " is not below the current directory");
          // An existing directory is deleted recursively and then recreated, so it is always empty
          // afterwards.
          if (Directory.Exists(t[1])) Directory.Delete(t[1], true);
          Directory.CreateDirectory(t[1]);
          break;
        case "cat":     // cat FILE
          Console.WriteLine(Indent(File.ReadAllText(t[1])));
          break;
        case "ls":      // ls DIR
          foreach (string f in Directory.GetFiles(t[1]).OrderBy(f => f)) Console.WriteLine("  " + Path.GetFileName(f) + " (" + new FileInfo(f).Length + " bytes)");
          break;
        case "subscriptions":
          foreach (ExchangeSubscription s in ExchangeServer.Subscriptions)
            Console.WriteLine("  " + s.Id + " mailbox=" + s.Mailbox + " url=" + s.Url + " frequency=" + s.Frequency +
              " folders=" + string.Join(",", s.Folders) + " events=" + string.Join(",", s.EventTypes));
          break;
        case "registry": // registry: the plug-in's public-folder cache (HKCU)
          // If the key does not exist, nothing is printed.
          using (RegistryKey k = Registry.CurrentUser.OpenSubKey("SOFTWARE\\VALNENEX\\SYNCHRONISATION\\FOLDERCACHE"))
            if (k != null) foreach (string n in k.GetValueNames()) Console.WriteLine("  " + n + " = " + k.GetValue(n));
          break;
        default:
          Call(t);
          break;
      }
    }

    // Calls the ITorsaRix method t[0]: carriers by name, ref arguments by variable name, the rest converted.
    static void Call(List<string> t)
    {
      // Looks the method up by exact, case-sensitive name; an overloaded name would make GetMethod
      // throw.
      MethodInfo lMethod = typeof(ITorsaRix).GetMethod(t[0]);
      if (lMethod == null) throw new ArgumentException("unknown command or ITorsaRix method " + t[0]);
      ParameterInfo[] lParams = lMethod.GetParameters();
      if (lParams.Length != t.Count - 1) throw new ArgumentException(t[0] + " takes " + lParams.Length + " arguments");
      object[] lArgs = new object[lParams.Length];
      for (int i = 0; i < lParams.Length; i++)
      {
        Type lType = lParams[i].ParameterType;
        // A ref argument starts from the variable of that name, passed through its text form;
        // without one it starts from "", which Convert turns into an empty string,
        // DateTime.MinValue, false or 0.
        if (lType.IsByRef)
          lArgs[i] = FVars.ContainsKey(t[i + 1]) ? Convert(Text(FVars[t[i + 1]]), lType.GetElementType()) : Convert("", lType.GetElementType());
        else if (lType.IsInterface)
          lArgs[i] = FVars[t[i + 1]];
        else
          lArgs[i] = Convert(t[i + 1], lType);
      }
      // Invoke writes ref results back into lArgs, which the loop below reads.
      object lResult = lMethod.Invoke(FPlugin, lArgs);
      Console.WriteLine("  = " + Text(lResult));
      for (int i = 0; i < lParams.Length; i++)
        if (lParams[i].ParameterType.IsByRef)
        {
          // Stores the ref result under the argument's variable name so that later lines can use
          // {name}.
          FVars[t[i + 1]] = lArgs[i];
          Console.WriteLine("  " + lParams[i].Name + " -> " + t[i + 1] + " = " + Indent(Text(lArgs[i])).TrimStart());
        }
        else if (lParams[i].ParameterType.IsInterface && lParams[i].ParameterType != typeof(IBMDSyncUserObj))
          Show(t[i + 1]);
    }

    static object Convert(string AValue, Type AType)
    {
      if (AType == typeof(string)) return AValue;
      // An empty string gives DateTime.MinValue, which Show then leaves out as unset.
      if (AType == typeof(DateTime)) return AValue == "" ? DateTime.MinValue : DateTime.Parse(AValue, CultureInfo.InvariantCulture);
      // Only "1" or "true" in any case gives true; every other text gives false.
      if (AType == typeof(bool)) return AValue == "1" || AValue.ToLower() == "true";
      // An empty string becomes "0" so that numeric types get zero; text that cannot be parsed,
      // such as "abc" for an int, throws and fails the line.
      return System.Convert.ChangeType(AValue == "" ? "0" : AValue, AType, CultureInfo.InvariantCulture);
    }

    static void SetProps(object ACarrier, IEnumerable<string> APairs)
    {
      foreach (string lPair in APairs)
      {
        // Splits at the first '=', so the value may itself contain '='; a pair without '=' makes
        // Substring throw.
        int p = lPair.IndexOf('=');
        PropertyInfo lProp = ACarrier.GetType().GetProperty(lPair.Substring(0, p));
        lProp.SetValue(ACarrier, Convert(lPair.Substring(p + 1), lProp.PropertyType), null);
      }
    }

    // Prints a carrier's properties in interface order; empty strings, unset dates, 0 and false are left out.
    static void Show(string AName)
    {
      object lObj = FVars[AName];
      // The first interface whose name starts with IBMDSync fixes which properties are printed and
      // in what order; if there is none, First throws.
      Type lIntf = lObj.GetType().GetInterfaces().First(i => i.Name.StartsWith("IBMDSync"));
      StringBuilder lText = new StringBuilder("  " + AName + ":");
      foreach (PropertyInfo lProp in lIntf.GetProperties())
      {
        object lVal = lProp.GetValue(lObj, null);
        // 0.Equals matches only a boxed int zero, so zeros of other numeric types are still
        // printed.
        if (lVal == null || "".Equals(lVal) || DateTime.MinValue.Equals(lVal) || 0.Equals(lVal) || false.Equals(lVal)) continue;
        // Line breaks are shown as \n so that each carrier prints on one line.
        lText.Append(" " + lProp.Name + "=" + Text(lVal).Replace("\r", "").Replace("\n", "\\n"));
      }
      Console.WriteLine(lText);
    }

    static string Text(object AValue)
    {
      // Dates use a fixed invariant format, and null gives "".
      return AValue is DateTime ? ((DateTime)AValue).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : (AValue ?? "").ToString();
    }

    static string Indent(string AText)
    {
      // Turns CRLF into LF, drops trailing line breaks and indents every line by two spaces; for
      // example, "a\r\nb\r\n" becomes "  a\n  b".
      return "  " + AText.Replace("\r\n", "\n").TrimEnd('\n').Replace("\n", "\n  ");
    }
  }
}
