/*
 * Hosts an Add-in Express COM add-in for Outlook and forwards Outlook events to one shared tools
 * object. The constructor sets up that tools object for the explorer, mail-read and mail-compose
 * ribbons, and creates an item-events helper. Once startup completes, the tools object hooks its
 * Outlook events. Inspector-close and item-send events are passed through to it. On quit, the
 * tools are closed before the item-events helper is disconnected and disposed, and every handler
 * first checks that the tools object exists.
 */
namespace Dalrinex
{
    using System;
    using System.Runtime.InteropServices;
    using System.ComponentModel;
    using AddinExpress.MSO;

    [ProgId("Dalrinex.AddinModule")]
    [System.Runtime.InteropServices.GuidAttribute("5C4A741A-FFAC-4FCC-AF19-79046F1717FC")]
    public class BMDCSOutlookAddInsModule : AddinExpress.MSO.ADXAddinModule
    {
        internal OutlookItemsEventsClass lOutlookItemsEvents;
        private System.ComponentModel.IContainer components;

        public VALNENEX.ComAddIns.BMDCSADXTools lADXTools;

        public BMDCSOutlookAddInsModule()
        {
            components = new System.ComponentModel.Container();
            InitializeComponent();

            lADXTools = new VALNENEX.ComAddIns.BMDCSADXTools();
            // The same tools instance is initialized three times, once per ribbon kind, each time
            // with the module's component container.
            lADXTools.InitializeComponent(this, ADXRibbons.msrOutlookExplorer, components);
            lADXTools.InitializeComponent(this, ADXRibbons.msrOutlookMailRead, components);
            lADXTools.InitializeComponent(this, ADXRibbons.msrOutlookMailCompose, components);

            if (lOutlookItemsEvents == null)
                lOutlookItemsEvents = new OutlookItemsEventsClass(this);
            lOutlookItemsEvents.RemoveConnection();
        }

        #region Add-in Express automatic code

        // Required by Add-in Express
        // Do not remove or modify
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.adxOutlookEvents = new AddinExpress.MSO.ADXOutlookAppEvents(components);
            this.adxOutlookEvents.ItemSend += new AddinExpress.MSO.ADXOlItemSend_EventHandler(this.adxOutlookEvents_ItemSend);
            this.adxOutlookEvents.Quit += new System.EventHandler(this.adxOutlookEvents_Quit);
            this.adxOutlookEvents.InspectorClose += new AddinExpress.MSO.ADXOlInspector_EventHandler(this.adxOutlookEvents_InspectorClose);
            this.AddinName = "Dalrinex";
            this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.BMDCSOutlookAddInsModule_AddinStartupComplete);
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.OnRegister += new System.EventHandler(this.BMDCSOutlookAddInsModule_OnRegister);

        }

        private AddinExpress.MSO.ADXOutlookAppEvents adxOutlookEvents;

        public override IContainer GetContainer()
        {
            // Creates the container lazily, so the framework always receives a non-null container.
            if (components == null)
            {
                components = new System.ComponentModel.Container();
            }
            return components;
        }

        /// <summary>
        /// Runs during COM registration, such as under regasm, and hands the work to Add-in
        /// Express.
        /// </summary>
        [ComRegisterFunction()]
        public static void AddinRegister(Type t)
        {
            ADXAddinModule.ADXRegister(t);
        }

        [ComUnregisterFunction()]
        public static void AddinUnregister(Type t)
        {
            ADXAddinModule.ADXUnregister(t);
        }

        public override void UninstallControls()
        {
            base.UninstallControls();
        }

        #endregion

        #region " properties"
        public Microsoft.Office.Interop.Outlook._Application OutlookApp
        {
            get
            {
                // The as-cast yields null when the host is not an Outlook application object, so
                // callers must check for null.
                return this.HostApplication as Microsoft.Office.Interop.Outlook._Application;
            }
        }
        #endregion

        #region " Events"
        private void BMDCSOutlookAddInsModule_AddinStartupComplete(object sender, EventArgs e)
        {
            if (lADXTools != null)
            {
                lADXTools.SetOutlookEvents();
            }
        }

        private void adxOutlookEvents_InspectorClose(object sender, object inspector, string folderName)
        {
            if (lADXTools != null)
            {
                lADXTools.OutlookInspectorClose(sender, inspector, folderName);
            }
        }

        private void adxOutlookEvents_ItemSend(object sender, AddinExpress.MSO.ADXOlItemSendEventArgs e)
        {
            if (lADXTools != null)
            {
                lADXTools.OutlookItemSend(sender, e);
            }
        }

        private void adxOutlookEvents_Quit(object sender, System.EventArgs e)
        {
            if (lADXTools != null)
            {
                lADXTools.CloseAddIn();
            }
            if (lOutlookItemsEvents != null)
            {
                // The connection is removed before Dispose, but the field is not cleared, so it
                // still references the disposed helper afterwards.
                lOutlookItemsEvents.RemoveConnection();
                lOutlookItemsEvents.Dispose();
            }
        }

        private void BMDCSOutlookAddInsModule_OnRegister(object sender, EventArgs e)
        {
            if (lADXTools != null)
            {
                // Registration closes the tools object with the same call the Quit handler uses.
                lADXTools.CloseAddIn();
            }

        }
        #endregion
    }
}
