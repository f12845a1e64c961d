/*
 * Hooks a Word add-in into Add-in Express and forwards Word document events to a BMDCSADXTools
 * helper. The constructor builds the designer components, then creates the helper for the Word
 * document ribbon with the shared container. The open, change and before-save handlers all call
 * the helper's WordDocumentBeforeSave, passing DateTime.Now only when a document being saved has
 * unsaved changes. Shutdown and registration both call CloseAddIn.
 */
using System;
using AddinExpress.MSO;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Microsoft.Win32;
using VALNENEX.ComAddIns;
namespace JalveNo
{
    [ProgId("JalveNo.AddinModule")]
    [Guid("A3B9582E-F429-46D4-8174-7261AD249D5C")]
    public class BMDCSWordAdminAddInsModule : AddinExpress.MSO.ADXAddinModule
    {

		
		VALNENEX.ComAddIns.BMDCSADXTools lADXTools;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private AddinExpress.MSO.ADXWordAppEvents adxWordEvents;
		private System.ComponentModel.IContainer components;

		public BMDCSWordAdminAddInsModule()
		{

			// ADD-IN EXPRESS VIRTUAL BINDING FOR .NET
			components = new System.ComponentModel.Container();
			// InitializeComponent replaces components with a fresh container, so the helper must
			// be created afterwards to receive that container.
			InitializeComponent();
			lADXTools = new VALNENEX.ComAddIns.BMDCSADXTools();
			lADXTools.InitializeComponent(this, AddinExpress.MSO.ADXRibbons.msrWordDocument, components);
			// ADD-IN EXPRESS END OF VIRTUAL BINDING
		}

		#region ADD-IN EXPRESS DESIGNER DECLARATIONS

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.adxWordEvents = new AddinExpress.MSO.ADXWordAppEvents(this.components);
            this.adxWordEvents.DocumentBeforeSave += new AddinExpress.MSO.ADXHostBeforeSave_EventHandler(this.adxWordEvents_DocumentBeforeSave);
            this.adxWordEvents.DocumentChange += new System.EventHandler(this.adxWordEvents_DocumentChange);
            this.adxWordEvents.DocumentOpen += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.adxWordEvents_DocumentOpen);
            this.AddinName = "JalveNo";
            this.RegisterForAllUsers = true;
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaWord;
            this.AddinBeginShutdown += new AddinExpress.MSO.ADXEvents_EventHandler(this.BMDCSWordAdminAddInsModule_AddinBeginShutdown);
			this.OnRegister += new System.EventHandler(this.BMDCSWordAdminAddInsModule_OnRegister);
		}
		public override System.ComponentModel.IContainer GetContainer()
		{
			// Creates the container lazily, so callers never receive null.
			if (components == null)
				components = new System.ComponentModel.Container();
			return components;
		}

		/// <summary>
		/// COM registration and unregistration both delegate to Add-in Express's static handlers
		/// for this type.
		/// </summary>
		[ComRegisterFunctionAttribute()]
		public static void AddinRegister(Type t)
		{
			ADXAddinModule.ADXRegister(t);
		}
		[ComUnregisterFunctionAttribute()]
		public static void AddinUnregister(Type t)
		{
			ADXAddinModule.ADXUnregister(t);
		}

		public override void UninstallControls()
		{
			base.UninstallControls();
		}
		#endregion


        public Microsoft.Office.Interop.Word._Application WordApp
        {
            // Yields null when the host is not a Word application object.
            get { return this.HostApplication as Microsoft.Office.Interop.Word._Application; }
        }
        private void BMDCSWordAdminAddInsModule_AddinBeginShutdown(object sender, System.EventArgs e)
        {
            if (this.lADXTools != null)
            {
                this.lADXTools.CloseAddIn();
            }
        }

        private void BMDCSWordAdminAddInsModule_OnRegister(object sender, System.EventArgs e)
        {
            if (this.lADXTools != null)
            {
                //Hier kein Arbeitsfenster holen!!!
                this.lADXTools.CloseAddIn();
            }
        }

        private void adxWordEvents_DocumentBeforeSave(object sender, AddinExpress.MSO.ADXHostBeforeSaveEventArgs e)
        {
            this.lADXTools.WordDocumentBeforeSave(DateTime.MinValue);
            if (this.lADXTools != null)
            {
                try
                {
                    Microsoft.Office.Interop.Word.Document lDocument = e.HostObject as Microsoft.Office.Interop.Word.Document;
                    // Saved is false when the document has unsaved edits, and only then does the
                    // helper get the current time.
                    if (!lDocument.Saved)
                    {
                        this.lADXTools.WordDocumentBeforeSave(DateTime.Now);
                    }
                }
                catch 
                {
                    // If HostObject is not a Document, lDocument is null and reading Saved throws,
                    // so the helper gets MinValue again.
                    this.lADXTools.WordDocumentBeforeSave(DateTime.MinValue);
                }
            }
        }

        private void adxWordEvents_DocumentChange(object sender, EventArgs e)
        {
            if (this.lADXTools != null)
            {
                // Passes DateTime.MinValue, the same value the save handler uses when no timestamp
                // applies.
                this.lADXTools.WordDocumentBeforeSave(DateTime.MinValue);
            }
        }

        private void adxWordEvents_DocumentOpen(object sender, object hostObj)
        {
            if (this.lADXTools != null)
            {
                this.lADXTools.WordDocumentBeforeSave(DateTime.MinValue);
            }
        }
    }
}
