// Stand-in for an Exchange server: the in-process store behind the EWS stand-in (mailboxes,
// folders, items, public folders, out-of-office settings, push subscriptions, Autodiscover), plus
// the "outside world" API a host example or a test uses to set it up and look into it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Microsoft.Exchange.WebServices.Autodiscover;

namespace Microsoft.Exchange.WebServices.Data
{
  /// <summary>A push subscription as the server recorded it (Folders holds folder ids).</summary>
  public class ExchangeSubscription
  {
    public string Id, Mailbox, Url;
    public int Frequency;
    public List<string> Folders = new List<string>();
    public List<EventType> EventTypes = new List<EventType>();
  }

  public static class ExchangeServer
  {
    /// <summary>The server's EWS URL: requests reach the server only at this host; Autodiscover hands it out.</summary>
    public static string EwsUrl = "https://mail.example.com/EWS/Exchange.asmx";
    /// <summary>Version the server reports (ServerInfo, CasVersion).</summary>
    const int MajorVersion = 15, MinorVersion = 1, MajorBuild = 2507, MinorBuild = 6;
    /// <summary>The most items or folders one find request returns, as the server's throttling policy sets it.</summary>
    internal const int FindCountLimit = 1000;
    public static string VersionString = "V2017_07_11";
    public static readonly List<ExchangeSubscription> Subscriptions = new List<ExchangeSubscription>();

    internal static readonly Dictionary<string, SrvMailbox> FMailboxes = new Dictionary<string, SrvMailbox>(StringComparer.OrdinalIgnoreCase);
    static readonly Dictionary<string, SrvFolder> FFolders = new Dictionary<string, SrvFolder>();
    static readonly Dictionary<string, SrvItem> FItems = new Dictionary<string, SrvItem>();
    static SrvFolder FPublicRoot;
    static Guid FDeploymentId;
    static readonly ExtendedPropertyDefinition FEntryIdProp = new ExtendedPropertyDefinition(0x0FFF, MapiPropertyType.Binary);
    static readonly ExtendedPropertyDefinition FTitleProp = new ExtendedPropertyDefinition(0x3A45, MapiPropertyType.String);
    static readonly ExtendedPropertyDefinition FTaskCompleteProp = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Task, 0x811C, MapiPropertyType.Boolean);

    static ExchangeServer() { Reset(); }

    /// <summary>Empties the server (no mailboxes, no public folders, no subscriptions).</summary>
    public static void Reset()
    {
      lock (FMailboxes)
      {
        FMailboxes.Clear(); FFolders.Clear(); FItems.Clear(); Subscriptions.Clear();
        FPublicRoot = NewFolder(null, "IPM_SUBTREE", null);
        FDeploymentId = Guid.NewGuid();
      }
    }

    /// <summary>Creates a mailbox with Calendar, Contacts, Inbox, Notes and Tasks; Autodiscover knows it from now on.</summary>
    public static void AddMailbox(string ASmtpAddress, string ADisplayName = null)
    {
      lock (FMailboxes)
      {
        SrvMailbox lBox = new SrvMailbox { Smtp = ASmtpAddress, DisplayName = ADisplayName ?? ASmtpAddress.Split('@')[0] };
        foreach (WellKnownFolderName lName in new[] { WellKnownFolderName.Calendar, WellKnownFolderName.Contacts,
          WellKnownFolderName.Inbox, WellKnownFolderName.Notes, WellKnownFolderName.Tasks })
          lBox.WellKnown[lName] = NewFolder(null, lName.ToString(), lBox);
        FMailboxes[ASmtpAddress] = lBox;
      }
    }

    /// <summary>Creates (or finds) the folder path APath ("A/B") below a default folder; returns the last folder's id.</summary>
    public static string AddFolder(string AMailbox, WellKnownFolderName AParent, string APath)
    {
      lock (FMailboxes) return MakePath(GetMailbox(AMailbox).WellKnown[AParent], APath).Id;
    }

    /// <summary>Creates (or finds) the public folder path APath ("SUPPORT/Eingang"); returns the last folder's id.</summary>
    public static string AddPublicFolder(string APath)
    {
      lock (FMailboxes) return MakePath(FPublicRoot, APath).Id;
    }

