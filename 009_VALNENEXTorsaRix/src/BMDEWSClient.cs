/*
 * Connects to an Exchange server through the EWS Managed API and keeps one error code and text
 * that every step sets and callers read back. Init stores the settings first.
 * DoAutodiscoverService then signs in and asks Autodiscover for the user's settings, which fills
 * FServiceUrl and the diagnostic strings. GetService builds an ExchangeService from the stored
 * credentials, the request version and FServiceUrl, and gives it a fresh in-memory trace listener.
 * GetServerVersions and the bind helpers use that service, and each successful call refreshes the
 * cached server version.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Diagnostics;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Exchange.WebServices.Autodiscover;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using VALNENEX.Tools;

namespace VALNENEX.TorsaRix
{
  public partial class BMDEWSClient
  {
    private const string SYNC_REG_SUBKEY = "SOFTWARE\\VALNENEX\\SYNCHRONISATION\\FOLDERCACHE";

    /// <summary>
    /// Last error code and text, written only through SetSyncError; code 0 means no error.
    /// </summary>
    protected int FSyncLastError;
    protected string FSyncErrorText;
    private string FAttachmentDir = string.Empty;
    private string FLogFileName = string.Empty;
    private string FDBUser = string.Empty;

    /// <summary>
    /// Set by Init; FDefaultWinCredentials is what GetService uses, while DoAutodiscoverService
    /// takes its own flags as arguments.
    /// </summary>
    private bool FDefaultWinCredentials;
    private bool FEnableScpLookup;
    private bool FPreAuthenticate;
    private bool FUseMailbox;

    /// <summary>
    /// Built by SetCredentials and shared by the Autodiscover service and every ExchangeService
    /// that GetService creates.
    /// </summary>
    private WebCredentials FCredentials;

    /// <summary>
    /// FServiceUrl is the EWS endpoint that GetService connects to; DoAutodiscoverService clears it
    /// and refills it from ExternalEwsUrl, so after a failed Autodiscover run it is empty.
    /// </summary>
    public string FServiceUrl;
    public string FAutodiscoverUrl;
    public string FAutodiscoverResults;
    public string FAutodiscoverCertificates;
    public string FAutodiscoverTracing;
    public string FAutodiscoverInfo;

    /// <summary>
    /// Filled from the CasVersion setting when the Autodiscover response contains it.
    /// </summary>
    public string EWSServerVersionNo;

    public ExchangeVersion FRequestExchangeVersion = ExchangeVersion.Exchange2007_SP1;
    /// <summary>
    /// 0 means the server version is not known yet, which makes GetServerVersions query the server.
    /// </summary>
    protected int FExchangeRequestVersionNo = 0;
    protected string FComSysVersionString;

    /// <summary>
    /// Replaced by a new listener each time GetService runs, so trace text from an earlier service
    /// is no longer reachable through GetListenerText.
    /// </summary>
    public InMemoryListener FIMListener = null;

    private List<IBMDSyncAppointmentObj> FAppointmentList = null;
    private List<IBMDSyncAppointmentObj> FAppointmentRMOList = null;
    private List<IBMDSyncTaskObj> FTaskList = null;
    private List<IBMDSyncContactObj> FContactList = null;
    private List<IBMDSyncMailObj> FMailList = null;
    private List<IBMDSyncAttachmentObj> FAttachmentList = null;

    public BMDEWSClient()
		{
      SetSyncError(TBMDSyncTypes.NO_ERROR, "");
      FExchangeRequestVersionNo = 0;
      FComSysVersionString = string.Empty;
      FRequestExchangeVersion = ExchangeVersion.Exchange2007_SP1;
      // Sets the process-wide certificate check so that only certificates with no SSL policy
      // errors are accepted; DoAutodiscoverService later replaces this callback.
      ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, sslError) => { return sslError == SslPolicyErrors.None; };
    }

    /// <summary>
    /// Returns true only for code 0, so code 1 counts as an error here even though SetSyncError
    /// does not log it.
    /// </summary>
    public bool NoSyncError()
    {
      return (FSyncLastError == TBMDSyncTypes.NO_ERROR);
    }

    /// <summary>
    /// A null text is stored as empty. Codes 0 and 1 are stored silently. Any other code goes to
    /// the trace listener, and it also goes to the log file when its text contains "Microsoft". For
    /// example, SetSyncError(TBMDSyncTypes.INT_ERROR_DOAUTODISCOVER, "Microsoft...") writes to both the listener and the log file.
    /// </summary>
    protected void SetSyncError(int AErrorNo, string AErrorText)
    {
      FSyncLastError = AErrorNo;
      FSyncErrorText = TBMDSyncTypes.GetStringDef(AErrorText, "");
      if ((AErrorNo != TBMDSyncTypes.NO_ERROR) && (AErrorNo != TBMDSyncTypes.LISTITEM_NOTFOUND))
      {
        AddToListenerText((DateTime.Now).ToString() + " SET_SYNC_ERROR: StatusNr: " + FSyncLastError.ToString() + "  Message: " + FSyncErrorText);
        if (FSyncErrorText.IndexOf("Microsoft") >= 0)
        {
          // treat incorrect EWSService (only save in exceptionlog)
          WriteToLogFile("SET_SYNC_ERROR: StatusNr: " + FSyncLastError.ToString() + "  Message: " + FSyncErrorText, TBMDLogMessageType.mtError);
        }
      }
    }

    public int SyncLastError()
    {
      return FSyncLastError;
    }

    public string SyncErrorText()
    {
      return FSyncErrorText;
    }

    /// <summary>
    /// Returns an empty string when no listener exists and a fixed message if reading fails. With
    /// AClearLog set, the buffer is emptied, so the next call returns only text written after this
    /// one.
    /// </summary>
    protected string GetListenerText(bool AClearLog)
    {
      string Result = string.Empty;
      try
      {
        if (FIMListener != null)
        {
          Result = FIMListener.LogText;
          if (AClearLog)
            FIMListener.LogText = string.Empty;
        }
        else
          Result = "";
      }
      catch
      {
        Result = "Int Error reading Listener";
      }
      return Result;
    }

    /// <summary>
    /// Drops the text silently when no listener exists yet, which is the case until GetService or
    /// an assignment creates one; write failures are swallowed.
    /// </summary>
    protected void AddToListenerText(string AText)
    {
      try
      {
        if (FIMListener != null)
          FIMListener.WriteLine(AText);
      }
      catch
      {

      }
    }

    /// <summary>
    /// Only stores settings and creates no connection or credentials. Null service URL and
    /// attachment directory become empty. A blank or null log file name or DB user becomes empty,
    /// and other values are trimmed. Any failure is reported as code 170 and the method returns
    /// false.
    /// </summary>
    public bool Init(string AServiceUrl, bool ADefaultWinCredentials, bool AEnableScpLookup, bool APreAuthenticate,
      bool AUseMailbox, string AAttachmentDir, string ALogFileName, string ADBUser, int AExchangeRequestVersionNo)
    {
      bool Result = true;
      try
      {
        FServiceUrl = TBMDSyncTypes.GetStringDef(AServiceUrl, "");
        FDefaultWinCredentials = ADefaultWinCredentials;
        FEnableScpLookup = AEnableScpLookup;
        FPreAuthenticate = APreAuthenticate;
        FAutodiscoverUrl = "";

        FUseMailbox = AUseMailbox;
        FAttachmentDir = TBMDSyncTypes.GetStringDef(AAttachmentDir, "");
        FExchangeRequestVersionNo = AExchangeRequestVersionNo;
        FLogFileName = string.Empty;
        if ((ALogFileName != null) && (ALogFileName.Trim() != string.Empty))
          FLogFileName = ALogFileName.Trim();

        FDBUser = string.Empty;
        if ((ADBUser != null) && (ADBUser.Trim() != string.Empty))
          FDBUser = ADBUser.Trim();
      }
      catch (Exception e)
      {
        SetSyncError(TBMDSyncTypes.INT_ERROR_INIT, e.Message + "\r\n" + e.StackTrace);
        Result = false;
      }
      return Result;
    }

    /// <summary>
    /// Null inputs become empty and all inputs are trimmed. With ADefaultWinCredentials,
    /// parameterless WebCredentials are used and name and password are ignored.
    /// </summary>
    protected bool SetCredentials(string ADom, string AUsername, string APassword, bool ADefaultWinCredentials)
    {
      bool Result = true;
      try
      {
        ADom = TBMDSyncTypes.GetStringDef(ADom, "").Trim();
        AUsername = TBMDSyncTypes.GetStringDef(AUsername, "").Trim();
        APassword = TBMDSyncTypes.GetStringDef(APassword, "").Trim();

        if (ADefaultWinCredentials)
          FCredentials = new WebCredentials();
        else
        {
          int p = AUsername.IndexOf('\\');
          if (p >= 0)
          {
            ADom = AUsername.Substring(0, p).Trim();
            AUsername = AUsername.Substring(p + 1).Trim();
          }
          if (ADom.Length != 0)
            FCredentials = new WebCredentials(AUsername, APassword, ADom);
          else
            FCredentials = new WebCredentials(AUsername, APassword);
        }
      }
      catch (Exception e)
      {
        SetSyncError(TBMDSyncTypes.INT_ERROR_SETCREDENTIALS, e.Message + "\r\n" + e.StackTrace);
        Result = false;
      }

      return Result;
    }

    /// <summary>
    /// Returns true only when both the Autodiscover URL and the EWS URL were found. All result
    /// fields are cleared first, so nothing from an earlier run survives a failure. Every failure
    /// path sets code 174, except a credential failure, which SetCredentials reports as 171.
    /// </summary>
    public bool DoAutodiscoverService(IBMDSyncUserObj AUserObj, string AMailAddress, bool ADefaultWinCredentials,
      bool AEnableScpLookup, bool APreAuthenticate)
    {
      try
      {
        AMailAddress = TBMDSyncTypes.GetStringDef(AMailAddress, "").Trim();
        FAutodiscoverUrl = string.Empty;
        FServiceUrl = string.Empty;
        FAutodiscoverResults = string.Empty;
        FAutodiscoverCertificates = string.Empty;
        FAutodiscoverTracing = string.Empty;
        FAutodiscoverInfo = string.Empty;
        EWSServerVersionNo = string.Empty;

        InMemoryListener lTraceListener = null;
        if (SetCredentials(AUserObj.Dom, AUserObj.UserName, AUserObj.Password, ADefaultWinCredentials))
        {
          AutodiscoverService lAutodiscoverService = new AutodiscoverService();
          AutodiscoveryCallbackHelper lCallbackHelper = new AutodiscoveryCallbackHelper();
          // Full tracing goes to a local listener whose text is copied into FAutodiscoverTracing
          // below, so it does not mix with FIMListener.
          lAutodiscoverService.TraceEnabled = true;
          lAutodiscoverService.EnableScpLookup = AEnableScpLookup;
          lAutodiscoverService.PreAuthenticate = APreAuthenticate;
          lAutodiscoverService.Credentials = FCredentials;
          lTraceListener = new InMemoryListener();
          lAutodiscoverService.TraceFlags = TraceFlags.All;
          lAutodiscoverService.TraceEnabled = true;
          lAutodiscoverService.TraceListener = lTraceListener;
          RemoteCertificateValidationCallback Callback = null;
          // The current process-wide certificate callback is kept only when the service already
          // has a redirection callback; only a kept callback is restored further down.
          if (lAutodiscoverService.RedirectionUrlValidationCallback != null)
            Callback = ServicePointManager.ServerCertificateValidationCallback;
          // During discovery the helper's callback validates certificates, and the redirection
          // callback records the https URL it accepts.
          ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(lCallbackHelper.CertificateValidationCallBack);
          lAutodiscoverService.RedirectionUrlValidationCallback = new AutodiscoverRedirectionUrlValidationCallback(this.RedirectionUrlValidationCallback);
          // The returned text holds only errors, so an empty string means the call and the
          // settings read went through cleanly.
          FAutodiscoverResults = AutodiscoverGetUserSettings(lAutodiscoverService, AMailAddress, ref FServiceUrl, ref FAutodiscoverInfo);

          // Get the actual autodiscovery URL value returned by the service.
          if ((FAutodiscoverUrl.Trim() == string.Empty) && lAutodiscoverService.Url != null)
          {
            FAutodiscoverUrl = lAutodiscoverService.Url.AbsoluteUri;
          }

          FAutodiscoverCertificates = lCallbackHelper._Certificates;
          // The trace ends up in this order: the redirect URLs gathered by the helper, then the
          // full trace log.
          FAutodiscoverTracing += "\r\n[---------------------------------[Redirects]------------------------------------------]\r\n\r\n";
          FAutodiscoverTracing += lCallbackHelper._RedirectionUrls;
          FAutodiscoverTracing += "\r\n[---------------------------------[Trace Log]------------------------------------------]\r\n\r\n";
          FAutodiscoverTracing += lTraceListener.LogText;

          // Restore the ServerCertificateValidationCallback to its previous value, so we don't interfere with other web service calls.
          if (Callback != null)
          {
            ServicePointManager.ServerCertificateValidationCallback = Callback;
          }
          lAutodiscoverService.TraceListener = null;
          lTraceListener = null;
          Callback = null;
          lAutodiscoverService.RedirectionUrlValidationCallback = null;
          // Whatever was restored above, the process-wide callback ends up null here, so later
          // requests fall back to the default .NET certificate validation.
          ServicePointManager.ServerCertificateValidationCallback = null;
          lCallbackHelper = null;
        }
        else
          return false;

        // Both URLs are required. Error text from the settings read can still be present on
        // success; it is then stored with code 0, which keeps it out of the logs.
        if ((FAutodiscoverUrl != "") && (FServiceUrl != ""))
        {
          if (FAutodiscoverResults == string.Empty)
          {
            FAutodiscoverResults = "No Error (0)";
          }
          SetSyncError(TBMDSyncTypes.NO_ERROR, FAutodiscoverResults);
          return true;
        }
        else
        {
          SetSyncError(TBMDSyncTypes.INT_ERROR_DOAUTODISCOVER, FAutodiscoverResults);
          return false;
        }
      }

      catch (AutodiscoverRemoteException ex)
      {
        SetSyncError(TBMDSyncTypes.INT_ERROR_DOAUTODISCOVER, ex.Message + "\r\n" + ex.StackTrace);
        return false;
      }
      catch (AutodiscoverLocalException ex)
      {
        SetSyncError(TBMDSyncTypes.INT_ERROR_DOAUTODISCOVER, ex.Message + "\r\n" + ex.StackTrace);
        return false;
      }
      catch (Exception ex)
      {
        SetSyncError(TBMDSyncTypes.INT_ERROR_DOAUTODISCOVER, ex.Message + "\r\n" + ex.StackTrace);
        return false;
      }
    }

    /// <summary>
    /// Accepts a redirect only when its scheme is https and remembers that URL as FAutodiscoverUrl.
    /// new Uri throws for an empty or relative string, so such a value gets no result from here.
    /// </summary>
    protected bool RedirectionUrlValidationCallback(string redirectionUrl)
    {
      // Get redirection URL
      bool Result = false;
      redirectionUrl = TBMDSyncTypes.GetStringDef(redirectionUrl, "").Trim();
      Uri JumpTo = new Uri(redirectionUrl);
      if (JumpTo.Scheme == "https")
      {
        Result = true;
        FAutodiscoverUrl = redirectionUrl;
      }
      return Result;
    }

    /// <summary>
    /// Returns accumulated error text, empty when nothing went wrong. AServiceUrl receives
    /// ExternalEwsUrl, and AAutodiscoverInfo receives a readable dump of every returned setting
    /// followed by the response and per-setting errors. Both ref outputs are reset first, so they
    /// are empty whenever the call fails.
    /// </summary>
    public string AutodiscoverGetUserSettings(AutodiscoverService AService, string AUserSmtpAddress, ref string AServiceUrl, ref string AAutodiscoverInfo)
    {
      string Result = string.Empty;
      AServiceUrl = "";
      AAutodiscoverInfo = "";

      GetUserSettingsResponse Response = null;
      bool hasError = false;
      try
      {
        // Requests a fixed set of user settings; only ExternalEwsUrl and CasVersion are read back
        // by name, and everything returned is listed in the info text.
        Response = AService.GetUserSettings(
            AUserSmtpAddress,
            new UserSettingName[]
            {
                UserSettingName.ActiveDirectoryServer,
                UserSettingName.AlternateMailboxes,
                UserSettingName.CasVersion,
                UserSettingName.CrossOrganizationSharingEnabled,
                UserSettingName.EcpDeliveryReportUrlFragment,
                UserSettingName.EcpEmailSubscriptionsUrlFragment,
                UserSettingName.EcpTextMessagingUrlFragment,
                UserSettingName.EcpVoicemailUrlFragment,
                UserSettingName.EwsSupportedSchemas,
                UserSettingName.ExternalEcpDeliveryReportUrl,
                UserSettingName.ExternalEcpEmailSubscriptionsUrl,
                UserSettingName.ExternalEcpTextMessagingUrl,
                UserSettingName.ExternalEcpUrl,
                UserSettingName.ExternalEcpVoicemailUrl,
                UserSettingName.ExternalEwsUrl,
                UserSettingName.ExternalImap4Connections,
                UserSettingName.ExternalMailboxServer,
                UserSettingName.ExternalMailboxServerAuthenticationMethods,
                UserSettingName.ExternalMailboxServerRequiresSSL,
                UserSettingName.ExternalOABUrl,
                UserSettingName.ExternalPop3Connections,
                UserSettingName.ExternalSmtpConnections,
                UserSettingName.ExternalUMUrl,
                UserSettingName.ExternalWebClientUrls,
                UserSettingName.InternalEcpDeliveryReportUrl,
                UserSettingName.InternalEcpEmailSubscriptionsUrl,
                UserSettingName.InternalEcpTextMessagingUrl,
                UserSettingName.InternalEcpUrl,
                UserSettingName.InternalEcpVoicemailUrl,
                UserSettingName.InternalEwsUrl,
                UserSettingName.InternalImap4Connections,
                UserSettingName.InternalMailboxServer,
                UserSettingName.InternalMailboxServerDN,
                UserSettingName.InternalOABUrl,
                UserSettingName.InternalPop3Connections,
                UserSettingName.InternalRpcClientServer,
                UserSettingName.InternalSmtpConnections,
                UserSettingName.InternalUMUrl,
                UserSettingName.InternalWebClientUrls,
                UserSettingName.MailboxDN,
                UserSettingName.PublicFolderServer,
                UserSettingName.UserDeploymentId,
                UserSettingName.UserDisplayName,
                UserSettingName.UserDN,
                UserSettingName.MobileMailboxPolicy,
                UserSettingName.CasVersion,
                UserSettingName.ExchangeRpcUrl
            }
        );
      }
      catch (Exception e)
      {
        Result += "Error Message: " + e.Message + "\r\n";
        Result += "Inner Error Message: " + e.Message + "\r\n";
        hasError = true;
      }
      if (Response != null)
      {
        // Settings are read only when the request itself did not throw; a thrown request leaves
        // both ref outputs empty.
        if (hasError == false)
        {
          try
          {
            // A missing ExternalEwsUrl leaves AServiceUrl empty, which makes DoAutodiscoverService
            // report failure with this text.
            if (Response.Settings.ContainsKey(UserSettingName.ExternalEwsUrl))
            {
              AServiceUrl = Response.Settings[UserSettingName.ExternalEwsUrl].ToString();
            }
            else
            {
              Result += "Error ExternalEwsUrl not found!!!\r\n";
              Result += "Not supportet from the (Exchange)Server (Plan K?)!\r\n";
            }
            if (Response.Settings.ContainsKey(UserSettingName.CasVersion))
            {
              EWSServerVersionNo = Response.Settings[UserSettingName.CasVersion].ToString();
            }

            // Output the available user settings.
            string resultValue = string.Empty;
            string resultValueText = string.Empty;
            foreach (KeyValuePair<UserSettingName, object> setting in Response.Settings)
            {
              resultValue = string.Empty;
              resultValueText = setting.Value.ToString();
              // The case is picked by the value's ToString text, which matches these two full type
              // names only when the value is one of these collection types; all other values are
              // printed as their ToString text.
              switch (resultValueText)
              {
                case "Microsoft.Exchange.WebServices.Autodiscover.WebClientUrlCollection":
                  {
                    WebClientUrlCollection webClientUrlCollection = (WebClientUrlCollection)setting.Value;
                    foreach (WebClientUrl webClientUrl in webClientUrlCollection.Urls)
                    {
                      resultValue +=
                          string.Format("\r\n    Url: {0} - Authentication: {1}\r\n",
                              webClientUrl.Url,
                              webClientUrl.AuthenticationMethods);
                    }
                    break;
                  }

                case "Microsoft.Exchange.WebServices.Autodiscover.ProtocolConnectionCollection":
                  {
                    ProtocolConnectionCollection protocolConnectionCollection = (ProtocolConnectionCollection)setting.Value;
                    foreach (ProtocolConnection protocolConnection in protocolConnectionCollection.Connections)
                    {
                      resultValue +=
                          string.Format("\r\n    Hostname: {0} - Port: {1} - EncryptionMethod: {2}\r\n",
                              protocolConnection.Hostname,
                              protocolConnection.Port,
                              protocolConnection.EncryptionMethod);
                    }
                    break;
                  }
                default:
                  resultValue = string.Format("{0}\r\n", setting.Value.ToString());
                  break;
              }

              // Each setting becomes one line of the form "Name:               value", with the
              // value ending in a line break.
              AAutodiscoverInfo += string.Format("{0}:               {1}", setting.Key.ToString(), resultValue);
            }

            // A response error code is appended to the returned text even though the settings were
            // already read, so a partly successful response still reports it.
            if (Response.ErrorCode != AutodiscoverErrorCode.NoError)
            {
              Result = Result + "ErrorCode: " + Response.ErrorCode + "\r\n";
              Result = Result + "ErrorMessage: " + Response.ErrorMessage + "\r\n";
            }

            AAutodiscoverInfo += "\r\n[----------------------------[Response Information]------------------------------------]\r\n";

            AAutodiscoverInfo += "Response Redirect Target: " + Response.RedirectTarget + "\r\n";

            AAutodiscoverInfo += "Response Errors: \r\n";
            AAutodiscoverInfo += "ErrorCode: " + Response.ErrorCode + "\r\n";
            AAutodiscoverInfo += "ErrorMessage: " + Response.ErrorMessage + "\r\n";

            AAutodiscoverInfo += "\r\n[-------------------------------[Setting Error]----------------------------------------]\r\n";

            foreach (UserSettingError UseError in Response.UserSettingErrors)
            {
              AAutodiscoverInfo += "Setting: " + UseError.SettingName + "\r\n";
              AAutodiscoverInfo += "ErrorCode: " + UseError.ErrorCode + "\r\n";
              AAutodiscoverInfo += "ErrorCode: " + UseError.ErrorMessage + "\r\n";
              AAutodiscoverInfo += "\r\n";
            }
            
          }

          catch (Exception e)
          {
            Result += "Error Message: " + e.Message + "\r\n";
            Result += "Inner Error Message: " + e.Message + "\r\n";
          }
        }
      }
      else
      {
        // Covers a null response without an exception, so the caller always gets non-empty text
        // when there is no response.
        if (Result == string.Empty)
          Result += "Response is null!";
      }
      return Result;
    }

    /// <summary>
    /// Returns null when the credentials cannot be built or the service cannot be set up, and
    /// reports the second case as code 172. An empty FServiceUrl makes new Uri throw, so GetService
    /// fails whenever Autodiscover has not filled FServiceUrl. Only EWS requests and responses are
    /// traced, into the new FIMListener.
    /// </summary>
    protected ExchangeService GetService(IBMDSyncUserObj AUserObj)
    {
      ExchangeService Result = null;
      if (SetCredentials(AUserObj.Dom, AUserObj.UserName, AUserObj.Password, FDefaultWinCredentials))
      {
        try
        {
          FRequestExchangeVersion =  TBMDSyncTypes.GetExchangeVersionByInt(FExchangeRequestVersionNo);
          Result = new ExchangeService(FRequestExchangeVersion);
          FIMListener = new InMemoryListener();
          Result.TraceListener = FIMListener;
          Result.Credentials = FCredentials;
          Result.Url = new Uri(FServiceUrl);
          Result.TraceFlags = TraceFlags.EwsRequest | TraceFlags.EwsResponse;
          Result.TraceEnabled = true;
        }
        catch (Exception e)
        {
          Result = null;
          SetSyncError(TBMDSyncTypes.INT_ERROR_CREATE_SERVICE, e.Message + "\r\n" + e.StackTrace);
        }
      }
      return Result;
    }

    /// <summary>
    /// Serves cached values when both the version number and the version string are known.
    /// Otherwise it makes one request so that the service's ServerInfo is filled, then caches the
    /// values from it. The method also returns true when GetService gave no service; the outputs
    /// then hold whatever is cached, possibly 0 and empty.
    /// </summary>
    public bool GetServerVersions(IBMDSyncUserObj AUserObj, ref int AExchangeRequestVersionNo, ref string AComSysVersionString)
    {
      AComSysVersionString = string.Empty;
      AExchangeRequestVersionNo = 0;
      try
      {
        if ((FExchangeRequestVersionNo <= 0) || (FComSysVersionString == string.Empty))
        {
          ExchangeService lService = GetService(AUserObj);
          if (lService != null)
          {
            // The result is not used; the call only gets a server response from which
            // SetServerVersion reads ServerInfo.
            lService.GetUserOofSettings(AUserObj.MailAddress);
            SetServerVersion(lService);
          }
        }
        AComSysVersionString = FComSysVersionString;
        AExchangeRequestVersionNo = FExchangeRequestVersionNo;
        return true;
      }
      catch (Exception e)
      {
        AComSysVersionString = string.Empty;
        AExchangeRequestVersionNo = 0;
        SetSyncError(TBMDSyncTypes.INT_ERROR_SET_SERVERVERSION, e.Message + "\r\n" + e.StackTrace);
        return false;
      }
    }

    /// <summary>
    /// Produces text such as the VersionString followed by the ServerInfo text in brackets. Errors
    /// are swallowed so that reading the version can never make a bind fail.
    /// </summary>
    protected void SetServerVersion(ExchangeService AService)
    {
      try
      {
        if ((AService != null) && (AService.ServerInfo != null))
        {
          FComSysVersionString = AService.ServerInfo.VersionString + " (" + AService.ServerInfo.ToString() + ")";
          FExchangeRequestVersionNo = TBMDSyncTypes.GetExchangeVersionAsInt(AService.ServerInfo);
        }
      }
      catch
      { 
      }
    }

    /// <summary>
    /// Dispatches by folder type and returns true only when an item was bound. The bind helpers set
    /// their own error codes. mdNotiz returns false without changing the current error, while an
    /// unknown type or an exception sets code 184.
    /// </summary>
    protected bool IntGetObjectFromUID(ExchangeService AService, TBMDMergeData AFolderType, ItemId AID, bool ATextAsHTML,
      ref Item AObject)
    {
      AObject = null;
      try
      {
        switch (AFolderType)
        {
          case TBMDMergeData.mdAppointment:
            AObject = IntBindAppointment(AService, AID, ATextAsHTML);
            break;
          case TBMDMergeData.mdTask:
            AObject = IntBindTask(AService, AID, ATextAsHTML);
            break;
          case TBMDMergeData.mdContact:
            AObject = IntBindContact(AService, AID, ATextAsHTML);
            break;
          case TBMDMergeData.mdNotiz:
            AObject = null;
            break;
          case TBMDMergeData.mdMailReply:
            AObject = IntBindMail(AService, AID, ATextAsHTML);
            break;
          default:
            AObject = null;
            SetSyncError(TBMDSyncTypes.INT_ERROR_PLUGIN_GETOBJECTFROMUID, "FolderType not Found! Name: " + AFolderType.ToString());
            break;
        }
      }
      catch (Exception ex)
      {
        AObject = null;
        SetSyncError(TBMDSyncTypes.INT_ERROR_PLUGIN_GETOBJECTFROMUID, ex.Message + "\r\n" + ex.StackTrace);
      }
      return (AObject != null);
    }

    protected Microsoft.Exchange.WebServices.Data.Appointment IntBindAppointment(ExchangeService AService, ItemId AID, bool ATextAsHTML)
    {
      // Created outside the try block so that the catch block can reuse the same property set to
      // look up the item's real type.
      PropertySet RetPropSet = new PropertySet(BasePropertySet.FirstClassProperties);
      try
      {
        if (AID == null)
        {
          SetSyncError(TBMDSyncTypes.INT_ERROR_BIND_UID_SPACE, "AppoinmentID is null");
          return null;
        }
        // The application's own sync id is stored as a named property in the PublicStrings set and
        // is requested together with the first-class properties.
        ExtendedPropertyDefinition VALNENEX_ITEM_ID = new ExtendedPropertyDefinition(
            DefaultExtendedPropertySet.PublicStrings, "VALNENEX_SYNC_ID",
            MapiPropertyType.String);


        RetPropSet.RequestedBodyType = GetBodyType(ATextAsHTML);

        RetPropSet.Add(VALNENEX_ITEM_ID);
        // Start and end time zones are requested only when UseTimeZones allows it; the general
        // time zone and the attendee lists are always requested.
        if (this.UseTimeZones())
        {
          RetPropSet.Add(AppointmentSchema.StartTimeZone);
          RetPropSet.Add(AppointmentSchema.EndTimeZone);
        }
        RetPropSet.Add(AppointmentSchema.TimeZone);
        RetPropSet.Add(AppointmentSchema.RequiredAttendees);
        RetPropSet.Add(AppointmentSchema.OptionalAttendees);
        RetPropSet.Add(AppointmentSchema.Resources);
        RetPropSet.Add(AppointmentSchema.Organizer);
        Microsoft.Exchange.WebServices.Data.Appointment lAppointment = Microsoft.Exchange.WebServices.Data.Appointment.Bind(AService, AID, RetPropSet);
        // Every successful bind refreshes the cached server version from the response.
        SetServerVersion(AService);
        return lAppointment;
      }
      catch (Exception ex)
      {
        // Separates a wrong item type from other failures. For example, an id that points to a
        // contact gives code 189 with the type name, while an appointment or an unknown type gives
        // code 207 with the exception text.
        string ItemTypName = GetSyncItemTypeName(AService, AID, RetPropSet);
        if ((ItemTypName == "Appointment") || (ItemTypName == string.Empty))
        {
          SetSyncError(TBMDSyncTypes.INT_ERROR_BIND_APPOINTMENT, ex.Message + "\r\n" + ex.StackTrace);
        }
        else
        {
          SetSyncError(TBMDSyncTypes.INT_ERROR_BIND_INCORRECT_TYPE, "ItemType is incorrect (Type: " + ItemTypName + ")");
        }
        return null;
      }
    }
  }
}
