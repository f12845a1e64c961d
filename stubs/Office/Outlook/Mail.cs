// Stand-in for Outlook mail items with their recipients, attachments and user properties, kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
	internal class OlMail : MailItem
	{
		internal readonly OutlookApplication FApp;
		internal OlFolder FFolder;
		internal OlFolder FDraftParent;
		internal string FEntryID;
		internal bool FFromFile;
		internal string FFileName;
		internal bool FSent;
		internal DateTime FReceived = new DateTime(4501, 1, 1);
		internal string FReceivedBy;
		internal string FSenderName = "", FSenderAddress = "";
		internal readonly List<OlRecipient>[] FRecipients = { new List<OlRecipient>(), new List<OlRecipient>(), new List<OlRecipient>() };
		internal readonly List<OlUserProperty> FProps = new List<OlUserProperty>();
		internal readonly List<OlAttachment> FAttachments = new List<OlAttachment>();
		string FBody, FHtml;

		public OlMail(OutlookApplication AApp) { FApp = AApp; Subject = ""; }

		public string EntryID { get { return FFromFile ? null : FEntryID ?? ""; } }
		public object Parent { get { return FFolder ?? (FFromFile ? null : FDraftParent); } }
		public string Subject { get; set; }
		public string Body
		{
			// With only HTML set, Body is the HTML with its tags removed by a regex, so entities
			// stay encoded and block tags give no line breaks. Outlook renders the HTML as
			// formatted plain text.
			get { return FBody ?? (FHtml == null ? "" : Regex.Replace(FHtml, "<[^>]*>", "")); }
			set { FBody = value; }
		}
		public string HTMLBody { get { return FHtml ?? ""; } set { FHtml = string.IsNullOrEmpty(value) ? null : value; } }
		public string SenderName { get { return FSenderName; } }
		public string SenderEmailAddress { get { return FSenderAddress; } }
		public string To { get { return Names(0); } set { SetRecipients(0, value); } }
		public string CC { get { return Names(1); } set { SetRecipients(1, value); } }
		public string BCC { get { return Names(2); } set { SetRecipients(2, value); } }
		public Recipients Recipients { get { return new OlRecipients(this); } }
		public DateTime ReceivedTime { get { return FReceived; } }
		public string ReceivedByName { get { return FReceivedBy ?? ""; } }
		public bool Sent { get { return FSent; } }
		public bool UnRead { get; set; }
		public UserProperties UserProperties { get { return new OlUserProperties(FProps); } }
		public Attachments Attachments { get { return new OlAttachments(this); } }

		internal void SetSender(string AText)
		{
			string lName, lAddress;
			SplitAddress(AText, out lName, out lAddress);
			FSenderName = lName ?? lAddress ?? "";
			FSenderAddress = lAddress ?? "";
		}

		/// <summary>"Name &lt;address&gt;" or "address" or "Name".</summary>
		internal static void SplitAddress(string AText, out string AName, out string AAddress)
		{
			AText = (AText ?? "").Trim();
			AName = null;
			AAddress = null;
			Match lMatch = Regex.Match(AText, @"^(.*?)\s*<([^>]*)>$");
			if (lMatch.Success)
			{
				AName = lMatch.Groups[1].Value.Trim().Trim('"');
				AAddress = lMatch.Groups[2].Value.Trim();
				if (AName == "") AName = null;
			}
			else if (AText.Contains("@") || AText.StartsWith("/")) AAddress = AText;
			else if (AText != "") AName = AText;
		}

		string Names(int AType) { return string.Join("; ", FRecipients[AType].ConvertAll(r => r.Name).ToArray()); }

		internal string Addresses(int AType)
		{
			return string.Join("; ", FRecipients[AType].ConvertAll(r => r.Address == null || r.Address == r.Name ? r.Name : r.Name + " <" + r.Address + ">").ToArray());
		}

		void SetRecipients(int AType, string AText)
		{
			FRecipients[AType].Clear();
			foreach (string lPart in (AText ?? "").Split(';'))
			{
				string lName, lAddress;
				SplitAddress(lPart, out lName, out lAddress);
				if (lName == null && lAddress == null) continue;
				OlRecipient lRecipient = new OlRecipient(FApp.FSession, lName ?? lAddress, lAddress);
				lRecipient.Resolve();
				FRecipients[AType].Add(lRecipient);
			}
		}

		/// <summary>olMSG (default): the mail file format of MailFile; olRTF: an RTF text of the headers and the body.</summary>
		public void SaveAs(string Path, object Type = null)
		{
			// olMSG and a missing type write MailFile's text format, not Outlook's binary .msg.
			// Any other type throws NotSupportedException, though Outlook also saves as text, HTML
			// and more.
			if (Type is OlSaveAsType || Type is int)
			{
				OlSaveAsType lType = (OlSaveAsType)Convert.ToInt32(Type);
				if (lType == OlSaveAsType.olRTF) { MailFile.WriteRtf(this, Path); return; }
				if (lType != OlSaveAsType.olMSG) throw new NotSupportedException("SaveAs type " + Type);
			}
			MailFile.Write(this, Path);
		}

		/// <summary>A new item goes to Drafts; a mail opened from a file is written back to it.</summary>
		public void Save()
		{
			if (FFromFile) MailFile.Write(this, FFileName);
			else if (FFolder == null) (FDraftParent ?? (OlFolder)FApp.FSession.GetDefaultFolder(OlDefaultFolders.olFolderDrafts)).AddItem(this);
		}

		/// <summary>Raises ItemSend (a handler may cancel); then the compose window closes and a sent copy goes to Sent Items (ItemAdd).</summary>
		public void Send()
		{
			// Unlike Outlook, the copy never passes through the Outbox and no one receives it: it
			// lands straight in the store's Sent Items, with the user as sender and the current
			// time.
			if (FSent) throw new InvalidOperationException("The item has already been sent.");
			if (FRecipients[0].Count + FRecipients[1].Count + FRecipients[2].Count == 0) throw new InvalidOperationException("There must be at least one name or distribution list in the To, Cc, or Bcc box.");
			if (!FApp.RaiseItemSend(this)) return;
			FApp.CloseInspectorsOf(this, OlInspectorClose.olDiscard);
			if (FFolder != null) FFolder.FItems.FList.Remove(this);
			OlMail lSent = Copy();
			lSent.FSent = true;
			lSent.FSenderName = FApp.UserName;
			lSent.FSenderAddress = FApp.UserAddress;
			lSent.FReceived = DateTime.Now;
			OlStore lStore = FFolder != null ? FFolder.FStore : FDraftParent != null ? FDraftParent.FStore : (OlStore)FApp.FSession.DefaultStore;
			lStore.FDefault[OlDefaultFolders.olFolderSentMail].AddItem(lSent);
		}

		internal OlMail Copy()
		{
			OlMail lCopy = new OlMail(FApp) { Subject = Subject, FBody = FBody, FHtml = FHtml };
			for (int i = 0; i < 3; i++) lCopy.FRecipients[i].AddRange(FRecipients[i]);
			foreach (OlUserProperty lProp in FProps) lCopy.FProps.Add(new OlUserProperty(lProp.Name) { Value = lProp.Value });
			foreach (OlAttachment lAttachment in FAttachments) lCopy.AddAttachment(lAttachment.FileName, lAttachment.FData);
			return lCopy;
		}

		public object Move(MAPIFolder DestFldr) { ((OlFolder)DestFldr).AddItem(this); return this; }

		/// <summary>Moves the mail to Deleted Items; from there it is gone for good.</summary>
		public void Delete()
		{
			FApp.CloseInspectorsOf(this, OlInspectorClose.olDiscard);
			if (FFolder == null) return;
			if (FFolder == FFolder.DeletedItems) { FFolder.FItems.FList.Remove(this); FFolder = null; }
			else FFolder.DeletedItems.AddItem(this);
		}

		public void Close(OlInspectorClose SaveMode)
		{
			if (SaveMode == OlInspectorClose.olSave) Save();
			FApp.CloseInspectorsOf(this, OlInspectorClose.olDiscard);
		}

		internal OlAttachment AddAttachment(string AFileName, byte[] AData)
		{
			OlAttachment lAttachment = new OlAttachment(this, AFileName, AData);
			FAttachments.Add(lAttachment);
			return lAttachment;
		}
	}

	/// <summary>To, then CC, then BCC; 1-based.</summary>
	internal class OlRecipients : Recipients
	{
		readonly OlMail FMail;
		public OlRecipients(OlMail AMail) { FMail = AMail; }
		List<OlRecipient> All { get { List<OlRecipient> l = new List<OlRecipient>(FMail.FRecipients[0]); l.AddRange(FMail.FRecipients[1]); l.AddRange(FMail.FRecipients[2]); return l; } }
		public int Count { get { return All.Count; } }
		public Recipient this[object Index] { get { return All[Convert.ToInt32(Index) - 1]; } }
	}

	internal class OlUserProperties : UserProperties
	{
		readonly List<OlUserProperty> FProps;
		public OlUserProperties(List<OlUserProperty> AProps) { FProps = AProps; }
		public int Count { get { return FProps.Count; } }
		public UserProperty this[object Index] { get { return Index is int ? FProps[(int)Index - 1] : Find(Convert.ToString(Index)); } }
		public IEnumerator GetEnumerator() { return FProps.ToArray().GetEnumerator(); }
		public UserProperty Find(string Name, object Custom = null) { return FProps.Find(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase)); }
		/// <summary>
		/// Type, AddToFolderFields and DisplayFormat are ignored, so each new property starts with
		/// an empty string whatever type is asked for. Outlook creates a property of the given
		/// type.
		/// </summary>
		public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
		{
			UserProperty lProp = Find(Name);
			if (lProp != null) return lProp;
			OlUserProperty lNew = new OlUserProperty(Name);
			FProps.Add(lNew);
			return lNew;
		}
	}

	/// <summary>1-based; Add(path) reads the file now.</summary>
	internal class OlAttachments : Attachments
	{
		readonly OlMail FMail;
		public OlAttachments(OlMail AMail) { FMail = AMail; }
		public int Count { get { return FMail.FAttachments.Count; } }
		public Attachment this[object Index] { get { return FMail.FAttachments[Convert.ToInt32(Index) - 1]; } }
		public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
		{
			// Only a file path works here: Source is cast to string, so an Outlook item, which
			// Outlook accepts, throws InvalidCastException. Type, Position and DisplayName are
			// ignored, and the attachment takes the file's name.
			string lFile = (string)Source;
			return FMail.AddAttachment(System.IO.Path.GetFileName(lFile), File.ReadAllBytes(lFile));
		}
	}

	internal class OlAttachment : Attachment
	{
		readonly OlMail FMail;
		internal readonly byte[] FData;

		public OlAttachment(OlMail AMail, string AFileName, byte[] AData) { FMail = AMail; FileName = AFileName; FData = AData; }

		public string FileName { get; private set; }
		public int Index { get { return FMail.FAttachments.IndexOf(this) + 1; } }
		public void SaveAsFile(string Path) { File.WriteAllBytes(Path, FData); }
	}

	internal class OlUserProperty : UserProperty
	{
		public OlUserProperty(string AName) { Name = AName; Value = ""; }
		public string Name { get; private set; }
		public object Value { get; set; }
	}

	/// <summary>A recipient resolves against the global address list, or as a one-off SMTP address.</summary>
	internal class OlRecipient : Recipient
	{
		readonly OlSession FSession;
		readonly string FAddress;
		OlAddressEntry FEntry;

		public OlRecipient(OlSession ASession, string AName, string AAddress) { FSession = ASession; Name = AName; FAddress = AAddress; }

		public string Name { get; private set; }
		public string Address { get { return FEntry != null ? FEntry.Address : FAddress; } }
		public AddressEntry AddressEntry { get { return Resolve() ? FEntry : null; } }

		public bool Resolve()
		{
			if (FEntry != null) return true;
			FEntry = FSession.Lookup(FAddress ?? Name);
			if (FEntry == null && (FAddress ?? Name).Contains("@")) FEntry = new OlAddressEntry(Name, FAddress ?? Name, null);
			return FEntry != null;
		}
	}

	/// <summary>An address book entry; with an SMTP address besides its Exchange address it is an Exchange user.</summary>
	internal class OlAddressEntry : ExchangeUser
	{
		internal readonly string FSmtp;
		public OlAddressEntry(string AName, string AAddress, string ASmtp) { Name = AName; Address = AAddress; FSmtp = ASmtp; }
		public string Name { get; private set; }
		public string Address { get; private set; }
		public string PrimarySmtpAddress { get { return FSmtp; } }
		public ExchangeUser GetExchangeUser() { return FSmtp != null ? this : null; }
	}

	internal class OlAddressList : AddressList, AddressEntries
	{
		internal readonly List<OlAddressEntry> FEntries = new List<OlAddressEntry>();
		public OlAddressList(string AName) { Name = AName; }
		public string Name { get; private set; }
		public AddressEntries AddressEntries { get { return this; } }
		/// <summary>By 1-based index, or by name (null when no entry has that name).</summary>
		public AddressEntry this[object Index]
		{
			get { return Index is int ? FEntries[(int)Index - 1] : FEntries.Find(e => string.Equals(e.Name, Convert.ToString(Index), StringComparison.OrdinalIgnoreCase)); }
		}
	}
}
