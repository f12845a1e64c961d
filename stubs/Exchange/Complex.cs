// Stand-in for the EWS Managed API: the complex property values items carry (bodies, addresses,
// collections, dictionaries, attachments, occurrence infos, out-of-office settings).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.Exchange.WebServices.Data
{
  [Serializable]
  public class MessageBody
  {
    public MessageBody(BodyType ABodyType, string AText) { BodyType = ABodyType; Text = AText; }
    public BodyType BodyType { get; private set; }
    public string Text { get; private set; }
    public static implicit operator string(MessageBody ABody) { return ABody == null ? null : ABody.Text; }
  }

  [Serializable]
  public class EmailAddress
  {
    public EmailAddress(string AAddress) { Address = AAddress; }
    public string Address { get; private set; }
  }

  [Serializable]
  public class CompleteName
  {
    public string Title { get; internal set; }
    public string FullName { get; internal set; }
  }

  [Serializable]
  public class PhysicalAddressEntry
  {
    public string Street { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string CountryOrRegion { get; set; }
    public string PostalCode { get; set; }
  }

  [Serializable]
  public class ComplexPropertyCollection<T> : IEnumerable<T>
  {
    internal readonly List<T> FItems = new List<T>();
    public int Count { get { return FItems.Count; } }
    public T this[int AIndex] { get { return FItems[AIndex]; } }
    public IEnumerator<T> GetEnumerator() { return FItems.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  [Serializable] public class EmailAddressCollection : ComplexPropertyCollection<EmailAddress> { }
  [Serializable] public class AttendeeCollection : ComplexPropertyCollection<EmailAddress> { public void Clear() { FItems.Clear(); } }
  [Serializable] public class OccurrenceInfoCollection : ComplexPropertyCollection<OccurrenceInfo> { }
  [Serializable] public class DeletedOccurrenceInfoCollection : ComplexPropertyCollection<DeletedOccurrenceInfo> { }

  [Serializable]
  public class AttachmentCollection : ComplexPropertyCollection<Attachment>
  {
    /// <summary>Reads the file now; the server gives the attachment its id when the item is saved.</summary>
    public FileAttachment AddFileAttachment(string AName, string AFileName)
    {
      FileAttachment lAttachment = new FileAttachment(AName, File.ReadAllBytes(AFileName));
      FItems.Add(lAttachment);
      return lAttachment;
    }
    public void RemoveAt(int AIndex) { FItems.RemoveAt(AIndex); }
  }

  [Serializable]
  public abstract class Attachment
  {
    public string Id { get; internal set; }
    public string Name { get; internal set; }
    public string ContentType { get; set; }
    public string ContentId { get; set; }
    public string ContentLocation { get; internal set; }
    public bool IsInline { get; set; }
  }

  [Serializable]
  public class FileAttachment : Attachment
  {
    readonly byte[] FContent;
    internal FileAttachment(string AName, byte[] AContent) { Name = AName; FContent = AContent; }
    /// <summary>Writes the attachment's content to AFileName.</summary>
    public void Load(string AFileName) { File.WriteAllBytes(AFileName, FContent); }
  }

  [Serializable]
  public class ItemAttachment : Attachment
  {
    public Item Item { get; internal set; }
    /// <summary>Loads the attached item; with MimeContent requested, its MIME text.</summary>
    public void Load(IEnumerable<PropertyDefinitionBase> AAdditionalProperties)
    {
      // The MIME text built here holds only Subject, From and Content-Type headers plus the body.
      // It has no recipients, dates or attachments, unlike the full MIME the real service returns.
      // It is stored only when MimeContent is among the requested properties, and any other
      // requested property is ignored.
      StringBuilder lMime = new StringBuilder("Subject: " + Item.Subject + "\r\n");
      EmailMessage lMail = Item as EmailMessage;
      if (lMail != null && lMail.From != null) lMime.Append("From: " + lMail.From.Address + "\r\n");
      if (Item.Body != null) lMime.Append("Content-Type: text/" + (Item.Body.BodyType == BodyType.HTML ? "html" : "plain") + "; charset=utf-8\r\n\r\n" + Item.Body.Text);
      foreach (PropertyDefinitionBase lProp in AAdditionalProperties)
        if (lProp == ItemSchema.MimeContent) Item.MimeContent = new MimeContent(Encoding.UTF8.GetBytes(lMime.ToString()));
    }
  }

  [Serializable]
  public class MimeContent
  {
    internal MimeContent(byte[] AContent) { Content = AContent; }
    public byte[] Content { get; private set; }
  }

  [Serializable]
  public class DictionaryProperty<TKey, TEntry>
  {
    readonly Dictionary<TKey, TEntry> FEntries = new Dictionary<TKey, TEntry>();
    public TEntry this[TKey AKey] { get { return FEntries[AKey]; } set { FEntries[AKey] = value; } }
    public bool Contains(TKey AKey) { return FEntries.ContainsKey(AKey); }
    public bool TryGetValue(TKey AKey, out TEntry AEntry) { return FEntries.TryGetValue(AKey, out AEntry); }
  }

  [Serializable] public class EmailAddressDictionary : DictionaryProperty<EmailAddressKey, EmailAddress> { }
  [Serializable] public class PhoneNumberDictionary : DictionaryProperty<PhoneNumberKey, string> { }
  [Serializable] public class PhysicalAddressDictionary : DictionaryProperty<PhysicalAddressKey, PhysicalAddressEntry> { }

  [Serializable]
  public class StringList
  {
    readonly List<string> FItems = new List<string>();
    public void Add(string AValue) { FItems.Add(AValue); }
    public void Clear() { FItems.Clear(); }
    public override string ToString() { return string.Join(",", FItems); }
  }

  [Serializable]
  public class OccurrenceInfo
  {
    public ItemId ItemId { get; internal set; }
  }

  [Serializable]
  public class DeletedOccurrenceInfo
  {
    public DateTime OriginalStart { get; internal set; }
  }

  [Serializable]
  public class OofSettings
  {
    public OofState State { get; set; }
    public OofExternalAudience ExternalAudience { get; set; }
    public TimeWindow Duration { get; set; }
    public OofReply InternalReply { get; set; }
    public OofReply ExternalReply { get; set; }
  }

  [Serializable]
  public class OofReply
  {
    public OofReply(string AMessage) { Message = AMessage; }
    public string Message { get; private set; }
    public static implicit operator string(OofReply AReply) { return AReply == null ? null : AReply.Message; }
  }

  [Serializable]
  public class TimeWindow
  {
    public TimeWindow(DateTime AStartTime, DateTime AEndTime) { StartTime = AStartTime; EndTime = AEndTime; }
    public DateTime StartTime { get; private set; }
    public DateTime EndTime { get; private set; }
  }
}
