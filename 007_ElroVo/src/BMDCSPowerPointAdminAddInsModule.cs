using System;
using System.Runtime.InteropServices;
using AddinExpress.MSO;

namespace ElroVo
{
	[ProgId("ElroVo.AddinModule")]
	[Guid("C64963FA-B495-4DF8-B5CD-82A41D03A26B")]
	public class BMDCSPowerPointAdminAddInsModule : AddinExpress.MSO.ADXAddinModule
	{
      #region ADD-IN EXPRESS FRAMEWORK
		private VALNENEX.ComAddIns.BMDCSADXTools lADXTools = null;
		// required by Add-in Express
		private System.ComponentModel.IContainer components = null;
		
		// required by Add-in Express - do not modify
		// the methods within this region
		#region Add-in Express automatic code
		public BMDCSPowerPointAdminAddInsModule() {
			// The instance of the ADXAddinModule must be created before InitializeComponent
			components = new System.ComponentModel.Container();
			// Required by the Add-in Express add-in
			InitializeComponent();

			// Instantiate an instance of the tools class
			lADXTools = new VALNENEX.ComAddIns.BMDCSADXTools();
			// Let the tools class instance do all of the necessary work to setup
			// the commandbars and commandbar controls.
			lADXTools.InitializeComponent(this, AddinExpress.MSO.ADXRibbons.msrPowerPointPresentation, components);
		}

		private void InitializeComponent() {
			this.AddinName = "ElroVo";
			this.RegisterForAllUsers = true;
			this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaPowerPoint;
			this.AddinBeginShutdown += new AddinExpress.MSO.ADXEvents_EventHandler(this.BMDCSPowerPointAdminAddInsModule_AddinBeginShutdown);
			this.OnRegister += new System.EventHandler(this.BMDCSPowerPointAdminAddInsModule_OnRegister);
		}
		#endregion

		public override System.ComponentModel.IContainer GetContainer() {
			if (components == null) components = new System.ComponentModel.Container();
			return components;
		}
		
		// Required by Add-in Express - do not modify
		// the methods within this region
		#region Add-in Express automatic code
		[System.Runtime.InteropServices.ComRegisterFunctionAttribute()]
		public static void AddinRegister(Type t) {
			ADXAddinModule.ADXRegister(t);
		}
		
		[System.Runtime.InteropServices.ComUnregisterFunctionAttribute()]
		public static void AddinUnregister(Type t) {
			ADXAddinModule.ADXUnregister(t);
		}
		
		public override void UninstallControls() {
			base.UninstallControls();
		}
		#endregion

		public Microsoft.Office.Interop.PowerPoint._Application PowerPointApp
		{
			get  
			{
				return HostApplication as Microsoft.Office.Interop.PowerPoint._Application;
			}
		}
		#endregion

		private void BMDCSPowerPointAdminAddInsModule_AddinBeginShutdown(object sender, System.EventArgs e)
		{
			if (lADXTools!=null) lADXTools.CloseAddIn();
		}

		private void BMDCSPowerPointAdminAddInsModule_OnRegister(object sender, System.EventArgs e)
		{
			if (lADXTools!=null) lADXTools.CloseAddIn();
		}
	}
}
