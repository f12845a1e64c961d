// Stand-in for the EWS Managed API: the enumerations the plug-in uses. Where the plug-in casts
// or exchanges the numbers (MapiPropertyType, DayOfTheWeek, TaskStatus, Sensitivity, Importance,
// UserSettingName) they are the real API's numbers.
namespace Microsoft.Exchange.WebServices.Data
{
  public enum ExchangeVersion { Exchange2007_SP1, Exchange2010, Exchange2010_SP1, Exchange2010_SP2, Exchange2013 }
  public enum WellKnownFolderName { Calendar = 0, Contacts = 1, Inbox = 4, Notes = 6, Tasks = 9, PublicFoldersRoot = 11 }
  public enum BasePropertySet { IdOnly = 0, FirstClassProperties = 1 }
  public enum BodyType { HTML = 0, Text = 1 }
  public enum MapiPropertyType { Binary = 2, Boolean = 4, String = 25 }
  public enum DefaultExtendedPropertySet { PublicStrings = 3, Task = 8 }
  public enum DayOfTheWeek { Sunday = 0, Monday = 1, Tuesday = 2, Wednesday = 3, Thursday = 4, Friday = 5, Saturday = 6, Day = 7, Weekday = 8, WeekendDay = 9 }
  public enum DayOfTheWeekIndex { First = 0, Second = 1, Third = 2, Fourth = 3, Last = 4 }
  public enum Month { January = 1, February = 2, March = 3, April = 4, May = 5, June = 6, July = 7, August = 8, September = 9, October = 10, November = 11, December = 12 }
  public enum TaskStatus { NotStarted = 0, InProgress = 1, Completed = 2, WaitingOnOthers = 3, Deferred = 4 }
  public enum Sensitivity { Normal = 0, Private = 2 }
  public enum Importance { Low = 0, Normal = 1, High = 2 }
  public enum LegacyFreeBusyStatus { Free = 0, Tentative = 1, Busy = 2, OOF = 3 }
  public enum AppointmentType { Single = 0, Occurrence = 1, Exception = 2, RecurringMaster = 3 }
  public enum FileAsMapping { LastCommaFirst = 1 }
  public enum EmailAddressKey { EmailAddress1 = 0, EmailAddress2 = 1, EmailAddress3 = 2 }
  public enum PhoneNumberKey { BusinessFax = 1, BusinessPhone = 2, BusinessPhone2 = 3, HomePhone = 8, HomePhone2 = 9, MobilePhone = 11 }
  public enum PhysicalAddressKey { Business = 0 }
  public enum PhysicalAddressIndex { Business = 1 }
  public enum ConflictResolutionMode { AlwaysOverwrite = 2 }
  public enum DeleteMode { HardDelete = 0 }
  public enum SendInvitationsMode { SendToNone = 0 }
  public enum SendInvitationsOrCancellationsMode { SendToNone = 0 }
  public enum SendCancellationsMode { SendToNone = 0 }
  public enum LogicalOperator { And = 0 }
  public enum EventType { NewMail = 1, Deleted = 2, Modified = 3, Moved = 4, Created = 6 }
  public enum OofState { Disabled = 0, Enabled = 1, Scheduled = 2 }
  public enum OofExternalAudience { None = 0, Known = 1, All = 2 }
  public enum IdFormat { EwsId = 1, EntryId = 2 }
  public enum ServiceError
  {
    /// <summary>
    /// From 47 on, these members simply count up to 51, so only their names match the real
    /// ServiceError. The real enum lists many other errors between them and numbers them
    /// differently, so only comparisons by member, not by number, agree with it.
    /// </summary>
    ErrorCalendarOccurrenceIndexIsOutOfRecurrenceRange = 47, ErrorCalendarOccurrenceIsDeletedFromRecurrence,
    ErrorFolderNotFound, ErrorItemNotFound, ErrorNonExistentMailbox
  }
  [System.Flags]
  public enum TraceFlags : long { EwsRequest = 1, EwsResponse = 2, AutodiscoverRequest = 8, AutodiscoverResponse = 16, All = long.MaxValue }
}

namespace Microsoft.Exchange.WebServices.Autodiscover
{
  public enum AutodiscoverErrorCode { NoError = 0, InvalidUser = 3, SettingIsNotAvailable = 6 }
  public enum UserSettingName
  {
    UserDisplayName = 0, UserDN = 1, UserDeploymentId = 2, InternalMailboxServer = 3, InternalRpcClientServer = 4,
    InternalMailboxServerDN = 5, InternalEcpUrl = 6, InternalEcpVoicemailUrl = 7, InternalEcpEmailSubscriptionsUrl = 8,
    InternalEcpTextMessagingUrl = 9, InternalEcpDeliveryReportUrl = 10, InternalEwsUrl = 20, InternalOABUrl = 22,
    InternalUMUrl = 24, InternalWebClientUrls = 25, MailboxDN = 26, PublicFolderServer = 27, ActiveDirectoryServer = 28,
    ExternalMailboxServer = 29, ExternalMailboxServerRequiresSSL = 30, ExternalMailboxServerAuthenticationMethods = 31,
    EcpVoicemailUrlFragment = 32, EcpEmailSubscriptionsUrlFragment = 33, EcpTextMessagingUrlFragment = 34,
    EcpDeliveryReportUrlFragment = 35, ExternalEcpUrl = 44, ExternalEcpVoicemailUrl = 45,
    ExternalEcpEmailSubscriptionsUrl = 46, ExternalEcpTextMessagingUrl = 47, ExternalEcpDeliveryReportUrl = 48,
    ExternalEwsUrl = 58, ExternalOABUrl = 60, ExternalUMUrl = 62, ExternalWebClientUrls = 63,
    CrossOrganizationSharingEnabled = 64, AlternateMailboxes = 65, CasVersion = 66, EwsSupportedSchemas = 67,
    InternalPop3Connections = 68, ExternalPop3Connections = 69, InternalImap4Connections = 70,
    ExternalImap4Connections = 71, InternalSmtpConnections = 72, ExternalSmtpConnections = 73,
    MobileMailboxPolicy = 76, ExchangeRpcUrl = 87
  }
}
