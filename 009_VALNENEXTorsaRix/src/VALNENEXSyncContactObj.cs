/*
 * Carrier for one contact handed between host and plugin: plain properties backed by fields, strings
 * start empty, dates at DateTime.MinValue. UpdateFields is the comma list of TBMDContactUpdateField
 * numbers an Add/Update applies ("0" = all). Assign copies every property.
 */
namespace VALNENEX.TorsaRix {
    using System;
    using RemObjects.Hydra.CrossPlatform;

    /// <summary>
    /// Callers reach this object through IBMDSyncContactObj. A property added to that interface
    /// needs a field, a property, a constructor line if it is a string, and a line in Assign.
    /// </summary>
    public class VALNENEXSyncContactObj : IBMDSyncContactObj, IHYCrossPlatformInterface {
        /// <summary>
        /// All 31 of these strings are set to string.Empty in the constructor, so a new object has
        /// no null strings. The German-named fields are used as they stand.
        /// </summary>
        private string FUID, FBMDID, FChangeKey, FUpdateFields, FTitel, FVorname, FVorname2, FNachname, FNamenzusatz, FName_gesamt, FFirma, FPosition, FSaveas, FEmail, FEmail2, FEmail3, FHomepage, FTelefonnummer, FTelefonnummer2, FPrivatnummer, FPrivatnummer2, FFaxnummer, FHandynummer, FStrasse, FStadt, FBundesland, FLand, FPlz, FAdresse_gesamt, FNotiz, FAddressbuch;
        /// <summary>
        /// Created, Lastmodified and Geburtstag are never set by the constructor, so each starts at
        /// DateTime.MinValue.
        /// </summary>
        private DateTime FCreated, FLastmodified, FGeburtstag;
        /// <summary>
        /// IsReadOnly is only stored. No setter in this class checks it, so the object stays
        /// writable whatever the flag says.
        /// </summary>
        private bool FTextAsHTML, FIsReadOnly, FHasAttachment;
        /// <summary>
        /// Never set by the constructor, so Standardadresse starts at 0. No code here links it to
        /// the address fields.
        /// </summary>
        private int FStandardadresse;

        public string UID { get { return this.FUID; } set { this.FUID = value; } }
        public string BMDID { get { return this.FBMDID; } set { this.FBMDID = value; } }
        public string ChangeKey { get { return this.FChangeKey; } set { this.FChangeKey = value; } }
        public DateTime Created { get { return this.FCreated; } set { this.FCreated = value; } }
        public DateTime Lastmodified { get { return this.FLastmodified; } set { this.FLastmodified = value; } }
        public bool TextAsHTML { get { return this.FTextAsHTML; } set { this.FTextAsHTML = value; } }
        public bool IsReadOnly { get { return this.FIsReadOnly; } set { this.FIsReadOnly = value; } }
        /// <summary>
        /// The list is held as raw text and is neither parsed nor validated here. An unset list is
        /// the empty string, which is a different value from "0".
        /// </summary>
        public string UpdateFields { get { return this.FUpdateFields; } set { this.FUpdateFields = value; } }
        public string Titel { get { return this.FTitel; } set { this.FTitel = value; } }
        public string Vorname { get { return this.FVorname; } set { this.FVorname = value; } }
        public string Vorname2 { get { return this.FVorname2; } set { this.FVorname2 = value; } }
        public string Nachname { get { return this.FNachname; } set { this.FNachname = value; } }
        public string Namenzusatz { get { return this.FNamenzusatz; } set { this.FNamenzusatz = value; } }
        /// <summary>
        /// Name_gesamt is stored as given. It is never built from Titel, Vorname, Nachname or
        /// Namenzusatz, so changing a part leaves the combined name stale unless it is set too.
        /// </summary>
        public string Name_gesamt { get { return this.FName_gesamt; } set { this.FName_gesamt = value; } }
        public string Firma { get { return this.FFirma; } set { this.FFirma = value; } }
        public string Position { get { return this.FPosition; } set { this.FPosition = value; } }
        public string Saveas { get { return this.FSaveas; } set { this.FSaveas = value; } }
        public string Email { get { return this.FEmail; } set { this.FEmail = value; } }
        public string Email2 { get { return this.FEmail2; } set { this.FEmail2 = value; } }
        public string Email3 { get { return this.FEmail3; } set { this.FEmail3 = value; } }
        public string Homepage { get { return this.FHomepage; } set { this.FHomepage = value; } }
        public string Telefonnummer { get { return this.FTelefonnummer; } set { this.FTelefonnummer = value; } }
        public string Telefonnummer2 { get { return this.FTelefonnummer2; } set { this.FTelefonnummer2 = value; } }
        public string Privatnummer { get { return this.FPrivatnummer; } set { this.FPrivatnummer = value; } }
        public string Privatnummer2 { get { return this.FPrivatnummer2; } set { this.FPrivatnummer2 = value; } }
        public string Faxnummer { get { return this.FFaxnummer; } set { this.FFaxnummer = value; } }
        public string Handynummer { get { return this.FHandynummer; } set { this.FHandynummer = value; } }
        public string Strasse { get { return this.FStrasse; } set { this.FStrasse = value; } }
        public string Stadt { get { return this.FStadt; } set { this.FStadt = value; } }
        public string Bundesland { get { return this.FBundesland; } set { this.FBundesland = value; } }
        public string Land { get { return this.FLand; } set { this.FLand = value; } }
        public string Plz { get { return this.FPlz; } set { this.FPlz = value; } }
        /// <summary>
        /// Adresse_gesamt likewise is never rebuilt from Strasse, Plz, Stadt, Bundesland or Land,
        /// so each must be kept in line by the caller.
        /// </summary>
        public string Adresse_gesamt { get { return this.FAdresse_gesamt; } set { this.FAdresse_gesamt = value; } }
        public int Standardadresse { get { return this.FStandardadresse; } set { this.FStandardadresse = value; } }
        public string Notiz { get { return this.FNotiz; } set { this.FNotiz = value; } }
        public DateTime Geburtstag { get { return this.FGeburtstag; } set { this.FGeburtstag = value; } }
        public string Addressbuch { get { return this.FAddressbuch; } set { this.FAddressbuch = value; } }
        public bool HasAttachment { get { return this.FHasAttachment; } set { this.FHasAttachment = value; } }

