// Stand-in for Microsoft.Office.Core (office.dll): tri-state, language settings and document properties.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
	public enum MsoTriState { msoFalse = 0, msoTrue = -1 }

	public enum MsoAppLanguageID { msoLanguageIDUI = 2 }

	public interface LanguageSettings
	{
		int get_LanguageID(MsoAppLanguageID Id);
	}

	/// <summary>The host's UI language (LCID), settable by the host.</summary>
	public class OfficeLanguageSettings : LanguageSettings
	{
		public int UILanguage = 1031;
		public int get_LanguageID(MsoAppLanguageID Id) { return UILanguage; }
	}

	/// <summary>A document's built-in properties; read late-bound as Item[name].Value. Unknown names throw as in Office.</summary>
	public class DocumentProperties
	{
		static readonly string[] Names = { "Title", "Subject", "Author", "Keywords", "Comments", "Template", "Last Author",
			"Revision Number", "Application Name", "Category", "Manager", "Company", "Hyperlink base" };
		readonly Dictionary<string, DocumentProperty> FItems = new Dictionary<string, DocumentProperty>(StringComparer.OrdinalIgnoreCase);

		public DocumentProperties()
		{
			foreach (string lName in Names) FItems[lName] = new DocumentProperty();
		}

		public DocumentProperty this[string Name]
		{
			get
			{
				DocumentProperty lRes;
				if (!FItems.TryGetValue(Name, out lRes)) throw new ArgumentException("Unknown document property: " + Name);
				return lRes;
			}
		}
	}

	public class DocumentProperty
	{
		public DocumentProperty() { Value = ""; }
		public object Value { get; set; }
	}
}
