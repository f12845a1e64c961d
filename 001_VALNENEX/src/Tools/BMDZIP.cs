/*
 * Reads ZIP archives from disk into a caller's stream or into a folder, and builds an archive from
 * a list of files, using SharpZipLib. Every public method reports success as a bool and puts error
 * text in a ref string instead of throwing, catching exceptions at both entry and archive level.
 * The opened FileStream is handed to ZipFile, and setting IsStreamOwner just before Close makes
 * closing the archive also close the file; when an exception escapes first, the catch closes the
 * file stream itself. UnZipFileToPath checks every entry's resolved path with IsInsideFolder
 * before writing anything.
 */
using System;
using VALNENEX.Tools;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using System.IO;
using System.Security.Cryptography;

namespace VALNENEX.Tools
{
	class BMDZIP
	{
		/// <summary>
		/// Succeeds only when the archive holds exactly one entry whose name matches
		/// AContentFileName ignoring case; its bytes are copied into AZippedStream at that stream's
		/// current position, and the caller keeps ownership of that stream. AExceptionText is left
		/// untouched on success, and a failed read during the copy, such as one caused by a wrong
		/// password, is reported as a StreamCopy error.
		/// </summary>
		public bool UnZipFileToStream(string AZipFileName, string AContentFileName, string APassWord, ref Stream AZippedStream, ref string AExceptionText)
		{
			bool result = false;
			ZipFile lZipFile = null;
			FileStream fs = null;
			try
			{
				fs = File.OpenRead(AZipFileName);
				lZipFile = new ZipFile(fs);
				if (!string.IsNullOrEmpty(APassWord))
					lZipFile.Password = APassWord;
				if (lZipFile.Count == 1)
				{
					ZipEntry lEntry = lZipFile[0];
					string lFileName = lEntry.Name;
					// Case is ignored by upper-casing both sides, so an entry named "data.xml"
					// matches a request for "DATA.XML".
					result = (lFileName.ToUpper() == AContentFileName.ToUpper());
					if (result)
					{
						try
						{
							byte[] lBuffer = new byte[4096];
							Stream lZipStream = lZipFile.GetInputStream(lEntry);
							StreamUtils.Copy(lZipStream, AZippedStream, lBuffer);
						}
						catch (Exception error)
						{
							result = false;
							AExceptionText = "UnZipFileToStream: Result = False, ZipFile: " + AZipFileName + "  Error in StreamCopy " + error.Message;
						}
					}
					else
						AExceptionText = "UnZipFileToStream: Result = False, ZipFile: " + AZipFileName + "  Wrong List Name in Zip";
				}
				else
					AExceptionText = "UnZipFileToStream: Result = False, ZipFile: " + AZipFileName + "  lZipFile.Count <> 1";
				// Reached on every path that does not throw, including a name mismatch, so the
				// file handle is released in those cases too.
				lZipFile.IsStreamOwner = true;
				lZipFile.Close();
			}
			catch (Exception error)
			{
				result = false;
				AExceptionText = "UnZipFileToStream: Result = False, ZipFile: " + AZipFileName + "  Internal Error " + error.Message;
				// If OpenRead or the ZipFile constructor threw, lZipFile may still be null, so the
				// file stream is closed directly.
				if (fs != null)
					fs.Close();
			}

			return result;
		}

		/// <summary>
		/// Finds one named entry among any number of entries; an empty archive gives false, and
		/// result becomes true only after the whole copy has finished.
		/// </summary>
		public bool UnZipSpecFileToStream(string AZipFileName, string AContentFileName, string APassWord, ref Stream AZippedStream, ref string AExceptionText)
		{
			bool result = false;
			ZipFile lZipFile = null;
			FileStream fs = null;
			try
			{
				
				fs = File.OpenRead(AZipFileName);
				lZipFile = new ZipFile(fs);
				if (!string.IsNullOrEmpty(APassWord))
					lZipFile.Password = APassWord;
				if (lZipFile.Count > 0)
				{
					// GetEntry returns null when no entry has this name, which leads to the "Wrong
					// List Name" text.
					ZipEntry lEntry = lZipFile.GetEntry(AContentFileName);
					if (lEntry != null)
					{
						try
						{
							byte[] lBuffer = new byte[4096];
							Stream lZipStream = lZipFile.GetInputStream(lEntry);
							StreamUtils.Copy(lZipStream, AZippedStream, lBuffer);
							result = true;
						}
						catch (Exception error)
						{
							result = false;
							AExceptionText = "UnZipSpecFileToStream: Result = False, ZipFile: " + AZipFileName + "  Error in StreamCopy " + error.Message;
						}
					}
					else
						AExceptionText = "UnZipSpecFileToStream: Result = False, ZipFile: " + AZipFileName + "  Wrong List Name in Zip";
				}
				else
					AExceptionText = "UnZipSpecFileToStream: Result = False, ZipFile: " + AZipFileName + "  lZipFile.Count <> 1";
				lZipFile.IsStreamOwner = true;
				lZipFile.Close();
			}
			catch (Exception error)
			{
				result = false;
				AExceptionText = "UnZipSpecFileToStream: Result = False, ZipFile: " + AZipFileName + "  Internal Error " + error.Message;
				if (fs != null)
					fs.Close();
			}

			return result;
		}
		
