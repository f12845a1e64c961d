// Stand-in for the EWS Managed API's Autodiscover client: GetUserSettings is answered by the
// in-process ExchangeServer for the domains of its mailboxes. The value classes keep their full
// type names and the default ToString (the plug-in switches on it).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Exchange.WebServices.Data;

namespace Microsoft.Exchange.WebServices.Autodiscover
{
  public delegate bool AutodiscoverRedirectionUrlValidationCallback(string redirectionUrl);

  public class AutodiscoverRemoteException : ServiceRemoteException { public AutodiscoverRemoteException(string AMessage) : base(AMessage) { } }

  public class AutodiscoverService : ExchangeServiceBase
  {
    /// <summary>
    /// Ignored in this stub, since no code shown here reads it. The real client uses it to look up
    /// Autodiscover endpoints in Active Directory.
    /// </summary>
    public bool EnableScpLookup { get; set; }
    /// <summary>
    /// Only stored: ExchangeServer.Autodiscover never calls it, so no redirection is ever
    /// validated. The real service calls it before it follows a redirection URL.
    /// </summary>
    public AutodiscoverRedirectionUrlValidationCallback RedirectionUrlValidationCallback { get; set; }
    public Uri Url { get; internal set; }

    public GetUserSettingsResponse GetUserSettings(string AUserSmtpAddress, params UserSettingName[] AUserSettingNames)
    {
      Trace(TraceFlags.AutodiscoverRequest, "GetUserSettings " + AUserSmtpAddress + ": " + string.Join(", ", AUserSettingNames));
      GetUserSettingsResponse lResponse = ExchangeServer.Autodiscover(this, AUserSmtpAddress, AUserSettingNames);
      Trace(TraceFlags.AutodiscoverResponse, "GetUserSettingsResponse ErrorCode=\"" + lResponse.ErrorCode + "\" Settings=\"" + lResponse.Settings.Count + "\"");
      return lResponse;
    }
  }

  public abstract class AutodiscoverResponse
  {
    public AutodiscoverErrorCode ErrorCode { get; internal set; }
    public string ErrorMessage { get; internal set; }
    public string RedirectTarget { get; internal set; }
  }

  public class GetUserSettingsResponse : AutodiscoverResponse
  {
    internal GetUserSettingsResponse() { Settings = new Dictionary<UserSettingName, object>(); UserSettingErrors = new Collection<UserSettingError>(); }
    public IDictionary<UserSettingName, object> Settings { get; private set; }
    public Collection<UserSettingError> UserSettingErrors { get; private set; }
  }

  public class UserSettingError
  {
    public AutodiscoverErrorCode ErrorCode { get; internal set; }
    public string ErrorMessage { get; internal set; }
    public string SettingName { get; internal set; }
  }

  public class WebClientUrl
  {
    public string AuthenticationMethods { get; internal set; }
    public string Url { get; internal set; }
  }

  public class WebClientUrlCollection
  {
    internal WebClientUrlCollection() { Urls = new List<WebClientUrl>(); }
    public List<WebClientUrl> Urls { get; private set; }
  }

  public class ProtocolConnection
  {
    public string EncryptionMethod { get; internal set; }
    public string Hostname { get; internal set; }
    public int Port { get; internal set; }
  }

  public class ProtocolConnectionCollection
  {
    internal ProtocolConnectionCollection() { Connections = new List<ProtocolConnection>(); }
    public List<ProtocolConnection> Connections { get; private set; }
  }
}
