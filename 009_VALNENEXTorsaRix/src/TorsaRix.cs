/*
 * Exposes a sync client to a RemObjects Hydra host as a non-visual plugin whose public methods
 * report integer status codes instead of throwing. InitPlugin must run first, because it builds
 * the BMDEWSClient held in FEWSClient. Until then, operations return USER_EWS_NOT_ASSIGNED. Nearly
 * every operation forwards its data objects to the client method of the same name, turns a false
 * result into the client's SyncLastError code, writes a debug line naming the operation with that
 * code, and maps any exception to its own error constant. The Create methods hand out empty data
 * objects for the host to pass back in, and the List calls return only a status, so their entries
 * are fetched through the matching ListNext calls.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using RemObjects.Hydra;
using RemObjects.Hydra.CrossPlatform;
using Microsoft.Exchange.WebServices.Data;
using VALNENEX.Tools;

namespace VALNENEX.TorsaRix
{
	[Plugin(Name="TorsaRix", Description="VALNENEX Systemhaus", UserData="Data")]
	[NonVisualPlugin]
	public class TorsaRix : NonVisualPlugin, ITorsaRix, IHYCrossPlatformInterface
	{
		/// <summary>
		/// Version returns this value unchanged, so changing it changes what the host receives from
		/// that call.
		/// </summary>
		private const int VALNENEX_PLUGIN_REQUIRE_VERSION		= 7		;

		/// <summary>
		/// Null until InitPlugin runs, and replaced by a new client on each InitPlugin call. Every
		/// operation reads this field without locking.
		/// </summary>
		private BMDEWSClient FEWSClient;
		
		/// <summary>
		/// Container created by InitializeComponent and disposed in Dispose(true).
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Builds only the component container, so no client exists until InitPlugin is called.
		/// </summary>
		public TorsaRix() : base()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Registering with the given container ties this plugin's disposal to it: disposing the
		/// container disposes the plugin, which in turn disposes its own components.
		/// </summary>
		public TorsaRix(System.ComponentModel.IContainer container)
		{
      ///
      /// This constructor is used if you're exposing your plugin as a .NET component.
      /// It's probably not needed in most cases. If you don't know what it is or don't
      /// need it, just ignore it.
      ///
			container.Add(this);
			InitializeComponent();
		}

		#region " General "

		public int Version() 
		{			
			return VALNENEX_PLUGIN_REQUIRE_VERSION;
		}

		/// <summary>
		/// Reports the code the client stored, which is not the same as the codes such as
		/// USER_GET_APPOINTMENT that the wrappers return from their catch blocks, since those are
		/// never stored in the client.
		/// </summary>
		public int LastError()
		{			
			if(FEWSClient == null) { return (int) TBMDEWSErrors.USER_EWS_NOT_ASSIGNED; }
			return FEWSClient.SyncLastError();
		}
		/// <summary>
		/// Text counterpart of LastError. The fixed message for the missing client goes with the
		/// USER_EWS_NOT_ASSIGNED code that LastError returns in that case.
		/// </summary>
		public string LastErrorText()
		{
			if(FEWSClient == null) { return "EWSClient not assigned"; }
			return FEWSClient.SyncErrorText();
		}

		/// <summary>
		/// Writes AResultID only when the client is missing. Otherwise it leaves the caller's value
		/// untouched, which is 0 in every wrapper here, so that value stands as success unless the
		/// client reports otherwise.
		/// </summary>
		protected bool AssignedEWS(ref int AResultID)
		{
			if(FEWSClient == null) { AResultID = (int) TBMDEWSErrors.USER_EWS_NOT_ASSIGNED; return false; }
			return true;
		}

		/// <summary>
		/// Creates a fresh client on every call, replacing any earlier one, and passes the settings
		/// straight to its Init. Returns 0 when Init does not throw and USER_EWS_INIT when it does.
		/// </summary>
		public int InitPlugin(string AServiceUrl, bool ADefaultWinCredentials, 
			                  bool AEnableScpLookup, bool APreAuthenticate, bool AUseMailbox, string AAttachmentDir, string ALogFileName, string ADBUser, int AServerVersionNo)
		{
			int result = 0;
			try
			{
				// An empty string serves as the fallback value for GetStringDef here.
				AServiceUrl										= TBMDSyncTypes.GetStringDef(AServiceUrl, String.Empty);
				FEWSClient										= new BMDEWSClient();        
				FEWSClient.Init(AServiceUrl, ADefaultWinCredentials, 
				                AEnableScpLookup, APreAuthenticate, AUseMailbox, AAttachmentDir, ALogFileName, ADBUser, AServerVersionNo);
			} catch { result = (int) TBMDEWSErrors.USER_EWS_INIT; }
			return result;
		}

		#endregion


		#region " Create Dataclasses "

		/// <summary>
		/// Each Create method returns a new data object, or null if its constructor throws, so
		/// callers must check for null before passing the result to an operation.
		/// </summary>
		public IBMDSyncUserObj CreateUserObj()
		{
			try
			{
				return new VALNENEXSyncUserObj();
			}
			catch
			{
				return null;
			}
		}

		public IBMDSyncAppointmentObj CreateAppointmentObj()
		{
			try
			{
				return new VALNENEXSyncAppointmentObj();
			}
			catch
			{
				return null;
			}
		}

		public IBMDSyncTaskObj CreateTaskObj()
		{
			try
			{
				return new VALNENEXSyncTaskObj();
			}
			catch
			{
				return null;
			}
		}

		public IBMDSyncContactObj CreateContactObj()
		{
			try
			{
				return new VALNENEXSyncContactObj();
			}
			catch
			{
				return null;
			}
		}

		public IBMDSyncMailObj CreateMailObj()
		{
			try
			{
				return new VALNENEXSyncMailObj();
			}
			catch
			{
				return null;
			}
		}

		public IBMDSyncAttachmentObj CreateAttachmentObj()
		{
			try
			{
				return new VALNENEXSyncAttachmentObj();
			}
			catch
			{
				return null;
			}
		}

		public IBMDSyncOOFObj CreateOOFObj()
		{
			try
			{
				return new VALNENEXSyncOOFObj();
			}
			catch
			{
				return null;
			}
		}
		#endregion

		#region " Appointments "

    /// <summary>
    /// Unlike the other operations, this one writes no debug line. The two ref values hold whatever
    /// the client left in them, even when it reports failure.
    /// </summary>
    public int GetServerVersions(IBMDSyncUserObj AUserObj, ref int AExchangeRequestVersionNo, ref string AComSysVersionString)
    {
      int result = 0;
      try
      {
        if (AssignedEWS(ref result))
        {
          if (!FEWSClient.GetServerVersions(AUserObj, ref AExchangeRequestVersionNo, ref AComSysVersionString)) 
						{ result = FEWSClient.SyncLastError(); }
        }
      }
      catch { result = (int) TBMDEWSErrors.USER_GET_SERVER_VERSIONS; }
      return result;
    }


    /// <summary>
    /// The int from the host is cast to TBMDSyncKeyType. A C# enum cast accepts any int, so a
    /// number outside the enum reaches the client unchanged.
    /// </summary>
    public int GetAppointment(IBMDSyncUserObj AUserObj, IBMDSyncAppointmentObj AAppointmentObj, int AByKey)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.GetAppointment(AUserObj, AAppointmentObj, (TBMDSyncKeyType)AByKey))
					{ result = FEWSClient.SyncLastError(); }

					// Logging happens after the result is known, so the line carries 0 on success
					// or the client's error code. An exception skips it and the catch code is
					// returned instead.
					FEWSClient.WriteDebugInfoToLogFile("GetAppointment", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_GET_APPOINTMENT; }
			return result;
		}			

		/// <summary>
		/// The host passes the object by reference, so any values the client writes back into
		/// AAppointmentObj are visible to the caller afterwards.
		/// </summary>
		public int AddAppointment(IBMDSyncUserObj AUserObj, IBMDSyncAppointmentObj AAppointmentObj)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.AddAppointment(AUserObj, AAppointmentObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("AddAppointment", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_ADD_APPOINTMENT; }
			return result;
		}

		/// <summary>
		/// AUpdateType is cast to TBMDUpdateType the same unchecked way as AByKey in
		/// GetAppointment.
		/// </summary>
		public int UpdateAppointment(IBMDSyncUserObj AUserObj, IBMDSyncAppointmentObj AAppointmentObj, int AUpdateType)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.UpdateAppointment(AUserObj, AAppointmentObj, (TBMDUpdateType)AUpdateType))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("UpdateAppointment", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_UPDATE_APPOINTMENT; }
			return result;
		}	

		/// <summary>
		/// No key-type argument is taken here, unlike GetAppointment, so the client works only from
		/// what AAppointmentObj holds.
		/// </summary>
		public int DeleteAppointment(IBMDSyncUserObj AUserObj, IBMDSyncAppointmentObj AAppointmentObj)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.DeleteAppointment(AUserObj, AAppointmentObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("DeleteAppointment", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_DELETE_APPOINTMENT; }
			return result;
		}

		/// <summary>
		/// The ID string is passed through without normalisation.
		/// </summary>
		public int CheckAppointmentsWithBMDID(IBMDSyncUserObj AUserObj, string ABMDID)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.CheckAppointmentsWithBMDID(AUserObj, ABMDID))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("CheckAppointmentsWithBMDID", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_CHECK_APPOINTMENTS_WITH_BMDID; }
			return result;
		}

		/// <summary>
		/// Returns only a status. The entries are read afterwards through GetAppointmentListNext.
		/// </summary>
		public int GetAppointmentList(IBMDSyncUserObj AUserObj, DateTime AStartDate, DateTime AToDate, int ACount)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.GetAppointmentList(AUserObj, AStartDate, AToDate, ACount))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("GetAppointmentList", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_GET_APPOINTMENT_LIST; }
			return result;
		}

		/// <summary>
		/// No list handle or user object is passed, so this call must follow GetAppointmentList on
		/// the same plugin instance. An InitPlugin call in between replaces the client it would
		/// read from.
		/// </summary>
		public int GetAppointmentListNext(IBMDSyncAppointmentObj AAppointmentObj)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.GetAppointmentListNext(AAppointmentObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("GetAppointmentListNext", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_GET_APPOINTMENT_LIST_NEXT; }
			return result;
		}

    /// <summary>
    /// Exceptions map to USER_RMO_LIST_NEXT rather than to an appointment-list code.
    /// </summary>
    public int GetAppointmentRMOListNext(IBMDSyncAppointmentObj AAppointmentRMOObj)
    {
      int result = 0;
      try
      {
        if(AssignedEWS(ref result))
        {
          if (!FEWSClient.GetAppointmentRMOListNext(AAppointmentRMOObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("GetAppointmentRMOListNext", result);
        }
      }
      catch { result = (int) TBMDEWSErrors.USER_RMO_LIST_NEXT; }
      return result;
    }

    #endregion


		#region " Tasks "
		/// <summary>
		/// Follows the same shape as GetAppointment: AByKey becomes TBMDSyncKeyType, and the status
		/// is 0, the client's error code, or USER_GET_TASK on an exception.
		/// </summary>
		public int GetTask(IBMDSyncUserObj AUserObj, IBMDSyncTaskObj ATaskObj, int AByKey)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.GetTask(AUserObj, ATaskObj, (TBMDSyncKeyType)AByKey))
					{ result = FEWSClient.SyncLastError(); }
					
					FEWSClient.WriteDebugInfoToLogFile("GetTask", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_GET_TASK; }
			return result;
		}			

		public int AddTask(IBMDSyncUserObj AUserObj, IBMDSyncTaskObj ATaskObj)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.AddTask(AUserObj, ATaskObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("AddTask", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_ADD_TASK; }
			return result;
		}

		public int UpdateTask(IBMDSyncUserObj AUserObj, IBMDSyncTaskObj ATaskObj, int AUpdateType)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.UpdateTask(AUserObj, ATaskObj, (TBMDUpdateType)AUpdateType))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("UpdateTask", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_UPDATE_TASK; }
			return result;
		}	

		public int DeleteTask(IBMDSyncUserObj AUserObj, IBMDSyncTaskObj ATaskObj)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.DeleteTask(AUserObj, ATaskObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("DeleteTask", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_DELETE_TASK; }
			return result;
		}

		public int CheckTasksWithBMDID(IBMDSyncUserObj AUserObj, string ABMDID)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.CheckTasksWithBMDID(AUserObj, ABMDID))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("CheckTasksWithBMDID", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_CHECK_TASKS_WITH_BMDID; }
			return result;
		}
	    
		/// <summary>
		/// AOnlyNotComplete and ACount are passed through unchanged. Entries are then read one call
		/// at a time with GetTaskListNext.
		/// </summary>
		public int GetTaskList(IBMDSyncUserObj AUserObj, bool AOnlyNotComplete, int ACount)
		{			
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.GetTaskList(AUserObj, AOnlyNotComplete, ACount))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("GetTaskList", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_GET_TASK_LIST; }
			return result;
		}

		/// <summary>
		/// Like GetAppointmentListNext, this relies on list state in the current client from the
		/// preceding GetTaskList.
		/// </summary>
		public int GetTaskListNext(IBMDSyncTaskObj ATaskObj)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.GetTaskListNext(ATaskObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("GetTaskListNext", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_GET_TASK_LIST_NEXT; }
			return result;
		}

		#endregion


		#region " Contacts "
		/// <summary>
		/// There is no key-type selector here, unlike GetAppointment and GetTask.
		/// </summary>
		public int GetContact(IBMDSyncUserObj AUserObj, IBMDSyncContactObj AContactObj)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.GetContact(AUserObj, AContactObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("GetContact", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_GET_CONTACT; }
			return result;
		}

		public int AddContact(IBMDSyncUserObj AUserObj, IBMDSyncContactObj AContactObj)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.AddContact(AUserObj, AContactObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("AddContact", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_ADD_CONTACT; }
			return result;
		}

		public int UpdateContact(IBMDSyncUserObj AUserObj, IBMDSyncContactObj AContactObj)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.UpdateContact(AUserObj, AContactObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("UpdateContact", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_UPDATE_CONTACT; }
			return result;
		}	

		public int DeleteContact(IBMDSyncUserObj AUserObj, IBMDSyncContactObj AContactObj)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.DeleteContact(AUserObj, AContactObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("DeleteContact", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_DELETE_CONTACT; }
			return result;
		}

		/// <summary>
		/// Entries are read afterwards with GetContactListNext on the same client.
		/// </summary>
		public int GetContactList(IBMDSyncUserObj AUserObj, int ACount)
		{			
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.GetContactList(AUserObj, ACount))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("GetContactList", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_GET_CONTACT_LIST; }
			return result;
		}

		public int GetContactListNext(IBMDSyncContactObj AContactObj)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.GetContactListNext(AContactObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("GetContactListNext", result);
				}
      }
			catch	{ result = (int) TBMDEWSErrors.USER_GET_CONTACT_LIST_NEXT; }
			return result;
		}

		#endregion


		#region " Mail and Attachment "

		public int GetMail(IBMDSyncUserObj AUserObj, IBMDSyncMailObj AMailObj)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.GetMail(AUserObj, AMailObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("GetMail", result);
				}
      }
			catch	{ result = (int) TBMDEWSErrors.USER_GET_MAIL; }
			return result;
		}	

		/// <summary>
		/// Entries are read afterwards with GetMailListNext on the same client.
		/// </summary>
		public int GetMailList(IBMDSyncUserObj AUserObj, DateTime AStartDate, int ACount)
		{			
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.GetMailList(AUserObj, AStartDate, ACount))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("GetMailList", result);
				}
      }
			catch	{ result = (int) TBMDEWSErrors.USER_GET_MAIL_LIST; }
			return result;
		}

		public int GetMailListNext(IBMDSyncMailObj AMailObj)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.GetMailListNext(AMailObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("GetMailListNext", result);
				}
      }
			catch	{ result = (int) TBMDEWSErrors.USER_GET_MAIL_LIST_NEXT; }
			return result;
		}	

		/// <summary>
		/// Takes only the attachment object, so it too depends on state held by the current client.
		/// </summary>
		public int GetAttachmentListNext(IBMDSyncAttachmentObj AAttachmentObj)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.GetAttachmentListNext(AAttachmentObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("GetAttachmentListNext", result);
				}
      }
			catch	{ result = (int) TBMDEWSErrors.USER_GET_ATTACHMENT_LIST_NEXT; }
			return result;
		}	

		/// <summary>
		/// AIsFirstItem is passed through unchanged for the client to interpret.
		/// </summary>
		public int AddAttachment(IBMDSyncAttachmentObj AAttachmentObj, bool AIsFirstItem)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.AddAttachment(AAttachmentObj, AIsFirstItem))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("AddAttachment", result);
				}
      }
			catch	{ result = (int) TBMDEWSErrors.USER_GET_ATTACHMENT_LIST_NEXT; }
			return result;
		}	

		public int UpdateMailReplyFlag(IBMDSyncUserObj AUserObj, IBMDSyncMailObj AMailObj)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.UpdateMailReplyFlag(AUserObj, AMailObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("UpdateMailReplyFlag", result);
				}
      }
			catch	{ result = (int) TBMDEWSErrors.USER_UPDATE_MAIL_REPLY_FLAG; }
			return result;
		}	

		public int SaveAttachmentToFile(IBMDSyncUserObj AUserObj, IBMDSyncMailObj AMailObj)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.SaveAttachmentToFile(AUserObj, AMailObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("SaveAttachmentToFile", result);
				}
      }
			catch	{ result = (int) TBMDEWSErrors.USER_SAVE_ATTACHMENT; }
			return result;
		}	
		#endregion


		#region " Subscribe "

		/// <summary>
		/// ASubscribeID is cleared before the try block, so the caller gets an empty ID when the
		/// client is missing, when the call throws, or when the client never assigns it.
		/// </summary>
		public int SubscribeEvent(IBMDSyncUserObj AUserObj, string AEventServer, int AEventPort, 
			                        int AData, int AStatusFrequency, ref string ASubscribeID)
		{
			int result = 0;
			ASubscribeID = string.Empty;
			try
			{
				if(AssignedEWS(ref result))
				{
					AEventServer							= TBMDSyncTypes.GetStringDef(AEventServer, String.Empty);
					// AData is cast to TBMDMergeData. As with the other casts, any int is
					// accepted.
					if (!FEWSClient.SubscribeEvent(AUserObj, AEventServer, AEventPort, (TBMDMergeData)AData, AStatusFrequency, ref ASubscribeID))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("SubscribeEvent", result);
				}
      }
			catch	{ result = (int) TBMDEWSErrors.USER_SUBSCRIBE; }
			return result;
		}

		#endregion "Subscribe"


		#region " OOF "

		public int GetOOFSettings(IBMDSyncUserObj AUserObj, IBMDSyncOOFObj AOOFObj)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.GetOOFSettings(AUserObj, AOOFObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("GetOOFSettings", result);
				}
      }
			catch	{ result = (int) TBMDEWSErrors.USER_GET_OOF_SETTINGS; }
			return result;
		}	

		/// <summary>
		/// The catch code differs from the one in GetOOFSettings, so the status tells the two apart
		/// when the client throws.
		/// </summary>
		public int SetOOFSettings(IBMDSyncUserObj AUserObj, IBMDSyncOOFObj AOOFObj)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.SetOOFSettings(AUserObj, AOOFObj))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("SetOOFSettings", result);
				}
      }
			catch	{ result = (int) TBMDEWSErrors.USER_SET_OOF_SETTINGS; }
			return result;
		}	

   #endregion


		#region " RMO "

		/// <summary>
		/// AFolderType is cast to TBMDMergeData, the same enum SubscribeEvent uses for AData.
		/// </summary>
		public int CheckUserFolderName(IBMDSyncUserObj AUserObj, int AFolderType)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.CheckUserFolderName(AUserObj, (TBMDMergeData)AFolderType))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("CheckUserFolderName", result);
				}
      }
			catch	{ result = (int) TBMDEWSErrors.CHECK_USER_FOLDER_NAME; }
			return result;
		}

		/// <summary>
		/// AMailList is a ref string filled by the client, and its content is defined by the client
		/// rather than here.
		/// </summary>
		public int GetMailListFromFolder(IBMDSyncUserObj AUserObj, string AFolder, DateTime AStartDate, ref string AMailList)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.GetMailListFromFolder(AUserObj, AFolder, AStartDate, ref AMailList))
					{ result = FEWSClient.SyncLastError(); }
					FEWSClient.WriteDebugInfoToLogFile("GetMailListFromFolder", result);
				}
			}
			catch	{ result = (int) TBMDEWSErrors.USER_GET_MAIL_LIST_FROM_FOLDER; }
			return result;
		}

		/// <summary>
		/// The public name says ByID, but the call forwards to the client's
		/// GetMailParamFromFolderByEntryID. The log line keeps the public name.
		/// </summary>
		public int GetMailParamFromFolderByID(IBMDSyncUserObj AUserObj, string AFolder, string AMailID, 
			                                          ref string AParamList)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.GetMailParamFromFolderByEntryID(AUserObj, AFolder, AMailID, ref AParamList))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("GetMailParamFromFolderByID", result);
				}
      }
			catch	{ result = (int) TBMDEWSErrors.USER_GET_MAIL_PARAM_FROM_FOLDER_BY_ID; }
			return result;
		}	

		public int ChangeMailSubject(IBMDSyncUserObj AUserObj, string AFolder, string AMailID, string ANewSubject)
		{
			int result = 0;
			try
			{
				if(AssignedEWS(ref result))
				{
					if (!FEWSClient.ChangeMailSubject(AUserObj, AFolder, AMailID, ANewSubject))
					{ result = FEWSClient.SyncLastError(); }

					FEWSClient.WriteDebugInfoToLogFile("ChangeMailSubject", result);
				}
      }
			catch	{ result = (int) TBMDEWSErrors.USER_EWS_CHANGE_MAIL_SUBJECT; }
			return result;
		}

		#endregion

    #region "VALNENEXTools"

    /// <summary>
    /// Returns a bool rather than a status code. The result is false when no client exists or when
    /// the client call throws, and otherwise it is the client's own result.
    /// </summary>
    public bool WriteToLogFile(string AText, int AMessageType)
    {
      try
      {
        if (FEWSClient != null)
        {
           return FEWSClient.WriteToLogFile(AText, (TBMDLogMessageType)AMessageType);
        }
      }
      catch { }

			return false;
    }

    #endregion

		#region " Autodiscover "

		/// <summary>
		/// Does its own null check instead of calling AssignedEWS, so the resets of the ref strings
		/// above it run in every case.
		/// </summary>
		public int DoAutodiscoverService(IBMDSyncUserObj AUserObj,
			                               string AMailAddress, bool ADefaultWinCredentialsbool,
			                               bool AEnableScpLookup, bool APreAuthenticate,
			                               ref string AAutodiscoverUrl, ref string AServerUrl, ref string AServerVersionNo,
			                               ref string AAutodiscoverResults, ref string AAutodiscoverInfo,
			                               ref string AAutodiscoverCertificates, ref string AAutodiscoverTracing)
		{
			int result                      = 0;
			
			AMailAddress                    = TBMDSyncTypes.GetStringDef(AMailAddress, String.Empty);
			// Most outputs are cleared before the client check, so a missing client or an
			// exception leaves them empty. AServerVersionNo and AAutodiscoverInfo are not cleared
			// and keep the caller's values in those cases.
			AAutodiscoverUrl                = String.Empty;
			AServerUrl                      = String.Empty;
			AAutodiscoverResults            = string.Empty;
			AAutodiscoverCertificates       = string.Empty;
			AAutodiscoverTracing            = string.Empty;
			
			try
			{
				if(FEWSClient == null) 
				{
					result 			                  = (int) TBMDEWSErrors.USER_EWS_NOT_ASSIGNED;
				}
				else	
				{
					if (! FEWSClient.DoAutodiscoverService(AUserObj, AMailAddress, ADefaultWinCredentialsbool, 
					                                       AEnableScpLookup, APreAuthenticate))
					{
						result                      = FEWSClient.SyncLastError();
					}

					FEWSClient.WriteDebugInfoToLogFile("DoAutodiscoverService", result);
					
					// These are copied back even when the client call failed, so the caller
					// receives whatever the client's fields hold after the attempt.
					AAutodiscoverUrl              = FEWSClient.FAutodiscoverUrl;
					AServerUrl                    = FEWSClient.FServiceUrl;
					AServerVersionNo              = FEWSClient.EWSServerVersionNo;
					AAutodiscoverResults          = FEWSClient.FAutodiscoverResults;
					AAutodiscoverCertificates     = FEWSClient.FAutodiscoverCertificates;
					AAutodiscoverTracing          = FEWSClient.FAutodiscoverTracing;
					AAutodiscoverInfo             = FEWSClient.FAutodiscoverInfo;
				}
    	}
    	catch	
			{ result = (int) TBMDEWSErrors.USER_AUTODISCOVER_SERVICE; }
    	return result;
    }
 
		#endregion

		
		/// <summary>
		/// With disposing true, the container from InitializeComponent is disposed before the base
		/// class runs its own disposal.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region " Component Designer generated code "
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
  }
}
