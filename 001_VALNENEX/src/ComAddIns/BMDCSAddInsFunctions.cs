/*
 * Archives the active item of a host Office application (a Word document, Excel workbook,
 * PowerPoint presentation or Outlook mail). It makes sure the item exists as a saved file, builds
 * key=value parameters that describe it, and hands them to ExecuteNTCSFunction, which tries an IPC
 * message first and otherwise writes a parameter file and starts ADDINS_ExeFile. Outlook commands
 * may collect indexed blocks for several mails in one list and dispatch them once. The unread-mail
 * sweep instead writes records to an export file through StartArchivExport. All methods share the
 * TBMDAddInsParamObj passed in for settings, logging and flags, and mail outcomes go into the user
 * properties 'VALNENEX Archiv' and 'VALNENEX ArchivID'.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.IO;

using Outlook = Microsoft.Office.Interop.Outlook;
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;

using AddinExpress.MSO;

using VALNENEX.Tools;

namespace VALNENEX.ComAddIns
{
	public partial class BMDCSAddInsFunction
	{
		/// <summary>
		/// Function name used for every archive request in this class, in both the Word, Excel and
		/// PowerPoint paths and the mail paths. It is written as FUNC by GenerateArchivParam and as
		/// CMD by AddIPCParameter. Task, ticket, scan, log and Einsatz requests pass their own
		/// literal function names instead.
		/// </summary>
		public const string CONST_ADDINS_MCS_DOKEDIT = "MCS_DOKEDIT";
		/// <summary>
		/// Key under which GenerateArchivParam passes the path of the response parameter file,
		/// suffixed by the block index like every other key. StartTicket writes the same key as a
		/// literal without an index.
		/// </summary>
		public const string CONST_ADDINS_MAIL_RESPONSE_FILE = "MAIL_RESPONSE_FILE";


		/// <summary>
		/// Every other member of the class is static, so an instance carries no state and is never
		/// needed by the methods shown here.
		/// </summary>
		public BMDCSAddInsFunction()
		{
		}
		/// <summary>
		/// Archives the active Word document. It refuses while Word is hidden, makes sure the
		/// document is saved under a real path (saving an unnamed document under a generated name),
		/// and refuses when the file on disk looks older than the last recorded save. It then
		/// closes the document and passes its path, name and Keywords client number to StartArchiv.
		/// Word is quit afterwards if no documents remain and ADDINS_Open is false. A null host or
		/// a failed CheckNTCSPathes ends the method silently.
		/// </summary>
		public static void ArchivWordDocument(object AHostApp, TBMDAddInsParamObj AGlobal_ParamObj, string ADB)
		{
			if (AHostApp != null)
			{
				// Step marker. Each stage stores a number here so that ShowStepInfo and the final
				// ShowErrorMessage can report how far the method got before it stopped or failed.
				int i = 0;
				// Set by any failed rename, save or lock check. Once true the archive block
				// further down is skipped, but the method still runs to its end and logs its last
				// step.
				bool isCancel = false;
				string lDocumentName = "";

				string lFullDocumentName = "";
				string lFileName = "";
				string lKlientenNr = "";
				
				// All work depends on CheckNTCSPathes. When it returns false the method returns
				// without any message or log entry from this code.
				if (AGlobal_ParamObj.CheckNTCSPathes())
				{
					i = 1;
					Word._Application lWordApp = null;
					try
					{
						// If the host is not Word the cast yields null. IsWordEmbedded then
						// catches the failed Visible read and returns false, and the next member
						// access throws into the outer catch, which reports step 1.
						lWordApp = AHostApp as Word._Application;

						// Check for running embedded session
						if (IsWordEmbedded(lWordApp))
						{
							// An invisible Word application is treated as the running
							// serial-letter session. Archiving is refused with a message and
							// nothing below runs, because the else-if chain skips the document
							// handling entirely.
							isCancel = true;
                            VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEXBasicTools.LoadNLSStringEx(80061, 34, '0', AGlobal_ParamObj.ADDINS_Language, "Word-Dokument archivieren"), VALNENEXBasicTools.LoadNLSStringEx(80061, 98, '0', AGlobal_ParamObj.ADDINS_Language, "Der NTCS-Serienbrief ist aktiv!")
								+ System.Environment.NewLine + System.Environment.NewLine +
                                VALNENEXBasicTools.LoadNLSStringEx(80061, 99, '0', AGlobal_ParamObj.ADDINS_Language, "Die Archivfunktion wird durch den NTCS-Serienbrief gesperrt. Wählen Sie zum Archivieren die Archivfunktion im Serienbrief!"));
						}
						else if (lWordApp.Documents.Count > 0 && lWordApp.ActiveDocument != null)
						{
							// The active document is captured once, and every later check, save
							// and close works on this same reference even if the user switches
							// windows while dialogs are shown.
							Word._Document lWordDocument = lWordApp.ActiveDocument;
							// Check Document is saved ...
							i = 2;
							// Only two states need work first: unsaved changes, or a document that
							// has never been saved and so has an empty Path. A saved document with
							// a path goes straight to the lock check below.
							if (!lWordDocument.Saved || (lWordDocument.Path.Trim() == ""))
							{
								i = 3;
								if (lWordDocument.Path.Trim() == "")
								{
									i = 4;
									// Selbst abspeichern um die Festlegung des Word-Formates wegen den Codenamen zu vermeiden ...
									lFileName = AGlobal_ParamObj.GetNewOfficeFileName("", ".doc", 0, false);
									// Before saving, the generated name is checked with a .doc
									// extension. An existing file of that name is moved aside with
									// IntRenameFile, and a failed rename shows the LOCKED message
									// and cancels archiving.
									if (VALNENEXFileTools.FileExists(lFileName))
									{
										if (!AGlobal_ParamObj.IntRenameFile(lFileName))
										{
                                            VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEXBasicTools.LoadNLSStringEx(80061, 34, '0', AGlobal_ParamObj.ADDINS_Language, "Word-Dokument archivieren"), VALNENEXBasicTools.LoadNLSStringEx(80061, 34, '0', AGlobal_ParamObj.ADDINS_Language, "Das Dokument") + " " + lFileName + " " +
                                                VALNENEXBasicTools.LoadNLSStringEx(80061, 30, '0', AGlobal_ParamObj.ADDINS_Language, "kann nicht unbenannt werden (LOCKED). Das Archivieren ist nicht möglich!"));
											isCancel = true;
										}
									}
									// The .docx variant is checked the same way, even when the
									// .doc check has already cancelled. Both failures can
									// therefore show the message one after the other, and isCancel
									// is never reset to false.
									lFileName = AGlobal_ParamObj.GetNewOfficeFileName("", ".docx", 0, false);
									if (VALNENEXFileTools.FileExists(lFileName))
									{
										if (!AGlobal_ParamObj.IntRenameFile(lFileName))
										{
                                            VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEXBasicTools.LoadNLSStringEx(80061, 34, '0', AGlobal_ParamObj.ADDINS_Language, "Word-Dokument archivieren"), VALNENEXBasicTools.LoadNLSStringEx(80061, 34, '0', AGlobal_ParamObj.ADDINS_Language, "Das Dokument") + " " + lFileName + " " +
                                                VALNENEXBasicTools.LoadNLSStringEx(80061, 30, '0', AGlobal_ParamObj.ADDINS_Language, "kann nicht unbenannt werden (LOCKED). Das Archivieren ist nicht möglich!"));
											isCancel = true;
										}
									}
										
									if (!isCancel)
									{
										// The save-as name has no extension. WordSaveAs passes
										// Missing for the file format, so Word picks its default
										// format and extension; the FullName logged right after
										// shows the name actually written.
										lFileName = AGlobal_ParamObj.GetNewOfficeFileName("", "", 0, false);
										AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivWordDocument", i, lFileName);
										i = 5;
										// A failed save-as has already been reported inside
										// WordSaveAs. Here it only turns into isCancel, so the
										// document stays unsaved and the archive block is skipped.
										isCancel = !WordSaveAs(AGlobal_ParamObj, lWordDocument, lFileName);
										AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivWordDocument", i, "After Save: " + lWordDocument.FullName);
									}
								}
								else
								{
									i = 6;
									// The document already has a path but unsaved changes, so it
									// is saved in place. A read-only document is not saved; its
									// Saved flag stays false, and the archive block later shows
									// the read-only message instead.
									if (!lWordDocument.ReadOnly)
									{
										try
										{
											lWordDocument.Save();
										}
										catch (Exception ex)
										{
											// An exception from Save cancels archiving and is
											// shown together with the document's full path, so the
											// user knows which file could not be written.
											isCancel = true;
											AGlobal_ParamObj.ShowErrorMessage("WordAddIn WordSave", "Das Dokument konnte nicht gespeichert werden (" + lWordDocument.FullName + ")! Das Archivieren ist nicht möglich!", 0, true, ex.ToString());
										}
									}
								}
							}

							// Datei wird z.B. gerade abgespeichert ...
							DateTime lCheckDate = VALNENEXFileTools.FileAge(lWordDocument.FullName);
							// FileAge of the document on disk is compared with
							// DocumentLastSaveDate held in the shared parameter object. A file
							// older than that recorded time is taken as a save or Word action
							// still in progress, so archiving is refused with the locked message.
							if (lCheckDate < AGlobal_ParamObj.DocumentLastSaveDate)
							{
                                VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEXBasicTools.LoadNLSStringEx(80061, 34, '0', AGlobal_ParamObj.ADDINS_Language, "Word-Dokument archivieren"), VALNENEXBasicTools.LoadNLSStringEx(80061, 189, '0', AGlobal_ParamObj.ADDINS_Language, "Das Word-Dokument ist gerade gesperrt (Dokument wird gespeichert, eine Funktion von Word läuft noch, ...)")
									+ "\r\n\r\n" + 
                                    VALNENEXBasicTools.LoadNLSStringEx(80061, 190, '0', AGlobal_ParamObj.ADDINS_Language, "Warten Sie mit der Archivierung bis Word die Aktion abgeschlossen hat."));
								// Reset to MinValue so that the next attempt passes this check,
								// because no file age can be earlier than DateTime.MinValue.
								AGlobal_ParamObj.DocumentLastSaveDate = DateTime.MinValue;
								isCancel = true;
								try
								{
									// The loop runs 31 times (j from 0 to 30 inclusive) with 100
									// ms sleeps, about 3.1 seconds. DoEvents keeps the host's
									// message loop running during the wait, and any exception from
									// the wait is swallowed.
									for (int j = 0; j <= 30 /*3 Sek. warten*/; j++)
									{
										VALNENEXBasicTools.VALNENEXSleep(100);
										Application.DoEvents();
									}
								}
								catch
								{

								}
							}

							// Archivieren ...
							if (!isCancel)
							{
								i = 7;
								AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivWordDocument", i, "Ok");
								// Only a document that is now saved and has a path is archived.
								// The two else branches tell a read-only document apart from any
								// other case where the save did not stick, such as a temp folder
								// or permission problem.
								if (lWordDocument.Saved && (lWordDocument.Path.Trim() != ""))
								{
									i = 8;
									// Full path, name and client number are copied out before
									// Close, because StartArchiv needs them after the document
									// object has been closed.
									lFullDocumentName = lWordDocument.FullName;
									lDocumentName = lWordDocument.Name;
									lKlientenNr = GetWordVALNENEXKlientenNr(lWordDocument, AGlobal_ParamObj);

									// Document closen ...
									Object lMissing = System.Type.Missing;
									// The document is closed with all three options Missing before
									// the archive call, so Word no longer has the file open when
									// the external program takes it. It is already saved, so Close
									// has no changes to ask about.
									lWordDocument.Close(ref lMissing, ref lMissing, ref lMissing);
									i = 9;

									// The file's own age becomes the archive date. Mail fields are
									// empty and the marker is mkNone, so GenerateArchivParam
									// writes no MAIL_ABS, MAIL_EMP or MAIL_SEND keys, and
									// AFromComAddIn true adds ADDINS=1.
									if (StartArchiv(AGlobal_ParamObj, ADB, CONST_ADDINS_MCS_DOKEDIT, lFullDocumentName, TBMDMailKz.mkNone, lDocumentName, lKlientenNr, "", "", "", VALNENEXFileTools.FileAge(lFullDocumentName), "", true))
									{
										// Applikation schließen falls Word extra aufgeladen wurde ...
										i = 10;
										// Word is quit only after a successful archive call, when
										// no documents remain open and ADDINS_Open is false. The
										// 500 ms pause comes before Quit.
										if ((lWordApp.Documents.Count == 0) && (!AGlobal_ParamObj.ADDINS_Open))
										{
                                            VALNENEXBasicTools.VALNENEXSleep(500);
                                            lWordApp.Quit(ref lMissing, ref lMissing, ref lMissing);
										}
									}
								}
								else if (lWordDocument.ReadOnly)
								{
                                    VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEXBasicTools.LoadNLSStringEx(80061, 34, '0', AGlobal_ParamObj.ADDINS_Language, "Word-Dokument archivieren"), VALNENEXBasicTools.LoadNLSStringEx(80061, 180, '0', AGlobal_ParamObj.ADDINS_Language, "Das Dokument ist schreibgeschützt und kann deshalb nicht gespeichert werden!")
										+ " " + 
                                        VALNENEXBasicTools.LoadNLSStringEx(80061, 181, '0', AGlobal_ParamObj.ADDINS_Language, "Speichern Sie das Dokument unter einem anderen Namen und wiederholen Sie den Archivierungsvorgang."));
								}
								else
								{
                                    VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEXBasicTools.LoadNLSStringEx(80061, 34, '0', AGlobal_ParamObj.ADDINS_Language, "Word-Dokument archivieren"), VALNENEXBasicTools.LoadNLSStringEx(80061, 37, '0', AGlobal_ParamObj.ADDINS_Language, "Speichern nicht möglich (Tempverzeichnis, Berechtigung)!"));
								}
							}
						}
						else
						{
                            VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEXBasicTools.LoadNLSStringEx(80061, 34, '0', AGlobal_ParamObj.ADDINS_Language, "Word-Dokument archivieren"), VALNENEXBasicTools.LoadNLSStringEx(80061, 38, '0', AGlobal_ParamObj.ADDINS_Language, "Kein aktives Dokument gefunden!"));
						}
						AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivWordDocument", i, "Ok");
					}
					catch (Exception ex)
					{
						// Any COM or runtime error not caught by an inner handler ends here,
						// reported with the step number i that was reached.
						AGlobal_ParamObj.ShowErrorMessage("WordAddIn", "Error in BMDCSAddInsFunction.ArchivWordDocument", i, true, ex.ToString());
					}

				}
			}
		}
		// ------------------------------------------------------------------------
		public static void ArchivOutlookDocument(object AHostApp, TBMDAddInsParamObj AGlobal_ParamObj, bool AOnInspector, Microsoft.Office.Interop.Outlook._MailItem AMailItem, TBMDCommandType ACommandType, string ADB)
		{
			// Entry point for the Outlook archive commands. With AOnInspector it acts on the given
			// mail or on the active inspector's item; the two send commands either send the mail
			// now or only mark it so it is archived from the Sent folder. Otherwise it acts on the
			// explorer selection in a mail or post folder, and with multiselect enabled it
			// archives every selected mail for the default and delete commands. Parameter blocks
			// for all mails collect in lParamList and are dispatched once at the end.
			if (AHostApp != null)
			{
				int i = 0;
                // True when a send command was handled. In that case nothing was collected and the
                // final dispatch is skipped.
                bool lMAFSent = false;
                // Running block index shared with ArchivOutlookMailItem, which raises it by one
                // per archived file. The first file uses plain keys (index 0) and later ones get
                // _1, _2 and so on through GetParam. A value above zero at the end means something
                // was queued.
                int lArchivIndexNo = 0;
                TBMDStringList lParamList = null;

                if (AGlobal_ParamObj.CheckNTCSPathes())
				{
					i = 1;
					Microsoft.Office.Interop.Outlook._Application lOutlookApp = null;
					try
					{
						Microsoft.Office.Interop.Outlook._MailItem lMailItem = null;

						lOutlookApp = AHostApp as Microsoft.Office.Interop.Outlook._Application;
                        lParamList = new TBMDStringList();
						if (AOnInspector)
						{
							i = 2;
							// An explicitly passed AMailItem takes precedence; the active
							// inspector's item is used only when none was passed. A non-mail item
							// in the inspector makes the cast null, which leads to the 'AMailItem
							// = null' log entry and no archiving.
							if (AMailItem == null && lOutlookApp.ActiveInspector() != null)
							{
								i = 3;
								Microsoft.Office.Interop.Outlook.Inspector lInspector = lOutlookApp.ActiveInspector();
								lMailItem = (lInspector.CurrentItem as Microsoft.Office.Interop.Outlook._MailItem);
							}
							else
							{
								i = 4;
								lMailItem = AMailItem;
							}
                            
                            if (lMailItem != null)
                            {
                                i = 21;
                                // For the two send commands nothing is archived here.
                                // ctMailArchiveSend sends the mail now through SendTheMailItem.
                                // ctMailArchiveSendDialog only registers the subject with
                                // MarkSendMailItem and ADoArchive true, so the decision is made
                                // once the sent copy is processed.
                                if (ACommandType == TBMDCommandType.ctMailArchiveSend || ACommandType == TBMDCommandType.ctMailArchiveSendDialog)
                                {
                                    i = 22;
                                    lMAFSent = true;
                                    if (ACommandType == TBMDCommandType.ctMailArchiveSend)
                                    {
                                        // RichtigesMAF Senden
                                        i = 23;
                                        SendTheMailItem(lOutlookApp, AGlobal_ParamObj, lMailItem, TBMDCommandType.ctMailArchiveSend, ADB);
                                    }
                                    else
                                    {
                                        // MAF für Archiv-Dialog markieren
                                        i = 24;
                                        MarkSendMailItem(lOutlookApp, AGlobal_ParamObj, GetMailSubject(lMailItem.Subject), ACommandType, ADB, true);
                                    }
                                }
                                else
                                {
                                    i = 25;
                                    // Every other command on an inspector mail, including task,
                                    // ticket and log commands, goes to ArchivOutlookMailItem. Only
                                    // the archive commands add blocks to lParamList there.
                                    ArchivOutlookMailItem(lParamList, ref lArchivIndexNo, AHostApp, AGlobal_ParamObj, lMailItem, AOnInspector, ACommandType, ADB);
                                }
                            }
                            else
                            {
                                AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivOutlookDocument", i, "Interner Fehler: AMailItem = null");
                                i = 26;
                            }
						}
						else
						{
							// Stays true, and so produces the 'only mails can be archived'
							// message, unless the active explorer's current folder has mail or
							// post as its default item type.
							bool lArchivCheck = true;
							if (lOutlookApp.ActiveExplorer() != null)
							{
								if (lOutlookApp.ActiveExplorer().CurrentFolder != null)
								{
									if ((lOutlookApp.ActiveExplorer().CurrentFolder.DefaultItemType == Microsoft.Office.Interop.Outlook.OlItemType.olMailItem) ||
										(lOutlookApp.ActiveExplorer().CurrentFolder.DefaultItemType == Microsoft.Office.Interop.Outlook.OlItemType.olPostItem))
									{
                                        i = 5;
										lArchivCheck = false;

										// With a null Selection nothing is archived and no message
										// is shown, because lArchivCheck has already been cleared.
										if (lOutlookApp.ActiveExplorer().Selection != null)
										{
											i = 6;
											bool lMultiArchived = false;
											// Alle Mails wurden ausgewählt ...
											if (AGlobal_ParamObj.ADDINS_Multiselect)
											{
												// Multiselect applies only to ctDefault and
												// ctMailArchiveDelete. Every other command falls
												// through to the single-selection rule below even
												// when the option is on.
												if ((ACommandType == TBMDCommandType.ctDefault) || (ACommandType == TBMDCommandType.ctMailArchiveDelete))
												{
													TBMDStringList lMailList = new TBMDStringList();
													// The whole selection is read into EntryIDs before
													// any mail is processed. Non-mail items are skipped
													// here because their cast gives null.
													for (int j = 1; j <= lOutlookApp.ActiveExplorer().Selection.Count; j++)
													{
														// alle Mails zuerst laden ...
														i = 7;
														lMailItem = lOutlookApp.ActiveExplorer().Selection[j] as Microsoft.Office.Interop.Outlook._MailItem;
														if (lMailItem != null)
															lMailList.Add(lMailItem.EntryID);
													}

													// Each mail is fetched again by EntryID through the
													// MAPI namespace, so processing no longer depends on
													// the explorer's Selection, even when
													// ctMailArchiveDelete moves earlier mails away.
													Microsoft.Office.Interop.Outlook._NameSpace lNS = lOutlookApp.GetNamespace("MAPI");
													for (int k = 0; k < lMailList.Count(); k++)
													{
														i = 7;
														lMailItem = lNS.GetItemFromID(lMailList[k]) as Microsoft.Office.Interop.Outlook._MailItem;
														if (lMailItem != null)
														{
															// Each mail appends its own indexed block to
															// lParamList and raises lArchivIndexNo; all blocks
															// are sent together after the loop.
															ArchivOutlookMailItem(lParamList, ref lArchivIndexNo, AHostApp, AGlobal_ParamObj, lMailItem, AOnInspector, ACommandType, ADB);
														}
													}
													lMailList.Clear();

													lMultiArchived = true;
												}
											}
											if (!lMultiArchived)
											{
                                                i = 8;
												// Without multiselect, exactly one selected item is
												// required; any other count shows the 'only one
												// mail' message. A single non-mail item becomes
												// null, which ArchivOutlookMailItem answers with its
												// 'no active mail' message.
												if (lOutlookApp.ActiveExplorer().Selection.Count == 1)
												{
                                                    i = 9;
													lMailItem = lOutlookApp.ActiveExplorer().Selection[1] as Microsoft.Office.Interop.Outlook._MailItem;
													ArchivOutlookMailItem(lParamList, ref lArchivIndexNo, AHostApp, AGlobal_ParamObj, lMailItem, AOnInspector, ACommandType, ADB);
												}
												else
												{
                                                    VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEXBasicTools.LoadNLSStringEx(80061, 5, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Mail archivieren"), VALNENEXBasicTools.LoadNLSStringEx(80061, 23, '0', AGlobal_ParamObj.ADDINS_Language, "Es kann nur ein Mail archiviert werden!"));
												}
											}
										}
									}
								}
							}
							if (lArchivCheck)
							{
								i = 10;
                                VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEXBasicTools.LoadNLSStringEx(80061, 5, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Mail archivieren"), VALNENEXBasicTools.LoadNLSStringEx(80061, 24, '0', AGlobal_ParamObj.ADDINS_Language, "Es können nur Mail's archiviert werden!"));
							}
                        }

                        // Final dispatch. After a send command nothing is sent. Otherwise the
                        // collected blocks go out in one ExecuteNTCSFunction call, but only if at
                        // least one file was queued; special commands such as task or ticket queue
                        // nothing and end in the 'FALSE Count: 0' log.
                        if (lMAFSent)
                        {
                            i = 11;
                            AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivOutlookDocument", i, "Ok MarkAndSendMailItem");
                        }
                        else
                        {
                            i = 31;
                            if (lArchivIndexNo > 0)
                            {
                                i = 32;
                                ExecuteNTCSFunction(AGlobal_ParamObj, lParamList, ADB, CONST_ADDINS_MCS_DOKEDIT);
                                AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivOutlookDocument", i, "Ok Count: " + lArchivIndexNo.ToString());
                            }
                            else
                            {
                                i = 33;
                                AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivOutlookDocument", i, "FALSE Count: " + lArchivIndexNo.ToString() + " Es wurde keine Archivierung durchgeführt!");
                            }
                        }
					}
					catch (Exception ex)
					{
						// Errors anywhere in the method end here with the step number. Blocks
						// collected before the error are not dispatched, because the dispatch
						// comes after the failing point.
						AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchivOutlookDocument", i, true, ex.ToString());
					}
				}
			}
		}
		/// <summary>
		/// Sends the mail when at least one of To, BCC or CC is non-blank. SentFromAddInSwitch and
		/// SentFromAddInDB on the shared object are set only while Send runs. Returns true also for
		/// a null mail or a mail without recipients (after a message), and false only when an
		/// exception occurs.
		/// </summary>
		public static bool SendTheMailItem(Microsoft.Office.Interop.Outlook._Application AOutlookApp, TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._MailItem AMailItem, TBMDCommandType ACommandType, string ADB)
        {
            int i = 0;
            // Both flags are cleared up front and again on every exit path, normal or exceptional,
            // so they can only be seen as set during the Send call itself.
            AGlobal_ParamObj.SentFromAddInSwitch = false;
            AGlobal_ParamObj.SentFromAddInDB = String.Empty;

            try
            {
                if (AMailItem != null)
                {
                    i = 5;
                    // The three CheckeMailAddress results are joined, and the mail counts as
                    // unaddressed only if all three are empty. CheckeMailAddress returns the
                    // cleaned input itself when no lookup succeeds, so any non-blank field is
                    // enough to send.
                    if (CheckeMailAddress(AGlobal_ParamObj, AOutlookApp, AMailItem.To) +
                        CheckeMailAddress(AGlobal_ParamObj, AOutlookApp, AMailItem.BCC) +
                        CheckeMailAddress(AGlobal_ParamObj, AOutlookApp, AMailItem.CC) == "")
                    {
                        i = 6;
						AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.SendTheMailItem", i, "Das Mail wurde nicht für die Archivierung vorgemerkt! Sendeadressen fehlen!");
                        VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEXBasicTools.LoadNLSStringEx(80061, 5, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Mail archivieren"), VALNENEXBasicTools.LoadNLSStringEx(80061, 33, '0', AGlobal_ParamObj.ADDINS_Language, "Das Mail kann nicht gesendet werden, Sie müssen eine Mailadresse angeben!"));
                    }
                    else
                    {
                        i = 7;
						AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.SendTheMailItem", i, "Das Mail wird jetzt versendet! '" + ACommandType.ToString() + "'");
                        // The flags are set immediately before Send and cleared right after it.
                        // Anything that reads the shared object while Send runs sees the database
                        // this mail was sent for.
                        AGlobal_ParamObj.SentFromAddInSwitch = true;
                        AGlobal_ParamObj.SentFromAddInDB = ADB;
                        AMailItem.Send();
                        i = 8;
						AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.SendTheMailItem", i, "Das Mail wurde erfolgreich versendet! '" + ACommandType.ToString() + "'");
                    }
                }
                AGlobal_ParamObj.SentFromAddInSwitch = false;
                AGlobal_ParamObj.SentFromAddInDB = String.Empty;
            	return true;                
            }
            catch (Exception ex)
            {
                AGlobal_ParamObj.SentFromAddInSwitch = false;
                AGlobal_ParamObj.SentFromAddInDB = String.Empty;
                AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.SendTheMailItem", i, true, ex.ToString());
				return false;
            }
        }
        // -------------------------------------------------------------------
        public static bool MarkSendMailItem(Microsoft.Office.Interop.Outlook._Application AOutlookApp, TBMDAddInsParamObj AGlobal_ParamObj, string ASubject, TBMDCommandType ACommandType, string ADB, bool ADoArchive)
        {
            // Registers the mail's subject for the current system user and database with
            // AddGUIDSendList, with ADoArchive saying whether the mail should be archived or
            // explicitly not. Then it calls ADXObj.SetEventForSentFolder with the Outlook
            // application. ArchivOutlookSentFolderMailItem later checks the same user and subject
            // with CheckGUIDSendList. The returned marker is only logged. Any exception returns
            // false.
            int i = 0;
            try
            {
                i = 1;
                // Callers pass the subject through GetMailSubject, and the later lookup does the
                // same. A subject containing '|' therefore matches on both sides as its comma
                // form.
                string lGID = AGlobal_ParamObj.AddGUIDSendList(VALNENEXBasicTools.GetCurrentSystemUser(), ASubject, ADB, ADoArchive);
                i = 2;
                if (ADoArchive)
                {
					AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.MarkAndSendMailItem", i, "Das Mail wurde für dase Archivieren '" + ACommandType.ToString() + "' vorgemerkt! (Markierung: " + lGID + ")");
                }
                else
                {
					AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.MarkAndSendMailItem", i, "Das Mail wurde für das Nicht-Archivieren '" + ACommandType.ToString() + "' vorgemerkt! (Markierung: " + lGID + ")");
                }

                i = 3;
                // Called after every registration, including those with ADoArchive false, so the
                // Sent folder handling is set up whichever decision was registered.
                AGlobal_ParamObj.ADXObj.SetEventForSentFolder(AOutlookApp);
                i = 4;
                return true;
            }
            catch (Exception ex)
            {
                AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.MarkAndSendMailItem", i, true, ex.ToString());
            	return false;                
            }
        }
        // -------------------------------------------------------------------
        public static bool ArchivOutlookSentFolderMailItem(Microsoft.Office.Interop.Outlook._Application AOutlookApp, TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._MailItem AMailItem)
        {
            // Handles a sent mail according to the mark registered by MarkSendMailItem.
            // CheckGUIDSendList returns the database and whether to archive. Marked for archiving:
            // the ArchivID is cleared, the status set to started, and the mail archived as
            // ctMailArchiveSend and dispatched at once. Marked not to archive: the status becomes
            // cancel and the ArchivID is cleared. Without a mark only a log entry is written.
            // Returns true only when a block was queued and dispatched.
            bool retVal = false;
            int i = 0;
            string lDB = string.Empty;
            bool lArchivIt = false;

            try
            {
                i = 1;
                //GUID\dbalias\vorgelegt?\Betreff
                if (AGlobal_ParamObj.CheckGUIDSendList(VALNENEXBasicTools.GetCurrentSystemUser(), GetMailSubject(AMailItem.Subject), out lDB, out lArchivIt))
                {
                    i = 2;
                    // lArchivIt and lDB are meaningful only when CheckGUIDSendList returns true,
                    // which is why both are read inside this branch.
                    if (lArchivIt)
                    {
                        i = 3;
                        // Hier Archivierung starten ...
                        WriteMailIDUserProperty(AGlobal_ParamObj, AMailItem, true, true, "");
                        WriteMailUserProperty(AGlobal_ParamObj, AMailItem, VALNENEXBasicTools.LoadNLSStringEx(80061, 78, '0', AGlobal_ParamObj.ADDINS_Language, "Archivierung gestartet..."), TBMDMailPropertyStatus.mpsStarted);

                        TBMDStringList lParamList = new TBMDStringList();
                        i = 4;
                        int lArchivIndexNo = 0;
                        // AOnInspector is false, so no inspector is closed afterwards.
                        // ctMailArchiveSend sets MAIL_SEND to 1 and, when the mail's top folder is
                        // recognised and is not the Inbox with a sent mail, marks it mkSendMail.
                        // The database comes from the registration, not from the caller.
                        ArchivOutlookMailItem(lParamList, ref lArchivIndexNo, AOutlookApp, AGlobal_ParamObj, AMailItem, false, TBMDCommandType.ctMailArchiveSend, lDB);
                        i = 5;
                        // A special command or a failed .msg save leaves the index at 0. Then
                        // nothing is dispatched and the method returns false with a 'FALSE Count'
                        // log entry.
                        if (lArchivIndexNo > 0)
                        {
                            i = 6;
                            ExecuteNTCSFunction(AGlobal_ParamObj, lParamList, lDB, CONST_ADDINS_MCS_DOKEDIT);
                            AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivOutlookSentFolderMailItem", i, "Ok Count: " + lArchivIndexNo.ToString());
                            retVal = true;
                        }
                        else
                        {
                            i = 7;
                            AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivOutlookSentFolderMailItem", i, "FALSE Count: " + lArchivIndexNo.ToString() + " Es wurde keine Archivierung durchgeführt!");
                        }
                    }
                    else
                    {
                        // Not to be archived: the status text records the cancellation, and the
                        // ArchivID is cleared in this branch too, so both outcomes leave an empty
                        // ArchivID behind.
                        i = 8;
                        // nicht zu archivieren ...
                        WriteMailUserProperty(AGlobal_ParamObj, AMailItem, VALNENEXBasicTools.LoadNLSStringEx(80061, 156, '0', AGlobal_ParamObj.ADDINS_Language, "Die Archivierung wurde nicht durchgeführt!"), TBMDMailPropertyStatus.mpsCancel);
                        WriteMailIDUserProperty(AGlobal_ParamObj, AMailItem, true, true, "");
                        AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivOutlookSentFolderMailItem", i, "FALSE Die Archivierung wurde vom Benutzer abgebrochen! Es wurde keine Archivierung durchgeführt! (Betreff: " + GetMailSubject(AMailItem.Subject) + ", Markierung FALSE)");
                    }
                }
                else
                {
                    i = 9;
                    AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivOutlookSentFolderMailItem", i, "FALSE Das Mail wurde nicht zum Archivieren markiert! Es wurde keine Archivierung durchgeführt! (Betreff: " + GetMailSubject(AMailItem.Subject) + ")");
                }

                return retVal;
            }
            catch (Exception ex)
            {
                AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchivOutlookSentFolderMailItem", i, true, ex.ToString());
                return false;
            }
        }
        // -------------------------------------------------------------------
        public static bool ArchivOutlookMailItem(TBMDStringList AParamList, ref int AIndexNo, object AHostApp, TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._MailItem AMailItem,
			bool AOnInspector, TBMDCommandType ACommandType, string ADB)
		{
			// Handles one mail for every Outlook command. Task, FIBU, ticket, new or added ticket,
			// log and Einsatz each start their own external function and return false. The archive
			// commands save the mail as a .msg file, or for ctMailArchiveAttachment take its
			// attachment files, and append one indexed block per file to AParamList through
			// GenerateArchivParam; the caller dispatches. On success the inspector may be closed
			// or the mail moved to Deleted Items. Returns true only when every block was built.
			bool retVal = false;
			if (AHostApp != null)
			{
                int i = 0;
				bool isCancel = false;
               
				// Files to archive: exactly one .msg for the archive commands, or the attachment
				// files that GetMailAttachmentFiles fills in for ctMailArchiveAttachment.
				TBMDStringList lAttachmentFiles = new TBMDStringList();
				string lAttachmentFile = "";
				string lMail_ABS = "";
				string lMail_EMP = "";
				string lMail_SEND = "";
				// Path of the response parameter file. It stays empty unless confirmation
				// (ADDINS_NTCS_Confirm) or a ticket command asks for one, and it is emptied again
				// whenever creating the file fails.
				string lParamFile = "";

				if (AGlobal_ParamObj.CheckNTCSPathes())
				{
					i = 1;
					Microsoft.Office.Interop.Outlook._Application lOutlookApp = null;
					try
					{
                        lOutlookApp = AHostApp as Microsoft.Office.Interop.Outlook._Application;
   						i = 2;
						// A null mail shows the 'no active mail' message and returns false without
						// touching AParamList or the index.
						if (AMailItem != null)
						{
                            // TASK
                            if (ACommandType == TBMDCommandType.ctTask)
                            {
                                try
                                {
                                    // The task text goes to a GUID-named .txt in the temp path.
                                    // StartTask writes the plain body into it and passes the
                                    // file's path as D.
                                    string lTaskFile = VALNENEX.Tools.VALNENEXBasicTools.GetTempPath() + VALNENEX.Tools.VALNENEXBasicTools.GetBMDGUID() + ".txt";
                                    string lMailText = AGlobal_ParamObj.GetPlainBody(AMailItem); 
                                    if (!StartTask(AGlobal_ParamObj, ADB, lTaskFile, GetMailSubject(AMailItem.Subject), lMailText,
                                        "MCS_MDAUFGABEMGR_COMADDIN"))
                                    {
                                        VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 27, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Aufgabe"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 25, '0', AGlobal_ParamObj.ADDINS_Language, "Das Mail konnte nicht als Aufgabe gespeichert werden!"));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchivOutlookMailItem: StartTask", i, false, ex.ToString());
                                }
                            	// Task and each special command below return false even when they
                            	// succeed. The caller's index therefore stays unchanged, nothing
                            	// is added to AParamList and no archive dispatch follows.
                            	return false;
                            }

                            // Send to FIBU
                            if (ACommandType == TBMDCommandType.ctFIBU)
                            {
                                try
                                {
                                    // GenerateSendToFIBUData extracts the importable attachments
                                    // and returns one file path, or an empty string when nothing
                                    // qualified or the user declined. The scan function is started
                                    // only with a non-empty path.
                                    string lAttachmentDirectory = GenerateSendToFIBUData(
                                        AGlobal_ParamObj,
                                        AMailItem);
                                    if (lAttachmentDirectory != "")
                                    {
                                        if (!StartVALNENEXScan(AGlobal_ParamObj, ADB, lAttachmentDirectory,
                                            "MCS_FRMSCAN_CREATE"))
                                        {
                                            VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 157, '0', AGlobal_ParamObj.ADDINS_Language, "An FIBU senden"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 160, '0', AGlobal_ParamObj.ADDINS_Language, "VALNENEXScan konnte nicht geöffnet werden!"));
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchivOutlookMailItem: StartVALNENEXScan", i, false, ex.ToString());
                                }
                                return false;
                            }

                            // Ticket (Support)
                            if (ACommandType == TBMDCommandType.ctTicket)
                            {
								try
								{
									string lTicketFile = VALNENEX.Tools.VALNENEXBasicTools.GetTempPath() + VALNENEX.Tools.VALNENEXBasicTools.GetBMDGUID() + ".txt";
									// Unlike the task branch, which uses GetPlainBody, the ticket
									// text file receives the raw Body property.
									if (!StartTask(AGlobal_ParamObj, ADB, lTicketFile, GetMailSubject(AMailItem.Subject), AMailItem.Body,
                                        "MCS_MDAUFGABEMGR_TICKETADDIN"))
									{
                                        VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 28, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Ticket"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 83, '0', AGlobal_ParamObj.ADDINS_Language, "Die E-Mail konnte nicht als Aufgabe gespeichert werden!"));
									}
								}
								catch (Exception ex)
								{
									AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchivOutlookMailItem: StartTask (Ticket)", i, false, ex.ToString());
								}
								return false;
                            }

                            // New or Add Ticket (MCS_MDSUPPORTTRACKERMGR_NEWEMAIL or MCS_MDSUPPORTTRACKERMGR_ADDEMAIL)
                            if ((ACommandType == TBMDCommandType.ctTicketNew) | (ACommandType == TBMDCommandType.ctTicketAdd))
                            {
                                try
                                {
                                    try
                                    {
                                        // A response file that cannot be written is reported, but
                                        // the ticket is still started without one because
                                        // lParamFile is emptied.
                                        if (!ArchivOutlookGetResponseParamFile(AGlobal_ParamObj, ref lParamFile,
                                            GetParentFolder(AMailItem), AMailItem, ACommandType))
                                        {
                                            VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 5, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Mail archivieren"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 77, '0', AGlobal_ParamObj.ADDINS_Language, "Die Mail-Parameterdatei konnte nicht erzeugt werden!") + " ("
                                                + lParamFile + ")");
                                            lParamFile = "";
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        lParamFile = "";
                                        AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchivOutlookMailItem: ArchivOutlookGetResponseParamFile (Ticket(New))", i, false, ex.ToString());
                                    }

                                    // ADDEMAIL is the default; only ctTicketNew switches to
                                    // NEWEMAIL. The same flag decides which failure message
                                    // appears below.
                                    string lTicketCommand = "MCS_MDSUPPORTTRACKERMGR_ADDEMAIL";
                                    if (ACommandType == TBMDCommandType.ctTicketNew)
                                    {
                                        lTicketCommand = "MCS_MDSUPPORTTRACKERMGR_NEWEMAIL";
                                    }
                                    // Sender and recipients are resolved the same way as for
                                    // archiving (GetMailSender and GetMailRecipients) and become
                                    // INS_EMAIL and INS_EMAIL_EMP in StartTicket.
                                    string lSender = GetMailSender(AGlobal_ParamObj, lOutlookApp, AMailItem);
                                    string lRecipients = GetMailRecipients(AGlobal_ParamObj, lOutlookApp, AMailItem);

                                    if (!StartTicket(AGlobal_ParamObj, AMailItem, lSender, lRecipients, ADB,
                                        lTicketCommand,
                                        lParamFile, ACommandType == TBMDCommandType.ctTicketNew))
                                    {
                                        if (ACommandType == TBMDCommandType.ctTicketNew)
                                        {
                                            VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 28, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Ticket"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 175, '0', AGlobal_ParamObj.ADDINS_Language, "Aus dem E-Mail konnte kein neues Ticket generiert werden!"));
                                        }
                                        else
                                        {
                                            VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 28, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Ticket"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 176, '0', AGlobal_ParamObj.ADDINS_Language, "Dem E-Mail konnte kein bestehendes Ticket zugeordnet werden!"));
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchivOutlookMailItem: StartTicket (Ticket(New))", i, false, ex.ToString());
                                }
                                return false;
                            }

                            // Files as Logfiles displayen (Versendete Dateien verwalten)
                            if (ACommandType == TBMDCommandType.ctShowLog)
                            {
                                try
                                {
                                    // GetShowLogFiles returns a file string for this mail. An
                                    // empty result starts nothing and shows no message.
                                    string lFiles = AGlobal_ParamObj.GetShowLogFiles(AMailItem);
                                    if (lFiles != "")
                                    {
                                        if (!StartShowLog(AGlobal_ParamObj, lFiles, ADB,
                                            "MCS_FRMLOGVIEWER_CREATE"))
                                        {
                                            VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 94, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Logdateien ansehen"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 95, '0', AGlobal_ParamObj.ADDINS_Language, "Die Logdateien in der E-Mail konnten nicht geöffnet werden!"));
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchivOutlookMailItem: StartShowLog", i, false, ex.ToString());
                                }
                                return false;
                            }

                            // Einsatz
                            if (ACommandType == TBMDCommandType.ctEinsatz)
                            {
                                try
                                {
                                    // The Einsatz function receives the mail's subject and an RTF
                                    // copy of the mail produced by StartNewEinsatz.
                                    if (!StartNewEinsatz(AGlobal_ParamObj, AMailItem, ADB,
                                        "MCS_FRMPEPSHOWALLGAG"))
                                    {
                                        VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 94, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Logdateien ansehen"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 134, '0', AGlobal_ParamObj.ADDINS_Language, "Aus dem E-Mail konnte kein Einsatz generiert werden!"));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchivOutlookMailItem: StartNewEinsatz", i, false, ex.ToString());
                                }
                                return false;
                            }

							// Archivieren
							if (ACommandType != TBMDCommandType.ctMailArchiveAttachment)
							{
								if (AGlobal_ParamObj.ADDINS_NTCS_Confirm)
								{
                                    WriteMailUserProperty(AGlobal_ParamObj, AMailItem, VALNENEXBasicTools.LoadNLSStringEx(80061, 78, '0', AGlobal_ParamObj.ADDINS_Language, "Archivierung gestartet..."), TBMDMailPropertyStatus.mpsStarted);
									WriteMailIDUserProperty(AGlobal_ParamObj, AMailItem, false, false, "");
								}
								else
								{
									WriteMailUserProperty(AGlobal_ParamObj, AMailItem, "OK", TBMDMailPropertyStatus.mpsNoStatus);
								}
							}

							try
							{
								i = 3;
								// Sender and recipients are resolved to address form. A failure
								// here is only logged and leaves the remaining fields at their
								// initial value, and archiving continues.
								lMail_ABS = GetMailSender(AGlobal_ParamObj, lOutlookApp, AMailItem);
								i = 4;
								lMail_EMP = GetMailRecipients(AGlobal_ParamObj, lOutlookApp, AMailItem);
								i = 5;
                                // MAIL_SEND is '1' for ctMailArchiveSend or for a sent mail under
                                // Outbox or Sent Items, and '0' otherwise, including received
                                // mail.
                                lMail_SEND = "0";
								if ((ACommandType == TBMDCommandType.ctMailArchiveSend) || IsMailInSentFolder(AGlobal_ParamObj, lOutlookApp, AMailItem))
                                {
                            		lMail_SEND = "1";
                                }
								i = 7;
							}
							catch (Exception ex)
							{
								AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchivOutlookMailItem (Read Mailaddresses)", i, false, ex.ToString());
							}
							AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivOutlookMailItem", i, "Ok");

							// Save the Mail
							i = 9;
							// ReceivedTime becomes the archive date. GetValidDate replaces any
							// value not within 100 years of now with the current time, so
							// DateTime.MinValue would be archived with today's time.
							System.DateTime lAddInsDate = AMailItem.ReceivedTime;
							lAddInsDate = GetValidDate(lAddInsDate);
							TBMDMailKz lMailKz = TBMDMailKz.mkNone;
							if (ACommandType == TBMDCommandType.ctMailArchiveAttachment)
							{
								// Attachment mode archives whatever files GetMailAttachmentFiles
								// returns. With none, archiving is cancelled and the method
								// returns false.
								AGlobal_ParamObj.GetMailAttachmentFiles(AMailItem, lAttachmentFiles);
								if (lAttachmentFiles.Count() == 0)
								{
									isCancel = true;
								}
							}
							else
							{
								i = 10;
								// AIndexNo is passed to GetNewOfficeFileName, the same running
								// index that is used for the parameter keys of this block.
								lAttachmentFile = AGlobal_ParamObj.GetNewOfficeFileName("", ".msg", AIndexNo, false);
								i = 11;
								AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivOutlookMailItem", i, lAttachmentFile);
								// SaveMailToFile reports success as a boolean; a failed save
								// cancels archiving, so no block is built for this mail.
								isCancel = !AGlobal_ParamObj.SaveMailToFile(AMailItem, lAttachmentFile);
								if (!isCancel)
								{
									i = 12;
									try
									{
										lAttachmentFiles.Add(lAttachmentFile);

                                        // The mail marker depends on the top folder. A recognised
                                        // top folder of Inbox with Sent true gives mkGetMail. Any
                                        // other recognised folder gives mkSendMail for
                                        // ctMailArchiveSend or a sent mail in Outbox or Sent
                                        // Items. An unrecognised folder (the default value) leaves
                                        // mkNone. Received mail has Sent true, so a mail in
                                        // Inbox\Projects walks up to Inbox and gets mkGetMail.
                                        Microsoft.Office.Interop.Outlook.OlDefaultFolders lMainFolderType = GetMainOutlookFolderType(AGlobal_ParamObj, lOutlookApp, AMailItem);
										i = 13;
										if (lMainFolderType != default(Microsoft.Office.Interop.Outlook.OlDefaultFolders))
                                        {
                                            if ((lMainFolderType == Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderInbox) && AMailItem.Sent)
                                            {
												i = 14;
                                                lMailKz = TBMDMailKz.mkGetMail;
											}
                                            else
                                            {
												i = 15;
												if ((ACommandType == TBMDCommandType.ctMailArchiveSend) || IsMailInSentFolder(AGlobal_ParamObj, lOutlookApp, AMailItem))
                                                {
                                                    lMailKz = TBMDMailKz.mkSendMail;
                                                }
											}
                                        }
                                        i = 16;
                                    }
									catch (Exception ex)
									{
										AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchivOutlookMailItem", i, false, ex.ToString());
									}

									i = 17;
									// The .msg file's last-write time is set to the mail's archive
									// date, so the file carries the mail's date rather than the
									// moment it was saved.
									VALNENEX.Tools.VALNENEXFileTools.SetFileTime(lAttachmentFile, lAddInsDate, VALNENEX.Tools.TBMDFileTimeKinds.btkLastWriteTime);
								}
							}
							// Archivieren
							if (!isCancel)
							{
								lParamFile = "";
								// A response parameter file is created only with confirmation
								// enabled and outside attachment mode. A failure is reported and
								// archiving goes on without it.
								if ((ACommandType != TBMDCommandType.ctMailArchiveAttachment) && AGlobal_ParamObj.ADDINS_NTCS_Confirm)
								{
									try
									{
										if (!ArchivOutlookGetResponseParamFile(AGlobal_ParamObj, ref lParamFile, GetParentFolder(AMailItem), AMailItem, ACommandType))
										{
                                            VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 5, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Mail archivieren"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 77, '0', AGlobal_ParamObj.ADDINS_Language, "Die Mail-Parameterdatei konnte nicht erzeugt werden!") + " ("
												+ lParamFile + ")");
											lParamFile = "";
										}
									}
									catch (Exception ex)
									{
										lParamFile = "";
										AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchivOutlookMailItem: ArchivOutlookGetResponseParamFile", i, false, ex.ToString());
									}
								}

								string lArchiveMailSubject = GetMailSubject(AMailItem.Subject);
                                bool lHasAttachments = false;
								// The attachment flag is checked only for whole mails; in
								// attachment mode each file is itself an attachment, so the flag
								// stays false.
								if (ACommandType != TBMDCommandType.ctMailArchiveAttachment)
									lHasAttachments = AGlobal_ParamObj.CheckAttachments(AMailItem);

                                // Extern Parameter ermitteln ...
                                string lArchivNo = "";
                                string lCompany = "";
                                string lCustomer = "";
                                string lCategory = "";
                                string lAdmin = "";
                                string lProject = "";
                                string lRuleDescription = "";

                                // GetMailArchivParams2 may fill archive number, company, customer,
                                // category, admin and project from a rule matched on sender and
                                // recipients. When it finds none they stay empty;
                                // GenerateArchivParam then falls back to configured values only
                                // for the archive number.
                                if (AGlobal_ParamObj.GetMailArchivParams2(lMail_ABS, lMail_EMP, ref lArchivNo, ref lCompany, ref lCustomer, ref lCategory, ref lAdmin, ref lProject, ref lRuleDescription))
                                {
									AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivOutlookMailItem: External Param by Rule: " + lRuleDescription, i, "Ok");
                                }

                                retVal = true;
								// One block per file, each with the next index, so for two
								// attachments the first block uses plain keys and the second keys
								// ending in _1. retVal is ANDed, so one failed block makes the
								// result false while later blocks are still built.
								for (int j = 0; j < lAttachmentFiles.Count(); j++)
								{
										if (ACommandType == TBMDCommandType.ctMailArchiveAttachment)
											if (AGlobal_ParamObj.ADDINS_Attachment_Betreff)
											{
												// With ADDINS_Attachment_Betreff the title becomes
												// the file name without extension, so 'Invoice.pdf'
												// is archived under the title 'Invoice'.
												lArchiveMailSubject = System.IO.Path.GetFileNameWithoutExtension(lAttachmentFiles[j]);
											}
										retVal = GenerateArchivParam(AGlobal_ParamObj, AParamList, ADB, CONST_ADDINS_MCS_DOKEDIT, lAttachmentFiles[j], lMailKz, lArchiveMailSubject, GetMailVALNENEXKlientenNr(AGlobal_ParamObj, AMailItem), lMail_ABS, lMail_EMP, lMail_SEND, lAddInsDate, lParamFile, true,
                                            AIndexNo, lHasAttachments, lArchivNo, lCompany, lCustomer, lCategory, lAdmin, lProject) && retVal;
                                        AIndexNo++;
								}
								// After a fully successful batch: on an inspector, only
								// ctMailArchiveClose closes the active inspector (with olSave),
								// and send commands leave it open. In the explorer,
								// ctMailArchiveDelete moves the mail to Deleted Items. Other
								// commands leave the mail where it is.
								if (retVal)
								{
									retVal = true;

									i = 24;
									if (AOnInspector)
									{
										i = 25;
										if (lOutlookApp.ActiveInspector() != null)
										{
											i = 26;
											if (ACommandType != TBMDCommandType.ctMailArchiveSend)
											{
												if (ACommandType == TBMDCommandType.ctMailArchiveClose)
												{
													Microsoft.Office.Interop.Outlook.Inspector lInspectorActive = lOutlookApp.ActiveInspector();
													if (lInspectorActive != null)
													{
														lInspectorActive.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olSave);
													}
												}
											}
										}
									}
									else
									{
										if (ACommandType == TBMDCommandType.ctMailArchiveDelete)
										{
											i = 27;
											bool lMoved = false;
											try
											{
												// Deleted Items is looked up through the active
												// explorer's session. Without an explorer or session
												// nothing is moved, and the mail is deleted outright
												// below.
												if ((lOutlookApp.ActiveExplorer() != null) && (lOutlookApp.ActiveExplorer().Session != null))
												{
													i = 28;
													Microsoft.Office.Interop.Outlook.MAPIFolder lFolderDeletedItems = lOutlookApp.ActiveExplorer().Session.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderDeletedItems);
													if (lFolderDeletedItems != null)
													{
														i = 29;
														AMailItem.Move(lFolderDeletedItems);
														lMoved = true;
													}
												}
											}
											catch (Exception ex)
											{
												lMoved = false;
												AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchivOutlookMailItem (Das Mail konnte nicht verschoben werden)", i, false, ex.ToString());
											}

											// Delete is the fallback when Deleted Items could not
											// be found or the move threw. A failed delete is only
											// reported; it does not change the result, because the
											// blocks are already queued.
											if (!lMoved)
											{
												try
												{
													i = 31;
													AMailItem.Delete();
												}
												catch (Exception ex)
												{
													AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchivOutlookMailItem (Das Mail konnte nicht gelöscht werden)", i, false, ex.ToString());
												}
											}

											
										}
										
									}
								}
							
                            }
							i = 32;
						}
						else
						{
                            VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 5, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Mail archivieren"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 21, '0', AGlobal_ParamObj.ADDINS_Language, "Kein aktives Mail gefunden!"));
						}
					}
					catch (Exception ex)
					{ 
                        AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchivOutlookMailItem", i, true, ex.ToString());
					}
				}
			}
			// Also false when the host is null, CheckNTCSPathes fails, the mail is null, archiving
			// was cancelled or an exception occurred.
			return retVal;
		}
		// ------------------------------------------------------------------------
		public static void ArchivExcelDocument(object AHostApp, TBMDAddInsParamObj AGlobal_ParamObj, string ADB)
		{
			// Archives the active workbook much like the Word path, but Excel's Saved flag is not
			// trusted. It is cleared first, so an existing file is always saved again and the
			// result is checked against the file's age. Meanwhile the thread culture is switched
			// to Excel's UI language and restored at the end. Unnamed workbooks are saved under a
			// generated name, then the workbook is closed and passed to StartArchiv; Excel quits
			// when no workbooks remain and ADDINS_Open is false.
			if (AHostApp != null)
			{
                int i = 0;
				string lDocumentName = "";
				string lFullDocumentName = "";
				string lFileName = "";

				bool isCancel = false;
                // Set when Saved stayed false after saving but archiving should go on anyway. It
                // lets the final check accept the workbook and is cleared again if the user
                // declines.
                bool lIsExcelWorkBookNotSaved = false;

				if (AGlobal_ParamObj.CheckNTCSPathes())
				{
					i = 1;
					Microsoft.Office.Interop.Excel._Application lExcelApp = null;
					try
					{
   						i = 2;
						lExcelApp = AHostApp as Microsoft.Office.Interop.Excel._Application;
						i = 3;
						// The thread culture is saved before anything changes, so it can be put
						// back after the save.
						System.Globalization.CultureInfo lOrgCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
						i = 4;
						// The culture is built from the Office UI language ID. This line sits
						// outside the inner try, so an unknown ID throws straight into the outer
						// catch and nothing is archived.
						System.Globalization.CultureInfo lExcelCulture = new System.Globalization.CultureInfo(lExcelApp.LanguageSettings.get_LanguageID(Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDUI));
						bool lChangeCulture = false;
						try
						{
							i = 5;
							// The culture is switched only when the names differ. For example,
							// Excel with a German UI on a thread running en-US switches the thread
							// to de-DE for the save. A failed switch is only a warning.
							lChangeCulture = (lOrgCulture.Name != lExcelCulture.Name);
							if (lChangeCulture)
							{
								i = 6;
								AGlobal_ParamObj.ShowStepInfo("ArchivExcelDocument", i, "Change System CultureInfo from " + lOrgCulture.ToString() + " to Office CulturInfo " + lExcelCulture.ToString());
								System.Threading.Thread.CurrentThread.CurrentCulture = lExcelCulture;
							}
						}
						catch (Exception ex)
						{
							AGlobal_ParamObj.ShowErrorMessage("ExcelAddIn", "Warning in BMDCSAddInsFunction.ArchivExcelDocument: Error Change System CultureInfo!", i, false, ex.ToString());
						}

						// The method requires an active workbook and at least one sheet; otherwise
						// only the 'no active worksheet' message is shown.
						if (lExcelApp.Workbooks.Count > 0 && lExcelApp.ActiveWorkbook != null &&
							lExcelApp.Sheets != null && lExcelApp.Sheets.Count > 0)
						{
							Microsoft.Office.Interop.Excel._Workbook lExcelWorkbook = lExcelApp.ActiveWorkbook;
							i = 10;
							// MS Excel setzt in der aktuellen Version aber leider ab und zu Saved auf TRUE static
							// obwohl das Dokument modifiziert wurde. Vor allem wenn die Toolbars angepasst werden und unbedeutende
							// Excel Dinge im Hintergrund gemacht werden ...
                            try
                            {
                                // Saved is forced to false for writable workbooks, as the comment
                                // above explains, so the check below treats them as changed and
                                // saves them again. Read-only workbooks keep their own flag.
                                if (!lExcelWorkbook.ReadOnly)
                                {
                                    i = 11;
                                    SetExcelWorkBookSaved(AGlobal_ParamObj, lExcelApp, lExcelWorkbook, false);
                                }
                            }
                            catch (Exception ex)
                            {
                                AGlobal_ParamObj.ShowErrorMessage("ExcelAddIn", "Warning in BMDCSAddInsFunction.ArchivExcelDocument (SetExcelWorkBookSaved)", i, false, ex.ToString());
                            }

                            i = 12;
							// For a writable workbook this branch is normally always taken,
							// because Saved was just cleared. A workbook with no path is saved
							// under a new name; one with a path is saved in place.
							if ((!IsExcelWorkBookSaved(AGlobal_ParamObj, lExcelApp, lExcelWorkbook)) ||
								(lExcelWorkbook.Path.Trim() == ""))
							{
								i = 13;
								if (lExcelWorkbook.Path.Trim() == "")
								{
									i = 14;
									try
									{ 
										AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivExcelDocument", 41, "Before Rename");
										// The generated name is checked with .xls and then .xlsx.
										// An existing file is moved aside with IntRenameFile, and
										// the .xlsx check runs only when the .xls rename did not
										// fail.
										lFileName = AGlobal_ParamObj.GetNewOfficeFileName("", ".xls", 0, false);
										if (VALNENEXFileTools.FileExists(lFileName))
										{
											i = 15;
											if (!AGlobal_ParamObj.IntRenameFile(lFileName))
											{
                                                VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 39, '0', AGlobal_ParamObj.ADDINS_Language, "Excel-Worksheet archivieren"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 40, '0', AGlobal_ParamObj.ADDINS_Language, "Das Worksheet") + " " + lFileName + " " +
                                                    VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 30, '0', AGlobal_ParamObj.ADDINS_Language, "kann nicht unbenannt werden (LOCKED). Das Archivieren ist nicht möglich!"));
												isCancel = true;
											}
										}
										if (!isCancel)
										{
											lFileName = AGlobal_ParamObj.GetNewOfficeFileName("", ".xlsx", 0, false);
											if (VALNENEXFileTools.FileExists(lFileName))
											{
												i = 16;
												if (!AGlobal_ParamObj.IntRenameFile(lFileName))
												{
                                                    VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 39, '0', AGlobal_ParamObj.ADDINS_Language, "Excel-Worksheet archivieren"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 40, '0', AGlobal_ParamObj.ADDINS_Language, "Das Worksheet") + " " + lFileName + " " +
                                                        VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 30, '0', AGlobal_ParamObj.ADDINS_Language, "kann nicht unbenannt werden (LOCKED). Das Archivieren ist nicht möglich!"));
													isCancel = true;
												}
											}
										}
										
										AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivExcelDocument", 42, "After Rename");
										if (!isCancel)
										{
											i = 17;
											lFileName = AGlobal_ParamObj.GetNewOfficeFileName("", "", 0, false);
											AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivExcelDocument", i, lFileName);
											i = 18;
											// ExcelSaveAs uses exclusive access mode and Missing
											// for the file format, so Excel writes its default
											// format. Reading FullName afterwards gives the name
											// with the extension Excel actually chose.
											isCancel = !ExcelSaveAs(AGlobal_ParamObj, lExcelApp, lExcelWorkbook, lFileName);
											lFileName = lExcelWorkbook.FullName;
										}

									}
									catch (Exception ex)
									{
										AGlobal_ParamObj.ShowErrorMessage("ExcelAddIn", "Error in BMDCSAddInsFunction.ArchivExcelDocument", i, false, ex.ToString());
									}
									if (!isCancel)
									{
										i = 20;
										// Even after a save reported as successful, a workbook
										// that still has no path was not written. Archiving is
										// refused with a message.
										if (lExcelWorkbook.Path.Trim() == "")
										{
											i = 21;
                                            VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 39, '0', AGlobal_ParamObj.ADDINS_Language, "Excel-Worksheet archivieren"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 42, '0', AGlobal_ParamObj.ADDINS_Language, "Das aktive Worksheet wurde nicht gespeichert. Das Archivieren ist nicht möglich!"));
											isCancel = true;
										}
										AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivExcelDocument", i, lFileName);
									}
								}
								else
								{
									i = 22;
									if (!lExcelWorkbook.ReadOnly)
									{
										// es gibt hier aber einfach noch immer kein sicheres IsSaved, also soft it nochmal speichern
										// und danach nochmal prüfen ob es gespeichert ist ...
										DateTime lAge = VALNENEXFileTools.FileAge(lExcelWorkbook.FullName);
										ExcelWorkBookSave(AGlobal_ParamObj, lExcelApp, lExcelWorkbook);
										// If Saved is still false after Save, the file age
										// decides. An unchanged or older age means the save may
										// not have reached the disk, so with ADDINS_AskOnSaveError
										// the user chooses. A newer age means it worked, and Saved
										// is set back to true. For example, 10:00:00 before and
										// after counts as not written.
										if (!IsExcelWorkBookSaved(AGlobal_ParamObj, lExcelApp, lExcelWorkbook) &&
											(lExcelWorkbook.Path.Trim() != ""))
										{
                                            lIsExcelWorkBookNotSaved = true;
											// Bestätigung einholen ....
											// wie o. ist das Prpblem man weiß nicht ob die Datei wirklich gesperrt war ...
											// hier jetzt einfach noch mit der Datumszeit der Datei refern, da kann er
                                            // hier wiederum nicht unterscheiden ob die Datei wirklich gesperrt war, selbst
                                            // wenn sie nicht verändert wurde würde er an dieser Stelle noch immer warnen.
                                            if (lAge >= VALNENEX.Tools.VALNENEXFileTools.FileAge(lExcelWorkbook.FullName))
                                            {
                                                i = 23;
                                                if (AGlobal_ParamObj.ADDINS_AskOnSaveError)
                                                {
                                                    // Declining cancels archiving and clears the flag.
                                                    // Without ADDINS_AskOnSaveError the flag stays true
                                                    // and archiving goes ahead without asking.
                                                    if (!VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXYesNoMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 39, '0', AGlobal_ParamObj.ADDINS_Language, "Excel-Worksheet archivieren"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 58, '0', AGlobal_ParamObj.ADDINS_Language, "Das Excel-Dokument konnte unter Umständen nicht gespeichert werden. Wollen Sie trotzdem archivieren?")))
                                                    {
                                                        lIsExcelWorkBookNotSaved = false;
                                                        isCancel = true;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                SetExcelWorkBookSaved(AGlobal_ParamObj, lExcelApp, lExcelWorkbook, true);
                                            }
										}
									}
								}
							}
							if (!isCancel)
							{
								i = 30;
								AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivExcelDocument", i, "Ok");
								// Archiving needs a path and either a true Saved flag or the
								// accepted not-saved case from above.
								if ((lIsExcelWorkBookNotSaved || IsExcelWorkBookSaved(AGlobal_ParamObj, lExcelApp, lExcelWorkbook)) && (lExcelWorkbook.Path.Trim() != ""))
								{
									i = 31;
									lFullDocumentName = lExcelWorkbook.FullName;
									lDocumentName = lExcelWorkbook.Name;
									Object lMissing = Missing.Value;
									// The workbook is closed with all arguments Missing before the
									// archive call. The path and name read just before are all
									// StartArchiv needs.
									lExcelWorkbook.Close(lMissing, lMissing, lMissing);
									i = 32;
									// StartArchiv gets no client number here; unlike the Word
									// path, nothing is read from the workbook's properties.
									if (StartArchiv(AGlobal_ParamObj, ADB, CONST_ADDINS_MCS_DOKEDIT, lFullDocumentName, TBMDMailKz.mkNone, lDocumentName, "", "", "", "", VALNENEX.Tools.VALNENEXFileTools.FileAge(lFullDocumentName), "", true))
									{
										i = 33;
										// Applikation schließen falls Excel extra aufgeladen wurde ...
										if ((lExcelApp.Workbooks.Count == 0) && (!AGlobal_ParamObj.ADDINS_Open))
										{
											VALNENEX.Tools.VALNENEXBasicTools.VALNENEXSleep(500);
											lExcelApp.Quit();
										}
									}
								}
								else
								{
									i = 34;
									if (lExcelWorkbook.ReadOnly)
									{
										VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 39, '0', AGlobal_ParamObj.ADDINS_Language, "Excel-Dokument archivieren"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 180, '0', AGlobal_ParamObj.ADDINS_Language, "Das Dokument ist schreibgeschützt und kann deshalb nicht gespeichert werden!") + " " +
                                            VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 181, '0', AGlobal_ParamObj.ADDINS_Language, "Speichern Sie das Dokument unter einem anderen Namen und wiederholen Sie den Archivierungsvorgang.")); 
									}
									else
									{
										VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 39, '0', AGlobal_ParamObj.ADDINS_Language, "Excel-Dokument archivieren"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 37, '0', AGlobal_ParamObj.ADDINS_Language, "Speichern nicht möglich (Tempverzeichnis, Berechtigung)!"));
									}
								}
							}
						}
						else
						{
							VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 39, '0', AGlobal_ParamObj.ADDINS_Language, "Excel-Worksheet archivieren"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 43, '0', AGlobal_ParamObj.ADDINS_Language, "Kein aktives Worksheet gefunden!"));
						}
						i = 35;
						try
						{
							// The original thread culture is put back when it was switched at the
							// start. A failure here is only logged as a warning.
							if (lChangeCulture)
							{
								i = 36;
								AGlobal_ParamObj.ShowStepInfo("ArchivExcelDocument", i, "Rechange System CultureInfo to " + lOrgCulture.ToString());
								System.Threading.Thread.CurrentThread.CurrentCulture = lOrgCulture;
							}
						}
						catch (Exception ex)
						{
							AGlobal_ParamObj.ShowErrorMessage("ExcelAddIn", "Warning in BMDCSAddInsFunction.ArchivExcelDocument: Error Rechange System CultureInfo!", i, false, ex.ToString());
						}
						AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivExcelDocument", i, "Ok");
					}
					catch (Exception ex)
					{
						AGlobal_ParamObj.ShowErrorMessage("ExcelAddIn", "Error in BMDCSAddInsFunction.ArchivExcelDocument", i, true, ex.ToString());
					}

				}
			}
		}
		// ------------------------------------------------------------------------
		public static void ArchivPowerPointDocument(object AHostApp, TBMDAddInsParamObj AGlobal_ParamObj, string ADB)
		{
			// Archives the active presentation. A presentation without a path is saved under a
			// generated name, one with a path but unsaved changes is saved in place, and a
			// read-only one cancels. It is then closed and passed to StartArchiv. Saved and
			// ReadOnly are MsoTriState values and are compared only against msoTrue. Unlike the
			// Word and Excel paths, PowerPoint is not quit afterwards.
			if (AHostApp != null)
			{
                int i = 0;
                string lDocumentName = "";

                string lFullDocumentName = "";
				string lFileName = "";
				bool isCancel = false;

				if (AGlobal_ParamObj.CheckNTCSPathes())
				{
					i = 1;
					Microsoft.Office.Interop.PowerPoint._Application lPowerPointApp = null;
					try
					{
						lPowerPointApp = AHostApp as Microsoft.Office.Interop.PowerPoint._Application;

						if (lPowerPointApp.Presentations.Count > 0 && lPowerPointApp.ActivePresentation != null)
						{
							Microsoft.Office.Interop.PowerPoint._Presentation lPowerPointPresentation = lPowerPointApp.ActivePresentation;
							// Check Presentation saved ...
							i = 2;
							// Any Saved value other than msoTrue counts as unsaved, as does a
							// presentation that has never been saved and so has an empty Path.
							if ((Microsoft.Office.Core.MsoTriState.msoTrue != lPowerPointPresentation.Saved) ||
								(lPowerPointPresentation.Path.Trim() == ""))
							{
								i = 3;
								if (lPowerPointPresentation.Path.Trim() == "")
								{
									i = 4;
									AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivPowerPointDocument", 41, "Before Rename");
									// Only the .ppt form of the generated name is checked for an
									// existing file before the save.
									lFileName = AGlobal_ParamObj.GetNewOfficeFileName("", ".ppt", 0, false);
									if (VALNENEXFileTools.FileExists(lFileName))
									{
										if (!AGlobal_ParamObj.IntRenameFile(lFileName))
										{
                                            VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 44, '0', AGlobal_ParamObj.ADDINS_Language, "PowerPoint-Präsentation archivieren"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 82, '0', AGlobal_ParamObj.ADDINS_Language, "Die Präsentation") + " " + lFileName + " " +
                                                VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 41, '0', AGlobal_ParamObj.ADDINS_Language, "kann nicht unbenannt werden (LOCKED). Das Archivieren ist nicht möglich!"));
											isCancel = true;
										}
									}
									AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivPowerPointDocument", 42, "After Rename");
									if (!isCancel)
									{
										lFileName = AGlobal_ParamObj.GetNewOfficeFileName("", "", 0, false);
										i = 5;
										AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivPowerPointDocument", i, lFileName);
										isCancel = !PowerPointSaveAs(AGlobal_ParamObj, lPowerPointPresentation, lFileName);
										// absolutely needed; after saving the PPT-presentation lFileName contains the correct new saved Name
										i = 6;
										lFileName = lPowerPointPresentation.FullName;
										AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivPowerPointDocument", i,
											lPowerPointPresentation.FullName);
									}
								}
								else
								{
									i = 7;
									//PowerPoint und der PowerPoint-Viewer ist READONLY ?!
									if (lPowerPointPresentation.ReadOnly != MsoTriState.msoTrue)
									{
										try
										{
											lPowerPointPresentation.Save();
										}
										catch (Exception ex)
										{
											isCancel = true;
											AGlobal_ParamObj.ShowErrorMessage("PowerPointAddIn PresentationSave", "Das PowerPoint-Dokument konnte nicht gespeichert werden (" + lPowerPointPresentation.FullName + ")! Das Archivieren ist nicht möglich!", 0, true, ex.ToString());
										}
									}
									else
										isCancel = true;
								}
							}
							// Cancelled runs get the read-only or generic message in the else
							// branch. A run that is not cancelled but still unsaved or without a
							// path shows no message and is not archived.
							if (!isCancel)
							{
								i = 10;
								AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivPowerPointDocument", i, "Ok");
								if ((Microsoft.Office.Core.MsoTriState.msoTrue == lPowerPointPresentation.Saved) &&
									(lPowerPointPresentation.Path.Trim() != ""))
								{
									i = 11;
									lFullDocumentName = lPowerPointPresentation.FullName;
									lDocumentName = lPowerPointPresentation.Name;
									lPowerPointPresentation.Close();
									i = 12;
									// The file age again becomes the archive date, with no mail
									// data and no client number.
									if (StartArchiv(AGlobal_ParamObj, ADB, CONST_ADDINS_MCS_DOKEDIT, lFullDocumentName, TBMDMailKz.mkNone, lDocumentName, "", "", "", "", VALNENEX.Tools.VALNENEXFileTools.FileAge(lFullDocumentName), "", true))
									{
										i = 13;
									}
								}
							}
							else
							{
								if (lPowerPointPresentation.ReadOnly == MsoTriState.msoTrue)
								{
                                    VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 44, '0', AGlobal_ParamObj.ADDINS_Language, "PowerPoint-Präsentation archivieren"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 180, '0', AGlobal_ParamObj.ADDINS_Language, "Das Dokument ist schreibgeschützt und kann deshalb nicht gespeichert werden!")
										+ " " +
                                        VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 181, '0', AGlobal_ParamObj.ADDINS_Language, "Speichern Sie das Dokument unter einem anderen Namen und wiederholen Sie den Archivierungsvorgang."));
								}
								else
								{
                                    VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 44, '0', AGlobal_ParamObj.ADDINS_Language, "PowerPoint-Präsentation archivieren"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 37, '0', AGlobal_ParamObj.ADDINS_Language, "Speichern nicht möglich (Tempverzeichnis, Berechtigung)!"));
								}
							}
						}
						else
						{
                            VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 44, '0', AGlobal_ParamObj.ADDINS_Language, "PowerPoint-Präsentation archivieren"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 45, '0', AGlobal_ParamObj.ADDINS_Language, "Keine aktive Präsentation gefunden!"));
						}
						AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivPowerPointDocument", i, "Ok");
					}
					catch (Exception ex)
					{
                        AGlobal_ParamObj.ShowErrorMessage("PowerPointAddIn", "Error in BMDCSAddInsFunction.ArchivPowerPointDocument", i, true, ex.ToString());
					}
				}
			}
		}

      //Ungelesene Mails archivieren
        public static void ArchiveOutlookCheckUnreadMails(Microsoft.Office.Interop.Outlook._Application AOutlookApp, TBMDAddInsParamObj AGlobal_ParamObj)
        {
            // Starts the unread-mail sweep at the default Inbox. Every folder below it and then
            // the Inbox itself are searched for unread mails, and each is archived in the
            // background with the mkGetMail marker. Without an active explorer and session nothing
            // happens; errors are only logged.
            int i = 1;
            try
            {
				if (AOutlookApp != null)
				{
					i = 2;
					if (AOutlookApp.ActiveExplorer() != null && AOutlookApp.ActiveExplorer().Session != null)
					{
						i = 3;
						Microsoft.Office.Interop.Outlook.MAPIFolder lMAPIFolder_MailIn = AOutlookApp.ActiveExplorer().Session.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderInbox);
						i = 4;
						ArchiveOutlookCheckUnreadMailsFolders(AOutlookApp, AGlobal_ParamObj, lMAPIFolder_MailIn, TBMDMailKz.mkGetMail);

					}
				}
                i = 5;
				AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchiveOutlookCheckUnreadMails", i, "Ok");
            }
            catch (Exception ex)
            {
                AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchiveOutlookCheckUnreadMails", i, false, ex.ToString());
            }
        }
        //----------------------------------------------------------------------
        public static void ArchiveOutlookCheckUnreadMailsFolders(Microsoft.Office.Interop.Outlook._Application AOutlookApp, TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook.MAPIFolder AFolder, TBMDMailKz AMailKz)
        {
            // Depth-first walk: all subfolders are handled recursively before AFolder itself. Each
            // child folder's COM object is released once its subtree is done, and the Folders
            // collection after the loop. A null AFolder throws on its name and is only logged.
            int i = 1;
            try
            {
                AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchiveOutlookCheckUnreadMailsFolders", i, "Start: '" + AFolder.Name + "'");
				Microsoft.Office.Interop.Outlook.Folders lFolders = AFolder.Folders;
                i = 2;
                if (lFolders != null)
                {
                    i = 3;
                    Microsoft.Office.Interop.Outlook.MAPIFolder lMAPIFolder = null;

                    i = 4;
                    lMAPIFolder = lFolders.GetFirst();
                    i = 5;
                    while (lMAPIFolder != null)
                    {
                        i = 6;
						ArchiveOutlookCheckUnreadMailsFolders(AOutlookApp, AGlobal_ParamObj, lMAPIFolder, AMailKz);
						AGlobal_ParamObj.AddInsReleaseComObject("BMDCSAddInsFunction.ArchiveOutlookCheckUnreadMailsFolders", "lMAPIFolder", i, lMAPIFolder);
                        i = 7;
						// GetNext continues the same Folders enumeration. The released child is
						// not used afterwards, and the loop ends when GetNext returns null.
						lMAPIFolder = lFolders.GetNext();
						i = 8;
                    }
                    AGlobal_ParamObj.AddInsReleaseComObject("BMDCSAddInsFunction.ArchiveOutlookCheckUnreadMailsFolders", "lFolders", i, lFolders);
                }
                i = 9;
				ArchiveOutlookCheckUnreadMailsFolder(AOutlookApp, AGlobal_ParamObj, AFolder, AMailKz);
                i = 10;
            }
            catch (Exception ex)
            {
                AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchiveOutlookCheckUnreadMailsFolders", i, false, ex.ToString());
            }
        }
        //----------------------------------------------------------------------
        public static void ArchiveOutlookCheckUnreadMailsFolder(Microsoft.Office.Interop.Outlook._Application AOutlookApp, TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook.MAPIFolder AFolder, TBMDMailKz AMailKz)
        {
            // Processes one folder's unread mails. It searches with Items.Find and FindNext using
            // the filter '[UnRead] = true', skips mails whose stored status is not mpsNoStatus,
            // and archives the rest through ArchivOutlookDocumentBackground while a progress form
            // shows the subject. Every found item is released after use, and the Items collection
            // at the end.
            int i = 1;
            try
            {
                if (AFolder != null)
                {
                    AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchiveOutlookCheckUnreadMailsFolder", i, "Start: '" + AFolder.Name + "'");
                    i = 2;
                    string lFilterString = "[UnRead] = true"; 
                    Microsoft.Office.Interop.Outlook._MailItem lMailItem = null;
                    Microsoft.Office.Interop.Outlook.Items lFilterItems = null;
                    object lUnreadMailItem = null;
                    i = 3;
                    // UnReadItemCount gates the whole search and sets the progress range from 1 to
                    // that count. A folder with no unread items only logs its start and end.
                    if (AFolder.UnReadItemCount > 0)
                    { 
						int lPosX = 300;
						int lPosY = 300;
						if (AOutlookApp.ActiveExplorer() != null)
						{
							// The progress form is centred on the explorer. With Left 100,
							// explorer Width 1000 and form Width 400 the position is 100 + (1000 -
							// 400) / 2 = 400. Without an explorer it appears at 300,300.
							lPosX = AOutlookApp.ActiveExplorer().Left + (AOutlookApp.ActiveExplorer().Width - AGlobal_ParamObj.AddInsProgressFRM.Width) / 2;
							lPosY = AOutlookApp.ActiveExplorer().Top + (AOutlookApp.ActiveExplorer().Height - AGlobal_ParamObj.AddInsProgressFRM.Height) / 2;
						}
						AGlobal_ParamObj.AddInsProgressFRM.Init("VALNENEX DMS - Check Unread Mails", 1, AFolder.UnReadItemCount, lPosX, lPosY, 3);

						i = 6;
						lFilterItems = AFolder.Items;
                        i = 7;
						lUnreadMailItem = lFilterItems.Find(lFilterString);
						AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchiveOutlookCheckUnreadMailsFolder", i, "After Find: '" + AFolder.Name + "'");
						i = 8;
                        int lCounter = 0;
                        int lUnreadCounter = 0;
                        while (lUnreadMailItem != null)
                        {
                            i = 9;
							// Non-mail items matching the filter, such as meeting requests, are
							// skipped, but they are still released below.
							if (lUnreadMailItem is Microsoft.Office.Interop.Outlook._MailItem)
							{
								i = 10;
								lMailItem = lUnreadMailItem as Microsoft.Office.Interop.Outlook._MailItem;
								// UnRead is checked again on the item itself before it is counted
								// or archived.
								if (lMailItem.UnRead)
								{
									lUnreadCounter++;
									i = 11;
									TBMDMailPropertyStatus lMailPropertyStatus = TBMDMailPropertyStatus.mpsNoStatus;
									ReadMailUserProperty(AGlobal_ParamObj, lMailItem, ref lMailPropertyStatus);
									// Only mails whose stored status maps to mpsNoStatus through
									// GetWritePropertyStatus are archived. The status text is read
									// by ReadMailUserProperty, which also returns mpsNoStatus for
									// a mail without the property.
									if (lMailPropertyStatus == TBMDMailPropertyStatus.mpsNoStatus)
									{
										i = 12;

										string lFolderText = "";
										if (AFolder.Name != null)
										{
											lFolderText = " - " + AFolder.Name;
										}
										AGlobal_ParamObj.AddInsProgressFRM.ShowProgress("VALNENEX DMS - Check Unread Mails" + lFolderText, "eMail: " + GetMailSubject(lMailItem.Subject));

										// AShowError false: rule and export failures neither show
										// messages nor stop the sweep.
										ArchivOutlookDocumentBackground(AOutlookApp, AGlobal_ParamObj, lMailItem, false, AMailKz);
									}
								}
								// Each mail is closed with olDiscard after it has been handled,
								// dropping unsaved changes. The status written during archiving
								// has already been saved by WriteMailUserProperty.
								lMailItem.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olDiscard);
								i = 13;
								lCounter++;
                            }
							AGlobal_ParamObj.AddInsReleaseComObject("BMDCSAddInsFunction.ArchiveOutlookCheckUnreadMailsFolder", "lUnreadMailItem", i, lUnreadMailItem);
							AGlobal_ParamObj.AddInsReleaseComObject("BMDCSAddInsFunction.ArchiveOutlookCheckUnreadMailsFolder", "lMailItem", i, lMailItem);
							i = 14;
							lUnreadMailItem = lFilterItems.FindNext();
							i = 15;
                        }
						AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchiveOutlookCheckUnreadMailsFolder", i, "After Archiv Items, Count: " + lCounter.ToString() + " Ungelesen: " + lUnreadCounter.ToString() + " Folder: '" + AFolder.Name + "'");
						AGlobal_ParamObj.AddInsProgressFRM.Hide();
					}
					i = 16;
					AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchiveOutlookCheckUnreadMailsFolder", i, "Ende: '" + AFolder.Name + "'");
					if (lFilterItems != null)
					{
						i = 17;
						AGlobal_ParamObj.AddInsReleaseComObject("BMDCSAddInsFunction.ArchiveOutlookCheckUnreadMailsFolder", "lFilterItems", i, lFilterItems);
						i = 18;
                    }
                }
            }
            catch (Exception ex)
            {
                AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchiveOutlookCheckUnreadMailsFolder", i, false, ex.ToString());
            }
        }
        // -------------------------------------------------------------------
        public static bool ArchivOutlookDocumentBackground(Microsoft.Office.Interop.Outlook._Application AOutlookApp, TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._MailItem AMailItem, bool AShowError, TBMDMailKz AMailKz)
        {
            // Archives one mail without user interaction. It collects all recipient and sender
            // address forms into two upper-case lists, lets GetMailArchivParams pick archive data
            // by rule, saves the mail as .msg under GetNewArchivFileName, stamps the file's date
            // and adds an export record through StartArchivExport. The outcome is written as the
            // mail's status. With AShowError, rule and export failures return false; without it
            // they return true. A failed SaveAs always returns false and shows a message.
            int i = 1;
			AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunctions.ArchivOutlookDocumentBackground", i, "Start");
            string lArchivFileName = "";
            string lMail_ABS = "";
            string lArchivNo = "";
            string lCompany = "";
            string lCustomer = "";
            string lCategory = "";
            string lAdmin = "";
            string lProject = "";
            string lOutputMessage = "";
            TBMDMailRuleResult lRuleResult = TBMDMailRuleResult.mrrFound;
            bool isSenderDefined = false;
            TBMDStringList lMailAdr;
            TBMDStringList lMAFMailAdr;
            // Starts true, so disabled mail archiving, a missing archive directory or a null mail
            // all return true.
            bool retVal = true;
            
            lMailAdr = new TBMDStringList();
            lMAFMailAdr = new TBMDStringList();

            try
            {
                if (AGlobal_ParamObj.ADDINS_Mail_Enable)
                {
                    if (VALNENEX.Tools.VALNENEXFileTools.DirectoryExists(AGlobal_ParamObj.ADDINS_ArchivDir))
                    {
                        if (AMailItem != null)
                        {
                            try
                            {
                                i = 3;
                                // The recipient list receives To, CC and BCC, the resolved
                                // ReceivedByName, and each recipient's name and resolved address.
                                // AddMailAdr splits on ';' and adds raw and resolved upper-case
                                // forms, so one recipient can appear several times in different
                                // forms.
                                lMailAdr.Clear();
								AddMailAdr(AOutlookApp, AGlobal_ParamObj, lMailAdr, AMailItem.To);
								AddMailAdr(AOutlookApp, AGlobal_ParamObj, lMailAdr, AMailItem.CC);
								AddMailAdr(AOutlookApp, AGlobal_ParamObj, lMailAdr, AMailItem.BCC);

                                string lReceivedByAddress = CheckeMailAddress(AGlobal_ParamObj, AOutlookApp, AMailItem.ReceivedByName);
                                AddMailAdr(AOutlookApp, AGlobal_ParamObj, lMailAdr, lReceivedByAddress);
								if (AMailItem.Recipients != null)
								{
									for (int q = 0; q < AMailItem.Recipients.Count; q++)
									{
										i = 4;
										// Recipients is a 1-based COM collection, so q + 1 runs
										// from 1 to Count.
										AddMailAdr(AOutlookApp, AGlobal_ParamObj, lMailAdr, AMailItem.Recipients[q + 1].Name);
										AddMailAdr(AOutlookApp, AGlobal_ParamObj, lMailAdr, CheckeMailAddress(AGlobal_ParamObj, AOutlookApp, AMailItem.Recipients[q + 1].Address));
									}
								}
							}
                            catch (Exception ex)
                            {
                                AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivOutlookDocumentBackground", i, "Empfänger ermitteln - " + ex.ToString());
                            }

                            // Get Sender for this MAF ... 
                            try
                            {
                                i = 5;
                                lMAFMailAdr.Clear();
                                // Sender candidates: SenderName as it is, then, if it is not
                                // address-like, its resolved form, or failing that the resolved
                                // SenderEmailAddress. lMail_ABS ends as the last value tried, and
                                // that value goes into the export record.
                                lMail_ABS = AMailItem.SenderName;
                                i = 6;
								AddMailAdr(AOutlookApp, AGlobal_ParamObj, lMAFMailAdr, lMail_ABS);

								if (!CheckeMailSyntax(lMail_ABS))
                                {
									lMail_ABS = CheckeMailAddress(AGlobal_ParamObj, AOutlookApp, AMailItem.SenderName);
									if (CheckeMailSyntax(lMail_ABS))
									{
										i = 7;
										AddMailAdr(AOutlookApp, AGlobal_ParamObj, lMAFMailAdr, lMail_ABS);
									}
									else
									{
										i = 8;
										lMail_ABS = CheckeMailAddress(AGlobal_ParamObj, AOutlookApp, AMailItem.SenderEmailAddress);
										i = 9;
										AddMailAdr(AOutlookApp, AGlobal_ParamObj, lMAFMailAdr, lMail_ABS);
									}
                                }
                            }
                            catch (Exception ex)
                            {
                                AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivOutlookDocumentBackground", i, "Absender ermitteln - " + ex.ToString());
                            }

							// GetMailArchivParams returns true when a rule matched. When
							// isSenderDefined is true the status text names the To line, otherwise
							// the sender name. lOutputMessage describes the matched rule, and
							// lRuleResult says why nothing matched.
							if (AGlobal_ParamObj.GetMailArchivParams(lMAFMailAdr, lMailAdr, ref lArchivNo,
								ref lCompany, ref lCustomer, ref lCategory, ref lAdmin, ref lProject, ref isSenderDefined, ref lOutputMessage, ref lRuleResult))
							{
								i = 10;
								string lExceptMessage = "";
								// When the matched company and person ID equal the configured
								// special pair, the status notes a conflict with that standard
								// customer; otherwise only the rule text is appended. Both special
								// settings must be non-empty for the comparison to apply.
								if ((AGlobal_ParamObj.ADDINS_Mail_SpecialCompany != "") && (AGlobal_ParamObj.ADDINS_Mail_SpecialPersonenID != "") && (lCompany == AGlobal_ParamObj.ADDINS_Mail_SpecialCompany) && (lCustomer == AGlobal_ParamObj.ADDINS_Mail_SpecialPersonenID))
                                    lExceptMessage = " >> " + VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 130, '0', AGlobal_ParamObj.ADDINS_Language, "Standardkunde") + ": " + AGlobal_ParamObj.ADDINS_Mail_SpecialCompany + " - " + AGlobal_ParamObj.ADDINS_Mail_SpecialPersonenID + "; " + VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 131, '0', AGlobal_ParamObj.ADDINS_Language, "Konflikt bei") + " " + lOutputMessage;
								else
									lExceptMessage = "; " + lOutputMessage;

                                if (isSenderDefined)
                                {
                                    WriteMailUserProperty(AGlobal_ParamObj, AMailItem, VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 46, '0', AGlobal_ParamObj.ADDINS_Language, "OK (automatisch, an") + " " + AMailItem.To + lExceptMessage + ")", TBMDMailPropertyStatus.mpsNoStatus);
                                }
                                else
                                {
                                    WriteMailUserProperty(AGlobal_ParamObj, AMailItem, VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 47, '0', AGlobal_ParamObj.ADDINS_Language, "OK (automatisch, von") + " " + AMailItem.SenderName + lExceptMessage + ")", TBMDMailPropertyStatus.mpsNoStatus);
                                }

                                i = 11;
                                System.DateTime lAddInsDate = AMailItem.ReceivedTime;
                                lAddInsDate = GetValidDate(lAddInsDate);

                                i = 12;
                                lArchivFileName = AGlobal_ParamObj.GetNewArchivFileName();
                                i = 13;
								AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunctions.ArchivOutlookDocumentBackground - Before SaveAs", i, "FileName: " + lArchivFileName);
								try
								{
									// The .msg file is written with Outlook's SaveAs. A failure
									// sets an error status, shows a message and skips the export
									// record.
									AMailItem.SaveAs(lArchivFileName, Microsoft.Office.Interop.Outlook.OlSaveAsType.olMSG);
									i = 14;
								}
								catch (Exception ex)
								{
									retVal = false;
									WriteMailUserProperty(AGlobal_ParamObj, AMailItem, VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 48, '0', AGlobal_ParamObj.ADDINS_Language, "Fehler beim Schreiben der Maildatei (" + lArchivFileName + ")"), TBMDMailPropertyStatus.mpsErrorWriteMailFile);
									VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 84, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Mail automatisch archivieren"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 19, '0', AGlobal_ParamObj.ADDINS_Language, "Das Mail kann nicht als Mail-Datei gespeichert werden") + " ("
										+ lArchivFileName + ")." + VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 31, '0', AGlobal_ParamObj.ADDINS_Language, "Das Archivieren ist nicht möglich!") + "\r\nError: " + ex.ToString());
									AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivOutlookDocumentBackground", 0, "Internal Error: " + ex.ToString());
								}
								AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunctions.ArchivOutlookDocumentBackground - After SaveAs", i, retVal.ToString());
                                if (retVal)
                                {
                                    // An empty archive number from the rule falls back to
                                    // ADDINS_Mail_ArchivNummer before the record is written.
                                    if (lArchivNo.Trim() == "")
                                    {
										lArchivNo = AGlobal_ParamObj.ADDINS_Mail_ArchivNummer;
                                    }
                                    i = 15;
                                    // The .msg file's last-write time is set to the mail's
                                    // validated received time before the record refers to it.
                                    VALNENEX.Tools.VALNENEXFileTools.SetFileTime(lArchivFileName, lAddInsDate, VALNENEX.Tools.TBMDFileTimeKinds.btkLastWriteTime);
                                    i = 16;
									retVal = StartArchivExport(AGlobal_ParamObj, lArchivFileName, AMailKz, GetMailSubject(AMailItem.Subject), lMail_ABS, lAddInsDate, lArchivNo,
										lCompany, lCustomer, lCategory, lAdmin, lProject);
                                    i = 17;
                                    if (!retVal)
                                    {
                                        i = 18;
                                        WriteMailUserProperty(AGlobal_ParamObj, AMailItem, VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 48, '0', AGlobal_ParamObj.ADDINS_Language, "Fehler beim Schreiben der Schnittstellendatei (" + AGlobal_ParamObj.ADDINS_ExportFile + ")"), TBMDMailPropertyStatus.mpsErrorWriteExportFile);
                                        // A failed export write records mpsErrorWriteExportFile.
                                        // The result is false only when errors are to be shown.
                                        retVal = !AShowError;
                                    }
                                    i = 19;
                                }
                            }
                            else
                            {
                                // No archive: the status depends on lRuleResult. mrrRuleExcept
                                // records an exception rule and mrrNotFound records a missing
                                // account; any other result writes no status.
                                retVal = !AShowError;
                                if (lRuleResult == TBMDMailRuleResult.mrrRuleExcept)
                                {
                                    if (isSenderDefined)
                                    {
                                        WriteMailUserProperty(AGlobal_ParamObj, AMailItem, VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 105, '0', AGlobal_ParamObj.ADDINS_Language, "Nicht archiviert - Ausnahmeregel, (Von") + " " + AMailItem.To + " (" + lOutputMessage + "))", TBMDMailPropertyStatus.mpsNoArchiveExceptRuleTo);
                                        AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunctions.ArchivOutlookDocumentBackground: Ausnahme-Zuordnung gefunden! (Regel: " + lOutputMessage + " Von " + AMailItem.To + ")", i, "Ok");
                                    }
                                    else {
                                        WriteMailUserProperty(AGlobal_ParamObj, AMailItem, VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 105, '0', AGlobal_ParamObj.ADDINS_Language, "Nicht archiviert - Ausnahmeregel, (Von") + " " + AMailItem.SenderName + " (" + lOutputMessage + "))", TBMDMailPropertyStatus.mpsNoArchiveExceptRuleSender);
                                        AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunctions.ArchivOutlookDocumentBackground: Ausnahme-Zuordnung gefunden! (Regel: " + lOutputMessage + " Von " + AMailItem.SenderName + ")", i, "Ok");
                                    }
                                }
                                if (lRuleResult == TBMDMailRuleResult.mrrNotFound)
                                {
                                    // Without a sender name the current system user is named as
                                    // the sender in the status text.
                                    if (AMailItem.SenderName == null)
                                    {
                                        WriteMailUserProperty(AGlobal_ParamObj, AMailItem, VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 49, '0', AGlobal_ParamObj.ADDINS_Language, "Nicht archiviert (Von") + " " + VALNENEXBasicTools.GetCurrentSystemUser() + " " + VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 50, '0', AGlobal_ParamObj.ADDINS_Language, "an") + " " + AMailItem.To + ": " + VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 51, '0', AGlobal_ParamObj.ADDINS_Language, "Keine Account-Zuordnung gefunden!") + ")", TBMDMailPropertyStatus.mpsNoAccountDefineUser);
                                    }
                                    else
                                    {
                                        WriteMailUserProperty(AGlobal_ParamObj, AMailItem, VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 49, '0', AGlobal_ParamObj.ADDINS_Language, "Nicht archiviert (Von") + " " + AMailItem.SenderName + " " + VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 50, '0', AGlobal_ParamObj.ADDINS_Language, "an") + " " + AMailItem.To + ": " + VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 51, '0', AGlobal_ParamObj.ADDINS_Language, "Keine Account-Zuordnung gefunden!") + ")", TBMDMailPropertyStatus.mpsNoAccountDefineSender);
                                    }
                                    AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ArchivOutlookDocumentBackground", i, "Keine passende Account-zuordnung gefunden! (Von " + AMailItem.SenderName + " an " + AMailItem.To + ")");
                                }
                            }
                        }
                        else
                        {
                            if (AShowError)
                            {
                                VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 84, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Mail automatisch archivieren"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 21, '0', AGlobal_ParamObj.ADDINS_Language, "Kein aktives Mail gefunden!"));
                            }
                        }
                    }
                    else
                    {
                        if (AShowError)
                        {
                            VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 84, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Mail automatisch archivieren"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 22, '0', AGlobal_ParamObj.ADDINS_Language, "Fehler beim Lokalisieren des Archiv-Ordners!") + " (" + AGlobal_ParamObj.ADDINS_ArchivDir + ")");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                // Any unexpected error returns false whatever AShowError says.
                AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchivOutlookDocumentBackground", i, false, ex.ToString());
            }
			AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunctions.ArchivOutlookDocumentBackground", i, "End: " + retVal.ToString());
            return retVal;
		}

		// ------------------------------------------------------------------------
		public static void StartArchiveDialog(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._Application AOutlookApp, Microsoft.Office.Interop.Outlook._MailItem AMailItem, bool IsSendItem, bool AOpenFromMenue)
        {
            // Decides whether a mail needs the archive dialog. It takes the recipients of a sent
            // mail or the sender of a received one, splits them on ';', and, unless the dialog was
            // opened from the menu, filters them against domain exceptions and the white list. If
            // every remaining address is on the black list, the dialog is skipped and
            // OnCloseArchiveDialog is called with result 1, which archives. Otherwise the dialog
            // is shown with OnCloseArchiveDialog as its callback.
            try
            {
                AGlobal_ParamObj.ShowStepInfo("StartAddInFunction", 0, "Show Info: --------------------- Start-Dialog ---------------------");
                // Opening from the menu bypasses CheckPathForArchiveDialog; otherwise that check
                // must allow the dialog.
                if (AOpenFromMenue || AGlobal_ParamObj.CheckPathForArchiveDialog())
                {
                    // Starts true and stays true only while every address added to the dialog list
                    // is on the black list. A menu-opened run sets it false, so the dialog always
                    // appears then. For example, with one black-listed and one unknown address,
                    // true && true, then true && false gives false, and the dialog is shown.
                    bool isList = true;

                    VALNENEX.Tools.TBMDStringList mailAdrDlg = new VALNENEX.Tools.TBMDStringList();
                    mailAdrDlg.Delimiter = ';';
                    VALNENEX.Tools.TBMDStringList mailAdr = new VALNENEX.Tools.TBMDStringList();

                    AGlobal_ParamObj.LoadDialogParamater();
                    string mailAdrText = "";
                    bool mailIsSend = false;
                    // A mail counts as sent when the caller says so or when it lies under Outbox
                    // or Sent Items with Sent true. Only then are the recipients examined instead
                    // of the sender.
                    if (IsSendItem || IsMailInSentFolder(AGlobal_ParamObj, AOutlookApp, AMailItem))
                    {
                        mailAdrText = GetMailRecipients(AGlobal_ParamObj, AOutlookApp, AMailItem);
                        mailIsSend = true;
                    }
                    else
                    {
                        mailAdrText = GetMailSender(AGlobal_ParamObj, AOutlookApp, AMailItem);
                        mailIsSend = false;
                    }
					AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunctions.StartArchiveDialog", 0, "Archive-Dialog: Check MailaddressList: " + mailAdrText);
                    if (mailAdrText != "")
                    {
                        mailAdr.SetDelimitedTextEx(mailAdrText, ';');
                        for (int i = 0; i < mailAdr.Count(); i++)
                        {
                            mailAdrText = mailAdr[i].Trim();
                            if (mailAdrText != "")
                            {
                                if (AOpenFromMenue)
                                {
                                    isList = false;
                                    mailAdrDlg.Add(mailAdrText);
                                }
                                else if (!AGlobal_ParamObj.ExistsInExceptDomaen(mailAdrText))
                                {
                                    // An address on the white list is not offered. Its exclusion
                                    // is written as status mpsDialogList, but other addresses are
                                    // still checked, so a later address can overwrite that status
                                    // by being archived.
                                    if (!AGlobal_ParamObj.ExistsInWhiteList(mailAdrText))
                                    {
                                        isList = isList && AGlobal_ParamObj.ExistsInBlackList(mailAdrText);
                                        mailAdrDlg.Add(mailAdrText);
                                    }
                                    else
                                    {
                                        WriteMailUserProperty(AGlobal_ParamObj, AMailItem, VALNENEXBasicTools.LoadNLSStringEx(80061, 169, '0', AGlobal_ParamObj.ADDINS_Language, "Die Archivierung wurde nicht durchgeführt! (Dialog: Ausnahmeliste)"), TBMDMailPropertyStatus.mpsDialogList);
                                        AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunctions.StartArchiveDialog", 0, "Archive-Dialog: Die Archivierung wurde nicht durchgeführt! (Dialog: Ausnahmeliste) " + mailAdrText);
                                    }
                                }
                                else
                                {
                                    // Addresses in an excepted domain are excluded the same way,
                                    // with status mpsDialogExceptList.
                                    WriteMailUserProperty(AGlobal_ParamObj, AMailItem, VALNENEXBasicTools.LoadNLSStringEx(80061, 170, '0', AGlobal_ParamObj.ADDINS_Language, "Die Archivierung wurde nicht durchgeführt! (Dialog: Domänen-Ausnahme)"), TBMDMailPropertyStatus.mpsDialogExceptList);
                                    AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunctions.StartArchiveDialog", 0, "Archive-Dialog: Die Archivierung wurde nicht durchgeführt! (Dialog: Domänen-Ausnahme) " + mailAdrText);
                                }
                            }
                        }
                    }
                    else
                    {
						AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunctions.StartArchiveDialog", 0, "Archive-Dialog: GetMailRecipients = Space!");
                    }

                    // With no addresses left, nothing happens: no dialog and no archiving.
                    if (mailAdrDlg.Count() > 0)
                    {
                        if (isList)
                        {
                            OnCloseArchiveDialog(AGlobal_ParamObj, AOutlookApp, 1, AMailItem, IsSendItem);
                        }
                        else
                        {
                            AGlobal_ParamObj.ShowArchiveDialog(AOutlookApp, mailIsSend, mailAdrDlg, AMailItem, IsSendItem, OnCloseArchiveDialog);
                        }
                    }
                }
				AGlobal_ParamObj.ShowStepInfo("StartAddInFunction", 0, "Show Info: --------------------- Ende-Dialog ----------------------");
            }
			catch (Exception ex)
			{
				AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.StartArchiveDialog", 0, true, ex.ToString());
			}
		}

		/// <summary>
		/// Callback after the dialog or its automatic skip. Result 1 or 2 archives through
		/// ArchivOutlookDocument with AOnInspector true and an empty database name: a sent mail as
		/// ctMailArchiveSendDialog, which only marks it, and anything else as ctDefault. Any other
		/// result logs the cancellation. For a sent mail the subject is registered again with
		/// ADoArchive false; otherwise the status becomes mpsCancel.
		/// </summary>
		private static void OnCloseArchiveDialog(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._Application AOutlookApp, int AResult, Microsoft.Office.Interop.Outlook._MailItem AMailItem, bool AIsSendItem)
		{
			try 
			{
                if ((AResult == 1) || (AResult == 2))
                {
                    if (AIsSendItem)
                    {
                		ArchivOutlookDocument(AOutlookApp, AGlobal_ParamObj, true, AMailItem, TBMDCommandType.ctMailArchiveSendDialog, "");
                    }
                    else
                    {
                		ArchivOutlookDocument(AOutlookApp, AGlobal_ParamObj, true, AMailItem, TBMDCommandType.ctDefault, "");
					}
                }
                else
                {
					AGlobal_ParamObj.ShowStepInfo("CloseArchiveDialog", 0, "Der Dialog wurde vom Benutzer ohne zu archiviern beendet!");
                    if (AIsSendItem)
                    {
                        // Markierung Senden wieder wegnehmen ...
                        MarkSendMailItem(AOutlookApp, AGlobal_ParamObj, GetMailSubject(AMailItem.Subject), TBMDCommandType.ctMailArchiveSendDialog, "", false);
                    }
                    else
                    {
                        WriteMailUserProperty(AGlobal_ParamObj, AMailItem, VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 156, '0', AGlobal_ParamObj.ADDINS_Language, "Die Archivierung wurde nicht durchgeführt!"), TBMDMailPropertyStatus.mpsCancel);
                    }
				}
			}
			catch (Exception ex)
			{
				AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.OnCloseArchiveDialog", 0, true, ex.ToString());
			}
		}
        // -------------------------------------------------------------------
        private static string GetMailSender(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._Application AOutlookApp, Microsoft.Office.Interop.Outlook._MailItem AMailItem)
        {
            // Returns the first address-like value among SenderName, SenderEmailAddress, resolved
            // SenderName and resolved SenderEmailAddress. If none qualifies, the last resolved
            // value is returned anyway, which CheckeMailAddress makes the cleaned raw input. For
            // example, a SenderName of 'Sales Team' fails the syntax check and an SMTP
            // SenderEmailAddress is returned. Errors give an empty string.
            string retVal = "";
            int i = 1;
            try
            {
				retVal = TBMDAddInsParamObj.GetStringDef(AMailItem.SenderName, String.Empty);
				if (!CheckeMailSyntax(retVal))
				{
					retVal = TBMDAddInsParamObj.GetStringDef(AMailItem.SenderEmailAddress, String.Empty);
					i = 2;
					if (!CheckeMailSyntax(retVal))
					{
						retVal = CheckeMailAddress(AGlobal_ParamObj, AOutlookApp, AMailItem.SenderName);
						i = 3;
						if (!CheckeMailSyntax(retVal))
						{
							i = 4;
							retVal = CheckeMailAddress(AGlobal_ParamObj, AOutlookApp, AMailItem.SenderEmailAddress);
						}
					}
				}
                AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.GetMailSender", i, retVal);
            }
            catch (Exception ex)
            {
                retVal = "";
                AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.GetMailSender", i, false, ex.ToString());
            }
            return retVal;
        }
        // -------------------------------------------------------------------
        private static string GetMailRecipients(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._Application AOutlookApp, Microsoft.Office.Interop.Outlook._MailItem AMailItem)
        {
            // Prefers the ';'-joined list from GetAllMailRecipients. A non-empty list always
            // passes CheckeMailSyntax, because each entry already did and ';' is not rejected. So
            // the fallbacks run only when the list is empty: the resolved ReceivedByName, then the
            // first recipient's resolved name or address, else an empty string.
            string retVal = string.Empty;
            int i = 1;
            try
            {
                retVal = GetAllMailRecipients(AGlobal_ParamObj, AOutlookApp, AMailItem);
                if (!CheckeMailSyntax(retVal))
                {
                    i = 2;
                    retVal = CheckeMailAddress(AGlobal_ParamObj, AOutlookApp, AMailItem.ReceivedByName);
                    if (!CheckeMailSyntax(retVal))
                    {
                        i = 3;
                        if ((AMailItem.Recipients != null) && (AMailItem.Recipients.Count > 0))
                        {
                            i = 4;
                            retVal = CheckeMailAddress(AGlobal_ParamObj, AOutlookApp, AMailItem.Recipients[1].Name);
                            if (!CheckeMailSyntax(retVal))
                            {
                                i = 5;
                                retVal = CheckeMailAddress(AGlobal_ParamObj, AOutlookApp, AMailItem.Recipients[1].Address);
                                if (!CheckeMailSyntax(retVal))
                                {
                                    i = 6;
                                    retVal = String.Empty;
                                }
                            }
                        }
                    }
                }
                AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.GetMailRecipients", i, retVal);
            }
            catch (Exception ex)
            {
                retVal = string.Empty;
                AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.GetMailRecipients", i, false, ex.ToString());
            }
            return retVal;
        }
        // -------------------------------------------------------------------
        private static string GetAllMailRecipients(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._Application AOutlookApp, Microsoft.Office.Interop.Outlook._MailItem AMailItem)
        {
            // Joins with ';' every recipient whose resolved name, or failing that resolved
            // address, passes CheckeMailSyntax, and skips the rest. For example, an SMTP recipient
            // and an unresolvable 'Team' give only the SMTP address. An error anywhere discards
            // the whole list and returns an empty string.
            int i = 1;
            string retVal = string.Empty;
            try
            {
                if ((AMailItem.Recipients != null) && (AMailItem.Recipients.Count > 0))
                {
                    i = 2;
                    string lRecipient = string.Empty;
                    for (int j = 1; j <= AMailItem.Recipients.Count; j++)
                    {
                        i = 3;
                        lRecipient = CheckeMailAddress(AGlobal_ParamObj, AOutlookApp, AMailItem.Recipients[j].Name);
                        i = 4;
                        if (!CheckeMailSyntax(lRecipient))
                        {
                            i = 5;
                            lRecipient = CheckeMailAddress(AGlobal_ParamObj, AOutlookApp, AMailItem.Recipients[j].Address);
                            i = 6;
                            if (!CheckeMailSyntax(lRecipient))
                            {
                                i = 7;
                                lRecipient = String.Empty;
                            }
                        }
                        i = 8;
                        if (lRecipient != String.Empty)
                        {
                            i = 9;
                            if (retVal == String.Empty)
                            {
                                i = 10;
                                retVal = lRecipient;
                            }
                            else
                            {
                                i = 11;
                                retVal = retVal + ";" + lRecipient;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal = string.Empty;
                AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.GetAllMailRecipients", i, false, ex.ToString());
            }
            return retVal;
        }
        // ------------------------------------------------------------------------
        protected static void AddMailAdr(Microsoft.Office.Interop.Outlook._Application AOutlookApp, TBMDAddInsParamObj AGlobal_ParamObj, TBMDStringList AList, string AMailAddress)
		{
			// Splits AMailAddress on ';' and adds each trimmed entry in upper case, then its
			// resolved form if that is non-empty and not yet present. The raw entry is added
			// without a duplicate check. For example, 'Team' with no directory match resolves back
			// to 'Team', so only one 'TEAM' is added. Null input adds nothing, and errors are only
			// logged.
			if (AMailAddress != null)
			{
				string lAdress;
				int i = 1;
				try 
				{
					TBMDStringList lAdressList = new TBMDStringList();
					lAdressList.SetDelimitedTextEx(AMailAddress, ';');
					i = 2;
					for (int j = 0; j < lAdressList.Count(); j++)
					{
						i++;
						lAdress = lAdressList[j].Trim();
						if (lAdress != "")
						{
							i++;
							AList.Add(lAdress.ToUpper());
							lAdress = CheckeMailAddress(AGlobal_ParamObj, AOutlookApp, lAdress);
							i++;
							lAdress = lAdress.ToUpper().Trim();
							if (lAdress != "")
							{
								if (AList.IndexOf(lAdress) < 0)
									AList.Add(lAdress);
							}
						}
					}
					i = 9999;
				}
				catch (Exception ex)
				{
					AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.AddMailAdr", i, "Internal Error: " + ex.ToString());
				}
			}
		}
		// ------------------------------------------------------------------------


		public static bool StartArchivExport(TBMDAddInsParamObj AGlobal_ParamObj, string AFileName, TBMDMailKz AMailKz, string ATitel, string AMail_ABS, System.DateTime ADate, string AArchivNo, string ACompany, string ACustomer, string ACategory, string AAdmin, string AProject)
		{
			// Builds one export record: eleven fields from GetVALNENEXDocsString (each trimmed,
			// ';' replaced by ':', ending in ';'), then '$EOD$', then optional NAME=value$EOD$
			// pairs for non-empty values. The record goes to AppandFile for ADDINS_ExportFile
			// after the file's directory has been created. Returns false when AppandFile fails or
			// an exception occurs.
			bool isOk = true;
			String lAddInsText = "";
            string lDetailCompany = "";
            string lDetailNo = "";
			String lPath = "";
			AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunctions.StartArchivExport", 1, "Start");
            try
			{
				// Field order is archive number, customer, empty, category, file name, title,
				// three empties, mail marker and date. Archive number '12', customer 'K1' and
				// empty category start the record as '12;K1;;;'.
				lAddInsText += GetVALNENEXDocsString(AArchivNo.Trim());
				lAddInsText += GetVALNENEXDocsString(ACustomer.Trim());
				lAddInsText += GetVALNENEXDocsString("");
                lAddInsText += GetVALNENEXDocsString(ACategory.Trim());
				lAddInsText += GetVALNENEXDocsString(AFileName);
				lAddInsText += GetVALNENEXDocsString(ATitel);
				lAddInsText += GetVALNENEXDocsString("");
				lAddInsText += GetVALNENEXDocsString("");
                lAddInsText += GetVALNENEXDocsString("");
                lAddInsText += GetVALNENEXDocsString(AGlobal_ParamObj.GetMailKz(AMailKz));
                lAddInsText += GetVALNENEXDocsString(ADate.ToString("yyyyMMdd"));
                lAddInsText += "$EOD$";

                InsertSequenz(ref lAddInsText, "DOCSPERSFIRMENNR", ACompany);

				// DOK_DISPLAY_POSTKZ is '1' only for mkSendMail. It is always written, because
				// both values are non-empty.
				if (AMailKz == TBMDMailKz.mkSendMail)
					InsertSequenz(ref lAddInsText, "DOK_DISPLAY_POSTKZ", "1");
				else
					InsertSequenz(ref lAddInsText, "DOK_DISPLAY_POSTKZ", "0");

				InsertSequenz(ref lAddInsText, "DOK_EMAIL", AMail_ABS);
				InsertSequenz(ref lAddInsText, "SYSTEMUSER", VALNENEXBasicTools.GetCurrentSystemUser().ToUpper());

				// AProject and AAdmin use the form 'company,number'. A pair is written only when
				// both parts are non-empty; GetDetailValue resets both outputs on each call, so
				// the project result cannot leak into the admin keys.
				GetDetailValue(AProject, ref lDetailCompany, ref lDetailNo);
                if (lDetailCompany != "" && lDetailNo != "")
                {
                    InsertSequenz(ref lAddInsText, "DOK_PRO_FIRMENNR", lDetailCompany);
                    InsertSequenz(ref lAddInsText, "DOK_PRO_PROJEKTNR", lDetailNo);
                }

                GetDetailValue(AAdmin, ref lDetailCompany, ref lDetailNo);
                if (lDetailCompany != "" && lDetailNo != "")
                {
                    InsertSequenz(ref lAddInsText, "DOK_MIT_FIRMENNR", lDetailCompany);
                    InsertSequenz(ref lAddInsText, "DOK_MITARBEITERID", lDetailNo);
                }

				// Full timestamp as yyyyMMddHHmmss, in addition to the date-only field inside the
				// record.
				InsertSequenz(ref lAddInsText, "FORMATED_DATE", ADate.ToString("yyyyMMddHHmmss"));

                lPath = System.IO.Path.GetDirectoryName(AGlobal_ParamObj.ADDINS_ExportFile);
                if (VALNENEXFileTools.ForceDirectories(lPath))
                {
                    long lFilePos = 0;
                    AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunctions.StartArchivExport - BeforeAppandFile", 2, "ExportDatei: " + AGlobal_ParamObj.ADDINS_ExportFile + "  Parameter: " + lAddInsText);
                    // The directory was created or confirmed just before, so a false result here
                    // means the file itself could not be written. That is reported with the export
                    // file's path.
                    isOk = VALNENEXFileTools.AppandFile(AGlobal_ParamObj.ADDINS_ExportFile, lAddInsText, ref lFilePos, true, false);
                    AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunctions.StartArchivExport - AfterAppandFile", 2, isOk.ToString());
                    if (!isOk)
                    {
                        VALNENEXBasicTools.ShowVALNENEXMessage("StartArchivExport Schnittstellendatei", "Die Schnittstellendatei kann am angegeben Pfad nicht erstellt werden. Entweder ist die Datei gesperrt oder Sie haben keine Rechte zum Bearbeiten der Datei. (" + AGlobal_ParamObj.ADDINS_ExportFile + ")");
                    }
                }
                else
                {
                    VALNENEXBasicTools.ShowVALNENEXMessage("StartArchivExport Schnittstellendatei", "Die Schnittstellendatei kann am angegeben Pfad nicht erstellt werden. Das Verzeichnis konnte nicht angelegt werden! (" + lPath + ")");
                }
			}
			catch (Exception ex)
			{
				isOk = false;
				AGlobal_ParamObj.ShowErrorMessage("StartArchivExport Schnittstellendatei", "Die Schnittstellendatei kann am angegeben Pfad nicht erstellt werden. Entweder ist die Datei gesperrt oder Sie haben keine Rechte zum Bearbeiten der Datei. (" + AGlobal_ParamObj.ADDINS_ExportFile + ")", 3, true, ex.ToString());
			}
			AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunctions.StartArchivExport", 1, "End: " + isOk.ToString());
			return isOk;
		}
        // -----------------------------------------------------------------------------------------
        protected static string GetVALNENEXDocsString(string AString)
        {
            // Null becomes an empty field ';'. For example, ' a;b ' becomes 'a:b;', so a ';'
            // inside a value cannot break the record into extra fields.
            if (AString != null)
                return AString.Trim().Replace(";", ":") + ";";
            return ";";
        }
        // ----------------------------------------------------------------------------------------
        protected static void GetDetailValue(string AValue, ref string ACompany, ref string ANo)
        {
            // Splits 'company,number' at the first comma, so '12,345' gives company '12' and
            // number '345'. Without a comma, or with the comma at position 0, company stays empty
            // and the whole trimmed value becomes the number, which callers then skip because they
            // need both. A null AValue throws on Trim.
            int lPos = 0;
            AValue = AValue.Trim();
            ACompany = "";
            ANo = AValue;
            lPos = AValue.IndexOf(",");
            if (lPos > 0)
            {
                ACompany = AValue.Substring(0, lPos);
                ANo = AValue.Substring(lPos + 1);
            }
        }
        // ----------------------------------------------------------------------------------------
        protected static void InsertSequenz(ref string AString, string AParam, string AValue)
        {
            // Appends 'NAME=value$EOD$' only for a non-empty trimmed value, so empty settings
            // leave no key in the record at all.
            AValue = AValue.Trim();
            if (AValue != "")
            {
				AString += AParam + "=" + AValue + "$EOD$";
            }
        }

		// ------------------------------------------------------------------------
		// ------------------------------------------------------------------------
		//Word
		// ------------------------------------------------------------------------
		// ------------------------------------------------------------------------
        public static bool IsWordEmbedded(Microsoft.Office.Interop.Word._Application AWordApp)
        {
            // Word counts as embedded when its application window is invisible. If Visible cannot
            // be read, Word is not treated as embedded.
            try
            {
                return AWordApp.Visible == false;
            }
            catch
            {
                return false;
            }
        }
		/// <summary>
		/// Saves under AFileName with every other SaveAs argument Missing, so Word uses its
		/// defaults for format and options. A failure is shown with the file name and returns
		/// false.
		/// </summary>
		public static bool WordSaveAs(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Word._Document ADocument, string AFileName)
		{
			bool lRes = true;
			Object lFN = AFileName;
			Object lMissing = Missing.Value;
			try
			{
				ADocument.SaveAs(ref lFN, ref lMissing, ref lMissing, ref lMissing,
					ref lMissing, ref lMissing, ref lMissing, ref lMissing,
					ref lMissing, ref lMissing, ref lMissing, ref lMissing,
					ref lMissing, ref lMissing, ref lMissing, ref lMissing);
			}
			catch (Exception ex)
			{
				lRes = false;
				AGlobal_ParamObj.ShowErrorMessage("WordAddIn WordSaveAs", "Das Word-Dokument konnte nicht gespeichert werden (" + AFileName + ")! Das Archivieren ist nicht möglich!", 0, true, ex.ToString());
			}
			return lRes;
		}
		// ------------------------------------------------------------------------
		//Excel
		// ------------------------------------------------------------------------
		// ------------------------------------------------------------------------
        public static bool IsExcelWorkBookSaved(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Excel._Application AExcelApp, Microsoft.Office.Interop.Excel._Workbook AWorkBook)
        {
            // Reads the workbook's Saved flag. A read error counts as not saved, which makes the
            // callers save again or refuse to archive.
            bool lRes = true;
            try
            {
				lRes = AWorkBook.Saved;
            }
            catch (Exception ex)
            {
                lRes = false;
				AGlobal_ParamObj.ShowErrorMessage("ExcelAddIn", "Error in BMDCSAddInsFunction.IsExcelWorkBookSaved", 0, false, ex.ToString());
            }
            return lRes;
        }
		// ------------------------------------------------------------------------
        public static void SetExcelWorkBookSaved(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Excel._Application AExcelApp, Microsoft.Office.Interop.Excel._Workbook AWorkBook, bool AValue)
        {
            // Writes the Saved flag. Clearing it marks the workbook as changed, and setting it
            // marks it as unchanged. Errors are logged and not passed on.
            try
            {
				AWorkBook.Saved = AValue;
            }
            catch (Exception ex)
            {
                AGlobal_ParamObj.ShowErrorMessage("ExcelAddIn", "Error in BMDCSAddInsFunction.SetExcelWorkBookSaved", 0, false, ex.ToString());
            }
        }
		// ------------------------------------------------------------------------
        public static bool ExcelWorkBookSave(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Excel._Application AExcelApp, Microsoft.Office.Interop.Excel._Workbook AWorkBook)
        {
            // Saves in place and returns false on an exception. The Excel path does not use the
            // result; it judges success by Saved and the file age instead.
            bool lRes = true;
            try
            {
				AWorkBook.Save();
            }
            catch (Exception ex)
            {
                lRes = false;
				AGlobal_ParamObj.ShowErrorMessage("ExcelAddIn", "Error in BMDCSAddInsFunction.ExcelWorkBookSave", 0, false, ex.ToString());
            }
            return lRes;
        }
        // ------------------------------------------------------------------------ 
		public static bool ExcelSaveAs(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Excel._Application AExcelApp, Microsoft.Office.Interop.Excel._Workbook AWorkBook, string AFileName)
		{
			// AccessMode sits in the seventh SaveAs position and is set to xlExclusive; everything
			// else, including the file format, is Missing. A failure is shown with the file name
			// and returns false.
			bool lRes = true;
			try
			{
				Object lFN = AFileName;
				Object lMissing = Missing.Value;
				Microsoft.Office.Interop.Excel.XlSaveAsAccessMode lAccessMode = Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlExclusive;
				AWorkBook.SaveAs(lFN, lMissing, lMissing, lMissing, lMissing, lMissing,
					lAccessMode, lMissing, lMissing, lMissing, lMissing, lMissing);
			}
			catch (Exception ex)
			{
				lRes = false;
				AGlobal_ParamObj.ShowErrorMessage("ExcelAddIn ExcelSaveAs", "Das Excel-Dokument konnte nicht gespeichert werden (" + AFileName + ")! Das Archivieren ist nicht möglich!", 0, true, ex.ToString());
			}
			return lRes;
		}
		// -----------------------------------------------------------------------
		//PowerPoint 
		// -----------------------------------------------------------------------
		// -----------------------------------------------------------------------
		public static bool PowerPointSaveAs(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.PowerPoint._Presentation APresentation, string AFileName)
		{
			// ppSaveAsDefault lets PowerPoint choose its default format. msoTrue as the third
			// SaveAs argument embeds TrueType fonts.
			bool lRes = true;
			try
			{
				APresentation.SaveAs(AFileName, Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTrue);
			}
			catch (Exception ex)
			{
				lRes = false;
				AGlobal_ParamObj.ShowErrorMessage("PowerPointAddIn PowerPointSaveAs", "Das PowerPoint-Dokument konnte nicht gespeichert werden (" + AFileName + ")! Das Archivieren ist nicht möglich!", 0, true, ex.ToString());
			}
			return lRes;
		}

		// -----------------------------------------------------------------------
		// Allgemein
		// -----------------------------------------------------------------------
		// -----------------------------------------------------------------------
		// -----------------------------------------------------------------------
		public static bool IsApplicationDisabled(TBMDAddInsParamObj AGlobal_ParamObj, AddinExpress.MSO.ADXOfficeHostApp AAppType, ref string ACaption, ref string AText)
		{
			// Returns the disabled flag and the caption for the given host. AText always receives
			// the 'disabled' text. A host other than Word, Excel, Outlook or PowerPoint returns
			// false with an empty caption.
			bool lRes = false;
			ACaption = "";
            AText = VALNENEXBasicTools.LoadNLSStringEx(80061, 69, '0', AGlobal_ParamObj.ADDINS_Language, "Diese Funktion wurde in den Tools-Paramtern für ComAddIns deaktiviert!");
			if (AAppType == AddinExpress.MSO.ADXOfficeHostApp.ohaWord)
			{
				lRes = AGlobal_ParamObj.ADDINS_Word_Disabled;
                ACaption = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 34, '0', AGlobal_ParamObj.ADDINS_Language, "Word-Dokument archivieren");
			}
			if (AAppType == AddinExpress.MSO.ADXOfficeHostApp.ohaExcel)
			{
				lRes = AGlobal_ParamObj.ADDINS_Excel_Disabled;
                ACaption = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 39, '0', AGlobal_ParamObj.ADDINS_Language, "Excel-Worksheet archivieren");
			}
			if (AAppType == AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook)
			{
				lRes = AGlobal_ParamObj.ADDINS_OutLook_Disabled;
                ACaption = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 5, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Mail archivieren");
			}
			if (AAppType == AddinExpress.MSO.ADXOfficeHostApp.ohaPowerPoint)
			{
				lRes = AGlobal_ParamObj.ADDINS_PowerPoint_Disabled;
                ACaption = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 44, '0', AGlobal_ParamObj.ADDINS_Language, "PowerPoint-Präsentation archivieren");
			}
			return lRes;
		}
        // ------------------------------------------------------------------------
        public static string GenerateSendToFIBUData(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._MailItem AMailItem)
        {
            // Prepares a folder of importable attachments named after the mail's EntryID under the
            // temp path and returns one file path inside it. If the folder exists, its first file
            // is returned without extracting; an empty existing folder asks whether to import
            // again. Only .ZIP, .PDF, .XML, .TIF and .TIFF attachments are used, and ZIP files are
            // unpacked into the folder. The result is the first file written, or an empty string.
            int i = 1;
            string lAttachmentDirectory = "";
            try
            {
                // Temp-Verzeichnis auslesen ...    Tools\TEMP\BMDNTCS\BMDSCAN\[Outlook.MAIL]
                string lMailID = AMailItem.EntryID;
                string lLoadDirectory = System.IO.Path.Combine(VALNENEX.Tools.VALNENEXBasicTools.GetTempPath(), "BMDNTCS");
                lLoadDirectory = System.IO.Path.Combine(lLoadDirectory, "BMDSCAN");
                lLoadDirectory = System.IO.Path.Combine(lLoadDirectory, lMailID);

                bool lCanExtractFiles = true;
                // An existing folder means the mail was prepared before. Its first file is reused,
                // and extraction happens only if the folder is empty and the user agrees.
                if (VALNENEXFileTools.DirectoryExists(lLoadDirectory))
                {
                    i = 2;
                    lCanExtractFiles = false;
                    lAttachmentDirectory = lLoadDirectory;
                    string[] lFileList = System.IO.Directory.GetFiles(lLoadDirectory);
                    if (lFileList.Length > 0)
                    {
                        i = 3;
                        lAttachmentDirectory = lFileList[0];
                    }
                    else
                    {
                        i = 4;
                        lAttachmentDirectory = "";
                        lCanExtractFiles = VALNENEXBasicTools.ShowVALNENEXYesNoMessage(VALNENEXBasicTools.LoadNLSStringEx(80061, 157, '0', AGlobal_ParamObj.ADDINS_Language, "An FIBU senden"), VALNENEXBasicTools.LoadNLSStringEx(80061, 166, '0', AGlobal_ParamObj.ADDINS_Language, "Es wurden bereits alle Dokumente des Mails verarbeitet! Wollen Sie die Anhänge trotzdem neu importieren?"));
                    }
                }

                i = 5;
                if (lCanExtractFiles)
                {
                    i = 6;
                    if (VALNENEXFileTools.ForceDirectories(lLoadDirectory))
                    {
                        i = 7;
                        // Alle Attachments auschecken
                        for (int j = 0; j < AMailItem.Attachments.Count; j++)
                        {
                            i = 8;
                            Microsoft.Office.Interop.Outlook.Attachment lAttachment = AMailItem.Attachments[j + 1];
                            // The extension is upper-cased, so '.pdf' and '.PDF' match alike.
                            // Other attachment types are ignored.
                            string lAttachmentExtension = System.IO.Path.GetExtension(lAttachment.FileName).ToUpper();

                            if (lAttachmentExtension == ".ZIP" || lAttachmentExtension == ".PDF" ||
                                lAttachmentExtension == ".XML" ||
                                lAttachmentExtension == ".TIF" ||
                                lAttachmentExtension == ".TIFF")
                            {
                                i = 9;

                                // Save Attachments
                                if (lAttachmentExtension == ".ZIP")
                                {
                                    i = 10;
                                    // A ZIP is first saved to a temp file, unpacked into the
                                    // folder and then deleted. An unzip failure only shows its
                                    // text; the first unpacked file, if any, still becomes the
                                    // result.
                                    string lAttachmentTempFile = AGlobal_ParamObj.SaveAttachmentToTemp(lAttachment, true);
                                    string lExceptionText = "";
                                    string lFirstFile = "";
                                    VALNENEX.Tools.BMDZIP lZIP = new VALNENEX.Tools.BMDZIP();
                                    if (!lZIP.UnZipFileToPath(lAttachmentTempFile, lLoadDirectory, ref lFirstFile, ref lExceptionText))
                                    {
                                        VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 157, '0', AGlobal_ParamObj.ADDINS_Language, "An FIBU senden"), lExceptionText);
                                    }
                                    if (lAttachmentDirectory == "")
                                        lAttachmentDirectory = lFirstFile;
                                    VALNENEX.Tools.VALNENEXFileTools.DeleteFile(lAttachmentTempFile);
                                }
                                else
                                {
                                    i = 11;
                                    // Only the first saved file becomes the result; later
                                    // attachments are still saved into the same folder for the
                                    // scan.
                                    if (lAttachmentDirectory == "")
                                    {
                                        i = 12;
                                        lAttachmentDirectory = System.IO.Path.Combine(lLoadDirectory, lAttachment.FileName);
                                        lAttachment.SaveAsFile(lAttachmentDirectory);
                                    }
                                    else
                                    {
                                        i = 13;
                                        lAttachment.SaveAsFile(System.IO.Path.Combine(lLoadDirectory, lAttachment.FileName));
                                    }
                                }
                            }
                        }

                        // An empty result after the loop means no attachment qualified, and the
                        // user is told so.
                        if (lAttachmentDirectory == "")
                        {
                            i = 14;
                            VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 157, '0', AGlobal_ParamObj.ADDINS_Language, "An FIBU senden"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 159, '0', AGlobal_ParamObj.ADDINS_Language, "Das Mail beinhaltet keine Anhänge für den FIBU-Import!"));
                        }
                    }
                    else
                    {
                        i = 15;
                        VALNENEX.Tools.VALNENEXBasicTools.ShowVALNENEXMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 157, '0', AGlobal_ParamObj.ADDINS_Language, "An FIBU senden"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 161, '0', AGlobal_ParamObj.ADDINS_Language, "Das Verzeichnis konnte nicht angelegt werden!") + " (" + lLoadDirectory + ")");
                    }
                }
            }
            catch (Exception ex)
            {
                AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn", "Error in BMDCSAddInsFunction.GenerateSendToFIBUData", i, true, ex.ToString());
            }
            return lAttachmentDirectory;
        }
        // ------------------------------------------------------------------------
        public static DateTime GetValidDate(DateTime ADate)
        {
            // Accepts only dates strictly within 100 years of now and returns the current time
            // otherwise. DateTime.MinValue, for example, lies far more than 100 years back and
            // becomes DateTime.Now.
            DateTime retVal = ADate;
            if ((retVal.CompareTo(System.DateTime.Now.AddYears(-100)) <= 0) || (retVal.CompareTo(System.DateTime.Now.AddYears(100)) >= 0))
            {
                retVal = System.DateTime.Now;
            }
            return retVal;
        }
        // ------------------------------------------------------------------------
        public static string GetArchiveDateFormatString(DateTime ADate)
        {
            // Formats a validated date as year, month and day, then '_', then hour, minute and
            // second separated by ':'. Each part goes through IntToStrLen with its width, 4 for
            // the year and 2 for the others, so month 3 should appear as '03'.
            DateTime lDate = GetValidDate(ADate);
            return TBMDAddInsParamObj.IntToStrLen(lDate.Year.ToString(), 4) + TBMDAddInsParamObj.IntToStrLen(lDate.Month.ToString(), 2) + TBMDAddInsParamObj.IntToStrLen(lDate.Day.ToString(), 2) + "_"
                + TBMDAddInsParamObj.IntToStrLen(lDate.Hour.ToString(), 2) + ":" + TBMDAddInsParamObj.IntToStrLen(lDate.Minute.ToString(), 2) + ":" + TBMDAddInsParamObj.IntToStrLen(lDate.Second.ToString(), 2);
        }
		// ------------------------------------------------------------------------
        public static bool StartArchiv(TBMDAddInsParamObj AGlobal_ParamObj, string ADB, string AMCS, string AFileName, TBMDMailKz AMailKz, string ATitel, string AKlientenNr, string AMail_ABS, string AMail_EMP, string AMail_SEND, System.DateTime ADate, string AParamFile, bool AFromComAddIn)
        {
			// Convenience overload: block index 0 (plain keys), no attachment flag and no rule
			// data. Used by the Word, Excel and PowerPoint paths.
			return BMDCSAddInsFunction.StartArchiv(AGlobal_ParamObj, ADB, AMCS, AFileName, AMailKz, ATitel, AKlientenNr, AMail_ABS, AMail_EMP, AMail_SEND, ADate, AParamFile, AFromComAddIn, 0, false,
				"", "", "", "", "", "");
        }
		// ------------------------------------------------------------------------
		public static bool StartArchiv(TBMDAddInsParamObj AGlobal_ParamObj, string ADB, string AMCS, string AFileName, TBMDMailKz AMailKz, string ATitel, string AKlientenNr, string AMail_ABS, string AMail_EMP, string AMail_SEND, System.DateTime ADate, string AParamFile, bool AFromComAddIn,
            int AIndexNo, bool AHasAttachment, string AArchivNo, string ACompany, string ACustomer, string ACategory, string AAdmin, string AProject)
        {
			// Builds a fresh list for one file and dispatches it at once. Unlike the Outlook batch
			// path, each call makes its own ExecuteNTCSFunction call. Returns false if building
			// fails or the dispatch fails.
			bool retVal = false;
			VALNENEX.Tools.TBMDStringList lParamList = new VALNENEX.Tools.TBMDStringList();
			if(GenerateArchivParam(AGlobal_ParamObj, lParamList, ADB, AMCS, AFileName, AMailKz,  ATitel, AKlientenNr, AMail_ABS, AMail_EMP,  AMail_SEND,  ADate, AParamFile, 
				AFromComAddIn, AIndexNo, AHasAttachment,
                AArchivNo, ACompany, ACustomer, ACategory, AAdmin, AProject))
			{
				retVal = ExecuteNTCSFunction(AGlobal_ParamObj, lParamList, ADB, AMCS);
			}
			return retVal;
        }
		// -------------------------------------------------------------------
		// -------------------------------------------------------------------
		public static string GetParam(string AParam, int AIndex)
		{
			// The index is appended only when positive: 'D' with index 0 gives 'D=', and with
			// index 2 gives 'D_2='. A negative index behaves like 0.
			if (AIndex > 0)
				return AParam + "_" + AIndex.ToString() +"=";
			else
				return AParam +"=";
		}
		// -------------------------------------------------------------------
        public static bool GenerateArchivParam(TBMDAddInsParamObj AGlobal_ParamObj, VALNENEX.Tools.TBMDStringList AParamList, string ADB, string AMCS, string AFileName, TBMDMailKz AMailKz, string ATitel, string AKlientenNr, string AMail_ABS, string AMail_EMP, string AMail_SEND, System.DateTime ADate, string AParamFile, bool AFromComAddIn,
            int AIndexNo, bool AHasAttachment,
            string AArchivNo, string ACompany, string ACustomer, string ACategory, string AAdmin, string AProject)
		{
			// Appends one archive block to AParamList with every key suffixed through GetParam.
			// FUNC, D, Z, C, A and NOT_MODAL are always written; the other keys only for non-empty
			// or enabled values. It waits ADDINS_Wait ms first. Returns false only on an
			// exception, after which part of the block may already be in the list.
			int i = 1;
			bool retVal = true;
			try
			{
				AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartArchiv", i, "Start StartArchiv");
				// The wait is repeated for every block. With ADDINS_Wait at 500 ms, a batch of
				// three mails waits 1.5 seconds in total.
				if (AGlobal_ParamObj.ADDINS_Wait > 0)
				{
					i = 2;
					AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartArchiv", i, "Global_ParamObj.ADDINS_Wait: " + AGlobal_ParamObj.ADDINS_Wait.ToString() + " msec");
					VALNENEX.Tools.VALNENEXBasicTools.VALNENEXSleep(AGlobal_ParamObj.ADDINS_Wait);
				}

                // Auftrag erstellen ...
                i = 3;
				AParamList.Add(GetParam("FUNC", AIndexNo) + AMCS);
				// Unicode characters only cause a log entry. GetASCIIString produces the value
				// that is actually sent for D and C.
				if (VALNENEXBasicTools.ContainsUnicodeCharacter(AFileName))
				{
					AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartArchiv", i, "Unicode Zeichen im FileName: " + AFileName);
				}
				AParamList.Add(GetParam("D", AIndexNo) + VALNENEXBasicTools.GetASCIIString(AFileName));
				AParamList.Add(GetParam("Z", AIndexNo) + AGlobal_ParamObj.GetMailKz(AMailKz));
				if (VALNENEXBasicTools.ContainsUnicodeCharacter(ATitel))
				{
					AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartArchiv", i, "Unicode Zeichen im Titel: " + ATitel);
				}
				AParamList.Add(GetParam("C", AIndexNo) + VALNENEXBasicTools.GetASCIIString(ATitel));
				// A uses GetArchiveDateFormatString, so an out-of-range date is archived with the
				// current time.
				AParamList.Add(GetParam("A", AIndexNo) + GetArchiveDateFormatString(ADate));

				// E is written only when ADDINS_Company parses to a positive integer; '0' or 'abc'
				// both give 0 and no E key.
				if (VALNENEXBasicTools.StrToInt32Def(AGlobal_ParamObj.ADDINS_Company, 0) > 0)
				{
					AParamList.Add(GetParam("E", AIndexNo) + AGlobal_ParamObj.ADDINS_Company);
				}
                // F priority: the explicit archive number from a rule, then ADDINS_ArchiveNumber
                // if it is a positive integer, then a non-empty ADDINS_Firma. If none applies, no
                // F key is written.
                if (AArchivNo != "")
                {
                    AParamList.Add(GetParam("F", AIndexNo) + AArchivNo);
                }
                else if (VALNENEXBasicTools.StrToInt32Def(AGlobal_ParamObj.ADDINS_ArchiveNumber, 0) > 0)
                {
                    AParamList.Add(GetParam("F", AIndexNo) + AGlobal_ParamObj.ADDINS_ArchiveNumber);
                }
                else if (AGlobal_ParamObj.ADDINS_Firma != "")
				{
					AParamList.Add(GetParam("F", AIndexNo) + AGlobal_ParamObj.ADDINS_Firma);
				}
				if (AMail_ABS != "")
				{
					AParamList.Add(GetParam("MAIL_ABS", AIndexNo) + AMail_ABS);
				}
				if (AMail_EMP != "")
				{
					AParamList.Add(GetParam("MAIL_EMP", AIndexNo) + AMail_EMP);
				}
				if (AMail_SEND != "")
				{
					AParamList.Add(GetParam("MAIL_SEND", AIndexNo) + AMail_SEND);
				}
				// NOT_MODAL=1 is written in every block.
				AParamList.Add(GetParam("NOT_MODAL", AIndexNo) + "1");
				if (AParamFile != "")
				{
					// The response file key uses CONST_ADDINS_MAIL_RESPONSE_FILE, so with index 1
					// it appears as MAIL_RESPONSE_FILE_1.
					AParamList.Add(GetParam(CONST_ADDINS_MAIL_RESPONSE_FILE, AIndexNo) + AParamFile);
				}
				if (AFromComAddIn)
				{
					AParamList.Add(GetParam("ADDINS", AIndexNo) + "1");
				}
				if (AHasAttachment)
				{
					AParamList.Add(GetParam("ATTACHMENT", AIndexNo) + "1");
				}
                // PF and PID are written together only when both company and customer are known.
                if (ACompany != "" && ACustomer != "")
                {
                    AParamList.Add(GetParam("PF", AIndexNo) + ACompany);
                    AParamList.Add(GetParam("PID", AIndexNo) + ACustomer);
                }
                if (AKlientenNr != "")
                {
                    AParamList.Add(GetParam("K", AIndexNo) + AKlientenNr);
                }
                if (ACategory != "")
                {
                    AParamList.Add(GetParam("T", AIndexNo) + ACategory);
                }

                string lDetailCompany = "";
                string lDetailNo = "";
                // Admin and project are split into company and number by GetDetailValue. Each pair
                // is written only when both parts are non-empty, as MF/MID and P/PROF.
                if (AAdmin != "")
                {
                    GetDetailValue(AAdmin, ref lDetailCompany, ref lDetailNo);
                    if (lDetailCompany != "" && lDetailNo != "")
                    {
                        AParamList.Add(GetParam("MF", AIndexNo) + lDetailCompany);
                        AParamList.Add(GetParam("MID", AIndexNo) + lDetailNo);
                    }
                }
                if (AProject != "")
                {
                    GetDetailValue(AProject, ref lDetailCompany, ref lDetailNo);
                    if (lDetailCompany != "" && lDetailNo != "")
                    {
                        AParamList.Add(GetParam("P", AIndexNo) + lDetailCompany);
                        AParamList.Add(GetParam("PROF", AIndexNo) + lDetailNo);
                    }
                }

				i = 4;
				AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartArchiv", i, "Parameterliste Ok!");
				retVal = true;
			}
			catch (Exception ex)
			{
				retVal = false;
				AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn", "Error in BMDCSAddInsFunction.StartArchiv", i, true, ex.ToString());
			}

			AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartArchiv", i, "End StartArchiv: " + retVal.ToString());
			return retVal;
		}
		// ------------------------------------------------------------------------
		public static bool StartTask(TBMDAddInsParamObj AGlobal_ParamObj, string ADB, string AFileName, string ATitel, string AText, string AMCS)
		{
			// Writes AText as the single line of AFileName, then sends FUNC, D (that file), C (the
			// title), E and F as in GenerateArchivParam (but without a rule archive number), and K
			// from ADDINS_Kategorie; GenerateArchivParam uses K for the client number instead. If
			// the text file cannot be saved, nothing is sent and false is returned.
			VALNENEX.Tools.TBMDStringList lParamList;
			int i = 1;
			bool retVal = true;
			try
			{
				AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartTask", i, "Start StartTask" + AMCS);
				if (AGlobal_ParamObj.ADDINS_Wait > 0)
				{
					i = 2;
					AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartTask", i, "Global_ParamObj.ADDINS_Wait: " + AGlobal_ParamObj.ADDINS_Wait.ToString() + "msec");
					VALNENEX.Tools.VALNENEXBasicTools.VALNENEXSleep(AGlobal_ParamObj.ADDINS_Wait);
				}

                // Auftrag erstellen ...
                i = 3;
                lParamList = new VALNENEX.Tools.TBMDStringList();
                lParamList.Clear();

                // Text schreiben ...
                lParamList.Add(AText);
                try
                {
                    lParamList.SaveToFile(AFileName);
                }
                catch (Exception ex)
                {
                    retVal = false;
                    AGlobal_ParamObj.ShowErrorMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 10, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Aufgabe"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 11, '0', AGlobal_ParamObj.ADDINS_Language, "Der Mailtext konnte nicht gespeichert werden") + " (" + AFileName + ")!", i, true, ex.ToString());
                }

                if (retVal)
                {
                    lParamList.Clear();
                    i = 4;
					// The same list object is reused: it was cleared after writing the text file,
					// so only parameters are sent.
					lParamList.Add("FUNC=" + AMCS);


                    lParamList.Add("D=" + AFileName);
                    lParamList.Add("C=" + ATitel);
				
					if (VALNENEXBasicTools.StrToInt32Def(AGlobal_ParamObj.ADDINS_Company, 0) > 0)
					{
						lParamList.Add("E=" + AGlobal_ParamObj.ADDINS_Company);
                    }
                    if (VALNENEXBasicTools.StrToInt32Def(AGlobal_ParamObj.ADDINS_ArchiveNumber, 0) > 0)
                    {
                        lParamList.Add("F=" + AGlobal_ParamObj.ADDINS_ArchiveNumber);
                    }
                    else if (AGlobal_ParamObj.ADDINS_Firma != "")
					{
						lParamList.Add("F=" + AGlobal_ParamObj.ADDINS_Firma);
					}

                    if (AGlobal_ParamObj.ADDINS_Kategorie != "")
					{
                        lParamList.Add("K=" + AGlobal_ParamObj.ADDINS_Kategorie);
					}

                    i = 5;
                    AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartTask", i, "Parameterliste Ok!");
                    retVal = ExecuteNTCSFunction(AGlobal_ParamObj, lParamList, ADB, AMCS);
                }
            }
			catch (Exception ex)
			{
				retVal = false;
				AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.StartTask", i, true, ex.ToString());
			}
			return retVal;
		}
        // ------------------------------------------------------------------------
        public static bool StartVALNENEXScan(TBMDAddInsParamObj AGlobal_ParamObj, string ADB, string AFileName, string AMCS)
        {
            // Sends the file name with the fixed values LOADASWORKINGCOPY=0, FILINGTYPE=6 and
            // ADDINS=1, after the optional ADDINS_Wait pause.
            VALNENEX.Tools.TBMDStringList lParamList;
            int i = 1;
            bool retVal = true;
            try
            {
                AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartVALNENEXScan", i, "Start StartVALNENEXScan" + AMCS);
                if (AGlobal_ParamObj.ADDINS_Wait > 0)
                {
                    i = 2;
                    AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartVALNENEXScan", i, "Global_ParamObj.ADDINS_Wait: " + AGlobal_ParamObj.ADDINS_Wait.ToString() + "msec");
                    VALNENEX.Tools.VALNENEXBasicTools.VALNENEXSleep(AGlobal_ParamObj.ADDINS_Wait);
                }

                // Auftrag erstellen ...
                i = 3;
                lParamList = new VALNENEX.Tools.TBMDStringList();
                lParamList.Clear();

                i = 4;
                lParamList.Add("FUNC=" + AMCS);
                lParamList.Add("FILE_NAME=" + AFileName);
                lParamList.Add("LOADASWORKINGCOPY=0");
                lParamList.Add("FILINGTYPE=6");
                lParamList.Add("ADDINS=1");
                
                i = 5;
				AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartVALNENEXScan", i, "Parameterliste Ok!");
                retVal = ExecuteNTCSFunction(AGlobal_ParamObj, lParamList, ADB, AMCS);
                
            }
            catch (Exception ex)
            {
                retVal = false;
                AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.StartVALNENEXScan", i, true, ex.ToString());
            }
            return retVal;
        }
        // ------------------------------------------------------------------------
        public static bool StartNewEinsatz(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._MailItem AMailItem, string ADB, string AMCS)
        {
            // Saves the mail as RTF in the temp path and sends FUNC, the fixed ACTION and
            // APA_AP_TYP values, the subject as PCK_AG_BEZ (or 'Neuer Einsatz' when it is null)
            // and the RTF path in STP_TEXT and STP_FILENAME. If the RTF save fails the list is
            // still built, but nothing is sent and false is returned.
            VALNENEX.Tools.TBMDStringList lParamList;
            int i = 1;
            bool retVal = true;
            try
            {
				AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartNewEinsatz", i, "Start StartNewEinsatz " + AMCS);
                string lSubject = "Neuer Einsatz";
                if (AMailItem.Subject != null)
                {
                	lSubject = AMailItem.Subject;
                }
                string lText = "Einsatz Text";
                if (AMailItem.Body != null)
                {
                	lText = AMailItem.Body;
                }
                if (AMailItem.SenderName != null)
                {
                	lText = "Absender: " + AMailItem.SenderName + "\r\n\r\n" + lText;
                }

                if (AGlobal_ParamObj.ADDINS_Wait > 0)
                {
                    i = 2;
                    AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartNewEinsatz", i, "Global_ParamObj.ADDINS_Wait: " + AGlobal_ParamObj.ADDINS_Wait.ToString() + "msec");
                    VALNENEX.Tools.VALNENEXBasicTools.VALNENEXSleep(AGlobal_ParamObj.ADDINS_Wait);
                }

                string lMailFile = VALNENEX.Tools.VALNENEXBasicTools.GetTempPath() + VALNENEX.Tools.VALNENEXBasicTools.GetBMDGUID() + ".rtf";
                i = 3;
                try
                {
                    AMailItem.SaveAs(lMailFile, Microsoft.Office.Interop.Outlook.OlSaveAsType.olRTF);
                }
                catch (Exception ex)
                {
                    retVal = false;
                    AGlobal_ParamObj.ShowErrorMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 135, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Einsatz"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 11, '0', AGlobal_ParamObj.ADDINS_Language, "Der Mailtext konnte nicht gespeichert werden") + " (" + lMailFile + ")!", i, true, ex.ToString());
                }

                i = 4;
                lParamList = new VALNENEX.Tools.TBMDStringList();
                lParamList.Clear();

                i = 4;
                lParamList.Add("FUNC=" + AMCS);
                lParamList.Add("ACTION=NewAndClose_MitMa");
                lParamList.Add("APA_AP_TYP=14");
                lParamList.Add("STP_TEXT=Text in File " + lMailFile);
                lParamList.Add("PCK_AG_BEZ=" + lSubject);

                lParamList.Add("ADDINS=1");
                lParamList.Add("STP_FILENAME=" + lMailFile);


                i = 5;
				AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartNewEinsatz", i, "Parameterliste Ok!");
                if (retVal)
                    retVal = ExecuteNTCSFunction(AGlobal_ParamObj, lParamList, ADB, AMCS);

            }
            catch (Exception ex)
            {
                retVal = false;
                AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.StartNewEinsatz", i, true, ex.ToString());
            }
            return retVal;
        }
        // ------------------------------------------------------------------------
        public static bool StartTicket(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._MailItem AMailItem, string ASenderMailAddress, string ARecipients, string ADB, string AMCS, string AParamFile, bool IsNew)
        {
            // Sends the ticket data: subject, an RTF copy of the mail, the received date in
            // archive format, sender, recipients, EntryID and a one-line preview of at most 300
            // characters. A response file is added when given. If the RTF save fails nothing is
            // sent and false is returned.
            VALNENEX.Tools.TBMDStringList lParamList;
            int i = 1;
            bool retVal = true;
            try
            {
				AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartTicket", i, "Start StartTicket " + AMCS);
                string lSubject = "";
                if (AMailItem.Subject != null)
                {
                    lSubject = AMailItem.Subject;
                }
                string lText = "";
                if (AMailItem.Body != null)
                {
                    lText = AMailItem.Body;
                    // Line feeds are removed and carriage returns become spaces, so 'a\r\nb' turns
                    // into 'a b'. After trimming, the text is cut to its first 300 characters.
                    lText = lText.Replace("\n", "");
                    lText = lText.Replace("\r", " ");
                    lText = lText.Trim();
                    if (lText.Length > 300)
                    {
                        lText = lText.Substring(0, 300);
                    }
                }

                string lDate = "";
                // The date goes through GetArchiveDateFormatString, so a received time outside 100
                // years of now is replaced by the current time.
                lDate = GetArchiveDateFormatString(AMailItem.ReceivedTime);

                string lEntryID = "";
                if (AMailItem.EntryID != null)
                {
                    lEntryID = AMailItem.EntryID;
                }

                if (AGlobal_ParamObj.ADDINS_Wait > 0)
                {
                    i = 2;
                    AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartTicket", i, "Global_ParamObj.ADDINS_Wait: " + AGlobal_ParamObj.ADDINS_Wait.ToString() + "msec");
                    VALNENEX.Tools.VALNENEXBasicTools.VALNENEXSleep(AGlobal_ParamObj.ADDINS_Wait);
                }

                lParamList = new VALNENEX.Tools.TBMDStringList();
                string lMailFile = VALNENEX.Tools.VALNENEXBasicTools.GetTempPath() + VALNENEX.Tools.VALNENEXBasicTools.GetBMDGUID() + ".rtf";
                i = 3;
                try
                {
                    AMailItem.SaveAs(lMailFile, Microsoft.Office.Interop.Outlook.OlSaveAsType.olRTF);
                }
                catch (Exception ex)
                {
                    retVal = false;
                    AGlobal_ParamObj.ShowErrorMessage(VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 28, '0', AGlobal_ParamObj.ADDINS_Language, "Outlook-Ticket"), VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 11, '0', AGlobal_ParamObj.ADDINS_Language, "Der Mailtext konnte nicht gespeichert werden") + " (" + lMailFile + ")!", i, true, ex.ToString());
                }

                i = 4;
                lParamList.Clear();
                lParamList.Add("FUNC=" + AMCS);
                lParamList.Add("ADDINS=1");

                lParamList.Add("TPR_TELPROTBETREFF=" + lSubject);
                lParamList.Add("TPR_TELPROTTEXT=" + lMailFile);
                lParamList.Add("TPR_TELPROTDATUM=" + lDate);
                lParamList.Add("INS_EMAIL=" + ASenderMailAddress);
                lParamList.Add("INS_EMAIL_EMP=" + ARecipients);
                lParamList.Add("TPR_EMAILLINK=" + lEntryID);
                lParamList.Add("TPR_TELPROTTEXT_SHORT=" + lText);
                if (AParamFile != "")
                {
                    lParamList.Add("MAIL_RESPONSE_FILE=" + AParamFile);
                }


                i = 5;
				AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartTicket", i, "Parameterliste Ok!");
                if (retVal)
                    retVal = ExecuteNTCSFunction(AGlobal_ParamObj, lParamList, ADB, AMCS);

            }
            catch (Exception ex)
            {
                retVal = false;
                AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.StartTicket", i, true, ex.ToString());
            }
            return retVal;
        }
        // ------------------------------------------------------------------------
        public static bool StartShowLog(TBMDAddInsParamObj AGlobal_ParamObj, string AFileName, string ADB, string AMCS)
        {
            // Sends the file list with STP_LOG_ISMODAL=0 after the optional ADDINS_Wait pause, and
            // returns the dispatch result.
            VALNENEX.Tools.TBMDStringList lParamList;
            int i = 1;
            bool retVal = true;
            try
            {
              	AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartShowLog", i, "Start StartShowLog" + AMCS);
                if (AGlobal_ParamObj.ADDINS_Wait > 0)
                {
                    i = 2;
                    AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartShowLog", i, "Global_ParamObj.ADDINS_Wait: " + AGlobal_ParamObj.ADDINS_Wait.ToString() + "msec");
                    VALNENEX.Tools.VALNENEXBasicTools.VALNENEXSleep(AGlobal_ParamObj.ADDINS_Wait);
                }

                // Auftrag erstellen ...
                i = 3;
                lParamList = new VALNENEX.Tools.TBMDStringList();
                lParamList.Clear();

                i = 4;
                lParamList.Add("FUNC=" + AMCS);

                lParamList.Add("STP_LOG_FILENAME=" + AFileName);
                lParamList.Add("STP_LOG_ISMODAL=0");
                

                i = 5;
				AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.StartShowLog", i, "Parameterliste Ok!");
                retVal = ExecuteNTCSFunction(AGlobal_ParamObj, lParamList, ADB, AMCS);
                
            }
            catch (Exception ex)
            {
                retVal = false;
                AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.StartShowLog", i, true, ex.ToString());
            }
            return retVal;
        }
		// ------------------------------------------------------------------------
        public static bool AddIPCParameter(TBMDAddInsParamObj AGlobal_ParamObj, VALNENEX.Tools.TBMDStringList AParList, string ADB, string AMCS)
        {
            // Appends CMD and DB at the end of the list, after any FUNC blocks. An empty ADB
            // becomes DB=UNKNOWN. A null list adds nothing and returns false.
            bool retVal = false;
			try
			{
				if (AParList != null)
				{
					AParList.Add("CMD=" + AMCS);
					if (ADB == "")
						AParList.Add("DB=UNKNOWN");
					else
						AParList.Add("DB=" + ADB);
					retVal = true;
				}
			}
			catch (Exception ex)
			{
				retVal = false;
				AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn", "Error in BMDCSAddInsFunction.AddIPCParameter", 0, false, ex.ToString());
			}
            return retVal;
        }
        // ------------------------------------------------------------------------
		public static bool ExecuteNTCSFunction(TBMDAddInsParamObj AGlobal_ParamObj, VALNENEX.Tools.TBMDStringList AParList, string ADB, string AMCS)
        {
			// Dispatches a parameter list. CMD and DB are appended first, then an IPC message is
			// tried with the list joined by CRLF. If that does not succeed, the list is saved to a
			// .ini file named after the current Ticks in the NTCS temp path, and ADDINS_ExeFile is
			// started with /PARAMFILE and further switches. Returns true when either route
			// succeeds.
			bool retVal = false;

			bool lUserDefinedDB;
			bool lParamFileUsed = false;
			string lParamFile, lParams;

			int i = 1;
			try
			{
                // The list passed in is modified here, so a list should be dispatched only once; a
                // second call would append a second CMD and DB.
                AddIPCParameter(AGlobal_ParamObj, AParList, ADB, AMCS);
                AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ExecuteNTCSFunction", i, "Start: ParamList: " + TBMDAddInsParamObj.ListToText(AParList));
                long lRandomVal = System.DateTime.Now.Ticks;

                i = 2;
				lParamFile = System.IO.Path.Combine(VALNENEX.Tools.VALNENEXBasicTools.GetNTCSTmpPath(), lRandomVal.ToString() + ".ini");
				i = 3;
				// Only the literal 'UNKNOWN' omits the database alias later. An empty ADB still
				// counts as user-defined and gives an empty /DBALIAS= argument, while the IPC list
				// carries DB=UNKNOWN.
				lUserDefinedDB = (ADB != "UNKNOWN");

				if (!retVal)
				{
					try
					{
						i = 7;
                        AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ExecuteNTCSFunction", i, "Archivieren mit IPC");
						// TBMDIPC is created with the target name 'TBMDFRMMAIN' and the handle of
						// AddInsImagesFRM. A false result or an exception both lead on to the
						// parameter-file route.
						TBMDIPC lIPC = new TBMDIPC("TBMDFRMMAIN", AGlobal_ParamObj.AddInsImagesFRM.Handle);
						i = 8;
						retVal = lIPC.SendMessageDataList(AParList, "\r\n");
						i = 9;
						AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ExecuteNTCSFunction", i, "Ende IPC");
                   }
					catch (Exception ex)
					{
						retVal = false;
						AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn ExecuteNTCSFunction", VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 15, '0', AGlobal_ParamObj.ADDINS_Language, "Fehler beim Senden der IPC-Message."), i, true, ex.ToString());
					}
				}

				// im RC-Mode mit RegFree-Komponenten und Generics DLLs stürzt die ausf die BDE kann der BDE-Parameter nicht ermitteln und stürzt ab ...
				// deshalb per PARAMFILE erkennen ...
				if (!retVal)
				{
					AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ExecuteNTCSFunction", i, "Paramfile erzeugen");
					i = 11;
					AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ExecuteNTCSFunction", i, "Paramfile: " + TBMDAddInsParamObj.ListToText(AParList));
					try
					{
						// The same list, now including CMD and DB, is saved as the parameter file.
						// If saving fails, no program is started and the result stays false.
						AParList.SaveToFile(lParamFile);
						lParamFileUsed = true;
						i = 4;
					}
					catch (Exception ex)
					{
						retVal = false;
						i = 5;
						lParamFileUsed = false;
						AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn ExecuteNTCSFunction", VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 16, '0', AGlobal_ParamObj.ADDINS_Language, "Fehler beim Speichern der Parameterdatei") + lParamFile + ").", i, true, ex.ToString());
					}
					
					if (lParamFileUsed && !retVal)
					{
						try
						{
							i = 18;

							AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ExecuteNTCSFunction", i, "Archivieren mit ShellExecute");
							// Arguments are quoted, and double quotes are removed from ADB. ADB
							// 'DEMO' gives ' "/DBALIAS=DEMO" "/PARAMFILE=<path>"', followed by
							// /FORCELOGIN and ADDINS_StartParameter when configured.
							if (lUserDefinedDB)
								lParams = " " + '"' + "/DBALIAS=" + (ADB ?? "").Replace("\"", "") + '"' + " " + '"' + "/PARAMFILE=" + lParamFile + '"';
							else
								lParams = " " + '"' + "/PARAMFILE=" + lParamFile + '"';

							if (AGlobal_ParamObj.ADDINS_ForceLogin)
								lParams += " /FORCELOGIN";
							if (AGlobal_ParamObj.ADDINS_StartParameter.Trim() != "")
								lParams = lParams + " " + AGlobal_ParamObj.ADDINS_StartParameter.Trim();

							i = 19;
							// The program is started from ADDINS_StartDir, and the helper's
							// boolean becomes the method's result.
							retVal = VALNENEX.Tools.VALNENEXBasicTools.ShellExceute(AGlobal_ParamObj.ADDINS_ExeFile, lParams, AGlobal_ParamObj.ADDINS_StartDir);
							i = 20;
							if (retVal)
							{
								AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ExecuteNTCSFunction", i, "Ende Archivaufuf mit ShellExecute - OK");
							}
							else
							{
								AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ExecuteNTCSFunction", i, "Ende Archivaufuf mit ShellExecute - Fehler");
							}
						}
						catch (Exception ex)
						{
							retVal = false;
							AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn ExecuteNTCSFunction", VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 17, '0', AGlobal_ParamObj.ADDINS_Language, "Fehler beim Aufruf des Archivs") + " (" + AGlobal_ParamObj.ADDINS_ExeFile + ").", i, true, ex.ToString());
						}
						i = 21;
					}
				}
            }
            catch (Exception ex)
            {
				retVal = false;
                AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn", "BMDCSAddInsFunction.ExecuteNTCSFunction", i, true, ex.ToString());
            }
			AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.ExecuteNTCSFunction", i, "Ende Archivierung: " + retVal.ToString());
            return retVal;
        }
		// ------------------------------------------------------------------------
        // ------------------------------------------------------------------------
        public static bool CheckeMailSyntax(string AEmailAddress)
        {
            try
            {
                if (AEmailAddress != null)
                {
                    if (AEmailAddress.Trim() != "")
                    {
						return ((AEmailAddress.Contains("@")) && (AEmailAddress.Contains(".")) &&
							(!AEmailAddress.Contains("(")) && (!AEmailAddress.Contains(")")) &&
							(!AEmailAddress.Contains("[")) && (!AEmailAddress.Contains("]")) &&
							(!AEmailAddress.Contains("<")) && (!AEmailAddress.Contains(">")));

                    }
				}
				return false;
            }
            catch
            {
                return false;
            }
		}
        // ------------------------------------------------------------------------
        public static bool IsMailOpenedFromMSGFile(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._MailItem AMailItem)
        {
            // A mail without an EntryID is taken as one opened from a .msg file. A null mail, or
            // an error reading EntryID, gives false.
            bool retVal = false;

            try
            {
                retVal = (AMailItem != null && AMailItem.EntryID == null);
            }
            catch (Exception ex)
            {
                AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn", "BMDCSAddInsFunction.IsMailOpenedFromMSGFile", 0, false, ex.ToString());
            }
            return retVal;
        }
        // ------------------------------------------------------------------------
        public static string ReadMailUserProperty(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._MailItem AMailItem, ref TBMDMailPropertyStatus AStatus)
        {
            // Reads the text of 'VALNENEX Archiv' and maps it through GetWritePropertyStatus into
            // AStatus. A missing property or an error gives '', which is still mapped, so AStatus
            // is always set.
            Microsoft.Office.Interop.Outlook.UserProperty lProperty = null;
            int i = 1;
            string lStatus = "";
            object lMissing = Missing.Value;
			try
			{
				
                if (AMailItem != null)
                {
                    if (AMailItem.UserProperties != null)
                    {
                        i = 2;
                        lProperty = AMailItem.UserProperties.Find("VALNENEX Archiv", lMissing);
                        i = 3;
                        if (lProperty != null)
                        {
                            i = 4;
                            lStatus = lProperty.Value.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                lStatus = "";
                AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn", "BMDCSAddInsFunction.ReadMailUserProperty", i, false, ex.ToString());
            }
			AStatus = AGlobal_ParamObj.GetWritePropertyStatus(lStatus);
            return lStatus;
        }
        // ------------------------------------------------------------------------
        public static string ReadMailIDUserProperty(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._MailItem AMailItem)
        {
            // Reads 'VALNENEX ArchivID' as text. A missing property, a null mail or an error gives
            // ''.
            Microsoft.Office.Interop.Outlook.UserProperty lProperty = null;
            int i = 1;
            string lArchivID = "";
            object lMissing = Missing.Value;
            try
            {                
                if (AMailItem != null)
                {
                    if (AMailItem.UserProperties != null)
                    {
                        lProperty = AMailItem.UserProperties.Find("VALNENEX ArchivID", lMissing);
                        i = 2;
                        if (lProperty != null)
                        {
                            i = 3;
                            lArchivID = lProperty.Value.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                lArchivID = "";
                AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn", "BMDCSAddInsFunction.ReadMailIDUserProperty", i, false, ex.ToString());
            }
            return lArchivID;
        }
        // -------------------------------------------------------------------
        public static bool WriteMailUserProperty(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._MailItem AMailItem, string AValue, TBMDMailPropertyStatus AStatus)
        {
            // Writes AValue, followed by a space and the status name for any status other than
            // mpsNoStatus, into the 'VALNENEX Archiv' text property and saves the mail. The
            // property is created when missing, with AddToFolderFields true so it can be shown as
            // a folder column. CheckMailItem must pass first. Returns false when nothing was
            // written.
            Microsoft.Office.Interop.Outlook.UserProperty lProperty = null;
            int i = 0;
            bool retVal = false;
            object lMissing = Missing.Value;
            try
            {
                if (AMailItem != null)
                {
                    i = 1;
                    if ((AMailItem.UserProperties != null))
                    {
                        i = 2;
                        // CheckMailItem fails only when reading Sent throws, for example on an
                        // item Outlook no longer considers valid. Such mails are not written to.
                        if (CheckMailItem(AGlobal_ParamObj, AMailItem as Microsoft.Office.Interop.Outlook.MailItem, true))
                        {
                            i = 3;
                            if (AStatus != TBMDMailPropertyStatus.mpsNoStatus)
                            {
                                i = 4;
                                // For example, 'Archivierung gestartet...' with mpsStarted becomes
                                // that text, a space and GetWritePropertyName(mpsStarted).
                                AValue = AValue + " " + AGlobal_ParamObj.GetWritePropertyName(AStatus);
                            }
                            lProperty = AMailItem.UserProperties.Find("VALNENEX Archiv", lMissing);
                            i = 5;
                            if (lProperty == null)
                            {
                                i = 6;
                                lProperty = AMailItem.UserProperties.Add("VALNENEX Archiv",
                                    Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, true, lMissing);
                                if (lProperty != null)
                                {
                                    i = 7;
                                    lProperty.Value = AValue;
                                }
                            }
                            else
                            {
                                i = 8;
                                lProperty.Value = AValue;
                            }
                            i = 9;
                            AMailItem.Save();
                            retVal = true;
                        }
                        else
                        {
                            i = 10;
							AGlobal_ParamObj.ShowStepInfo("Warning in WriteMailUserProperty", i, "FALSE, CheckMailItem return FALSE");
                        }
                    }
                    else
                    {
                        i = 11;
						AGlobal_ParamObj.ShowStepInfo("Warning in WriteMailUserProperty", i, "FALSE, Cannot write Archiv-Status! UserProperties not assigned!");
                    }
                }
                else
                {
                    i = 12;
                    AGlobal_ParamObj.ShowStepInfo("Warning in WriteMailUserProperty", i, "FALSE, Cannot write Archiv-Status! MailItem not assigned!");
                }

            }
            catch (System.Exception ex)
            {
                retVal = false;
                AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn", "BMDCSAddInsFunction.WriteMailUserProperty: Cannot write User Property!", i, false, ex.ToString());
            }
            return retVal;
        }
        // ------------------------------------------------------------------------
        public static bool WriteMailIDUserProperty(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._MailItem AMailItem, bool AClear, bool ASetValue, string AValue)
        {
            // Three modes for 'VALNENEX ArchivID': AClear writes '' and takes precedence,
            // ASetValue writes AValue, and with neither a new GUID from GetBMDGUID is written. The
            // mail is saved even when the property could not be created, and true is returned
            // after any Save that does not throw.
            Microsoft.Office.Interop.Outlook.UserProperty lProperty = null;
            int i = 0;
            bool retVal = false;
            object lMissing = Missing.Value;
            try
            {
                if (AMailItem != null)
                {
                    i = 1;
                    if (AMailItem.UserProperties != null)
                    {
                        lProperty = AMailItem.UserProperties.Find("VALNENEX ArchivID", lMissing);
                        i = 2;
                        if (lProperty == null)
                        {
                            i = 3;
                            lProperty = AMailItem.UserProperties.Add("VALNENEX ArchivID",
                                Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, true, lMissing);
                        }
                        i = 4;
                        if (lProperty != null)
                        {
                            i = 5;
                            if (AClear)
                            {
                                i = 6;
                                lProperty.Value = "";
                            }
                            else if (ASetValue)
                            {
                                i = 7;
                                lProperty.Value = AValue;
                            }
                            else
                            {
                                i = 8;
                                lProperty.Value = VALNENEX.Tools.VALNENEXBasicTools.GetBMDGUID();
                            }
                        }
                        i = 9;
                        AMailItem.Save();
                        retVal = true;
                    }
                    else
                    {
                        i = 10;
                		AGlobal_ParamObj.ShowStepInfo("Warning in WriteMailIDUserProperty", i, "FALSE, Cannot write VALNENEX ArchivID! UserProperties not assigned!");
                    }
                }
                else
                {
                    i = 11;
					AGlobal_ParamObj.ShowStepInfo("Warning in WriteMailIDUserProperty", i, "FALSE, Cannot write VALNENEX ArchivID! MailItem not assigned!");
                }
            }
            catch (System.Exception ex)
            {
                retVal = false;
                AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn", "BMDCSAddInsFunction.WriteMailIDUserProperty:  Cannot write VALNENEX ArchivID! MailItem is Read Only!", i, false, ex.ToString());
            }
            return retVal;
        }
        // ------------------------------------------------------------------------
        public static void ClearMailUserProperties(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._MailItem AMailItem, bool AArchivStatusOnly)
        {
            // Blanks the status only when it maps to something other than mpsNoStatus, and, unless
            // AArchivStatusOnly, blanks a non-empty ArchivID. Each write saves the mail, so a mail
            // with nothing to clear is not saved at all.
            int i = 1;
            try
			{
				TBMDMailPropertyStatus lStatus = TBMDMailPropertyStatus.mpsNoStatus;
				ReadMailUserProperty(AGlobal_ParamObj, AMailItem, ref lStatus);
				if (lStatus != TBMDMailPropertyStatus.mpsNoStatus)
				{
					i = 2;
					WriteMailUserProperty(AGlobal_ParamObj, AMailItem, string.Empty, TBMDMailPropertyStatus.mpsNoStatus);
				}
				i = 3;
				if (!AArchivStatusOnly)
				{
					i = 4;
					string lArchivID = ReadMailIDUserProperty(AGlobal_ParamObj, AMailItem);
					if (lArchivID != "")
					{
						i = 5;
						WriteMailIDUserProperty(AGlobal_ParamObj, AMailItem, true, true, string.Empty);
					}
				}
            }
            catch (Exception ex)
            {
                AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn", "BMDCSAddInsFunction.ClearMailUserProperties:  Cannot clear Properties!", i, false, ex.ToString());
            }
        }
		// ------------------------------------------------------------------------
        public static Microsoft.Office.Interop.Outlook.MAPIFolder GetParentFolder(Microsoft.Office.Interop.Outlook._MailItem AMailItem)
        {
            // Returns the mail's Parent as a MAPIFolder. A null mail, a parent that is not a
            // folder, or an error gives null.
            Microsoft.Office.Interop.Outlook.MAPIFolder retVal = null;
            try
            {

              	if (AMailItem != null)
                {
                  	if (AMailItem.Parent != null)
                    {
                      	retVal = AMailItem.Parent as Microsoft.Office.Interop.Outlook.MAPIFolder;
                    }
                }
            }
            catch
            {
                retVal = null;
            }

            return retVal;
        }
		// ------------------------------------------------------------------------
		public static string GetMailVALNENEXKlientenNr(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._MailItem AMailItem)
        {
            // Scans all user properties, 1-based, for the client-number name compared in upper
            // case. If several match, the last one wins; if none matches, the result is ''. Errors
            // also give ''.
            string lKlientenNr = "";
            int i = 0;
            try
            {
                i = 1;
                if (AMailItem != null)
                {
                    if (AMailItem.UserProperties != null)
                    {
                        i = 2;
                        for (int j = 1; j <= AMailItem.UserProperties.Count; j++)
                        {
                            if (AMailItem.UserProperties[j].Name.ToUpper() == "BMDDOCSKLNR")
                            {
                                i = 3;
                                lKlientenNr = AMailItem.UserProperties[j].Value.ToString();
                            }
                        }
                    }
                }
                i = 4;
				AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.GetMailVALNENEXKlientenNr", i, "KlientenNr: " + lKlientenNr);
            }
            catch (Exception ex)
            {
                lKlientenNr = "";
                AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn", "BMDCSAddInsFunction.GetMailVALNENEXKlientenNr", i, false , ex.ToString());
            }
            return lKlientenNr;
        }
		// ------------------------------------------------------------------------
        public static string CheckeMailAddress(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._Application AOutlookApp, string ADefaultName)
        {
			// Turns a display name or raw value into an address. Line breaks and apostrophes are
			// removed and the value trimmed, and an address-like value is returned unchanged.
			// Otherwise MAPI recipient resolution is tried, then the Global Address List, each
			// result passed through GetNameFromX400 when it is not address-like. If all fail, the
			// cleaned input is returned; null, blank input or an exception give ''.
			int i = 0;
            string lResult = "";
            try
            {
                if (ADefaultName != null)
                {
                    i = 1;
                    ADefaultName = ADefaultName.Replace("\n", "");
                    ADefaultName = ADefaultName.Replace("\r", "");
                    ADefaultName = ADefaultName.Replace("'", "");
                    ADefaultName = ADefaultName.Trim();
                    if (ADefaultName != "")
                    {
					  	i = 2;
                        lResult = ADefaultName;
                        if (!CheckeMailSyntax(lResult))
                        {
							i = 3;
							lResult = GetMailAddressFromMapi(AGlobal_ParamObj, AOutlookApp, ADefaultName);
							if (lResult != "")
							{
							  	i = 4;
								if (!CheckeMailSyntax(lResult))
								{
									i = 5;
									lResult = GetNameFromX400(AGlobal_ParamObj, lResult);
								}
							}

							// The Global Address List is tried only when the MAPI route produced
							// nothing usable, including when GetNameFromX400 could not turn its
							// result into an address.
							if (lResult == "")
                            {
                            	i = 6;
								lResult = GetMailAddressFromGlobalAddressList(AGlobal_ParamObj, AOutlookApp, ADefaultName);
								if (lResult != "")
								{
                                	i = 7;
                                    if (!CheckeMailSyntax(lResult))
                                    {
										i = 8;
										lResult = GetNameFromX400(AGlobal_ParamObj, lResult);
									}
								}
							}
                        }
						if (lResult == "")
							lResult = ADefaultName;
						AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.CheckeMailAddress", i, ADefaultName + " --> " + lResult);
                    }
				}
            }
            catch (Exception ex)
            {
                lResult = "";
				AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn", "BMDCSAddInsFunction.CheckeMailAddress", i, false, ex.ToString());
            }

            return lResult;
		}
        // ------------------------------------------------------------------------
        private static string GetMailAddressFromMapi(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._Application AOutlookApp, string ACheckAddress)
        {
            // Creates a MAPI recipient from the trimmed name and lets GetAddressFromMAPIRecipient
            // resolve it. Blank input and errors give ''.
            int i = 1;
            string lResult = string.Empty;
            try
            {
                if (ACheckAddress != null)
                {
                    ACheckAddress = ACheckAddress.Trim();
                    if (ACheckAddress != "")
                    {
						i = 2;
						Microsoft.Office.Interop.Outlook._NameSpace lOutlookMAPINamespace = AOutlookApp.GetNamespace("MAPI");
						i = 3;
						Microsoft.Office.Interop.Outlook.Recipient lRecipient = lOutlookMAPINamespace.CreateRecipient(ACheckAddress);
						i = 4;
						lResult = GetAddressFromMAPIRecipient(AGlobal_ParamObj, lRecipient);
						i = 5;
                    }
                }
			    AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.GetMailAddressFromMapi", i, lResult);
            }
            catch (Exception ex)
            {
                AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn", "BMDCSAddInsFunction.GetMailAddressFromMapi: DefaultName: " + ACheckAddress, i, false , ex.ToString());
                lResult = "";
            }

            return lResult;
        }
		// ----------------------------------------------------------
		private static string GetAddressFromMAPIRecipient(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook.Recipient ARecipient)
		{
			// First tries the Exchange user's PrimarySmtpAddress through
			// AddressEntry.GetExchangeUser. If that yields nothing, the recipient is resolved and
			// its trimmed Address returned. That address may not be SMTP; CheckeMailAddress then
			// runs it through GetNameFromX400. Each stage catches its own errors, so a failed
			// first stage still lets Resolve run.
			int i = 1;
			string lResult = string.Empty;
			try
			{
				if (ARecipient != null)
				{
					i = 2;
					try
					{
                        Microsoft.Office.Interop.Outlook.AddressEntry lRecipientAddress = null;
                        try
                        {
                            lRecipientAddress = ARecipient.AddressEntry;
                        }
                        catch
                        {
                            lRecipientAddress = null;
                        }

						if (lRecipientAddress != null)
						{
							try
							{
								Microsoft.Office.Interop.Outlook.ExchangeUser lExchangeUser = lRecipientAddress.GetExchangeUser();
								i = 3;
								if (lExchangeUser != null)
								{
									i = 4;
									lResult = lExchangeUser.PrimarySmtpAddress;
								}
							}
							catch
							{
								lResult = string.Empty;
							}
						}
					}
					catch (Exception ex)
					{
						AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn", "BMDCSAddInsFunction.GetAddressFromMAPIRecipient(1)", i, false, ex.ToString());
						lResult = string.Empty;
					}

					if (lResult == string.Empty)
					{
						try
						{
							i = 5;
							if (ARecipient.Resolve())
							{
								i = 6;
								if (ARecipient.Address != null)
								{
									if (ARecipient.Address.Trim() != "")
									{
										i = 7;
										lResult = ARecipient.Address.Trim();
									}
								}
							}
						}
						catch (Exception ex)
						{
							AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn", "BMDCSAddInsFunction.GetAddressFromMAPIRecipient(2)", i, false, ex.ToString());
							lResult = "";
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn", "BMDCSAddInsFunction.GetAddressFromMAPIRecipient(3)", i, false, ex.ToString());
				lResult = "";
			}
			return lResult;
		}
        // ------------------------------------------------------------------------
        private static string GetMailAddressFromGlobalAddressList(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._Application AOutlookApp, string ADefaultName)
        {
            // Logs on to the MAPI namespace without a dialog, picks the first address list whose
            // upper-cased name contains 'GLOB' (such as 'Global Address List'), and looks
            // ADefaultName up there. Only an entry whose Name equals the input exactly counts; its
            // Exchange PrimarySmtpAddress is preferred, then the entry's Address. The namespace is
            // logged off afterwards. Failures give ''.
            string lName = "";
            int i = 0;
            string lEntryName = "";
            try
            {
                if (ADefaultName != null)
                {
                    i = 1;
                    ADefaultName = ADefaultName.Trim();
                    if (ADefaultName != "")
                    {
						i = 2;
						Microsoft.Office.Interop.Outlook.NameSpace lNS = null;
                        Microsoft.Office.Interop.Outlook.AddressLists lAlist = null;
						i = 3;
						lNS = AOutlookApp.GetNamespace("mapi");
						i = 4;
						lNS.Logon(System.Reflection.Missing.Value, System.Reflection.Missing.Value, false, true);

                        try
                        {
							i = 5;
							lAlist = lNS.AddressLists;
							i = 6;
							int j = 1;
							int lIndex = -1;	// Index of Global Address List ...
                            // The loop stops at the first matching list; lIndex stays -1 when
                            // there is none, and the lookup below is skipped.
                            while (lIndex == -1 && j <= lAlist.Count)
							{
								if (lAlist[j].Name.ToUpper().IndexOf("GLOB") >= 0)
								{
									lEntryName = lAlist[j].Name.ToUpper();
									i = 5;
									lIndex = j;
								}
								j++;
							}
							i = 7;
                            Microsoft.Office.Interop.Outlook.AddressList lGALAList = null;
                            if (lIndex >= 0)
                            {
                                try
                                {
                                    i = 8;
                                    lGALAList = lAlist[lIndex];
                                }
                                catch (Exception ex)
                                {
                                    lGALAList = null;
                                    AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.GetMAFGAL_1", i, false, ex.ToString());
                                }
                            }
							i = 9;
							if (lGALAList != null)
							{
                                Microsoft.Office.Interop.Outlook.AddressEntry lAE = null;
                                try
                                {
                                    i = 10;
                                    lAE = lGALAList.AddressEntries[ADefaultName];
                                    i = 11;
                                    // The indexer can return the closest entry rather than an
                                    // exact one, which is why the name is compared again. 'Sales'
                                    // therefore does not accept an entry named 'Sales Team'.
                                    if ((lAE != null) && (lAE.Name == ADefaultName))
                                    {
                                        i = 12;
                                        try
                                        {
                                            Microsoft.Office.Interop.Outlook.ExchangeUser lExchangeUser = lAE.GetExchangeUser();
                                            i = 13;
                                            if (lExchangeUser != null)
                                            {
                                                i = 14;
                                                lName = lExchangeUser.PrimarySmtpAddress.Trim();
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            lName = "";
                                            AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.GetMAFGAL_2", i, false, ex.ToString());
                                        }
                                        if (lName == "")
                                        {
                                            i = 15;
                                            lName = lAE.Address;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    lName = "";
                                    AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.GetMAFGAL_3", i, false, ex.ToString());
                                }
                                lAE = null;
                            }
                            lGALAList = null;
                        }
                        catch (Exception ex)
                        {
                            lName = "";
                            AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.GetMAFGAL_4", i, false, ex.ToString());
                        }
						AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.GetMAFGAL NS-Name: " + lEntryName, i, lName);                    
						try
                        {
							i = 20;
							// Logoff runs after the lookup whether or not an address was found.
							// Its failure is only logged.
							lNS.Logoff();
							i = 21;
							lNS = null;
							lAlist = null;
						}
                        catch (Exception ex)
                        {
								AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.GetMAFGAL_5", i, false, ex.ToString());
						}
					}
                    else
                    {
                        AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.GetMAFGAL", i, "Mailaddress = Space");
                    }
					}
                else
                {
                    AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.GetMAFGAL", i , "Mailaddress = Null");
                }
			}
            catch (System.Exception ex)
            {
                lName = "";
				AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.GetMAFGAL_6", i, false, ex.ToString());
            }

            return lName;
        }
        // ------------------------------------------------------------------------
        public static string GetNameFromX400(TBMDAddInsParamObj AGlobal_ParamObj, string AX400String)
        {
            string lResult = string.Empty;
            string lOU = string.Empty;
            string lCN = string.Empty;
            int j = 0;
            int k = 0;
            try
            {
                k = 1;
                if (AX400String.ToUpper().Contains("/CN"))
                {
                    k = 2;
                    j = AX400String.ToUpper().IndexOf("/OU=");
                    if (j > 0)
                    {
                        k = 3;
                        lOU = AX400String.Substring(j + 4);
                        j = lOU.IndexOf("/");
                        if (j > 0)
                        {
                            lOU = lOU.Substring(0, j);
                        }
                        if (lOU.IndexOf(".") <= 0)
                        {
                            lOU = string.Empty;
                        }
                    }

                    k = 4;
                    lCN = AX400String;
                    // The loop keeps cutting after each '/CN=' found past position 0, so only the
                    // text after the last one remains. 'RECIPIENTS/CN=user1' becomes 'user1'.
                    j = lCN.ToUpper().IndexOf("/CN=");
                    while (j > 0)
                    {
                        k = 5;
                        lCN = lCN.Substring(j + 4);
                        j = lCN.ToUpper().IndexOf("/CN=");
                    }
                    k = 6;
                    j = lCN.IndexOf("/");
                    if (j > 0)
                    {
                        k = 7;
                        lCN = lCN.Substring(0, j);
                    }
                }
                k = 8;
                if ((lOU != "") && (lCN != ""))
                {
                    k = 9;
                    lResult = lCN + "@" + lOU;
                }
                AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.GetNameFromX400", k, AX400String + " --> " + lResult);
            }
            catch (Exception ex)
            {
                lResult = "";
                AGlobal_ParamObj.ShowErrorMessage("VALNENEXAddIn", "BMDCSAddInsFunction.GetNameFromX400: AX400String = " + AX400String, k, false, ex.ToString());
            }
            return lResult;
        }
        // ------------------------------------------------------------------------
        public static Microsoft.Office.Interop.Outlook.OlDefaultFolders GetMainOutlookFolderType(TBMDAddInsParamObj AGlobal_ParamObj, 
			Microsoft.Office.Interop.Outlook._Application AOutlookApp, Microsoft.Office.Interop.Outlook._MailItem AMailItem)
        {
            // Walks up from the mail's parent folder until a folder's name equals the name of the
            // default Inbox, Outbox, Drafts or Sent Items, and returns that type. When the top is
            // reached without a match it returns default(OlDefaultFolders). For example, a mail in
            // Inbox\Projects gives olFolderInbox after one step up. Without an active explorer and
            // session the default is returned.
            Microsoft.Office.Interop.Outlook.OlDefaultFolders retVal = default(Microsoft.Office.Interop.Outlook.OlDefaultFolders);
            Microsoft.Office.Interop.Outlook.MAPIFolder lFolder;
            bool lIsChecked = false;
            try
            {
                if (AMailItem != null)
				{
					if (AMailItem.Parent != null)
					{
						if (AOutlookApp.ActiveExplorer() != null)
						{
							if (AOutlookApp.ActiveExplorer().Session != null)
							{
								lFolder = AMailItem.Parent as Microsoft.Office.Interop.Outlook.MAPIFolder;
								while (!lIsChecked)
								{
									if (lFolder != null)
									{
										if (lFolder.Name == AOutlookApp.ActiveExplorer().Session.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderInbox).Name)
										{
											retVal = Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderInbox;
											lIsChecked = true;
										}
										if (lFolder.Name == AOutlookApp.ActiveExplorer().Session.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderOutbox).Name)
										{
											retVal = Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderOutbox;
											lIsChecked = true;
										}
										if (lFolder.Name == AOutlookApp.ActiveExplorer().Session.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderDrafts).Name)
										{
											retVal = Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderDrafts;
											lIsChecked = true;
										}
										if (lFolder.Name == AOutlookApp.ActiveExplorer().Session.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderSentMail).Name)
										{
											retVal = Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderSentMail;
											lIsChecked = true;
										}
										if (!lIsChecked)
										{
											// At the store root, Parent is not a MAPIFolder, so
											// the cast gives null and the next pass ends the walk
											// with the default value.
											if (lFolder.Parent != null)
											{
												lFolder = lFolder.Parent as Microsoft.Office.Interop.Outlook.MAPIFolder;
											}
											else
											{
												lIsChecked = true;
											}
										}
									}
									else
									{
										lIsChecked = true;
										retVal = default(Microsoft.Office.Interop.Outlook.OlDefaultFolders);
									}
								}
							}
						}
					}
				}
            }
            catch (Exception ex)
            {
				AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.GetMainOutlookFolderType", 0, false, ex.ToString());
            }
            return retVal;
        }
        // ------------------------------------------------------------------------
        public static bool IsMailInSentFolder(TBMDAddInsParamObj AGlobal_ParamObj,
			Microsoft.Office.Interop.Outlook._Application AOutlookApp, Microsoft.Office.Interop.Outlook._MailItem AMailItem)
        {
            // True only for mails under Outbox or Sent Items whose Sent flag is true. Every other
            // folder, and any error, gives false.
            bool retVal = false;
            try
            {
                Microsoft.Office.Interop.Outlook.OlDefaultFolders lMainFolderType = GetMainOutlookFolderType(AGlobal_ParamObj, AOutlookApp, AMailItem);
                switch (lMainFolderType)
                {
                    case (Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderOutbox):
                        {
                            retVal = AMailItem.Sent;
                            break;
                        }
                    case (Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderSentMail):
                        {
                            retVal = AMailItem.Sent;
                            break;
                        }
                    default:
                        {
                            retVal = false;
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                retVal = false;
				AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.IsMailInSentFolder", 0, false, ex.ToString());
            }
            return retVal;
        }
        // ------------------------------------------------------------------------
        public static bool ArchivOutlookGetResponseParamFile(TBMDAddInsParamObj AGlobal_ParamObj, ref string AParamFile, 
			Microsoft.Office.Interop.Outlook.MAPIFolder AFolder, Microsoft.Office.Interop.Outlook._MailItem AMailItem, TBMDCommandType AArchivCommand)
        {
            // Creates a new temp file name and lets SaveArchivResponseParams write folder EntryID,
            // StoreID, mail EntryID, subject, current ArchivID and command into it. A null folder
            // passes empty IDs. AParamFile keeps the name even when writing fails, so callers can
            // show it in their message.
            bool retVal = false;
            try
            {
                AParamFile = TBMDAddInsParamObj.GetAddInsNewTempFile("", "");
                string lOutlookStoreID = string.Empty;
				if (AFolder != null)
				{
					lOutlookStoreID = AFolder.StoreID;
				}
				retVal = AGlobal_ParamObj.SaveArchivResponseParams(AParamFile, (AFolder != null) ? AFolder.EntryID : string.Empty, lOutlookStoreID, AMailItem.EntryID, GetMailSubject(AMailItem.Subject), ReadMailIDUserProperty(AGlobal_ParamObj, AMailItem), AArchivCommand);
            }
            catch (Exception ex)
            {
                retVal = false;
                AGlobal_ParamObj.ShowErrorMessage("OutlookAddIn", "Error in BMDCSAddInsFunction.ArchivOutlookGetResponseParamFile", 0, false, ex.ToString());
            }
            return retVal;
        }
        // -------------------------------------------------------------------------------
        public static string GetMailSubject(string AMailSubject)
        {
            // Replaces every '|' with ',' so that 'A|B' becomes 'A,B'. Null gives ''.
            if (AMailSubject != null)
            {
                AMailSubject = AMailSubject.Replace('|', ',');
                return AMailSubject;
            }
            return "";
        }
        // ------------------------------------------------------------------------
        public static bool CheckMailItem(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook.MailItem AMailItem, bool AShowStepInfo)
        {
            // Returns true unless reading Sent throws. In that case it returns false and, if
            // AShowStepInfo is set, logs a hint with Outlook's message. A null item also throws on
            // Sent and so ends false.
            bool retVal = true;
            if (AMailItem == null)
            {
                retVal = false;
            }
            try
            {
                if (AMailItem.Sent)
				{
					retVal = true;
				}
            }
            catch (Exception ex)
            {
                retVal = false;
                if (AShowStepInfo)
				AGlobal_ParamObj.ShowStepInfo("OutlookAddIn.CheckMailItem", 0, "Hinweis: Das MailItem wurde bereits versendet, verschoben oder gelöscht! (Outlook-Meldung: " + ex.Message + ")");
            }
            return retVal;
        }

        // ------------------------------------------------------------------------
        public static string GetWordVALNENEXKlientenNr(Microsoft.Office.Interop.Word._Document ADocument, TBMDAddInsParamObj AGlobal_ParamObj)
        {
            // Word keeps the client number in the built-in property "Keywords" (a mail in its user property BMDDOCSKLNR)
            string lKlientenNr = GetWordDocumentPropertyValue(ADocument, "Keywords");
            // An empty result, from a missing or unreadable Keywords value, leaves the K key out
            // of the archive parameters.
            AGlobal_ParamObj.ShowStepInfo("BMDCSAddInsFunction.GetWordVALNENEXKlientenNr", 1, "KlientenNr: " + lKlientenNr);
            return lKlientenNr;
        }
        // ------------------------------------------------------------------------
        private static string GetWordDocumentPropertyValue(Microsoft.Office.Interop.Word._Document ADocument, string APropertyName)
        {
            // BuiltInDocumentProperties is reached late-bound, so Item and Value are read through
            // reflection with InvokeMember. Any failure, including a null Value, gives ''.
            try
            {
                Object lBuildInDocumentProperties = ADocument.BuiltInDocumentProperties;
                Type lWDP = lBuildInDocumentProperties.GetType();
                Object lItem = lWDP.InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null,
                    lBuildInDocumentProperties, new Object[] { APropertyName });
                Type lTypeOfItem = lItem.GetType();
                object lValue = lTypeOfItem.InvokeMember("Value", System.Reflection.BindingFlags.GetProperty, null,
                    lItem, new System.Object[] { });
                return lValue.ToString();
            }
            catch
            {
                return "";
            }
        }
    }
}
