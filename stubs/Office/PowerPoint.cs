// Stand-in for Microsoft.Office.Interop.PowerPoint: the interfaces the add-ins use and an in-memory PowerPoint application.
using System;
using System.Collections;
using Microsoft.Office.Core;
using Microsoft.Office.InMemory;

namespace Microsoft.Office.Interop.PowerPoint
{
	public enum PpSaveAsFileType { ppSaveAsDefault = 11 }

	public interface _Application
	{
		Presentations Presentations { get; }
		Presentation ActivePresentation { get; }
	}

	public interface Application : _Application { }

	public interface Presentations : IEnumerable
	{
		int Count { get; }
	}

	public interface _Presentation
	{
		string FullName { get; }
		string Path { get; }
		string Name { get; }
		MsoTriState Saved { get; set; }
		MsoTriState ReadOnly { get; }
		void Save();
		void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts);
		void Close();
	}

	public interface Presentation : _Presentation { }

	/// <summary>A PowerPoint presentation in memory (file-backed).</summary>
	public class PowerPointPresentation : OfficeDocument, Presentation
	{
		static MsoTriState Tri(bool AValue) { return AValue ? MsoTriState.msoTrue : MsoTriState.msoFalse; }
		public MsoTriState Saved { get { return Tri(IsSaved); } set { IsSaved = value == MsoTriState.msoTrue; } }
		public MsoTriState ReadOnly { get { return Tri(IsReadOnly); } }
		public void Save() { DoSave(); }
		/// <summary>
		/// FileFormat and EmbedTrueTypeFonts are ignored, so the file is saved unchanged under the
		/// new name. PowerPoint would convert it to the requested format.
		/// </summary>
		public void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts) { DoSaveAs(FileName); }
		public void Close() { DoClose(); }
	}

	/// <summary>In-memory PowerPoint. Host: OpenPresentation / NewPresentation, Version, Quit().</summary>
	public class PowerPointApplication : OfficeApplication, Application, Presentations
	{
		public Presentations Presentations { get { return this; } }
		public Presentation ActivePresentation { get { return FActive as Presentation; } }
		int Presentations.Count { get { return FDocs.Count; } }
		IEnumerator IEnumerable.GetEnumerator() { return FDocs.ToArray().GetEnumerator(); }

		public PowerPointPresentation OpenPresentation(string AFileName, bool AReadOnly = false) { return (PowerPointPresentation)OpenDoc(AFileName, AReadOnly); }
		public PowerPointPresentation NewPresentation() { return (PowerPointPresentation)NewDoc(); }
		public void Quit() { DoQuit(); }

		internal override string DefaultExtension { get { return ".pptx"; } }
		internal override string NewCaption { get { return "Präsentation"; } }
		internal override OfficeDocument CreateDocument() { return new PowerPointPresentation(); }
	}
}