    /// <summary>
    /// Delivers a mail as the outside world does. ATarget is a mailbox ("user@x": its Inbox), a folder
    /// below its Inbox ("user@x/Sub") or a public folder path ("SUPPORT/Eingang"). Address lists are
    /// separated by ';'. An attachment is inline when the HTML body refers to "cid:" + its file name.
    /// Returns the new item's id.
    /// </summary>
    public static string DeliverMail(string ATarget, string AFrom, string ATo, string ACc, string ABcc, string ASubject,
      string ABody, bool AIsHtml, DateTime AReceived, params string[] AAttachmentFiles)
    {
      lock (FMailboxes)
      {
        SrvFolder lFolder = FindTarget(ATarget);
        EmailMessage lMail = new EmailMessage(null) { Subject = ASubject, Body = new MessageBody(AIsHtml ? BodyType.HTML : BodyType.Text, ABody) };
        lMail.From = lMail.Sender = new EmailAddress(AFrom);
        lMail.DateTimeReceived = AReceived;
        lMail.ToRecipients.FItems.AddRange(Split(ATo));
        lMail.CcRecipients.FItems.AddRange(Split(ACc));
        lMail.BccRecipients.FItems.AddRange(Split(ABcc));
        foreach (string lFile in AAttachmentFiles ?? new string[0])
        {
          Attachment lAttachment = lMail.Attachments.AddFileAttachment(Path.GetFileName(lFile), lFile);
          lAttachment.ContentId = lAttachment.Name;
          lAttachment.IsInline = AIsHtml && ABody.Contains("cid:" + lAttachment.Name);
        }
        Store(lMail, lFolder, lFolder.Mailbox);
        return lMail.Id.UniqueId;
      }
    }

    // ---------------- the server's side of the EWS requests ----------------

    internal static T DeepCopy<T>(T AObject)
    {
      using (MemoryStream lStream = new MemoryStream())
      {
        BinaryFormatter lFormatter = new BinaryFormatter();
        lFormatter.Serialize(lStream, AObject);
        lStream.Position = 0;
        return (T)lFormatter.Deserialize(lStream);
      }
    }

    internal static string NewId(string APrefix)
    {
      return APrefix + Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=').Replace('/', '_').Replace('+', '-');
    }

    internal static ExchangeServerInfo GetServerInfo()
    {
      return new ExchangeServerInfo { MajorVersion = MajorVersion, MinorVersion = MinorVersion, FMajorBuild = MajorBuild, FMinorBuild = MinorBuild, VersionString = VersionString };
    }

    /// <summary>A user is known by his SMTP address or its local part.</summary>
    internal static SrvMailbox Authenticate(ExchangeCredentials ACredentials)
    {
      // Only the user name counts, matched against the full SMTP address or its local part, and
      // the password is never compared. Any credentials that are not WebCredentials give a null
      // name and so the 401 error, whereas real Exchange checks the password.
      string lUser = ACredentials is WebCredentials ? ((WebCredentials)ACredentials).FUser : null;
      SrvMailbox lBox = FMailboxes.Values.FirstOrDefault(b => string.Equals(b.Smtp, lUser, StringComparison.OrdinalIgnoreCase)
        || string.Equals(b.Smtp.Split('@')[0], lUser, StringComparison.OrdinalIgnoreCase));
      if (lBox == null) throw new ServiceRequestException("The request failed. The remote server returned an error: (401) Unauthorized.");
      return lBox;
    }

    internal static SrvMailbox GetMailbox(string ASmtp)
    {
      SrvMailbox lBox;
      if (ASmtp == null || !FMailboxes.TryGetValue(ASmtp.Trim(), out lBox))
        throw new ServiceResponseException(ServiceError.ErrorNonExistentMailbox, "The SMTP address has no mailbox associated with it.");
      return lBox;
    }

