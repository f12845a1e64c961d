/*
 * Static helpers and shared constants for working with the EWS Managed API. The constants are
 * field names, date bounds and numeric error codes; the methods convert between EWS enums
 * (DayOfTheWeek, DayOfTheWeekIndex, Month, ExchangeVersion) and the program's own TBMD enums or
 * integer codes. They also build ItemIds, clean strings, validate dates and time zones, shift
 * times between zones, convert hex and text encodings, and write text files. The class holds no
 * state, and most methods catch every exception and return a fixed fallback instead of throwing.
 * Several methods come in pairs that undo each other, such as the comma-separated day lists and
 * the Exchange version codes.
 */
using RemObjects.Hydra;
using System;
using System.IO;
using System.Text;
using Microsoft.Exchange.WebServices.Data;
namespace VALNENEX.TorsaRix
{
    /// <summary>
    /// Every member is a constant or a static method, so callers use it without creating an
    /// instance and no call order is needed.
    /// </summary>
    public class TBMDSyncTypes
    {
        // Konst und Typen
        #region "Kontanten , Typen"
        public const string CONST_INTVERSION = "2015.18.18.01";
        public const string C_FIELD_BMDID = "VALNENEX_SYNC_ID";
        public const string C_FIELD_VALNENEX_RETRYFLAG = "VALNENEX_RETRYFLAG";
        public const string C_FIELD_BMDID_GUID = "{6AE65EAE-33F9-4F26-B385-40B7DDEA9E8B}";
        public const string CONST_UNKNOWN_ITEM = "%%UNKNOWN_ITEM%%";
        public const int CONST_TASK_ISCOMPLETE = 33052;
        /// <summary>
        /// ValidDate uses these two years as exclusive bounds, so only years 1900 through 2199
        /// count as valid; a date in 1899 or 2200 is replaced by the default.
        /// </summary>
        public const int CONST_SYNC_MIN_DATE = 1899;
        public const int CONST_SYNC_MAX_DATE = 2200;
        //Fehlernummer
        public const int NO_ERROR = 0;
        public const int LISTITEM_NOTFOUND = 1;

        /// <summary>
        /// Error codes are grouped by number range: about 100–192 for plugin entry points, service
        /// setup, lookup and subscriptions, 200s for appointments, 300s for tasks, 400s for
        /// contacts and 500s for mail, attachments, folders and out-of-office settings.
        /// </summary>
        public const int INT_ERROR_PLUGIN_EWSClIENT_NOT_ASSIGNED = 100;  //Object not assigned
        public const int INT_ERROR_PLUGIN_INITPLUGIN = 101;  //InitPlugin
        public const int INT_ERROR_PLUGIN_GETSERVERVERSION = 102; //GetServerVersion
        public const int INT_ERROR_PLUGIN_DOAUTODISCOVER = 103; //DoAutoDiscover

        public const int INT_ERROR_PLUGIN_ADDAPPOINTMENT = 120; //AddAppointment
        public const int INT_ERROR_PLUGIN_GETAPPOINTMENT = 121; //GetAppointment
        public const int INT_ERROR_PLUGIN_GETAPPOINTMENTLIST = 122; //GetAppointmentList
        public const int INT_ERROR_PLUGIN_GETAPPOINTMENTLISTNEXT = 123; //GetAppointmentListNext
        public const int INT_ERROR_PLUGIN_UPDATEAPPOINTMENT = 124; //UpdateAppointment
        public const int INT_ERROR_PLUGIN_DELETEAPPOINTMENT = 125; //DeleteAppointment
        public const int INT_ERROR_PLUGIN_GETAPPOINTMENTRMOLIST = 126; //GetAppointmentRMOList
        public const int INT_ERROR_PLUGIN_GETAPPOINTMENTRMOLISTNEXT = 127; //GetAppointmentRMOListNext
        public const int INT_ERROR_PLUGIN_CHECKAPPOINTMENT_BMDID = 128;  //CheckAppointmentBMDID

        public const int INT_ERROR_PLUGIN_GETTASK = 130; //GetTask
        public const int INT_ERROR_PLUGIN_ADDTASK = 131; //AddTask
        public const int INT_ERROR_PLUGIN_UPDATETASK = 132; //UpdateTask
        public const int INT_ERROR_PLUGIN_DELETETASK = 133; //DeleteTask
        public const int INT_ERROR_PLUGIN_GETTASKLIST = 134; //GetTaskList
        public const int INT_ERROR_PLUGIN_GETTASKLISTNEXT = 135; //GetTaskListNext
        public const int INT_ERROR_PLUGIN_CHECKTASK_BMDID = 136; //CheckTaskBMDID

        public const int INT_ERROR_PLUGIN_GETCONTACT = 140; //GetContact
        public const int INT_ERROR_PLUGIN_ADDCONTACT = 141; //AddContact
        public const int INT_ERROR_PLUGIN_UPDATECONTACT = 142; //UpdateContact
        public const int INT_ERROR_PLUGIN_DELETECONTACT = 143; //DeleteContact
        public const int INT_ERROR_PLUGIN_GETCONTACTLIST = 144; //GetContactList
        public const int INT_ERROR_PLUGIN_GETCONTACTLISTNEXT = 145; //GetContactListNext

