/*
 * Contact half of the same synchronisation client: it binds, saves, updates, deletes and lists
 * contacts in a user's mailbox through the EWS managed API. IntBindContact requests a fixed
 * property set that includes the VALNENEX_SYNC_ID extended property. GetContactFromIDs tries the
 * EWS id first and falls back to the shared FindItemByBMDID search, and GetContact copies the
 * result into the caller's object. Each helper reports failure by returning false or null and
 * recording an error through SetSyncError rather than throwing.
 */
namespace VALNENEX.TorsaRix
{
   using System;
   using System.Collections.Generic;
   using Microsoft.Exchange.WebServices.Data;

   public partial class BMDEWSClient
   {
      //******************************************************************************************
      /// <summary>
      /// IntBindContact.   </summary>
      /// <remarks>
      /// The Procedure bind a exchange contact (Exchange) to the DataModule
      /// ATextAsHTML       set Text encodung (Text or HTML)  </remarks>
      protected Contact IntBindContact(ExchangeService AService, ItemId AID, bool ATextAsHTML)
      {
         // A null id is rejected before any server call with INT_ERROR_BIND_UID_SPACE. This lets
         // GetContactFromIDs pass a missing id straight in and then fall back to the BMDID search.
         try
         {
            if (null == AID)
            {
               SetSyncError(TBMDSyncTypes.INT_ERROR_BIND_UID_SPACE, "ContactID is null");
               return null;
            }
            // Birthday, PostalAddressIndex and the sync id extended property are added to the
            // first-class properties. The body comes as HTML or plain text according to
            // ATextAsHTML, via GetBodyType.
            PropertySet lPropSet = new PropertySet(
                       BasePropertySet.FirstClassProperties,
                       ContactSchema.Birthday,
                       ContactSchema.PostalAddressIndex
                 );
            lPropSet.RequestedBodyType = this.GetBodyType(ATextAsHTML);
            ExtendedPropertyDefinition lExtProps = new ExtendedPropertyDefinition(
                                                   DefaultExtendedPropertySet.PublicStrings,
                                                   "VALNENEX_SYNC_ID", MapiPropertyType.String);
            lPropSet.Add(lExtProps);
            Contact lSourceCont = Contact.Bind(AService, AID, lPropSet);
            //Server-Version zwischenspeichern 
            this.SetServerVersion(AService);
            return lSourceCont;
         }
         catch (Exception lEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_BIND_CONTACT, lEx.Message + "\r\n" + lEx.StackTrace);
            return null;
         }
      }
      //*********************************************************************
      //The procedure save a Contact
      protected bool IntSaveContact(Contact AContact, FolderId AFolderId)
      {
         try
         {
            AContact.Save(AFolderId);
            return true;
         }
         catch (Exception lEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_SAVE_CONTACT, lEx.Message + "\r\n" + lEx.StackTrace);
            return false;
         }
      }
      //*********************************************************************
      //The procedure update a Contact
      protected bool IntUpdateContact(Contact AContact, ConflictResolutionMode AConflictResolutionMode)
      {
         try
         {
            // Unlike appointments, contacts take only a conflict mode here; no invitation or
            // cancellation mode is involved.
            AContact.Update(AConflictResolutionMode);
            return true;
         }
         catch (Exception lEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_UPDATE_CONTACT, lEx.Message + "\r\n" + lEx.StackTrace);
            return false;
         }
      }
      //*********************************************************************
      //The procedure Delete a Contact
      protected bool IntDeleteContact(Contact AContact, DeleteMode ADeleteMode)
      {
         try
         {
            AContact.Delete(ADeleteMode);
            return true;
         }
         catch (Exception lEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_DELETE_CONTACT, lEx.Message + "\r\n" + lEx.StackTrace);
            return false;
         }
      }
      //******************************************************************************************
      /// <summary>
      //   IntGetContactList.   </summary>
      /// <remarks>
      /// Import internal a Contactlist in the Contactlist object (interface).
      /// This procedure need a valid exchange web service object.  </remarks>
      /// <param name="AService"> a valid exchange web service proxy object</param>
      /// <param name="AUserObj"> the interface of object which coordinates the user</param>
      protected bool IntGetContactList(ExchangeService AService, IBMDSyncUserObj AUserObj,
                                                 List<IBMDSyncContactObj> AContactList, int ACount)
      {
         try
         {
            SearchFilter.SearchFilterCollection lFilter =
                                 new SearchFilter.SearchFilterCollection();
            // Only items whose Surname is not the empty string match, and ACount caps the single
            // result page that is read. The search returns ids and surnames only.
            lFilter.Add(new SearchFilter.IsNotEqualTo(ContactSchema.Surname, ""));
            ItemView lViewObj = new ItemView(ACount);
            PropertySet lPropSet = new PropertySet(BasePropertySet.IdOnly, ContactSchema.Surname);
            lViewObj.PropertySet = lPropSet;
            FindItemsResults<Item> lFoundItems =
                        AService.FindItems(
                              this.GetFolderID(AUserObj, TBMDMergeData.mdContact, false),
                              lFilter,
                              lViewObj
                        );
            //Server-Version zwischenspeichern 
            this.SetServerVersion(AService);
            // Read the Basisits from Exchange-Item
            Contact lSourceCont;
            VALNENEXSyncContactObj lDestCont;
            foreach (Item lItem in lFoundItems.Items)
            {
               // Each hit is bound again in full with a plain-text body. The first contact that
               // cannot be converted ends the call with false, and entries added before it stay in
               // AContactList.
               lSourceCont = this.IntBindContact(AService, lItem.Id, false);
               lDestCont = new VALNENEXSyncContactObj();
               if (AssignToVALNENEXContact(lSourceCont, lDestCont))
               {
                  AContactList.Add(lDestCont);
               }
               else
               {
                  return false;
               }
            }
            return true;
         }
         catch (Exception lEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_GET_CONTACTLIST, lEx.Message + "\r\n" + lEx.StackTrace);
            return false;
         }
      }
      //******************************************************************************************
      /// <summary>
      /// GetContactFromIDs.   </summary>
      /// <remarks>
      /// The Procedure bind a exchange contact (Exchange) to the DataModule
      /// AComID:       place the reference of a Contact (sender)
      /// ATextAsHTML:  set Text decodung (Text or HTML)  
      /// The Contact would find with AComID or ABMDID,
      /// otherwise FOK = False   </remarks>
      protected bool GetContactFromIDs(ExchangeService AService, IBMDSyncUserObj AUserObj,
                          string ABMDID,
                          ItemId AComID, bool ATextAsHTML, ref Contact AContact)
      {
         AContact = null;
         try
         {
            ABMDID = TBMDSyncTypes.GetStringDef(ABMDID, "");
            // The EWS id is tried first, and unlike the appointment lookup, the bound contact is
            // not checked against ABMDID. Only when this bind fails, including for a null id, does
            // the BMDID search decide.
            AContact = this.IntBindContact(AService, AComID, ATextAsHTML);
            if (null == AContact)
            {
               ItemId lEWSID = null;
               // When the search fails, it has recorded its own error after the bind error, and
               // false is returned.
               if (this.FindItemByBMDID(AService, AUserObj, TBMDMergeData.mdContact, ABMDID, ref lEWSID))
               {
                  if (null != lEWSID)
                  {
                     AContact = this.IntBindContact(AService, lEWSID, ATextAsHTML);
                     return (null != AContact);
                  }
                  
                  
                  SetSyncError(TBMDSyncTypes.INT_ERROR_CANNOT_FIND_CONTACT, "Cannot find Contact, internal Error! (BMDID: " + 
                                ABMDID + " COMID: " + AComID + ")");
                  return false;
               }
               return false;
            }
            return true;
         }
         catch (Exception lEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_GETCONTACT_FROM_IDS, lEx.Message + "\r\n" + lEx.StackTrace);
            return false;
         }
      }
      //******************************************************************************************
      /// <summary>
      /// GetContact.   </summary>
      /// <remarks>
      /// Read Contact from exchange by its IDs  </remarks>
      public bool GetContact(IBMDSyncUserObj AUserObj, IBMDSyncContactObj AContactObj)
      {
         try
         {
            ExchangeService lService = this.GetService(AUserObj);
            if (null != lService)
            {
               Contact lContact = null;
               // The EWS id is built from UID and ChangeKey by GetVALNENEXItemID. The call returns
               // true only when the contact is found and AssignToVALNENEXContact succeeds.
               if (this.GetContactFromIDs(lService, AUserObj, AContactObj.BMDID, 
                                 TBMDSyncTypes.GetVALNENEXItemID(AContactObj.UID, AContactObj.ChangeKey),
                                 AContactObj.TextAsHTML, ref lContact))
               {
                  return AssignToVALNENEXContact(lContact, AContactObj);
               }
            }
            return false;
         }
         catch (Exception lEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_GET_CONTACT, lEx.Message + "\r\n" + lEx.StackTrace);
            return false;
         }
      }
   }
}