    internal static SrvFolder ResolveFolder(SrvMailbox AUser, FolderId AId)
    {
      SrvFolder lFolder;
      if (AId.FFolderName == WellKnownFolderName.PublicFoldersRoot) return FPublicRoot;
      // No permission check is made. Any authenticated user reaches the well-known folders of
      // whatever mailbox the FolderId names, and any folder by its id, where a real server demands
      // delegate or folder rights.
      if (AId.FFolderName != null) return (AId.FMailbox == null ? AUser : GetMailbox(AId.FMailbox.Address)).WellKnown[AId.FFolderName.Value];
      if (!FFolders.TryGetValue(AId.UniqueId, out lFolder))
        throw new ServiceResponseException(ServiceError.ErrorFolderNotFound, "The specified folder could not be found in the store.");
      return lFolder;
    }

    static SrvFolder NewFolder(SrvFolder AParent, string AName, SrvMailbox ABox)
    {
      SrvFolder lFolder = new SrvFolder { Id = NewId("AQMkAD"), DisplayName = AName, Mailbox = ABox };
      FFolders[lFolder.Id] = lFolder;
      if (AParent != null) AParent.Children.Add(lFolder);
      return lFolder;
    }

    static SrvFolder MakePath(SrvFolder ARoot, string APath)
    {
      foreach (string lName in (APath ?? "").Split('/', '\\').Where(s => s != ""))
        ARoot = ARoot.Children.FirstOrDefault(f => f.DisplayName == lName) ?? NewFolder(ARoot, lName, ARoot.Mailbox);
      return ARoot;
    }

    static SrvFolder FindTarget(string ATarget)
    {
      int lAt = ATarget.IndexOf('@');
      if (lAt < 0) return MakePath(FPublicRoot, ATarget);
      int lSlash = ATarget.IndexOfAny(new[] { '/', '\\' }, lAt);
      SrvMailbox lBox = GetMailbox(lSlash < 0 ? ATarget : ATarget.Substring(0, lSlash));
      return MakePath(lBox.WellKnown[WellKnownFolderName.Inbox], lSlash < 0 ? null : ATarget.Substring(lSlash + 1));
    }

    static IEnumerable<EmailAddress> Split(string AList)
    {
      return (AList ?? "").Split(';', ',').Select(s => s.Trim()).Where(s => s != "").Select(s => new EmailAddress(s));
    }

    /// <summary>Gives a new item its id, change key, entry id and times, derives the server's properties and stores a copy.</summary>
    static void Store(Item AItem, SrvFolder AFolder, SrvMailbox AOwner)
    {
      DateTime lNow = DateTime.Now;
      AItem.Id = new ItemId(NewId("AAMkAG")) { ChangeKey = NewId("CQAAAB") };
      AItem.DateTimeCreated = AItem.LastModifiedTime = lNow;
      if (AItem.DateTimeReceived == DateTime.MinValue) AItem.DateTimeReceived = lNow;
      AItem.FExtended[FEntryIdProp] = new byte[4].Concat(Guid.NewGuid().ToByteArray()).Concat(Guid.NewGuid().ToByteArray()).ToArray();
      Derive(AItem, AOwner);
      FItems[AItem.Id.UniqueId] = new SrvItem { Folder = AFolder, Data = DeepCopy(AItem) };
      AFolder.Items.Add(AItem.Id.UniqueId);
    }

    /// <summary>What Exchange itself computes: attachment ids, organizer, item type, CompleteName/FileAs, task-complete flag.</summary>
    static void Derive(Item AItem, SrvMailbox AOwner)
    {
      foreach (Attachment lAttachment in AItem.Attachments.Where(a => a.Id == null))
      {
        lAttachment.Id = NewId("AAMkAGAtt");
        lAttachment.ContentType = string.IsNullOrEmpty(lAttachment.ContentType) ? "application/octet-stream" : lAttachment.ContentType;
      }
      Appointment lApp = AItem as Appointment;
      if (lApp != null && lApp.FMasterId == null)
      {
        lApp.Organizer = lApp.Organizer ?? new EmailAddress(AOwner.Smtp);
        lApp.AppointmentType = lApp.Recurrence == null ? AppointmentType.Single : AppointmentType.RecurringMaster;
        if (lApp.Recurrence == null) { lApp.FExceptions.Clear(); lApp.FDeleted.Clear(); }
      }
      Task lTask = AItem as Task;
      if (lTask != null)
      {
        lTask.FExtended[FTaskCompleteProp] = lTask.Status == TaskStatus.Completed;
        lTask.CompleteDate = lTask.Status != TaskStatus.Completed ? (DateTime?)null : lTask.CompleteDate ?? DateTime.Now;
      }
      Contact lContact = AItem as Contact;
      if (lContact != null)
      {
        object lTitle;
        lContact.FExtended.TryGetValue(FTitleProp, out lTitle);
        lContact.CompleteName = new CompleteName { Title = (string)lTitle, FullName = string.Join(" ", new[] { (string)lTitle,
          lContact.GivenName, lContact.MiddleName, lContact.Surname, lContact.Generation }.Where(s => !string.IsNullOrEmpty(s))) };
        if (lContact.FileAsMapping == FileAsMapping.LastCommaFirst)
          lContact.FileAs = string.Join(", ", new[] { lContact.Surname, lContact.GivenName }.Where(s => !string.IsNullOrEmpty(s)));
      }
    }

