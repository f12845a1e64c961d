// Stand-in for the EWS Managed API: ids, property definitions (schemas, extended properties),
// property sets, views and the search filters FindItems evaluates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
  [Serializable]
  public abstract class ServiceId
  {
    protected ServiceId() { }
    protected ServiceId(string AUniqueId)
    {
      if (string.IsNullOrEmpty(AUniqueId)) throw new ArgumentException("The ID value is empty.", "uniqueId");
      UniqueId = AUniqueId;
    }
    public string UniqueId { get; internal set; }
    public string ChangeKey { get; internal set; }
    public override string ToString() { return UniqueId; }
  }

  [Serializable]
  public class ItemId : ServiceId
  {
    public ItemId(string AUniqueId) : base(AUniqueId) { }
    public static implicit operator ItemId(string AUniqueId) { return new ItemId(AUniqueId); }
  }

  [Serializable]
  public class FolderId : ServiceId
  {
    internal WellKnownFolderName? FFolderName;
    internal Mailbox FMailbox;
    public FolderId(string AUniqueId) : base(AUniqueId) { }
    public FolderId(WellKnownFolderName AFolderName) : this(AFolderName, null) { }
    public FolderId(WellKnownFolderName AFolderName, Mailbox AMailbox) { FFolderName = AFolderName; FMailbox = AMailbox; }
    public static implicit operator FolderId(WellKnownFolderName AFolderName) { return new FolderId(AFolderName); }
    public static implicit operator FolderId(string AUniqueId) { return new FolderId(AUniqueId); }
    public override string ToString() { return UniqueId ?? FFolderName + (FMailbox == null ? "" : " (" + FMailbox.Address + ")"); }
  }

  [Serializable]
  public class Mailbox
  {
    public Mailbox(string AAddress) { Address = AAddress; }
    public string Address { get; private set; }
    public static implicit operator Mailbox(string AAddress) { return new Mailbox(AAddress); }
  }

  [Serializable]
  public abstract class PropertyDefinitionBase { }

  /// <summary>A first-class property; the getter lets FindItems filter on it.</summary>
  [Serializable]
  public class PropertyDefinition : PropertyDefinitionBase
  {
    internal readonly string FName;
    internal readonly Func<ServiceObject, object> FGetter;
    internal PropertyDefinition(string AName, Func<ServiceObject, object> AGetter = null) { FName = AName; FGetter = AGetter; }
    public override string ToString() { return FName; }
  }

  /// <summary>Two definitions are equal when set, name or id or tag, and type are equal.</summary>
  [Serializable]
  public sealed class ExtendedPropertyDefinition : PropertyDefinitionBase
  {
    readonly string FKey;
    public ExtendedPropertyDefinition(DefaultExtendedPropertySet APropertySet, string AName, MapiPropertyType AType) { FKey = APropertySet + "/name:" + AName + "/" + AType; }
    public ExtendedPropertyDefinition(DefaultExtendedPropertySet APropertySet, int AId, MapiPropertyType AType) { FKey = APropertySet + "/id:" + AId + "/" + AType; }
    public ExtendedPropertyDefinition(int ATag, MapiPropertyType AType) { FKey = "tag:" + ATag + "/" + AType; }
    public override bool Equals(object AObj) { ExtendedPropertyDefinition lOther = AObj as ExtendedPropertyDefinition; return lOther != null && lOther.FKey == FKey; }
    public override int GetHashCode() { return FKey.GetHashCode(); }
    public override string ToString() { return FKey; }
  }

  public static class ItemSchema
  {
    public static readonly PropertyDefinition Subject = new PropertyDefinition("Subject", o => ((Item)o).Subject);
    public static readonly PropertyDefinition DateTimeReceived = new PropertyDefinition("DateTimeReceived", o => ((Item)o).DateTimeReceived);
    public static readonly PropertyDefinition MimeContent = new PropertyDefinition("MimeContent");
  }

  public static class AppointmentSchema
  {
    public static readonly PropertyDefinition Start = new PropertyDefinition("Start", o => (o as Appointment)?.Start);
    public static readonly PropertyDefinition End = new PropertyDefinition("End", o => (o as Appointment)?.End);
    public static readonly PropertyDefinition StartTimeZone = new PropertyDefinition("StartTimeZone");
    public static readonly PropertyDefinition EndTimeZone = new PropertyDefinition("EndTimeZone");
    public static readonly PropertyDefinition TimeZone = new PropertyDefinition("TimeZone");
    public static readonly PropertyDefinition RequiredAttendees = new PropertyDefinition("RequiredAttendees");
    public static readonly PropertyDefinition OptionalAttendees = new PropertyDefinition("OptionalAttendees");
    public static readonly PropertyDefinition Resources = new PropertyDefinition("Resources");
    public static readonly PropertyDefinition Organizer = new PropertyDefinition("Organizer");
  }

  public static class ContactSchema
  {
    public static readonly PropertyDefinition Surname = new PropertyDefinition("Surname", o => (o as Contact)?.Surname);
    public static readonly PropertyDefinition Birthday = new PropertyDefinition("Birthday", o => (o as Contact)?.Birthday);
    public static readonly PropertyDefinition PostalAddressIndex = new PropertyDefinition("PostalAddressIndex", o => (o as Contact)?.PostalAddressIndex);
  }

  public static class TaskSchema
  {
    public static readonly PropertyDefinition StartDate = new PropertyDefinition("StartDate", o => (o as Task)?.StartDate);
    public static readonly PropertyDefinition DueDate = new PropertyDefinition("DueDate", o => (o as Task)?.DueDate);
    public static readonly PropertyDefinition Status = new PropertyDefinition("Status", o => (o as Task)?.Status);
  }

  public static class FolderSchema
  {
    public static readonly PropertyDefinition DisplayName = new PropertyDefinition("DisplayName", o => ((Folder)o).DisplayName);
  }

  public class PropertySet : IEnumerable<PropertyDefinitionBase>
  {
    readonly List<PropertyDefinitionBase> FProps = new List<PropertyDefinitionBase>();
    /// <summary>
    /// The base property set is ignored and only the additional definitions are kept, unlike EWS,
    /// where FirstClassProperties also requests all first-class properties.
    /// </summary>
    public PropertySet(BasePropertySet ABasePropertySet, params PropertyDefinitionBase[] AAdditional) { FProps.AddRange(AAdditional); }
    public PropertySet(params PropertyDefinitionBase[] AAdditional) : this(BasePropertySet.IdOnly, AAdditional) { }
    public BodyType? RequestedBodyType { get; set; }
    public void Add(PropertyDefinitionBase AProperty) { FProps.Add(AProperty); }
    public IEnumerator<PropertyDefinitionBase> GetEnumerator() { return FProps.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  public abstract class ViewBase
  {
    protected ViewBase(int APageSize) { PageSize = APageSize; }
    public PropertySet PropertySet { get; set; }
    /// <summary>
    /// PageSize can only be set through the constructor here; in EWS paged views it also has a
    /// public setter that rejects values below 1.
    /// </summary>
    public int PageSize { get; private set; }
    public int Offset { get; set; }
    internal IEnumerable<T> Page<T>(IEnumerable<T> AAll) { return AAll.Skip(Offset).Take(Math.Min(PageSize, ExchangeServer.FindCountLimit)); }
  }

  public class ItemView : ViewBase { public ItemView(int APageSize) : base(APageSize) { } }
  public class FolderView : ViewBase { public FolderView(int APageSize) : base(APageSize) { } }

  public class FindItemsResults<T> : IEnumerable<T>
  {
    internal FindItemsResults(IEnumerable<T> AItems) { Items = new Collection<T>(AItems.ToList()); }
    public Collection<T> Items { get; private set; }
    public bool MoreAvailable { get; internal set; }
    public IEnumerator<T> GetEnumerator() { return Items.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  public class FindFoldersResults : IEnumerable<Folder>
  {
    readonly List<Folder> FFolders;
    internal FindFoldersResults(IEnumerable<Folder> AFolders) { FFolders = AFolders.ToList(); }
    public IEnumerator<Folder> GetEnumerator() { return FFolders.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  /// <summary>Filters as the server evaluates them: a missing property never matches.</summary>
  public abstract class SearchFilter
  {
    internal abstract bool Matches(ServiceObject AItem);

    public abstract class RelationalFilter : SearchFilter
    {
      readonly PropertyDefinitionBase FProperty;
      readonly object FValue;
      readonly Func<int, bool> FTest;
      internal RelationalFilter(PropertyDefinitionBase AProperty, object AValue, Func<int, bool> ATest) { FProperty = AProperty; FValue = AValue; FTest = ATest; }
      internal override bool Matches(ServiceObject AItem)
      {
        object lValue;
        if (!AItem.TryGetProperty(FProperty, out lValue)) return false;
        try
        {
          object lOther = Convert.ChangeType(FValue, lValue.GetType());
          return FTest(lValue is string ? string.Compare((string)lValue, (string)lOther, StringComparison.OrdinalIgnoreCase) : ((IComparable)lValue).CompareTo(lOther));
        }
        catch (Exception) { return false; }
      }
    }

    public class IsEqualTo : RelationalFilter { public IsEqualTo(PropertyDefinitionBase AProperty, object AValue) : base(AProperty, AValue, c => c == 0) { } }
    public class IsNotEqualTo : RelationalFilter { public IsNotEqualTo(PropertyDefinitionBase AProperty, object AValue) : base(AProperty, AValue, c => c != 0) { } }
    public class IsGreaterThanOrEqualTo : RelationalFilter { public IsGreaterThanOrEqualTo(PropertyDefinitionBase AProperty, object AValue) : base(AProperty, AValue, c => c >= 0) { } }
    public class IsLessThanOrEqualTo : RelationalFilter { public IsLessThanOrEqualTo(PropertyDefinitionBase AProperty, object AValue) : base(AProperty, AValue, c => c <= 0) { } }

    public class SearchFilterCollection : SearchFilter
    {
      readonly List<SearchFilter> FFilters = new List<SearchFilter>();
      public SearchFilterCollection() { }
      /// <summary>
      /// The logical operator is ignored: Matches always requires every contained filter to match,
      /// so a collection built with LogicalOperator.Or still behaves as an And, unlike EWS.
      /// </summary>
      public SearchFilterCollection(LogicalOperator AOperator) { }
      public void Add(SearchFilter AFilter) { FFilters.Add(AFilter); }
      internal override bool Matches(ServiceObject AItem) { return FFilters.All(f => f.Matches(AItem)); }
    }
  }
}
