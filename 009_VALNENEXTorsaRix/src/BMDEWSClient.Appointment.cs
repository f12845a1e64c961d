/*
 * Converts calendar items in both directions between the Exchange Web Services Appointment type
 * and the IBMDSyncAppointmentObj sync object, and wraps saving, updating, deleting and binding of
 * Exchange tasks. AssignToExchangeAppointment writes the sync object's fields onto an Appointment,
 * and AssignToVALNENEXAppointment reads them back, so the enum mappings, time zone handling and
 * recurrence handling of the two methods mirror each other. Both sides keep the link between the
 * two records in a string extended property named VALNENEX_SYNC_ID in the PublicStrings set; the
 * same definition is built in three places, and these must match or the ID will not be found
 * again. Every method catches its exceptions, reports them through SetSyncError with a
 * method-specific error code, and returns false or null so the caller can test the result instead
 * of handling exceptions.
 */
using System;
using Microsoft.Exchange.WebServices;
using Microsoft.Exchange.WebServices.Data;

namespace VALNENEX.TorsaRix
{
    public partial class BMDEWSClient
    {
        /// <summary>
        /// Fills an Exchange Appointment from the sync object and returns true on success. The sync
        /// ID is written for every update type, but only TBMDUpdateType.utAll copies the remaining
        /// fields. The source object is also modified: its BMDID and start time zone strings are
        /// replaced by their GetStringDef results.
        /// </summary>
        protected bool AssignToExchangeAppointment(IBMDSyncAppointmentObj ASourceAppointment, Appointment ADestAppointment, TBMDUpdateType AUpdateType)
        {
            try
            {
                ASourceAppointment.BMDID = TBMDSyncTypes.GetStringDef(ASourceAppointment.BMDID, "");
                // A blank or whitespace-only ID writes nothing, so any ID already stored on the
                // destination item is left in place.
                if (ASourceAppointment.BMDID.Trim() != "")
                {
                    ExtendedPropertyDefinition lPropDefVALNENEX_ID = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "VALNENEX_SYNC_ID", MapiPropertyType.String);
                    ADestAppointment.SetExtendedProperty(lPropDefVALNENEX_ID, ASourceAppointment.BMDID);
                }

                // Any update type other than utAll ends here, after at most the sync ID has been
                // set.
                if (AUpdateType == TBMDUpdateType.utAll)
                {
                    ADestAppointment.Subject = TBMDSyncTypes.GetStringDef(ASourceAppointment.Subject, "");
                    // The body type follows the TextAsHTML flag, so the same text is stored either
                    // as HTML or as plain text.
                    ADestAppointment.Body = new MessageBody(GetBodyType(ASourceAppointment.TextAsHTML), TBMDSyncTypes.GetStringDef(ASourceAppointment.Textdescription, ""));
                    // Attachments are added only for HTML bodies. The reverse mapping at
                    // HasAttachment also requires an HTML body, so the two directions agree.
                    if (ASourceAppointment.TextAsHTML)
                    {
                        AttachmentsAddToExchangeObj(ADestAppointment);
                    };
                    ADestAppointment.Location = TBMDSyncTypes.GetStringDef(ASourceAppointment.Location, "");

                    // Only stPrivate maps to Private; any other source value becomes Normal.
                    switch (ASourceAppointment.Sensitivity)
                    {
                        case (int)TBMDSensitivityType.stPrivate:
                            ADestAppointment.Sensitivity = Sensitivity.Private;
                            break;
                        default:
                            ADestAppointment.Sensitivity = Sensitivity.Normal;
                            break;
                    }

                    // Values other than itHigh and itLow, including unknown ones, become Normal.
                    switch (ASourceAppointment.Importance)
                    {
                        case (int)TBMDImportanceType.itHigh:
                            ADestAppointment.Importance = Importance.High;
                            break;
                        case (int)TBMDImportanceType.itLow:
                            ADestAppointment.Importance = Importance.Low;
                            break;
                        default:
                            ADestAppointment.Importance = Importance.Normal;
                            break;
                    }

                    // Any value not listed here, including unknown ones, becomes Busy.
                    switch (ASourceAppointment.Busystatus)
                    {
                        case (int)TBMDBusyStatus.bsOutOfOffic:
                            ADestAppointment.LegacyFreeBusyStatus = LegacyFreeBusyStatus.OOF;
                            break;
                        case (int)TBMDBusyStatus.bsTentative:
                            ADestAppointment.LegacyFreeBusyStatus = LegacyFreeBusyStatus.Tentative;
                            break;
                        case (int)TBMDBusyStatus.bsFree:
                            ADestAppointment.LegacyFreeBusyStatus = LegacyFreeBusyStatus.Free;
                            break;
                        default:
                            ADestAppointment.LegacyFreeBusyStatus = LegacyFreeBusyStatus.Busy;
                            break;
                    }

                    // When time zones are disabled, only the start zone is set to the machine's
                    // local zone, and the end zone is not assigned.
                    if (UseTimeZones())
                    {
                        ASourceAppointment.StartDateUTCID = TBMDSyncTypes.GetStringDef(ASourceAppointment.StartDateUTCID, string.Empty);
                        ASourceAppointment.StartDateUTCDiff = TBMDSyncTypes.GetStringDef(ASourceAppointment.StartDateUTCDiff, string.Empty);
                        // A zone is looked up only if the start date is set (not
                        // DateTime.MinValue) and at least one of the ID or the offset string is
                        // non-empty. Otherwise the machine's local zone is used.
                        if ((ASourceAppointment.StartDate != DateTime.MinValue) && ((ASourceAppointment.StartDateUTCID != string.Empty) || (ASourceAppointment.StartDateUTCDiff != string.Empty)))
                        {
                            ADestAppointment.StartTimeZone = TBMDSyncTypes.FindTimeZoneByUTCDiff(ASourceAppointment.StartDate, ASourceAppointment.StartDateUTCID, ASourceAppointment.StartDateUTCDiff);
                        }
                        else
                        {
                            ADestAppointment.StartTimeZone = TimeZoneInfo.Local;
                        };

                        // Without an end date or end zone data, the end zone follows the start
                        // zone, so a one-sided zone still gives a consistent pair.
                        if ((ASourceAppointment.EndDate != DateTime.MinValue) && ((ASourceAppointment.EndDateUTCID != string.Empty) || (ASourceAppointment.EndDateUTCDiff != string.Empty)))
                        {
                            ADestAppointment.EndTimeZone = TBMDSyncTypes.FindTimeZoneByUTCDiff(ASourceAppointment.EndDate, ASourceAppointment.EndDateUTCID, ASourceAppointment.EndDateUTCDiff);
                        }
                        else
                        {
                            ADestAppointment.EndTimeZone = ADestAppointment.StartTimeZone;
                        };
                    }
                    else
                    {
                        ADestAppointment.StartTimeZone = TimeZoneInfo.Local;
                    };

                    // The time zones are assigned first so that Start and End are read in those
                    // zones. DateTime.MinValue means "not set", and the existing value on the
                    // destination item is then kept.
                    if (ASourceAppointment.StartDate != DateTime.MinValue)
                    {
                        ADestAppointment.Start = ASourceAppointment.StartDate;
                    };
                    if (ASourceAppointment.EndDate != DateTime.MinValue)
                    {
                        ADestAppointment.End = ASourceAppointment.EndDate;
                    };

                    ADestAppointment.IsAllDayEvent = ASourceAppointment.AllDayEvent;

                    // The reminder is cleared first, so it stays off unless the source has a
                    // reminder with a real date that lies at or before the start.
                    ADestAppointment.IsReminderSet = false;
                    if (ASourceAppointment.IsReminderSet && (ASourceAppointment.ReminderDate != DateTime.MinValue))
                    {
                        // Example: StartDate 10:00 and ReminderDate 09:45 give 15 minutes. A
                        // reminder at 10:05 gives -5, so the reminder is switched off and the
                        // minutes are reset to 15. Convert.ToInt32 rounds fractional minutes to
                        // the nearest whole number, with halves going to the even one.
                        TimeSpan lTimeSpan = ASourceAppointment.StartDate - ASourceAppointment.ReminderDate;
                        if (lTimeSpan.TotalMinutes >= 0)
                        {
                            ADestAppointment.IsReminderSet = ASourceAppointment.IsReminderSet;
                            ADestAppointment.ReminderMinutesBeforeStart = Convert.ToInt32(lTimeSpan.TotalMinutes);
                        }
                        else
                        {
                            ADestAppointment.IsReminderSet = false;
                            ADestAppointment.ReminderMinutesBeforeStart = 15;
                        }
                    };

                    // Attendees are cleared on every full update and none are copied from the
                    // source, so the Exchange item is left with no attendees.
                    ADestAppointment.RequiredAttendees.Clear();
                    ADestAppointment.OptionalAttendees.Clear();

                    // Recurrence is written only for recurring masters. For single items,
                    // occurrences and exceptions, the destination's Recurrence is not touched.
                    if (ASourceAppointment.CalendarItemType == (int)TBMDCalendarItemType.citRecurringMaster)
                    {
                        // recurring info
                        DayOfTheWeek lExchangeDayOfWeek = TBMDSyncTypes.GetDayOfWeek(ASourceAppointment.RecurrenceDayOfWeek);
                        // All converted values are computed up front even though each pattern uses
                        // only some of them: for example, daily uses just the interval and
                        // relative monthly uses day of week and week index.
                        DayOfTheWeekIndex lExchangeDayOfWeekIndex = TBMDSyncTypes.GetDayOfWeekIndex(ASourceAppointment.RecurrenceDayOfWeekIndex);
                        Month lExchangeMonthOfYear = TBMDSyncTypes.GetMonthOfYear(ASourceAppointment.RecurrenceMonth);
                        DayOfTheWeek[] lDaysOfWeekSet = TBMDSyncTypes.GetDaysOfWeekSet(ASourceAppointment.RecurrenceDaysOfWeek);

                        switch (ASourceAppointment.RecurrenceType)
                        {
                            case (int)TBMDRecurrenceType.rctDailyRecurrence:
                                ADestAppointment.Recurrence = new Recurrence.DailyPattern(ASourceAppointment.StartDate, ASourceAppointment.RecurrenceInterval);
                                break;
                            case (int)TBMDRecurrenceType.rctWeeklyRecurrence:
                                ADestAppointment.Recurrence = new Recurrence.WeeklyPattern(ASourceAppointment.StartDate, ASourceAppointment.RecurrenceInterval, lDaysOfWeekSet);
                                break;
                            case (int)TBMDRecurrenceType.rctAbsoluteMonthlyRecurrence:
                                ADestAppointment.Recurrence = new Recurrence.MonthlyPattern(ASourceAppointment.StartDate, ASourceAppointment.RecurrenceInterval, ASourceAppointment.RecurrenceDayOfMonth);
                                break;
                            case (int)TBMDRecurrenceType.rctRelativeMonthlyRecurrence:
                                ADestAppointment.Recurrence = new Recurrence.RelativeMonthlyPattern(ASourceAppointment.StartDate, ASourceAppointment.RecurrenceInterval, lExchangeDayOfWeek, lExchangeDayOfWeekIndex); ;
                                break;
                            case (int)TBMDRecurrenceType.rctAbsoluteYearlyRecurrence:
                                // The yearly patterns take no interval, so RecurrenceInterval is
                                // not used for them.
                                ADestAppointment.Recurrence = new Recurrence.YearlyPattern(ASourceAppointment.StartDate, lExchangeMonthOfYear, ASourceAppointment.RecurrenceDayOfMonth);
                                break;
                            case (int)TBMDRecurrenceType.rctRelativeYearlyRecurrence:
                                ADestAppointment.Recurrence = new Recurrence.RelativeYearlyPattern(ASourceAppointment.StartDate, lExchangeMonthOfYear, lExchangeDayOfWeek, lExchangeDayOfWeekIndex);
                                break;
                            default:
                                // An unknown recurrence type clears the pattern, and the duration
                                // block below is then skipped.
                                ADestAppointment.Recurrence = null;
                                break;
                        }

                        if (ADestAppointment.Recurrence != null)
                        {
                            // If no recurrence start is given, the appointment's own start is
                            // used.
                            if (ASourceAppointment.RecurrenceDurationStartDate == DateTime.MinValue)
                            {
                                ADestAppointment.Recurrence.StartDate = ASourceAppointment.StartDate;
                            }
                            else
                            {
                                ADestAppointment.Recurrence.StartDate = ASourceAppointment.RecurrenceDurationStartDate;
                            };

                            // Unknown duration types fall back to a single occurrence.
                            switch (ASourceAppointment.RecurrenceDuration)
                            {
                                case (int)TBMDRecurrenceDurationType.rdtNumberedRecurrence:
                                    ADestAppointment.Recurrence.NumberOfOccurrences = ASourceAppointment.RecurrenceDurationNumberOfOccurrences;
                                    break;
                                case (int)TBMDRecurrenceDurationType.rdtEndDateRecurrence:
                                    if (ASourceAppointment.RecurrenceDurationEndDate == DateTime.MinValue)
                                    {
                                        // If the end date is missing, the series ends on the
                                        // appointment's start date and so covers only that day.
                                        ADestAppointment.Recurrence.EndDate = ASourceAppointment.StartDate;
                                    }
                                    else
                                    {
                                        ADestAppointment.Recurrence.EndDate = ASourceAppointment.RecurrenceDurationEndDate;
                                    };
                                    break;
                                case (int)TBMDRecurrenceDurationType.rdtNoEndRecurrence:
                                    ADestAppointment.Recurrence.NeverEnds();
                                    break;
                                default:
                                    ADestAppointment.Recurrence.NumberOfOccurrences = 1;
                                    break;
                            }
                        }
                    };
                };

                return true;
            }
            catch (Exception E)
            {
                // The message and stack trace are joined with CRLF into one text, and false tells
                // the caller that the destination may be only partly filled.
                SetSyncError(TBMDSyncTypes.INT_ERROR_ASSIGN_APPOINTMENT, E.Message + "\r\n" + E.StackTrace);
                return false;
            }

        }