    static SrvItem FindItem(string AId)
    {
      SrvItem lItem;
      if (AId == null || !FItems.TryGetValue(AId, out lItem))
        throw new ServiceResponseException(ServiceError.ErrorItemNotFound, "The specified object was not found in the store.");
      return lItem;
    }

    internal static void SaveItem(Item AItem, FolderId AFolderId)
    {
      AItem.FService.Call("CreateItem", AFolderId.ToString(), u =>
      {
        if (AItem.Id != null) throw new ServiceLocalException("This operation can't be performed because this service object already has an ID. To update this service object, use the Update() method instead.");
        Store(AItem, ResolveFolder(u, AFolderId), u);
        return AItem;
      });
    }

    /// <summary>Stores the changes with a new change key; an occurrence becomes an exception of its master.</summary>
    internal static void UpdateItem(Item AItem)
    {
      AItem.FService.Call("UpdateItem", AItem.Id == null ? "" : AItem.Id.UniqueId, u =>
      {
        if (AItem.Id == null) throw new ServiceLocalException("This operation can't be performed because this service object doesn't have an Id.");
        Appointment lOcc = AItem as Appointment;
        // The change key the client holds is never compared with the stored one, so every update
        // overwrites as AlwaysOverwrite would, whatever conflict mode a real server would enforce.
        SrvItem lStored = FindItem(lOcc != null && lOcc.FMasterId != null ? lOcc.FMasterId : AItem.Id.UniqueId);
        AItem.Id.ChangeKey = NewId("CQAAAB");
        AItem.LastModifiedTime = lStored.Data.LastModifiedTime = DateTime.Now;
        lStored.Data.Id.ChangeKey = AItem.Id.ChangeKey;
        Derive(AItem, u);
        if (lOcc != null && lOcc.FMasterId != null)
        {
          lOcc.AppointmentType = AppointmentType.Exception;
          ((Appointment)lStored.Data).FExceptions[lOcc.FIndex] = DeepCopy(lOcc);
          return AItem;
        }
        Appointment lApp = AItem as Appointment;
        if (lApp != null && lApp.Recurrence != null)
        {
          lApp.FExceptions = ((Appointment)lStored.Data).FExceptions;
          lApp.FDeleted = ((Appointment)lStored.Data).FDeleted;
        }
        MessageBody lBody = lStored.Data.Body;
        lStored.Data = DeepCopy(AItem);
        // a body converted to the requested type on Bind is no change: the stored one stays
        if (AItem.FReadBody != null && AItem.Body == AItem.FReadBody) lStored.Data.Body = lBody;
        return AItem;
      });
    }

    /// <summary>Removes the item; an occurrence is removed from its series.</summary>
    internal static void DeleteItem(Item AItem)
    {
      AItem.FService.Call("DeleteItem", AItem.Id == null ? "" : AItem.Id.UniqueId, u =>
      {
        Appointment lOcc = AItem as Appointment;
        if (lOcc != null && lOcc.FMasterId != null)
        {
          Appointment lMaster = (Appointment)FindItem(lOcc.FMasterId).Data;
          lMaster.FExceptions.Remove(lOcc.FIndex);
          lMaster.FDeleted.Add(lOcc.FIndex);
          lMaster.Id.ChangeKey = NewId("CQAAAB");
          return AItem;
        }
        // Removal is final: the item leaves its folder and the store at once, with no copy in
        // Deleted Items and nothing recoverable. This matches only a real server's HardDelete.
        SrvItem lStored = FindItem(AItem.Id == null ? null : AItem.Id.UniqueId);
        lStored.Folder.Items.Remove(AItem.Id.UniqueId);
        FItems.Remove(AItem.Id.UniqueId);
        return AItem;
      });
    }

