/*
 * Contact side of the Exchange Web Services sync client. The public add, update, delete and list
 * methods each get an ExchangeService for the sync user through GetService and convert between the
 * plugin contact object and an EWS Contact. On an exception they pass the message and stack trace
 * to SetSyncError and return false. AssignToExchangeContact writes only the fields chosen by the
 * contact's UpdateFields string, while AssignToVALNENEXContact and AssignToVALNENEXMail copy EWS
 * items back into plugin objects. FContactList is shared state: GetContactList clears and refills
 * it, and GetContactListNext then drains it front to back, one record per call, so the two must be
 * called in that order.
 */
using System;
using System.Collections.Generic;
using RemObjects.Hydra;
using Microsoft.Exchange.WebServices.Data;
using System.Net.Security;
using Microsoft.Exchange.WebServices.Autodiscover;
using System.Security.Cryptography.X509Certificates;

namespace VALNENEX.TorsaRix {
    public partial class BMDEWSClient {
        #region Contact-Operationen
        /// <summary>
        /// Creates a new EWS contact bound to the user's service, fills it from the plugin object
        /// and saves it into the folder that GetFolderID returns for contact merge data. Success is
        /// signalled only by the plugin object receiving the new Exchange item id as its UID.
        /// </summary>
        public bool AddContact(IBMDSyncUserObj AUserObj, IBMDSyncContactObj AContactObj) {
            // Clearing UID first makes the final check reflect this call alone: if the service is
            // missing, assignment fails or the save fails, UID stays empty and the method returns
            // false.
            AContactObj.UID = "";
            try {
                ExchangeService lService = GetService(AUserObj);
                if (lService != null) {
                    Microsoft.Exchange.WebServices.Data.Contact lContact = new Microsoft.Exchange.WebServices.Data.Contact(lService);
                    if (AssignToExchangeContact(AContactObj, lContact)) {
                        if (IntSaveContact(lContact, GetFolderID(AUserObj, TBMDMergeData.mdContact, false))) {
                            // The Id is read after IntSaveContact so that the identifier of the
                            // saved item is copied back to the plugin object, which later update
                            // and delete calls use to find it.
                            AContactObj.UID = lContact.Id.ToString();
                        }
                    }
                }
                // Called after the save attempt and before the UID check that decides the result.
                SetServerVersion(lService);
                return AContactObj.UID != "";
            } catch (Exception eError) {
                // Message and stack trace are joined with CRLF into one error text; every public
                // method in this file reports exceptions this way under its own error code.
                SetSyncError(TBMDSyncTypes.INT_ERROR_ADD_CONTACT, eError.Message + "\r\n" + eError.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Finds the existing Exchange contact by the plugin's BMDID and the item id built from UID
        /// and ChangeKey, overlays the selected fields and writes it back with
        /// ConflictResolutionMode.AlwaysOverwrite, so the update is not rejected when the stored
        /// ChangeKey is older than the server's.
        /// </summary>
        public bool UpdateContact(IBMDSyncUserObj AUserObj, IBMDSyncContactObj AContactObj) {
            try {
                ExchangeService lService = GetService(AUserObj);
                if (lService != null) {
                    Microsoft.Exchange.WebServices.Data.Contact lContact = null;
                    // GetContactFromIDs fills lContact through the ref parameter; TextAsHTML is
                    // passed along with the ids. If it returns false, nothing is assigned and the
                    // method returns false below without calling SetSyncError itself.
                    if (GetContactFromIDs(lService, AUserObj, AContactObj.BMDID, TBMDSyncTypes.GetVALNENEXItemID(AContactObj.UID, AContactObj.ChangeKey), AContactObj.TextAsHTML, ref lContact)) {
                        if (AssignToExchangeContact(AContactObj, lContact)) {
                            return IntUpdateContact(lContact, ConflictResolutionMode.AlwaysOverwrite);
                        }
                    }
                }
                // Reached when the service is missing, the contact is not found or assignment
                // fails; the caller gets false with no distinction between these cases.
                return false;
            } catch (Exception eError) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_UPDATE_CONTACT, eError.Message + "\r\n" + eError.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Finds the contact the same way UpdateContact does and removes it with
        /// DeleteMode.HardDelete, which in EWS deletes the item permanently instead of moving it to
        /// Deleted Items.
        /// </summary>
        public bool DeleteContact(IBMDSyncUserObj AUserObj, IBMDSyncContactObj AContactObj) {
            try {
                ExchangeService lService = GetService(AUserObj);
                if (lService != null) {
                    Microsoft.Exchange.WebServices.Data.Contact lContact = null;
                    if (GetContactFromIDs(lService, AUserObj, AContactObj.BMDID, TBMDSyncTypes.GetVALNENEXItemID(AContactObj.UID, AContactObj.ChangeKey), AContactObj.TextAsHTML, ref lContact)) {
                        return IntDeleteContact(lContact, DeleteMode.HardDelete);
                    }
                }
                return false;
            } catch (Exception eError) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_DELETE_CONTACT, eError.Message + "\r\n" + eError.StackTrace);
                return false;
            }
        }

        // Contact- Anfrageoperationen
        /// <summary>
        /// Liest die Kontakte des Kontakt-Sync-Ordners ein
        /// </summary>
        /// <param name="AUserObj"></param>
        /// <returns></returns>
        public bool GetContactList(IBMDSyncUserObj AUserObj, int ACount) {
            // Fills FContactList for later consumption by GetContactListNext; ACount is passed
            // unchanged to IntGetContactList.
            try {
                // The list is created on first use and then reused by every later call on this
                // client.
                if (FContactList == null) {
                    FContactList = new List<IBMDSyncContactObj>();
                }
                // Clearing happens before GetService, so entries left unread from an earlier
                // listing are discarded and, if no service can be obtained, the list stays empty
                // rather than stale.
                FContactList.Clear();
                ExchangeService lService = GetService(AUserObj);
                if (lService != null) {
                    return IntGetContactList(lService, AUserObj, FContactList, ACount);
                } else {
                    return false;
                }
            } catch (Exception eError) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_GET_CONTACTLIST, eError.Message + "\r\n" + eError.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Liest die nächste ContactID aus der (vorher mit <see cref="GetContactList"/> gefüllten) Kontaktliste aus
        /// </summary>
        /// <param name="AContactObj">Kontakt-Objekt</param>
        /// <returns>True, wenn ein weiterer Datensatz eingelesen werden konnte</returns>
        public bool GetContactListNext(IBMDSyncContactObj AContactObj) {
            try {
                // A null list means GetContactList has not created it yet; this gets its own error
                // code, separate from the empty-list case below.
                if (FContactList == null) {
                    SetSyncError(TBMDSyncTypes.INT_ERROR_NOT_ASSIGNED_CONTACTLIST, "The Contactlist ist not assigned!");
                    return false;
                }
                // Works as a queue: the first entry is copied into the caller's object with Assign
                // and then removed. With three entries, four calls return true, true, true and
                // then false with LISTITEM_NOTFOUND.
                if (FContactList.Count > 0) {
                    AContactObj.Assign(FContactList[0]);
                    FContactList.RemoveAt(0);
                    return true;
                } else {
                    // Running out of entries also sets a sync error, with LISTITEM_NOTFOUND rather
                    // than the exception code used in the catch below.
                    SetSyncError(TBMDSyncTypes.LISTITEM_NOTFOUND, "No ContactItem found!");
                    return false;
                }
            } catch (Exception eError) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_GET_CONTACTLISTNEXT, eError.Message + "\r\n" + eError.StackTrace);
                return false;
            }
        }
        #endregion

        #region intern
        #region Kontakt-Operationen
        /// <summary>
        /// Baut aus einem EwsKontakt ein IBMDPlugin-Kontakt
        /// </summary>
        /// <param name="ASourceContact">Datenquelle</param>
        /// <param name="ADestContact">Datenziel</param>
        /// <returns></returns>
        protected bool AssignToVALNENEXContact(Microsoft.Exchange.WebServices.Data.Contact ASourceContact, IBMDSyncContactObj ADestContact) {
            // Copies the EWS contact into the plugin object. Optional parts such as the title,
            // email slots, business address and note are set to an empty string before they are
            // read, so a contact without them does not keep values left in the destination by an
            // earlier assignment.
            try {
                // UID and ChangeKey are the pair that UpdateContact and DeleteContact later pass
                // to GetVALNENEXItemID to locate this item again.
                ADestContact.UID = ASourceContact.Id.ToString();
                ADestContact.ChangeKey = ASourceContact.Id.ChangeKey;

                object lBMDID;
                // The sync id lives in a named string property in the PublicStrings set;
                // AssignToExchangeContact writes the same name and type, so both definitions must
                // stay identical for the id to round-trip.
                ExtendedPropertyDefinition lProperty_BMDID = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "VALNENEX_SYNC_ID", MapiPropertyType.String);
                // When the contact has no such property, TryGetProperty leaves lBMDID null and the
                // null string is handed to GetStringDef with an empty default.
                ASourceContact.TryGetProperty(lProperty_BMDID, out lBMDID);
                ADestContact.BMDID = TBMDSyncTypes.GetStringDef((string)lBMDID, "");

                ADestContact.Created = TBMDSyncTypes.DateTimeDef(ASourceContact.DateTimeCreated, DateTime.MinValue);
                ADestContact.Lastmodified = TBMDSyncTypes.DateTimeDef(ASourceContact.LastModifiedTime, DateTime.MinValue);
                ADestContact.IsReadOnly = false;

                ADestContact.Vorname = TBMDSyncTypes.GetStringDef(ASourceContact.GivenName, "");
                ADestContact.Vorname2 = TBMDSyncTypes.GetStringDef(ASourceContact.MiddleName, "");
                ADestContact.Nachname = TBMDSyncTypes.GetStringDef(ASourceContact.Surname, "");
                ADestContact.Namenzusatz = TBMDSyncTypes.GetStringDef(ASourceContact.Generation, "");
                // Title and full name come from CompleteName, which may be null, so both are
                // cleared first and only overwritten when it exists.
                ADestContact.Titel = "";
                ADestContact.Name_gesamt = "";
                if (ASourceContact.CompleteName != null) {
                    ADestContact.Titel = TBMDSyncTypes.GetStringDef(ASourceContact.CompleteName.Title, "");
                    ADestContact.Name_gesamt = TBMDSyncTypes.GetStringDef(ASourceContact.CompleteName.FullName, "");
                }

                ADestContact.Firma = TBMDSyncTypes.GetStringDef(ASourceContact.CompanyName, "");
                ADestContact.Position = TBMDSyncTypes.GetStringDef(ASourceContact.JobTitle, "");

                EmailAddress lEmailAddress = null;
                // EmailAddresses has three fixed slots, each read separately. lEmailAddress is
                // reset to null between lookups and each plugin field is cleared before its
                // lookup.
                ASourceContact.EmailAddresses.TryGetValue(EmailAddressKey.EmailAddress1, out lEmailAddress);
                ADestContact.Email = "";
                if (lEmailAddress != null)
                    ADestContact.Email = TBMDSyncTypes.GetStringDef(lEmailAddress.Address, "");
                lEmailAddress = null;
                ASourceContact.EmailAddresses.TryGetValue(EmailAddressKey.EmailAddress2, out lEmailAddress);
                ADestContact.Email2 = "";
                if (lEmailAddress != null)
                    ADestContact.Email2 = TBMDSyncTypes.GetStringDef(lEmailAddress.Address, "");
                lEmailAddress = null;
                ASourceContact.EmailAddresses.TryGetValue(EmailAddressKey.EmailAddress3, out lEmailAddress);
                ADestContact.Email3 = "";
                if (lEmailAddress != null)
                    ADestContact.Email3 = TBMDSyncTypes.GetStringDef(lEmailAddress.Address, "");
                ADestContact.Homepage = ASourceContact.BusinessHomePage;

                string lPhonnumber;
                // One variable is reused for all six phone keys, mapping business, business 2,
                // home, home 2, business fax and mobile onto the plugin's phone fields in that
                // order.
                ASourceContact.PhoneNumbers.TryGetValue(PhoneNumberKey.BusinessPhone, out lPhonnumber);
                ADestContact.Telefonnummer = TBMDSyncTypes.GetStringDef(lPhonnumber, "");
                ASourceContact.PhoneNumbers.TryGetValue(PhoneNumberKey.BusinessPhone2, out lPhonnumber);
                ADestContact.Telefonnummer2 = TBMDSyncTypes.GetStringDef(lPhonnumber, "");
                ASourceContact.PhoneNumbers.TryGetValue(PhoneNumberKey.HomePhone, out lPhonnumber);
                ADestContact.Privatnummer = TBMDSyncTypes.GetStringDef(lPhonnumber, "");
                ASourceContact.PhoneNumbers.TryGetValue(PhoneNumberKey.HomePhone2, out lPhonnumber);
                ADestContact.Privatnummer2 = TBMDSyncTypes.GetStringDef(lPhonnumber, "");
                ASourceContact.PhoneNumbers.TryGetValue(PhoneNumberKey.BusinessFax, out lPhonnumber);
                ADestContact.Faxnummer = TBMDSyncTypes.GetStringDef(lPhonnumber, "");
                ASourceContact.PhoneNumbers.TryGetValue(PhoneNumberKey.MobilePhone, out lPhonnumber);
                ADestContact.Handynummer = TBMDSyncTypes.GetStringDef(lPhonnumber, "");

                // Address fields are cleared first so a contact without a business address ends
                // with all of them empty.
                ADestContact.Strasse = "";
                ADestContact.Stadt = "";
                ADestContact.Bundesland = "";
                ADestContact.Land = "";
                ADestContact.Plz = "";
                ADestContact.Adresse_gesamt = "";
                // Only the business address is read; other address kinds stored on the contact are
                // not copied.
                if (ASourceContact.PhysicalAddresses.Contains(PhysicalAddressKey.Business)) {
                    PhysicalAddressEntry lBusinessAdress = ASourceContact.PhysicalAddresses[PhysicalAddressKey.Business];
                    ADestContact.Strasse = TBMDSyncTypes.GetStringDef(lBusinessAdress.Street, "");
                    ADestContact.Stadt = TBMDSyncTypes.GetStringDef(lBusinessAdress.City, "");
                    ADestContact.Bundesland = TBMDSyncTypes.GetStringDef(lBusinessAdress.State, "");
                    ADestContact.Land = TBMDSyncTypes.GetStringDef(lBusinessAdress.CountryOrRegion, "");
                    ADestContact.Plz = TBMDSyncTypes.GetStringDef(lBusinessAdress.PostalCode, "");
                    // Joins postcode, city, street and country with spaces, trimming after each
                    // step so empty parts leave no extra blanks. Plz "1010", Stadt "Wien", empty
                    // Strasse and Land "AT" give "1010 Wien", then "1010 Wien" again, then "1010
                    // Wien AT".
                    ADestContact.Adresse_gesamt = (((ADestContact.Plz + " " + ADestContact.Stadt).Trim() + " " + ADestContact.Strasse).Trim() + " " + ADestContact.Land).Trim();
                }
                ADestContact.Standardadresse = 1; //hier kann die EWS keine Adressseparierung

                ADestContact.Notiz = "";
                // True only when a body exists and its type is HTML; the flag also gates
                // attachment reading at the end of this method.
                ADestContact.TextAsHTML = ASourceContact.Body != null && ASourceContact.Body.BodyType == BodyType.HTML;
                if (ASourceContact.Body != null) {
                    ADestContact.Notiz = TBMDSyncTypes.GetStringDef(ASourceContact.Body.Text, "");
                }
                // Birthday gets its own try, so an exception while reading it only yields
                // DateTime.MinValue instead of failing the whole conversion through the outer
                // catch.
                try {
                    ADestContact.Geburtstag = TBMDSyncTypes.DateTimeDef(ASourceContact.Birthday, DateTime.MinValue);
                } catch {
                    ADestContact.Geburtstag = DateTime.MinValue;
                }
                ADestContact.Addressbuch = "";
                ADestContact.Saveas = TBMDSyncTypes.GetStringDef(ASourceContact.FileAs, "");

                // Attachments are reported only for contacts with an HTML body: a plain-text
                // contact with attachments gets HasAttachment false, and IntGetAttachmentList is
                // not called for it.
                ADestContact.HasAttachment = ASourceContact.Attachments != null && ASourceContact.Attachments.Count > 0 && ADestContact.TextAsHTML;
                if (ADestContact.HasAttachment) {
                    IntGetAttachmentList(ASourceContact);
                }
                return true;
            } catch (Exception eError) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_ASSIGN_BMDCONTACT, eError.Message + "\r\n" + eError.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// A field counts as selected when the list names it or contains ufAll, so one ufAll entry
        /// selects every field. Any exception, such as one from a null list, yields false.
        /// </summary>
        protected bool IntContains(List<TBMDContactUpdateField> AUpdateFieldsList, TBMDContactUpdateField AField) {
            try {
                return AUpdateFieldsList.Contains(TBMDContactUpdateField.ufAll) || AUpdateFieldsList.Contains(AField);
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Parses a comma-separated list of integer codes: "1, 3,,x" yields the fields numbered 1
        /// and 3, because blank entries are skipped and "x" fails Convert.ToInt32 and is dropped by
        /// the empty catch. The cast does not check that a number is a defined member, so an
        /// unknown code is kept but matches no field in IntContains.
        /// </summary>
        protected List<TBMDContactUpdateField> GetUpdateFieldList(string AUpdateFieldString) {
            // A null AUpdateFieldString throws here; the exception reaches the caller's catch, so
            // AssignToExchangeContact then reports INT_ERROR_ASSIGN_CONTACT and returns false.
            string[] lList = AUpdateFieldString.Split(',');
            List<TBMDContactUpdateField> lFieldList = new List<TBMDContactUpdateField>();
            for (int i = 0; i < lList.Length; i++) {
                if (lList[i].Trim() != string.Empty) {
                    try {
                        TBMDContactUpdateField lField = (TBMDContactUpdateField)Convert.ToInt32(lList[i].Trim());
                        lFieldList.Add(lField);
                    } catch {
                        ;
                    }
                }
            }
            return lFieldList;
        }

        /// <summary>
        /// Baut aus einem IBMDPlugin-Kontakt einen EwsKontakt
        /// </summary>
        /// <param name="ASourceContact">Datenquelle</param>
        /// <param name="ADestContact">Datenziel</param>
        /// <returns></returns>
        protected bool AssignToExchangeContact(IBMDSyncContactObj ASourceContact, Microsoft.Exchange.WebServices.Data.Contact ADestContact) {
            try {
                // The parsed list decides which plugin fields are written. With an empty list none
                // of the selectable fields are written, while the sync id (when non-empty) and
                // FileAsMapping are still set.
                List<TBMDContactUpdateField> lUpdateFieldList = GetUpdateFieldList(ASourceContact.UpdateFields);

                // BMDID is normalised on the source object itself, so the caller's plugin object
                // is changed as a side effect.
                ASourceContact.BMDID = TBMDSyncTypes.GetStringDef(ASourceContact.BMDID, "");
                if (ASourceContact.BMDID.Trim() != "") {
                    ExtendedPropertyDefinition lExtendedPropertyDef_VALNENEX_SYNC_ID = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "VALNENEX_SYNC_ID", MapiPropertyType.String);
                    // Writing the sync id lets AssignToVALNENEXContact read it back when the
                    // contact is listed again.
                    ADestContact.SetExtendedProperty(lExtendedPropertyDef_VALNENEX_SYNC_ID, ASourceContact.BMDID);
                }

                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufVorname)) ADestContact.GivenName = TBMDSyncTypes.GetStringDef(ASourceContact.Vorname, "");
                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufVorname2)) ADestContact.MiddleName = TBMDSyncTypes.GetStringDef(ASourceContact.Vorname2, "");
                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufNachname)) ADestContact.Surname = TBMDSyncTypes.GetStringDef(ASourceContact.Nachname, "");
                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufNamenzusatz)) ADestContact.Generation = TBMDSyncTypes.GetStringDef(ASourceContact.Namenzusatz, "");
                // Set on every call, so Exchange files each added or updated contact as "Surname,
                // GivenName".
                ADestContact.FileAsMapping = FileAsMapping.LastCommaFirst;
                // The title is written through an extended property addressed by a numeric tag,
                // and only when non-empty, so an empty title never clears a stored one.
                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufTitel) && TBMDSyncTypes.GetStringDef(ASourceContact.Titel, "") != "") {
                    ExtendedPropertyDefinition lExtendedPropertyDef_Titel = new ExtendedPropertyDefinition(14917, MapiPropertyType.String);
                    ADestContact.SetExtendedProperty(lExtendedPropertyDef_Titel, ASourceContact.Titel);
                }

                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufFirma)) ADestContact.CompanyName = TBMDSyncTypes.GetStringDef(ASourceContact.Firma, "");
                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufPosition)) ADestContact.JobTitle = TBMDSyncTypes.GetStringDef(ASourceContact.Position, "");

                // Email and phone slots share one rule: a selected, non-empty value replaces the
                // slot, and an empty value leaves the stored Exchange entry untouched. Names,
                // company, position and homepage, by contrast, are written even when empty.
                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufEmail) && TBMDSyncTypes.GetStringDef(ASourceContact.Email, "") != "") ADestContact.EmailAddresses[EmailAddressKey.EmailAddress1] = new EmailAddress(TBMDSyncTypes.GetStringDef(ASourceContact.Email, ""));
                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufEmail2) && TBMDSyncTypes.GetStringDef(ASourceContact.Email2, "") != "") ADestContact.EmailAddresses[EmailAddressKey.EmailAddress2] = new EmailAddress(TBMDSyncTypes.GetStringDef(ASourceContact.Email2, ""));
                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufEmail3) && TBMDSyncTypes.GetStringDef(ASourceContact.Email3, "") != "") ADestContact.EmailAddresses[EmailAddressKey.EmailAddress3] = new EmailAddress(TBMDSyncTypes.GetStringDef(ASourceContact.Email3, ""));
                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufHomepage)) ADestContact.BusinessHomePage = TBMDSyncTypes.GetStringDef(ASourceContact.Homepage, "");
                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufTelefonnummer) && TBMDSyncTypes.GetStringDef(ASourceContact.Telefonnummer, "") != "") ADestContact.PhoneNumbers[PhoneNumberKey.BusinessPhone] = TBMDSyncTypes.GetStringDef(ASourceContact.Telefonnummer, "");
                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufTelefonnummer2) && TBMDSyncTypes.GetStringDef(ASourceContact.Telefonnummer2, "") != "") ADestContact.PhoneNumbers[PhoneNumberKey.BusinessPhone2] = TBMDSyncTypes.GetStringDef(ASourceContact.Telefonnummer2, "");
                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufPrivatnummer) && TBMDSyncTypes.GetStringDef(ASourceContact.Privatnummer, "") != "") ADestContact.PhoneNumbers[PhoneNumberKey.HomePhone] = TBMDSyncTypes.GetStringDef(ASourceContact.Privatnummer, "");
                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufPrivatnummer2) && TBMDSyncTypes.GetStringDef(ASourceContact.Privatnummer2, "") != "") ADestContact.PhoneNumbers[PhoneNumberKey.HomePhone2] = TBMDSyncTypes.GetStringDef(ASourceContact.Privatnummer2, "");
                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufFaxnummer) && TBMDSyncTypes.GetStringDef(ASourceContact.Faxnummer, "") != "") ADestContact.PhoneNumbers[PhoneNumberKey.BusinessFax] = TBMDSyncTypes.GetStringDef(ASourceContact.Faxnummer, "");
                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufHandynummer) && TBMDSyncTypes.GetStringDef(ASourceContact.Handynummer, "") != "") ADestContact.PhoneNumbers[PhoneNumberKey.MobilePhone] = TBMDSyncTypes.GetStringDef(ASourceContact.Handynummer, "");

                // The business address is touched only when at least one selected address part is
                // non-empty, so a contact without address data gets no empty address entry.
                if ((IntContains(lUpdateFieldList, TBMDContactUpdateField.ufStrasse) && TBMDSyncTypes.GetStringDef(ASourceContact.Strasse, "") != "") ||
                    (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufStadt) && TBMDSyncTypes.GetStringDef(ASourceContact.Stadt, "") != "") ||
                    (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufBundesland) && TBMDSyncTypes.GetStringDef(ASourceContact.Bundesland, "") != "") ||
                    (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufPlz) && TBMDSyncTypes.GetStringDef(ASourceContact.Plz, "") != "") ||
                    (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufLand) && TBMDSyncTypes.GetStringDef(ASourceContact.Land, "") != "")) {
                    // Es wird nur die Geschäftsadresse unterstützt
                    PhysicalAddressEntry lAdresse = null;
                    // An existing business entry is edited in place, keeping unselected or empty
                    // parts as stored. A missing entry is created, added and also made the postal
                    // address.
                    if (ADestContact.PhysicalAddresses.Contains(PhysicalAddressKey.Business)) {
                        lAdresse = ADestContact.PhysicalAddresses[PhysicalAddressKey.Business];
                    } else {
                        lAdresse = new PhysicalAddressEntry();
                        ADestContact.PhysicalAddresses[PhysicalAddressKey.Business] = lAdresse;
                        ADestContact.PostalAddressIndex = PhysicalAddressIndex.Business;
                    }
                    if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufStrasse) && TBMDSyncTypes.GetStringDef(ASourceContact.Strasse, "") != "") lAdresse.Street = TBMDSyncTypes.GetStringDef(ASourceContact.Strasse, "");
                    if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufStadt) && TBMDSyncTypes.GetStringDef(ASourceContact.Stadt, "") != "") lAdresse.City = TBMDSyncTypes.GetStringDef(ASourceContact.Stadt, "");
                    if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufBundesland) && TBMDSyncTypes.GetStringDef(ASourceContact.Bundesland, "") != "") lAdresse.State = TBMDSyncTypes.GetStringDef(ASourceContact.Bundesland, "");
                    if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufPlz) && TBMDSyncTypes.GetStringDef(ASourceContact.Plz, "") != "") lAdresse.PostalCode = TBMDSyncTypes.GetStringDef(ASourceContact.Plz, "");
                    if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufLand) && TBMDSyncTypes.GetStringDef(ASourceContact.Land, "") != "") lAdresse.CountryOrRegion = TBMDSyncTypes.GetStringDef(ASourceContact.Land, "");
                }

                // When selected, the note replaces the whole body, with its type chosen by
                // GetBodyType from TextAsHTML; unlike phone and email, an empty note still
                // overwrites an existing body.
                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufNotiz))
                    ADestContact.Body = new MessageBody(GetBodyType(ASourceContact.TextAsHTML), TBMDSyncTypes.GetStringDef(ASourceContact.Notiz, ""));
                // The birthday is copied as is, including a DateTime.MinValue coming from a
                // contact that had none on the Exchange side.
                if (IntContains(lUpdateFieldList, TBMDContactUpdateField.ufGeburtstag)) ADestContact.Birthday = ASourceContact.Geburtstag;

                return true;
            } catch (Exception eError) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_ASSIGN_CONTACT, eError.Message + "\r\n" + eError.StackTrace);
                return false;
            }
        }
        #endregion
        #region Mail-Operationen
        /// <summary>
        /// Baut aus einem EWS-Mail ein IBMDPlugin-Mail
        /// </summary>
        /// <param name="ASourceMail">Datenquelle</param>
        /// <param name="ADestMail">Datenziel</param>
        /// <returns></returns>
        protected bool AssignToVALNENEXMail(Microsoft.Exchange.WebServices.Data.EmailMessage ASourceMail, IBMDSyncMailObj ADestMail, bool AReadAttachments) {
            // Converts an EWS message into a plugin mail object: ids and timestamps, sender,
            // recipient lists flattened by GetEMailAddressesAsString, subject, body, attachments
            // and a retry flag property. Any exception is reported as INT_ERROR_ASSIGN_BMDMAIL
            // with a false result.
            try {
                ADestMail.UID = ASourceMail.Id.ToString();
                ADestMail.ChangeKey = ASourceMail.Id.ChangeKey;
                ADestMail.Created = TBMDSyncTypes.DateTimeDef(ASourceMail.DateTimeCreated, DateTime.MinValue);
                ADestMail.Lastmodified = TBMDSyncTypes.DateTimeDef(ASourceMail.LastModifiedTime, DateTime.MinValue);
                ADestMail.MailFrom = "";
                // From may be null, so MailFrom is cleared first and only filled when a sender
                // exists.
                if (ASourceMail.From != null) {
                    ADestMail.MailFrom = TBMDSyncTypes.GetStringDef(ASourceMail.From.Address, "");
                }
                ADestMail.MailTo = GetEMailAddressesAsString(ASourceMail.ToRecipients);
                ADestMail.CC = GetEMailAddressesAsString(ASourceMail.CcRecipients);
                ADestMail.BCC = GetEMailAddressesAsString(ASourceMail.BccRecipients);

                ADestMail.Subject = TBMDSyncTypes.GetStringDef(ASourceMail.Subject, "");
                ADestMail.TextAsHTML = ASourceMail.Body != null && ASourceMail.Body.BodyType == BodyType.HTML;
                ADestMail.MailText = "";
                if (ASourceMail.Body != null) {
                    ADestMail.MailText = TBMDSyncTypes.GetStringDef(ASourceMail.Body.Text, "");
                }
                // Unlike contacts, mail attachments are reported regardless of body type, and
                // IntGetAttachmentList runs only when the caller passes AReadAttachments as true.
                ADestMail.HasAttachment = ASourceMail.Attachments != null && ASourceMail.Attachments.Count > 0;
                if (AReadAttachments && ADestMail.HasAttachment) {
                    IntGetAttachmentList(ASourceMail);
                }

                object lPropertyValue;
                // The retry flag is a named string property in the PublicStrings set; the value
                // read from it is stored in ReplyFlag, and a message without it gets a null string
                // handed to GetStringDef.
                ExtendedPropertyDefinition lExtendedProperty_GBMD_RETRYFLAG = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "VALNENEX_RETRYFLAG", MapiPropertyType.String);
                ASourceMail.TryGetProperty(lExtendedProperty_GBMD_RETRYFLAG, out lPropertyValue);
                ADestMail.ReplyFlag = TBMDSyncTypes.GetStringDef((string)lPropertyValue, "");
                return true;
            } catch (Exception eError) {
                SetSyncError(TBMDSyncTypes.INT_ERROR_ASSIGN_BMDMAIL, eError.Message + "\r\n" + eError.StackTrace);
                return false;
            }
        }
        #endregion
        #endregion
    }
}
