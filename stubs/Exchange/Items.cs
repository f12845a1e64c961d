// Stand-in for the EWS Managed API: the items (Appointment, Task, Contact, EmailMessage) and
// folders. Bind/Save/Update/Delete/Find go to the in-process server (ExchangeServer.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
  [Serializable]
  public abstract class ServiceObject
  {
    [NonSerialized] internal ExchangeService FService;
    internal Dictionary<ExtendedPropertyDefinition, object> FExtended = new Dictionary<ExtendedPropertyDefinition, object>();

    public bool TryGetProperty(PropertyDefinitionBase APropertyDefinition, out object AValue)
    {
      AValue = null;
      PropertyDefinition lFirstClass = APropertyDefinition as PropertyDefinition;
      if (APropertyDefinition is ExtendedPropertyDefinition)
        FExtended.TryGetValue((ExtendedPropertyDefinition)APropertyDefinition, out AValue);
      else if (lFirstClass != null && lFirstClass.FGetter != null)
        AValue = lFirstClass.FGetter(this);
      return AValue != null;
    }
  }

  [Serializable]
  public class Item : ServiceObject
  {
    internal Item(ExchangeService AService) { FService = AService; Importance = Importance.Normal; }

    public ItemId Id { get; internal set; }
    public string Subject { get; set; }
    public MessageBody Body { get; set; }
    [NonSerialized] internal MessageBody FReadBody;
    public Importance Importance { get; set; }
    public Sensitivity Sensitivity { get; set; }
    public bool IsReminderSet { get; set; }
    public DateTime ReminderDueBy { get; set; }
    public int ReminderMinutesBeforeStart { get; set; }
    public DateTime DateTimeCreated { get; internal set; }
    public DateTime DateTimeReceived { get; internal set; }
    public DateTime LastModifiedTime { get; internal set; }
    public MimeContent MimeContent { get; internal set; }
    readonly AttachmentCollection FAttachments = new AttachmentCollection();
    public AttachmentCollection Attachments { get { return FAttachments; } }

    public void SetExtendedProperty(ExtendedPropertyDefinition AExtendedPropertyDefinition, object AValue) { FExtended[AExtendedPropertyDefinition] = AValue; }
    public bool RemoveExtendedProperty(ExtendedPropertyDefinition AExtendedPropertyDefinition) { return FExtended.Remove(AExtendedPropertyDefinition); }
    public void Save(FolderId AParentFolderId) { ExchangeServer.SaveItem(this, AParentFolderId); }
    /// <summary>
    /// Update ignores the conflict resolution mode and always hands the item to the in-process
    /// server, unlike EWS, where AutoResolve, AlwaysOverwrite and NeverOverwrite decide how a
    /// changed item is written back.
    /// </summary>
    public void Update(ConflictResolutionMode AConflictResolutionMode) { ExchangeServer.UpdateItem(this); }
    /// <summary>
    /// The delete mode is ignored: every call simply removes the item from the in-process server,
    /// whereas EWS distinguishes HardDelete, SoftDelete and MoveToDeletedItems.
    /// </summary>
    public void Delete(DeleteMode ADeleteMode) { ExchangeServer.DeleteItem(this); }
    public static Item Bind(ExchangeService AService, ItemId AId) { return Bind(AService, AId, null); }
    public static Item Bind(ExchangeService AService, ItemId AId, PropertySet APropertySet) { return ExchangeServer.BindItem<Item>(AService, AId, APropertySet); }
  }

  [Serializable]
  public class Appointment : Item
  {
    internal SortedDictionary<int, Appointment> FExceptions = new SortedDictionary<int, Appointment>();
    internal SortedSet<int> FDeleted = new SortedSet<int>();
    internal string FMasterId;
    internal int FIndex;

    public Appointment(ExchangeService AService) : base(AService) { LegacyFreeBusyStatus = LegacyFreeBusyStatus.Busy; ReminderMinutesBeforeStart = 15; }
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
    public TimeSpan Duration { get { return End - Start; } }
    public TimeZoneInfo StartTimeZone { get; set; }
    public TimeZoneInfo EndTimeZone { get; set; }
    public bool IsAllDayEvent { get; set; }
    public string Location { get; set; }
    public LegacyFreeBusyStatus LegacyFreeBusyStatus { get; set; }
    public Recurrence Recurrence { get; set; }
    public AppointmentType AppointmentType { get; internal set; }
    public EmailAddress Organizer { get; internal set; }
    readonly AttendeeCollection FRequired = new AttendeeCollection(), FOptional = new AttendeeCollection();
    public AttendeeCollection RequiredAttendees { get { return FRequired; } }
    public AttendeeCollection OptionalAttendees { get { return FOptional; } }
    /// <summary>
    /// In this stub IsMeeting is computed from the attendee counts, so an appointment with any
    /// required or optional attendee counts as a meeting; in EWS it is a read-only property
    /// reported by the server.
    /// </summary>
    public bool IsMeeting { get { return FRequired.Count + FOptional.Count > 0; } }
    public DateTime OriginalStart { get; internal set; }
    public OccurrenceInfo FirstOccurrence { get; internal set; }
    public OccurrenceInfoCollection ModifiedOccurrences { get; internal set; }
    public DeletedOccurrenceInfoCollection DeletedOccurrences { get; internal set; }

    /// <summary>
    /// These overloads drop the invitation and cancellation modes and delegate to the plain Item
    /// methods, so no meeting requests or cancellations are ever sent, unlike EWS, which sends them
    /// according to the mode.
    /// </summary>
    public void Save(FolderId ADestinationFolderId, SendInvitationsMode ASendInvitationsMode) { Save(ADestinationFolderId); }
    public void Update(ConflictResolutionMode AConflictResolutionMode, SendInvitationsOrCancellationsMode AMode) { Update(AConflictResolutionMode); }
    public void Delete(DeleteMode ADeleteMode, SendCancellationsMode AMode) { Delete(ADeleteMode); }
    public static new Appointment Bind(ExchangeService AService, ItemId AId) { return Bind(AService, AId, null); }
    public static new Appointment Bind(ExchangeService AService, ItemId AId, PropertySet APropertySet) { return ExchangeServer.BindItem<Appointment>(AService, AId, APropertySet); }
    /// <summary>Binds occurrence AIndex (1-based) of a recurring master.</summary>
    public static Appointment BindToOccurrence(ExchangeService AService, ItemId ARecurringMasterId, int AIndex)
    {
      return ExchangeServer.BindItem<Appointment>(AService, new ItemId(ARecurringMasterId.UniqueId + "~" + AIndex), null);
    }
  }

  [Serializable]
  public class Task : Item
  {
    public Task(ExchangeService AService) : base(AService) { }
    public DateTime? StartDate { get; set; }
    public DateTime? DueDate { get; set; }
    public DateTime? CompleteDate { get; set; }
    public TaskStatus Status { get; set; }
    readonly StringList FCompanies = new StringList();
    public StringList Companies { get { return FCompanies; } }
    public static new Task Bind(ExchangeService AService, ItemId AId, PropertySet APropertySet) { return ExchangeServer.BindItem<Task>(AService, AId, APropertySet); }
  }

  [Serializable]
  public class Contact : Item
  {
    public Contact(ExchangeService AService) : base(AService) { }
    public string GivenName { get; set; }
    public string MiddleName { get; set; }
    public string Surname { get; set; }
    public string Generation { get; set; }
    public string CompanyName { get; set; }
    public string JobTitle { get; set; }
    public string BusinessHomePage { get; set; }
    public DateTime? Birthday { get; set; }
    public FileAsMapping FileAsMapping { get; set; }
    public PhysicalAddressIndex? PostalAddressIndex { get; set; }
    public string FileAs { get; internal set; }
    public CompleteName CompleteName { get; internal set; }
    readonly EmailAddressDictionary FEmails = new EmailAddressDictionary();
    readonly PhoneNumberDictionary FPhones = new PhoneNumberDictionary();
    readonly PhysicalAddressDictionary FAddresses = new PhysicalAddressDictionary();
    public EmailAddressDictionary EmailAddresses { get { return FEmails; } }
    public PhoneNumberDictionary PhoneNumbers { get { return FPhones; } }
    public PhysicalAddressDictionary PhysicalAddresses { get { return FAddresses; } }
    public static new Contact Bind(ExchangeService AService, ItemId AId, PropertySet APropertySet) { return ExchangeServer.BindItem<Contact>(AService, AId, APropertySet); }
  }

  [Serializable]
  public class EmailMessage : Item
  {
    public EmailMessage(ExchangeService AService) : base(AService) { }
    public EmailAddress From { get; internal set; }
    public EmailAddress Sender { get; internal set; }
    readonly EmailAddressCollection FTo = new EmailAddressCollection(), FCc = new EmailAddressCollection(), FBcc = new EmailAddressCollection();
    public EmailAddressCollection ToRecipients { get { return FTo; } }
    public EmailAddressCollection CcRecipients { get { return FCc; } }
    public EmailAddressCollection BccRecipients { get { return FBcc; } }
    public static new EmailMessage Bind(ExchangeService AService, ItemId AId, PropertySet APropertySet) { return ExchangeServer.BindItem<EmailMessage>(AService, AId, APropertySet); }
  }

  public class Folder : ServiceObject
  {
    internal Folder(ExchangeService AService, SrvFolder AFolder) { FService = AService; Id = new FolderId(AFolder.Id); DisplayName = AFolder.DisplayName; }
    public FolderId Id { get; private set; }
    public string DisplayName { get; private set; }

    public static Folder Bind(ExchangeService AService, FolderId AId)
    {
      return AService.Call("GetFolder", AId.ToString(), u => new Folder(AService, ExchangeServer.ResolveFolder(u, AId)));
    }
    public void Load()
    {
      DisplayName = FService.Call("GetFolder", Id.ToString(), u => ExchangeServer.ResolveFolder(u, Id).DisplayName);
    }
    public FindFoldersResults FindFolders(FolderView AView)
    {
      return FService.Call("FindFolder", Id.ToString(), u => new FindFoldersResults(AView.Page(ExchangeServer.ResolveFolder(u, Id).Children).Select(f => new Folder(FService, f))));
    }
    public FindItemsResults<Item> FindItems(ItemView AView) { return FService.FindItems(Id, AView); }
  }
}
