/*
 * Carrier for one appointment handed between host and plugin: plain properties backed by fields,
 * strings start empty, dates at DateTime.MinValue (the code's "unset"). Assign copies every property.
 */
namespace VALNENEX.TorsaRix {
    using System;
    using RemObjects.Hydra.CrossPlatform;

    /// <summary>
    /// Callers reach this object through IBMDSyncAppointmentObj. A property added to that interface
    /// needs three things here: a field, a property and a line in Assign. Without the property the
    /// class stops compiling. Without the Assign line, copies silently keep this object's old value
    /// for it.
    /// </summary>
    public class VALNENEXSyncAppointmentObj : IBMDSyncAppointmentObj, IHYCrossPlatformInterface {
        /// <summary>
        /// These six strings and the five on the next line are exactly the eleven the constructor
        /// sets to string.Empty. A string field added later and left out of the constructor starts
        /// as null instead.
        /// </summary>
        private string FUID, FBMDID, FChangeKey, FSubject, FTextdescription, FLocation;
        /// <summary>
        /// The UTCID and UTCDiff strings are held as opaque text beside StartDate and EndDate.
        /// Nothing in this class parses them or checks that they agree with the DateTime values,
        /// which carry no offset of their own.
        /// </summary>
        private string FStartDateUTCID, FStartDateUTCDiff, FEndDateUTCID, FEndDateUTCDiff, FRecurrenceDaysOfWeek;
        /// <summary>
        /// DateTime is a value type, so these fields can never be null. The constructor does not
        /// touch them, so each starts as default(DateTime), which equals DateTime.MinValue with
        /// Kind Unspecified.
        /// </summary>
        private DateTime FCreated, FLastmodified, FStartDate, FEndDate, FOriginalStart, FReminderDate;
        private DateTime FRecurrenceDurationStartDate, FRecurrenceDurationEndDate;
        /// <summary>
        /// Never set by the constructor, so all four flags start false.
        /// </summary>
        private bool FTextAsHTML, FAllDayEvent, FIsReminderSet, FHasAttachment;
        /// <summary>
        /// Never set by the constructor, so every int starts at 0. No setter checks ranges, so
        /// negative or out-of-range codes are stored as given.
        /// </summary>
        private int FDuration, FSensitivity, FImportance, FBusystatus, FCalendarItemType, FRecurrenceType, FRecurrenceInterval;
        private int FRecurrenceDayOfWeekIndex, FRecurrenceDayOfWeek, FRecurrenceDayOfMonth, FRecurrenceMonth;
        private int FRecurrenceDuration, FRecurrenceModifiedType, FRecurrenceDurationNumberOfOccurrences;

