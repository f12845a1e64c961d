/*
 * Defines an Excel add-in module for Add-in Express, exposed to COM under a fixed ProgId and GUID.
 * The constructor builds the component container and the designer settings first, then creates a
 * BMDCSADXTools helper and passes it this module, the Excel workbook ribbon and that container.
 * The helper's CloseAddIn runs when shutdown begins and when the OnRegister event fires.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using AddinExpress.MSO;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Excel;

namespace Ixvivia
{
    [ProgId("Ixvivia.AddinModule")]
    [System.Runtime.InteropServices.Guid("610994E2-22F6-43C7-AD8F-DFF817978BF3")]
    public class BMDCSExcelAddinModule : AddinExpress.MSO.ADXAddinModule
    {
        /// <summary>
        /// Stays null until the constructor's last step, so both event handlers check it before
        /// calling CloseAddIn.
        /// </summary>
        private VALNENEX.ComAddIns.BMDCSADXTools lADXTools = null;


        public BMDCSExcelAddinModule()
            : base()
        {
            // required for Windows.Forms Class Composition Designer support
            this.components = new System.ComponentModel.Container();

            InitializeComponent();

            lADXTools = new VALNENEX.ComAddIns.BMDCSADXTools();
            // Runs after InitializeComponent, so the helper gets a container that already exists
            // and a module whose name and host are already set.
            lADXTools.InitializeComponent(this, ADXRibbons.msrExcelWorkbook, this.components);
        }

        #region ADD-IN MODULE REGION
        // Required by Add-in Express - do not modify
        // the methods within this region

        #region From Windows Component Designer generated code
        private System.ComponentModel.IContainer components;
        private void InitializeComponent()
        {
            AddinName = "Ixvivia";
            SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.AddinBeginShutdown += new AddinExpress.MSO.ADXEvents_EventHandler(this.BMDCSExcelAddinModule_AddinBeginShutdown);
            this.OnRegister += new EventHandler(this.OnRegAndUnReg);
        }
        #endregion

        /// <summary>
        /// Creates the container if it is null, so callers never receive null.
        /// </summary>
        public override System.ComponentModel.IContainer GetContainer()
        {
            if (components == null)
                components = new System.ComponentModel.Container();
            return components;
        }

        [ComRegisterFunction()]
        public static void AddinRegister(Type t)
        {
              ADXRegister(t);
        }

        [ComUnregisterFunction()]
        public static void AddinUnregister(Type t)
        {
            ADXUnregister(t);
        }

        public override void UninstallControls()
        {
            base.UninstallControls();
        }

        #endregion

        public Microsoft.Office.Interop.Excel._Application ExcelApp
        {
            // Null when the host is not Excel, because the as cast returns null instead of
            // throwing.
            get { return HostApplication as Microsoft.Office.Interop.Excel._Application; }
        }

        private void BMDCSExcelAddinModule_AddinBeginShutdown(object sender, EventArgs e)
        {
            if (lADXTools != null)
                lADXTools.CloseAddIn();
        }

        /// <summary>
        /// Wired to OnRegister, so registration closes the helper through the same CloseAddIn call
        /// that shutdown uses.
        /// </summary>
        private void OnRegAndUnReg(object sender, EventArgs e)
        {
            if (lADXTools != null)
                lADXTools.CloseAddIn();
        }
    }
}
