/*
 * Declares the contract between a host application and a sync plugin: data-carrier interfaces for
 * appointments, attachments, contacts, mail, out-of-office settings, tasks and users, the
 * ITorsaRix service interface that moves them, and int-backed enums for status and result codes.
 * The host gets carriers from ITorsaRix's Create methods and passes them, usually with a user
 * object, into the Get, Add, Update and Delete calls. List reads are split into a start call and a
 * Next call that takes only a carrier, so the implementing object keeps cursor state between them.
 * Every member uses plain strings, ints, bools and DateTime so it can cross the Hydra plugin
 * boundary.
 */
namespace VALNENEX.TorsaRix {
    using System;
    using System.Windows.Forms;
    using VALNENEX.Tools;
    using Microsoft.Exchange.WebServices.Autodiscover;
    using Microsoft.Exchange.WebServices.Data;
    using System.Security.Authentication;
    using RemObjects.Hydra.CrossPlatform;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid identifies this interface across the Hydra/COM boundary, and such interfaces are
    /// laid out in declaration order, so changing the Guid or reordering members breaks binding
    /// with a host built against the old layout.
    /// </summary>
    [Guid("AE77A51B-C672-4361-B616-C1868D4C6BCC")]
    public interface IBMDSyncAppointmentObj : IHYCrossPlatformInterface {
        string UID { get; set; }
        string BMDID { get; set; }
        string ChangeKey { get; set; }
        DateTime Created { get; set; }
        DateTime Lastmodified { get; set; }
        string Subject { get; set; }
        bool TextAsHTML { get; set; }
        string Textdescription { get; set; }
        string Location { get; set; }
        int Duration { get; set; }
        /// <summary>
        /// Sensitivity, Importance, Busystatus, CalendarItemType and the Recurrence fields are
        /// typed int rather than as the TBMD enums below, so the compiler accepts any int. Casting
        /// maps by position: for example, (TBMDCalendarItemType)3 is citRecurringMaster.
        /// </summary>
        int Sensitivity { get; set; }
        int Importance { get; set; }
        int Busystatus { get; set; }
        DateTime StartDate { get; set; }
        /// <summary>
        /// Each DateTime endpoint is paired with a UTC id string and a UTC diff string. The
        /// interface fixes no format for either, so both sides must agree on it.
        /// </summary>
        string StartDateUTCID { get; set; }
        string StartDateUTCDiff { get; set; }
        DateTime EndDate { get; set; }
        string EndDateUTCID { get; set; }
        string EndDateUTCDiff { get; set; }
        DateTime OriginalStart { get; set; }
        bool AllDayEvent { get; set; }
        bool IsReminderSet { get; set; }
        /// <summary>
        /// DateTime is a value type, so ReminderDate, OriginalStart and the recurrence dates can
        /// never be null. An unset value has to be expressed by some DateTime both sides agree on.
        /// </summary>
        DateTime ReminderDate { get; set; }
        int CalendarItemType { get; set; }
        int RecurrenceType { get; set; }
        int RecurrenceInterval { get; set; }
        /// <summary>
        /// RecurrenceDaysOfWeek is a string, while the singular RecurrenceDayOfWeek is an int. The
        /// interface does not fix how several days are written into the string.
        /// </summary>
        string RecurrenceDaysOfWeek { get; set; }
        int RecurrenceDayOfWeekIndex { get; set; }
        int RecurrenceDayOfWeek { get; set; }
        int RecurrenceDayOfMonth { get; set; }
        int RecurrenceMonth { get; set; }
        int RecurrenceDuration { get; set; }
        DateTime RecurrenceDurationStartDate { get; set; }
        DateTime RecurrenceDurationEndDate { get; set; }
        int RecurrenceModifiedType { get; set; }
        int RecurrenceDurationNumberOfOccurrences { get; set; }
        bool HasAttachment { get; set; }
        void Assign(IBMDSyncAppointmentObj ASourceAppointmentObj);
    }

    [Guid("752EF021-18A9-4ECA-8B9C-035B0DAAD442")]
    public interface IBMDSyncAttachmentObj : IHYCrossPlatformInterface {
        string ID { get; set; }
        string Name { get; set; }
        string FileName { get; set; }
        string ContentType { get; set; }
        string ContentID { get; set; }
        bool IsInLine { get; set; }
        void Assign(IBMDSyncAttachmentObj ASourceAttachmentObj);
    }

