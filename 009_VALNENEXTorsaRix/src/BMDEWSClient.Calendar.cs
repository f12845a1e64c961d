/*
 * Calendar half of the synchronisation client: it creates, reads, updates and deletes appointments
 * in a user's mailbox through the EWS managed API and copies them to and from the sync-object
 * interfaces. Each public entry point gets an ExchangeService from GetService and finds the stored
 * item with GetAppointmentFromIDs, which can look it up by EWS item id, by the VALNENEX_SYNC_ID
 * extended property, or both. The server call itself goes to a protected save, update or delete
 * wrapper that catches exceptions, returns false and records an error through SetSyncError.
 * GetAppointmentList and GetAppointment fill the shared fields FAppointmentList and
 * FAppointmentRMOList. Callers then drain those fields one entry at a time with
 * GetAppointmentListNext and GetAppointmentRMOListNext, so a list call must come before its Next
 * calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.Exchange.WebServices.Data;

namespace VALNENEX.TorsaRix {
    public partial class BMDEWSClient {

        /// <summary>
        /// Binds the item with AProp, or with the default property set when AProp is null, and
        /// returns the runtime class name of the bound object, for example "Appointment" for a
        /// calendar item. Any exception gives an empty string, and unlike the other helpers here it
        /// records no sync error, so callers can only tell a failure by the empty result.
        /// </summary>
        protected string GetSyncItemTypeName(ExchangeService AService, ItemId AID, PropertySet AProp) {
            try {
                Item lItem = null;

                if (AProp != null) {
                    lItem = Microsoft.Exchange.WebServices.Data.Item.Bind(AService, AID, AProp);
                } else {
                    lItem = Microsoft.Exchange.WebServices.Data.Item.Bind(AService, AID);
                }

                return lItem.GetType().Name;
            } catch {
                return "";
            }
        }

        /// <summary>
        /// Saves a new appointment into AFolderId with the given invitation mode. It returns true
        /// on success; on any exception it records INT_ERROR_SAVE_APPOINTMENT with the message and
        /// stack trace and returns false instead of throwing.
        /// </summary>
        protected bool IntSaveAppointment(Appointment AAppointment, FolderId AFolderId, SendInvitationsMode ASendInvitationsMode) {
            try {
                AAppointment.Save(AFolderId, ASendInvitationsMode);

                return true;
            } catch (Exception E) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_SAVE_APPOINTMENT, E.Message + "\r\n" + E.StackTrace);

                return false;
            }
        }

        /// <summary>
        /// Sends the changes of an already bound appointment to the server. On failure the error
        /// code and text depend on whether the item is a meeting. A meeting is reported as a
        /// foreign meeting with its organizer's address, and E's own message is left out. A plain
        /// appointment is reported with E's message and stack trace.
        /// </summary>
        protected bool IntUpdateAppointment(Appointment AAppointment, ConflictResolutionMode AConflictResolutionMode, SendInvitationsOrCancellationsMode ASendInvitationsOrCancellationsMode) {
            try {
                if (AAppointment.IsMeeting == true) {
                    AAppointment.Update(AConflictResolutionMode, ASendInvitationsOrCancellationsMode);
                } else {
                    AAppointment.Update(AConflictResolutionMode, ASendInvitationsOrCancellationsMode);
                }

                return true;
            } catch (Exception E) {
                string Reason = "";
                int ErrorCode = TBMDSyncTypes.INT_ERROR_UPDATE_APPOINTMENT;

                // Reading IsMeeting or Organizer on the failed item can itself throw. This inner
                // try keeps the handler from throwing: if IsMeeting cannot be read, the meeting
                // error code is still used, with a warning text that contains the second
                // exception.
                try {
                    if (AAppointment.IsMeeting == true) {
                        String Foreign = "Unkown";
                        // Organizer gets its own try, so an unreadable organizer only changes the
                        // text in parentheses to "Unkown Catch" and does not drop the meeting
                        // error.
                        try {
                            if (AAppointment.Organizer != null) {
                                Foreign = AAppointment.Organizer.Address;
                            }
                        } catch {
                            Foreign = "Unkown Catch";
                        }
                        ErrorCode = TBMDSyncTypes.INT_ERROR_UPDATE_APPOINTMENT_MEETING;
                        Reason = "Error IntUpdateAppointment: Foreign Meeting-Appointment cannot updated! (" + Foreign + ")";
                    } else {
                        ErrorCode = TBMDSyncTypes.INT_ERROR_UPDATE_APPOINTMENT;
                        Reason = "Error IntUpdateAppointment (No Meeting): " + E.Message + "\r\n" + E.StackTrace;
                    }

                } catch (Exception E2) {
                    ErrorCode = TBMDSyncTypes.INT_ERROR_UPDATE_APPOINTMENT_MEETING; 
                    Reason = "Warning IntUpdateAppointment (Exception Handler): Cannot read Appointment.IsMeeting Property! " + E2.Message + "\r\n" + E2.StackTrace;
                }

                SetSyncError(ErrorCode, Reason);
                return false;
            }
        }

        /// <summary>
        /// Deletes with the given delete and cancellation modes. On failure a meeting gets the
        /// MEETING error code and a prefix; an item whose IsMeeting cannot be read keeps the
        /// generic code with a warning prefix. Both are followed by E's message and stack trace.
        /// </summary>
        protected bool IntDeleteAppointment(Appointment AAppointment, DeleteMode ADeleteMode, SendCancellationsMode ASendMode) {
            try {
                AAppointment.Delete(ADeleteMode, ASendMode);

                return true;
            } catch (Exception E) {
                string Reason = "";
                int ErrorCode = TBMDSyncTypes.INT_ERROR_DELETE_APPOINTMENT;

                try {
                    if (AAppointment.IsMeeting == true) {
                        Reason = "Error: Meeting-Appointment cannot deleted! "; 
                        ErrorCode = TBMDSyncTypes.INT_ERROR_DELETE_APPOINTMENT_MEETING;
                    }
                } catch {
                    Reason = "Warning: Cannot read Appointment.IsMeeting Property! ";
                }
                   
                SetSyncError(ErrorCode, Reason + E.Message + "\r\n" + E.StackTrace);
                return false;
            }
        }

        protected bool IntGetAppointmentList(ExchangeService AService, IBMDSyncUserObj AUserObj, DateTime AStartDate, DateTime AToDate, List<IBMDSyncAppointmentObj> AAppointmentList, int ACount) {
            try {
                // The default collection joins both conditions with And, so an item matches only
                // when its Start lies between AStartDate and AToDate, both ends included. End is
                // not checked, so an appointment that starts before AStartDate and runs into the
                // range is not returned.
                SearchFilter.SearchFilterCollection lSearchFilterCollection = new SearchFilter.SearchFilterCollection();
                lSearchFilterCollection.Add(new SearchFilter.IsGreaterThanOrEqualTo(AppointmentSchema.Start, AStartDate));
                lSearchFilterCollection.Add(new SearchFilter.IsLessThanOrEqualTo(AppointmentSchema.Start, AToDate));

                // ACount caps the number of items. Only this first result page is read, and any
                // further matches are not fetched.
                ItemView lView = new ItemView(ACount);
                // The search asks only for id, subject, start and end; each hit is bound again in
                // full inside the loop before it is converted.
                PropertySet lSet = new PropertySet(BasePropertySet.IdOnly, ItemSchema.Subject, AppointmentSchema.Start, AppointmentSchema.End);
                lView.PropertySet = lSet;

                FindItemsResults<Item> lResult = AService.FindItems(GetFolderID(AUserObj, TBMDMergeData.mdAppointment, false), lSearchFilterCollection, lView);
                SetServerVersion(AService);

                // The first item that cannot be converted ends the call with false. Items added
                // before it stay in AAppointmentList.
                foreach (Item lItem in lResult.Items) {
                    Appointment lApp = IntBindAppointment(AService, lItem.Id, false);
                    VALNENEXSyncAppointmentObj Obj = new VALNENEXSyncAppointmentObj();
                    
                    if (AssignToVALNENEXAppointment(lApp, Obj, false) == true) {
                        AAppointmentList.Add(Obj);
                    } else {
                        return false;
                    }
                }

                return true;
            } catch (Exception E) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_GET_APPOINTMENTLIST, E.Message + "\r\n" + E.StackTrace);
                return false;
            }
        }


        /// <summary>
        /// Maps a sync data kind to the mailbox's standard folder. Any value not listed falls back
        /// to Calendar.
        /// </summary>
        protected WellKnownFolderName GetDefaultFolderID(TBMDMergeData ASyncData) {
            switch (ASyncData) {
                case TBMDMergeData.mdAppointment:
                    return WellKnownFolderName.Calendar;
                case TBMDMergeData.mdTask:
                    return WellKnownFolderName.Tasks;
                case TBMDMergeData.mdContact:
                    return WellKnownFolderName.Contacts;
                case TBMDMergeData.mdNotiz:
                    return WellKnownFolderName.Notes;
                case TBMDMergeData.mdMailReply:
                    return WellKnownFolderName.Inbox;
                default: return WellKnownFolderName.Calendar;
            }
        }

        /// <summary>
        /// Upper-cases the class and requires an exact match, so "ipm.task" matches mdTask but a
        /// longer class such as "IPM.Task.X" does not. A null AItemClass throws
        /// NullReferenceException to the caller, because there is no try here.
        /// </summary>
        protected bool CheckItemClass(string AItemClass, TBMDMergeData ASyncData) {
            AItemClass = AItemClass.ToUpper();

            switch (ASyncData) {
                case TBMDMergeData.mdAppointment:
                    return AItemClass == "IPM.APPOINTMENT"; 
                case TBMDMergeData.mdTask:
                    return AItemClass == "IPM.TASK";
                case TBMDMergeData.mdContact:
                    return AItemClass == "IPM.CONTACT";
                case TBMDMergeData.mdNotiz:
                    return AItemClass == "IPM.POST";
                case TBMDMergeData.mdMailReply:
                    return AItemClass == "IPM.NOTE";
                default: return false;
            }
        }

        protected BodyType GetBodyType(bool ATextAsHTML) {
            if (ATextAsHTML == true) {
                return BodyType.HTML;
            } else {
                return BodyType.Text;
            }

        }

        /// <summary>
        /// Resolves a BMDID to exactly one item id. AComID is reset first, so every failure path
        /// leaves it null, and the result is simply whether an id was found. Example: two items
        /// with the same sync id give "ItemCount = 2" and the NOT_ONE error; one item whose stored
        /// value differs from ABMDID gives WRONGID.
        /// </summary>
        protected bool FindItemByBMDID(ExchangeService AService, IBMDSyncUserObj AUserObj, TBMDMergeData ASyncData, string ABMDID, ref ItemId AComID) {
            try {
                AComID = null;
                FindItemsResults<Item> lResult = null;

                ABMDID = TBMDSyncTypes.GetStringDef(ABMDID, String.Empty);
                if (ABMDID != string.Empty) {
                    // When the search returns false, no further error is set here;
                    // GetItemListByBMDID has already recorded its exception.
                    if (GetItemListByBMDID(AService, AUserObj, ASyncData, ABMDID, out lResult) == true) {
                        if (lResult != null) {
                            Object lObj = null;
                            if (lResult.Items.Count == 1) {
                                Item lItem = lResult.Items[0];

                                // The property is read again from the single hit and compared as
                                // an exact string with ABMDID before its id is accepted.
                                ExtendedPropertyDefinition ep = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "VALNENEX_SYNC_ID", MapiPropertyType.String);

                                lItem.TryGetProperty(ep, out lObj);

                                if (lObj != null && lObj.ToString() == ABMDID) {
                                    AComID = lItem.Id;
                                } else {
                                    SetSyncError(TBMDSyncTypes.INT_ERROR_FINDITEM_BY_BMDID_WRONGID, "Cannot find Item, BMDID is wrong!");
                                }

                            } else {
                                SetSyncError(TBMDSyncTypes.INT_ERROR_FINDITEM_BY_BMDID_NOT_ONE, "Cannot find one Item, ItemCount = " + lResult.Items.Count.ToString() + "!");
                            }
                        } else {
                            SetSyncError(TBMDSyncTypes.INT_ERROR_FINDITEM_BY_BMDID_NORESULTS, "Cannot find Item, Resultlist is empty!");
                        }
                    }
                } else {
                    SetSyncError(TBMDSyncTypes.INT_ERROR_FINDITEM_BY_BMDID_EMPTY, "Cannot find Item, BMDID is empty!");
                }

                return AComID != null;
            } catch (Exception e) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_FINDITEM_BY_BMDID, e.Message + "\r\n" + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Searches the folder for ASyncData for items whose VALNENEX_SYNC_ID public-string
        /// property equals ABMDID. It returns at most 100 items and requests only id, subject and
        /// that property. An empty BMDID returns false without any error being set. An exception is
        /// recorded and also returns false, because AResultList then stays null.
        /// </summary>
        protected bool GetItemListByBMDID(ExchangeService AService, IBMDSyncUserObj AUserObj, TBMDMergeData ASyncData, string ABMDID, out FindItemsResults<Item> AResultList) {
            AResultList = null;
            try {
                ABMDID = TBMDSyncTypes.GetStringDef(ABMDID, "");
                if (ABMDID != string.Empty) {
                    ExtendedPropertyDefinition lProp = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "VALNENEX_SYNC_ID", MapiPropertyType.String);
                    SearchFilter.SearchFilterCollection lSearchFilterCollection = new SearchFilter.SearchFilterCollection(LogicalOperator.And);
                    lSearchFilterCollection.Add(new SearchFilter.IsEqualTo(lProp, ABMDID));

                    ItemView lView = new ItemView(100);
                    PropertySet lSet = new PropertySet(BasePropertySet.IdOnly, ItemSchema.Subject, lProp);
                    lView.PropertySet = lSet;

                    AResultList = AService.FindItems(GetFolderID(AUserObj, ASyncData, false), lSearchFilterCollection, lView);
                    SetServerVersion(AService);
                }
            } catch (Exception e) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_GETITEMLIST_BY_BMDID, e.Message + "\r\n" + e.StackTrace);
            }

            return AResultList != null;
        }

        /// <summary>
        /// Finds one appointment in up to three steps, each tried only while nothing has been found
        /// yet. AByKey chooses which steps may run. On failure it records
        /// INT_ERROR_CANNOT_FIND_APPOINTMENT with both ids in the text.
        /// </summary>
        protected bool GetAppointmentFromIDs(ExchangeService AService, IBMDSyncUserObj AUserObj, TBMDSyncKeyType AByKey, string ABMDID, ItemId AComID, bool ATextAsHTML, ref Appointment AAppointment) {
            AAppointment = null;
            try {
                ABMDID = TBMDSyncTypes.GetStringDef(ABMDID, "");

                // Step one binds by EWS id. When a BMDID is also given, the bound item must carry
                // the same sync id; otherwise it is dropped so that the BMDID search below can
                // run.
                if (AComID != null) {

                    AAppointment = IntBindAppointment(AService, AComID, ATextAsHTML);

                    if (AAppointment != null && ABMDID != string.Empty) {

                        ExtendedPropertyDefinition lProp = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "VALNENEX_SYNC_ID", MapiPropertyType.String);
                        Object lObj;

                        AAppointment.TryGetProperty(lProp, out lObj);

                        if (lObj == null || lObj.ToString() != ABMDID) {
                            AAppointment = null;
                        }
                    }
                }

                // Step two, only for ktBMDID or ktAll, searches by sync id. An empty BMDID fails
                // here with the EMPTY error.
                if (AAppointment == null && (AByKey == TBMDSyncKeyType.ktBMDID || AByKey == TBMDSyncKeyType.ktAll)) {
                    ItemId lNewCOMID = null;
                    
                    if (FindItemByBMDID(AService, AUserObj, TBMDMergeData.mdAppointment, ABMDID, ref lNewCOMID) == true) {
                        if (lNewCOMID != null) {
                            AAppointment = IntBindAppointment(AService, lNewCOMID, ATextAsHTML);
                        }
                    }
                }

                // Step three, only for ktUID or ktAll, binds AComID again without the sync id
                // check. With ktAll, an item whose id matches but whose sync id differs is
                // therefore still returned when the BMDID search found nothing.
                if (AAppointment == null && (AByKey == TBMDSyncKeyType.ktUID || AByKey == TBMDSyncKeyType.ktAll)) {
                    AAppointment = IntBindAppointment(AService, AComID, ATextAsHTML);
                }

                if (AAppointment == null) {
                    // When the last recorded error is INT_ERROR_BIND_INCORRECT_TYPE, its text is
                    // kept in front of the not-found message, so the caller still sees why the
                    // bind failed.
                    if (FSyncLastError == TBMDSyncTypes.INT_ERROR_BIND_INCORRECT_TYPE) {
                        SetSyncError(TBMDSyncTypes.INT_ERROR_CANNOT_FIND_APPOINTMENT, FSyncErrorText + " Cannot find Appointment (BMDID: " + ABMDID + " COMID: " + AComID + ")");
                    } else {
                        SetSyncError(TBMDSyncTypes.INT_ERROR_CANNOT_FIND_APPOINTMENT, " Cannot find Appointment (BMDID: " + ABMDID + " COMID: " + AComID + ")");
                    }
                    
                    return false;
                }
                return true;
            } catch (Exception e) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_GETAPPOINTMENT_FROM_IDS, e.Message + "\r\n" + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Walks the occurrences of ARecurringAppointment by index until one has an OriginalStart
        /// on the same calendar day as AOriginalStart; time of day is ignored. Example: the first
        /// occurrence lies two days before the target in a daily series. Index 1 is earlier, index
        /// 2 is earlier, and index 3 matches and is returned. Passing the target day without a
        /// match ends the search as not found.
        /// </summary>
        protected bool GetOccurrenceApp(ExchangeService AService, Appointment ARecurringAppointment, DateTime AOriginalStart, ref Appointment AOccurrenceAppointment) {
            AOccurrenceAppointment = null;

            try {
                Int32 lIndex = 1;

                // The first occurrence is bound through the master's FirstOccurrence id and counts
                // as index 1, so the loop starts binding at index 2.
                Appointment lApp = Microsoft.Exchange.WebServices.Data.Appointment.Bind(AService, ARecurringAppointment.FirstOccurrence.ItemId);
                SetServerVersion(AService);
                DateTime lDate = lApp.OriginalStart;

                while (AOccurrenceAppointment == null) {
                    if (lDate.Date == AOriginalStart.Date) {
                        AOccurrenceAppointment = lApp;
                        break;
                    } else if (lDate.Date < AOriginalStart.Date) {
                        lIndex++;
                    } else {
                        // An occurrence later than the target day means there is none on that day,
                        // so the search stops.
                        break;
                    }

                    if (AOccurrenceAppointment == null) {
                        try {
                            lApp = Microsoft.Exchange.WebServices.Data.Appointment.BindToOccurrence(AService, ARecurringAppointment.Id, lIndex);
                            lDate = lApp.OriginalStart;
                        } catch (ServiceResponseException SE) {
                            // A failed bind sets lDate to the day before the target, so the next
                            // pass only raises the index. This steps over occurrences deleted from
                            // the series; any other service error ends the search.
                            lDate = AOriginalStart.Date.AddDays(-1);
                            
                            if (SE.ErrorCode != ServiceError.ErrorCalendarOccurrenceIsDeletedFromRecurrence) {
                                break;
                            }
                        }
                    }
                }

                if (AOccurrenceAppointment != null) {
                    // Success resets the sync error to NO_ERROR, which clears anything left by
                    // earlier steps or calls.
                    SetSyncError(TBMDSyncTypes.NO_ERROR, "");
                    return true;
                }

                SetSyncError(TBMDSyncTypes.INT_ERROR_GETOCCURENCEAPPOINTMENT, "Appointment-Occurrence not found!");
                return false;
            } catch (Exception e) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_GETOCCURENCEAPPOINTMENT, e.Message + "\r\n" + e.StackTrace);
                AOccurrenceAppointment = null;
                return false;
            }
        }

        /// <summary>
        /// Builds a new appointment from AAppointmentObj with all fields (utAll) and saves it to
        /// the user's appointment folder without sending invitations. UID is cleared first, so it
        /// holds the new EWS id only on success, and the return value is simply whether UID was
        /// filled.
        /// </summary>
        public bool AddAppointment(IBMDSyncUserObj AUserObj, IBMDSyncAppointmentObj AAppointmentObj) {
            AAppointmentObj.UID = "";
            try {
                ExchangeService lService = GetService(AUserObj);
                if (lService != null) {
                    Microsoft.Exchange.WebServices.Data.Appointment lAppointment = new Microsoft.Exchange.WebServices.Data.Appointment(lService);

                    if (AssignToExchangeAppointment(AAppointmentObj, lAppointment, TBMDUpdateType.utAll) == true) {
                        if (IntSaveAppointment(lAppointment, GetFolderID(AUserObj, TBMDMergeData.mdAppointment, false), SendInvitationsMode.SendToNone) == true) {
                            AAppointmentObj.UID = lAppointment.Id.ToString();
                        }
                    }
                }
                SetServerVersion(lService);

                return AAppointmentObj.UID != "";
            } catch (Exception e) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_ADD_APPOINTMENT, e.Message + "\r\n" + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Looks up the stored appointment with both keys (ktAll), using the BMDID and an EWS id
        /// built from UID and ChangeKey. Server-side changes are overwritten (AlwaysOverwrite) and
        /// no meeting updates are sent.
        /// </summary>
        public bool UpdateAppointment(IBMDSyncUserObj AUserObj, IBMDSyncAppointmentObj AAppointmentObj, TBMDUpdateType AUpdateType) {
            try {
                ExchangeService lService = GetService(AUserObj);
                if (lService != null) {
                    Appointment lOrgAppointment = null;

                    if (GetAppointmentFromIDs(lService, AUserObj, TBMDSyncKeyType.ktAll, AAppointmentObj.BMDID,
                        TBMDSyncTypes.GetVALNENEXItemID(AAppointmentObj.UID, AAppointmentObj.ChangeKey), AAppointmentObj.TextAsHTML, ref lOrgAppointment) == true) {

                        // For an exception item, the occurrence of the found series that falls on
                        // OriginalStart is updated, and it always gets utAll regardless of
                        // AUpdateType. Any other item is updated with AUpdateType.
                        if (AAppointmentObj.CalendarItemType == (int)TBMDCalendarItemType.citException) { // Occurrence
                            Appointment lOccurrenceAppointment = null;


                            if (GetOccurrenceApp(lService, lOrgAppointment, AAppointmentObj.OriginalStart, ref lOccurrenceAppointment)) {
                                if (AssignToExchangeAppointment(AAppointmentObj, lOccurrenceAppointment, TBMDUpdateType.utAll) == true) {
                                    return IntUpdateAppointment(lOccurrenceAppointment, ConflictResolutionMode.AlwaysOverwrite, SendInvitationsOrCancellationsMode.SendToNone);
                                }
                            }
                        } else {
                            if (AssignToExchangeAppointment(AAppointmentObj, lOrgAppointment, AUpdateType) == true) {
                                return IntUpdateAppointment(lOrgAppointment, ConflictResolutionMode.AlwaysOverwrite, SendInvitationsOrCancellationsMode.SendToNone);
                            }
                        }
                    }
                }

                return false;
            } catch (Exception e) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_UPDATE_APPOINTMENT, e.Message + "\r\n" + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Uses the same lookup as UpdateAppointment. An exception item deletes only its occurrence
        /// in the series; anything else deletes the found item itself. HardDelete removes the item
        /// permanently, and no cancellations are sent.
        /// </summary>
        public bool DeleteAppointment(IBMDSyncUserObj AUserObj, IBMDSyncAppointmentObj AAppointmentObj) {
            try {
                ExchangeService lService = GetService(AUserObj);
                if (lService != null) {
                    Appointment lOrgAppointment = null;

                    if (GetAppointmentFromIDs(lService, AUserObj, TBMDSyncKeyType.ktAll, AAppointmentObj.BMDID,
                        TBMDSyncTypes.GetVALNENEXItemID(AAppointmentObj.UID, AAppointmentObj.ChangeKey), false, ref lOrgAppointment) == true) {

                        if (AAppointmentObj.CalendarItemType == (int)TBMDCalendarItemType.citException) { // Occurrence
                            Appointment lOccurrenceAppointment = null;


                            if (GetOccurrenceApp(lService, lOrgAppointment, AAppointmentObj.OriginalStart, ref lOccurrenceAppointment)) {
                                return IntDeleteAppointment(lOccurrenceAppointment, DeleteMode.HardDelete, SendCancellationsMode.SendToNone);
                            }
                        } else {
                            return IntDeleteAppointment(lOrgAppointment, DeleteMode.HardDelete, SendCancellationsMode.SendToNone);
                        }
                    }
                }

                return false;

            } catch (Exception e) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_DELETE_APPOINTMENT, e.Message + "\r\n" + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Reads the appointment found with AByKey into AAppointmentObj. For a recurring master it
        /// also rebuilds FAppointmentRMOList, which is then read entry by entry through
        /// GetAppointmentRMOListNext.
        /// </summary>
        public bool GetAppointment(IBMDSyncUserObj AUserObj, IBMDSyncAppointmentObj AAppointmentObj, TBMDSyncKeyType AByKey) {
            try {
                ExchangeService lService = GetService(AUserObj);
                if (lService != null) {
                    Appointment lAppointment = null;
                    if (GetAppointmentFromIDs(lService, AUserObj, AByKey, AAppointmentObj.BMDID,
                        TBMDSyncTypes.GetVALNENEXItemID(AAppointmentObj.UID, AAppointmentObj.ChangeKey), AAppointmentObj.TextAsHTML, ref lAppointment) == true) {

                        if (AssignToVALNENEXAppointment(lAppointment, AAppointmentObj, true) == true) {
                            if (lAppointment.AppointmentType == AppointmentType.RecurringMaster) {
                                if (FAppointmentRMOList == null) {
                                    FAppointmentRMOList = new List<IBMDSyncAppointmentObj>();
                                }

                                // The list is cleared only for a recurring master, so for any
                                // other appointment the entries from an earlier call stay in
                                // place.
                                FAppointmentRMOList.Clear();

                                if (lAppointment.ModifiedOccurrences != null && lAppointment.ModifiedOccurrences.Count > 0) {
                                    // Each modified occurrence is bound and converted. One that
                                    // fails to convert is skipped silently, and the call still
                                    // returns true.
                                    foreach (OccurrenceInfo OI in lAppointment.ModifiedOccurrences) {
                                        Appointment lApp = IntBindAppointment(lService, OI.ItemId, AAppointmentObj.TextAsHTML);

                                        VALNENEXSyncAppointmentObj App = new VALNENEXSyncAppointmentObj();

                                        if (AssignToVALNENEXAppointment(lApp, App, false) == true) {
                                            App.CalendarItemType = (int)TBMDCalendarItemType.citException;
                                            App.RecurrenceModifiedType = (int)TBMDRecurrenceModifiedType.rmtModified;
                                            FAppointmentRMOList.Add(App);
                                        }
                                    }
                                }

                                // A deleted occurrence is not bound. Its entry carries only the
                                // original start, used as Start, End and OriginalStart, and is
                                // marked rmtDeleted.
                                if (lAppointment.DeletedOccurrences != null && lAppointment.DeletedOccurrences.Count > 0) {
                                    foreach (DeletedOccurrenceInfo DO in lAppointment.DeletedOccurrences) {
                                        VALNENEXSyncAppointmentObj App = new VALNENEXSyncAppointmentObj();
                                        App.CalendarItemType = (int)TBMDCalendarItemType.citException;
                                        App.StartDate = DO.OriginalStart;
                                        App.EndDate = DO.OriginalStart;
                                        App.OriginalStart = DO.OriginalStart;
                                        App.RecurrenceModifiedType = (int)TBMDRecurrenceModifiedType.rmtDeleted;

                                        FAppointmentRMOList.Add(App);
                                    }
                                }
                            }

                            return true;
                        }
                    }
                }

                return false;
            } catch (Exception e) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_GET_APPOINTMENT, e.Message + "\r\n" + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when exactly one appointment carries ABMDID. With more than one match,
        /// each match has its VALNENEX_SYNC_ID removed and is updated, so none of them can be found
        /// by that BMDID afterwards. The results of those updates are ignored.
        /// </summary>
        public bool CheckAppointmentsWithBMDID(IBMDSyncUserObj AUserObj, string ABMDID) {
            Int32 lResultItemsCount = 0;
            try {
                ExchangeService lService = GetService(AUserObj);
                if (lService != null) {
                    FindItemsResults<Item> lResult = null;

                    ABMDID = TBMDSyncTypes.GetStringDef(ABMDID, "");
                    if (ABMDID != string.Empty) {
                        if (GetItemListByBMDID(lService, AUserObj, TBMDMergeData.mdAppointment, ABMDID, out lResult) == true) {
                            if (lResult != null) {
                                lResultItemsCount = lResult.Items.Count;

                                // Example: three matches lead to all three being stripped, then
                                // the error "3 Appointments found with BMDID: ..." and a false
                                // result.
                                if (lResultItemsCount > 1) {

                                    foreach (Item lItem in lResult.Items) {
                                        Appointment lApp = IntBindAppointment(lService, lItem.Id, false);
                                        ExtendedPropertyDefinition lProp = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "VALNENEX_SYNC_ID", MapiPropertyType.String);
                                        lApp.RemoveExtendedProperty(lProp);

                                        IntUpdateAppointment(lApp, ConflictResolutionMode.AlwaysOverwrite, SendInvitationsOrCancellationsMode.SendToNone);
                                    }
                                }
                            }
                        }
                    }
                }
                
                
            } catch (Exception e) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_FINDITEM_BY_BMDID, e.Message + "\r\n" + e.StackTrace);
                return false;
            }


            // A count of 0 also results when the BMDID is empty or no service is available,
            // because the count then never changes from 0.
            if (lResultItemsCount == 0) SetSyncError(TBMDSyncTypes.INT_ERROR_FINDITEM_BY_BMDID, "No Appointment found with BMDID: " + ABMDID);
            if (lResultItemsCount > 1) SetSyncError(TBMDSyncTypes.INT_ERROR_FINDITEM_BY_BMDID, lResultItemsCount.ToString() + " Appointments found with BMDID: " + ABMDID);

            return lResultItemsCount == 1;
        }
        

        /// <summary>
        /// Empties FAppointmentList before filling it, so entries not yet read through
        /// GetAppointmentListNext are discarded. When no service is available, the list is left
        /// empty and false is returned.
        /// </summary>
        public bool GetAppointmentList(IBMDSyncUserObj AUserObj, DateTime AStartDate, DateTime AToDate, int ACount) {
            try {
                if (FAppointmentList == null) {
                    FAppointmentList = new List<IBMDSyncAppointmentObj>();
                }

                FAppointmentList.Clear();
                ExchangeService lService = GetService(AUserObj);

                if (lService != null) {
                    
                    return IntGetAppointmentList(lService, AUserObj, AStartDate, AToDate, FAppointmentList, ACount);
                }
                return false;
                
            } catch (Exception e) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_GET_APPOINTMENTLIST, e.Message + "\r\n" + e.StackTrace);

                return false;
            }
        }

        /// <summary>
        /// Hands out the list in search order: it copies the first entry into AAppointmentObj with
        /// Assign and removes it, so each entry is returned once. A list that was never built gives
        /// NOT_ASSIGNED; an exhausted list gives LISTITEM_NOTFOUND.
        /// </summary>
        public bool GetAppointmentListNext(IBMDSyncAppointmentObj AAppointmentObj) {
            try {
                if (FAppointmentList == null) {
                    SetSyncError(TBMDSyncTypes.INT_ERROR_NOT_ASSIGNED_APPOINTMENTLIST, "The Appointmentlist ist not assigned!");
                    return false;
                }
                else if (FAppointmentList.Count > 0) {
                    AAppointmentObj.Assign(FAppointmentList[0]);
                    FAppointmentList.RemoveAt(0);

                    return true;
                }
                SetSyncError(TBMDSyncTypes.LISTITEM_NOTFOUND, "No AppointmentItem found!");
                return false;

            } catch (Exception e) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_GET_APPOINTMENTLISTNEXT, e.Message + "\r\n" + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Drains the occurrence list built by GetAppointment in the same way. Here a list that was
        /// never built and an empty list both give LISTITEM_NOTFOUND.
        /// </summary>
        public bool GetAppointmentRMOListNext(IBMDSyncAppointmentObj AAppointmentRMOObj) {
            try {
                if (FAppointmentRMOList != null && FAppointmentRMOList.Count > 0) {
                    AAppointmentRMOObj.Assign(FAppointmentRMOList[0]);
                    FAppointmentRMOList.RemoveAt(0);

                    return true;
                }
                SetSyncError(TBMDSyncTypes.LISTITEM_NOTFOUND, "No AppointmentRMOItem found!");
                return false;
            } catch (Exception e) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_GET_APPOINTMENTRMOLISTNEXT, e.Message + "\r\n" + e.StackTrace);
                return false;
            }
        }
    }
}
