// Stand-in for Microsoft.Office.Interop.Outlook: the interfaces, enums and event delegates the add-ins use.
using System;
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// These enums keep the interop's numeric values but hold only some of its members:
	/// OlDefaultFolders, for one, leaves out folders such as olFolderJournal and olFolderNotes, and
	/// OlSaveAsType offers only olRTF and olMSG.
	/// </summary>
	public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderCalendar = 9, olFolderContacts = 10, olFolderTasks = 13, olFolderDrafts = 16 }
	public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2, olTaskItem = 3, olPostItem = 6 }
	public enum OlSaveAsType { olRTF = 1, olMSG = 3 }
	/// <summary>
	/// Outlook also defines olPromptForSave, which this enum leaves out.
	/// </summary>
	public enum OlInspectorClose { olSave = 0, olDiscard = 1 }
	public enum OlUserPropertyType { olText = 1 }
	public enum OlExchangeStoreType { olPrimaryExchangeMailbox = 0, olNotExchange = 3 }

	public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
	public delegate void ApplicationEvents_11_NewMailExEventHandler(string EntryIDCollection);
	public delegate void ApplicationEvents_11_QuitEventHandler();
	public delegate void NameSpaceEvents_AutoDiscoverCompleteEventHandler();
	public delegate void ItemsEvents_ItemAddEventHandler(object Item);
	public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
	public delegate void InspectorEvents_10_CloseEventHandler();

	public interface _Application
	{
		NameSpace Session { get; }
		Explorers Explorers { get; }
		Inspectors Inspectors { get; }
		NameSpace GetNamespace(string Type);
		Explorer ActiveExplorer();
		Inspector ActiveInspector();
	}

	public interface ApplicationEvents_11_Event
	{
		event ApplicationEvents_11_ItemSendEventHandler ItemSend;
		event ApplicationEvents_11_NewMailExEventHandler NewMailEx;
		event ApplicationEvents_11_QuitEventHandler Quit;
	}

	public interface Application : _Application, ApplicationEvents_11_Event { }

	public interface _NameSpace
	{
		Store DefaultStore { get; }
		Stores Stores { get; }
		AddressLists AddressLists { get; }
		MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
		object GetItemFromID(string EntryIDItem, object EntryIDStore = null);
		Recipient CreateRecipient(string RecipientName);
		void Logon(object Profile = null, object Password = null, object ShowDialog = null, object NewSession = null);
		void Logoff();
	}

	public interface NameSpaceEvents_Event
	{
		event NameSpaceEvents_AutoDiscoverCompleteEventHandler AutoDiscoverComplete;
	}

	public interface NameSpace : _NameSpace, NameSpaceEvents_Event { }

	public interface Explorers
	{
		Application Application { get; }
	}

	public interface Explorer
	{
		MAPIFolder CurrentFolder { get; set; }
		Selection Selection { get; }
		NameSpace Session { get; }
		int Left { get; set; }
		int Top { get; set; }
		int Width { get; set; }
		int Height { get; set; }
	}

	public interface Selection
	{
		int Count { get; }
		object this[object Index] { get; }
	}

	public interface InspectorsEvents_Event
	{
		event InspectorsEvents_NewInspectorEventHandler NewInspector;
	}

	public interface Inspectors : InspectorsEvents_Event { }

	public interface _Inspector
	{
		object CurrentItem { get; }
		void Close(OlInspectorClose SaveMode);
	}

	public interface InspectorEvents_10_Event
	{
		event InspectorEvents_10_CloseEventHandler Close;
	}

	public interface Inspector : _Inspector, InspectorEvents_10_Event { }

	public interface Store
	{
		string DisplayName { get; }
		OlExchangeStoreType ExchangeStoreType { get; }
		MAPIFolder GetRootFolder();
	}

	/// <summary>
	/// Stores here can only be enumerated, while Outlook's Stores also has Count and an indexer.
	/// </summary>
	public interface Stores : IEnumerable { }

	public interface MAPIFolder
	{
		string Name { get; set; }
		string EntryID { get; }
		string StoreID { get; }
		object Parent { get; }
		OlItemType DefaultItemType { get; }
		Folders Folders { get; }
		Items Items { get; }
		int UnReadItemCount { get; }
	}

	public interface Folders : IEnumerable
	{
		MAPIFolder Add(string Name, object Type = null);
		MAPIFolder GetFirst();
		MAPIFolder GetNext();
	}

	public interface _Items : IEnumerable
	{
		int Count { get; }
		object Find(string Filter);
		object FindNext();
	}

	public interface ItemsEvents_Event
	{
		event ItemsEvents_ItemAddEventHandler ItemAdd;
	}

	public interface Items : _Items, ItemsEvents_Event { }

	public interface _MailItem
	{
		string EntryID { get; }
		object Parent { get; }
		string Subject { get; set; }
		string Body { get; set; }
		string HTMLBody { get; set; }
		string SenderName { get; }
		string SenderEmailAddress { get; }
		string To { get; set; }
		string CC { get; set; }
		string BCC { get; set; }
		Recipients Recipients { get; }
		DateTime ReceivedTime { get; }
		string ReceivedByName { get; }
		bool Sent { get; }
		bool UnRead { get; set; }
		UserProperties UserProperties { get; }
		Attachments Attachments { get; }
		void SaveAs(string Path, object Type = null);
		void Save();
		void Send();
		object Move(MAPIFolder DestFldr);
		void Delete();
		void Close(OlInspectorClose SaveMode);
	}

	public interface MailItem : _MailItem { }

	public interface Recipients
	{
		int Count { get; }
		Recipient this[object Index] { get; }
	}

	public interface Recipient
	{
		string Name { get; }
		string Address { get; }
		AddressEntry AddressEntry { get; }
		bool Resolve();
	}

	public interface AddressEntry
	{
		string Name { get; }
		string Address { get; }
		ExchangeUser GetExchangeUser();
	}

	public interface ExchangeUser : AddressEntry
	{
		string PrimarySmtpAddress { get; }
	}

	public interface AddressLists
	{
		int Count { get; }
		AddressList this[object Index] { get; }
	}

	public interface AddressList
	{
		string Name { get; }
		AddressEntries AddressEntries { get; }
	}

	public interface AddressEntries
	{
		AddressEntry this[object Index] { get; }
	}

	public interface UserProperties : IEnumerable
	{
		int Count { get; }
		UserProperty this[object Index] { get; }
		UserProperty Find(string Name, object Custom = null);
		UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null);
	}

	public interface UserProperty
	{
		string Name { get; }
		object Value { get; set; }
	}

	public interface Attachments
	{
		int Count { get; }
		Attachment this[object Index] { get; }
		Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null);
	}

	public interface Attachment
	{
		string FileName { get; }
		int Index { get; }
		void SaveAsFile(string Path);
	}
}
