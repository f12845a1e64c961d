/*
 * Reads and writes Exchange tasks over EWS for a sync client, tying each task to an external
 * record through the public-strings extended property "VALNENEX_SYNC_ID" and, separately, through
 * its EWS item id and change key. The public methods that talk to Exchange get a service from
 * GetService, report failures through SetSyncError and return a bool instead of throwing. GetTask,
 * UpdateTask and DeleteTask all locate the task through GetTaskFromIDs. They then convert it with
 * AssignToVALNENEXTask (Exchange to sync object) or AssignToExchangeTask (sync object to
 * Exchange). GetTaskList fills the shared FTaskList, which GetTaskListNext then drains one entry
 * at a time from the front, so GetTaskList must run first.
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
      //  ChecktasksWithBMDID.   </summary>
      /// <remarks>
      /// The procedure checked if there multible tasks with the same VALNENEX_SYNC_ID in outlook tasks.
      /// If yes, the VALNENEX_SYNC_ID is removed from all found tasks.
      /// Return True if exactly one task with the VALNENEX_SYNC_ID found.   </remarks>
      public bool CheckTasksWithBMDID(IBMDSyncUserObj AUserObj, string ABMDID)
      {
         // Stays 0 unless the search returns a non-null result, and it alone decides both the
         // error text after the try block and the return value.
         int lFoundTasks = 0;            // Count of found takss with same BMDID
         ExchangeService lService = null;// Exchange web service proxy object

         try
         {
            // get Exchange Version and location
            lService = this.GetService(AUserObj);
            if (null != lService)
            {
               FindItemsResults<Item> lFoundItems = null;
               // An empty ID skips the search entirely, leaving lFoundTasks at 0 so the method
               // ends with the "No Task found" error; a null service ends the same way.
               ABMDID = TBMDSyncTypes.GetStringDef(ABMDID, "");
               if (string.Empty != ABMDID)
               {
                  // search all outlook task with same valnenex id and return the itemlist in lFoundItems
                  if (this.GetItemListByBMDID(lService, AUserObj, TBMDMergeData.mdTask, 
                                                         ABMDID, out lFoundItems))
                  {
                     if (null != lFoundItems)
                     {
                        lFoundTasks = lFoundItems.Items.Count;
                        // With duplicates the ID is stripped from every match, not just the
                        // extras: e.g. 3 tasks found means all 3 lose the property, the method
                        // reports "3 Tasks found" and returns false, and afterwards no task
                        // carries that ID.
                        if (lFoundTasks > 1)
                        {
                           Task lDestTask;
                           ExtendedPropertyDefinition lExtProps;
                           foreach (Item lItem in lFoundItems.Items)
                           {
                              // Each hit is bound by its id to get a Task on which the property
                              // can be removed; AlwaysOverwrite writes the change even if the item
                              // changed on the server since it was read.
                              lDestTask = IntBindTask(lService, lItem.Id, false);
                              // Name, property set and type must match the definition used in
                              // GetTaskFromIDs and both assign methods, or the property written
                              // there would not be the one removed here.
                              lExtProps = new ExtendedPropertyDefinition(
                                                             DefaultExtendedPropertySet.PublicStrings,
                                                             "VALNENEX_SYNC_ID", MapiPropertyType.String);
                              lDestTask.RemoveExtendedProperty(lExtProps);
                              IntUpdateTask(lDestTask, ConflictResolutionMode.AlwaysOverwrite);
                           }
                        }
                     }
                  }
               }
            }
         }
         catch (Exception lEx)
         {
            // An exception part way through the loop returns false, while tasks already updated
            // keep their removed ID.
            SetSyncError(TBMDSyncTypes.INT_ERROR_FINDITEM_BY_BMDID, lEx.Message + "\r\n" + lEx.StackTrace);
            return false;
         }

         // Outcome table: 0 found sets an error and returns false, 2 or more set an error with the
         // count and return false, exactly 1 returns true without setting an error.
         if (0 == lFoundTasks) SetSyncError(TBMDSyncTypes.INT_ERROR_FINDITEM_BY_BMDID, "No Task found with BMDID: " + ABMDID);
         if (1 < lFoundTasks) SetSyncError(TBMDSyncTypes.INT_ERROR_FINDITEM_BY_BMDID, lFoundTasks.ToString() + " Tasks found with BMDID: " + ABMDID);
         return (1 == lFoundTasks);

      }
      //******************************************************************************************
      /// <summary>
      //   IntGetTaskList.
      /// Import internal a Tasklist in the internal Tasklist object (interface)</summary>
      /// <remarks>
      /// This procedure need a valid exchange web service object.  </remarks>
      /// <param name="AService"> a valid exchange web service proxy object</param>
      /// <param name="AUserObj"> the interface of object which coordinates the user</param>
      protected bool IntGetTaskList(ExchangeService AService, IBMDSyncUserObj AUserObj, 
                                            bool AOnlyNotComplete, List<IBMDSyncTaskObj> ATaskList,
                                            int ACount)
      {
         try
         {
            SearchFilter.SearchFilterCollection lFilter = null;
            // For open tasks only, the filter compares the task-set Boolean property named by
            // CONST_TASK_ISCOMPLETE to false; otherwise lFilter stays null and the unfiltered
            // FindItems overload is used.
            if (AOnlyNotComplete)
            {
               ExtendedPropertyDefinition lStatus = new ExtendedPropertyDefinition(
                                                   DefaultExtendedPropertySet.Task,
                                                   TBMDSyncTypes.CONST_TASK_ISCOMPLETE, MapiPropertyType.Boolean);
               lFilter = new SearchFilter.SearchFilterCollection();
               lFilter.Add(new SearchFilter.IsEqualTo(lStatus, false));
            }

            // ACount is the page size, so only the first page of up to ACount matches is read by
            // the single FindItems call below.
            ItemView lViewObj = new ItemView(ACount);
            // The search returns only id, subject, dates and status; the full data for each entry
            // comes from binding the item again in the loop.
            PropertySet lPropSet = new PropertySet(
               BasePropertySet.IdOnly,
               ItemSchema.Subject,
               TaskSchema.StartDate,
               TaskSchema.DueDate,
               TaskSchema.Status
            );
            lViewObj.PropertySet = lPropSet;
            FindItemsResults<Item> lFoundItems = null;
            if (null == lFilter)
            {
               lFoundItems = AService.FindItems(
                  this.GetFolderID(AUserObj, TBMDMergeData.mdTask, false),
                  lViewObj);
            }
            else
            {
               lFoundItems = AService.FindItems(
                  this.GetFolderID(AUserObj, TBMDMergeData.mdTask, false),
                  lFilter,
                  lViewObj);
            }
            //Server-Version zwischenspeichern 
            this.SetServerVersion(AService);
            // Read the Basisits from Exchange-Item
            Task lSourceTask;
            VALNENEXSyncTaskObj lDestTask;
            // Each found item costs one bind request and is converted with AReadAttachments false,
            // so list entries never load attachments.
            foreach (Item lItem in lFoundItems.Items)
            {
               lSourceTask = this.IntBindTask(AService, lItem.Id, false);
               lDestTask = new VALNENEXSyncTaskObj();
               if (AssignToVALNENEXTask(lSourceTask, lDestTask, false))
               {
                  ATaskList.Add(lDestTask);
               }
               else
               {
                  // One failed conversion ends the loop with false, but entries added before it
                  // stay in ATaskList.
                  return false;
               }
            }
            return true;
         }
         catch (Exception lEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_GET_TASKLIST, lEx.Message + "\r\n" + lEx.StackTrace);
            return false;
         }
      }
      //******************************************************************************************
      /// <summary>
      /// GetTaskFromIDs.   </summary>
      /// <remarks>
      /// The Procedure bind a exchange task (Exchange) to the DataModule
      /// AByKey:       TBMDSyncKeyType = (ktAll, ktBMDID, ktUID) 
      /// AComID:       place the reference of a Task (sender)
      /// ATextAsHTML:  set Text decodung (Text or HTML)  
      /// The Task will find with AComID or AByKey,
      /// otherwise FOK = False   </remarks>
      protected bool GetTaskFromIDs(ExchangeService AService, IBMDSyncUserObj AUserObj,
                              TBMDSyncKeyType AByKey, string ABMDID,
                              ItemId AComID, bool ATextAsHTML, ref Task ATask)
      {
         // Cleared first so a not-found result always leaves the caller's variable null.
         ATask = null;
         try
         {
            ABMDID = TBMDSyncTypes.GetStringDef(ABMDID, "");
            if (null != AComID)
            {
               ATask = IntBindTask(AService, AComID, ATextAsHTML);
               // When a BMDID is given, the task bound by item id is kept only if its stored sync
               // ID equals ABMDID; e.g. the id points to a task holding "A" while ABMDID is "B",
               // so the task is dropped and the BMDID search runs.
               if ((null != ATask) && ("" != ABMDID))
               {
                  // can be the Task overwritten
                  ExtendedPropertyDefinition lExtProps = new ExtendedPropertyDefinition(
                                                   DefaultExtendedPropertySet.PublicStrings,
                                                   "VALNENEX_SYNC_ID", MapiPropertyType.String);
                  object lBMDID = null;
                  ATask.TryGetProperty(lExtProps, out lBMDID);
                  if ((null == lBMDID) || (lBMDID.ToString() != ABMDID)) ATask = null;
               }
            }

            // Second step, only for ktBMDID or ktAll: search the task folder for the sync ID and
            // bind the item id it returns.
            if ((null == ATask) &&
                ((AByKey == TBMDSyncKeyType.ktBMDID) || (AByKey == TBMDSyncKeyType.ktAll)))
            {
               ItemId lEWSID = null;
               if (this.FindItemByBMDID(AService, AUserObj, TBMDMergeData.mdTask, ABMDID, ref lEWSID))
               {
                  if (null != lEWSID)
                  {
                     ATask = IntBindTask(AService, lEWSID, ATextAsHTML);
                  }
               }
            }
            // Third step, for ktUID or ktAll, binds AComID again without the BMDID check, so with
            // ktAll a task dropped above for a mismatched ID is still returned when the BMDID
            // search finds nothing.
            if ((null == ATask) &&
                ((AByKey == TBMDSyncKeyType.ktUID) || (AByKey == TBMDSyncKeyType.ktAll)))
            {
               ATask = IntBindTask(AService, AComID, ATextAsHTML);
            }

            // Reaching here with no task means every step allowed by AByKey failed; both keys go
            // into the error text.
            if (null == ATask)
            {
               SetSyncError(TBMDSyncTypes.INT_ERROR_CANNOT_FIND_TASK, "Cannot find Task (BMDID: " +
                      ABMDID + " COMID: " + AComID + ")");
               return false;
            }
            return true;
         }
         catch (Exception lEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_GETTASK_FROM_IDS, lEx.Message + "\r\n" + lEx.StackTrace);
            return false;
         }
      }
      // *********************************************************************
      //The function get Task
      //ATaskObj              = is the search criterium and return of a task
      //AByKey                = Serach type (from ExchangeID, from BMDID, or from any)
      //return FOK            = TRUE, If tasks fount in Exchange
      public bool GetTask(IBMDSyncUserObj AUserObj, IBMDSyncTaskObj ATaskObj, TBMDSyncKeyType AByKey)
      {
         try
         {
            ExchangeService lService = this.GetService(AUserObj);
            if (null != lService)
            {
               Task lTask = null;
               // UID and ChangeKey are combined into an EWS ItemId for the id lookup, with the
               // BMDID as the alternative key.
               if (this.GetTaskFromIDs(lService, AUserObj, AByKey,
                           ATaskObj.BMDID, TBMDSyncTypes.GetVALNENEXItemID(ATaskObj.UID, ATaskObj.ChangeKey),
                           ATaskObj.TextAsHTML, ref lTask))
               {
                  // Overwrites ATaskObj's fields in place from the found task and, because
                  // AReadAttachments is true, reads attachments for HTML tasks.
                  return AssignToVALNENEXTask(lTask, ATaskObj, true);
               }
            }
            return false;
         }
         catch (Exception lEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_GET_TASK, lEx.Message + "\r\n" + lEx.StackTrace);
            return false;
         }
      }
      //*********************************************************************
      //The function add a Outlook Task
      //VALNENEXSyncTaskObj        = is the object to add as a task
      //return FOK            = TRUE, 
      //                        ATaskObj.UID prepared
      public bool AddTask(IBMDSyncUserObj AUserObj, IBMDSyncTaskObj ATaskObj)
      {
         // Cleared first because success is judged by UID being non-empty at the end; "" therefore
         // means the task was not saved.
         ATaskObj.UID = "";
         try
         {
            ExchangeService lService = this.GetService(AUserObj);
            if (null != lService)
            {
               Task lTask = new Task(lService);
               // utAll writes every field, including the sync ID property when BMDID is not blank.
               if (this.AssignToExchangeTask(ATaskObj, lTask, TBMDUpdateType.utAll))
               {
                  if (this.IntSaveTask(lTask, this.GetFolderID(AUserObj, TBMDMergeData.mdTask, false)))
                  {
                     // Only UID is filled in; ATaskObj.ChangeKey keeps whatever value it had.
                     ATaskObj.UID = lTask.Id.ToString();
                  }
               }
            }
            //Server-Version zwischenspeichern 
            this.SetServerVersion(lService);
            return ("" != ATaskObj.UID);
         }
         catch (Exception lEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_ADD_TASK, lEx.Message + "\r\n" + lEx.StackTrace);
            return false;
         }
      }
      //*********************************************************************
      //The function update a Outlook Task
      //ATaskObj              = is the object to update as a task
      //AUpdateType            = Update only the topic or all topics
      //return FOK            = TRUE, 
      public bool UpdateTask(IBMDSyncUserObj AUserObj, IBMDSyncTaskObj ATaskObj,
                                                                  TBMDUpdateType AUpdateType)
      {
         try
         {
            ExchangeService lService = this.GetService(AUserObj);
            if (null != lService)
            {
               Task lTask = null;
               // Always searches with ktAll, so either a matching item id or the sync ID can
               // locate the task.
               if (this.GetTaskFromIDs(lService, AUserObj, TBMDSyncKeyType.ktAll,
                     ATaskObj.BMDID, TBMDSyncTypes.GetVALNENEXItemID(ATaskObj.UID, ATaskObj.ChangeKey),
                     ATaskObj.TextAsHTML, ref lTask))
               {
                  // With an update type other than utAll only the sync ID property is copied;
                  // AlwaysOverwrite then replaces server-side changes made since the task was
                  // read.
                  if (this.AssignToExchangeTask(ATaskObj, lTask, AUpdateType))
                  {
                     return this.IntUpdateTask(lTask, ConflictResolutionMode.AlwaysOverwrite);
                  }
               }
            }
            return false;
         }
         catch (Exception lEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_UPDATE_TASK, lEx.Message + "\r\n" + lEx.StackTrace);
            return false;
         }
      }
      //*********************************************************************
      //The function Delete a Outlook Task
      //VALNENEXSyncTaskObj        = is the task to delete
      //return FOK            = TRUE, 
      public bool DeleteTask(IBMDSyncUserObj AUserObj, IBMDSyncTaskObj ATaskObj)
      {
         try
         {
            ExchangeService lService = this.GetService(AUserObj);
            if (null != lService)
            {
               Task lTask = null;
               // Text format does not matter for deletion; HardDelete removes the item permanently
               // instead of moving it to Deleted Items.
               if (this.GetTaskFromIDs(lService, AUserObj, TBMDSyncKeyType.ktAll,
                     ATaskObj.BMDID, TBMDSyncTypes.GetVALNENEXItemID(ATaskObj.UID, ATaskObj.ChangeKey),
                     false, ref lTask))
               {
                  return this.IntDeleteTask(lTask, DeleteMode.HardDelete);
               }
            }
            return false;
         }
         catch (Exception lEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_DELETE_TASK, lEx.Message + "\r\n" + lEx.StackTrace);
            return false;
         }
      }
      //*********************************************************************
      //The function returned a tasklist 
      //AUserObj                   =  User Object
      //AOnlyNotComplete           =  Only tasks which are not complete
      //ACount                     =  Maximal count of tasks
      //return FOK            = TRUE, tasklist pepared
      public bool GetTaskList(IBMDSyncUserObj AUserObj, bool AOnlyNotComplete, int ACount)
      {
         try
         {
            // The list is created on first use and emptied on every call, so entries not yet taken
            // by GetTaskListNext are discarded.
            if (null == this.FTaskList)
            {
               this.FTaskList = new List<IBMDSyncTaskObj>();
            }
            this.FTaskList.Clear();
            ExchangeService lService = this.GetService(AUserObj);
            if (null != lService)
            {
               // On a failed load FTaskList may still hold the entries read before the failure.
               return this.IntGetTaskList(lService, AUserObj, AOnlyNotComplete,
                                                               this.FTaskList, ACount);
            }
            return false;
         }
         catch (Exception lEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_GET_TASKLIST, lEx.Message + "\r\n" + lEx.StackTrace);
            return false;
         }
      }
      //*********************************************************************
      //The function returned the next task item (in task list)
      //The Tasklist was prepared outside with function GetTaskList
      //If no more task item in list, then GetTaskListNext return FOK = FALSE
      //ATaskObj   : The struct to store the task item
      //return FOK = TRUE, 
      public bool GetTaskListNext(IBMDSyncTaskObj ATaskObj)
      {
         try
         {
            // FTaskList is null only if GetTaskList has never been called on this client.
            if (null == this.FTaskList)
            {
               this.SetSyncError(TBMDSyncTypes.INT_ERROR_NOT_ASSIGNED_TASKLIST, "The Tasklist ist not assigned!");
               return false;
            }
            // Works as a queue: the first entry is copied into the caller's object through Assign
            // and then removed, so each call returns the next task in search order.
            if (this.FTaskList.Count > 0)
            {
               ATaskObj.Assign(FTaskList[0]);
               this.FTaskList.RemoveAt(0);
               return true;
            }
            // An empty list is the normal end-of-list signal; callers loop until false and can
            // tell it from a real error by the LISTITEM_NOTFOUND code.
            this.SetSyncError(TBMDSyncTypes.LISTITEM_NOTFOUND, "No TaskItem found!");
            return false;
         }
         catch (Exception lEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_GET_TASKLISTNEXT, lEx.Message + "\r\n" + lEx.StackTrace);
            return false;
         }
      }
      // *********************************************************************
      // assign a Exchange Task to VALNENEXTask
      //ASourceTask : Exchange Task
      //ADestTask   : VALNENEXTask
      //return FOK  = TRUE,  VALNENEX Task Item filled from Exchange Task Item
      protected bool AssignToVALNENEXTask(Task ASourceTask, IBMDSyncTaskObj ADestTask, bool AReadAttachments)
      {
         try
         {
            // UID and ChangeKey are stored separately; GetVALNENEXItemID later rebuilds an ItemId
            // from the pair for lookups.
            ADestTask.UID = ASourceTask.Id.ToString();
            ADestTask.ChangeKey = ASourceTask.Id.ChangeKey;

            object lValue = null;
            ExtendedPropertyDefinition lExtProps = new ExtendedPropertyDefinition(
                                                   DefaultExtendedPropertySet.PublicStrings,
                                                   "VALNENEX_SYNC_ID", MapiPropertyType.String);
            // TryGetProperty leaves lValue null when the task has no sync ID; GetStringDef then
            // supplies the empty default.
            ASourceTask.TryGetProperty(lExtProps, out lValue);
            ADestTask.BMDID = TBMDSyncTypes.GetStringDef((string)lValue, "");

            ADestTask.Subject = TBMDSyncTypes.GetStringDef(ASourceTask.Subject, "");
            ADestTask.Textdescription = "";
            // Any body type other than Text counts as HTML; a null body gives false and an empty
            // description.
            ADestTask.TextAsHTML = (null == ASourceTask.Body) ? false :
                   ((BodyType.Text == ASourceTask.Body.BodyType) ? false : true);
            if (null != ASourceTask.Body)
            {
               ADestTask.Textdescription = TBMDSyncTypes.GetStringDef(ASourceTask.Body.Text, "");
            }
            // The Companies collection is flattened with ToString, while AssignToExchangeTask
            // writes the string back as a single entry.
            if (null == ASourceTask.Companies)
            {
               ADestTask.Companies = "";
            }
            else
            {
               ADestTask.Companies = ASourceTask.Companies.ToString();
            }
            // Each of these guarded reads falls back to a default if reading the property throws,
            // so one unreadable field does not fail the whole conversion.
            try
            {
               // Only Private is kept; every other sensitivity becomes Normal.
               if (Sensitivity.Private == ASourceTask.Sensitivity)
                  ADestTask.Sensitivity = (int)Sensitivity.Private;
               else
                  ADestTask.Sensitivity = (int)Sensitivity.Normal;
            }
            catch
            {
               ADestTask.Sensitivity = (int)Sensitivity.Normal;
            }
            try
            {
               // High and Low are kept as their integer values; anything else becomes Normal.
               switch (ASourceTask.Importance)
               {
                  case Importance.High:
                     ADestTask.Importance = (int)Importance.High;
                     break;
                  case Importance.Low:
                     ADestTask.Importance = (int)Importance.Low;
                     break;
                  default:
                     ADestTask.Importance = (int)Importance.Normal;
                     break;
               }
            }
            catch
            {
               ADestTask.Importance = (int)Importance.Normal;
            }
            try
            {
               // Four statuses map through as integers; every other status, including NotStarted
               // itself, lands in the default branch as NotStarted.
               switch (ASourceTask.Status)
               {
                  case TaskStatus.Completed:
                     ADestTask.Taskstatus = (int)TaskStatus.Completed;
                     break;
                  case TaskStatus.Deferred:
                     ADestTask.Taskstatus = (int)TaskStatus.Deferred;
                     break;
                  case TaskStatus.InProgress:
                     ADestTask.Taskstatus = (int)TaskStatus.InProgress;
                     break;
                  case TaskStatus.WaitingOnOthers:
                     ADestTask.Taskstatus = (int)TaskStatus.WaitingOnOthers;
                     break;
                  default:
                     ADestTask.Taskstatus = (int)TaskStatus.NotStarted;
                     break;
               }
            }
            catch
            {
               ADestTask.Taskstatus = (int)TaskStatus.NotStarted;
            }
            // Start and due dates drop their time of day (a value at 14:30 becomes midnight of the
            // same day); CompleteDate keeps its time.
            ADestTask.StartDate = TBMDSyncTypes.DateTimeDef(ASourceTask.StartDate,
                                                      DateTime.MinValue);
            ADestTask.StartDate = ADestTask.StartDate.Date;
            ADestTask.DueDate = TBMDSyncTypes.DateTimeDef(ASourceTask.DueDate,
                                                      DateTime.MinValue);
            ADestTask.DueDate = ADestTask.DueDate.Date;
            ADestTask.CompleteDate = TBMDSyncTypes.DateTimeDef(ASourceTask.CompleteDate,
                                                      DateTime.MinValue);

            try
            {
               ADestTask.IsReminderSet = ASourceTask.IsReminderSet;
            }
            catch
            {
               ADestTask.IsReminderSet = false;
            }
            // ReminderDate is assigned only when a reminder is set; otherwise the destination
            // keeps its previous value.
            if ((ADestTask.IsReminderSet) && (null != ASourceTask.ReminderDueBy))
            {
               ADestTask.ReminderDate = TBMDSyncTypes.DateTimeDef(ASourceTask.ReminderDueBy,
                                                               DateTime.MinValue);
            }
            ADestTask.Lastmodified = TBMDSyncTypes.DateTimeDef(ASourceTask.LastModifiedTime,
                                                      DateTime.MinValue);
            ADestTask.Created = TBMDSyncTypes.DateTimeDef(ASourceTask.DateTimeCreated,
                                                      DateTime.MinValue);
            // decode attachments
            ADestTask.HasAttachment = (null == ASourceTask.Attachments) ? false :
                                    ((0 == ASourceTask.Attachments.Count) ? false : true);
            // Attachments are reported only for HTML tasks; a plain-text task with attachments
            // gets HasAttachment false.
            ADestTask.HasAttachment = (ADestTask.HasAttachment && ADestTask.TextAsHTML);
            // Read the Attechments (if Option checked)
            if ((AReadAttachments) && (ADestTask.HasAttachment))
            {
               // Attachments are read only on request: GetTask passes true, list loading passes
               // false.
               this.IntGetAttachmentList(ASourceTask);
            }
            return true;
         }
         catch (Exception lEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_ASSIGN_BMDTASK, lEx.Message + "\r\n" + lEx.StackTrace);
            return false;
         }
      }

      // *********************************************************************
      // assign a VALNENEX Task to Exchange Task by rule AUpdateType
      //ASourceTask : VALNENEX Task
      //ADestTask   : Exchange Task
      //AUpdateType : TBMDUpdateType = (utAll, utOnlyCustomFields, utSkipTransferFields)
      //return FOK  = TRUE,  Exchange Task Item filled from VALNENEX Task Item
      protected bool AssignToExchangeTask(IBMDSyncTaskObj ASourceTask,
                                           Task ADestTask, TBMDUpdateType AUpdateType)
      {
         try
         {
            //Speichert die VALNENEX-ID in Eigenschaft "VALNENEX_SYNC_ID"--------------
            ASourceTask.BMDID = TBMDSyncTypes.GetStringDef(ASourceTask.BMDID, "");
            if (ASourceTask.BMDID.Trim() != "")
            {
               ExtendedPropertyDefinition lExtProps = new ExtendedPropertyDefinition(
                                                                DefaultExtendedPropertySet.PublicStrings,
                                                                "VALNENEX_SYNC_ID", MapiPropertyType.String);
               ADestTask.SetExtendedProperty(lExtProps, ASourceTask.BMDID);
            }
            // ---------------------------------------------------------------

            if (AUpdateType == TBMDUpdateType.utAll)
            {
               ADestTask.Subject = TBMDSyncTypes.GetStringDef(ASourceTask.Subject, "");
               // GetBodyType chooses the body format from TextAsHTML, and attachments are added
               // only for HTML bodies, matching the HTML-only rule on reading.
               ADestTask.Body = new MessageBody(this.GetBodyType(ASourceTask.TextAsHTML),
                                          TBMDSyncTypes.GetStringDef(ASourceTask.Textdescription, ""));

               if (ASourceTask.TextAsHTML)
               {
                  // add the attachtemnts in the Exchnge-Task-Objc
                  AttachmentsAddToExchangeObj(ADestTask);
               }

               // Existing companies are replaced by one entry, which is an empty string when the
               // source has none.
               ADestTask.Companies.Clear();
               ADestTask.Companies.Add(TBMDSyncTypes.GetStringDef(ASourceTask.Companies, ""));
               // Any sensitivity other than Private is written as Normal, mirroring the reading
               // side.
               if ((int)Sensitivity.Private == ASourceTask.Sensitivity)
                  ADestTask.Sensitivity = Sensitivity.Private;
               else
                  ADestTask.Sensitivity = Sensitivity.Normal;
               switch (ASourceTask.Importance)
               {
                  case (int)Importance.High:
                     ADestTask.Importance = Importance.High;
                     break;
                  case (int)Importance.Low:
                     ADestTask.Importance = Importance.Low;
                     break;
                  default:
                     ADestTask.Importance = Importance.Normal;
                     break;
               }
               switch (ASourceTask.Taskstatus)
               {
                  case (int)TaskStatus.Completed:
                     ADestTask.Status = TaskStatus.Completed;
                     break;
                  case (int)TaskStatus.InProgress:
                     ADestTask.Status = TaskStatus.InProgress;
                     break;
                  case (int)TaskStatus.Deferred:
                     ADestTask.Status = TaskStatus.Deferred;
                     break;
                  case (int)TaskStatus.WaitingOnOthers:
                     ADestTask.Status = TaskStatus.WaitingOnOthers;
                     break;
                  default:
                     ADestTask.Status = TaskStatus.NotStarted;
                     break;
               }
               ADestTask.StartDate = default(DateTime?);
               // ValidDate is given null as its fallback.
               ADestTask.StartDate = TBMDSyncTypes.ValidDate(ASourceTask.StartDate, null, true);
               ADestTask.DueDate = default(DateTime?);
               ADestTask.DueDate = TBMDSyncTypes.ValidDate(ASourceTask.DueDate, null, true);
               // A completed task gets its completion date only when it is not MinValue; otherwise
               // the existing date stays. A task that is not completed has its completion date
               // cleared.
               if(ASourceTask.Taskstatus == (int)TaskStatus.Completed)
               {
                  if (DateTime.MinValue != ASourceTask.CompleteDate)
                  {
                     ADestTask.CompleteDate = ASourceTask.CompleteDate;
                  }
               }
               else
               {
                  ADestTask.CompleteDate = null;
               }
               // The reminder flag is always copied, but the due time only when the reminder is
               // set and the date is not MinValue.
               ADestTask.IsReminderSet = ASourceTask.IsReminderSet;
               if ((ASourceTask.IsReminderSet) && (DateTime.MinValue != ASourceTask.ReminderDate))
               {
                  ADestTask.ReminderDueBy = ASourceTask.ReminderDate;
               }
            }
            return true;
         }
         catch (Exception lEx)
         {
            SetSyncError(TBMDSyncTypes.INT_ERROR_ASSIGN_TASK, lEx.Message + "\r\n" + lEx.StackTrace);
            return false;
         }
      }

   }
}
