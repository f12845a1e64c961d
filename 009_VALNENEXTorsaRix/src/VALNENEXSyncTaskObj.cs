/*
 * Carrier for one task handed between host and plugin: plain properties backed by fields, strings
 * start empty, dates at DateTime.MinValue (the code's "unset"). Assign copies every property.
 */
namespace VALNENEX.TorsaRix {
    using System;
    using RemObjects.Hydra.CrossPlatform;

    /// <summary>
    /// Holds one task's values for the IBMDSyncTaskObj contract and nothing more. Apart from the
    /// constructor and Assign it has no logic. Any rule about the values, such as the range of the
    /// int codes or which dates must be set, lives in the code that fills or reads the object.
    /// </summary>
    public class VALNENEXSyncTaskObj : IBMDSyncTaskObj, IHYCrossPlatformInterface {
        /// <summary>
        /// The constructor sets these six strings to empty. A setter or Assign can make them null
        /// again, for example when the source object holds a null.
        /// </summary>
        private string FUID, FBMDID, FChangeKey, FSubject, FTextdescription, FCompanies;
        private DateTime FCreated, FLastmodified, FStartDate, FDueDate, FCompleteDate, FReminderDate;
        /// <summary>
        /// The constructor does not touch these, so a new object starts with all three false.
        /// </summary>
        private bool FTextAsHTML, FIsReminderSet, FHasAttachment;
        /// <summary>
        /// Numeric codes whose meaning is not defined here. A new object holds 0 in each, and no
        /// setter checks the range.
        /// </summary>
        private int FSensitivity, FImportance, FTaskstatus;

        /// <summary>
        /// Each property reads and writes its backing field directly. There is no validation and no
        /// change notification, so a setter accepts any value, null included.
        /// </summary>
        public string UID { get { return this.FUID; } set { this.FUID = value; } }
        public string BMDID { get { return this.FBMDID; } set { this.FBMDID = value; } }
        public string ChangeKey { get { return this.FChangeKey; } set { this.FChangeKey = value; } }
        public DateTime Created { get { return this.FCreated; } set { this.FCreated = value; } }
        public DateTime Lastmodified { get { return this.FLastmodified; } set { this.FLastmodified = value; } }
        public string Subject { get { return this.FSubject; } set { this.FSubject = value; } }
        public bool TextAsHTML { get { return this.FTextAsHTML; } set { this.FTextAsHTML = value; } }
        public string Textdescription { get { return this.FTextdescription; } set { this.FTextdescription = value; } }
        public string Companies { get { return this.FCompanies; } set { this.FCompanies = value; } }
        public DateTime StartDate { get { return this.FStartDate; } set { this.FStartDate = value; } }
        public DateTime DueDate { get { return this.FDueDate; } set { this.FDueDate = value; } }
        public DateTime CompleteDate { get { return this.FCompleteDate; } set { this.FCompleteDate = value; } }
        public bool IsReminderSet { get { return this.FIsReminderSet; } set { this.FIsReminderSet = value; } }
        public DateTime ReminderDate { get { return this.FReminderDate; } set { this.FReminderDate = value; } }
        public int Sensitivity { get { return this.FSensitivity; } set { this.FSensitivity = value; } }
        public int Importance { get { return this.FImportance; } set { this.FImportance = value; } }
        public int Taskstatus { get { return this.FTaskstatus; } set { this.FTaskstatus = value; } }
        public bool HasAttachment { get { return this.FHasAttachment; } set { this.FHasAttachment = value; } }

        /// <summary>
        /// Only the strings need setting here. The value-type fields already start at false, 0 and
        /// DateTime.MinValue.
        /// </summary>
        public VALNENEXSyncTaskObj() {
            this.UID = string.Empty;
            this.BMDID = string.Empty;
            this.ChangeKey = string.Empty;
            this.Subject = string.Empty;
            this.Textdescription = string.Empty;
            this.Companies = string.Empty;
        }

        /// <summary>
        /// Overwrites all eighteen properties, so none of this object's earlier state survives.
        /// Strings end up as shared references, which is harmless because strings are immutable. A
        /// null ASourceTaskObj throws NullReferenceException on the first read, before anything
        /// here changes.
        /// </summary>
        public void Assign(IBMDSyncTaskObj ASourceTaskObj) {
            this.UID = ASourceTaskObj.UID;
            this.BMDID = ASourceTaskObj.BMDID;
            this.ChangeKey = ASourceTaskObj.ChangeKey;
            this.Created = ASourceTaskObj.Created;
            this.Lastmodified = ASourceTaskObj.Lastmodified;
            this.Subject = ASourceTaskObj.Subject;
            this.TextAsHTML = ASourceTaskObj.TextAsHTML;
            this.Textdescription = ASourceTaskObj.Textdescription;
            this.Companies = ASourceTaskObj.Companies;
            this.StartDate = ASourceTaskObj.StartDate;
            this.DueDate = ASourceTaskObj.DueDate;
            this.CompleteDate = ASourceTaskObj.CompleteDate;
            this.IsReminderSet = ASourceTaskObj.IsReminderSet;
            this.ReminderDate = ASourceTaskObj.ReminderDate;
            this.Sensitivity = ASourceTaskObj.Sensitivity;
            this.Importance = ASourceTaskObj.Importance;
            this.Taskstatus = ASourceTaskObj.Taskstatus;
            this.HasAttachment = ASourceTaskObj.HasAttachment;
        }
    }
}
