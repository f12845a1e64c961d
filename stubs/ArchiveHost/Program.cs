// Stand-in for the external archive program that ExecuteNTCSFunction starts as
// ADDINS_ExeFile "/DBALIAS=x" "/PARAMFILE=f.ini" [/FORCELOGIN] [start parameters]:
// appends the job (alias, arguments, every key=value line of the param file, and for each file the job names
// whether it exists) to the journal (env ARCHIVEHOST_JOURNAL, default archive-journal.txt in the working directory).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace ArchiveHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string lAlias = "", lParamFile = "";
			List<string> lOther = new List<string>();
			foreach (string lArg in args)
			{
				string lText = lArg.Trim().Trim('"');
				if (lText.StartsWith("/DBALIAS=", StringComparison.OrdinalIgnoreCase))
					lAlias = lText.Substring(9);
				else if (lText.StartsWith("/PARAMFILE=", StringComparison.OrdinalIgnoreCase))
					lParamFile = lText.Substring(11);
				else
					lOther.Add(lText);
			}
			List<string> lJob = new List<string>();
			lJob.Add("=== JOB " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
			lJob.Add("DBALIAS=" + lAlias);
			lJob.Add("ARGS=" + string.Join(" ", lOther.ToArray()));
			lJob.Add("PARAMFILE=" + lParamFile);
			int lResult = 0;
			if (lParamFile != "" && File.Exists(lParamFile))
			{
				string[] lLines = File.ReadAllLines(lParamFile, Encoding.Default);
				foreach (string lLine in lLines)
					lJob.Add("  " + lLine);
				foreach (string lLine in lLines)
				{
					int lPos = lLine.IndexOf('=');
					if (lPos <= 0)
						continue;
					string lKey = lLine.Substring(0, lPos), lValue = lLine.Substring(lPos + 1);
					if (!Regex.IsMatch(lKey, @"^D(_\d+)?$") && lKey.ToUpper().IndexOf("FILE") < 0)
						continue;
					if (lValue.StartsWith("!%B64U%!"))
						lValue = Encoding.Unicode.GetString(Convert.FromBase64String(lValue.Substring(8)));
					lJob.Add("FILE " + lKey + " " + (File.Exists(lValue) ? "exists" : "missing") + ": " + lValue);
				}
			}
			else
			{
				lJob.Add("ERROR: param file not found");
				lResult = 1;
			}
			string lJournal = Environment.GetEnvironmentVariable("ARCHIVEHOST_JOURNAL");
			if (string.IsNullOrEmpty(lJournal))
				lJournal = Path.Combine(Environment.CurrentDirectory, "archive-journal.txt");
			// archive jobs may run side by side: one at a time locks the journal's first byte and writes at its end
			byte[] lBytes = new UTF8Encoding(false).GetBytes(string.Join(Environment.NewLine, lJob.ToArray()) + Environment.NewLine);
			for (int i = 0; ; i++)
				try
				{
					using (FileStream lStream = new FileStream(lJournal, FileMode.Append, FileAccess.Write))
					{
						lStream.Lock(0, 1);
						lStream.Seek(0, SeekOrigin.End);
						lStream.Write(lBytes, 0, lBytes.Length);
					}
					break;
				}
				catch (IOException) when (i < 100)
				{
					System.Threading.Thread.Sleep(50);
				}
			return lResult;
		}
	}
}
