/*
 * Carrier for one attachment (a file staged by AddAttachment or listed after a Get): plain properties
 * backed by fields, strings start empty. Assign is the one copy of the field-by-field transfer;
 * BMDEWSClient.AssignToVALNENEXAttachmentObj uses it.
 */
namespace VALNENEX.TorsaRix {
    using RemObjects.Hydra.CrossPlatform;

    /// <summary>
    /// Another implementation of IBMDSyncAttachmentObj can be turned into this class by creating
    /// one and calling Assign with it.
    /// </summary>
    public class VALNENEXSyncAttachmentObj : IBMDSyncAttachmentObj, IHYCrossPlatformInterface {
        private string FID, FName, FFileName, FContentType, FContentID;
        /// <summary>
        /// Never set by the constructor, so IsInLine starts false.
        /// </summary>
        private bool FIsInLine;

        public string ID { get { return this.FID; } set { this.FID = value; } }
        public string Name { get { return this.FName; } set { this.FName = value; } }
        public string FileName { get { return this.FFileName; } set { this.FFileName = value; } }
        public string ContentType { get { return this.FContentType; } set { this.FContentType = value; } }
        public string ContentID { get { return this.FContentID; } set { this.FContentID = value; } }
        public bool IsInLine { get { return this.FIsInLine; } set { this.FIsInLine = value; } }

        public VALNENEXSyncAttachmentObj() {
            this.ID = string.Empty;
            this.Name = string.Empty;
            this.FileName = string.Empty;
            this.ContentType = string.Empty;
            this.ContentID = string.Empty;
        }

        /// <summary>
        /// Each string goes through TBMDSyncTypes.GetStringDef with an empty default, while
        /// IsInLine, a bool, is copied directly. A null source throws on its first read, before
        /// anything here changes.
        /// </summary>
        public void Assign(IBMDSyncAttachmentObj ASourceAttachmentObj) {
            this.ID = TBMDSyncTypes.GetStringDef(ASourceAttachmentObj.ID, "");
            this.Name = TBMDSyncTypes.GetStringDef(ASourceAttachmentObj.Name, "");
            this.FileName = TBMDSyncTypes.GetStringDef(ASourceAttachmentObj.FileName, "");
            this.ContentType = TBMDSyncTypes.GetStringDef(ASourceAttachmentObj.ContentType, "");
            this.ContentID = TBMDSyncTypes.GetStringDef(ASourceAttachmentObj.ContentID, "");
            this.IsInLine = ASourceAttachmentObj.IsInLine;
        }
    }
}
