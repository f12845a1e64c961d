/*
 * Carrier for one mail handed between host and plugin: plain properties backed by fields, strings
 * start empty. Assign copies every property.
 */
namespace VALNENEX.TorsaRix {
    using System;
    using RemObjects.Hydra.CrossPlatform;

    /// <summary>
    /// Callers reach this object through IBMDSyncMailObj. A property added there needs a field, a
    /// property and a line in Assign.
    /// </summary>
    public class VALNENEXSyncMailObj : IBMDSyncMailObj, IHYCrossPlatformInterface {
        /// <summary>
        /// MailTo, CC and BCC each hold a single string that is never split into recipients here.
        /// ReplyFlag is text, not a bool. The constructor sets all ten of these strings to
        /// string.Empty.
        /// </summary>
        private string FUID, FBMDID, FChangeKey, FMailFrom, FMailTo, FCC, FBCC, FSubject, FMailText, FReplyFlag;
        private DateTime FCreated, FLastmodified;
        /// <summary>
        /// Never set by the constructor, so both flags start false.
        /// </summary>
        private bool FTextAsHTML, FHasAttachment;

        public string UID { get { return this.FUID; } set { this.FUID = value; } }
        public string BMDID { get { return this.FBMDID; } set { this.FBMDID = value; } }
        public string ChangeKey { get { return this.FChangeKey; } set { this.FChangeKey = value; } }
        public DateTime Created { get { return this.FCreated; } set { this.FCreated = value; } }
        public DateTime Lastmodified { get { return this.FLastmodified; } set { this.FLastmodified = value; } }
        public bool TextAsHTML { get { return this.FTextAsHTML; } set { this.FTextAsHTML = value; } }
        public string MailFrom { get { return this.FMailFrom; } set { this.FMailFrom = value; } }
        public string MailTo { get { return this.FMailTo; } set { this.FMailTo = value; } }
        public string CC { get { return this.FCC; } set { this.FCC = value; } }
        public string BCC { get { return this.FBCC; } set { this.FBCC = value; } }
        public string Subject { get { return this.FSubject; } set { this.FSubject = value; } }
        /// <summary>
        /// TextAsHTML is a separate flag. Nothing here checks it against what MailText contains.
        /// </summary>
        public string MailText { get { return this.FMailText; } set { this.FMailText = value; } }
        public bool HasAttachment { get { return this.FHasAttachment; } set { this.FHasAttachment = value; } }
        public string ReplyFlag { get { return this.FReplyFlag; } set { this.FReplyFlag = value; } }

        /// <summary>
        /// The constructor sets strings only, so Created and Lastmodified remain DateTime.MinValue.
        /// </summary>
        public VALNENEXSyncMailObj() {
            this.UID = string.Empty;
            this.BMDID = string.Empty;
            this.ChangeKey = string.Empty;
            this.MailFrom = string.Empty;
            this.MailTo = string.Empty;
            this.CC = string.Empty;
            this.BCC = string.Empty;
            this.Subject = string.Empty;
            this.MailText = string.Empty;
            this.ReplyFlag = string.Empty;
        }

        /// <summary>
        /// This is a plain field-by-field copy, so null strings on the source arrive as null. A
        /// null source throws on its first read, before this object changes.
        /// </summary>
        public void Assign(IBMDSyncMailObj ASourceMailObj) {
            this.UID = ASourceMailObj.UID;
            this.BMDID = ASourceMailObj.BMDID;
            this.ChangeKey = ASourceMailObj.ChangeKey;
            this.Created = ASourceMailObj.Created;
            this.Lastmodified = ASourceMailObj.Lastmodified;
            this.TextAsHTML = ASourceMailObj.TextAsHTML;
            this.MailFrom = ASourceMailObj.MailFrom;
            this.MailTo = ASourceMailObj.MailTo;
            this.CC = ASourceMailObj.CC;
            this.BCC = ASourceMailObj.BCC;
            this.Subject = ASourceMailObj.Subject;
            this.MailText = ASourceMailObj.MailText;
            this.HasAttachment = ASourceMailObj.HasAttachment;
            this.ReplyFlag = ASourceMailObj.ReplyFlag;
        }
    }
}