        /// <summary>
        /// No accessor validates or converts anything. Assigning null to a string property stores
        /// null and replaces the empty default set by the constructor.
        /// </summary>
        public string UID { get { return this.FUID; } set { this.FUID = value; } }
        public string BMDID { get { return this.FBMDID; } set { this.FBMDID = value; } }
        public string ChangeKey { get { return this.FChangeKey; } set { this.FChangeKey = value; } }
        public DateTime Created { get { return this.FCreated; } set { this.FCreated = value; } }
        public DateTime Lastmodified { get { return this.FLastmodified; } set { this.FLastmodified = value; } }
        public string Subject { get { return this.FSubject; } set { this.FSubject = value; } }
        public bool TextAsHTML { get { return this.FTextAsHTML; } set { this.FTextAsHTML = value; } }
        public string Textdescription { get { return this.FTextdescription; } set { this.FTextdescription = value; } }
        public string Location { get { return this.FLocation; } set { this.FLocation = value; } }
        /// <summary>
        /// Duration is stored independently of StartDate and EndDate and is never recomputed from
        /// them. A caller who moves one of the dates must update Duration itself to keep them
        /// consistent.
        /// </summary>
        public int Duration { get { return this.FDuration; } set { this.FDuration = value; } }
        public int Sensitivity { get { return this.FSensitivity; } set { this.FSensitivity = value; } }
        public int Importance { get { return this.FImportance; } set { this.FImportance = value; } }
        public int Busystatus { get { return this.FBusystatus; } set { this.FBusystatus = value; } }
        public DateTime StartDate { get { return this.FStartDate; } set { this.FStartDate = value; } }
        public string StartDateUTCID { get { return this.FStartDateUTCID; } set { this.FStartDateUTCID = value; } }
        public string StartDateUTCDiff { get { return this.FStartDateUTCDiff; } set { this.FStartDateUTCDiff = value; } }
        public DateTime EndDate { get { return this.FEndDate; } set { this.FEndDate = value; } }
        public string EndDateUTCID { get { return this.FEndDateUTCID; } set { this.FEndDateUTCID = value; } }
        public string EndDateUTCDiff { get { return this.FEndDateUTCDiff; } set { this.FEndDateUTCDiff = value; } }
        public DateTime OriginalStart { get { return this.FOriginalStart; } set { this.FOriginalStart = value; } }
        public bool AllDayEvent { get { return this.FAllDayEvent; } set { this.FAllDayEvent = value; } }
        public bool IsReminderSet { get { return this.FIsReminderSet; } set { this.FIsReminderSet = value; } }
        public DateTime ReminderDate { get { return this.FReminderDate; } set { this.FReminderDate = value; } }
        public int CalendarItemType { get { return this.FCalendarItemType; } set { this.FCalendarItemType = value; } }
        public int RecurrenceType { get { return this.FRecurrenceType; } set { this.FRecurrenceType = value; } }
        public int RecurrenceInterval { get { return this.FRecurrenceInterval; } set { this.FRecurrenceInterval = value; } }
        /// <summary>
        /// RecurrenceDaysOfWeek (text) and RecurrenceDayOfWeek (int) are separate values. Neither
        /// is derived from the other here, so writing one leaves the other unchanged.
        /// </summary>
        public string RecurrenceDaysOfWeek { get { return this.FRecurrenceDaysOfWeek; } set { this.FRecurrenceDaysOfWeek = value; } }
        public int RecurrenceDayOfWeekIndex { get { return this.FRecurrenceDayOfWeekIndex; } set { this.FRecurrenceDayOfWeekIndex = value; } }
        public int RecurrenceDayOfWeek { get { return this.FRecurrenceDayOfWeek; } set { this.FRecurrenceDayOfWeek = value; } }
        public int RecurrenceDayOfMonth { get { return this.FRecurrenceDayOfMonth; } set { this.FRecurrenceDayOfMonth = value; } }
        public int RecurrenceMonth { get { return this.FRecurrenceMonth; } set { this.FRecurrenceMonth = value; } }
        public int RecurrenceDuration { get { return this.FRecurrenceDuration; } set { this.FRecurrenceDuration = value; } }
        /// <summary>
        /// The recurrence range dates start at MinValue like the other dates. Nothing ties them to
        /// RecurrenceDurationNumberOfOccurrences; all three are stored as given.
        /// </summary>
        public DateTime RecurrenceDurationStartDate { get { return this.FRecurrenceDurationStartDate; } set { this.FRecurrenceDurationStartDate = value; } }
        public DateTime RecurrenceDurationEndDate { get { return this.FRecurrenceDurationEndDate; } set { this.FRecurrenceDurationEndDate = value; } }
        public int RecurrenceModifiedType { get { return this.FRecurrenceModifiedType; } set { this.FRecurrenceModifiedType = value; } }
        public int RecurrenceDurationNumberOfOccurrences { get { return this.FRecurrenceDurationNumberOfOccurrences; } set { this.FRecurrenceDurationNumberOfOccurrences = value; } }
        public bool HasAttachment { get { return this.FHasAttachment; } set { this.FHasAttachment = value; } }

        /// <summary>
        /// Writing through the properties is equivalent to writing the fields, because the setters
        /// only store the value.
        /// </summary>
        public VALNENEXSyncAppointmentObj() {
            this.UID = string.Empty;
            this.BMDID = string.Empty;
            this.ChangeKey = string.Empty;
            this.Subject = string.Empty;
            this.Textdescription = string.Empty;
            this.Location = string.Empty;
            this.StartDateUTCID = string.Empty;
            this.StartDateUTCDiff = string.Empty;
            this.EndDateUTCID = string.Empty;
            this.EndDateUTCDiff = string.Empty;
            this.RecurrenceDaysOfWeek = string.Empty;
        }

