/*
 * Carrier for a user's out-of-office settings: plain properties backed by fields, texts start empty.
 */
namespace VALNENEX.TorsaRix {
    using System;
    using RemObjects.Hydra.CrossPlatform;

    /// <summary>
    /// Unlike the other four carriers, this class has no Assign. Copying settings between two
    /// instances has to go property by property.
    /// </summary>
    public class VALNENEXSyncOOFObj : IBMDSyncOOFObj, IHYCrossPlatformInterface {
        private string FInternalText, FExternalText;
        private DateTime FStartDate, FEndDate;
        /// <summary>
        /// Never set by the constructor, so a new object reports all four flags false.
        /// </summary>
        private bool FIsActive, FIsScheduled, FIsExternalActive, FExternalOnlyKnown;

        public bool IsActive { get { return this.FIsActive; } set { this.FIsActive = value; } }
        public bool IsScheduled { get { return this.FIsScheduled; } set { this.FIsScheduled = value; } }
        /// <summary>
        /// Both dates start at DateTime.MinValue. Nothing here checks that EndDate follows
        /// StartDate, or ties the dates to IsScheduled.
        /// </summary>
        public DateTime StartDate { get { return this.FStartDate; } set { this.FStartDate = value; } }
        public DateTime EndDate { get { return this.FEndDate; } set { this.FEndDate = value; } }
        public string InternalText { get { return this.FInternalText; } set { this.FInternalText = value; } }
        public bool IsExternalActive { get { return this.FIsExternalActive; } set { this.FIsExternalActive = value; } }
        public bool ExternalOnlyKnown { get { return this.FExternalOnlyKnown; } set { this.FExternalOnlyKnown = value; } }
        public string ExternalText { get { return this.FExternalText; } set { this.FExternalText = value; } }

        /// <summary>
        /// The constructor sets the two texts only. Flags and dates keep their defaults.
        /// </summary>
        public VALNENEXSyncOOFObj() {
            this.InternalText = string.Empty;
            this.ExternalText = string.Empty;
        }
    }
}