        /// <summary>
        /// The constructor sets strings only. Bools stay false, Standardadresse stays 0 and the
        /// three dates stay at DateTime.MinValue.
        /// </summary>
        public VALNENEXSyncContactObj() {
            this.UID = string.Empty;
            this.BMDID = string.Empty;
            this.ChangeKey = string.Empty;
            this.UpdateFields = string.Empty;
            this.Titel = string.Empty;
            this.Vorname = string.Empty;
            this.Vorname2 = string.Empty;
            this.Nachname = string.Empty;
            this.Namenzusatz = string.Empty;
            this.Name_gesamt = string.Empty;
            this.Firma = string.Empty;
            this.Position = string.Empty;
            this.Saveas = string.Empty;
            this.Email = string.Empty;
            this.Email2 = string.Empty;
            this.Email3 = string.Empty;
            this.Homepage = string.Empty;
            this.Telefonnummer = string.Empty;
            this.Telefonnummer2 = string.Empty;
            this.Privatnummer = string.Empty;
            this.Privatnummer2 = string.Empty;
            this.Faxnummer = string.Empty;
            this.Handynummer = string.Empty;
            this.Strasse = string.Empty;
            this.Stadt = string.Empty;
            this.Bundesland = string.Empty;
            this.Land = string.Empty;
            this.Plz = string.Empty;
            this.Adresse_gesamt = string.Empty;
            this.Notiz = string.Empty;
            this.Addressbuch = string.Empty;
        }

        /// <summary>
        /// Strings are copied as they come, with no empty default, so a null on the source stays
        /// null here. A null source throws on the first read, before any member changes. Because
        /// UpdateFields and IsReadOnly are copied too, the copy carries the same field selection
        /// and read-only flag as the source.
        /// </summary>
        public void Assign(IBMDSyncContactObj ASourceContactObj) {
            this.UID = ASourceContactObj.UID;
            this.BMDID = ASourceContactObj.BMDID;
            this.ChangeKey = ASourceContactObj.ChangeKey;
            this.Created = ASourceContactObj.Created;
            this.Lastmodified = ASourceContactObj.Lastmodified;
            this.TextAsHTML = ASourceContactObj.TextAsHTML;
            this.IsReadOnly = ASourceContactObj.IsReadOnly;
            this.UpdateFields = ASourceContactObj.UpdateFields;
            this.Titel = ASourceContactObj.Titel;
            this.Vorname = ASourceContactObj.Vorname;
            this.Vorname2 = ASourceContactObj.Vorname2;
            this.Nachname = ASourceContactObj.Nachname;
            this.Namenzusatz = ASourceContactObj.Namenzusatz;
            this.Name_gesamt = ASourceContactObj.Name_gesamt;
            this.Firma = ASourceContactObj.Firma;
            this.Position = ASourceContactObj.Position;
            this.Saveas = ASourceContactObj.Saveas;
            this.Email = ASourceContactObj.Email;
            this.Email2 = ASourceContactObj.Email2;
            this.Email3 = ASourceContactObj.Email3;
            this.Homepage = ASourceContactObj.Homepage;
            this.Telefonnummer = ASourceContactObj.Telefonnummer;
            this.Telefonnummer2 = ASourceContactObj.Telefonnummer2;
            this.Privatnummer = ASourceContactObj.Privatnummer;
            this.Privatnummer2 = ASourceContactObj.Privatnummer2;
            this.Faxnummer = ASourceContactObj.Faxnummer;
            this.Handynummer = ASourceContactObj.Handynummer;
            this.Strasse = ASourceContactObj.Strasse;
            this.Stadt = ASourceContactObj.Stadt;
            this.Bundesland = ASourceContactObj.Bundesland;
            this.Land = ASourceContactObj.Land;
            this.Plz = ASourceContactObj.Plz;
            this.Adresse_gesamt = ASourceContactObj.Adresse_gesamt;
            this.Standardadresse = ASourceContactObj.Standardadresse;
            this.Notiz = ASourceContactObj.Notiz;
            this.Geburtstag = ASourceContactObj.Geburtstag;
            this.Addressbuch = ASourceContactObj.Addressbuch;
            // Only the flag is copied. Attachment data is not part of this object.
            this.HasAttachment = ASourceContactObj.HasAttachment;
        }
    }
}