        public const int INT_ERROR_PLUGIN_GETMAIL = 150; //GetMail
        public const int INT_ERROR_PLUGIN_GETMAILLIST = 151; //GetMailList
        public const int INT_ERROR_PLUGIN_GETMAILLISTNEXT = 152; //GetMailListNext
        public const int INT_ERROR_PLUGIN_SAVEATTACHMENT_TOFILE = 155; //SaveAttachmentToFile
        public const int INT_ERROR_PLUGIN_GETATTACHMENTLIST = 156; //GetAttachmentList
        public const int INT_ERROR_PLUGIN_GETATTACHMENTLISTNEXT = 157; //GetAttachmentListNext
        public const int INT_ERROR_PLUGIN_UPDATEMAIL_REPLYFLAG = 158;


        public const int INT_ERROR_PLUGIN_SUBSCRIBE_EVENT = 160;  //EWSEvent  SubscribeToStreamingNotifications
        public const int INT_ERROR_PLUGIN_GETOOFSETTINGS = 163;
        public const int INT_ERROR_PLUGIN_SETOOFSETTINGS = 164;

        public const int INT_ERROR_PLUGIN_GETMAILLISTFROMFOLDER = 166;
        public const int INT_ERROR_PLUGIN_GETMAILPARAMFROMFOLDERBYID = 167;
        public const int INT_ERROR_PLUGIN_CHANGEMAILSUBJECT = 168;
        public const int INT_ERROR_INTGETMAILUNIQUEIDBYENTRYID = 169;
        public const int INT_ERROR_INIT = 170;
        public const int INT_ERROR_SETCREDENTIALS = 171;
        public const int INT_ERROR_CREATE_SERVICE = 172;
        public const int INT_ERROR_SET_SERVERVERSION = 173;
        public const int INT_ERROR_DOAUTODISCOVER = 174;
        public const int INT_ERROR_BIND_UID_SPACE = 180;
        public const int INT_ERROR_FINDITEM_BY_BMDID = 181;
        public const int INT_ERROR_GETITEMLIST_BY_BMDID = 182;
        public const int INT_ERROR_PLUGIN_GETFOLDERID = 183;
        public const int INT_ERROR_PLUGIN_GETOBJECTFROMUID = 184;

        public const int INT_ERROR_FINDITEM_BY_BMDID_NORESULTS = 185;
        public const int INT_ERROR_FINDITEM_BY_BMDID_NOT_ONE = 186;
        public const int INT_ERROR_FINDITEM_BY_BMDID_WRONGID = 187;
        public const int INT_ERROR_FINDITEM_BY_BMDID_EMPTY = 188;
        public const int INT_ERROR_BIND_INCORRECT_TYPE = 189;
        public const int INT_ERROR_GET_EVENTURI = 190;
        public const int INT_ERROR_SUBSCRIBE_EVENT = 191;
        public const int INT_ERROR_UNSUBSCRIBE_EVENT = 192;

        // Appointment
        public const int INT_ERROR_ASSIGN_APPOINTMENT = 200;
        public const int INT_ERROR_ASSIGN_BMDAPPOINTMENT = 201;
        public const int INT_ERROR_ADD_RECURRENCE_MODIFIED_OCCURRENCE = 202;
        public const int INT_ERROR_MODIFY_OCCURENCE_APPOINTMENT = 203;
        public const int INT_ERROR_DELETE_OCCURENCE_APPOINTMENT= 204;
        public const int INT_ERROR_GETAPPOINTMENT_FROM_IDS = 205;
        public const int INT_ERROR_SAVE_APPOINTMENT = 206;
        public const int INT_ERROR_BIND_APPOINTMENT = 207;
        public const int INT_ERROR_ADD_APPOINTMENT = 208;
        public const int INT_ERROR_UPDATE_APPOINTMENT = 209;
        public const int INT_ERROR_DELETE_APPOINTMENT = 210;
        public const int INT_ERROR_GET_APPOINTMENT = 211;
        public const int INT_ERROR_GET_APPOINTMENTLIST = 212;
        public const int INT_ERROR_GETOCCURENCEAPPOINTMENT = 213;
        public const int INT_ERROR_CANNOT_FIND_APPOINTMENT = 214;
        public const int INT_ERROR_GET_APPOINTMENTLISTNEXT = 215;
        public const int INT_ERROR_NOT_ASSIGNED_APPOINTMENTLIST = 216;
        public const int INT_ERROR_GET_APPOINTMENTRMOLIST = 217;
        public const int INT_ERROR_GET_APPOINTMENTRMOLISTNEXT = 218;
        public const int INT_ERROR_NOT_ASSIGNED_APPOINTMENTRMOLIST = 219;
        public const int INT_ERROR_UPDATE_APPOINTMENT_MEETING = 220;
        public const int INT_ERROR_DELETE_APPOINTMENT_MEETING = 221;

