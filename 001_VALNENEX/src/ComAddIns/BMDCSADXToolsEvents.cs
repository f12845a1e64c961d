/*
 * Second part of BMDCSADXTools: wires the Outlook events (sent folders ItemAdd, NewMailEx, AutoDiscoverComplete),
 * removes them when Outlook quits, and reads the version of the Office host.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using AddinExpress.MSO;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace VALNENEX.ComAddIns
{
	public partial class BMDCSADXTools
	{
		/// <summary>
		/// Holds one event sink per sent folder, keyed by the folder's EntryID. The key stops a
		/// folder from being wired twice, and the stored sinks are what RemoveOutlookEvents later
		/// disposes and clears.
		/// </summary>
		private Dictionary<string, TBMDSentFolderEvents> FSentFolderEvents = new Dictionary<string, TBMDSentFolderEvents>();

		public void SetOutlookEvents()
		{
			// lStep records how far the wiring got, so the log entry written by the catch block
			// names the failing step.
			int lStep = 1;

			try
			{
				Outlook._Application lOutlookApp = FAddInModule.HostApplication as Outlook._Application;
				// When the host is not Outlook, the cast yields null and nothing is wired, and
				// nothing is logged either.
				if (lOutlookApp != null)
				{
					lStep = 2;
					// Sent-folder wiring comes first, so an exception there skips the NewMailEx,
					// AutoDiscoverComplete and Quit subscriptions as well.
					SetEventForSentFolder(lOutlookApp);
					lStep = 3;
					((Outlook.ApplicationEvents_11_Event)lOutlookApp).NewMailEx += new Outlook.ApplicationEvents_11_NewMailExEventHandler(OnOutLookAppNewMailEx);
					lStep = 4;
					((Outlook.NameSpaceEvents_Event)lOutlookApp.Session).AutoDiscoverComplete += new Outlook.NameSpaceEvents_AutoDiscoverCompleteEventHandler(OnAutoDiscoverComplete);
					lStep = 5;
					((Outlook.ApplicationEvents_11_Event)lOutlookApp).Quit += new Outlook.ApplicationEvents_11_QuitEventHandler(RemoveOutlookEvents);
					FParamObj.ShowStepInfo("BMDCSADXTools.SetOutlookEvents", lStep, "Ok");
				}
			}
			catch (System.Exception Ex)
			{
				FParamObj.ShowErrorMessage("Events registrieren", "Error in BMDCSADXTools.SetOutlookEvents", lStep, false, Ex.ToString());
			}
		}

		private void RemoveOutlookEvents()
		{
			int lStep = 1;

			try
			{
				Outlook._Application lOutlookApp = FAddInModule.HostApplication as Outlook._Application;
				((Outlook.ApplicationEvents_11_Event)lOutlookApp).NewMailEx -= new Outlook.ApplicationEvents_11_NewMailExEventHandler(OnOutLookAppNewMailEx);
				lStep = 2;
				((Outlook.NameSpaceEvents_Event)lOutlookApp.Session).AutoDiscoverComplete -= new Outlook.NameSpaceEvents_AutoDiscoverCompleteEventHandler(OnAutoDiscoverComplete);
				lStep = 3;
				// Each sink is disposed before the dictionary is cleared. Afterwards
				// SetEventForOneSentFolder can register the same folders again.
				foreach (TBMDSentFolderEvents lEvents in FSentFolderEvents.Values)
					lEvents.Dispose();
				FSentFolderEvents.Clear();
				FParamObj.ShowStepInfo("BMDCSADXTools.RemoveOutlookEvents", lStep, "Ok");
			}
			catch (System.Exception Ex)
			{
				FParamObj.ShowErrorMessage("Events entfernen", "Error in BMDCSADXTools.RemoveOutlookEvents", lStep, false, Ex.ToString());
			}
		}

		public void SetEventForOneSentFolder(Outlook.MAPIFolder AFolder, string AStoreName, string AStoreType)
		{
			int lStep = 1;

			try
			{
				// A null folder, or one whose EntryID is already in FSentFolderEvents, is skipped
				// silently.
				if (AFolder != null && !FSentFolderEvents.ContainsKey(AFolder.EntryID))
				{
					lStep = 2;
					TBMDSentFolderEvents lEvents = new TBMDSentFolderEvents(FAddInModule, this);
					lEvents.ConnectTo(AFolder, true);
					lStep = 3;
					// The sink is stored only after ConnectTo returns. A folder whose connection
					// throws is not recorded, so a later call tries it again.
					FSentFolderEvents.Add(AFolder.EntryID, lEvents);
					FParamObj.ShowStepInfo("BMDCSADXTools.SetEventForOneSentFolder", lStep, "ItemAdd: " + AStoreName + " (" + AStoreType + ") " + AFolder.Name);
				}
			}
			catch (System.Exception Ex)
			{
				FParamObj.ShowErrorMessage("Events registrieren", "Error in BMDCSADXTools.SetEventForOneSentFolder: " + AStoreName + " (" + AStoreType + ")", lStep, false, Ex.ToString());
			}
		}

		// the major version of the host application ("12.0..." = Office 2007), 0 when not known
		public int GetHostMajorVersion()
		{
			try
			{
				object lHost = FAddInModule.HostApplication;
				// Version is read late-bound through reflection, which works on whatever COM
				// object is the host. A value such as "16.0.4266" becomes "16" after the split and
				// then 16.
				string lVersion = (string)lHost.GetType().InvokeMember("Version", BindingFlags.GetProperty, null, lHost, null);
				return VALNENEX.Tools.VALNENEXBasicTools.StrToInt32Def(lVersion.Split('.')[0], 0);
			}
			catch
			{
				return 0;
			}
		}

		/// <summary>
		/// Only ItemAdd does work: every item added to a connected folder is forwarded to
		/// OnSentFolderNewItem on the owning BMDCSADXTools. The change, remove and move hooks are
		/// left empty on purpose.
		/// </summary>
		private class TBMDSentFolderEvents : ADXOutlookItemsEvents
		{
			private BMDCSADXTools FADXTools;

			public TBMDSentFolderEvents(ADXAddinModule AModule, BMDCSADXTools AADXTools) : base(AModule)
			{
				FADXTools = AADXTools;
			}

			public override void ProcessItemAdd(object item)
			{
				FADXTools.OnSentFolderNewItem(item);
			}

			public override void ProcessItemChange(object item)
			{
			}

			public override void ProcessItemRemove()
			{
			}

			public override void ProcessBeforeFolderMove(object moveTo, ADXCancelEventArgs e)
			{
			}

			public override void ProcessBeforeItemMove(object item, object moveTo, ADXCancelEventArgs e)
			{
			}
		}
	}
}