    [Guid("FFDF5011-0428-4A36-9D94-95080C173106")]
    public interface IBMDSyncContactObj : RemObjects.Hydra.CrossPlatform.IHYCrossPlatformInterface {

        string UID { get; set; }
        string BMDID { get; set; }
        string ChangeKey { get; set; }
        DateTime Created { get; set; }
        DateTime Lastmodified { get; set; }
        bool TextAsHTML { get; set; }
        bool IsReadOnly { get; set; }

        /// <summary>
        /// Typed as a string rather than a TBMDContactUpdateField, so the interface does not fix
        /// how fields are listed in it.
        /// </summary>
        string UpdateFields { get; set; }

        string Titel { get; set; }
        string Vorname { get; set; }
        string Vorname2 { get; set; }
        string Nachname { get; set; }
        string Namenzusatz { get; set; }
        string Name_gesamt { get; set; }
        string Firma { get; set; }
        string Position { get; set; }
        string Saveas { get; set; }
        string Email { get; set; }
        string Email2 { get; set; }
        string Email3 { get; set; }
        string Homepage { get; set; }
        string Telefonnummer { get; set; }
        string Telefonnummer2 { get; set; }
        string Privatnummer { get; set; }
        string Privatnummer2 { get; set; }
        string Faxnummer { get; set; }
        string Handynummer { get; set; }
        string Strasse { get; set; }
        string Stadt { get; set; }
        string Bundesland { get; set; }
        string Land { get; set; }
        string Plz { get; set; }
        string Adresse_gesamt { get; set; }
        int Standardadresse { get; set; }
        string Notiz { get; set; }
        /// <summary>
        /// Geburtstag is a non-nullable DateTime, so a contact without a birthday still carries
        /// some DateTime value.
        /// </summary>
        DateTime Geburtstag { get; set; }
        string Addressbuch { get; set; }

        bool HasAttachment { get; set; }

        void Assign(IBMDSyncContactObj ASourceContactObj);
    }

    [Guid("42485DFA-BA10-4344-AEDE-AC4097D8BA24")]
    public interface IBMDSyncMailObj : RemObjects.Hydra.CrossPlatform.IHYCrossPlatformInterface {

        string UID { get; set; }
        string BMDID { get; set; }
        string ChangeKey { get; set; }
        DateTime Created { get; set; }
        DateTime Lastmodified { get; set; }
        bool TextAsHTML { get; set; }
        string MailFrom { get; set; }
        string MailTo { get; set; }
        string CC { get; set; }
        string BCC { get; set; }
        string Subject { get; set; }
        string MailText { get; set; }
        bool HasAttachment { get; set; }
        string ReplyFlag { get; set; }

        void Assign(IBMDSyncMailObj ASourceMailObj);
    }

    /// <summary>
    /// Unlike the other carriers, it has no Assign method and no UID or ChangeKey. It appears only
    /// in GetOOFSettings, SetOOFSettings and CreateOOFObj.
    /// </summary>
    [Guid("21972A36-D79A-4A59-A73E-0183FF21F39D")]
    public interface IBMDSyncOOFObj : RemObjects.Hydra.CrossPlatform.IHYCrossPlatformInterface {

        bool IsActive { get; set; }
        bool IsScheduled { get; set; }
        DateTime StartDate { get; set; }
        DateTime EndDate { get; set; }
        string InternalText { get; set; }
        bool IsExternalActive { get; set; }
        bool ExternalOnlyKnown { get; set; }
        string ExternalText { get; set; }
    }

    /// <summary>
    /// Members number from 0 in declaration order: ufAll is 0, ufTitel is 1 and ufAddressbuch is
    /// 27. Inserting a member shifts every later value. Name_gesamt and Adresse_gesamt have no
    /// member here.
    /// </summary>
    public enum TBMDContactUpdateField : int {
        ufAll,
        ufTitel,
        ufVorname,
        ufVorname2,
        ufNachname,
        ufNamenzusatz,
        ufFirma,
        ufPosition,
        ufSaveas,
        ufEmail,
        ufEmail2,
        ufEmail3,
        ufHomepage,
        ufTelefonnummer,
        ufTelefonnummer2,
        ufPrivatnummer,
        ufPrivatnummer2,
        ufFaxnummer,
        ufHandynummer,
        ufStrasse,
        ufStadt,
        ufBundesland,
        ufLand,
        ufPlz,
        ufStandardadresse,
        ufNotiz,
        ufGeburtstag,
        ufAddressbuch
    }

