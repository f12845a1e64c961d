/*
 * Builds the PowerPoint add-in module named Landeza on Add-in Express. The constructor creates the
 * component container, then runs InitializeComponent, which hooks the shutdown and register
 * events. Only after that does it create the BMDCSADXTools helper and pass it this module, the
 * PowerPoint presentation ribbon and the same container. Both event handlers call CloseAddIn on
 * that helper.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using AddinExpress.MSO;

using PowerPoint = Microsoft.Office.Interop.PowerPoint;

using VALNENEX.ComAddIns;

namespace Landeza {
    [
    Guid("7B6E085C-5620-44CD-A5A9-2ED6615B1883"),
    ProgId("Landeza.AddinModule")
    ]

    public class BMDCSPowerPointAddInsModule : ADXAddinModule {
        /// <summary>
        /// Assigned only in the constructor; both handlers check it for null before use.
        /// </summary>
        private BMDCSADXTools lADXTools;

        #region Designer generated code
        private IContainer components;

        public BMDCSPowerPointAddInsModule() : base() {
            this.components = new System.ComponentModel.Container();
            //Required by designer
            InitializeComponent();
            lADXTools = new BMDCSADXTools();
            // The container was created first, so the helper receives the same non-null object
            // that GetContainer returns.
            lADXTools.InitializeComponent(this, ADXRibbons.msrPowerPointPresentation, components);
        }
        //Required by designer
        private void InitializeComponent() {
            this.AddinName = "Landeza";
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaPowerPoint;
            this.AddinBeginShutdown += BMDCSPowerPointAddInsModule_AddinBeginShutdown;
            this.OnRegister += BMDCSPowerPointAddInsModule_OnRegister;
        }

        public override System.ComponentModel.IContainer GetContainer() {
            // Lazily recreates the container, so callers never receive null.
            if (this.components == null) {
                this.components = new System.ComponentModel.Container();
            }

            return this.components;
        }

        [ComRegisterFunction()]
        public static void AddinRegister(Type t) {
            ADXAddinModule.ADXRegister(t);
        }

        [ComUnregisterFunction()]
        public static void AddinUnregister(Type t) {
            ADXAddinModule.ADXUnregister(t);
        }

        public override void UninstallControls() {
            base.UninstallControls();
        }
        #endregion

        public PowerPoint._Application PowerPointApp {
            get {
                // The as cast yields null when the host object is not a PowerPoint application.
                return this.HostApplication as PowerPoint._Application;
            }
        }

        #region ADX Class Events Handlers
        private void BMDCSPowerPointAddInsModule_AddinBeginShutdown(object sender, EventArgs e) {
            if (lADXTools != null) {
                lADXTools.CloseAddIn();
            }
        }

        /// <summary>
        /// Registration runs the same CloseAddIn step as shutdown.
        /// </summary>
        private void BMDCSPowerPointAddInsModule_OnRegister(object sender, EventArgs e) {
            if (lADXTools != null) {
                lADXTools.CloseAddIn();
            }
        }
        #endregion
    }
}
