// Stand-in for the Outlook application object: an in-memory Outlook with one session, an explorer and inspectors, plus the host API.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// In-memory Outlook. Host API: Version, UserName/UserAddress, AddStore, AddAddressEntry, DeliverMail / DeliverMailFile,
	/// OpenMailFile, Select / SelectFolder, OpenInspector, CreateItem(olMailItem), RaiseAutoDiscoverComplete, Quit.
	/// Events: ItemSend (cancellable), NewMailEx, Quit (ApplicationEvents_11_Event); Inspectors.NewInspector and each
	/// inspector's Close (InspectorEvents_10_Event); each folder's Items.ItemAdd; the session's AutoDiscoverComplete.
	/// </summary>
	public class OutlookApplication : Application, Explorers, Inspectors
	{
		internal readonly OlSession FSession;
		internal readonly OlExplorer FExplorer;
		internal readonly List<OlInspector> FInspectors = new List<OlInspector>();

		public OutlookApplication(string AUserName = "Test User", string AUserAddress = "test.user@example.com")
		{
			Version = "16.0";
			UserName = AUserName;
			UserAddress = AUserAddress;
			FSession = new OlSession(this);
			FExplorer = new OlExplorer(this);
		}

		/// <summary>"16.0"; "12.0" plays Outlook 2007.</summary>
		public string Version { get; set; }
		/// <summary>The mailbox owner: sender of sent mails, ReceivedByName of delivered ones.</summary>
		public string UserName { get; set; }
		public string UserAddress { get; set; }
		public bool HasQuit { get; private set; }

		public NameSpace Session { get { return FSession; } }
		public NameSpace GetNamespace(string Type)
		{
			if (!string.Equals(Type, "MAPI", StringComparison.OrdinalIgnoreCase)) throw new ArgumentException("Only the MAPI namespace exists.");
			return FSession;
		}
		public Explorers Explorers { get { return this; } }
		public Inspectors Inspectors { get { return this; } }
		public Explorer ActiveExplorer() { return HasQuit ? null : FExplorer; }
		public Inspector ActiveInspector() { return FInspectors.Count > 0 ? FInspectors[FInspectors.Count - 1] : null; }

		public object CreateItem(OlItemType ItemType)
		{
			if (ItemType != OlItemType.olMailItem) throw new NotSupportedException("Only mail items can be created.");
			return new OlMail(this) { FDraftParent = (OlFolder)FSession.GetDefaultFolder(OlDefaultFolders.olFolderDrafts) };
		}

		/// <summary>Host: an additional store (own folder tree with the default folders), e.g. a second mailbox or a PST.</summary>
		public Store AddStore(string ADisplayName, OlExchangeStoreType AType = OlExchangeStoreType.olNotExchange)
		{
			OlStore lStore = new OlStore(FSession, ADisplayName, AType);
			FSession.FStores.Add(lStore);
			return lStore;
		}

		/// <summary>Host: an entry of the global address list. With an Exchange address (X500, "/o=.../cn=name") it is an Exchange user whose PrimarySmtpAddress is ASmtpAddress.</summary>
		public AddressEntry AddAddressEntry(string AName, string ASmtpAddress, string AExchangeAddress = null)
		{
			OlAddressEntry lEntry = new OlAddressEntry(AName, AExchangeAddress ?? ASmtpAddress, AExchangeAddress != null ? ASmtpAddress : null);
			FSession.FGal.FEntries.Add(lEntry);
			return lEntry;
		}

		/// <summary>
		/// Host: a mail arrives in AFolder (default: the Inbox): received, Sent = true, UnRead = true, with a new EntryID.
		/// AFrom/ATo/ACc are "Name &lt;address&gt;" lists separated by ';'. Raises the folder's ItemAdd, then NewMailEx
		/// when the folder is the Inbox or below it (received mail).
		/// </summary>
		public MailItem DeliverMail(string AFrom, string ATo, string ACc, string ASubject, string ABody, string AHtmlBody = null,
			DateTime? AReceived = null, MAPIFolder AFolder = null, params string[] AAttachmentFiles)
		{
			OlMail lMail = new OlMail(this);
			lMail.SetSender(AFrom);
			lMail.To = ATo;
			lMail.CC = ACc;
			lMail.Subject = ASubject;
			lMail.Body = ABody;
			lMail.HTMLBody = AHtmlBody;
			lMail.FReceived = AReceived ?? DateTime.Now;
			foreach (string lFile in AAttachmentFiles ?? new string[0]) lMail.Attachments.Add(lFile);
			return Deliver(lMail, AFolder);
		}

		/// <summary>Host: deliver a mail read from a mail file (the format SaveAs(olMSG) writes; see MailFile).</summary>
		public MailItem DeliverMailFile(string AFileName, MAPIFolder AFolder = null)
		{
			return Deliver(MailFile.Read(this, AFileName), AFolder);
		}

		MailItem Deliver(OlMail AMail, MAPIFolder AFolder)
		{
			AMail.FSent = true;
			AMail.UnRead = true;
			if (AMail.FReceived.Year == 4501) AMail.FReceived = DateTime.Now;
			if (AMail.FReceivedBy == null) AMail.FReceivedBy = UserName;
			OlFolder lFolder = (OlFolder)(AFolder ?? FSession.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
			lFolder.AddItem(AMail);
			if (FNewMailEx != null && lFolder.InInbox) FNewMailEx(AMail.EntryID);
			return AMail;
		}

		/// <summary>Host: open a mail file as Outlook opens a .msg: not in any folder, EntryID null.</summary>
		public MailItem OpenMailFile(string AFileName)
		{
			OlMail lMail = MailFile.Read(this, AFileName);
			lMail.FFromFile = true;
			return lMail;
		}

		/// <summary>Host: select items in the explorer; the current folder becomes the first item's folder.</summary>
		public void Select(params object[] AItems)
		{
			OlMail lFirst = AItems.Length > 0 ? AItems[0] as OlMail : null;
			if (lFirst != null && lFirst.FFolder != null) FExplorer.FFolder = lFirst.FFolder;
			FExplorer.FSelection = new List<object>(AItems);
		}

		/// <summary>Host: show a folder in the explorer, nothing selected.</summary>
		public void SelectFolder(MAPIFolder AFolder) { FExplorer.CurrentFolder = AFolder; }

		/// <summary>Host: open an item in an inspector (as a double click does); raises Inspectors.NewInspector.</summary>
		public Inspector OpenInspector(object AItem)
		{
			OlInspector lInspector = new OlInspector(this, AItem);
			FInspectors.Add(lInspector);
			if (FNewInspector != null) FNewInspector(lInspector);
			return lInspector;
		}

		/// <summary>Host: the session's AutoDiscoverComplete (Outlook raises it once after start-up).</summary>
		public void RaiseAutoDiscoverComplete() { FSession.RaiseAutoDiscoverComplete(); }

		/// <summary>Closes the inspectors (discarding), then raises Quit.</summary>
		public void Quit()
		{
			if (HasQuit) return;
			while (FInspectors.Count > 0) FInspectors[FInspectors.Count - 1].Close(OlInspectorClose.olDiscard);
			if (FQuit != null) FQuit();
			HasQuit = true;
		}

		/// <summary>Raises ItemSend; true if no handler cancelled.</summary>
		internal bool RaiseItemSend(object AItem)
		{
			bool lCancel = false;
			if (FItemSend != null) FItemSend(AItem, ref lCancel);
			return !lCancel;
		}

		internal void CloseInspectorsOf(object AItem, OlInspectorClose AMode)
		{
			foreach (OlInspector lInspector in FInspectors.ToArray())
				if (lInspector.FItem == AItem) lInspector.Close(AMode);
		}

		internal OlMail FindItem(string AEntryID)
		{
			foreach (OlStore lStore in FSession.FStores)
			{
				OlMail lMail = lStore.FRoot.FindItem(AEntryID);
				if (lMail != null) return lMail;
			}
			return null;
		}

		internal static string NewID() { return Guid.NewGuid().ToString("N").ToUpperInvariant(); }

		Application Explorers.Application { get { return this; } }

		ApplicationEvents_11_ItemSendEventHandler FItemSend;
		ApplicationEvents_11_NewMailExEventHandler FNewMailEx;
		ApplicationEvents_11_QuitEventHandler FQuit;
		InspectorsEvents_NewInspectorEventHandler FNewInspector;
		public event ApplicationEvents_11_ItemSendEventHandler ItemSend { add { FItemSend += value; } remove { FItemSend -= value; } }
		public event ApplicationEvents_11_NewMailExEventHandler NewMailEx { add { FNewMailEx += value; } remove { FNewMailEx -= value; } }
		event ApplicationEvents_11_QuitEventHandler ApplicationEvents_11_Event.Quit { add { FQuit += value; } remove { FQuit -= value; } }
		event InspectorsEvents_NewInspectorEventHandler InspectorsEvents_Event.NewInspector { add { FNewInspector += value; } remove { FNewInspector -= value; } }
	}

	/// <summary>The MAPI session: stores (the first is the default store), the global address list, AutoDiscoverComplete.</summary>
	internal class OlSession : NameSpace, Stores, AddressLists
	{
		readonly OutlookApplication FApp;
		internal readonly List<OlStore> FStores = new List<OlStore>();
		internal readonly OlAddressList FGal = new OlAddressList("Global Address List");
		NameSpaceEvents_AutoDiscoverCompleteEventHandler FAutoDiscover;

		public OlSession(OutlookApplication AApp)
		{
			FApp = AApp;
			FStores.Add(new OlStore(this, AApp.UserAddress, OlExchangeStoreType.olPrimaryExchangeMailbox));
		}

		public Store DefaultStore { get { return FStores[0]; } }
		public Stores Stores { get { return this; } }
		public AddressLists AddressLists { get { return this; } }
		public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) { return FStores[0].FDefault[FolderType]; }

		public object GetItemFromID(string EntryIDItem, object EntryIDStore = null)
		{
			OlMail lMail = FApp.FindItem(EntryIDItem);
			if (lMail == null) throw new ArgumentException("Could not find an item with the EntryID '" + EntryIDItem + "'.");
			return lMail;
		}

		public Recipient CreateRecipient(string RecipientName) { return new OlRecipient(this, RecipientName, null); }
		public void Logon(object Profile = null, object Password = null, object ShowDialog = null, object NewSession = null) { }
		public void Logoff() { }

		internal void RaiseAutoDiscoverComplete() { if (FAutoDiscover != null) FAutoDiscover(); }
		public event NameSpaceEvents_AutoDiscoverCompleteEventHandler AutoDiscoverComplete { add { FAutoDiscover += value; } remove { FAutoDiscover -= value; } }

		/// <summary>The address book entry whose name or address is AText, if any.</summary>
		internal OlAddressEntry Lookup(string AText)
		{
			return FGal.FEntries.Find(e => string.Equals(e.Name, AText, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(e.Address, AText, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(e.FSmtp, AText, StringComparison.OrdinalIgnoreCase));
		}

		IEnumerator IEnumerable.GetEnumerator() { return FStores.ToArray().GetEnumerator(); }
		int AddressLists.Count { get { return 1; } }
		AddressList AddressLists.this[object Index] { get { if (Convert.ToInt32(Index) != 1) throw new IndexOutOfRangeException(); return FGal; } }
	}

	internal class OlExplorer : Explorer, Selection
	{
		readonly OutlookApplication FApp;
		internal OlFolder FFolder;
		internal List<object> FSelection = new List<object>();

		public OlExplorer(OutlookApplication AApp)
		{
			FApp = AApp;
			FFolder = (OlFolder)AApp.FSession.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
			Width = 1024;
			Height = 768;
		}

		public MAPIFolder CurrentFolder
		{
			get { return FFolder; }
			set { FFolder = (OlFolder)value; FSelection.Clear(); }
		}
		public Selection Selection { get { return this; } }
		public NameSpace Session { get { return FApp.FSession; } }
		public int Left { get; set; }
		public int Top { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		int Selection.Count { get { return FSelection.Count; } }
		object Selection.this[object Index] { get { return FSelection[Convert.ToInt32(Index) - 1]; } }
	}

	/// <summary>A read or compose window on one item. Close raises the inspector's Close event, then removes it.</summary>
	internal class OlInspector : Inspector
	{
		readonly OutlookApplication FApp;
		internal readonly object FItem;
		InspectorEvents_10_CloseEventHandler FClose;

		public OlInspector(OutlookApplication AApp, object AItem) { FApp = AApp; FItem = AItem; }

		public object CurrentItem { get { return FItem; } }

		public void Close(OlInspectorClose SaveMode)
		{
			if (!FApp.FInspectors.Contains(this)) return;
			OlMail lMail = FItem as OlMail;
			if (SaveMode == OlInspectorClose.olSave && lMail != null && !lMail.FFromFile) lMail.Save();
			if (FClose != null) FClose();
			FApp.FInspectors.Remove(this);
		}

		event InspectorEvents_10_CloseEventHandler InspectorEvents_10_Event.Close { add { FClose += value; } remove { FClose -= value; } }
	}
}
