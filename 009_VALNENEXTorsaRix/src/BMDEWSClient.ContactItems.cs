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
         try
         {
            if (null == AID)
            {
               SetSyncError(TBMDSyncTypes.INT_ERROR_BIND_UID_SPACE, "ContactID is null");
               return null;
            }
            PropertySet FPropSet = new PropertySet(
                       BasePropertySet.FirstClassProperties,
                       ContactSchema.Birthday,
                       ContactSchema.PostalAddressIndex
                 );
            FPropSet.RequestedBodyType = this.GetBodyType(ATextAsHTML);
            ExtendedPropertyDefinition FExtProps = new ExtendedPropertyDefinition(
                                                   DefaultExtendedPropertySet.PublicStrings,
                                                   "VALNENEX_SYNC_ID", MapiPropertyType.String);
            FPropSet.Add(FExtProps);
            Contact FSourceCont = Contact.Bind(AService, AID, FPropSet);
            //Server-Version zwischenspeichern 
            this.SetServerVersion(AService);
            return FSourceCont;
         }
         catch (Exception FEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_BIND_CONTACT, FEx.Message + "\r\n" + FEx.StackTrace);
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
         catch (Exception FEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_SAVE_CONTACT, FEx.Message + "\r\n" + FEx.StackTrace);
            return false;
         }
      }
      //*********************************************************************
      //The procedure update a Contact
      protected bool IntUpdateContact(Contact AContact, ConflictResolutionMode AConflictResolutionMode)
      {
         try
         {
            AContact.Update(AConflictResolutionMode);
            return true;
         }
         catch (Exception FEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_UPDATE_CONTACT, FEx.Message + "\r\n" + FEx.StackTrace);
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
         catch (Exception FEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_DELETE_CONTACT, FEx.Message + "\r\n" + FEx.StackTrace);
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
            SearchFilter.SearchFilterCollection FMyFilter =
                                 new SearchFilter.SearchFilterCollection();
            FMyFilter.Add(new SearchFilter.IsNotEqualTo(ContactSchema.Surname, ""));
            ItemView FViewObj = new ItemView(ACount);
            PropertySet FPropSet = new PropertySet(BasePropertySet.IdOnly, ContactSchema.Surname);
            FViewObj.PropertySet = FPropSet;
            FindItemsResults<Item> FFItems =
                        AService.FindItems(
                              this.GetFolderID(AUserObj, TBMDMergeData.mdContact, false),
                              FMyFilter,
                              FViewObj
                        );
            //Server-Version zwischenspeichern 
            this.SetServerVersion(AService);
            // Read the Basisits from Exchange-Item
            Contact FSourceCont;
            VALNENEXSyncContactObj FDestCont;
            foreach (Item FItem in FFItems.Items)
            {
               FSourceCont = this.IntBindContact(AService, FItem.Id, false);
               FDestCont = new VALNENEXSyncContactObj();
               if (AssignToVALNENEXContact(FSourceCont, FDestCont))
               {
                  AContactList.Add(FDestCont);
               }
               else
               {
                  return false;
               }
            }
            return true;
         }
         catch (Exception FEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_GET_CONTACTLIST, FEx.Message + "\r\n" + FEx.StackTrace);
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
            AContact = this.IntBindContact(AService, AComID, ATextAsHTML);
            if (null == AContact)
            {
               ItemId FEWSID = null;
               if (this.FindItemByBMDID(AService, AUserObj, TBMDMergeData.mdContact, ABMDID, ref FEWSID))
               {
                  if (null != FEWSID)
                  {
                     AContact = this.IntBindContact(AService, FEWSID, ATextAsHTML);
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
         catch (Exception FEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_GETCONTACT_FROM_IDS, FEx.Message + "\r\n" + FEx.StackTrace);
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
            ExchangeService FService = this.GetService(AUserObj);
            if (null != FService)
            {
               Contact FFCont = null;
               if (this.GetContactFromIDs(FService, AUserObj, AContactObj.BMDID, 
                                 TBMDSyncTypes.GetVALNENEXItemID(AContactObj.UID, AContactObj.ChangeKey),
                                 AContactObj.TextAsHTML, ref FFCont))
               {
                  return AssignToVALNENEXContact(FFCont, AContactObj);
               }
            }
            return false;
         }
         catch (Exception FEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_GET_CONTACT, FEx.Message + "\r\n" + FEx.StackTrace);
            return false;
         }
      }
   }
}
