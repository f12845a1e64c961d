// Stand-in for the file side of Office documents (Word/Excel/PowerPoint): a document kept in memory, read from and written to a real file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.Office.InMemory
{
	/// <summary>Content in memory; FullName is the file, or the caption ("Dokument1") of a new document whose Path is "".</summary>
	public abstract class OfficeDocument
	{
		internal OfficeApplication FApp;
		string FFile;
		string FCaption;
		byte[] FContent = new byte[0];

		internal void InitFromFile(string AFileName, bool AReadOnly)
		{
			FFile = System.IO.Path.GetFullPath(AFileName);
			FContent = File.ReadAllBytes(FFile);
			IsSaved = true;
			IsReadOnly = AReadOnly;
		}

		internal void InitNew(string ACaption) { FCaption = ACaption; IsSaved = false; }

		public string FullName { get { return FFile ?? FCaption; } }
		public string Path { get { return FFile == null ? "" : System.IO.Path.GetDirectoryName(FFile); } }
		public string Name { get { return FFile == null ? FCaption : System.IO.Path.GetFileName(FFile); } }
		internal bool IsSaved;
		internal bool IsReadOnly;

		/// <summary>Host side: the document's text; setting it marks the document changed.</summary>
		public string Text
		{
			get { return Encoding.UTF8.GetString(FContent); }
			set { FContent = Encoding.UTF8.GetBytes(value ?? ""); IsSaved = false; }
		}

		internal void DoSave()
		{
			if (FFile == null) throw new IOException("The document '" + FCaption + "' has no file name yet (SaveAs first).");
			if (IsReadOnly) throw new IOException("The document '" + FFile + "' is read-only.");
			if (!FApp.BeforeSave(this, false)) return;
			Write(FFile);
		}

		internal void WriteFile()
		{
			if (FFile == null) throw new IOException("The document '" + FCaption + "' has no file name yet (SaveAs first).");
			Write(FFile);
		}

		internal void DoSaveAs(object AFileName)
		{
			string lFile = AFileName as string;
			if (string.IsNullOrEmpty(lFile)) throw new ArgumentException("SaveAs needs a file name.");
			if (System.IO.Path.GetExtension(lFile) == "") lFile += FApp.DefaultExtension;
			if (!FApp.BeforeSave(this, true)) return;
			Write(System.IO.Path.GetFullPath(lFile));
			IsReadOnly = false;
		}

		void Write(string AFile)
		{
			File.WriteAllBytes(AFile, FContent);
			File.SetLastWriteTime(AFile, DateTime.Now);
			FFile = AFile;
			IsSaved = true;
		}

		internal void DoClose() { FApp.Remove(this); }
	}

	/// <summary>Common part of the in-memory Word, Excel and PowerPoint applications: the open documents, the active one, Quit.</summary>
	public abstract class OfficeApplication
	{
		internal readonly List<OfficeDocument> FDocs = new List<OfficeDocument>();
		internal OfficeDocument FActive;
		int FNewCount;

		/// <summary>Version of the host, e.g. "16.0"; a host can play an older Office.</summary>
		public string Version { get; set; }
		/// <summary>True once Quit was called.</summary>
		public bool HasQuit { get; private set; }
		/// <summary>Raised after Quit: Office then unloads its add-ins (the add-in stand-in hooks OnBeginShutdown here).</summary>
		public event Action Unloading;

		protected OfficeApplication() { Version = "16.0"; }

		internal abstract string DefaultExtension { get; }
		internal abstract string NewCaption { get; }
		internal abstract OfficeDocument CreateDocument();
		internal virtual bool BeforeSave(OfficeDocument ADoc, bool ASaveAsUI) { return true; }
		internal virtual void Opened(OfficeDocument ADoc, bool ANew) { }
		internal virtual void ActiveChanged() { }

		internal OfficeDocument OpenDoc(string AFileName, bool AReadOnly)
		{
			if (HasQuit) throw new InvalidOperationException("The application has quit.");
			OfficeDocument lDoc = CreateDocument();
			lDoc.FApp = this;
			lDoc.InitFromFile(AFileName, AReadOnly);
			Add(lDoc, false);
			return lDoc;
		}

		internal OfficeDocument NewDoc()
		{
			if (HasQuit) throw new InvalidOperationException("The application has quit.");
			OfficeDocument lDoc = CreateDocument();
			lDoc.FApp = this;
			lDoc.InitNew(NewCaption + (++FNewCount));
			Add(lDoc, true);
			return lDoc;
		}

		void Add(OfficeDocument ADoc, bool ANew)
		{
			FDocs.Add(ADoc);
			FActive = ADoc;
			Opened(ADoc, ANew);
			ActiveChanged();
		}

		internal void Remove(OfficeDocument ADoc)
		{
			FDocs.Remove(ADoc);
			if (FActive == ADoc)
			{
				FActive = FDocs.Count > 0 ? FDocs[FDocs.Count - 1] : null;
				ActiveChanged();
			}
		}

		internal void DoQuit()
		{
			if (HasQuit) return;
			FDocs.Clear();
			FActive = null;
			HasQuit = true;
			if (Unloading != null) Unloading();
		}
	}
}
