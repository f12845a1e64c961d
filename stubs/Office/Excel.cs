// Stand-in for Microsoft.Office.Interop.Excel: the interfaces the add-ins use and an in-memory Excel application.
using System;
using System.Collections;
using Microsoft.Office.Core;
using Microsoft.Office.InMemory;

namespace Microsoft.Office.Interop.Excel
{
	public enum XlSaveAsAccessMode { xlExclusive = 3 }

	public interface _Application
	{
		Workbooks Workbooks { get; }
		Workbook ActiveWorkbook { get; }
		Sheets Sheets { get; }
		LanguageSettings LanguageSettings { get; }
		void Quit();
	}

	public interface Application : _Application { }

	public interface Workbooks : IEnumerable
	{
		int Count { get; }
	}

	public interface Sheets
	{
		int Count { get; }
	}

	public interface _Workbook
	{
		string FullName { get; }
		string Path { get; }
		string Name { get; }
		bool Saved { get; set; }
		bool ReadOnly { get; }
		void Save();
		void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
			object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
			object TextVisualLayout, object Local);
		void Close(object SaveChanges, object Filename, object RouteWorkbook);
	}

	public interface Workbook : _Workbook { }

	/// <summary>An Excel workbook in memory (file-backed) with SheetCount sheets.</summary>
	public class ExcelWorkbook : OfficeDocument, Workbook, Sheets
	{
		public int SheetCount = 1;
		public bool Saved { get { return IsSaved; } set { IsSaved = value; } }
		public bool ReadOnly { get { return IsReadOnly; } }
		int Sheets.Count { get { return SheetCount; } }
		public void Save() { DoSave(); }
		/// <summary>
		/// In this stub every argument except Filename is ignored, so no file format, password or
		/// access mode takes effect as it would in Excel.
		/// </summary>
		public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
			object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
			object TextVisualLayout, object Local)
		{ DoSaveAs(Filename); }
		/// <summary>
		/// In this stub SaveChanges is ignored and the workbook is removed unsaved, while Excel
		/// saves it first when SaveChanges is true.
		/// </summary>
		public void Close(object SaveChanges, object Filename, object RouteWorkbook) { DoClose(); }
	}

	/// <summary>In-memory Excel. Host: OpenWorkbook / NewWorkbook, Version, Language (UI LCID), Quit().</summary>
	public class ExcelApplication : OfficeApplication, Application, Workbooks
	{
		public readonly OfficeLanguageSettings Language = new OfficeLanguageSettings();

		public Workbooks Workbooks { get { return this; } }
		public Workbook ActiveWorkbook { get { return FActive as Workbook; } }
		public Sheets Sheets { get { return FActive as Sheets; } }
		public LanguageSettings LanguageSettings { get { return Language; } }
		int Workbooks.Count { get { return FDocs.Count; } }
		IEnumerator IEnumerable.GetEnumerator() { return FDocs.ToArray().GetEnumerator(); }

		public ExcelWorkbook OpenWorkbook(string AFileName, bool AReadOnly = false) { return (ExcelWorkbook)OpenDoc(AFileName, AReadOnly); }
		public ExcelWorkbook NewWorkbook() { return (ExcelWorkbook)NewDoc(); }
		public void Quit() { DoQuit(); }

		internal override string DefaultExtension { get { return ".xlsx"; } }
		internal override string NewCaption { get { return "Mappe"; } }
		internal override OfficeDocument CreateDocument() { return new ExcelWorkbook(); }
	}
}
