// Stand-in for Outlook stores and folders: an in-memory folder tree per store with the default folders, items and ItemAdd.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
	internal class OlStore : Store
	{
		internal readonly OlFolder FRoot;
		internal readonly Dictionary<OlDefaultFolders, OlFolder> FDefault = new Dictionary<OlDefaultFolders, OlFolder>();
		readonly string FID = OutlookApplication.NewID();

		public OlStore(OlSession ASession, string ADisplayName, OlExchangeStoreType AType)
		{
			DisplayName = ADisplayName;
			ExchangeStoreType = AType;
			FRoot = new OlFolder(this, ASession, ADisplayName, OlItemType.olMailItem);
			// Outlook stores hold more default folders, for example Junk E-mail, Journal and
			// Notes, which are not created here.
			AddDefault(OlDefaultFolders.olFolderInbox, "Inbox", OlItemType.olMailItem);
			AddDefault(OlDefaultFolders.olFolderSentMail, "Sent Items", OlItemType.olMailItem);
			AddDefault(OlDefaultFolders.olFolderOutbox, "Outbox", OlItemType.olMailItem);
			AddDefault(OlDefaultFolders.olFolderDrafts, "Drafts", OlItemType.olMailItem);
			AddDefault(OlDefaultFolders.olFolderDeletedItems, "Deleted Items", OlItemType.olMailItem);
			AddDefault(OlDefaultFolders.olFolderCalendar, "Calendar", OlItemType.olAppointmentItem);
			AddDefault(OlDefaultFolders.olFolderContacts, "Contacts", OlItemType.olContactItem);
			AddDefault(OlDefaultFolders.olFolderTasks, "Tasks", OlItemType.olTaskItem);
		}

		void AddDefault(OlDefaultFolders AType, string AName, OlItemType AItemType)
		{
			FDefault[AType] = FRoot.FFolders.AddFolder(AName, AItemType);
		}

		public string DisplayName { get; private set; }
		public string StoreID { get { return FID; } }
		public OlExchangeStoreType ExchangeStoreType { get; private set; }
		public MAPIFolder GetRootFolder() { return FRoot; }
	}

	internal class OlFolder : MAPIFolder
	{
		internal readonly OlStore FStore;
		readonly object FParent;
		internal readonly OlFolderList FFolders;
		internal readonly OlItems FItems;
		readonly string FID = OutlookApplication.NewID();

		public OlFolder(OlStore AStore, object AParent, string AName, OlItemType AItemType)
		{
			FStore = AStore;
			FParent = AParent;
			Name = AName;
			DefaultItemType = AItemType;
			FFolders = new OlFolderList(this);
			FItems = new OlItems();
		}

		public string Name { get; set; }
		public string EntryID { get { return FID; } }
		public string StoreID { get { return FStore.StoreID; } }
		public object Parent { get { return FParent; } }
		public OlItemType DefaultItemType { get; private set; }
		public Folders Folders { get { return FFolders; } }
		public Items Items { get { return FItems; } }
		public int UnReadItemCount { get { return FItems.FList.FindAll(m => m.UnRead).Count; } }

		internal OlFolder DeletedItems { get { return FStore.FDefault[OlDefaultFolders.olFolderDeletedItems]; } }

		/// <summary>The store's Inbox or a folder below it.</summary>
		internal bool InInbox
		{
			get
			{
				for (OlFolder f = this; f != null; f = f.FParent as OlFolder)
					if (f == FStore.FDefault[OlDefaultFolders.olFolderInbox]) return true;
				return false;
			}
		}

		internal void AddItem(OlMail AMail)
		{
			if (AMail.FFolder != null) AMail.FFolder.FItems.FList.Remove(AMail);
			if (AMail.FEntryID == null || AMail.FEntryID == "") AMail.FEntryID = OutlookApplication.NewID();
			AMail.FFolder = this;
			AMail.FFromFile = false;
			FItems.FList.Add(AMail);
			FItems.RaiseItemAdd(AMail);
		}

		internal OlMail FindItem(string AEntryID)
		{
			OlMail lMail = FItems.FList.Find(m => m.FEntryID == AEntryID);
			for (int i = 0; lMail == null && i < FFolders.FList.Count; i++) lMail = FFolders.FList[i].FindItem(AEntryID);
			return lMail;
		}
	}

	internal class OlFolderList : Folders
	{
		readonly OlFolder FOwner;
		internal readonly List<OlFolder> FList = new List<OlFolder>();
		int FNext;

		public OlFolderList(OlFolder AOwner) { FOwner = AOwner; }

		internal OlFolder AddFolder(string AName, OlItemType AItemType)
		{
			if (FList.Exists(f => string.Equals(f.Name, AName, StringComparison.OrdinalIgnoreCase))) throw new ArgumentException("A folder named '" + AName + "' already exists.");
			OlFolder lFolder = new OlFolder(FOwner.FStore, FOwner, AName, AItemType);
			FList.Add(lFolder);
			return lFolder;
		}

		/// <summary>Type: an OlDefaultFolders value naming the kind of folder (mail when missing).</summary>
		public MAPIFolder Add(string Name, object Type = null)
		{
			OlItemType lItemType = FOwner.DefaultItemType;
			if (Type is OlDefaultFolders || Type is int)
				switch ((OlDefaultFolders)Convert.ToInt32(Type))
				{
					case OlDefaultFolders.olFolderCalendar: lItemType = OlItemType.olAppointmentItem; break;
					case OlDefaultFolders.olFolderContacts: lItemType = OlItemType.olContactItem; break;
					case OlDefaultFolders.olFolderTasks: lItemType = OlItemType.olTaskItem; break;
					default: lItemType = OlItemType.olMailItem; break;
				}
			return AddFolder(Name, lItemType);
		}

		public MAPIFolder GetFirst() { FNext = 0; return GetNext(); }
		public MAPIFolder GetNext() { return FNext < FList.Count ? FList[FNext++] : null; }
		public IEnumerator GetEnumerator() { return FList.ToArray().GetEnumerator(); }
	}

	/// <summary>A folder's items; Find/FindNext understand "[UnRead] = true|false".</summary>
	internal class OlItems : Items
	{
		internal readonly List<OlMail> FList = new List<OlMail>();
		List<OlMail> FFound;
		int FNext;
		ItemsEvents_ItemAddEventHandler FItemAdd;

		public int Count { get { return FList.Count; } }
		public IEnumerator GetEnumerator() { return FList.ToArray().GetEnumerator(); }

		/// <summary>
		/// Only "[UnRead] = true" or "[UnRead] = false" (any case, spaces allowed) is understood.
		/// Any other filter throws ArgumentException, where Outlook accepts its full Jet and DASL
		/// filter syntax.
		/// </summary>
		public object Find(string Filter)
		{
			string[] lParts = (Filter ?? "").Split('=');
			bool lValue;
			if (lParts.Length != 2 || !string.Equals(lParts[0].Trim(), "[UnRead]", StringComparison.OrdinalIgnoreCase) || !bool.TryParse(lParts[1].Trim(), out lValue))
				throw new ArgumentException("Unsupported filter: " + Filter);
			FFound = FList.FindAll(m => m.UnRead == lValue);
			FNext = 0;
			return FindNext();
		}

		public object FindNext() { return FFound != null && FNext < FFound.Count ? FFound[FNext++] : null; }

		internal void RaiseItemAdd(OlMail AMail) { if (FItemAdd != null) FItemAdd(AMail); }
		public event ItemsEvents_ItemAddEventHandler ItemAdd { add { FItemAdd += value; } remove { FItemAdd -= value; } }
	}
}
