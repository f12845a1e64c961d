/*
 * Holds one sync user's connection data and per-user folder names as plain string properties, each
 * backed by its own field. The constructor sets every property to string.Empty, so a fresh object
 * never returns null. The class implements IBMDSyncUserObj and Hydra's IHYCrossPlatformInterface,
 * so it can be handed to code that works against those interfaces, such as the EWS client, which
 * reads MailAddress for out-of-office settings.
 */
namespace VALNENEX.TorsaRix {
    using VALNENEX.Tools;
    using RemObjects.Hydra;
    using RemObjects.Hydra.CrossPlatform;

    /// <summary>
    /// No value is validated or normalised on assignment; whatever is set, including null, is
    /// returned unchanged.
    /// </summary>
    public class VALNENEXSyncUserObj : IBMDSyncUserObj, IHYCrossPlatformInterface {
        private string Fdom;
        private string FUserName;
        private string Fpassword;
        private string FMailBox;
        private string FMailAddress;
        private string fProfileID;
        private string FAppFolder;
        private string FTaskFolder;
        private string FAddressFolder;
        private string FmailFolder;
        private string FNoteFolder;

        /// <summary>
        /// Get or set the 'Dom'-Property
        /// </summary>
        public string Dom {
            get {
                return this.Fdom;
            }
            set {
                this.Fdom = value;
            }
        }

        /// <summary>
        /// Get or set the 'UserName'-Property
        /// </summary>
        public string UserName {
            get {
                return this.FUserName;
            }
            set {
                this.FUserName = value;
            }
        }

        /// <summary>
        /// Get or set the 'Password'-Property
        /// </summary>
        public string Password {
            get {
                return this.Fpassword;
            }
            set {
                this.Fpassword = value;
            }
        }

        /// <summary>
        /// Get or set the 'MailBox'-Property
        /// </summary>
        public string MailBox {
            get {
                return this.FMailBox;
            }
            set {
                this.FMailBox = value;
            }
        }

        /// <summary>
        /// Get or set the 'MailAddress'-Property
        /// </summary>
        public string MailAddress {
            get {
                return this.FMailAddress;
            }
            set {
                this.FMailAddress = value;
            }
        }

        /// <summary>
        /// Get or set the 'ProfileID'-Property
        /// </summary>
        public string ProfileID {
            get {
                return this.fProfileID;
            }
            set {
                this.fProfileID = value;
            }
        }

        public string AppFolder {
            get {
                return this.FAppFolder;
            }
            set {
                this.FAppFolder = value;
            }
        }

        public string TaskFolder {
            get {
                return this.FTaskFolder;
            }
            set {
                this.FTaskFolder = value;
            }
        }

        /// <summary>
        /// ContactFolder stores its value in FAddressFolder; there is no separate contact field.
        /// </summary>
        public string ContactFolder {
            get {
                return FAddressFolder;
            }
            set {
                this.FAddressFolder = value;
            }
        }

        public string MailFolder {
            get {
                return this.FmailFolder;
            }
            set {
                this.FmailFolder = value;
            }
        }

        public string NoteFolder {
            get {
                return this.FNoteFolder;
            }
            set {
                this.FNoteFolder = value;
            }
        }

        /// <summary>
        /// Initialisation of the object
        /// </summary>
        public VALNENEXSyncUserObj() {
            // Assigning through the setters instead of the fields keeps every property starting at
            // string.Empty rather than the default null for strings.
            this.Dom = string.Empty;
            this.UserName = string.Empty;
            this.Password = string.Empty;
            this.MailBox = string.Empty;
            this.MailAddress = string.Empty;
            this.ProfileID = string.Empty;
            this.AppFolder = string.Empty;
            this.TaskFolder = string.Empty;
            this.ContactFolder = string.Empty;
            this.MailFolder = string.Empty;
            this.NoteFolder = string.Empty;
        }
    }
}