        /// <summary>
        /// Fills the sync object from an Exchange Appointment; the reverse of
        /// AssignToExchangeAppointment. Reads of properties that may not have been loaded from the
        /// server are wrapped in try/catch and given defaults, because the managed API throws on
        /// reading a property that was not loaded. AReadAttachments controls whether the attachment
        /// list is also fetched.
        /// </summary>
        protected bool AssignToVALNENEXAppointment(Appointment ASourceAppointment, IBMDSyncAppointmentObj ADestAppointment, bool AReadAttachments)
        {
            try
            {
                // The string form of the item ID becomes the UID, and the change key, which
                // identifies the version of the item on the server, is stored alongside it.
                ADestAppointment.UID = ASourceAppointment.Id.ToString();
                ADestAppointment.ChangeKey = ASourceAppointment.Id.ChangeKey;
                Object lBMDID = null;
                ExtendedPropertyDefinition lPropDefVALNENEX_ID = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "VALNENEX_SYNC_ID", MapiPropertyType.String);

                // The return value is ignored: when the property is absent, lBMDID stays null and
                // GetStringDef turns it into an empty ID.
                ASourceAppointment.TryGetProperty(lPropDefVALNENEX_ID, out lBMDID);
                ADestAppointment.BMDID = TBMDSyncTypes.GetStringDef((string)lBMDID, "");

                ADestAppointment.Subject = TBMDSyncTypes.GetStringDef(ASourceAppointment.Subject, "");
                ADestAppointment.Textdescription = "";
                // A missing body gives plain text with an empty description.
                ADestAppointment.TextAsHTML = ((ASourceAppointment.Body != null) && (ASourceAppointment.Body.BodyType == BodyType.HTML));
                if (ASourceAppointment.Body != null)
                {
                    ADestAppointment.Textdescription = TBMDSyncTypes.GetStringDef(ASourceAppointment.Body.Text, "");
                };

                ADestAppointment.Location = TBMDSyncTypes.GetStringDef(ASourceAppointment.Location, "");
                // Duration is stored in whole seconds, and the TimeSpan's own seconds are dropped.
                // Example: 1 day 2 h 30 min gives ((1*24+2)*60+30)*60 = 95400.
                ADestAppointment.Duration = (((ASourceAppointment.Duration.Days * 24) + ASourceAppointment.Duration.Hours) * 60 + ASourceAppointment.Duration.Minutes) * 60; // seconds

                // An item counts as having attachments only if its body is HTML. Plain-text items
                // with attachments report false, and their attachments are never read.
                ADestAppointment.HasAttachment = (ASourceAppointment.Attachments != null) && (ASourceAppointment.Attachments.Count > 0) && ADestAppointment.TextAsHTML;
                if (AReadAttachments && ADestAppointment.HasAttachment)
                {
                    IntGetAttachmentList(ASourceAppointment);
                };

                TimeZoneInfo lLocalTimeZoneInfo;
                try
                {
                    // Any Exchange sensitivity other than Private, such as Personal or
                    // Confidential, becomes stNone.
                    switch (ASourceAppointment.Sensitivity)
                    {
                        case Sensitivity.Private:
                            ADestAppointment.Sensitivity = (int)TBMDSensitivityType.stPrivate;
                            break;
                        default:
                            ADestAppointment.Sensitivity = (int)TBMDSensitivityType.stNone;
                            break;
                    }
                }
                catch
                {
                    ADestAppointment.Sensitivity = (int)TBMDSensitivityType.stNone;
                };

                try
                {
                    switch (ASourceAppointment.Importance)
                    {
                        case Importance.High:
                            ADestAppointment.Importance = (int)TBMDImportanceType.itHigh;
                            break;
                        case Importance.Low:
                            ADestAppointment.Importance = (int)TBMDImportanceType.itLow;
                            break;
                        default:
                            ADestAppointment.Importance = (int)TBMDImportanceType.itNormal;
                            break;
                    }
                }
                catch
                {
                    ADestAppointment.Importance = (int)TBMDImportanceType.itNormal;
                };

                try
                {
                    switch (ASourceAppointment.LegacyFreeBusyStatus)
                    {
                        case LegacyFreeBusyStatus.OOF:
                            ADestAppointment.Busystatus = (int)TBMDBusyStatus.bsOutOfOffic; // Out of office
                            break;
                        case LegacyFreeBusyStatus.Tentative:
                            ADestAppointment.Busystatus = (int)TBMDBusyStatus.bsTentative; // tentative
                            break;
                        case LegacyFreeBusyStatus.Free:
                            ADestAppointment.Busystatus = (int)TBMDBusyStatus.bsFree; // free
                            break;
                        default:
                            ADestAppointment.Busystatus = (int)TBMDBusyStatus.bsBusy; // busy
                            break;
                    }
                }
                catch
                {
                    ADestAppointment.Busystatus = (int)TBMDBusyStatus.bsBusy;
                };

                // Items of any other type, including plain single appointments, are marked
                // citSingle.
                switch (ASourceAppointment.AppointmentType)
                {
                    case AppointmentType.RecurringMaster:
                        ADestAppointment.CalendarItemType = (int)TBMDCalendarItemType.citRecurringMaster;
                        break;
                    case AppointmentType.Exception:
                        ADestAppointment.CalendarItemType = (int)TBMDCalendarItemType.citException;
                        break;
                    case AppointmentType.Occurrence:
                        ADestAppointment.CalendarItemType = (int)TBMDCalendarItemType.citOccurrence;
                        break;
                    default:
                        ADestAppointment.CalendarItemType = (int)TBMDCalendarItemType.citSingle;
                        break;
                };

                // Both zones first default to the machine's local zone ID and its base UTC offset,
                // which excludes daylight saving. They are replaced below only when time zones are
                // in use.
                lLocalTimeZoneInfo = TimeZoneInfo.Local;
                ADestAppointment.StartDateUTCID = lLocalTimeZoneInfo.Id;
                ADestAppointment.EndDateUTCID = ADestAppointment.StartDateUTCID;
                ADestAppointment.StartDateUTCDiff = TBMDSyncTypes.GetUTCOffSetMin(lLocalTimeZoneInfo.BaseUtcOffset).ToString();
                ADestAppointment.EndDateUTCDiff = ADestAppointment.StartDateUTCDiff;

                ADestAppointment.StartDate = TBMDSyncTypes.DateTimeDef(ASourceAppointment.Start, DateTime.MinValue);
                // The start zone is replaced only if time zones are enabled, the start date is set
                // and the item has a start zone. The zone returned by CheckLocalTimeZone supplies
                // the new ID and offset.
                if (UseTimeZones() && (ADestAppointment.StartDate != DateTime.MinValue) && (ASourceAppointment.StartTimeZone != null))
                {
                    lLocalTimeZoneInfo = TBMDSyncTypes.CheckLocalTimeZone(ASourceAppointment.Start, ASourceAppointment.StartTimeZone);
                    ADestAppointment.StartDateUTCID = lLocalTimeZoneInfo.Id;
                    ADestAppointment.StartDateUTCDiff = TBMDSyncTypes.GetUTCOffSetMin(lLocalTimeZoneInfo.BaseUtcOffset).ToString();
                };
                ADestAppointment.EndDate = TBMDSyncTypes.DateTimeDef(ASourceAppointment.End, DateTime.MinValue);
                if (UseTimeZones() && (ADestAppointment.EndDate != DateTime.MinValue) && (ASourceAppointment.EndTimeZone != null))
                {
                    lLocalTimeZoneInfo = TBMDSyncTypes.CheckLocalTimeZone(ASourceAppointment.End, ASourceAppointment.EndTimeZone);
                    ADestAppointment.EndDateUTCID = lLocalTimeZoneInfo.Id;
                    ADestAppointment.EndDateUTCDiff = TBMDSyncTypes.GetUTCOffSetMin(lLocalTimeZoneInfo.BaseUtcOffset).ToString();
                };

                // OriginalStart defaults to the start date and is replaced below only for
                // exceptions.
                ADestAppointment.OriginalStart = ADestAppointment.StartDate;
                ADestAppointment.AllDayEvent = ASourceAppointment.IsAllDayEvent;

                try
                {
                    ADestAppointment.IsReminderSet = ASourceAppointment.IsReminderSet;
                }
                catch
                {
                    ADestAppointment.IsReminderSet = false;
                };
                if (ADestAppointment.IsReminderSet)
                {
                    // Example: a 30-minute reminder on an item starting at 10:00 gives a
                    // ReminderDate of 09:30. This is the inverse of the minute calculation in
                    // AssignToExchangeAppointment.
                    ADestAppointment.ReminderDate = ASourceAppointment.Start.AddMinutes(-ASourceAppointment.ReminderMinutesBeforeStart);
                };

                ADestAppointment.Lastmodified = TBMDSyncTypes.DateTimeDef(ASourceAppointment.LastModifiedTime, DateTime.MinValue);
                ADestAppointment.Created = TBMDSyncTypes.DateTimeDef(ASourceAppointment.DateTimeCreated, DateTime.MinValue);

                if (ASourceAppointment.AppointmentType == AppointmentType.Exception) // Exception
                {
                    try
                    {
                        // If reading OriginalStart from the server throws, the start date is kept
                        // instead.
                        ADestAppointment.OriginalStart = ASourceAppointment.OriginalStart;
                    }
                    catch
                    {
                        ADestAppointment.OriginalStart = ADestAppointment.StartDate;
                    };
                };

                // Each pattern check below is a separate if. A recurrence of a type not listed
                // leaves RecurrenceType, interval and day fields at whatever the destination
                // already held.
                if (ASourceAppointment.AppointmentType == AppointmentType.RecurringMaster) // RecurringMaster
                {
                    if (ASourceAppointment.Recurrence is Recurrence.DailyPattern)
                    {
                        ADestAppointment.RecurrenceType = (int)TBMDRecurrenceType.rctDailyRecurrence;
                        ADestAppointment.RecurrenceDurationStartDate = (ASourceAppointment.Recurrence as Recurrence.DailyPattern).StartDate;
                        ADestAppointment.RecurrenceInterval = (ASourceAppointment.Recurrence as Recurrence.DailyPattern).Interval;
                    };
                    if (ASourceAppointment.Recurrence is Recurrence.WeeklyPattern)
                    {
                        ADestAppointment.RecurrenceType = (int)TBMDRecurrenceType.rctWeeklyRecurrence;
                        ADestAppointment.RecurrenceDurationStartDate = (ASourceAppointment.Recurrence as Recurrence.WeeklyPattern).StartDate;
                        ADestAppointment.RecurrenceInterval = (ASourceAppointment.Recurrence as Recurrence.WeeklyPattern).Interval;
                        ADestAppointment.RecurrenceDaysOfWeek = TBMDSyncTypes.GetVALNENEXDaysOfWeekSet((ASourceAppointment.Recurrence as Recurrence.WeeklyPattern).DaysOfTheWeek);
                    };
                    if (ASourceAppointment.Recurrence is Recurrence.MonthlyPattern)
                    {
                        ADestAppointment.RecurrenceType = (int)TBMDRecurrenceType.rctAbsoluteMonthlyRecurrence;
                        ADestAppointment.RecurrenceDurationStartDate = (ASourceAppointment.Recurrence as Recurrence.MonthlyPattern).StartDate;
                        ADestAppointment.RecurrenceInterval = (ASourceAppointment.Recurrence as Recurrence.MonthlyPattern).Interval;
                        ADestAppointment.RecurrenceDayOfMonth = (ASourceAppointment.Recurrence as Recurrence.MonthlyPattern).DayOfMonth;
                    };
                    if (ASourceAppointment.Recurrence is Recurrence.RelativeMonthlyPattern)
                    {
                        ADestAppointment.RecurrenceType = (int)TBMDRecurrenceType.rctRelativeMonthlyRecurrence;
                        ADestAppointment.RecurrenceDurationStartDate = (ASourceAppointment.Recurrence as Recurrence.RelativeMonthlyPattern).StartDate;
                        ADestAppointment.RecurrenceInterval = (ASourceAppointment.Recurrence as Recurrence.RelativeMonthlyPattern).Interval;
                        ADestAppointment.RecurrenceDayOfWeek = (int)TBMDSyncTypes.GetVALNENEXDayOfWeek((ASourceAppointment.Recurrence as Recurrence.RelativeMonthlyPattern).DayOfTheWeek);
                        ADestAppointment.RecurrenceDayOfWeekIndex = (int)TBMDSyncTypes.GetVALNENEXDayOfWeekIndex((ASourceAppointment.Recurrence as Recurrence.RelativeMonthlyPattern).DayOfTheWeekIndex);
                    };
                    // The yearly patterns carry no interval, so RecurrenceInterval is not written
                    // for them.
                    if (ASourceAppointment.Recurrence is Recurrence.YearlyPattern)
                    {
                        ADestAppointment.RecurrenceType = (int)TBMDRecurrenceType.rctAbsoluteYearlyRecurrence;
                        ADestAppointment.RecurrenceDurationStartDate = (ASourceAppointment.Recurrence as Recurrence.YearlyPattern).StartDate;
                        ADestAppointment.RecurrenceMonth = (int)TBMDSyncTypes.GetVALNENEXMonthOfYear((ASourceAppointment.Recurrence as Recurrence.YearlyPattern).Month);
                        ADestAppointment.RecurrenceDayOfMonth = (ASourceAppointment.Recurrence as Recurrence.YearlyPattern).DayOfMonth;
                    };
                    if (ASourceAppointment.Recurrence is Recurrence.RelativeYearlyPattern)
                    {
                        ADestAppointment.RecurrenceType = (int)TBMDRecurrenceType.rctRelativeYearlyRecurrence;
                        ADestAppointment.RecurrenceDurationStartDate = (ASourceAppointment.Recurrence as Recurrence.RelativeYearlyPattern).StartDate;
                        ADestAppointment.RecurrenceMonth = (int)TBMDSyncTypes.GetVALNENEXMonthOfYear((ASourceAppointment.Recurrence as Recurrence.RelativeYearlyPattern).Month);
                        ADestAppointment.RecurrenceDayOfWeek = (int)TBMDSyncTypes.GetVALNENEXDayOfWeek((ASourceAppointment.Recurrence as Recurrence.RelativeYearlyPattern).DayOfTheWeek);
                        ADestAppointment.RecurrenceDayOfWeekIndex = (int)TBMDSyncTypes.GetVALNENEXDayOfWeekIndex((ASourceAppointment.Recurrence as Recurrence.RelativeYearlyPattern).DayOfTheWeekIndex);
                    };
                    // The recurrence start set in the pattern blocks above is overwritten here. A
                    // MinValue start falls back to the appointment's start.
                    if (ASourceAppointment.Recurrence != null)
                    {
                        if (ASourceAppointment.Recurrence.StartDate == DateTime.MinValue)
                        {
                            ADestAppointment.RecurrenceDurationStartDate = ASourceAppointment.Start;
                        }
                        else
                        {
                            ADestAppointment.RecurrenceDurationStartDate = ASourceAppointment.Recurrence.StartDate;
                        };

                        // The checks are tried in order: an occurrence count wins, then an end
                        // date (only when HasEnd is true), and anything else is treated as never
                        // ending.
                        if (ASourceAppointment.Recurrence.NumberOfOccurrences != null)
                        {
                            ADestAppointment.RecurrenceDuration = (int)TBMDRecurrenceDurationType.rdtNumberedRecurrence;
                            ADestAppointment.RecurrenceDurationNumberOfOccurrences = ASourceAppointment.Recurrence.NumberOfOccurrences.Value;
                        }
                        else if (ASourceAppointment.Recurrence.HasEnd && (ASourceAppointment.Recurrence.EndDate != null))
                        {
                            ADestAppointment.RecurrenceDuration = (int)TBMDRecurrenceDurationType.rdtEndDateRecurrence;
                            ADestAppointment.RecurrenceDurationEndDate = ASourceAppointment.Recurrence.EndDate.Value;
                        }
                        else
                        {
                            ADestAppointment.RecurrenceDuration = (int)TBMDRecurrenceDurationType.rdtNoEndRecurrence;
                        };
                    };
                };

                return true;
            }
            catch (Exception E)
            {
                SetSyncError(TBMDSyncTypes.INT_ERROR_ASSIGN_BMDAPPOINTMENT, E.Message + "\r\n" + E.StackTrace);
                return false;
            }

        }

        /// <summary>
        /// Task here is the Exchange Web Services task item, as the fully qualified name in
        /// IntBindTask shows, not a threading task. The following four methods turn exceptions from
        /// the server call into a SetSyncError entry and a false or null result.
        /// </summary>
        protected bool IntSaveTask(Task ATask, FolderId AFolderId)
        {
            try
            {
                // Creates the task on the server in the given folder.
                ATask.Save(AFolderId);
                return true;
            }
            catch (Exception E)
            {
                SetSyncError(TBMDSyncTypes.INT_ERROR_SAVE_TASK, E.Message + "\r\n" + E.StackTrace);
                return false;
            };
        }

        protected bool IntUpdateTask(Task ATask, ConflictResolutionMode AConflictResolutionMode)
        {
            try
            {
                // The conflict resolution mode decides how changes made on the server since the
                // task was loaded are treated.
                ATask.Update(AConflictResolutionMode);
                return true;
            }
            catch (Exception E)
            {
                SetSyncError(TBMDSyncTypes.INT_ERROR_UPDATE_TASK, E.Message + "\r\n" + E.StackTrace);
                return false;
            };
        }

        protected bool IntDeleteTask(Task ATask, DeleteMode ADeleteMode)
        {
            try
            {
                // The delete mode decides whether the task goes to deleted items or is removed for
                // good.
                ATask.Delete(ADeleteMode);
                return true;
            }
            catch (Exception E)
            {
                SetSyncError(TBMDSyncTypes.INT_ERROR_DELETE_TASK, E.Message + "\r\n" + E.StackTrace);
                return false;
            };
        }

        /// <summary>
        /// Loads a task by ID with all first-class properties plus the sync ID property, and
        /// returns null after recording an error if the ID is null or the bind fails.
        /// </summary>
        protected Task IntBindTask(ExchangeService AService, ItemId AID, bool ATextAsHTML)
        {
            try
            {
                if (AID == null)
                {
                    // A null ID is reported with a separate error code and message, without
                    // calling the server.
                    SetSyncError(TBMDSyncTypes.INT_ERROR_BIND_UID_SPACE, "TaskID is null");
                    return null;
                };

                ExtendedPropertyDefinition lPropDefVALNENEX_ID = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "VALNENEX_SYNC_ID", MapiPropertyType.String);
                // The sync ID extended property is requested explicitly because first-class
                // properties do not include it. Without it, the sync ID could not be read from the
                // loaded task.
                PropertySet lPropertySet = new PropertySet(BasePropertySet.FirstClassProperties);
                // The body is requested as HTML or plain text according to ATextAsHTML.
                lPropertySet.RequestedBodyType = GetBodyType(ATextAsHTML);
                lPropertySet.Add(lPropDefVALNENEX_ID);

                Task ResultTask = Microsoft.Exchange.WebServices.Data.Task.Bind(AService, AID, lPropertySet);

                // The server version is recorded only after a bind that succeeded; a failed bind
                // skips it.
                SetServerVersion(AService);

                return ResultTask;
            }
            catch (Exception E)
            {
                SetSyncError(TBMDSyncTypes.INT_ERROR_BIND_TASK, E.Message + "\r\n" + E.StackTrace);
                return null;
            };
        }

    }
}