    internal static T BindItem<T>(ExchangeService AService, ItemId AId, PropertySet APropertySet) where T : Item
    {
      return AService.Call("GetItem", AId.UniqueId, u =>
      {
        // The property set matters here only for its body type, and every stored property comes
        // back, whereas a real GetItem returns just the requested ones.
        Item lItem = LoadItem(AService, AId.UniqueId);
        if (APropertySet != null && APropertySet.RequestedBodyType != null && lItem.Body != null && lItem.Body.BodyType != APropertySet.RequestedBodyType)
          lItem.Body = lItem.FReadBody = ConvertBody(lItem.Body);
        T lResult = lItem as T;
        if (lResult == null)
          throw new ServiceLocalException(string.Format("The item type returned by the service ({0}) isn't compatible with the requested item type ({1}).", lItem.GetType().Name, typeof(T).Name));
        return lResult;
      });
    }

    /// <summary>
    /// The conversion is rough. Text becomes HTML-encoded lines joined by &lt;br&gt;. HTML loses
    /// head, style and script blocks and then every tag, with br, /p and /div turned into line
    /// breaks. For example, "&lt;p&gt;Hi&lt;/p&gt;" gives "Hi\r\n", which trims to "Hi". A real
    /// server renders bodies by its own, fuller rules.
    /// </summary>
    static MessageBody ConvertBody(MessageBody ABody)
    {
      if (ABody.BodyType == BodyType.Text)
        return new MessageBody(BodyType.HTML, "<html><body>" + WebUtility.HtmlEncode(ABody.Text).Replace("\r\n", "<br>\r\n") + "</body></html>");
      string lText = Regex.Replace(ABody.Text, @"<(head|style|script)\b.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
      lText = Regex.Replace(lText, @"<br\s*/?>|</p>|</div>", "\r\n", RegexOptions.IgnoreCase);
      return new MessageBody(BodyType.Text, WebUtility.HtmlDecode(Regex.Replace(lText, "<[^>]*>", "")).Trim());
    }

    /// <summary>A copy of a stored item; "masterId~n" is occurrence n of a recurring master.</summary>
    static Item LoadItem(ExchangeService AService, string AId)
    {
      // For example, "AAMkAGx~3" splits at the last '~' into master "AAMkAGx" and occurrence 3.
      // Real EWS occurrence ids are opaque and carry no such suffix, and ids from NewId never
      // contain '~'.
      int lPos = AId.LastIndexOf('~');
      if (lPos > 0) return LoadOccurrence(AService, AId.Substring(0, lPos), AId.Substring(lPos + 1));
      Item lItem = DeepCopy(FindItem(AId).Data);
      lItem.FService = AService;
      Appointment lApp = lItem as Appointment;
      if (lApp != null && lApp.Recurrence != null)
      {
        List<DateTime> lStarts = lApp.Recurrence.Occurrences(lApp.Start.TimeOfDay);
        int lFirst = Enumerable.Range(1, lStarts.Count).FirstOrDefault(i => !lApp.FDeleted.Contains(i));
        lApp.FirstOccurrence = lFirst == 0 ? null : new OccurrenceInfo { ItemId = new ItemId(AId + "~" + lFirst) };
        lApp.ModifiedOccurrences = new OccurrenceInfoCollection();
        lApp.ModifiedOccurrences.FItems.AddRange(lApp.FExceptions.Values.Select(e => new OccurrenceInfo { ItemId = e.Id }));
        lApp.DeletedOccurrences = new DeletedOccurrenceInfoCollection();
        lApp.DeletedOccurrences.FItems.AddRange(lApp.FDeleted.Where(i => i <= lStarts.Count).Select(i => new DeletedOccurrenceInfo { OriginalStart = lStarts[i - 1] }));
      }
      return lItem;
    }

    static Item LoadOccurrence(ExchangeService AService, string AMasterId, string AIndex)
    {
      Appointment lMaster = FindItem(AMasterId).Data as Appointment;
      int lIndex;
      List<DateTime> lStarts = lMaster == null || lMaster.Recurrence == null ? new List<DateTime>() : lMaster.Recurrence.Occurrences(lMaster.Start.TimeOfDay);
      if (!int.TryParse(AIndex, out lIndex) || lIndex < 1 || lIndex > lStarts.Count)
        throw new ServiceResponseException(ServiceError.ErrorCalendarOccurrenceIndexIsOutOfRecurrenceRange, "Occurrence index is out of recurrence range.");
      if (lMaster.FDeleted.Contains(lIndex))
        throw new ServiceResponseException(ServiceError.ErrorCalendarOccurrenceIsDeletedFromRecurrence, "Occurrence with this index was previously deleted from the recurrence.");
      Appointment lResult;
      if (lMaster.FExceptions.TryGetValue(lIndex, out lResult))
        lResult = DeepCopy(lResult);
      else
      {
        lResult = DeepCopy(lMaster);
        lResult.Recurrence = null;
        lResult.FExceptions.Clear();
        lResult.FDeleted.Clear();
        lResult.AppointmentType = AppointmentType.Occurrence;
        lResult.FMasterId = AMasterId;
        lResult.FIndex = lIndex;
        lResult.Id = new ItemId(AMasterId + "~" + lIndex) { ChangeKey = lMaster.Id.ChangeKey };
        lResult.Start = lResult.OriginalStart = lStarts[lIndex - 1];
        lResult.End = lResult.Start + lMaster.Duration;
      }
      lResult.FService = AService;
      return lResult;
    }

    static IEnumerable<Item> FolderItems(ExchangeService AService, SrvFolder AFolder)
    {
      return AFolder.Items.Select(i => LoadItem(AService, i));
    }

    internal static FindItemsResults<Item> FindItems(ExchangeService AService, SrvFolder AFolder, SearchFilter AFilter, ViewBase AView)
    {
      List<Item> lFound = FolderItems(AService, AFolder).Where(i => AFilter == null || AFilter.Matches(i)).ToList();
      FindItemsResults<Item> lResults = new FindItemsResults<Item>(AView.Page(lFound));
      lResults.MoreAvailable = AView.Offset + lResults.Items.Count < lFound.Count;
      return lResults;
    }

    internal static string FindByEntryId(string AEntryId)
    {
      SrvItem lItem = FItems.Values.FirstOrDefault(i =>
      {
        byte[] lEntryId = (byte[])i.Data.FExtended[FEntryIdProp];
        return BitConverter.ToString(lEntryId).Replace("-", "") == AEntryId || Convert.ToBase64String(lEntryId) == AEntryId;
      });
      if (lItem == null) throw new ServiceResponseException(ServiceError.ErrorItemNotFound, "The specified object was not found in the store.");
      return lItem.Data.Id.UniqueId;
    }

    static readonly byte[] FCertificate = ReadCertificate();
    static byte[] ReadCertificate()
    {
      using (Stream lStream = typeof(ExchangeServer).Assembly.GetManifestResourceStream("server.cer"))
      using (MemoryStream lCopy = new MemoryStream()) { lStream.CopyTo(lCopy); return lCopy.ToArray(); }
    }

    /// <summary>Answers GetUserSettings for the domains of the server's mailboxes.</summary>
    internal static GetUserSettingsResponse Autodiscover(AutodiscoverService AService, string ASmtp, UserSettingName[] ANames)
    {
      lock (FMailboxes)
      {
        string lDomain = ASmtp.Substring(ASmtp.IndexOf('@') + 1);
        if (!ASmtp.Contains("@") || !FMailboxes.Keys.Any(k => k.EndsWith("@" + lDomain, StringComparison.OrdinalIgnoreCase)))
          throw new AutodiscoverLocalException("The Autodiscover service couldn't be located.");
        try { Authenticate(AService.Credentials); }
        catch (ServiceRequestException e) { throw new AutodiscoverLocalException(e.Message); }
        AService.Url = new Uri("https://autodiscover." + lDomain + "/autodiscover/autodiscover.svc");
        // the server shows its certificate (server.cer) to the process-wide check, as the TLS handshake does
        RemoteCertificateValidationCallback lCheck = ServicePointManager.ServerCertificateValidationCallback;
        // The handshake is only imitated. The callback gets the embedded server.cer with a null
        // chain and SslPolicyErrors.None, so a check that looks at chain status or policy errors
        // finds nothing to reject here.
        if (lCheck != null && !lCheck(WebRequest.Create(AService.Url), new X509Certificate2(FCertificate), null, SslPolicyErrors.None))
          throw new AutodiscoverLocalException("The remote certificate is invalid according to the validation procedure.");
        GetUserSettingsResponse lResponse = new GetUserSettingsResponse();
        SrvMailbox lBox;
        if (!FMailboxes.TryGetValue(ASmtp, out lBox))
        {
          lResponse.ErrorCode = AutodiscoverErrorCode.InvalidUser;
          lResponse.ErrorMessage = "Invalid user: '" + ASmtp + "'";
          return lResponse;
        }
        foreach (UserSettingName lName in ANames.Distinct())
        {
          object lValue = UserSetting(lBox, lName);
          if (lValue != null)
            lResponse.Settings[lName] = lValue;
          else
            lResponse.UserSettingErrors.Add(new UserSettingError { SettingName = lName.ToString(), ErrorCode = AutodiscoverErrorCode.SettingIsNotAvailable, ErrorMessage = "User setting '" + lName + "' is not available." });
        }
        return lResponse;
      }
    }

    /// <summary>
    /// Only the names in this switch are answered, with fixed values derived from EwsUrl, such as
    /// SMTP on port 587 with TLS and an /owa/ URL with Basic authentication. Every other name lands
    /// in UserSettingErrors as SettingIsNotAvailable, where a real server can answer many more.
    /// </summary>
    static object UserSetting(SrvMailbox ABox, UserSettingName AName)
    {
      Uri lEws = new Uri(EwsUrl);
      switch (AName)
      {
        case UserSettingName.UserDisplayName: return ABox.DisplayName;
        case UserSettingName.UserDN: return "/o=ExchangeServer/ou=Exchange Administrative Group/cn=Recipients/cn=" + ABox.Smtp.Split('@')[0];
        case UserSettingName.UserDeploymentId: return FDeploymentId.ToString();
        case UserSettingName.InternalMailboxServer:
        case UserSettingName.ExternalMailboxServer: return lEws.Host;
        case UserSettingName.ExternalMailboxServerRequiresSSL: return lEws.Scheme == Uri.UriSchemeHttps;
        case UserSettingName.InternalEwsUrl:
        case UserSettingName.ExternalEwsUrl: return EwsUrl;
        case UserSettingName.CasVersion: return GetServerInfo().ToString();
        case UserSettingName.InternalWebClientUrls:
        case UserSettingName.ExternalWebClientUrls:
          WebClientUrlCollection lUrls = new WebClientUrlCollection();
          lUrls.Urls.Add(new WebClientUrl { Url = lEws.GetLeftPart(UriPartial.Authority) + "/owa/", AuthenticationMethods = "Basic" });
          return lUrls;
        case UserSettingName.InternalSmtpConnections:
        case UserSettingName.ExternalSmtpConnections:
          ProtocolConnectionCollection lConnections = new ProtocolConnectionCollection();
          lConnections.Connections.Add(new ProtocolConnection { Hostname = lEws.Host, Port = 587, EncryptionMethod = "TLS" });
          return lConnections;
        default: return null;
      }
    }
  }

  internal class SrvMailbox
  {
    public string Smtp, DisplayName;
    public Dictionary<WellKnownFolderName, SrvFolder> WellKnown = new Dictionary<WellKnownFolderName, SrvFolder>();
    public OofSettings Oof = new OofSettings();
  }

  internal class SrvFolder
  {
    public string Id, DisplayName;
    public SrvMailbox Mailbox;
    public List<SrvFolder> Children = new List<SrvFolder>();
    public List<string> Items = new List<string>();
  }

  internal class SrvItem
  {
    public SrvFolder Folder;
    public Item Data;
  }
}
