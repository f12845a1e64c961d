/*
 * Static helpers wrap System.IO calls for files and directories and mostly report failure as a
 * return value: false, an empty string, a default DateTime or zero. SetFileTime, ForceDirectories
 * and the plain existence checks let exceptions through. The timed existence checks run the plain
 * check on a worker thread and stop waiting after a time limit. Renaming and copying share one
 * naming rule. GetNewFileName picks a free name by adding a time stamp and a counter, RenameFile
 * moves a file to that name, and CopyFile uses RenameFile to keep an existing destination before
 * it copies. The append helpers return the file's new size through a ref parameter.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;

namespace VALNENEX.Tools
{
    /// <summary>
    /// All members are static; the public constructor creates an instance with no state.
    /// </summary>
    public class VALNENEXFileTools
    {
        public VALNENEXFileTools()
        {
        }

        /// <summary>
        /// check if a file exists
        /// </summary>
        /// <param name="iFileName">file name with path</param>
        /// <returns>true if the file exists</returns>
        public static bool FileExists(string iFileName)
        {
            return File.Exists(iFileName);
        }

        /// <summary>
        /// Discards the timeout flag, so for the caller a timeout and a missing file both give
        /// false.
        /// </summary>
        public static bool FileExistsTimeOut(string AFileName, int ATimeOut)
        {
            bool AIsTimeOut;
            return FileExistsTimeOutExt(AFileName, ATimeOut, out AIsTimeOut);
        }

        /// <summary>
        /// Runs File.Exists on a separate thread and waits at most ATimeOut milliseconds for it;
        /// AIsTimeOut tells a timeout apart from a file that is really absent.
        /// </summary>
        public static bool FileExistsTimeOutExt(string AFileName, int ATimeOut, out bool AIsTimeOut)
        {
            // The worker thread writes this through the lambda's capture; its starting value is
            // never returned alone, because the result also requires completed.
            bool exists = true;
            AIsTimeOut = false;

            // A zero or negative limit falls back to 500 milliseconds.
            if (ATimeOut <= 0)
                ATimeOut = 500;

            System.Threading.Thread timeoutCatcher = new System.Threading.Thread(() =>
            {
                exists = File.Exists(AFileName);
            });

            timeoutCatcher.Start();
            // Join returns false if File.Exists has not finished within the limit.
            bool completed = timeoutCatcher.Join(ATimeOut);

            if (!completed)
            {
                AIsTimeOut = true;
                exists = false;
                // The result is already fixed as false with AIsTimeOut = true, whatever the
                // aborted worker might still find.
                timeoutCatcher.Abort();
            }

            return completed && exists;
        }


        /// <summary>
        /// check if a sirectory exists
        /// </summary>
        /// <param name="iPathName">path name</param>
        /// <returns>true if the directory exists</returns>
        public static bool DirectoryExists(string iPathName)
        {
            return Directory.Exists(iPathName);
        }


        /// <summary>
        /// Directory counterpart of FileExistsTimeOut and discards the timeout flag in the same
        /// way.
        /// </summary>
        public static bool DirectoryExistsTimeOut(string ADirectoryName, int ATimeOut)
        {
            bool AIsTimeOut;
            return DirectoryExistsTimeOutExt(ADirectoryName, ATimeOut, out AIsTimeOut);
        }

        /// <summary>
        /// Same scheme as FileExistsTimeOutExt: a worker thread, a 500 ms default for a limit of
        /// zero or less, and an abort on timeout.
        /// </summary>
        public static bool DirectoryExistsTimeOutExt(string ADirectoryName, int ATimeOut, out bool AIsTimeOut)
        {
            bool exists = true;
            AIsTimeOut = false;

            if (ATimeOut <= 0)
                ATimeOut = 500;

            System.Threading.Thread timeoutCatcher = new System.Threading.Thread(() =>
            {
                exists = Directory.Exists(ADirectoryName);
            });

            timeoutCatcher.Start();
            bool completed = timeoutCatcher.Join(ATimeOut);

            if (!completed)
            {
                AIsTimeOut = true;
                exists = false;
                timeoutCatcher.Abort();
            }

            return completed && exists;
        }

        /// <summary>
        /// rename an existing file
        /// </summary>
        ///
        /// <param name="iSourceFileName">previous file name with path</param>
        /// <param name="iNewFileName">new file name with path</param>
        /// <returns>the new file name when success, else an empty string</returns>
        public static string RenameFile(string iSourceFileName, string iNewFileName)
        {
            // Returns an empty string when the source is missing or the move throws, so callers
            // compare the result with "" to detect failure.
            if (File.Exists(iSourceFileName))
            {
                // If a file already has the requested name, the move goes to a stamped variant
                // instead, so File.Move does not fail on an existing target.
                string lNewFileName = GetNewFileName(iNewFileName);
                try
                {
                    File.Move(iSourceFileName, lNewFileName);
                }
                catch (Exception)
                {
                    return "";
                }
                return lNewFileName;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns iFileName unchanged when no file has that name; otherwise it returns a variant
        /// that does not exist yet, built from the same folder, base name and extension.
        /// </summary>
        public static string GetNewFileName(string iFileName)
        {
            if (File.Exists(iFileName))
            {
                string lNewFileName = iFileName;
                if (File.Exists(iFileName))
                {
                    int ii = 0;
                    string lPath = Path.GetDirectoryName(iFileName);
                    string lFile = Path.GetFileNameWithoutExtension(iFileName);
                    string lExt = Path.GetExtension(iFileName);
                    // Local time to the minute; the hh pattern gives the hour on a 12-hour clock.
                    string dt = DateTime.Now.ToString("yyyyMMddhhmm");
                    lNewFileName = Path.Combine(lPath, lFile + "-" + dt + lExt);
                    // Example: run.txt exists, so the first try is run-<stamp>.txt; if that exists
                    // too, the loop tries run-<stamp>-0.txt, then run-<stamp>-1.txt, and so on.
                    // The counter starts at 0.
                    while (File.Exists(lNewFileName))
                    {
                        lNewFileName = Path.Combine(lPath, lFile + "-" + dt + "-" + ii.ToString() + lExt);
                        ii++;
                    }
                }
                return lNewFileName;
            }
            else
            {
                return iFileName;
            }
        }

        /// <summary>
        /// Set/Reset read only flag of a file
        /// </summary>
        ///
        /// <param name="iFileName">file name with path</param>
        /// <param name="iReadOnly">true = set flag, false = reset flag</param>
        /// <returns>true = success, false = failure</returns>
        public static bool SetFileReadOnly(string iFileName, bool iReadOnly)
        {
            // Stays true when the file does not exist, because there is nothing to change; only an
            // exception makes it false.
            bool result = true;

            try
            {
                if (FileExists(iFileName))
                {
                    FileAttributes fa = File.GetAttributes(iFileName);

                    // Only the ReadOnly bit changes; all other attributes read above are written
                    // back as they were.
                    if (iReadOnly == true)
                        fa |= FileAttributes.ReadOnly;
                    else
                        fa &= ~FileAttributes.ReadOnly;

                    File.SetAttributes(iFileName, fa);
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Copy a file
        /// </summary>
        ///
        /// <param name="iSourceFile">source file name with path</param>
        /// <param name="iDestFile">destination file name with path</param>
        /// <param name="iRenameOldIfExists"></param>
        /// <param name="iOverwrite"></param>
        /// <param name="iNameForOldIfExists"></param>
        /// <returns>true = success, false = failure</returns>
        public static bool CopyFile(string iSourceFile, string iDestFile, bool iRenameOldIfExists, bool iOverwrite, string iNameForOldIfExists)
        {
            bool result = true;

            if (FileExists(iSourceFile) == true)
            {
                if (iRenameOldIfExists == true)
                {
                    if (FileExists(iDestFile) == true)
                    {
                        // The old destination is moved aside first. It goes to iNameForOldIfExists
                        // when one is given, or else to its own name, which GetNewFileName turns
                        // into a free stamped name because that name is still taken. A failed
                        // rename skips the copy and returns false.
                        result = (RenameFile(iDestFile, (iNameForOldIfExists != "" ? iNameForOldIfExists : iDestFile)) != "");
                    }
                }
                if (result == true)
                {
                    try
                    {
                        // If the destination still exists, because no rename was requested, and
                        // iOverwrite is false, File.Copy throws and the result becomes false.
                        File.Copy(iSourceFile, iDestFile, iOverwrite);
                    }
                    catch (Exception)
                    {
                        result = false;
                    }
                    if (result == true)
                    {
                        // File.Copy carries the source's attributes over, so a read-only source
                        // would give a read-only copy. Clearing the flag lets later renames and
                        // copies replace the file. The outcome of this call does not change the
                        // return value.
                        SetFileReadOnly(iDestFile, false);
                    }
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Copy a file without file name handling
        /// </summary>
        ///
        /// <param name="iSourceFile">source file name with path</param>
        /// <param name="iDestFile">destination file name with path</param>
        /// <param name="iRenameOldIfExists"></param>
        /// <param name="iOverwrite"></param>
        /// <returns>true = success, false = failure</returns>
        public static bool CopyFile(string iSourceFile, string iDestFile, bool iRenameOldIfExists, bool iOverwrite)
        {
            // Passing "" means an old destination keeps a stamped version of its own name.
            return CopyFile(iSourceFile, iDestFile, iRenameOldIfExists, iOverwrite, "");
        }

        /// <summary>
        /// Copy a file without file name handling and not overwrite
        /// </summary>
        ///
        /// <param name="iSourceFile">source file name with path</param>
        /// <param name="iDestFile">destination file name with path</param>
        /// <param name="iRenameOldIfExists"></param>
        /// <returns>true = success, false = failure</returns>
        public static bool CopyFile(string iSourceFile, string iDestFile, bool iRenameOldIfExists)
        {
            // Without overwrite, an existing destination makes the copy fail unless
            // iRenameOldIfExists moves it aside first.
            return CopyFile(iSourceFile, iDestFile, iRenameOldIfExists, false, "");
        }

        /// <summary>
        /// Sets iDateTime for each time kind whose flag is present in iKindSet, and flags can be
        /// combined. Returns false only for a missing file; exceptions from the setters are not
        /// caught and reach the caller.
        /// </summary>
        public static bool SetFileTime(string iFileName, DateTime iDateTime, TBMDFileTimeKinds iKindSet)
        {
            if (FileExists(iFileName) == true)
            {
                if ((iKindSet & TBMDFileTimeKinds.btkCreationTime) == TBMDFileTimeKinds.btkCreationTime)
                {
                    File.SetCreationTime(iFileName, iDateTime);
                }
                if ((iKindSet & TBMDFileTimeKinds.btkLastAccessTime) == TBMDFileTimeKinds.btkLastAccessTime)
                {
                    File.SetLastAccessTime(iFileName, iDateTime);
                }
                if ((iKindSet & TBMDFileTimeKinds.btkLastWriteTime) == TBMDFileTimeKinds.btkLastWriteTime)
                {
                    File.SetLastWriteTime(iFileName, iDateTime);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public static void OutputDebugString(string iText)
        {
        }

        /// <summary>
        /// Appends iText, plus a line break when iAddCrlf is set, and creates the file if it is
        /// missing. It then reads the file's length into iFileSize. On any exception, iFileSize
        /// keeps its previous value and the method returns false.
        /// </summary>
        public static bool AppandFile(string iFileName, string iText, ref long iFileSize, bool iAddCrlf, bool iDoDebugLog)
        {
            bool result = false;
            try
            {
                File.AppendAllText(iFileName, iText + (iAddCrlf == true ? Environment.NewLine : ""), Encoding.Default);
                FileInfo fileInfo = new FileInfo(iFileName);
                iFileSize = fileInfo.Length;

                if (iDoDebugLog)
                {
                    //Debug
                    VALNENEXFileTools.OutputDebugString(iText);
                }

                result = true;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Same as the full overload, without debug output.
        /// </summary>
        public static bool AppandFile(string iFileName, string iText, ref long iFileSize, bool iAddCrlf)
        {
            return AppandFile(iFileName, iText, ref iFileSize, iAddCrlf, false);
        }

        /// <summary>
        /// Appends the text as is, with no line break and no debug output.
        /// </summary>
        public static bool AppandFile(string iFileName, string iText, ref long iFileSize)
        {
            return AppandFile(iFileName, iText, ref iFileSize, false, false);
        }

        /// <summary>
        /// File.Delete does not throw for a missing file, so that case returns true; false means
        /// the delete itself threw.
        /// </summary>
        public static bool DeleteFile(string AFileName)
        {
            bool Result = true;
            try
            {
                File.Delete(AFileName);
            }
            catch
            {
                Result = false;
            }
            return Result;
        }

        /// <summary>
        /// Returns the last write time in local time, or new DateTime(), which is
        /// DateTime.MinValue, when the file is missing or the lookup throws; callers can test for
        /// that value.
        /// </summary>
        public static DateTime FileAge(string iFileName)
        {
            try
            {
                if (FileExists(iFileName) == true)
                {
                    return File.GetLastWriteTime(iFileName);
                }
                else
                {
                    return new DateTime();
                }
            }
            catch
            {
                return new DateTime();
            }
        }

        public static bool ForceDirectories(string iPathName)
        {
            // CreateDirectory also creates every missing parent folder and does not fail if the
            // path already exists; its exceptions are not caught here.
            DirectoryInfo di = Directory.CreateDirectory(iPathName);
            return di.Exists;
        }

        /// <summary>
        /// Reads the major part of the file version from the file's version information; 0 stands
        /// for a missing file, an exception, or a file without that information.
        /// </summary>
        public static int GetMajorVersion(string AFileName)
        {
            int lMajorVersion = 0;
            try
            {
                if  (File.Exists(AFileName))
                {
                    FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(AFileName);
                    lMajorVersion = myFileVersionInfo.FileMajorPart;
                }
            }
            catch
            {
                lMajorVersion = 0;
            }
            return lMajorVersion;
        }
    }
}
