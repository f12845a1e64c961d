/*
 * Loads as an Add-in Express module into Outlook and hands its lifecycle and Outlook events to one
 * tools object, lADXTools. The constructor builds the designer components and wires the handlers.
 * It then registers the tools for the explorer, mail-read and mail-compose ribbons, and creates an
 * items-events helper before calling RemoveConnection on it. Startup, item-send and
 * inspector-close events are forwarded to the tools, while begin-shutdown, Quit and registration
 * all call CloseAddIn. Each forward is skipped when lADXTools is null, and the nested helper
 * routes item additions back to the same tools.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Resources;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;

namespace CyteLor
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1062:Validate arguments of public methods")]
    [ProgId("CyteLor.AddinModule")]
    [Guid("B66274C9-F5B6-48EA-8A40-9AB1755904D8")]
    public class BMDCSOutlookAdminAddinModule : ADXAddinModule
    {
        public VALNENEX.ComAddIns.BMDCSADXTools lADXTools;

        private AddinExpress.MSO.ADXOutlookAppEvents adxOutlookEvents;
        internal OutlookItemsEventsClass lOutlookItemsEvents;
        private System.ComponentModel.IContainer components;

        // usually, you don't need to edit this designer-generated part
        public BMDCSOutlookAdminAddinModule()
        {
            // AddinExpress MSO Module initialization  
            components = new System.ComponentModel.Container();
            // InitializeComponent assigns a new Container to components, so the three ribbon
            // registrations below use that container rather than the one created on the line
            // above.
            InitializeComponent();
            lADXTools = new VALNENEX.ComAddIns.BMDCSADXTools();

            lADXTools.InitializeComponent(this, ADXRibbons.msrOutlookExplorer, components);
            lADXTools.InitializeComponent(this, ADXRibbons.msrOutlookMailRead, components);
            lADXTools.InitializeComponent(this, ADXRibbons.msrOutlookMailCompose, components);

            if (lOutlookItemsEvents == null)
                lOutlookItemsEvents = new OutlookItemsEventsClass(this);

            // Called straight after the helper is created, so no folder connection is made by this
            // constructor.
            lOutlookItemsEvents.RemoveConnection();
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.adxOutlookEvents = new AddinExpress.MSO.ADXOutlookAppEvents(components);
            this.adxOutlookEvents.ItemSend += new AddinExpress.MSO.ADXOlItemSend_EventHandler(this.adxOutlookEvents_ItemSend);
            this.adxOutlookEvents.Quit += new System.EventHandler(this.adxOutlookEvents_Quit);
            this.adxOutlookEvents.InspectorClose += new AddinExpress.MSO.ADXOlInspector_EventHandler(this.adxOutlookEvents_InspectorClose);
            this.AddinName = "CyteLor";
            this.RegisterForAllUsers = true;
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.BMDCSOutlookAdminAddinModule_AddinStartupComplete);
            this.AddinBeginShutdown += new AddinExpress.MSO.ADXEvents_EventHandler(this.BMDCSOutlookAdminAddinModule_AddinBeginShutdown);
            this.OnRegister += new EventHandler(BMDCSOutlookAdminAddinModule_OnRegister);
        }

        // required method for Add-in Express Automatic Unloading feature
        public override System.ComponentModel.IContainer GetContainer()
        {
            // Creating the container on demand means Automatic Unloading gets a container even if
            // this is called before the constructor has set one.
            if (components == null)
                components = new System.ComponentModel.Container();
            return components;
        }
        
        [ComRegisterFunction()]
        public static void AddinRegister(System.Type t)
        {
            // COM registration is left to Add-in Express, which reads the module's settings such
            // as RegisterForAllUsers and SupportedApps.
            ADXAddinModule.ADXRegister(t);
        }

        [ComUnregisterFunction()]
        public static void AddinUnregister(System.Type t)
        {
            ADXAddinModule.ADXUnregister(t);
        }

        public override void UninstallControls()
        {
            base.UninstallControls();
        }

        public _Application OutlookApp
        {
            // The as cast yields null when the host is not an Outlook _Application, instead of
            // throwing.
            get { return HostApplication as _Application; }
        }

        private void BMDCSOutlookAdminAddinModule_AddinStartupComplete(object sender, EventArgs e)
        {
            if (lADXTools != null)
                lADXTools.SetOutlookEvents();
        }

        private void BMDCSOutlookAdminAddinModule_AddinBeginShutdown(object sender, EventArgs e)
        {
            if (lADXTools != null)
                lADXTools.CloseAddIn();
        }

        private void adxOutlookEvents_InspectorClose(object sender, object inspector, string folderName)
        {
            if (lADXTools != null)
               lADXTools.OutlookInspectorClose(sender, inspector, folderName);
        }

        private void adxOutlookEvents_ItemSend(object sender, ADXOlItemSendEventArgs e)
        {
            if (lADXTools != null)
                lADXTools.OutlookItemSend(sender, e);
        }

        private void adxOutlookEvents_Quit(object sender, EventArgs e)
        {
            // Order matters here: the tools close first, and then the items helper is disconnected
            // before it is disposed.
            if (lADXTools != null)         
                lADXTools.CloseAddIn();

            if (lOutlookItemsEvents != null)
            {
                lOutlookItemsEvents.RemoveConnection();
                lOutlookItemsEvents.Dispose();
            }
        }

        private void BMDCSOutlookAdminAddinModule_OnRegister(object sender, EventArgs e)
        {
           // Registration runs the same CloseAddIn call that shutdown and Quit use.
           if (lADXTools != null)         
              lADXTools.CloseAddIn();
        }

        /// <summary>
        /// Item-events helper whose only active handler passes new items to the owning module's
        /// tools.
        /// </summary>
        public class OutlookItemsEventsClass : AddinExpress.MSO.ADXOutlookItemsEvents
        {
            public OutlookItemsEventsClass(AddinExpress.MSO.ADXAddinModule module) : base(module)
            {
            }

            public override void ProcessItemAdd(object item)
            {
                // Module is the add-in passed to the constructor, and the tools are looked up on
                // every call, so a null lADXTools means the new item is skipped.
                if ((Module as BMDCSOutlookAdminAddinModule).lADXTools != null)
                  (Module as BMDCSOutlookAdminAddinModule).lADXTools.OnSentFolderNewItem(item);
            }

            /// <summary>
            /// Change, remove and move notifications are ignored, so only item additions reach the
            /// tools.
            /// </summary>
            public override void ProcessItemChange(object item)
            {
                // do nothing
            }

            public override void ProcessItemRemove()
            {
                // do nothing
            }

            public override void ProcessBeforeFolderMove(object moveTo, AddinExpress.MSO.ADXCancelEventArgs e)
            {
                // do nothing
            }

            public override void ProcessBeforeItemMove(object item, object moveTo, AddinExpress.MSO.ADXCancelEventArgs e)
            {
                // do nothing
            }
        }
    }
}