        //Task
        public const int INT_ERROR_GET_TASKLIST = 300;
        public const int INT_ERROR_GET_TASKLISTNEXT = 301;
        public const int INT_ERROR_BIND_TASK = 302;
        public const int INT_ERROR_ASSIGN_BMDTASK = 303;
        public const int INT_ERROR_GET_TASK = 304;
        public const int INT_ERROR_CANNOT_FIND_TASK = 305;
        public const int INT_ERROR_GETTASK_FROM_IDS = 306;
        public const int INT_ERROR_ASSIGN_TASK = 307;
        public const int INT_ERROR_SAVE_TASK = 308;
        public const int INT_ERROR_UPDATE_TASK = 309;
        public const int INT_ERROR_ADD_TASK = 310;
        public const int INT_ERROR_DELETE_TASK = 311;
        public const int INT_ERROR_NOT_ASSIGNED_TASKLIST = 312;
        public const int INT_ERROR_NOT_ASSIGNED_CONTACTLIST = 313;
        public const int INT_ERROR_GET_CONTACTLISTNEXT = 314;
        //Contact
        public const int INT_ERROR_GET_CONTACTLIST = 400;
        public const int INT_ERROR_BIND_CONTACT = 401;
        public const int INT_ERROR_ASSIGN_BMDCONTACT = 402;
        public const int INT_ERROR_GET_CONTACT = 403;
        public const int INT_ERROR_CANNOT_FIND_CONTACT = 404;
        public const int INT_ERROR_GETCONTACT_FROM_IDS = 405;
        public const int INT_ERROR_ADD_CONTACT = 406;
        public const int INT_ERROR_SAVE_CONTACT = 407;
        public const int INT_ERROR_ASSIGN_CONTACT = 408;
        public const int INT_ERROR_UPDATE_CONTACT = 409;
        public const int INT_ERROR_DELETE_CONTACT = 410;
        //Mail
        public const int INT_ERROR_GET_MAILLIST = 500;
        public const int INT_ERROR_BIND_MAIL = 501;
        public const int INT_ERROR_ASSIGN_BMDMAIL= 502;
        public const int INT_ERROR_CANNOT_FIND_MAIL = 503;
        public const int INT_ERROR_GETMAIL_FROM_IDS = 504;
        public const int INT_ERROR_NOT_ASSIGNED_MAILLIST = 505;
        public const int INT_ERROR_GET_MAILLISTNEXT = 506;
        public const int INT_ERROR_UPDATE_MAIL = 507;
        public const int INT_ERROR_GET_MAIL = 508;
        public const int INT_ERROR_UPDATE_REPLY_FLAG = 509;

        public const int INT_ERROR_GETMAILLISTFROMFOLDER = 540;
        public const int INT_ERROR_GETPARAMFROMFOLDERBYID = 541;
        public const int INT_ERROR_CHANGEMAILSUBJECT = 542;
        //Attachment
        public const int INT_ERROR_SAVE_BMDATTACHMENT = 550;
        public const int INT_ERROR_ASSIGN_BMDATTACHMENT = 551;
        public const int INT_ERROR_GET_ATTACHMENTLIST = 552;
        public const int INT_ERROR_GET_ATTACHMENTLISTNEXT = 553;
        public const int INT_ERROR_NOT_ASSIGNED_ATTACHMENTLIST = 554;
        public const int INT_ERROR_ADD_ATTACHMENTLIST = 555;
        public const int INT_ERROR_ASSIGN_ATTACHMENT = 556;
        public const int INT_ERROR_ATTACHMENT_NOT_EXISTS = 557;
        public const int INT_ERROR_GETFOLDERID = 570;
        public const int INT_ERROR_GETFOLDERID_APP = 571;
        public const int INT_ERROR_GETFOLDERID_TASK = 572;
        public const int INT_ERROR_GETFOLDERID_CONTACT = 573;
        public const int INT_ERROR_GETFOLDERID_NOTIZ = 574;
        public const int INT_ERROR_GETFOLDERID_MAIL = 575;
        public const int INT_ERROR_INTGETFOLDERBYNAME = 576;
        public const int INT_ERROR_CANNOT_FIND_FOLDER = 577;
        public const int INT_ERROR_GET_MAILIDLISTFROMFOLDER = 578;

        public const int INT_ERROR_GETOOFSETTINGS = 590;
        public const int INT_ERROR_SETOOFSETTINGS = 591;

        #endregion "Kontanten , Typen"
        // Globale Funktonen
        #region "Globale Funktionen"
     