    [Guid("D67D199B-A0B4-4CBD-BFAC-A45FC016E9BE")]
    public interface ITorsaRix : IHYCrossPlatformInterface {

        int Version();
        /// <summary>
        /// LastError and LastErrorText take no arguments, so they report state held by the
        /// implementing object rather than anything passed in.
        /// </summary>
        int LastError();
        string LastErrorText();
        /// <summary>
        /// InitPlugin takes no user object, so the service URL, credential and lookup switches,
        /// attachment directory and log file name configure the instance itself for later calls.
        /// </summary>
        int InitPlugin(string AServiceUrl, bool ADefaultWinCredentials, bool AEnableScpLookup,
            bool APreAuthenticate, bool AUseMailbox, string AAttachmentDir, string ALogFileName, string ADBUser, int AServerVersionNo);

        /// <summary>
        /// Besides the int result, two values come back through ref parameters. C# requires the
        /// caller's variables to be definitely assigned before the call.
        /// </summary>
        int GetServerVersions(IBMDSyncUserObj AUserObj, ref int AExchangeRequestVersionNo, ref string AComSysVersionString);

        /// <summary>
        /// These strings are ref, not out, so the callee may read what the caller put in them as
        /// well as overwrite them. For example, a preset AAutodiscoverUrl is visible to the
        /// implementation.
        /// </summary>
        int DoAutodiscoverService(IBMDSyncUserObj AUserObj, string AMailAddress,
            bool ADefaultWinCredentialsbool, bool AEnableScpLookup, bool APreAuthenticate, ref string AAutodiscoverUrl,
            ref string AServerUrl, ref string AServerVersionNo, 
            ref string AAutodiscoverResults, ref string AAutodiscoverInfo,
            ref string AAutodiscoverCertificates, ref string AAutodiscoverTracing);

        /// <summary>
        /// AByKey is a plain int. If a TBMDSyncKeyType is passed, ktUID is 0, ktBMDID is 1 and
        /// ktAll is 2.
        /// </summary>
        int GetAppointment(IBMDSyncUserObj AUserObj, IBMDSyncAppointmentObj AAppointmentObj, int AByKey);
        int AddAppointment(IBMDSyncUserObj AUserObj, IBMDSyncAppointmentObj AAppointmentObj);
        /// <summary>
        /// AUpdateType is a plain int. If a TBMDUpdateType is passed, utAll is 0 and utBMDIDOnly is
        /// 1.
        /// </summary>
        int UpdateAppointment(IBMDSyncUserObj AUserObj, IBMDSyncAppointmentObj AAppointmentObj, int AUpdateType);
        int DeleteAppointment(IBMDSyncUserObj AUserObj, IBMDSyncAppointmentObj AAppointmentObj);
        int CheckAppointmentsWithBMDID(IBMDSyncUserObj AUserObj, string ABMDID);
        int GetAppointmentList(IBMDSyncUserObj AUserObj, DateTime AStartDate, DateTime AToDate, int ACount);
        /// <summary>
        /// Takes only the carrier to fill, so the list it walks must be kept by the implementing
        /// object from the preceding list call. GetAppointmentRMOListNext has the same shape.
        /// </summary>
        int GetAppointmentListNext(IBMDSyncAppointmentObj AAppointmentObj);
        int GetAppointmentRMOListNext(IBMDSyncAppointmentObj AAppointmentRMOObj);

        int GetTask(IBMDSyncUserObj AUserObj, IBMDSyncTaskObj ATaskObj, int AByKey);
        int AddTask(IBMDSyncUserObj AUserObj, IBMDSyncTaskObj ATaskObj);
        int UpdateTask(IBMDSyncUserObj AUserObj, IBMDSyncTaskObj ATaskObj, int AUpdateType);
        int DeleteTask(IBMDSyncUserObj AUserObj, IBMDSyncTaskObj ATaskObj);
        int CheckTasksWithBMDID(IBMDSyncUserObj AUserObj, string ABMDID);
        int GetTaskList(IBMDSyncUserObj AUserObj, bool AOnlyNotComplete, int ACount);
        /// <summary>
        /// As with appointments, the Next call carries no user or filter, so it depends on state
        /// left by GetTaskList on the same object.
        /// </summary>
        int GetTaskListNext(IBMDSyncTaskObj ATaskObj);