        /// <summary>
        /// Every member type is string, DateTime, bool or int, so after this plain assignment the
        /// two objects share no mutable state. Unlike the attachment carrier, strings are not
        /// passed through TBMDSyncTypes.GetStringDef. A null string on the source therefore arrives
        /// here as null. A null source throws on the first read, before any field of this object
        /// changes.
        /// </summary>
        public void Assign(IBMDSyncAppointmentObj ASourceAppointmentObj) {
            // The setters have no side effects, so the order of these copies does not matter. If a
            // source getter throws partway through, though, the members already copied stay
            // overwritten.
            this.UID = ASourceAppointmentObj.UID;
            this.BMDID = ASourceAppointmentObj.BMDID;
            this.ChangeKey = ASourceAppointmentObj.ChangeKey;
            this.Created = ASourceAppointmentObj.Created;
            this.Lastmodified = ASourceAppointmentObj.Lastmodified;
            this.Subject = ASourceAppointmentObj.Subject;
            this.TextAsHTML = ASourceAppointmentObj.TextAsHTML;
            this.Textdescription = ASourceAppointmentObj.Textdescription;
            this.Location = ASourceAppointmentObj.Location;
            this.Duration = ASourceAppointmentObj.Duration;
            this.Sensitivity = ASourceAppointmentObj.Sensitivity;
            this.Importance = ASourceAppointmentObj.Importance;
            this.Busystatus = ASourceAppointmentObj.Busystatus;
            this.StartDate = ASourceAppointmentObj.StartDate;
            this.StartDateUTCID = ASourceAppointmentObj.StartDateUTCID;
            this.StartDateUTCDiff = ASourceAppointmentObj.StartDateUTCDiff;
            this.EndDate = ASourceAppointmentObj.EndDate;
            this.EndDateUTCID = ASourceAppointmentObj.EndDateUTCID;
            this.EndDateUTCDiff = ASourceAppointmentObj.EndDateUTCDiff;
            this.OriginalStart = ASourceAppointmentObj.OriginalStart;
            this.AllDayEvent = ASourceAppointmentObj.AllDayEvent;
            this.IsReminderSet = ASourceAppointmentObj.IsReminderSet;
            this.ReminderDate = ASourceAppointmentObj.ReminderDate;
            this.CalendarItemType = ASourceAppointmentObj.CalendarItemType;
            this.RecurrenceType = ASourceAppointmentObj.RecurrenceType;
            this.RecurrenceInterval = ASourceAppointmentObj.RecurrenceInterval;
            this.RecurrenceDaysOfWeek = ASourceAppointmentObj.RecurrenceDaysOfWeek;
            this.RecurrenceDayOfWeekIndex = ASourceAppointmentObj.RecurrenceDayOfWeekIndex;
            this.RecurrenceDayOfWeek = ASourceAppointmentObj.RecurrenceDayOfWeek;
            this.RecurrenceDayOfMonth = ASourceAppointmentObj.RecurrenceDayOfMonth;
            this.RecurrenceMonth = ASourceAppointmentObj.RecurrenceMonth;
            this.RecurrenceDuration = ASourceAppointmentObj.RecurrenceDuration;
            this.RecurrenceDurationStartDate = ASourceAppointmentObj.RecurrenceDurationStartDate;
            this.RecurrenceDurationEndDate = ASourceAppointmentObj.RecurrenceDurationEndDate;
            this.RecurrenceModifiedType = ASourceAppointmentObj.RecurrenceModifiedType;
            this.RecurrenceDurationNumberOfOccurrences = ASourceAppointmentObj.RecurrenceDurationNumberOfOccurrences;
            // Only the flag is copied. This object carries no attachment data of its own.
            this.HasAttachment = ASourceAppointmentObj.HasAttachment;
        }
    }
}
