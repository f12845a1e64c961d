// Stand-in for the .msg file format: a plain text mail file (header lines, a blank line, the body) that SaveAs writes and a host can read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// Header lines "Key: value" (values with \n, \r and \\ escaped), a blank line, then the body as is. Keys:
	/// From, To, Cc, Bcc ("Name &lt;address&gt;; ..."), Subject, Date (yyyy-MM-dd HH:mm[:ss]), ReceivedBy, Sent, UnRead,
	/// Html, Property (Name=Value), Attachment (a file path, relative to the mail file) or Attachment-Data (name;base64).
	/// </summary>
	public static class MailFile
	{
		const string DateFormat = "yyyy-MM-dd HH:mm:ss";

		/// <summary>
		/// The file is UTF-8 text, not the compound-file .msg format Outlook writes, so it does not
		/// swap with real .msg files in either direction.
		/// </summary>
		internal static void Write(OlMail AMail, string AFileName)
		{
			StringBuilder lText = new StringBuilder();
			Action<string, string> lAdd = (k, v) => { if (!string.IsNullOrEmpty(v)) lText.Append(k).Append(": ").Append(Escape(v)).Append("\n"); };
			lAdd("From", AMail.SenderEmailAddress == "" || AMail.SenderEmailAddress == AMail.SenderName ? AMail.SenderName : AMail.SenderName + " <" + AMail.SenderEmailAddress + ">");
			lAdd("To", AMail.Addresses(0));
			lAdd("Cc", AMail.Addresses(1));
			lAdd("Bcc", AMail.Addresses(2));
			lAdd("Subject", AMail.Subject);
			lAdd("Date", AMail.ReceivedTime.ToString(DateFormat, CultureInfo.InvariantCulture));
			lAdd("ReceivedBy", AMail.FReceivedBy);
			lAdd("Sent", AMail.Sent ? "true" : "false");
			lAdd("UnRead", AMail.UnRead ? "true" : "false");
			lAdd("Html", AMail.HTMLBody);
			foreach (OlUserProperty lProp in AMail.FProps) lAdd("Property", lProp.Name + "=" + Convert.ToString(lProp.Value, CultureInfo.InvariantCulture));
			foreach (OlAttachment lAttachment in AMail.FAttachments) lAdd("Attachment-Data", lAttachment.FileName + ";" + Convert.ToBase64String(lAttachment.FData));
			lText.Append("\n").Append(AMail.Body);
			File.WriteAllText(AFileName, lText.ToString(), new UTF8Encoding(false));
		}

		internal static void WriteRtf(OlMail AMail, string AFileName)
		{
			StringBuilder lText = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs20 ");
			string lHead = "Von: " + AMail.SenderName + "\nAn: " + AMail.To + "\nCc: " + AMail.CC + "\nBetreff: " + AMail.Subject
				+ "\nDatum: " + AMail.ReceivedTime.ToString(DateFormat, CultureInfo.InvariantCulture) + "\n\n";
			foreach (char c in (lHead + AMail.Body).Replace("\r\n", "\n"))
			{
				if (c == '\n') lText.Append("\\par\n");
				else if (c == '\\' || c == '{' || c == '}') lText.Append('\\').Append(c);
				else if (c > 127) lText.Append("\\u").Append((int)c).Append('?');
				else lText.Append(c);
			}
			lText.Append("}");
			File.WriteAllText(AFileName, lText.ToString(), Encoding.ASCII);
		}

		internal static OlMail Read(OutlookApplication AApp, string AFileName)
		{
			OlMail lMail = new OlMail(AApp) { FFileName = Path.GetFullPath(AFileName), FSent = true };
			string lDir = Path.GetDirectoryName(lMail.FFileName);
			string[] lLines = File.ReadAllText(AFileName, Encoding.UTF8).Replace("\r\n", "\n").Split('\n');
			int i = 0;
			for (; i < lLines.Length && lLines[i] != ""; i++)
			{
				int lColon = lLines[i].IndexOf(':');
				if (lColon < 0) throw new FormatException(AFileName + ": header line without ':': " + lLines[i]);
				string lKey = lLines[i].Substring(0, lColon).Trim().ToLowerInvariant();
				string lValue = Unescape(lLines[i].Substring(lColon + 1).Trim());
				switch (lKey)
				{
					case "from": lMail.SetSender(lValue); break;
					case "to": lMail.To = lValue; break;
					case "cc": lMail.CC = lValue; break;
					case "bcc": lMail.BCC = lValue; break;
					case "subject": lMail.Subject = lValue; break;
					case "date": lMail.FReceived = DateTime.Parse(lValue, CultureInfo.InvariantCulture); break;
					case "receivedby": lMail.FReceivedBy = lValue; break;
					case "sent": lMail.FSent = bool.Parse(lValue); break;
					case "unread": lMail.UnRead = bool.Parse(lValue); break;
					case "html": lMail.HTMLBody = lValue; break;
					case "property":
						int lEq = lValue.IndexOf('=');
						lMail.UserProperties.Add(lValue.Substring(0, lEq), OlUserPropertyType.olText).Value = lValue.Substring(lEq + 1);
						break;
					case "attachment": lMail.Attachments.Add(Path.Combine(lDir, lValue)); break;
					case "attachment-data":
						int lSemi = lValue.LastIndexOf(';');
						lMail.AddAttachment(lValue.Substring(0, lSemi), Convert.FromBase64String(lValue.Substring(lSemi + 1)));
						break;
					default: throw new FormatException(AFileName + ": unknown header '" + lKey + "'");
				}
			}
			lMail.Body = string.Join("\r\n", lLines, Math.Min(i + 1, lLines.Length), Math.Max(0, lLines.Length - i - 1));
			return lMail;
		}

		static string Escape(string AValue) { return AValue.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n"); }

		static string Unescape(string AValue)
		{
			StringBuilder lRes = new StringBuilder();
			for (int i = 0; i < AValue.Length; i++)
			{
				if (AValue[i] == '\\' && i + 1 < AValue.Length)
				{
					char c = AValue[++i];
					lRes.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else lRes.Append(AValue[i]);
			}
			return lRes.ToString();
		}
	}
}