        int GetContact(IBMDSyncUserObj AUserObj, IBMDSyncContactObj AContactObj);
        int AddContact(IBMDSyncUserObj AUserObj, IBMDSyncContactObj AContactObj);
        int UpdateContact(IBMDSyncUserObj AUserObj, IBMDSyncContactObj AContactObj);
        int DeleteContact(IBMDSyncUserObj AUserObj, IBMDSyncContactObj AContactObj);
        int GetContactList(IBMDSyncUserObj AUserObj, int ACount);
        /// <summary>
        /// Depends on the list state left by GetContactList, since it receives nothing but the
        /// carrier.
        /// </summary>
        int GetContactListNext(IBMDSyncContactObj AContactObj);

        int GetMail(IBMDSyncUserObj AUserObj, IBMDSyncMailObj AMailObj);
        int GetMailList(IBMDSyncUserObj AUserObj, DateTime AStartDate, int ACount);
        int GetMailListNext(IBMDSyncMailObj AMailObj);
        int UpdateMailReplyFlag(IBMDSyncUserObj AUserObj, IBMDSyncMailObj AMailObj);
        /// <summary>
        /// No start call of its own is declared for attachments. Whatever list this walks must
        /// already exist on the implementing object when it is called.
        /// </summary>
        int GetAttachmentListNext(IBMDSyncAttachmentObj AAttachmentObj);
        int SaveAttachmentToFile(IBMDSyncUserObj AUserObj, IBMDSyncMailObj AMailObj);
        /// <summary>
        /// Takes no user or mail object, only the attachment and a first-item flag. Anything it
        /// adds to is held by the implementing object across calls, and the flag lets a caller mark
        /// where a new run begins.
        /// </summary>
        int AddAttachment(IBMDSyncAttachmentObj AAttachmentObj, bool AIsFirstItem);

        /// <summary>
        /// ASubscribeID is ref, so the subscription id comes back in the caller's variable
        /// alongside the int result.
        /// </summary>
        int SubscribeEvent(IBMDSyncUserObj AUserObj, string AEventServer, int AEventPort, int AData, int AStatusFrequency, ref string ASubscribeID);

        int GetOOFSettings(IBMDSyncUserObj AUserObj, IBMDSyncOOFObj AOOFObj);
        int SetOOFSettings(IBMDSyncUserObj AUserObj, IBMDSyncOOFObj AOOFObj);

        /// <summary>
        /// Unlike the carrier-based lists, these folder calls return their whole result in one ref
        /// string, whose layout the interface does not fix.
        /// </summary>
        int GetMailListFromFolder(IBMDSyncUserObj AUserObj, string AFolder, DateTime AStartDate, ref string AMailList);
        int GetMailParamFromFolderByID(IBMDSyncUserObj AUserObj, string AFolder, string AMailID, ref string AParamList);
        int ChangeMailSubject(IBMDSyncUserObj AUserObj, string AFolder, string AMailID, string ANewSubject);

        /// <summary>
        /// Returns a bool where every other operation returns an int. AMessageType is an int and is
        /// not tied by type to TBMDLogMessageType or TBMDLogType.
        /// </summary>
        bool WriteToLogFile(string AText, int AMessageType);

        int CheckUserFolderName(IBMDSyncUserObj AUserObj, int AFolderType);
        /// <summary>
        /// The interfaces declare no constructors, so the host obtains every carrier from these
        /// factories, and the objects it passes back in are the plugin's own implementations.
        /// </summary>
        IBMDSyncUserObj CreateUserObj();
        IBMDSyncAppointmentObj CreateAppointmentObj();
        IBMDSyncTaskObj CreateTaskObj();
        IBMDSyncContactObj CreateContactObj();
        IBMDSyncMailObj CreateMailObj();
        IBMDSyncAttachmentObj CreateAttachmentObj();
        IBMDSyncOOFObj CreateOOFObj();

    }

