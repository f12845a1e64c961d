/*
 * Static helpers for ID generation, per-user, common and temp folders named BMDNTCS, message
 * boxes, and a size-limited log file. WriteToLogFile builds a padded header of time, user, machine
 * and message type, then appends through AppandFile or creates the file with a StreamWriter. Once
 * the file passes 1,100,000 bytes, WriteToLogFile moves it aside under a timestamped name chosen
 * by GetNewFileName via RenameFile. The directory helpers create their folder as a side effect and
 * return an empty string on any error, and GetClientIni searches those folders in a fixed order.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Diagnostics;
using System.IO;

namespace VALNENEX.Tools
{
  public class VALNENEXBasicTools
  {
    public VALNENEXBasicTools()
    {
    }

    /// <summary>
    /// Holds the last ID handed out. Because it is static, uniqueness holds only within one
    /// process.
    /// </summary>
    private static long FLastBMDGUID;
    private static readonly object FBMDGUIDLock = new object();

    /// <summary>
    /// The result is Now.Ticks, bumped past the previous value when needed. For example, if the
    /// last ID was 500 and Ticks reads 500 again, or 480 after the clock goes back, the result is
    /// 501. The lock stops two threads from reading the same previous value.
    /// </summary>
    public static string GetBMDGUID()
    {
      // Calls within one clock tick still get distinct values.
      lock (FBMDGUIDLock)
      {
        FLastBMDGUID                    = Math.Max(DateTime.Now.Ticks, FLastBMDGUID + 1);
        return FLastBMDGUID.ToString();
      }
    }

    public static string GetTempPath()
    {
      return Path.GetTempPath();
    }

		public static string GetCurrentSystemUser()
		{
			return System.Environment.UserName;
		}

    public static void ShowErrorMessage(string ACaption, string AText, int AStep, string Error)
    {
      MessageBox.Show(AText + ": Step " + AStep.ToString()+": "+Error, ACaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
    public static void ShowVALNENEXMessage(string ACaption, string AText)
    {
			MessageBox.Show(AText, ACaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }
		public static bool ShowVALNENEXOkCancelMessage(string ACaption, string AText)
		{
			return (MessageBox.Show(AText, ACaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK);
		}
		public static bool ShowVALNENEXYesNoMessage(string ACaption, string AText)
		{
			return (MessageBox.Show(AText, ACaption, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes);
		}
    /// <summary>
    /// Tries the user folder, then the all-users folder, then the windows folder, and returns
    /// ADefault if none holds VALNENEXClient.ini or if any step throws. When a helper returns
    /// empty, Path.Combine yields the bare file name, which File.Exists checks relative to the
    /// current directory.
    /// </summary>
    public static string GetClientIni(string ADefault)
    {
      try
      {
        string result                   = Path.Combine(GetVALNENEXUserDirectory(), "VALNENEXClient.ini");
        if(!File.Exists(result))
        {
          result                        = Path.Combine(GetVALNENEXAllUsersDirectory(), "VALNENEXClient.ini");
          if(!File.Exists(result))
          {
            result                      = Path.Combine(VALNENEXGetWindowsDirectory(), "VALNENEXClient.ini");
            if(!File.Exists(result))
            {
              result                    = ADefault;
            }
          }
        }
        return result;
      }
      catch
      {
        return ADefault;
      }
    }

    /// <summary>
    /// Creates the folder if it is missing, so merely asking for the path has a side effect. Any
    /// error yields an empty string.
    /// </summary>
    public static string GetVALNENEXUserDirectory()
    {
      try
      {
        //May return empty if you have no roaming profile
        string result                   = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BMDNTCS");
        if(!Directory.Exists(result))
        {
          Directory.CreateDirectory(result);
        }
        return result;
      }
      catch
      {
        return "";
      }
    }
    public static string GetVALNENEXAllUsersDirectory()
    {
      try
      {
        string result                   = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "BMDNTCS");
        if(!Directory.Exists(result))
        {
          Directory.CreateDirectory(result);
        }
        return result;
      }
      catch
      {
        return "";
      }
    }
    public static string VALNENEXGetWindowsDirectory()
    {
      try
      {
        string result                   = Environment.GetEnvironmentVariable("windir");
        if(!Directory.Exists(result))
        {
          Directory.CreateDirectory(result);
        }
        return result;
      }
      catch
      {
        return "";
      }
    }

    public static string GetNTCSTmpPath()
    {
      try
      {
        string result                   = Path.Combine(GetTempPath(), "BMDNTCS");
        if(!Directory.Exists(result))
        {
          Directory.CreateDirectory(result);
        }
        return result;
      }
      catch
      {
        return "";
      }
    }

    /// <summary>
    /// Only IOException is caught, so other failures such as denied access propagate to the caller.
    /// iFileSize is read after the append, so it includes the new text.
    /// </summary>
    public static bool AppandFile(string iFileName, string iText, ref long iFileSize,  bool iAddCrlf)
    {
      bool returnValue = false;
      try
      {
        File.AppendAllText(iFileName, iText + (iAddCrlf ? System.Environment.NewLine : ""), System.Text.Encoding.Default);
        FileInfo fileInfo = new FileInfo(iFileName);
        iFileSize = fileInfo.Length;
        returnValue = true;
      }
      catch (IOException)
      {
        returnValue = false;
      }
      return returnValue;
    }
    /// <summary>
    /// Returns the name actually used, which differs from iNewFileName when GetNewFileName has to
    /// add a timestamp. Returns an empty string if the source is missing or the move raises
    /// IOException.
    /// </summary>
    public static string RenameFile(string iSourceFileName, string iNewFileName)
    {
      if (File.Exists(iSourceFileName))
      {
				string newFileName					= GetNewFileName(iNewFileName);        
        try
        {
          File.Move(iSourceFileName, newFileName);
        }
        catch (IOException)
        {
          return "";
        }
				return newFileName;
      }
			else
			{
				return "";
      }
    }

    public static string GetVersionOfFile(string AFileName)
    {
      try
      {
        FileVersionInfo fileInfo    = FileVersionInfo.GetVersionInfo(AFileName);
        return fileInfo.FileVersion;
      }
      catch
      {
        return "Not Found";
      }
    }
    

    /// <summary>
    /// Returns iFileName unchanged if no file has that name. Otherwise it inserts a dash and the
    /// current time as yyyyMMddhhmm before the extension, then adds -0, -1 and so on until the name
    /// is free, so app.log becomes app-&lt;stamp&gt;.log, then app-&lt;stamp&gt;-0.log.
    /// </summary>
    public static string GetNewFileName(string iFileName)
    {
      if (File.Exists(iFileName))
      { //ok, do a rename with date
				string result												= iFileName;
        if (File.Exists(iFileName))
        {
          int cnt                               = 0;
          string path                           = Path.GetDirectoryName(iFileName);
          String fileName                       = Path.GetFileNameWithoutExtension(iFileName);
          String extension                      = Path.GetExtension(iFileName);
          String timeStamp                      = DateTime.Now.ToString("yyyyMMddhhmm");

          result	                            = Path.Combine(path, fileName + "-" + timeStamp + extension);
          while (File.Exists(result))
          {
            result                              = Path.Combine(path, fileName + "-" + timeStamp + "-" + cnt.ToString() + extension);
            cnt++;
          }
        }
 				return result;
			}
			else
			{
				return iFileName;
			}
		}

    /// <summary>
    /// An empty AFileName falls back to VALNENEXErr.log, and a name without a folder is placed in
    /// the temp folder. A null AText throws on Trim and is reported as false.
    /// </summary>
    public static bool WriteToLogFile(string AText, string AFileName, string ADBUser, TBMDLogMessageType AMessageType)
    {
      try
      {
				if(ADBUser == String.Empty) 
				{
					ADBUser                     = "(None)";
				}
				
				string debugLine              = System.DateTime.Now.ToString() + " SU:" + GetCurrentSystemUser().ToUpper() + 
																				" BU:" + ADBUser + " C:" + System.Environment.MachineName + 
																				" S:" + ((int)AMessageType).ToString();
				// Pads the header to 66 characters so the messages line up: a 50-character header
				// gets 16 spaces, and a longer one is left as it is.
				while(debugLine.Length < 66)
				{
					debugLine                   += " ";
				}
				AText                         = debugLine + " " + AText.Trim();
				
				if (AFileName == string.Empty)
        {AFileName                  = "VALNENEXErr.log";}
        if(Path.GetDirectoryName(AFileName) == string.Empty)
        {AFileName                  = Path.Combine(GetTempPath(), AFileName);}
        // Only AppandFile sets fileSize, so the call that creates the file never triggers
        // rotation, and the size checked already includes the line just written.
        long fileSize               = 0;
				bool returnValue            = false;
        if (File.Exists(AFileName))
        {
          returnValue               = AppandFile(AFileName, AText, ref fileSize, true);
        }
        else
        {
          try
          {
            using (StreamWriter fileWriter = new StreamWriter(AFileName, true, System.Text.Encoding.Default))
            {
              fileWriter.WriteLine(AText);
              returnValue           = true;
            }
          }
          catch
          {
            returnValue             = false;
          }
        }
        if (fileSize > 1100000L)
        {
          // Passing the same name as the target makes GetNewFileName pick a timestamped name,
          // since the file still exists. The two recursive writes then create a fresh file through
          // the StreamWriter branch, which leaves fileSize at 0.
          string OldName          = RenameFile(AFileName, AFileName);
          // A failed rename leaves the file too large, so logging it here would rename again
          // without end.
          if (OldName != "")
          {
            WriteToLogFile("New Logfile Created: " + AFileName + "  " + System.DateTime.Now.ToString(), AFileName, ADBUser, TBMDLogMessageType.mtInformation);
            WriteToLogFile("Rename Old Logfile to: " + OldName, AFileName, ADBUser, TBMDLogMessageType.mtInformation);
          }
        }
        return returnValue;
      }
      catch
      {
        return false;
      }
    }

     
  }
}