        public static ItemId GetVALNENEXItemID(string AUID, string AChangeKey)
        {
            //Item UID plus ChangeKey besorgen
            try
            {
                //mit ID  holen
                ItemId aMailItemId = new ItemId(AUID);
                //Change Key hinzufügen
                if (AChangeKey != string.Empty)
                    if (AChangeKey != string.Empty)
                    {
                        // Builds an ItemId from the unique id and sets ChangeKey by property name
                        // through reflection; a null change key is not equal to string.Empty and
                        // so still reaches this step. If the constructor, the property lookup or
                        // the set throws, the catch returns null instead of an ItemId.
                        System.Reflection.PropertyInfo pi = typeof(ItemId).GetProperty("ChangeKey");
                        pi.SetValue(aMailItemId, AChangeKey, null);
                    }
                return aMailItemId;
            }
            catch 
            {
                return null;
            }
        }
        /// <summary>
        /// Parses a comma-separated list of TBMDDayOfWeek numbers into EWS DayOfTheWeek values, one
        /// result per entry in list order; it is the reverse of GetVALNENEXDaysOfWeekSet.
        /// </summary>
        public static DayOfTheWeek[] GetDaysOfWeekSet(string AValue)
        {
            // An empty string selects all days: a seven-slot array where slots 1–6 hold Monday to
            // Saturday and slot 0 keeps the enum's default value. A null string does not match
            // here; its Split throws and the catch builds the same array.
            if (AValue == string.Empty)
            {
                // alles wählen
                DayOfTheWeek[] aAllDays = new DayOfTheWeek[7];
                aAllDays[1] = DayOfTheWeek.Monday;
                aAllDays[2] = DayOfTheWeek.Tuesday;
                aAllDays[3] = DayOfTheWeek.Wednesday;
                aAllDays[4] = DayOfTheWeek.Thursday;
                aAllDays[5] = DayOfTheWeek.Friday;
                aAllDays[6] = DayOfTheWeek.Saturday;
                return aAllDays;
            }
            try
            {
                // Each entry is trimmed and converted on its own. For example, "1, 3" gives two
                // results, GetDayOfWeek(1) and GetDayOfWeek(3). An entry that is not a number,
                // such as "x", becomes -1 and is passed on like any other number.
                string[] aSplitText = AValue.Split(',');
                Microsoft.Exchange.WebServices.Data.DayOfTheWeek[] aResult = new DayOfTheWeek[aSplitText.Length];
                for (int i = 0; i < aSplitText.Length; i++)
                {
                    // StrToIntDef never throws, so a bad entry does not reach the catch block;
                    // only a null AValue or a failure inside the loop does.
                    int aTestValue = StrToIntDef(aSplitText[i].Trim(), -1);
                    aResult[i] = GetDayOfWeek(aTestValue);
                }
                return aResult;
            }
            catch
            {
                // alls wählen
                DayOfTheWeek[] aResult = new DayOfTheWeek[7];
                // Same fallback as the empty-string case, so any failure still returns a full week
                // instead of a partial list.
                aResult[1] = DayOfTheWeek.Monday;
                aResult[2] = DayOfTheWeek.Tuesday;
                aResult[3] = DayOfTheWeek.Wednesday;
                aResult[4] = DayOfTheWeek.Thursday;
                aResult[5] = DayOfTheWeek.Friday;
                aResult[6] = DayOfTheWeek.Saturday;
                return aResult;

            }
        }
        /// <summary>
        /// Joins the days of an EWS collection into a comma-separated string of TBMDDayOfWeek
        /// numbers, in collection order and without spaces, so that GetDaysOfWeekSet can read it
        /// back.
        /// </summary>
        public static string GetVALNENEXDaysOfWeekSet(DayOfTheWeekCollection AValue)
        {

            try
            {
                string aResult = string.Empty;
                // A null collection yields an empty string, which GetDaysOfWeekSet later reads as
                // "all days".
                if (AValue == null) return aResult;
                foreach (Microsoft.Exchange.WebServices.Data.DayOfTheWeek aDay in AValue)
                {
                    // The first number is written without a separator and each later one gets a
                    // leading comma. Because int.ToString never returns an empty string, the
                    // result is empty only before the first day is added.
                    if (aResult==string.Empty)
                        aResult = ((int)GetVALNENEXDayOfWeek(aDay)).ToString();
                    else
                       aResult += "," + ((int)GetVALNENEXDayOfWeek(aDay)).ToString();
                }
                return aResult;
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Maps a TBMDDayOfWeek number to the EWS DayOfTheWeek, including the grouped values for
        /// any day, weekday and weekend day.
        /// </summary>
        public static DayOfTheWeek GetDayOfWeek(int AIndex)
        {
            try
            {
                // Casting an int to an enum does not check the value, so numbers without a
                // matching TBMDDayOfWeek member reach the default branch.
                switch ((TBMDDayOfWeek)AIndex)
                {
                    case TBMDDayOfWeek.dowAnyDay: return DayOfTheWeek.Day;
                    case TBMDDayOfWeek.dowWeekDay: return DayOfTheWeek.Weekday;
                    case TBMDDayOfWeek.dowWeekendday: return DayOfTheWeek.WeekendDay;
                    case TBMDDayOfWeek.dowSunday: return DayOfTheWeek.Sunday;
                    case TBMDDayOfWeek.dowMonday: return DayOfTheWeek.Monday;
                    case TBMDDayOfWeek.dowTuesday: return DayOfTheWeek.Tuesday;
                    case TBMDDayOfWeek.dowWednesday: return DayOfTheWeek.Wednesday;
                    case TBMDDayOfWeek.dowThursday: return DayOfTheWeek.Thursday;
                    case TBMDDayOfWeek.dowFriday: return DayOfTheWeek.Friday;
                    case TBMDDayOfWeek.dowSaturday: return DayOfTheWeek.Saturday;
                    // Any unmapped number, including the -1 produced for unparsable entries, falls
                    // back to Monday.
                    default: return DayOfTheWeek.Monday;
                }
            }
            catch
            {
                return DayOfTheWeek.Monday;
            }
        }

        /// <summary>
        /// Reverse of GetDayOfWeek: turns an EWS day value into the program's TBMDDayOfWeek, with
        /// Monday as the fallback for any value not listed.
        /// </summary>
        public static TBMDDayOfWeek GetVALNENEXDayOfWeek(DayOfTheWeek ADay)
        {
            try
            {
                switch (ADay)
                {
                    case DayOfTheWeek.Day: return TBMDDayOfWeek.dowAnyDay;
                    case DayOfTheWeek.Weekday: return TBMDDayOfWeek.dowWeekDay;
                    case DayOfTheWeek.WeekendDay: return TBMDDayOfWeek.dowWeekendday;
                    case DayOfTheWeek.Sunday: return TBMDDayOfWeek.dowSunday;
                    case DayOfTheWeek.Monday: return TBMDDayOfWeek.dowMonday;
                    case DayOfTheWeek.Tuesday: return TBMDDayOfWeek.dowTuesday;
                    case DayOfTheWeek.Wednesday: return TBMDDayOfWeek.dowWednesday;
                    case DayOfTheWeek.Thursday: return TBMDDayOfWeek.dowThursday;
                    case DayOfTheWeek.Friday: return TBMDDayOfWeek.dowFriday;
                    case DayOfTheWeek.Saturday: return TBMDDayOfWeek.dowSaturday;
                    default: return TBMDDayOfWeek.dowMonday;
                }
            }
            catch
            {
                return TBMDDayOfWeek.dowMonday;
            }
        }
        /// <summary>
        /// Maps a TBMDDayOfWeekIndex number (first to fourth, or last occurrence in a month) to the
        /// EWS DayOfTheWeekIndex; any other number gives First.
        /// </summary>
        public static DayOfTheWeekIndex GetDayOfWeekIndex(int AIndex)
        {
            try
            {
                // The switch compares the raw int against the enum members cast to int, so no cast
                // of the input is needed and unknown numbers simply reach the default branch.
                switch (AIndex)
                {
                    case (int)TBMDDayOfWeekIndex.dowiFirst:  return DayOfTheWeekIndex.First;
                    case (int)TBMDDayOfWeekIndex.dowiSecond: return DayOfTheWeekIndex.Second;
                    case (int)TBMDDayOfWeekIndex.dowiThird:  return DayOfTheWeekIndex.Third;
                    case (int)TBMDDayOfWeekIndex.dowiFourth: return DayOfTheWeekIndex.Fourth;
                    case (int)TBMDDayOfWeekIndex.dowiLast:   return DayOfTheWeekIndex.Last;
                    default: return DayOfTheWeekIndex.First;
                }
            }

            catch
            {
                return DayOfTheWeekIndex.First;
            }
        }

        /// <summary>
        /// Reverse of GetDayOfWeekIndex; an EWS value not listed falls back to dowiFirst.
        /// </summary>
        public static TBMDDayOfWeekIndex GetVALNENEXDayOfWeekIndex(DayOfTheWeekIndex AIndex)
        {
            try
            {
                switch (AIndex)
                {
                    case DayOfTheWeekIndex.First:  return TBMDDayOfWeekIndex.dowiFirst;
                    case DayOfTheWeekIndex.Second: return TBMDDayOfWeekIndex.dowiSecond;
                    case DayOfTheWeekIndex.Third:  return TBMDDayOfWeekIndex.dowiThird;
                    case DayOfTheWeekIndex.Fourth: return TBMDDayOfWeekIndex.dowiFourth;
                    case DayOfTheWeekIndex.Last:   return TBMDDayOfWeekIndex.dowiLast;
                    default: return TBMDDayOfWeekIndex.dowiFirst;
                }
            }

            catch
            {
                return TBMDDayOfWeekIndex.dowiFirst;
            }
        }
        /// <summary>
        /// Maps a TBMDMonthOfYear number to the EWS Month; a number outside the twelve members
        /// gives January.
        /// </summary>
        public static Month GetMonthOfYear(int AMonth)
        {
            try
            {
                // As in GetDayOfWeek, the enum cast accepts any int, so invalid month numbers end
                // in the default branch rather than the catch.
                switch ((TBMDMonthOfYear)AMonth)
                {
                    case TBMDMonthOfYear.mojJanuary:   return Month.January;
                    case TBMDMonthOfYear.mojFebruary:  return Month.February;
                    case TBMDMonthOfYear.mojMarch:     return Month.March;
                    case TBMDMonthOfYear.mojApril:     return Month.April;
                    case TBMDMonthOfYear.mojMay:       return Month.May;
                    case TBMDMonthOfYear.mojJune:      return Month.June;
                    case TBMDMonthOfYear.mojJuly:      return Month.July;
                    case TBMDMonthOfYear.mojAugust:    return Month.August;
                    case TBMDMonthOfYear.mojSeptember: return Month.September;
                    case TBMDMonthOfYear.mojOctober:   return Month.October;
                    case TBMDMonthOfYear.mojNovember:  return Month.November;
                    case TBMDMonthOfYear.mojDecember:  return Month.December;
                    default: return Month.January;
                }
            }
            catch
            {
                return Month.January;
            }
        }

        /// <summary>
        /// Reverse of GetMonthOfYear, turning an EWS Month into TBMDMonthOfYear with January as the
        /// fallback.
        /// </summary>
        public static TBMDMonthOfYear GetVALNENEXMonthOfYear(Month AMonth)
        {
            try
            {
                switch (AMonth)
                {
                    case Month.January:   return TBMDMonthOfYear.mojJanuary;    
                    case Month.February:  return TBMDMonthOfYear.mojFebruary;    
                    case Month.March:     return TBMDMonthOfYear.mojMarch;      
                    case Month.April:     return TBMDMonthOfYear.mojApril;      
                    case Month.May:       return TBMDMonthOfYear.mojMay;        
                    case Month.June:      return TBMDMonthOfYear.mojJune;       
                    case Month.July:      return TBMDMonthOfYear.mojJuly;       
                    case Month.August:    return TBMDMonthOfYear.mojAugust;     
                    case Month.September: return TBMDMonthOfYear.mojSeptember;  
                    case Month.October:   return TBMDMonthOfYear.mojOctober;    
                    case Month.November:  return TBMDMonthOfYear.mojNovember;   
                    case Month.December:  return TBMDMonthOfYear.mojDecember;   
                    default: return TBMDMonthOfYear.mojJanuary;
                }
            }
            catch
            {
                return TBMDMonthOfYear.mojJanuary;
            }
        }

        /// <summary>
        /// Picks the folder name configured on the user object for the given data type. This method
        /// has no try block, so a null AObj for one of the listed types raises a
        /// NullReferenceException to the caller.
        /// </summary>
        public static string GetFolderName(IBMDSyncUserObj AObj, TBMDMergeData AFolderType)
        {
            switch (AFolderType)
            {
                case TBMDMergeData.mdAppointment: return AObj.AppFolder;
                case TBMDMergeData.mdTask:        return AObj.TaskFolder;
                case TBMDMergeData.mdContact:     return AObj.ContactFolder;
                case TBMDMergeData.mdNotiz:       return AObj.NoteFolder;
                case TBMDMergeData.mdMailReply:   return AObj.MailFolder;
                // Data types without a folder of their own give an empty string.
                default: return string.Empty;
            }
        }
        /// <summary>
        /// Unwraps a nullable DateTime, returning ADefault when no value is present.
        /// </summary>
        public static DateTime DateTimeDef(DateTime? AValue, DateTime ADefault)
        {
            try
            {
                if (AValue == null) return ADefault; 
                return (DateTime)AValue;

            }
            catch
            {
                return ADefault;
            }
        }
        /// <summary>
        /// Returns ADefault only for null input; otherwise it returns the text with every control
        /// character below 32 removed, except tab, line feed and carriage return.
        /// </summary>
        public static string GetStringDef(string AValue, string ADefault)
        {
            try
            {
                if (AValue == null) return ADefault;
                string aValue= AValue;
                for (int i=AValue.Length-1; i>=0;i--)
                 if (aValue[i] <32 && aValue[i]!='\t' && aValue[i]!='\n' && aValue[i]!='\r')
                 { 
                   aValue=aValue.Remove(i,1);
                 }     
                return aValue;

            }
            catch
            {
                return ADefault;
            }
        }
        /// <summary>
        /// Converts text to an int, returning ADefault on any failure. For example, "" throws
        /// FormatException and "99999999999" throws OverflowException, and both give ADefault.
        /// Convert.ToInt32 returns 0 for a null string, so null gives 0 rather than ADefault.
        /// </summary>
        public static int StrToIntDef(string AValue, int ADefault)
        {
            try
            {
                return Convert.ToInt32(AValue);
            }
            catch
            {
                return ADefault;
            }
        }

        /// <summary>
        /// Turns an offset into whole minutes and drops any seconds. TimeSpan components share the
        /// offset's sign, so +05:45 gives 345 and -03:30 gives -3*60 + -30 = -210.
        /// </summary>
        public static int GetUTCOffSetMin(TimeSpan ABaseUtcOffset)
        {
            try
            {
                return ABaseUtcOffset.Hours*60 +ABaseUtcOffset.Minutes;
            }
            catch
            {
                return TimeZoneInfo.Local.BaseUtcOffset.Hours * 60 + TimeZoneInfo.Local.BaseUtcOffset.Minutes;
            }
        }
        /// <summary>
        /// Moves a wall-clock time from ATimeZone to the local zone by adding the difference of
        /// their offsets. Both offsets are taken at AValue itself, so daylight saving at that
        /// moment is respected.
        /// </summary>
        public static DateTime GetDateTimeTimeZoneToExchange(DateTime AValue,  TimeZoneInfo ATimeZone)
        {
            try
            {
                // Example: local UTC+1 and a zone at UTC-5 give 60 - (-300) = 360, so 09:00 in
                // that zone becomes 15:00 local time.
                int aDiffMin = GetUTCOffSetMin(TimeZoneInfo.Local.GetUtcOffset(AValue)) - GetUTCOffSetMin(ATimeZone.GetUtcOffset(AValue));
                return AValue.AddMinutes(aDiffMin);  
            }
            catch 
            {
                // A null ATimeZone throws inside the try block, and the time is returned
                // unchanged.
                return AValue; 
            }
        }
        /// <summary>
        /// Keeps AValue only if its year lies strictly between CONST_SYNC_MIN_DATE and
        /// CONST_SYNC_MAX_DATE; otherwise it uses ADefaultValue.
        /// </summary>
        public static DateTime? ValidDate(DateTime? AValue, DateTime? ADefaultValue, Boolean ADateOnly)
        {
            DateTime? aResult = ADefaultValue;

            // A null value and an out-of-range year are treated alike: both leave the default in
            // place.
            if (AValue != null)
                if (((DateTime)AValue).Year > CONST_SYNC_MIN_DATE && ((DateTime)AValue).Year < CONST_SYNC_MAX_DATE) 
                    aResult = AValue;
            // ADateOnly strips the time of day from whichever value was chosen, including the
            // default; a null result stays null.
            if (aResult != null)
                if (ADateOnly) aResult = ((DateTime)aResult).Date;
                   
            return aResult;
        }

        /// <summary>
        /// Reports whether the zone's Id can be found among the system time zones.
        /// FindSystemTimeZoneById throws when the Id is unknown, and the catch turns that into
        /// false; a null zone also gives false.
        /// </summary>
        public static Boolean IsValidTimeZoneID(TimeZoneInfo ATimeZone)
        {
            try
            {
                if (ATimeZone != null)
                {
                    // Only the success of the lookup matters here; the zone it returns is
                    // discarded.
                    TimeZoneInfo.FindSystemTimeZoneById(ATimeZone.Id);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// Resolves ATimeZone to the matching system zone. It returns TimeZoneInfo.Local when the
        /// zone is null, its Id is unknown, or its offset at ACheckDate equals the local offset.
        /// </summary>
        public static TimeZoneInfo CheckLocalTimeZone(DateTime ACheckDate, TimeZoneInfo ATimeZone)
        {
            TimeZoneInfo aResult = TimeZoneInfo.Local;
            try
            {
                if (ATimeZone != null)
                {
                    aResult = TimeZoneInfo.FindSystemTimeZoneById(ATimeZone.Id);
                    // Offsets are compared only at ACheckDate, so two zones that agree on that
                    // date count as local even if their daylight-saving rules differ on other
                    // dates.
                    if (aResult.GetUtcOffset(ACheckDate) == TimeZoneInfo.Local.GetUtcOffset(ACheckDate))
                        aResult = TimeZoneInfo.Local;
                }
            }

            catch
            {
                aResult = TimeZoneInfo.Local;
            }
            return aResult;
        }
        /// <summary>
        /// Finds a time zone in two stages: first by Id, then by a base offset in minutes given as
        /// text. It falls back to TimeZoneInfo.Local whenever neither stage finds a different zone.
        /// </summary>
        public static TimeZoneInfo FindTimeZoneByUTCDiff(DateTime ACheckDate, string ATimeZoneID, string ATimeZoneOffSet) 
        {
            TimeZoneInfo aResult;
            try
            {
                 // If the Id is found, the method returns at once: Local when the offsets agree at
                 // ACheckDate, otherwise the found zone. An unknown or null Id throws and moves on
                 // to the offset search.
                 aResult = TimeZoneInfo.FindSystemTimeZoneById(ATimeZoneID);
                if (aResult.GetUtcOffset(ACheckDate) == TimeZoneInfo.Local.GetUtcOffset(ACheckDate))
                    return TimeZoneInfo.Local;
                else
                    return aResult;
            }
            catch
            {
               aResult = TimeZoneInfo.Local;
            }

            // -999999 marks an offset that could not be read. A null or empty ATimeZoneOffSet
            // becomes "" through GetStringDef, and StrToIntDef turns "" into that marker.
            int aTimeZoneOffSetMin = StrToIntDef(GetStringDef(ATimeZoneOffSet, string.Empty),-999999);
            if (aTimeZoneOffSetMin != -999999 )
                if (GetUTCOffSetMin(TimeZoneInfo.Local.BaseUtcOffset) != aTimeZoneOffSetMin)
                {
                    // Returns the first system zone whose base offset matches, in the order
                    // GetSystemTimeZones lists them. Base offsets ignore daylight saving, so
                    // "-300" with a local base of +60 picks the first zone at UTC-5. If the offset
                    // equals the local base offset or no zone matches, the method ends with Local.
                    foreach (TimeZoneInfo aTimeZoneInfo in TimeZoneInfo.GetSystemTimeZones())
                        if (GetUTCOffSetMin(aTimeZoneInfo.BaseUtcOffset) == aTimeZoneOffSetMin)
                            return aTimeZoneInfo;
                }
            return TimeZoneInfo.Local; 
        }

        /// <summary>
        /// Writes each byte as two uppercase hex digits with no separator. BitConverter produces
        /// "0A-FF", and removing the dashes gives "0AFF".
        /// </summary>
        public static String ByteArrayToString(byte[] AByteArray)
        { 
            String aResult = BitConverter.ToString(AByteArray);
            // The result has exactly two characters per byte, which is the layout
            // StringToByteArray expects to read back.
            return aResult.Replace("-", "");
        }

        /// <summary>
        /// Reverse of ByteArrayToString: reads the string two hex digits at a time, accepting upper
        /// or lower case. This method has no try block, so an odd length or a non-hex pair throws
        /// to the caller.
        /// </summary>
        public static byte[] StringToByteArray(string HexString)
        { 
            int NumberChars = HexString.Length;
            byte[] bytes = new byte[NumberChars / 2];
            for (int i = 0; i < NumberChars; i += 2)
                bytes[i / 2] = Convert.ToByte(HexString.Substring(i, 2), 16) ;
            return bytes;
        }
     

        /// <summary>
        /// Encodes the text to bytes with the source encoding and decodes those bytes with the
        /// target encoding. For example, "ä" from cp_utf8 to cp_iso8859_1 turns the UTF-8 bytes C3
        /// A4 into the two Latin-1 characters "Ã¤".
        /// </summary>
        public static String VALNENEXEncodeText( String AText, TBMDEncodeType AFromCode, TBMDEncodeType AToCode)
        {
            try
            {
                // Any exception, including one from a null AText, gives an empty string rather
                // than the original text.
                return GetVALNENEXEncodeing(AToCode).GetString(GetVALNENEXEncodeing(AFromCode).GetBytes(AText));
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Maps the program's encoding choice to a .NET Encoding. Unknown values, and any failure
        /// to get a named code page such as windows-1252, fall back to UTF-8.
        /// </summary>
        public static System.Text.Encoding GetVALNENEXEncodeing(TBMDEncodeType ACode)
        {
            try
            {
                switch (ACode)
                {
                    case TBMDEncodeType.cp_iso8859_1: return System.Text.Encoding.GetEncoding("ISO-8859-1");
                    case TBMDEncodeType.cp_utf7: return System.Text.UTF7Encoding.UTF7;
                    case TBMDEncodeType.cp_utf8: return System.Text.UTF8Encoding.UTF8;
                    case TBMDEncodeType.cp_utf32: return System.Text.UTF32Encoding.UTF32;
                    case TBMDEncodeType.cp_unicode: return System.Text.UnicodeEncoding.Unicode;
                    case TBMDEncodeType.cp_Win1252: return System.Text.Encoding.GetEncoding("windows-1252");
                    case TBMDEncodeType.cp_ascii: return System.Text.ASCIIEncoding.ASCII;
                    default: return System.Text.UTF8Encoding.UTF8;
                }
            }
            catch
            {
                return System.Text.UTF8Encoding.UTF8;
            }
        }
        /// <summary>
        /// Turns the server's reported version into the program's integer code 1–5, using the same
        /// codes as GetExchangeVersionByInt. Major versions below 14 give 1 and above 14 give 5;
        /// for major version 14 the minor version picks 2, 3 or 4.
        /// </summary>
        public static int GetExchangeVersionAsInt(ExchangeServerInfo AServerInfo)
        { 
           try
            {
               if (AServerInfo.MajorVersion < 14) return 1;
               if (AServerInfo.MajorVersion > 14) return 5;
               // Example: version 14.2 gives 4, which GetExchangeVersionByInt maps to
               // Exchange2010_SP2. A null server info throws in the try block and gives 0.
               switch  (AServerInfo.MinorVersion)
               {
                   case  0 :return 2;
                   case 1: return 3;
                   default: return 4;
               }
               
            }
              catch 
            {
                return 0;
            }
        }

         /// <summary>
         /// Turns an integer code into the ExchangeVersion the service should use. Code 0, which
         /// the other methods return on failure, maps to Exchange2007_SP1, and so does every other
         /// unknown number.
         /// </summary>
         public static ExchangeVersion GetExchangeVersionByInt(int AExchangeServerNo)
        {
            try
            {
                switch  (AExchangeServerNo)
                {
                    case 0: return ExchangeVersion.Exchange2007_SP1;
                    case 1: return ExchangeVersion.Exchange2007_SP1;
                    case 2: return ExchangeVersion.Exchange2010;
                    case 3: return ExchangeVersion.Exchange2010_SP1;
                    case 4: return ExchangeVersion.Exchange2010_SP2;
                    case 5: return ExchangeVersion.Exchange2013;
                    default : return ExchangeVersion.Exchange2007_SP1;
               }
               
            }
            catch 
            {
                return ExchangeVersion.Exchange2007_SP1;
            }
        }
         /// <summary>
         /// Reverse of GetExchangeVersionByInt for the five listed versions.
         /// </summary>
         public static int GetExchangeVersionAsInt(ExchangeVersion AExchangeVersion)
         {
             try
             {
                 switch  (AExchangeVersion)
                 {
                     case ExchangeVersion.Exchange2007_SP1: return 1 ;
                     case  ExchangeVersion.Exchange2010: return 2;
                     case ExchangeVersion.Exchange2010_SP1: return 3;
                     case ExchangeVersion.Exchange2010_SP2: return 4;
                     case ExchangeVersion.Exchange2013: return 5;
                     // Any ExchangeVersion not listed here gives 0, the same code used for
                     // failures.
                     default: return 0;
                 }
               
             }
             catch 
             {
                 return 0;
             }
         }
         /// <summary>
         /// Passes the call through to the shared tools library so callers of this class need not
         /// reference it directly.
         /// </summary>
         public static String GetBMDGUID()
         {
             return VALNENEX.Tools.VALNENEXBasicTools.GetBMDGUID();
         }
         public static String GetTempPath()
         {
             return Path.GetTempPath();
         }

         /// <summary>
         /// Writes the whole text to the file and reports success as a bool, with the reason for a
         /// failure returned in AErrorText. File.WriteAllText creates or overwrites the file and
         /// writes UTF-8 without a byte-order mark.
         /// </summary>
         public static Boolean WriteStringToFile(string AFileName, string AText, ref string AErrorText)
         {
             // The error text is cleared before the write, so on success the caller always sees an
             // empty string.
             AErrorText = string.Empty;
             try
             {
                 File.WriteAllText(AFileName, AText);
                 return true;
             }
             catch (Exception ex)
             {
                 // The message holds the file name, the exception message and the stack trace,
                 // separated by a CR LF line break.
                 AErrorText = "Cannot write File (" + AFileName + ")  " + ex.Message + "\r\n" + ex.StackTrace;
                 return false;
             }

         }
        #endregion "Globale Funktionen"
    }
}