    [Guid("45D2DD46-EAF9-49B5-A2EE-5A886F0FDAED")]
    public interface IBMDSyncTaskObj : RemObjects.Hydra.CrossPlatform.IHYCrossPlatformInterface {
        string UID { get; set; }
        string BMDID { get; set; }
        string ChangeKey { get; set; }
        DateTime Created { get; set; }
        DateTime Lastmodified { get; set; }
        string Subject { get; set; }
        bool TextAsHTML { get; set; }
        string Textdescription { get; set; }
        string Companies { get; set; }
        DateTime StartDate { get; set; }
        DateTime DueDate { get; set; }
        /// <summary>
        /// CompleteDate, DueDate and ReminderDate are non-nullable, so an open task still carries
        /// some DateTime in them.
        /// </summary>
        DateTime CompleteDate { get; set; }
        bool IsReminderSet { get; set; }
        DateTime ReminderDate { get; set; }
        int Sensitivity { get; set; }
        int Importance { get; set; }
        int Taskstatus { get; set; }
        bool HasAttachment { get; set; }

        void Assign(IBMDSyncTaskObj ASourceTaskObj);
    }

    /// <summary>
    /// Most ITorsaRix operations take this object as their first argument. Credentials and the
    /// per-kind folder names therefore travel with each call instead of being fixed by InitPlugin.
    /// </summary>
    [Guid("AE8156E0-DBFC-4B91-919B-D7E6059ED24B")]
    public interface IBMDSyncUserObj : RemObjects.Hydra.CrossPlatform.IHYCrossPlatformInterface {

        string Dom { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        string MailBox { get; set; }
        string MailAddress { get; set; }
        string ProfileID { get; set; }
        string AppFolder { get; set; }
        string TaskFolder { get; set; }
        string ContactFolder { get; set; }
        string MailFolder { get; set; }
        string NoteFolder { get; set; }

    }

    /// <summary>
    /// Values run from bsFree = 0 to the last member = 3.
    /// </summary>
    public enum TBMDBusyStatus : int {
        bsFree,
        bsTentative,
        bsBusy,
        bsOutOfOffic
    }

    public enum TBMDCalendarItemType : int {
        citSingle,
        citOccurrence,
        citException,
        citRecurringMaster
    }

    /// <summary>
    /// Numbering differs from System.DayOfWeek. Two group values come first, so dowSunday is 2
    /// where DayOfWeek.Sunday is 0, dowSaturday is 8, and dowWeekendday is 9.
    /// </summary>
    public enum TBMDDayOfWeek : int {
        dowAnyDay,
        dowWeekDay,
        dowSunday,
        dowMonday,
        dowTuesday,
        dowWednesday,
        dowThursday,
        dowFriday,
        dowSaturday,
        dowWeekendday
    }

    /// <summary>
    /// dowiFirst is 0 and dowiLast is 4, so the fourth and the last occurrence are distinct values.
    /// </summary>
    public enum TBMDDayOfWeekIndex : int {
        dowiFirst,
        dowiSecond,
        dowiThird,
        dowiFourth,
        dowiLast
    }

    public enum TBMDEncodeType : int {
        cp_ascii,
        cp_Win1252,
        cp_utf7,
        cp_utf8,
        cp_utf32,
        cp_unicode,
        cp_iso8859_1
    } 

    public enum TBMDEWSFieldType : int {
        eftField,
        eftID,
        eftCustom
    }

    public enum TBMDImportanceType : int {
        itLow,
        itNormal,
        itHigh
    }

    public enum TBMDLogType : int {
        ltAll,
        ltError,
        ltDebug
    }

    /// <summary>
    /// Plain int values from 0 (csExchange) to 3 (csEWS); a stored number keeps its meaning only
    /// while this order holds.
    /// </summary>
    public enum TBMDComSystem : int
    {
        csExchange,
        csGroupwise,
        csLotusNotes,
        csEWS
    }

    public enum TBMDMergeAction : int {
        maNone,
        maUpdate,
        maDelete,
        maNew
    }

    public enum TBMDMergeData : int {
        mdAppointment,
        mdTask,
        mdMailReply,
        mdContact,
        mdNotiz
    }

    /// <summary>
    /// mmOk is 0, so a zero int means success. mmNone is the last member, at 18, and is not zero.
    /// </summary>
    public enum TBMDMergeResult : int
    {
        mmOk,
        mmAbstractError,
        mmIntError,
        mmKeyError,
        mmRequestError,
        mmConnectionError,
        mmNoProfile,
        mmNotEnabled,
        mmNoXML,
        mmLoadXMLError,
        mmFillError,
        mmNoAppointmentSync,
        mmNoTaskSync,
        mmNoContactSync,
        mmNoMailReply,
        mmSyncDataError,
        mmKeyWriteError,
        mmNTCSDataNotFound,
        mmNone
    }