		/// <summary>
		/// Both ref strings are reset first. Extraction stops at the first entry that fails, and
		/// files already written stay on disk. An empty archive returns true with AFirstFileName
		/// empty. AFirstFileName receives the combined path of the first file entry written, never
		/// a directory entry.
		/// </summary>
		public bool UnZipFileToPath(string AZipFileName, string APath, ref string AFirstFileName, ref string AExceptionText)
		{
			bool result = true;
			AExceptionText = "";
			AFirstFileName = "";
			ZipFile lZipFile = null;
			FileStream fs = null;
			try
			{
				fs = File.OpenRead(AZipFileName);
				lZipFile = new ZipFile(fs);				
				// Including result in the loop condition is what ends extraction after one failed
				// entry.
				for (int i = 0; result && (i < lZipFile.Count); i++)
				{
					ZipEntry lEntry = lZipFile[i];
					string lFileName = Path.Combine(APath, lEntry.Name);
					try
					{
						// Example: with APath "C:\out" and an entry named "..\x.txt", the full
						// path "C:\x.txt" does not start with "C:\out\", so the entry throws and
						// the method returns false.
						if (!IsInsideFolder(APath, lFileName))
							throw new IOException("Entry " + lEntry.Name + " lies outside of " + APath);
						// Runs before the IsDirectory check, so a directory entry such as "sub/"
						// still gets its folder created: the parent of "C:\out\sub\" is
						// "C:\out\sub".
						Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(lFileName)));
						if (lEntry.IsDirectory)
							continue;
						byte[] lBuffer = new byte[4096];
						Stream lZipStream = lZipFile.GetInputStream(lEntry);
						using (FileStream lUnzippedStream = File.Create(lFileName))
						{
							StreamUtils.Copy(lZipStream, lUnzippedStream, lBuffer);
						}
						if (AFirstFileName == "")
							AFirstFileName = lFileName;
						result = true;
					}
					catch (Exception error)
					{
						result = false;
						AExceptionText = "UnZipFileToPath: ZipFile: " + lFileName + "  Error in WriteToFile " + error.Message;
					}
				}

				lZipFile.IsStreamOwner = true;
				lZipFile.Close();

			}
			catch (Exception error)
			{
				result = false;
				AExceptionText = "UnZipFileToPath: ZipFile: " + AZipFileName + "  Internal Error " + error.Message;
				if (fs != null)
					fs.Close();
			}
			return result;
		}

		/// <summary>
		/// Both paths are made absolute and compared by prefix, ignoring case. The separator
		/// appended to the base stops "C:\out" from accepting "C:\outer\f". An empty folder stands
		/// for the current directory.
		/// </summary>
		private static bool IsInsideFolder(string AFolder, string AFileName)
		{
			string lBase = Path.GetFullPath(string.IsNullOrEmpty(AFolder) ? "." : AFolder);
			if (!lBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
				lBase += Path.DirectorySeparatorChar;
			string lFull = Path.GetFullPath(AFileName);
			return lFull.StartsWith(lBase, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Stores each listed file as one entry, reading the whole file into memory. With
		/// AAddRelativePath true, only the file name is stored, so two files with the same name in
		/// different folders give duplicate entry names; with false, the path is stored as given.
		/// If a file fails, the partly written archive is left on disk.
		/// </summary>
		public bool ZipFiles(string AZipFile, TBMDStringList AFileList, bool AAddRelativePath, ref string AExceptionText)
		{
			bool result = true;
			AExceptionText = string.Empty;
			ZipOutputStream lZip = null;
			FileStream fStream = null;
			try
			{
				// File.Create overwrites an existing archive of the same name.
				lZip = new ZipOutputStream(File.Create(AZipFile));				
				// SharpZipLib levels run from 0 (store only) to 9 (best compression).
				lZip.SetLevel(5);
				for (int i = 0; i < AFileList.Count(); i++)
				{
					fStream = File.OpenRead(AFileList[i]);
					byte[] buffer = new byte[fStream.Length];
					fStream.Read(buffer, 0, buffer.Length);
					ZipEntry lEntry;
					if (AAddRelativePath)
					{
						lEntry = new ZipEntry(Path.GetFileName(AFileList[i]));						
					}
					else
					{
						lEntry = new ZipEntry(AFileList[i]);
					}
					lZip.PutNextEntry(lEntry);
					lZip.Write(buffer, 0, buffer.Length);
					fStream.Close();
				}
				lZip.Finish();
				lZip.Close();
			}
			catch (Exception e)
			{
				result = false;
				// Unlike the unzip methods, the text includes the full exception with its stack
				// trace.
				AExceptionText = "VALNENEXZiptools.ZipFiles: " + AZipFile + "  Internal Error " + e.ToString();
				if (fStream != null)
					fStream.Close();
				if (lZip != null)
					lZip.Close();
			}
			return result;
		}
	}
}
