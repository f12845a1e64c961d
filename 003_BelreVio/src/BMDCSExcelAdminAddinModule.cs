using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;


namespace BelreVio
{
    #region ProgId
    [ProgId("BelreVio.AddinModule")]
    #endregion
    #region Guid
    [Guid("BA1A2C81-0AC0-4B41-BE95-5BCA98B3FCA3")]
    #endregion


    public class BMDCSExcelAdminAddinModule : AddinExpress.MSO.ADXAddinModule
    {
        /// <summary>
        /// Helper built in the constructor with this module, the Excel workbook ribbon and the
        /// shared container; both the shutdown and register handlers call CloseAddIn on it.
        /// </summary>
        private VALNENEX.ComAddIns.BMDCSADXTools lADXTools;
        private System.ComponentModel.IContainer components;

        #region ADX Register/Unregister
        public BMDCSExcelAdminAddinModule()
        {
            // The container is created before the helper so the helper is handed a non-null
            // container.
            components = new System.ComponentModel.Container();
            InitializeComponent();

            lADXTools = new VALNENEX.ComAddIns.BMDCSADXTools();
            // Runs after InitializeComponent, so the name, host app and event handlers are already
            // set.
            lADXTools.InitializeComponent(this, AddinExpress.MSO.ADXRibbons.msrExcelWorkbook, components);

        }

        private void InitializeComponent()
        {
            this.AddinName = "BelreVio";
            this.RegisterForAllUsers = true;
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.AddinBeginShutdown += new AddinExpress.MSO.ADXEvents_EventHandler(this.BMDCSExcelAdminAddinModule_AddinBeginShutdown);
            this.OnRegister += new System.EventHandler(this.BMDCSExcelAdminAddinModule_OnRegister);
        }

        /// <summary>
        /// Recreates the container if it is null, so callers get a non-null container.
        /// </summary>
        public override System.ComponentModel.IContainer GetContainer()
        {
            if (components == null)
                components = new System.ComponentModel.Container();
            return components;
        }

        /// <summary>
        /// COM registration of the assembly calls this for the type; it passes the type on to
        /// ADXRegister.
        /// </summary>
        [ComRegisterFunction]
        public static void AddinRegister(Type t)
        {
            ADXRegister(t);
        }

        [ComUnregisterFunction]
        public static void AddinUnregister(Type t)
        {
            ADXUnregister(t);
        }

        public override void UninstallControls()
        {
            base.UninstallControls();
        }
        #endregion

        #region Access to main automation objects
        public Microsoft.Office.Interop.Excel._Application ExcelApp
        {
            // The as cast yields null when the host is not an Excel _Application.
            get { return this.HostApplication as Microsoft.Office.Interop.Excel._Application; }
        }

        #endregion

        private void BMDCSExcelAdminAddinModule_AddinBeginShutdown(object sender, EventArgs e)
        {
            // Skips the call if the helper was never assigned.
            if (lADXTools != null)
                lADXTools.CloseAddIn();
        }

        private void BMDCSExcelAdminAddinModule_OnRegister(object sender, EventArgs e)
        {
            if (lADXTools != null)
                lADXTools.CloseAddIn();
        }
    }
}
