// Stand-in for the EWS Managed API: the service classes, credentials, tracing, server info and
// exceptions. Every request goes through ExchangeService.Call to the in-process ExchangeServer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
  public interface ITraceListener
  {
    void Trace(string traceType, string traceMessage);
  }

  public abstract class ExchangeCredentials { }

  public class WebCredentials : ExchangeCredentials
  {
    internal readonly string FUser;
    /// <summary>The current (Windows) logon.</summary>
    public WebCredentials() { FUser = Environment.UserName; }
    /// <summary>
    /// In this stub the password, and the domain in the next constructor, are ignored and only the
    /// user name is kept, unlike the EWS Managed API, where they make up the network credentials
    /// sent to the server.
    /// </summary>
    public WebCredentials(string AUsername, string APassword) { FUser = AUsername; }
    public WebCredentials(string AUsername, string APassword, string ADomain) { FUser = AUsername; }
  }

  public class ExchangeServerInfo
  {
    internal int FMajorBuild, FMinorBuild;
    public int MajorVersion { get; internal set; }
    public int MinorVersion { get; internal set; }
    public string VersionString { get; internal set; }
    public override string ToString() { return string.Format("{0:00}.{1:00}.{2:0000}.{3:000}", MajorVersion, MinorVersion, FMajorBuild, FMinorBuild); }
  }

  public abstract class ExchangeServiceBase
  {
    public ExchangeCredentials Credentials { get; set; }
    public bool PreAuthenticate { get; set; }
    public bool TraceEnabled { get; set; }
    public TraceFlags TraceFlags { get; set; }
    public ITraceListener TraceListener { get; set; }
    public ExchangeServerInfo ServerInfo { get; internal set; }

    internal void Trace(TraceFlags AFlag, string AMessage)
    {
      if (TraceEnabled && TraceListener != null && (TraceFlags & AFlag) != 0)
        TraceListener.Trace(AFlag.ToString(), string.Format("<Trace Tag=\"{0}\" Time=\"{1:u}\">\r\n{2}\r\n</Trace>\r\n", AFlag, DateTime.UtcNow, AMessage));
    }
  }

  public class ExchangeService : ExchangeServiceBase
  {
    /// <summary>
    /// In this stub the requested server version is ignored, while the EWS Managed API keeps it as
    /// RequestedServerVersion and sends it with each request.
    /// </summary>
    public ExchangeService(ExchangeVersion ARequestedServerVersion) { }
    public Uri Url { get; set; }

    /// <summary>One EWS request: reaches the server at Url, authenticates, runs AWork for the user's mailbox, traces both ways.</summary>
    internal T Call<T>(string AOperation, string ADetail, Func<SrvMailbox, T> AWork)
    {
      Trace(TraceFlags.EwsRequest, AOperation + " " + ADetail);
      if (Url == null) throw new ServiceLocalException("The Url property on the ExchangeService object must be set.");
      if (!string.Equals(Url.Host, new Uri(ExchangeServer.EwsUrl).Host, StringComparison.OrdinalIgnoreCase))
        throw new ServiceRequestException("The request failed. The remote name could not be resolved: '" + Url.Host + "'");
      lock (ExchangeServer.FMailboxes)
      {
        SrvMailbox lUser = ExchangeServer.Authenticate(Credentials);
        ServerInfo = ExchangeServer.GetServerInfo();
        try
        {
          T lResult = AWork(lUser);
          Trace(TraceFlags.EwsResponse, AOperation + "Response ResponseClass=\"Success\"");
          return lResult;
        }
        catch (Exception e)
        {
          Trace(TraceFlags.EwsResponse, AOperation + "Response ResponseClass=\"Error\" " + e.Message);
          throw;
        }
      }
    }

    public FindItemsResults<Item> FindItems(FolderId AParentFolderId, ViewBase AView) { return FindItems(AParentFolderId, null, AView); }
    public FindItemsResults<Item> FindItems(FolderId AParentFolderId, SearchFilter ASearchFilter, ViewBase AView)
    {
      return Call("FindItem", AParentFolderId.ToString(), u => ExchangeServer.FindItems(this, ExchangeServer.ResolveFolder(u, AParentFolderId), ASearchFilter, AView));
    }

    public OofSettings GetUserOofSettings(string ASmtpAddress)
    {
      return Call("GetUserOofSettings", ASmtpAddress, u => ExchangeServer.DeepCopy(ExchangeServer.GetMailbox(ASmtpAddress).Oof));
    }

    public void SetUserOofSettings(string ASmtpAddress, OofSettings AOofSettings)
    {
      Call("SetUserOofSettings", ASmtpAddress, u => ExchangeServer.GetMailbox(ASmtpAddress).Oof = ExchangeServer.DeepCopy(AOofSettings));
    }

    public PushSubscription SubscribeToPushNotifications(IEnumerable<FolderId> AFolderIds, Uri AUrl, int AFrequency, string AWatermark, params EventType[] AEventTypes)
    {
      if (AFrequency < 1 || AFrequency > 1440) throw new ArgumentOutOfRangeException("frequency", "The frequency must be a value between 1 and 1440.");
      return Call("Subscribe", AUrl.ToString(), u =>
      {
        ExchangeSubscription lSub = new ExchangeSubscription { Id = ExchangeServer.NewId("FwBzdWIt"), Mailbox = u.Smtp, Url = AUrl.ToString(), Frequency = AFrequency };
        lSub.Folders.AddRange(AFolderIds.Select(f => ExchangeServer.ResolveFolder(u, f).Id));
        lSub.EventTypes.AddRange(AEventTypes);
        ExchangeServer.Subscriptions.Add(lSub);
        return new PushSubscription(lSub.Id);
      });
    }

    /// <summary>Maps an entry id (hex or base64) to the EWS id of the item carrying it.</summary>
    public AlternateIdBase ConvertId(AlternateIdBase AId, IdFormat ADestinationFormat)
    {
      AlternateId lId = (AlternateId)AId;
      // In this stub UniqueId is always the EWS id of the item, merely labelled with
      // ADestinationFormat, whereas the EWS Managed API returns the id converted into the
      // requested format.
      return Call("ConvertId", lId.UniqueId, u => new AlternateId { Format = ADestinationFormat, Mailbox = lId.Mailbox, UniqueId = ExchangeServer.FindByEntryId(lId.UniqueId) });
    }
  }

  public class PushSubscription
  {
    internal PushSubscription(string AId) { Id = AId; }
    public string Id { get; private set; }
  }

  public abstract class AlternateIdBase
  {
    public IdFormat Format { get; set; }
  }

  public class AlternateId : AlternateIdBase
  {
    public string Mailbox { get; set; }
    public string UniqueId { get; set; }
  }

  public class ServiceLocalException : Exception { public ServiceLocalException(string AMessage) : base(AMessage) { } }
  public class AutodiscoverLocalException : ServiceLocalException { public AutodiscoverLocalException(string AMessage) : base(AMessage) { } }
  public class ServiceRemoteException : Exception { public ServiceRemoteException(string AMessage) : base(AMessage) { } }
  public class ServiceRequestException : ServiceRemoteException { public ServiceRequestException(string AMessage) : base(AMessage) { } }

  public class ServiceResponseException : ServiceRemoteException
  {
    internal ServiceResponseException(ServiceError AErrorCode, string AMessage) : base(AMessage) { ErrorCode = AErrorCode; }
    public ServiceError ErrorCode { get; private set; }
  }
}