    /// <summary>
    /// Zero-based: mojJanuary is 0 and mojDecember is 11, while DateTime.Month runs from 1 to 12.
    /// Converting DateTime.Month 3 to a member therefore needs 3 − 1 = 2, which is mojMarch.
    /// </summary>
    public enum TBMDMonthOfYear : int {
        mojJanuary,
        mojFebruary,
        mojMarch,
        mojApril,
        mojMay,
        mojJune,
        mojJuly,
        mojAugust,
        mojSeptember,
        mojOctober,
        mojNovember,
        mojDecember
    }

    /// <summary>
    /// rdtNoEndRecurrence is 0, rdtEndDateRecurrence is 1 and rdtNumberedRecurrence is 2.
    /// </summary>
    public enum TBMDRecurrenceDurationType : int {
        rdtNoEndRecurrence,
        rdtEndDateRecurrence,
        rdtNumberedRecurrence
    }

    public enum TBMDRecurrenceModifiedType : int
    {
        rmtModified,
        rmtDeleted
    }

    public enum TBMDRecurrenceType : int {
        rctDailyRecurrence,
        rctWeeklyRecurrence,
        rctAbsoluteMonthlyRecurrence,
        rctRelativeMonthlyRecurrence,
        rctAbsoluteYearlyRecurrence,
        rctRelativeYearlyRecurrence
    }

    public enum TBMDResponseType : int {
        rtNone,
        rtHTML,
        rtXML
    }

    public enum TBMDSensitivityType : int {
        stNone,
        stPublic,
        stPrivate,
        stCovered,
        stPersonal,
        stConfidential
    }

    public enum TBMDServiceAction : int
    {
        saNone,
        saStartService,
        saStopService,
        saStartMerge,
        saWriteDB,
        saUpdateProfiles,
        saLogIn,
        saSyncData,
        saConfirmEvents
    }

    /// <summary>
    /// sdTrue is 0 and sdFalse is 1. Reading the int as a C-style boolean, where nonzero means
    /// true, gives the opposite of the member names.
    /// </summary>
    public enum TBMDSyncDBResult : int {
        sdTrue,
        sdFalse,
        sdRetry
    }

    public enum TBMDSyncKeyType : int
    {
        ktUID,
        ktBMDID,
        ktAll
    }

    /// <summary>
    /// srOk is 0, srError is 1 and srNotFound is 2, so a nonzero value is not always an error.
    /// </summary>
    public enum TBMDSyncResult : int
    {
        srOk,
        srError,
        srNotFound
    }

    /// <summary>
    /// Unlike the other result enums, success is not zero here: ssNone is 0 and ssOK is 1.
    /// </summary>
    public enum TBMDSyncServiceStatus : int
    {
        ssNone,
        ssOK,
        ssNoIniFile,
        ssNotActivated,
        ssStopped,
        ssNoEventParams,
        ssNoDBParams,
        ssNotEnabled,
        ssNoAssigned,
        ssIntError,
        ssCreateSyncMgrError,
        ssCreateEventMgrError,
        ssNoServerParams
    }

    /// <summary>
    /// utrOk is 0. Every nonzero value names a reason the user test did not pass, up to
    /// utrLoadIFBueroError at 8.
    /// </summary>
    public enum TBMDSyncUserTestResult : int
    {
        utrOk,
        utrSyncNotActive,
        utrUserLocked,
        utrInvalidStartDate,
        utrInvalidEndDate,
        utrUserIsActual,
        utrLoadError,
        utrIntError,
        utrLoadIFBueroError
    }

    /// <summary>
    /// tsComplete is 2, so values above it (tsWait 3, tsReturn 4) do not mean further progress in
    /// numeric order.
    /// </summary>
    public enum TBMDTaskStatus : int {
        tsNotStarted,
        tsInWork,
        tsComplete,
        tsWait,
        tsReturn
    }

    public enum TBMDUpdateType : int
    {
        utAll,
        utBMDIDOnly
    }
}

namespace VALNENEX.Tools {
    /// <summary>
    /// TBMDLogMessageType is declared in VALNENEX.Tools, which the file above imports. mtError is 2
    /// here, whereas ltError in TBMDLogType is 1, so the two error values do not share a number.
    /// </summary>
    public enum TBMDLogMessageType : int {
        mtInformation,
        mtWarning,
        mtError
    }
}
