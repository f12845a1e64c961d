/*
 * Reads and writes Exchange mail for one sync user through the EWS Managed API. It binds mails,
 * saves attachments to disk, resolves folders, subscribes to push notifications and reads
 * out-of-office settings. The public entry points get an ExchangeService from GetService, load a
 * mail through GetMailFromID and IntBindMail, and copy the result into VALNENEX sync objects.
 * FMailList and FAttachmentList are shared between calls: fill methods clear and load them, and
 * GetMailListNext and GetAttachmentListNext pop from the front until empty. Failures are caught,
 * recorded through SetSyncError, and reported as false or null.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Exchange.WebServices.Data;

namespace VALNENEX.TorsaRix
{
	public partial class BMDEWSClient
	{
		/// <summary>
		/// Writes one attachment into FAttachmentDir and returns the full path in AFileName. An
		/// attachment that is neither a file nor an item attachment still returns true with
		/// AFileName empty.
		/// </summary>
		protected Boolean IntSaveAttachmentToFile(Attachment AAttachment, out string AFileName)
		{
			AFileName = String.Empty;
			// lStep is a breadcrumb that is appended to the error text, so a caught exception
			// shows how far the save got.
			string lStep = "0";
			try
			{
				if ((FAttachmentDir != String.Empty) && Directory.Exists(FAttachmentDir))
				{
					lStep = "1";
					if (AAttachment is FileAttachment)
					{
						lStep = "2";
						FileAttachment lFileAttachment = AAttachment as FileAttachment;
						if (lFileAttachment != null)
						{
							lStep = "3";
							AFileName = lFileAttachment.Name ?? String.Empty;
							// Characters that Windows forbids in file names become '_'. For
							// example, "a/b:c.png" becomes "a_b_c.png".
							foreach(char lChar in Path.GetInvalidFileNameChars())
							{
								AFileName = AFileName.Replace(lChar, '_');
							}
							AFileName = Path.Combine(FAttachmentDir, AFileName);
							// A name with no extension gets ".jpg", so "image001" is saved as
							// "image001.jpg".
							if (Path.GetExtension(AFileName) == String.Empty)
							{
								AFileName = AFileName + ".jpg";
							}
							lStep = "4";
							// Load with a path writes the attachment content straight to that
							// file.
							lFileAttachment.Load(AFileName);
						}
					}
					if (AAttachment is ItemAttachment)
					{
						lStep = "5";
						ItemAttachment lItemAttachment = AAttachment as ItemAttachment;
						if (lItemAttachment != null)
						{
							lStep = "6";
							// Only the MIME content is requested, because that is all that is
							// written out as the .eml file below.
							lItemAttachment.Load(new PropertySet(ItemSchema.MimeContent));
							if (lItemAttachment.Item is EmailMessage)
							{
								lStep = "7";
								EmailMessage lMail = lItemAttachment.Item as EmailMessage;
								if (lMail != null)
								{
									lStep = "8";
									// A null subject concatenates to just ".eml". Two mails with
									// the same subject map to the same path, and WriteAllBytes
									// overwrites the earlier file.
									AFileName = lMail.Subject + ".eml";
									foreach(char lChar in Path.GetInvalidFileNameChars())
									{
										AFileName = AFileName.Replace(lChar, '_');
									}
									lStep = "9";
									AFileName = Path.Combine(FAttachmentDir, AFileName);
									lStep = "10";
									File.WriteAllBytes(AFileName, lMail.MimeContent.Content);
								}
							}
						}
					}

					return true;
				}
				else
				{
					SetSyncError(TBMDSyncTypes.INT_ERROR_SAVE_BMDATTACHMENT, "Attachment-Directory is invalid! Name: " + FAttachmentDir);
					return false;
				}
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_SAVE_BMDATTACHMENT, ex.Message + "\r\n" + ex.StackTrace + " Step: " + lStep);
				return false;
			}
		}

		/// <summary>
		/// Copies the attachment metadata and replaces null strings with "". FileName takes
		/// ContentLocation here, but IntGetAttachmentList overwrites it with the saved path when
		/// the save succeeds.
		/// </summary>
		protected Boolean AssignToVALNENEXAttachment(Attachment ASourceAttachment, VALNENEXSyncAttachmentObj ADestAttachment)
		{
			try
			{
				ADestAttachment.ID = ASourceAttachment.Id.ToString();
				ADestAttachment.Name = TBMDSyncTypes.GetStringDef(ASourceAttachment.Name, "");
				ADestAttachment.FileName = TBMDSyncTypes.GetStringDef(ASourceAttachment.ContentLocation, "");
				ADestAttachment.ContentType = TBMDSyncTypes.GetStringDef(ASourceAttachment.ContentType, "");
				ADestAttachment.ContentID = TBMDSyncTypes.GetStringDef(ASourceAttachment.ContentId, "");
				ADestAttachment.IsInLine = ASourceAttachment.IsInline;
				return true;
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_ASSIGN_BMDATTACHMENT, ex.Message + "\r\n" + ex.StackTrace);
				return false;
			}
		}

		protected Boolean AssignToVALNENEXAttachmentObj(IBMDSyncAttachmentObj ASourceAttachment, VALNENEXSyncAttachmentObj ADestAttachment)
		{
			try
			{
				ADestAttachment.Assign(ASourceAttachment);
				return true;
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_ASSIGN_BMDATTACHMENT, ex.Message + "\r\n" + ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Returns null after recording an error if AID is null or the bind throws. Callers treat
		/// null as "mail not found".
		/// </summary>
		protected EmailMessage IntBindMail(ExchangeService AService, ItemId AID, Boolean ATextAsHTML)
		{
			try
			{
				if (AID == null)
				{
					SetSyncError(TBMDSyncTypes.INT_ERROR_BIND_UID_SPACE, "MailID is null");
					return null;
				}
				// First-class properties plus the two extended properties below are loaded. The
				// body comes in HTML or text depending on ATextAsHTML.
				PropertySet lProps = new PropertySet(BasePropertySet.FirstClassProperties);
				lProps.RequestedBodyType = GetBodyType(ATextAsHTML);
				// The same public-strings property name is written by UpdateMailReplyFlag, so a
				// bound mail carries any flag set earlier.
				ExtendedPropertyDefinition lReplyFlag = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "VALNENEX_RETRYFLAG", MapiPropertyType.String);
				lProps.Add(lReplyFlag);
				// Binary property tag 4095 is also requested by IntGetMailIDListFromFolder and
				// compared in IntGetMailUniqueIDByEntryID.
				ExtendedPropertyDefinition lEntryID = new ExtendedPropertyDefinition(4095, MapiPropertyType.Binary);
				lProps.Add(lEntryID);

				EmailMessage lMail = EmailMessage.Bind(AService, AID, lProps);
				SetServerVersion(AService);
				return lMail;
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_BIND_MAIL, ex.Message + "\r\n" + ex.StackTrace + "\r\nMailID: " + AID);
				return null;
			}
		}

		/// <summary>
		/// The search asks only for ID and subject, then binds each hit in full and converts it
		/// with AssignToVALNENEXMail. The first conversion that fails returns false, and the mails
		/// already added stay in AMailList.
		/// </summary>
		protected Boolean IntGetMailList(ExchangeService AService, IBMDSyncUserObj AUserObj, List<IBMDSyncMailObj> AMailList, DateTime AStartDate, Boolean AReadAttachments, Int32 ACount)
		{
			try
			{
				SearchFilter.SearchFilterCollection lSearchFilterCollection = new SearchFilter.SearchFilterCollection();
				lSearchFilterCollection.Add(new SearchFilter.IsGreaterThanOrEqualTo(ItemSchema.DateTimeReceived, AStartDate));

				// There is no paging here, so at most ACount items received on or after AStartDate
				// are returned.
				ItemView lView = new ItemView(ACount);
				PropertySet lProps = new PropertySet(BasePropertySet.IdOnly);
				lProps.Add(ItemSchema.Subject);
				lView.PropertySet = lProps;
				// The folder is whatever GetFolderID resolves for the mail-reply data type,
				// including the default-folder fallback.
				FindItemsResults<Item> lItemsResults = AService.FindItems(GetFolderID(AUserObj, TBMDMergeData.mdMailReply, false), lSearchFilterCollection, lView);
				SetServerVersion(AService);
				foreach (Item lItem in lItemsResults.Items)
				{
					EmailMessage lMail = IntBindMail(AService, lItem.Id, false);
					VALNENEXSyncMailObj lMailObj = new VALNENEXSyncMailObj();
					if (this.AssignToVALNENEXMail(lMail, lMailObj, AReadAttachments))
					{
						AMailList.Add(lMailObj);
					}
					else
					{
						return false;
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_GET_MAILLIST, ex.Message + "\r\n" + ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Produces every matching item's UniqueId joined by CRLF, for example "A\r\nB\r\nC". An
		/// empty folder gives "" with true.
		/// </summary>
		protected Boolean IntGetMailIDListFromFolder(ExchangeService AService, FolderId AFolderID, DateTime AStartDate, ref System.String AMailList)
		{
			AMailList = String.Empty;
			try
			{
				SearchFilter.SearchFilterCollection lSearchFilterCollection = new SearchFilter.SearchFilterCollection();
				lSearchFilterCollection.Add(new SearchFilter.IsGreaterThanOrEqualTo(ItemSchema.DateTimeReceived, AStartDate));

				// Int32.MaxValue only asks for as much as the server allows per request. The
				// do/while moves Offset by each page's count until MoreAvailable is false.
				ItemView lView = new ItemView(Int32.MaxValue);
				PropertySet lProps = new PropertySet(BasePropertySet.IdOnly);
				ExtendedPropertyDefinition lEntryID = new ExtendedPropertyDefinition(4095, MapiPropertyType.Binary);
				lProps.Add(lEntryID);
				lView.PropertySet = lProps;
				FindItemsResults<Item> lItemsResults;
				do
				{
					lItemsResults = AService.FindItems(AFolderID, lSearchFilterCollection, lView);
					SetServerVersion(AService);
					foreach (Item lItem in lItemsResults.Items)
					{
						if (AMailList == String.Empty)
						{
							AMailList = lItem.Id.UniqueId;
						}
						else
						{
							AMailList = AMailList + "\r\n" + lItem.Id.UniqueId;
						}
					}
					lView.Offset += lItemsResults.Items.Count;
				} while (lItemsResults.MoreAvailable);
				return true;
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_GET_MAILIDLISTFROMFOLDER, ex.Message + "\r\n" + ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Rebuilds FAttachmentList from the item's inline attachments only. Non-inline attachments
		/// are skipped entirely.
		/// </summary>
		protected Boolean IntGetAttachmentList(Item AItem)
		{
			Boolean lContinue = true;
			try
			{
				if (FAttachmentList == null)
				{
					FAttachmentList = new List<IBMDSyncAttachmentObj>();
				}
				FAttachmentList.Clear();
				if (AItem.Attachments != null && AItem.Attachments.Count > 0)
				{
					String lFileName;
					VALNENEXSyncAttachmentObj lAttachmentObj;
					foreach (Attachment lAttachment in AItem.Attachments)
					{
						if (lAttachment.IsInline)
						{
							lAttachmentObj = new VALNENEXSyncAttachmentObj();
							// An attachment whose metadata cannot be copied is left out of the
							// list. A failed save is still listed with empty names, and the method
							// then returns false.
							if (AssignToVALNENEXAttachment(lAttachment, lAttachmentObj))
							{
								if (IntSaveAttachmentToFile(lAttachment, out lFileName))
								{
									lAttachmentObj.FileName = lFileName;
									// Name becomes the sanitized file name actually written, not
									// the original attachment name.
									lAttachmentObj.Name = Path.GetFileName(lFileName);
								}
								else
								{
									lAttachmentObj.FileName = String.Empty;
									lAttachmentObj.Name = String.Empty;
									lContinue = false;
								}
								FAttachmentList.Add(lAttachmentObj);
							}
						}
					}
				}
				return lContinue;
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_GET_ATTACHMENTLIST, ex.Message + "\r\n" + ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Returns true only with a bound mail in AMail. AMail is reset to null first, so a false
		/// result never leaves a stale mail behind.
		/// </summary>
		protected Boolean GetMailFromID(ExchangeService AService, ItemId AID, Boolean ATextAsHTML, ref EmailMessage AMail)
		{
			AMail = null;
			try
			{
				if (AID == null)
				{
					SetSyncError(TBMDSyncTypes.INT_ERROR_BIND_UID_SPACE, "MailID is null");
					return false;
				}
				AMail = IntBindMail(AService, AID, ATextAsHTML);
				// A null result covers both a failed bind and an exception inside IntBindMail,
				// since that method catches its own errors.
				if (AMail == null)
				{
					SetSyncError(TBMDSyncTypes.INT_ERROR_CANNOT_FIND_MAIL, "Cannot find Mail");
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_GETMAIL_FROM_IDS, ex.Message + "\r\n" + ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Saves every attachment of the mail, inline or not, into FAttachmentDir. A failing
		/// attachment does not stop the loop, but it makes the final result false.
		/// </summary>
		public Boolean SaveAttachmentToFile(IBMDSyncUserObj AUserObj, IBMDSyncMailObj AMailObj)
		{
			Boolean lResult = false;
			try
			{
				ExchangeService lService = GetService(AUserObj);
				if (lService != null)
				{
					EmailMessage lMail = null;
					// The ID is rebuilt from the sync object's UID and ChangeKey, and the body
					// format follows its TextAsHTML flag.
					if (GetMailFromID(lService, TBMDSyncTypes.GetVALNENEXItemID(AMailObj.UID, AMailObj.ChangeKey), AMailObj.TextAsHTML, ref lMail))
					{
						lResult = true;
						if (lMail.Attachments != null && lMail.Attachments.Count > 0)
						{
							String lFileName;
							foreach (Attachment lAttachment in lMail.Attachments)
							{
								lResult = (IntSaveAttachmentToFile(lAttachment, out lFileName)) ? lResult : false;
							}
						}
					}
				}
				return lResult;
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_SAVE_BMDATTACHMENT, ex.Message + "\r\n" + ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Fills AMailObj from the server copy, including attachments (the last argument is true).
		/// It returns false if no service or no mail is found.
		/// </summary>
		public Boolean GetMail(IBMDSyncUserObj AUserObj, IBMDSyncMailObj AMailObj)
		{
			try
			{
				ExchangeService lService = GetService(AUserObj);
				if (lService != null)
				{
					EmailMessage lMail = null;
					if (GetMailFromID(lService, TBMDSyncTypes.GetVALNENEXItemID(AMailObj.UID, AMailObj.ChangeKey), AMailObj.TextAsHTML, ref lMail))
					{
						return AssignToVALNENEXMail(lMail, AMailObj, true);
					}
				}
				return false;
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_GET_MAIL, ex.Message + "\r\n" + ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Must be called before GetMailListNext. It empties FMailList first, so a failed call
		/// leaves no old entries to consume. Attachments are not read for listed mails.
		/// </summary>
		public Boolean GetMailList(IBMDSyncUserObj AUserObj, DateTime AStartDate, Int32 ACount)
		{
			try
			{
				if (FMailList == null)
				{
					FMailList = new List<IBMDSyncMailObj>();
				}
				FMailList.Clear();
				ExchangeService lService = GetService(AUserObj);
				if (lService != null)
				{
					return IntGetMailList(lService, AUserObj, FMailList, AStartDate, false, ACount);
				}
				return false;
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_GET_MAILLIST, ex.Message + "\r\n" + ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Works as a queue: each call copies the first entry into AMailObj and removes it. Once
		/// the list is empty, the call returns false with LISTITEM_NOTFOUND, which ends the loop.
		/// </summary>
		public Boolean GetMailListNext(IBMDSyncMailObj AMailObj)
		{
			try
			{
				if (FMailList == null)
				{
					SetSyncError(TBMDSyncTypes.INT_ERROR_NOT_ASSIGNED_MAILLIST, "The Maillist ist not assigned!");
					return false;
				}
				if (FMailList.Count > 0)
				{
					AMailObj.Assign(FMailList[0]);
					FMailList.RemoveAt(0);
					return true;
				}
				else
				{
					SetSyncError(TBMDSyncTypes.LISTITEM_NOTFOUND, "No MailItem found!");
					return false;
				}
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_GET_MAILLISTNEXT, ex.Message + "\r\n" + ex.StackTrace);
				return false;
			}
		}

		protected Boolean IntUpdateMail(EmailMessage AMail, ConflictResolutionMode AConflictResolutionMode)
		{
			try
			{
				// AConflictResolutionMode decides whether a server-side change made since the load
				// blocks or is overwritten.
				AMail.Update(AConflictResolutionMode);
				return true;
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_UPDATE_MAIL, ex.Message + "\r\n" + ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Stores the trimmed ReplyFlag as the extended property on the server copy. A null or
		/// blank flag returns false without any update and without recording an error.
		/// </summary>
		public Boolean UpdateMailReplyFlag(IBMDSyncUserObj AUserObj, IBMDSyncMailObj AMailObj)
		{
			try
			{
				ExchangeService lService = GetService(AUserObj);
				if (lService != null)
				{
					EmailMessage lMail = null;
					if (GetMailFromID(lService, TBMDSyncTypes.GetVALNENEXItemID(AMailObj.UID, AMailObj.ChangeKey), AMailObj.TextAsHTML, ref lMail))
					{
						AMailObj.ReplyFlag = TBMDSyncTypes.GetStringDef(AMailObj.ReplyFlag, "");
						if (AMailObj.ReplyFlag.Trim() != "")
						{
							ExtendedPropertyDefinition lReplyFlag = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "VALNENEX_RETRYFLAG", MapiPropertyType.String);
							lMail.SetExtendedProperty(lReplyFlag, AMailObj.ReplyFlag.Trim());
							return IntUpdateMail(lMail, ConflictResolutionMode.AlwaysOverwrite);
						}
					}
				}
				return false;
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_UPDATE_REPLY_FLAG, ex.Message + "\r\n" + ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Pops from FAttachmentList the same way GetMailListNext pops mails. The list is filled
		/// either by IntGetAttachmentList or by AddAttachment.
		/// </summary>
		public Boolean GetAttachmentListNext(IBMDSyncAttachmentObj AAttachmentObj)
		{
			try
			{
				if (FAttachmentList != null && FAttachmentList.Count > 0)
				{
					AAttachmentObj.Assign(FAttachmentList[0]);
					FAttachmentList.RemoveAt(0);
					return true;
				}
				else
				{
					SetSyncError(TBMDSyncTypes.LISTITEM_NOTFOUND, "No AttachmentItem found!");
					return false;
				}
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_GET_ATTACHMENTLISTNEXT, ex.Message + "\r\n" + ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Builds an outgoing attachment batch. AIsFirstItem=true discards the previous batch, so
		/// the caller passes it for the first attachment of each item.
		/// </summary>
		public Boolean AddAttachment(IBMDSyncAttachmentObj AAttachmentObj, Boolean AIsFirstItem)
		{
			try
			{
				if (FAttachmentList == null)
				{
					FAttachmentList = new List<IBMDSyncAttachmentObj>();
					FAttachmentList.Clear();
				}
				if (AIsFirstItem)
				{
					FAttachmentList.Clear();
				}
				VALNENEXSyncAttachmentObj lAttachmentObj = new VALNENEXSyncAttachmentObj();
				AssignToVALNENEXAttachmentObj(AAttachmentObj, lAttachmentObj);
				FAttachmentList.Add(lAttachmentObj);
				return true;
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_ADD_ATTACHMENTLIST, ex.Message + "\r\n" + ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Runs from the last index down to 0 so that removing an entry does not shift the entries
		/// still to be visited. Per-item and overall errors are ignored.
		/// </summary>
		protected void DeleteAttachmentsByInLine(Item AItem, Boolean AIsInLine)
		{
			try
			{
				for (int i = AItem.Attachments.Count - 1; i >= 0; i--)
				{
					if (AItem.Attachments[i].IsInline == AIsInLine)
					{
						try
						{
							AItem.Attachments.RemoveAt(i);
						}
						catch (Exception)
						{
						}
					}
				}
			}
			catch (Exception)
			{
				// Alle Fehler ignorieren!
			}
		}

		/// <summary>
		/// Replaces the item's inline attachments with the files listed in FAttachmentList.
		/// Existing non-inline attachments are kept.
		/// </summary>
		protected Boolean AttachmentsAddToExchangeObj(Item ADestItem)
		{
			try
			{
				DeleteAttachmentsByInLine(ADestItem, true);
				if (FAttachmentList != null)
				{
					FileAttachment lAttachment = null;
					foreach (VALNENEXSyncAttachmentObj lAttachmentObj in FAttachmentList)
					{
						// A missing file records INT_ERROR_ATTACHMENT_NOT_EXISTS and is skipped,
						// yet the method still returns true.
						if (System.IO.File.Exists(lAttachmentObj.FileName))
						{
							lAttachment = ADestItem.Attachments.AddFileAttachment(lAttachmentObj.Name, lAttachmentObj.FileName);
							lAttachment.IsInline = lAttachmentObj.IsInLine;
							lAttachment.ContentId = lAttachmentObj.ContentID;
							lAttachment.ContentType = lAttachmentObj.ContentType;
						}
						else
						{
							SetSyncError(TBMDSyncTypes.INT_ERROR_ATTACHMENT_NOT_EXISTS, "FileName: " + lAttachmentObj.FileName);
						}
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_ASSIGN_ATTACHMENT, ex.Message + "\r\n" + ex.StackTrace);
				return false;
			}
		}

		protected Uri GetEventUri(String AEventServer, Int32 AEventPort, TBMDMergeData AFolder, String AProfileID)
		{
			try
			{
				AProfileID = TBMDSyncTypes.GetStringDef(AProfileID, "");
				return new Uri("http://" + AEventServer + ":" + AEventPort.ToString() + "/" + ((Int32)AFolder).ToString() + AProfileID + ".html");
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_GET_EVENTURI, ex.Message + "\r\n" + ex.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Returns true only when the server handed back a subscription ID. Every failure leaves
		/// ASubscribeID as "".
		/// </summary>
		public Boolean SubscribeEvent(IBMDSyncUserObj AUserObj, String AEventServer, Int32 AEventPort, TBMDMergeData AData, Int32 AStatusFrequency, ref String ASubscribeID)
		{
			ASubscribeID = "";
			try
			{
				AEventServer = TBMDSyncTypes.GetStringDef(AEventServer, "");
				ExchangeService lService = GetService(AUserObj);
				if (lService != null)
				{
					Uri lEventUri = GetEventUri(AEventServer, AEventPort, AData, AUserObj.ProfileID);
					if (lEventUri != null)
					{
						PushSubscription lSubscription;
						// The mail folder only reports new mail. Other data types report creation,
						// change, deletion and moves, with no watermark (null).
						if (AData == TBMDMergeData.mdMailReply)
						{
							lSubscription = lService.SubscribeToPushNotifications(new[] { GetFolderID(AUserObj, AData, false) }, lEventUri, AStatusFrequency, null, EventType.NewMail);
						}
						else
						{
							lSubscription = lService.SubscribeToPushNotifications(new[] { GetFolderID(AUserObj, AData, false) }, lEventUri, AStatusFrequency, null, EventType.Created, EventType.Modified, EventType.Deleted, EventType.Moved);
						}
						ASubscribeID = lSubscription.Id;
						SetServerVersion(lService);
					}
				}
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_SUBSCRIBE_EVENT, ex.Message + "\r\n" + ex.StackTrace);
				ASubscribeID = "";
			}
			return (ASubscribeID != "");
		}

		/// <summary>
		/// Resolution order: a configured shared mailbox gives the default folder in that mailbox.
		/// Otherwise a configured folder name is looked up among the default folder's direct
		/// children. If neither applies, the result is the default folder, or null when
		/// AIniWithNull is true.
		/// </summary>
		protected FolderId GetFolderID(IBMDSyncUserObj AUserObj, TBMDMergeData AFolderType, Boolean AIniWithNull)
		{
			FolderId lFolderID = null;
			if (!AIniWithNull)
			{
				lFolderID = GetDefaultFolderID(AFolderType);
			}
			try
			{
				if (FUseMailbox && AUserObj.MailBox != null && AUserObj.MailBox.Trim() != String.Empty)
				{
					lFolderID = new FolderId(GetDefaultFolderID(AFolderType), AUserObj.MailBox.Trim());
				}
				else
				{
					String lFolderName = TBMDSyncTypes.GetFolderName(AUserObj, AFolderType);
					if (lFolderName != null && lFolderName != String.Empty)
					{
						ExchangeService lService = GetService(AUserObj);
						if (lService != null)
						{
							Folder lParentFolder = Folder.Bind(lService, GetDefaultFolderID(AFolderType));
							SetServerVersion(lService);
							if (lParentFolder != null)
							{
								lParentFolder.Load();
								// The loop does not stop at a match, so if several children share
								// the display name, the last one wins. An unmatched name keeps the
								// initial value.
								foreach (Folder lSubFolder in lParentFolder.FindFolders(new FolderView(Int32.MaxValue)))
								{
									if (lSubFolder.DisplayName == lFolderName)
									{
										lFolderID = lSubFolder.Id;
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_GETFOLDERID, ex.Message + "\r\n" + ex.StackTrace);
				// The fallback on error matches the no-match case, so callers see the same
				// null-or-default result.
				lFolderID = AIniWithNull ? null : (FolderId)GetDefaultFolderID(AFolderType);
			}
			return lFolderID;
		}

		/// <summary>
		/// Passing AIniWithNull=true makes null mean "nothing resolved". That also covers the case
		/// where no mailbox and no folder name are configured, so that case is reported as not
		/// found.
		/// </summary>
		public Boolean CheckUserFolderName(IBMDSyncUserObj AUserObj, TBMDMergeData AFolderType)
		{
			try
			{
				if (GetFolderID(AUserObj, AFolderType, true) == null)
				{
					// Each data type gets its own error code. Any other value falls back to the
					// generic GETFOLDERID code.
					switch (AFolderType)
					{
						case TBMDMergeData.mdAppointment:
							SetSyncError(TBMDSyncTypes.INT_ERROR_GETFOLDERID_APP, "Appointment-Folder not Found! Name: " + TBMDSyncTypes.GetFolderName(AUserObj, AFolderType));
							return false;
						case TBMDMergeData.mdTask:
							SetSyncError(TBMDSyncTypes.INT_ERROR_GETFOLDERID_TASK, "Task-Folder not Found! Name: " + TBMDSyncTypes.GetFolderName(AUserObj, AFolderType));
							return false;
						case TBMDMergeData.mdContact:
							SetSyncError(TBMDSyncTypes.INT_ERROR_GETFOLDERID_CONTACT, "Contact-Folder not Found! Name: " + TBMDSyncTypes.GetFolderName(AUserObj, AFolderType));
							return false;
						case TBMDMergeData.mdNotiz:
							SetSyncError(TBMDSyncTypes.INT_ERROR_GETFOLDERID_NOTIZ, "Notiz-Folder not Found! Name: " + TBMDSyncTypes.GetFolderName(AUserObj, AFolderType));
							return false;
						case TBMDMergeData.mdMailReply:
							SetSyncError(TBMDSyncTypes.INT_ERROR_GETFOLDERID_MAIL, "Mail-Folder not Found! Name: " + TBMDSyncTypes.GetFolderName(AUserObj, AFolderType));
							return false;
						default:
							SetSyncError(TBMDSyncTypes.INT_ERROR_GETFOLDERID, "Folder not Found! Name: " + TBMDSyncTypes.GetFolderName(AUserObj, AFolderType));
							return false;
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_GETFOLDERID, ex.Message + "\r\n" + ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Maps the server state onto flags: any state except Disabled is active, and only
		/// Scheduled is scheduled. For example, Enabled gives IsActive true and IsScheduled false.
		/// </summary>
		public Boolean GetOOFSettings(IBMDSyncUserObj AUserObj, IBMDSyncOOFObj AOOFObj)
		{
			try
			{
				ExchangeService lService = GetService(AUserObj);
				if (lService != null)
				{
					OofSettings lOofSettings = lService.GetUserOofSettings(AUserObj.MailAddress);
					SetServerVersion(lService);
					AOOFObj.IsActive = (lOofSettings.State != OofState.Disabled);
					AOOFObj.IsScheduled = (lOofSettings.State == OofState.Scheduled);
					if (AOOFObj.IsScheduled)
					{
						// Start and end dates are only written for the Scheduled state. Otherwise
						// the object keeps whatever dates it already held.
						AOOFObj.StartDate = lOofSettings.Duration.StartTime;
						AOOFObj.EndDate = lOofSettings.Duration.EndTime;
					}
					AOOFObj.InternalText = TBMDSyncTypes.GetStringDef(lOofSettings.InternalReply, String.Empty);
					// ExternalOnlyKnown is true only for the Known audience, and it implies
					// IsExternalActive. All gives active without the restriction.
					AOOFObj.IsExternalActive = (lOofSettings.ExternalAudience != OofExternalAudience.None);
					AOOFObj.ExternalOnlyKnown = (lOofSettings.ExternalAudience == OofExternalAudience.Known);
					AOOFObj.ExternalText = TBMDSyncTypes.GetStringDef(lOofSettings.ExternalReply, String.Empty);
					return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				SetSyncError(TBMDSyncTypes.INT_ERROR_GETOOFSETTINGS, ex.Message + "\r\n" + ex.StackTrace);
				return false;
			}
		}
	}
}
