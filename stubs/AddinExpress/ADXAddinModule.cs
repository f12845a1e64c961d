// Stand-in for AddinExpress.MSO.ADXAddinModule: the add-in module. A host plays Office with OnConnection,
// OnStartupComplete and OnBeginShutdown; ADXRegister/ADXUnregister write/remove the Office add-in registry keys.
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace AddinExpress.MSO
{
	[Flags]
	public enum ADXOfficeHostApp { ohaExcel = 1, ohaWord = 2, ohaOutlook = 4, ohaPowerPoint = 8 }

	public delegate void ADXEvents_EventHandler(object sender, EventArgs e);

	public class ADXAddinModule : Component
	{
		[ThreadStatic] static object FLoadingHost;

		/// <summary>A module created by CreateModule knows its host from the start, as one loaded into Office's process does.</summary>
		public ADXAddinModule()
		{
			if (FLoadingHost != null) SetHost(FLoadingHost);
		}

		/// <summary>Host: creates the module inside the host application (Office creating the COM add-in); then call OnConnection.</summary>
		public static ADXAddinModule CreateModule(Type AModuleType, object AApplication)
		{
			FLoadingHost = AApplication;
			try { return (ADXAddinModule)Activator.CreateInstance(AModuleType); }
			finally { FLoadingHost = null; }
		}

		public string AddinName { get; set; }
		public ADXOfficeHostApp SupportedApps { get; set; }
		public bool RegisterForAllUsers { get; set; }
		public object HostApplication { get; private set; }
		/// <summary>"Word", "Excel", "Outlook" or "PowerPoint": the host connected to.</summary>
		public string HostName { get; private set; }

		public event ADXEvents_EventHandler AddinStartupComplete;
		public event ADXEvents_EventHandler AddinBeginShutdown;
		public event EventHandler OnRegister;

		public virtual IContainer GetContainer() { return null; }

		/// <summary>Removes the module's ribbon and command-bar controls (on unregistration).</summary>
		public virtual void UninstallControls()
		{
			foreach (IComponent lControl in Components())
				if (lControl is ADXRibbonComponent || lControl is ADXOlExplorerCommandBar || lControl is ADXCommandBarButton) lControl.Dispose();
		}

		/// <summary>Host: the components of the module's container (ribbon controls, command bars, event components, popups).</summary>
		public IComponent[] Components()
		{
			IContainer lContainer = GetContainer();
			return lContainer == null ? new IComponent[0] : lContainer.Components.Cast<IComponent>().ToArray();
		}

		/// <summary>Host (as Office's IDTExtensibility2.OnConnection): the host application; hooks the event components to it.
		/// Word, Excel and PowerPoint unload the add-in when they quit: OnBeginShutdown.</summary>
		public void OnConnection(object AApplication)
		{
			SetHost(AApplication);
			foreach (ADXAppEvents lEvents in Components().OfType<ADXAppEvents>()) lEvents.Connect(AApplication);
			Microsoft.Office.InMemory.OfficeApplication lDocumentHost = AApplication as Microsoft.Office.InMemory.OfficeApplication;
			if (lDocumentHost != null) lDocumentHost.Unloading += OnBeginShutdown;
		}

		void SetHost(object AApplication)
		{
			HostApplication = AApplication;
			HostName = AApplication is Microsoft.Office.Interop.Outlook._Application ? "Outlook"
				: AApplication is Microsoft.Office.Interop.Word._Application ? "Word"
				: AApplication is Microsoft.Office.Interop.Excel._Application ? "Excel"
				: AApplication is Microsoft.Office.Interop.PowerPoint._Application ? "PowerPoint" : AApplication.GetType().Name;
		}

		/// <summary>Host (OnStartupComplete): raises AddinStartupComplete.</summary>
		public void OnStartupComplete()
		{
			if (AddinStartupComplete != null) AddinStartupComplete(this, EventArgs.Empty);
		}

		/// <summary>Host (OnBeginShutdown): raises AddinBeginShutdown and unhooks the event components.</summary>
		public void OnBeginShutdown()
		{
			if (AddinBeginShutdown != null) AddinBeginShutdown(this, EventArgs.Empty);
			foreach (ADXAppEvents lEvents in Components().OfType<ADXAppEvents>()) lEvents.Disconnect();
		}

		/// <summary>Creates the module, writes Software\Microsoft\Office\&lt;App&gt;\Addins\&lt;ProgId&gt; (HKLM when RegisterForAllUsers) and raises OnRegister.</summary>
		public static void ADXRegister(Type t)
		{
			using (ADXAddinModule lModule = (ADXAddinModule)Activator.CreateInstance(t))
			{
				foreach (string lKey in lModule.AddinKeys(t))
					using (RegistryKey lAddin = lModule.Hive().CreateSubKey(lKey))
					{
						lAddin.SetValue("FriendlyName", lModule.AddinName ?? t.Name);
						lAddin.SetValue("Description", lModule.AddinName ?? t.Name);
						lAddin.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
					}
				if (lModule.OnRegister != null) lModule.OnRegister(lModule, EventArgs.Empty);
			}
		}

		/// <summary>Creates the module, removes its controls and its add-in registry keys.</summary>
		public static void ADXUnregister(Type t)
		{
			using (ADXAddinModule lModule = (ADXAddinModule)Activator.CreateInstance(t))
			{
				lModule.UninstallControls();
				foreach (string lKey in lModule.AddinKeys(t))
					lModule.Hive().DeleteSubKeyTree(lKey, false);
			}
		}

		/// <summary>Host: the registry keys of the add-in (one per supported Office application), relative to Hive().</summary>
		public string[] AddinKeys(Type t)
		{
			ProgIdAttribute lProgId = (ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute));
			return Enum.GetValues(typeof(ADXOfficeHostApp)).Cast<ADXOfficeHostApp>().Where(a => (SupportedApps & a) != 0)
				.Select(a => @"Software\Microsoft\Office\" + a.ToString().Substring(3) + @"\Addins\" + (lProgId != null ? lProgId.Value : t.FullName)).ToArray();
		}

		public RegistryKey Hive() { return RegisterForAllUsers ? Registry.LocalMachine : Registry.CurrentUser; }

		protected override void Dispose(bool disposing)
		{
			if (disposing && GetContainer() != null) GetContainer().Dispose();
			base.Dispose(disposing);
		}
	}
}
