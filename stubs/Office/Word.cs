// Stand-in for Microsoft.Office.Interop.Word: the interfaces the add-ins use and an in-memory Word application.
using System;
using System.Collections;
using Microsoft.Office.Core;
using Microsoft.Office.InMemory;

namespace Microsoft.Office.Interop.Word
{
	public interface _Application
	{
		Documents Documents { get; }
		Document ActiveDocument { get; }
		bool Visible { get; set; }
		void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
	}

	public delegate void ApplicationEvents4_DocumentBeforeSaveEventHandler(Document Doc, ref bool SaveAsUI, ref bool Cancel);
	public delegate void ApplicationEvents4_DocumentChangeEventHandler();
	public delegate void ApplicationEvents4_DocumentOpenEventHandler(Document Doc);

	public interface ApplicationEvents4_Event
	{
		event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave;
		event ApplicationEvents4_DocumentChangeEventHandler DocumentChange;
		event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;
	}

	public interface Application : _Application, ApplicationEvents4_Event { }

	public interface Documents : IEnumerable
	{
		int Count { get; }
	}

	public interface _Document
	{
		string FullName { get; }
		string Path { get; }
		string Name { get; }
		bool Saved { get; set; }
		bool ReadOnly { get; }
		object BuiltInDocumentProperties { get; }
		void Save();
		void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
			ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
			ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
			ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks);
		void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
	}

	public interface Document : _Document { }

	/// <summary>A Word document in memory (file-backed); BuiltInDocumentProperties can be filled by the host.</summary>
	public class WordDocument : OfficeDocument, Document
	{
		readonly DocumentProperties FProps = new DocumentProperties();
		public bool Saved { get { return IsSaved; } set { IsSaved = value; } }
		public bool ReadOnly { get { return IsReadOnly; } }
		public object BuiltInDocumentProperties { get { return FProps; } }
		public DocumentProperties Properties { get { return FProps; } }
		public void Save() { DoSave(); }
		/// <summary>
		/// SaveAs here passes only FileName on and ignores FileFormat, Password and every other
		/// option, whereas Word applies them when it writes the file.
		/// </summary>
		public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
			ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
			ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
			ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
		{ DoSaveAs(FileName); }
		/// <summary>
		/// Close ignores SaveChanges, OriginalFormat and RouteDocument and just closes, whereas
		/// Word saves, discards or prompts for pending changes as SaveChanges asks.
		/// </summary>
		public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) { DoClose(); }
	}

	/// <summary>In-memory Word. Host: OpenDocument / NewDocument, Version, Visible (false = embedded), Quit(); raises DocumentOpen, DocumentChange and DocumentBeforeSave.</summary>
	public class WordApplication : OfficeApplication, Application, Documents
	{
		/// <summary>
		/// Starts visible here, whereas a Word application created through automation starts
		/// hidden.
		/// </summary>
		public WordApplication() { Visible = true; }

		public bool Visible { get; set; }
		public Documents Documents { get { return this; } }
		public Document ActiveDocument { get { return FActive as Document; } }
		int Documents.Count { get { return FDocs.Count; } }
		IEnumerator IEnumerable.GetEnumerator() { return FDocs.ToArray().GetEnumerator(); }

		public WordDocument OpenDocument(string AFileName, bool AReadOnly = false) { return (WordDocument)OpenDoc(AFileName, AReadOnly); }
		public WordDocument NewDocument() { return (WordDocument)NewDoc(); }

		/// <summary>
		/// Host side: the user saves and Word writes in the background: DocumentBeforeSave is raised and the document
		/// counts as saved, but its file is written only by FinishSave. False if a handler cancelled.
		/// </summary>
		public bool BeginSave(Document ADocument)
		{
			if (!BeforeSave((OfficeDocument)ADocument, false)) return false;
			((OfficeDocument)ADocument).IsSaved = true;
			return true;
		}

		public void FinishSave(Document ADocument) { ((OfficeDocument)ADocument).WriteFile(); }

		public void Quit() { DoQuit(); }
		/// <summary>
		/// Like the parameterless Quit, this ignores SaveChanges and the other arguments, unlike
		/// Word, which honours SaveChanges for documents still open.
		/// </summary>
		public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) { DoQuit(); }

		internal override string DefaultExtension { get { return ".docx"; } }
		internal override string NewCaption { get { return "Dokument"; } }
		internal override OfficeDocument CreateDocument() { return new WordDocument(); }

		internal override bool BeforeSave(OfficeDocument ADoc, bool ASaveAsUI)
		{
			bool lCancel = false;
			if (FBeforeSave != null) FBeforeSave((Document)ADoc, ref ASaveAsUI, ref lCancel);
			return !lCancel;
		}
		internal override void Opened(OfficeDocument ADoc, bool ANew) { if (!ANew && FOpen != null) FOpen((Document)ADoc); }
		internal override void ActiveChanged() { if (FChange != null) FChange(); }

		ApplicationEvents4_DocumentBeforeSaveEventHandler FBeforeSave;
		ApplicationEvents4_DocumentChangeEventHandler FChange;
		ApplicationEvents4_DocumentOpenEventHandler FOpen;
		public event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave { add { FBeforeSave += value; } remove { FBeforeSave -= value; } }
		public event ApplicationEvents4_DocumentChangeEventHandler DocumentChange { add { FChange += value; } remove { FChange -= value; } }
		public event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen { add { FOpen += value; } remove { FOpen -= value; } }
	}
}
