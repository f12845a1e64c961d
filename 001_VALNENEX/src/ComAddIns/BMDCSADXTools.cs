/*
 * Builds the add-in's Office user interface and sends its commands and Outlook events to the
 * archiving routines in BMDCSAddInsFunction. The constructor loads the settings into a
 * TBMDAddInsParamObj. InitializeComponent, called with the module, the ribbon flags and the
 * component container, then builds either a ribbon tab or, for the Outlook 2007 explorer, a
 * command bar with a pop-up menu. Each ribbon control stores its command as an int Tag and its
 * database name in Description; each pop-up item keeps the database in its text.
 * OnArchivButtonClick and PopUpMenuItem_Click read these back and hand them to StartAddInFunction.
 * The Outlook handlers for sending, new mail, sent folders and inspector closing share the same
 * parameter object and use its flags to choose between background archiving and the archive
 * dialog.
 */
using System;
using System.Linq;
using System.ComponentModel ;
using System.Windows.Forms;
using System.Reflection ;
using System.Drawing;

using VALNENEX.Tools;

using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office;

using System.IO;


namespace VALNENEX.ComAddIns
{
	public partial class BMDCSADXTools
	{
		/// <summary>
		/// Host module, assigned only in InitializeComponent. GetCaption, GetHint,
		/// GetLogAppShortString and the dispatch code read SupportedApps from it without a null
		/// check, so they depend on InitializeComponent having run first.
		/// </summary>
		private AddinExpress.MSO.ADXAddinModule FAddInModule;
		/// <summary>
		/// Settings and logging object shared by every method. Its ADDINS_ flags decide which
		/// controls and menu entries are built, and its ShowStepInfo and ShowErrorMessage calls
		/// receive each method's step number.
		/// </summary>
		private TBMDAddInsParamObj FParamObj;
		/// <summary>
		/// Counter behind GetAddInGUID. It starts at 1000 and is raised before each use, so every
		/// control Id made by this instance gets a different numeric suffix.
		/// </summary>
		private int FIntRibbonGUID;
		/// <summary>
		/// Guard checked by InitializeComponent, SetRibbonBar and SetOutlook2007CommandBar. Each of
		/// them does nothing while it is false. It is set at the end of the constructor.
		/// </summary>
		private bool FInitialized;
		/// <summary>
		/// Context menu for the Outlook 2007 command-bar button. CreatePopUp creates it once, and
		/// it stays null on the ribbon path, where ShowPopup then does nothing.
		/// </summary>
		private ContextMenuStrip FPopUp;

		// Constructor --------------------------------------------------------------------------------------------------------------------------------------
		public BMDCSADXTools()
		{
			// The first GetAddInGUID call therefore yields "_BMDGUID_1001".
			FIntRibbonGUID = 1000;
			FParamObj = new TBMDAddInsParamObj();
            // Settings must be loaded here, before InitializeComponent and the label builders read
            // the ADDINS_ flags, the database list and the language.
            FParamObj.ReadParameter();
            // Stores a back-reference to this instance in the shared parameter object.
            FParamObj.ADXObj = this;
			// Set last, after the settings have been read, so the later builders run only on a
			// fully constructed object.
			FInitialized = true;
        }

        /// <summary>
        /// Returns the same parameter object this instance uses, so changes made by the caller are
        /// seen here too.
        /// </summary>
        public TBMDAddInsParamObj GetAddInsObj()
        {
            return FParamObj;
        }

        /// <summary>
        /// Entry point for building the UI. It stores the module first, because
        /// GetLogAppShortString reads SupportedApps from it to set the two-letter log prefix. If
        /// the ribbon flags contain the Outlook explorer bit and the ov2007 version check passes,
        /// it builds the command bar and its pop-up (step 2). Otherwise it builds a ribbon tab
        /// (step 3). Any exception is logged with the step reached, which tells whether the failure
        /// came before or inside a branch. The method is not rethrown and always writes its end log
        /// line.
        /// </summary>
        public void InitializeComponent(AddinExpress.MSO.ADXAddinModule AAddinModule, ADXRibbons ARibbons, System.ComponentModel.IContainer components)
		{
			int lStep;

			if (FInitialized)
			{
				lStep = 1;

				try
				{
					FAddInModule = AAddinModule;

					// LogString
					FParamObj.ADDINS_LogShortStr = GetLogAppShortString() ;

					FParamObj.ShowStepInfo(this.GetType() + ".InitializeComponent", lStep, "Start") ;

					if( ((long) ARibbons & (long)ADXRibbons.msrOutlookExplorer) != 0 && FParamObj.CheckOffiveVersion(TBMDOfficeVersion.ov2007, false))
					{
						lStep = 2;
						SetOutlook2007CommandBar(ARibbons, components) ;
						CreatePopUp(components) ;
					}
					else
					{
						lStep = 3;
						SetRibbonBar(ARibbons, components) ;
					}
				}
				catch(System.Exception Ex)
				{
					FParamObj.ShowErrorMessage("VALNENEXAddIn installieren", "Error in BMDCSADXTools.InitializeComponent", lStep, false, Ex.ToString());
				}

				FParamObj.ShowStepInfo(this.GetType() + ".InitializeComponent", lStep, "Ende ") ;
			}
		}

		// MARK: Funktionen -------------------------------------------------
		public void SetRibbonBar(ADXRibbons ARibbons, System.ComponentModel.IContainer components)
		{

			// Progress marker. The catch block reports the last value reached, so a logged step of
			// 11 means the split button's own properties failed.
			int lStep;

			if (FInitialized)
			{
				lStep = 1;

				// The start and end log lines include the ribbon flags, so runs for the explorer,
				// read and compose ribbons can be told apart in the log.
				FParamObj.ShowStepInfo(this.GetType() + ".SetRibbonBar", lStep, "Start " + ARibbons.ToString()) ;

				try
				{
					// The Id and IdMso set just below are replaced later: the Id by a numbered one
					// at step 3, the IdMso by whichever branch matches the ribbon flags.
					ADXRibbonTab lRibbonTab = new ADXRibbonTab(components);

					lStep = 2;
					lRibbonTab.Id = "adxRibbonTab_0a365de3e5cb4c67b5cf1a79b079a5bc";
					lRibbonTab.IdMso = "TabHome";
					// Ribbons is set before the branch below because that branch tests
					// lRibbonTab.Ribbons to choose the built-in tab.
					lRibbonTab.Ribbons = ARibbons ;

					lStep = 3;
					// GetAddInGUID adds a fresh suffix to the Id. For example, if this is the
					// first call of the instance, the Id becomes "ABMDRibbonTab1_BMDGUID_1001".
					lRibbonTab.Id = "ABMDRibbonTab1" + GetAddInGUID();
					lRibbonTab.Caption = "VALNENEX";


					lStep = 4;
					// The group gets the same ribbon flags as its tab and is added before the
					// tab's IdMso is chosen.
					ADXRibbonGroup lRibbonGroup = new ADXRibbonGroup(components) ;
					lRibbonGroup.Ribbons = ARibbons;
					lRibbonTab.Controls.Add(lRibbonGroup);

					lStep = 5;
					// The Id is numbered again, so each tab and group built by this instance has
					// its own Id.
					lRibbonGroup.Id = "valnenexRibbonGroup" + GetAddInGUID();
					lRibbonGroup.Caption = "VALNENEX Systemhaus";
                
					// The flags are tested in order: mail read, then compose, then explorer. The
					// first match wins, so flags holding both the read and explorer bits get
					// TabReadMessage. InsertBeforeIdMso is set only when ADDINS_PosFirst is on.
					// Otherwise it is left unset.
					if( ((long)lRibbonTab.Ribbons & (long)ADXRibbons.msrOutlookMailRead) != 0)
					{
						lStep = 6;
						lRibbonTab.IdMso = "TabReadMessage";
						if(FParamObj.ADDINS_PosFirst)
						{
							// With the ov2010 check (second argument true) passing, the group is
							// placed before GroupMailDelete. Otherwise it is placed before
							// GroupRespond.
							if(FParamObj.CheckOffiveVersion(TBMDOfficeVersion.ov2010, true))
							{
								lRibbonGroup.InsertBeforeIdMso = "GroupMailDelete" ;
							}
							else
							{
								lRibbonGroup.InsertBeforeIdMso = "GroupRespond" ;
							}
						}

					}
					else if( ((long)lRibbonTab.Ribbons & (long)ADXRibbons.msrOutlookMailCompose) != 0)
					{
						lStep = 7;
						lRibbonTab.IdMso = "TabNewMailMessage";
						if(FParamObj.ADDINS_PosFirst)
						{
							lRibbonGroup.InsertBeforeIdMso = "GroupClipboard" ;
						}
					}
					else if( ((long)lRibbonTab.Ribbons & (long)ADXRibbons.msrOutlookExplorer) != 0)
					{
						lStep = 8;
						lRibbonTab.IdMso = "TabMail";
						if(FParamObj.ADDINS_PosFirst)
						{
							lRibbonGroup.InsertBeforeIdMso = "GroupMailNew" ;
						}
					}
					else
					{
						// Fallback for every ribbon without an Outlook bit, which covers the Word,
						// Excel and PowerPoint ribbons. It uses the Home tab.
						lStep = 9;
						lRibbonTab.IdMso = "TabHome";
						if(FParamObj.ADDINS_PosFirst)
						{
							lRibbonGroup.InsertBeforeIdMso = "GroupClipboard" ;						
						}
					}

					// Buttons
					lStep = 10;
					// The large split button is the group's main control. Its drop-down menu,
					// built from step 12 on, holds the per-command entries.
					ADXRibbonSplitButton lRibbonSplitButton = new ADXRibbonSplitButton(components) ;
					lRibbonGroup.Controls.Add(lRibbonSplitButton);

					// Button Archiv
					lStep = 11;
					// Chooses the split button's own command. Compose with ADDINS_Send gives
					// ctMailArchiveSend, and compose without it gives ctDefault. Mail read with
					// ADDINS_ArchiveAndClose gives ctMailArchiveClose, and every other case gives
					// ctDefault. The database is always ADDINS_DBList[0], so an empty list throws
					// here and the catch reports step 11.
					if( ((long)lRibbonTab.Ribbons & (long)ADXRibbons.msrOutlookMailCompose) != 0)
					{
						if(FParamObj.ADDINS_Send)
						{
							SetButtonProperties(lRibbonSplitButton, lRibbonTab.Ribbons, "VALNENEX-Archiv", this.GetHint(TBMDCommandType.ctMailArchiveSend, true),
								                                                        GetRibbonHintHeadLine(TBMDCommandType.ctMailArchiveSend), FParamObj.ADDINS_DBList[0], 
																						(int) TBMDCommandType.ctMailArchiveSend, FParamObj.ADDINS_Icon, true) ;
						}
						else
						{
							SetButtonProperties(lRibbonSplitButton, lRibbonTab.Ribbons, "VALNENEX-Archiv", this.GetHint(TBMDCommandType.ctDefault, true),
								GetRibbonHintHeadLine(TBMDCommandType.ctDefault), FParamObj.ADDINS_DBList[0], 
								(int) TBMDCommandType.ctDefault, FParamObj.ADDINS_Icon, true) ;
						}	
					}
					else if( ((long)lRibbonTab.Ribbons & (long)ADXRibbons.msrOutlookMailRead) != 0 && FParamObj.ADDINS_ArchiveAndClose)
					{
						SetButtonProperties(lRibbonSplitButton, lRibbonTab.Ribbons, "VALNENEX-Archiv", this.GetHint(TBMDCommandType.ctMailArchiveClose, true),
							GetRibbonHintHeadLine(TBMDCommandType.ctMailArchiveClose), FParamObj.ADDINS_DBList[0], 
							(int) TBMDCommandType.ctMailArchiveClose, FParamObj.ADDINS_Icon, true) ;
					}
					else
					{
						SetButtonProperties(lRibbonSplitButton, lRibbonTab.Ribbons, "VALNENEX-Archiv", this.GetHint(TBMDCommandType.ctDefault, true),
												GetRibbonHintHeadLine(TBMDCommandType.ctDefault), FParamObj.ADDINS_DBList[0], 
												(int) TBMDCommandType.ctDefault, FParamObj.ADDINS_Icon, true) ;
					}


					// Menü-Optionen
					lStep = 12;
					// The menu sits inside the split button. AddArchivRibbonButtons and the code
					// below fill it with entries.
					ADXRibbonMenu lRibbonMenu = new ADXRibbonMenu(components) ;
					lRibbonSplitButton.Controls.Add(lRibbonMenu);
				
					lStep = 13;
					// Passes the menu itself to SetButtonProperties. Its ADXRibbonMenu branch sets
					// the caption, Tag (ctInfo), image 3 and hints on the menu but attaches no
					// click handler.
					SetButtonProperties(lRibbonMenu, lRibbonTab.Ribbons, 
						VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061,  86, '0',  FParamObj.ADDINS_Language,  "Info..."), 
						VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061,  87, '0', FParamObj.ADDINS_Language, "Informationen über das ComAddIn"),
						"", FParamObj.ADDINS_DBList[0], 
						(int) TBMDCommandType.ctInfo, 3, false);


					// Adds the archive entries. Which ones appear depends on the host and, for
					// Outlook, on the ribbon flags and the ADDINS_ options.
					this.AddArchivRibbonButtons(lRibbonMenu, components) ;


					lStep = 20;
					// This separator divides the archive entries from the internal-function
					// entries and the Info button.
					ADXRibbonMenuSeparator lRibbonMenuSeparator = new ADXRibbonMenuSeparator(components) ;
					lRibbonMenu.Controls.Add(lRibbonMenuSeparator);
				
					lStep = 21;
					lRibbonMenuSeparator.Id = "VALNENEXRibbonMenuSeparator" + GetAddInGUID() ;
					// Only the separator branch of SetButtonProperties applies. It replaces the Id
					// from the previous line with another numbered one and sets Ribbons. The empty
					// strings and -1 values are not read for separators.
					SetButtonProperties(lRibbonMenuSeparator, lRibbonTab.Ribbons, "", "", "", "", -1, -1, false) ;

					// The internal section and its closing separator are added only when at least
					// one of the seven flags is on, so no two separators end up next to each other
					// with nothing between.
					if(FParamObj.ADDINS_FIBU || FParamObj.ADDINS_Task || FParamObj.ADDINS_Ticket || FParamObj.ADDINS_TicketNew || FParamObj.ADDINS_TicketAdd || FParamObj.ADDINS_ShowLog || FParamObj.ADDINS_Einsatz)
					{
						this.AddVALNENEXInternRibbonButtons(lRibbonMenu, components) ;

						lStep = 22;
						ADXRibbonMenuSeparator lRibbonMenuSeparator2 = new ADXRibbonMenuSeparator(components) ;
						lRibbonMenu.Controls.Add(lRibbonMenuSeparator2);
				
						lStep = 23;
						lRibbonMenuSeparator2.Id = "VALNENEXRibbonMenuSeparator2" + GetAddInGUID() ;
						SetButtonProperties(lRibbonMenuSeparator2, lRibbonTab.Ribbons, "", "", "", "", -1, -1, false);
					}


					lStep = 24;
					// Final menu entry: a regular button tagged ctInfo with image 3. Unlike the
					// menu, it gets a click handler, so clicking it goes through
					// OnArchivButtonClick to the info dialog.
					ADXRibbonButton lRibbonButtonHelp = new ADXRibbonButton(components) ;
					lRibbonMenu.Controls.Add(lRibbonButtonHelp);

					lStep = 25;
					SetButtonProperties(lRibbonButtonHelp, lRibbonTab.Ribbons, 
						VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061,  86, '0',  FParamObj.ADDINS_Language,  "Info..."), 
						VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061,  87, '0', FParamObj.ADDINS_Language, "Informationen über das ComAddIn"),
						"", FParamObj.ADDINS_DBList[0], 
						(int) TBMDCommandType.ctInfo, 3, false);

				}
				catch(System.Exception Ex)
				{
					// The error is logged with the last step reached and is not rethrown, so
					// InitializeComponent goes on to its end log line.
					FParamObj.ShowErrorMessage("VALNENEXAddIn installieren", "Error in BMDCSADXTools.SetRibbonBar", lStep, false, Ex.ToString());
				}

				// Logged whether or not the build succeeded, with the step where it stopped.
				FParamObj.ShowStepInfo(this.GetType() + ".SetRibbonBar", lStep, "Ende " + ARibbons.ToString()) ;
			}

		}


		/// <summary>
		/// Builds the explorer command bar used instead of the ribbon for Outlook 2007. It holds a
		/// single icon button whose click opens FPopUp. It returns false only when an exception is
		/// caught. When FInitialized is false it builds nothing and returns true.
		/// </summary>
		public bool SetOutlook2007CommandBar(ADXRibbons ARibbons, System.ComponentModel.IContainer components)
		{
			int lStep;
			bool lIsOk = true;



			lStep = 1;

			if (FInitialized)
			{
				FParamObj.ShowStepInfo(this.GetType() + ".SetOutlook2007CommandBar", lStep, "Start Outlook 2007 " + ARibbons.ToString()) ;

				try
				{

					lStep = 2;

					// MARK: Frame
					ADXOlExplorerCommandBar lCommandBar = new ADXOlExplorerCommandBar(components);

					// Bar name and a fixed tag. With Temporary set, Office does not keep the bar
					// after the host closes, so it is rebuilt on each start.
					lCommandBar.CommandBarName = "VALNENEXArchiv";
					lCommandBar.CommandBarTag = @"6cd4e2b2-af3c-4b5a-9e56-66f61cfcb5be";
					lCommandBar.Temporary = true;
					lCommandBar.Position = ADXMsoBarPosition.adxMsoBarTop;

					lStep = 3;
					// The button shows image ADDINS_Icon from the 16-pixel image list, with
					// magenta drawn as transparent. Its tooltip is the default hint with the
					// version text.
					ADXCommandBarButton lCommandBarButton = new ADXCommandBarButton(components);

					lCommandBarButton.ControlTag = "a3677773-8486-4ac9-9f06-a27f8361cef0" ;
					lCommandBarButton.ImageTransparentColor = Color.Magenta ;
					lCommandBarButton.Style = ADXMsoButtonStyle.adxMsoButtonIcon ;
					lCommandBarButton.ImageList = FParamObj.AddInsImagesFRM.VALNENEXImageList16 ;
					lCommandBarButton.Temporary = true ;
					lCommandBarButton.Image = FParamObj.ADDINS_Icon;
					lCommandBarButton.TooltipText  = GetHint(TBMDCommandType.ctDefault, true);
					// The click handler computes where to open the pop-up, just below this button.
					lCommandBarButton.Click += new ADXClick_EventHandler(this.OnArchivButton2007Click);

					// The button belongs to the bar only after this Add. A failure before it
					// leaves the bar without a button, and the catch logs the step reached.
					lCommandBar.Controls.Add(lCommandBarButton);

				}
				catch(System.Exception Ex)
				{
					// Any failure while building marks the result false.
					lIsOk = false;
					FParamObj.ShowErrorMessage("VALNENEXAddIn installieren", "Error in BMDCSADXTools.SetOutlook2007CommandBar", lStep, false, Ex.ToString());
				}

				FParamObj.ShowStepInfo(this.GetType() + ".SetOutlook2007CommandBar", lStep, "Ende Outlook 2007 " + ARibbons.ToString()) ;
			}

			return lIsOk;
		}

		/// <summary>
		/// Adds the archive entries to the given menu. SupportedApps is compared for equality with
		/// each host, so only one host block runs. Word, Excel and PowerPoint get one default
		/// entry. Outlook gets entries by ribbon and flag. Example: a compose ribbon with
		/// ADDINS_Send and ADDINS_Attachment on gets three entries, in order send, default and
		/// attachment. Some branches assign AddArchivButton's result directly and others only set
		/// false on failure, so the return value follows the last direct assignment plus any later
		/// failures.
		/// </summary>
		public bool AddArchivRibbonButtons(ADXRibbonMenu AControl, System.ComponentModel.IContainer ACollection)
		{
			bool lIsOk;

			lIsOk = true;

			try
			{
				if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaWord)
				{
					lIsOk = this.AddArchivButton(AControl, ACollection, "VALNENEX Archiv", GetHint(TBMDCommandType.ctDefault, true), 
													GetRibbonHintHeadLine(TBMDCommandType.ctDefault), (int) TBMDCommandType.ctDefault, FParamObj.ADDINS_Icon, true);
				}

				if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaExcel)
				{
					lIsOk = this.AddArchivButton(AControl, ACollection, "VALNENEX Archiv", GetHint(TBMDCommandType.ctDefault, true), 
													GetRibbonHintHeadLine(TBMDCommandType.ctDefault), (int) TBMDCommandType.ctDefault, FParamObj.ADDINS_Icon, true);
				}


				if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaOutlook)
				{
					// "Archive and send" is offered only on the compose ribbon and only when
					// ADDINS_Send is on.
					if( ((long)AControl.Ribbons & (long)ADXRibbons.msrOutlookMailCompose) != 0 && FParamObj.ADDINS_Send ) 
					{
						if(!this.AddArchivButton(AControl, ACollection, GetCaption(TBMDCommandType.ctMailArchiveSend), GetHint(TBMDCommandType.ctMailArchiveSend, true), 
														GetRibbonHintHeadLine(TBMDCommandType.ctMailArchiveSend), (int) TBMDCommandType.ctMailArchiveSend, FParamObj.ADDINS_Icon, true))
							lIsOk = false;
					}

					// The plain archive entry appears on the compose and explorer ribbons but not
					// on the mail-read ribbon.
					if( ( ((long)AControl.Ribbons & (long)ADXRibbons.msrOutlookMailCompose) != 0) || ( ((long)AControl.Ribbons & (long)ADXRibbons.msrOutlookExplorer) != 0) )
					{
						lIsOk = this.AddArchivButton(AControl, ACollection, GetCaption(TBMDCommandType.ctDefault), GetHint(TBMDCommandType.ctDefault, true), 
														GetRibbonHintHeadLine(TBMDCommandType.ctDefault), (int) TBMDCommandType.ctDefault, FParamObj.ADDINS_Icon, true);
					}

					// "Archive and close" only applies to an opened received mail, so it is
					// limited to the mail-read ribbon.
					if( ((long)AControl.Ribbons & (long)ADXRibbons.msrOutlookMailRead) != 0  && FParamObj.ADDINS_ArchiveAndClose) 
					{
						if(!this.AddArchivButton(AControl, ACollection, GetCaption(TBMDCommandType.ctMailArchiveClose), GetHint(TBMDCommandType.ctMailArchiveClose, true), 
														GetRibbonHintHeadLine(TBMDCommandType.ctMailArchiveClose), (int) TBMDCommandType.ctMailArchiveClose, FParamObj.ADDINS_Icon, true))
							lIsOk = false;
					}

					// "Archive and delete" appears only on the explorer ribbon.
					if(FParamObj.ADDINS_MailDelete && ( ((long)AControl.Ribbons & (long)ADXRibbons.msrOutlookExplorer) != 0) ) 
					{
						lIsOk = this.AddArchivButton(AControl, ACollection, GetCaption(TBMDCommandType.ctMailArchiveDelete), GetHint(TBMDCommandType.ctMailArchiveDelete, true), 
													GetRibbonHintHeadLine(TBMDCommandType.ctMailArchiveDelete), (int) TBMDCommandType.ctMailArchiveDelete, FParamObj.ADDINS_Icon, true);
					}

					// The attachment entry has no ribbon test, so it appears on every Outlook
					// ribbon this method is called for.
					if(FParamObj.ADDINS_Attachment) 
					{
						if(!this.AddArchivButton(AControl, ACollection, GetCaption(TBMDCommandType.ctMailArchiveAttachment), GetHint(TBMDCommandType.ctMailArchiveAttachment, true), 
														GetRibbonHintHeadLine(TBMDCommandType.ctMailArchiveAttachment), (int) TBMDCommandType.ctMailArchiveAttachment, FParamObj.ADDINS_Icon, true))
							lIsOk = false;
					}

					// The dialog entry appears only in the explorer, where
					// StartArchivedialogFromMenue works on the current selection.
					if( ((long)AControl.Ribbons & (long)ADXRibbons.msrOutlookExplorer) != 0 && FParamObj.ADDINS_Dialog) 
					{
						if(!this.AddArchivButton(AControl, ACollection, GetCaption(TBMDCommandType.ctMailArchiveOpenDialog), GetHint(TBMDCommandType.ctMailArchiveOpenDialog, true), 
														GetRibbonHintHeadLine(TBMDCommandType.ctMailArchiveOpenDialog), (int) TBMDCommandType.ctMailArchiveOpenDialog, FParamObj.ADDINS_Icon, true))
							lIsOk = false;
					}
				}

				// PowerPoint gets the same single default entry as Word and Excel.
				if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaPowerPoint)
				{
					lIsOk = this.AddArchivButton(AControl, ACollection, "VALNENEX Archiv", GetHint(TBMDCommandType.ctDefault, true), 
												GetRibbonHintHeadLine(TBMDCommandType.ctDefault), (int) TBMDCommandType.ctDefault, FParamObj.ADDINS_Icon, true);
				}
			}
			catch(System.Exception Ex)
			{
				// No step counter is kept here, so errors are reported with step 0.
				FParamObj.ShowErrorMessage("VALNENEXAddIn installieren", "Error in BMDCSADXTools.AddArchivRibbonButtons", 0, false, Ex.ToString());
			}

			return lIsOk;
		}


		/// <summary>
		/// Adds the Outlook-only internal entries (FIBU, task, the three ticket variants, log
		/// viewer and Einsatz) to the menu. They appear only on the explorer or mail-read ribbons,
		/// never on compose. Unlike the archive entries, each uses its own TBMDIcons image rather
		/// than ADDINS_Icon, and the three ticket commands share biTicket. A failing entry sets the
		/// result to false but does not stop the following ones.
		/// </summary>
		public bool AddVALNENEXInternRibbonButtons(ADXRibbonMenu AControl, System.ComponentModel.IContainer ACollection)
		{
			bool lIsOk;

			lIsOk = true;

			try
			{
				if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaOutlook)
				{
					// Either bit is enough, so a ribbon value that combines explorer and read also
					// passes.
					if( ((long)AControl.Ribbons & (long)ADXRibbons.msrOutlookExplorer) != 0  || ( ((long)AControl.Ribbons & (long)ADXRibbons.msrOutlookMailRead) != 0) )
					{
						if(FParamObj.ADDINS_FIBU) 
						{
							if(!this.AddArchivButton(AControl, ACollection, GetCaption(TBMDCommandType.ctFIBU), GetHint(TBMDCommandType.ctFIBU, true), 
														GetRibbonHintHeadLine(TBMDCommandType.ctFIBU), (int) TBMDCommandType.ctFIBU, (int) TBMDIcons.biBMDFIBU, true))
								lIsOk = false;
						}

						if(FParamObj.ADDINS_Task) 
						{
							if(!this.AddArchivButton(AControl, ACollection, GetCaption(TBMDCommandType.ctTask), GetHint(TBMDCommandType.ctTask, true), 
														GetRibbonHintHeadLine(TBMDCommandType.ctTask), (int) TBMDCommandType.ctTask, (int) TBMDIcons.biOutlookAufgabe, true))
								lIsOk = false;
						}

						if(FParamObj.ADDINS_Ticket) 
						{
							if(!this.AddArchivButton(AControl, ACollection,  GetCaption(TBMDCommandType.ctTicket), GetHint(TBMDCommandType.ctTicket, true), 
														GetRibbonHintHeadLine(TBMDCommandType.ctTicket), (int) TBMDCommandType.ctTicket, (int) TBMDIcons.biTicket, true))
								lIsOk = false;
						}

						if (FParamObj.ADDINS_TicketNew)
						{
							if (!this.AddArchivButton(AControl, ACollection, GetCaption(TBMDCommandType.ctTicketNew), GetHint(TBMDCommandType.ctTicketNew, true),
														GetRibbonHintHeadLine(TBMDCommandType.ctTicketNew), (int)TBMDCommandType.ctTicketNew, (int)TBMDIcons.biTicket, true))
								lIsOk = false;
						}

						if (FParamObj.ADDINS_TicketAdd)
						{
							if (!this.AddArchivButton(AControl, ACollection, GetCaption(TBMDCommandType.ctTicketAdd), GetHint(TBMDCommandType.ctTicketAdd, true),
														GetRibbonHintHeadLine(TBMDCommandType.ctTicketAdd), (int)TBMDCommandType.ctTicketAdd, (int)TBMDIcons.biTicket, true))
								lIsOk = false;
						}

						if (FParamObj.ADDINS_ShowLog) 
						{
							if(!this.AddArchivButton(AControl, ACollection, GetCaption(TBMDCommandType.ctShowLog), GetHint(TBMDCommandType.ctShowLog, true), 
														GetRibbonHintHeadLine(TBMDCommandType.ctShowLog), (int) TBMDCommandType.ctShowLog, (int) TBMDIcons.biViewLogfile, true))
								lIsOk = false;
						}
						
						if (FParamObj.ADDINS_Einsatz) 
						{
							if(!this.AddArchivButton(AControl, ACollection, GetCaption(TBMDCommandType.ctEinsatz), GetHint(TBMDCommandType.ctEinsatz, true), 
														GetRibbonHintHeadLine(TBMDCommandType.ctEinsatz), (int) TBMDCommandType.ctEinsatz, (int) TBMDIcons.biFieldService, true))
								lIsOk = false;
						}
					}
				}
			}
			catch(System.Exception Ex)
			{
				// Reported with step 0 because this method keeps no step counter.
				FParamObj.ShowErrorMessage("VALNENEXAddIn installieren", "Error in BMDCSADXTools.AddVALNENEXInternRibbonButtons", 0, false, Ex.ToString());
			}

			return lIsOk;
		}


		/// <summary>
		/// Adds one command to a ribbon menu, once per configured database. It acts only when
		/// AControl is an ADXRibbonMenu. For any other control it adds nothing and returns true.
		/// Entries are created at regular size. The result is false only when an exception was
		/// caught and logged.
		/// </summary>
		public bool AddArchivButton(IComponent AControl, System.ComponentModel.IContainer ACollection, 
										string ACaption, string AHint, string AScreenTip, int ACommandTag, int AImageIndex, bool ALargeSize)
		{
			bool lIsOk = true;
			int lStep = 1;

			try
				{
					if(AControl is ADXRibbonMenu)
					{
						lStep = 102;

						// With zero or one database a single button is added for ADDINS_DBList[0].
						// With an empty list that index throws, and the method returns false.
						if(FParamObj.ADDINS_DBList.Count() <= 1)
						{
							lStep = 103;
							ADXRibbonButton lRibbonButton = new ADXRibbonButton(ACollection);
							(AControl as ADXRibbonMenu).Controls.Add(lRibbonButton);

							lStep = 104;
							SetButtonProperties(lRibbonButton, (AControl as ADXRibbonMenu).Ribbons, ACaption, AHint, AScreenTip, FParamObj.ADDINS_DBList[0], 
												ACommandTag, AImageIndex, false) ;
							lStep = 105;

						}
						else
						{
							lStep = 106;
							// With several databases the command becomes a submenu. The submenu
							// gets the command's caption and hints but Tag -1, so only its child
							// buttons carry the command.
							ADXRibbonMenu lRibbonMenu = new ADXRibbonMenu(ACollection) ;
							(AControl as ADXRibbonMenu).Controls.Add(lRibbonMenu);
							lStep = 107;
							SetButtonProperties(lRibbonMenu, (AControl as ADXRibbonMenu).Ribbons, ACaption, AHint, AScreenTip,  FParamObj.ADDINS_DBList[0], 
	                                            -1, AImageIndex, false);


							// One button per database, captioned with the database name and
							// holding the same name in Description for OnArchivButtonClick.
							// Example: the list {"A","B"} gives a submenu with buttons "A" and
							// "B", both tagged ACommandTag.
							for (int lCount = 0; lCount < FParamObj.ADDINS_DBList.Count(); lCount++)
							{
								// The step counts up from 107, so an error at the first database
								// reports 108 and one at the second reports 109.
								lStep ++;
								ADXRibbonButton lRibbonButton = new ADXRibbonButton(lRibbonMenu.Container);
								lRibbonMenu.Controls.Add(lRibbonButton);
								SetButtonProperties(lRibbonButton, (AControl as ADXRibbonMenu).Ribbons, FParamObj.ADDINS_DBList[lCount], 
													   AHint, AScreenTip, FParamObj.ADDINS_DBList[lCount], 
													   ACommandTag, AImageIndex, false) ;


                            }

                            // Marks that every database button was added.
                            lStep = 200;
						}

					}

			}
			catch(System.Exception Ex)
			{
				// Failure of any part makes the whole entry count as failed for the caller.
				lIsOk = false;
				FParamObj.ShowErrorMessage("VALNENEXAddIn installieren", "Error in BMDCSADXTools.AddArchivButton", 0, false, Ex.ToString());
			}


			return lIsOk;
		}



		/// <summary>
		/// Applies the shared properties to one control, depending on its type. The branches cover
		/// split buttons, buttons, menus and separators, and a control of any other type is left
		/// unchanged. Every call takes a new GetAddInGUID suffix for the Id. Description carries
		/// the database name and Tag the command number, and these two values later drive
		/// OnArchivButtonClick. SuperTip receives AHint and ScreenTip receives the headline.
		/// </summary>
		public bool SetButtonProperties(IComponent AButton, ADXRibbons ARibbons, string ACaption, string AHint, string AScreenTip, string ADB,
										int ACommandTag, int AImageIndex, bool ALargeSize)
		{

			int lStep = 1;
			bool lIsOk = true;


			try
			{
				if(AButton is ADXRibbonSplitButton)
				{
					lStep = 2;

					(AButton as ADXRibbonSplitButton).Caption = ACaption;
					(AButton as ADXRibbonSplitButton).Id = "valnenexRibbonSplitButton" + GetAddInGUID() ;
					(AButton as ADXRibbonSplitButton).Description = ADB;
					(AButton as ADXRibbonSplitButton).Tag = ACommandTag ;
					(AButton as ADXRibbonSplitButton).Image = FParamObj.GetIconIndex(AImageIndex);
					(AButton as ADXRibbonSplitButton).SuperTip = AHint;
					(AButton as ADXRibbonSplitButton).ScreenTip = AScreenTip;
					(AButton as ADXRibbonSplitButton).Ribbons = ARibbons;

					// Large controls use the 32-pixel image list, regular ones the 16-pixel list.
					// The index from GetIconIndex is looked up in whichever list is set here.
					if(ALargeSize)
					{
						(AButton as ADXRibbonSplitButton).Size = ADXRibbonXControlSize.Large;
						(AButton as ADXRibbonSplitButton).ImageList = FParamObj.AddInsImagesFRM.VALNENEXImageList32;
						(AButton as ADXRibbonSplitButton).ImageTransparentColor = System.Drawing.Color.Transparent;
					}
					else
					{
						(AButton as ADXRibbonSplitButton).Size = ADXRibbonXControlSize.Regular;
						(AButton as ADXRibbonSplitButton).ImageList = FParamObj.AddInsImagesFRM.VALNENEXImageList16;
						(AButton as ADXRibbonSplitButton).ImageTransparentColor = System.Drawing.Color.Transparent;
					}

					(AButton as ADXRibbonSplitButton).Visible = true;

					(AButton as ADXRibbonSplitButton).OnClick += new ADXRibbonOnAction_EventHandler(this.OnArchivButtonClick);
				}

				// Same properties as the split-button branch, for a plain button, which also gets
				// the click handler.
				if(AButton is ADXRibbonButton)
				{
					lStep = 3;

					(AButton as ADXRibbonButton).Caption = ACaption;
					(AButton as ADXRibbonButton).Id = "valnenexRibbonButton" + GetAddInGUID() ;
					(AButton as ADXRibbonButton).Tag = ACommandTag;
					(AButton as ADXRibbonButton).Description = ADB;
					(AButton as ADXRibbonButton).Image = FParamObj.GetIconIndex(AImageIndex);
					(AButton as ADXRibbonButton).SuperTip = AHint;
					(AButton as ADXRibbonButton).Ribbons = ARibbons;

					if(ALargeSize)
					{
						(AButton as ADXRibbonButton).Size = ADXRibbonXControlSize.Large;
						(AButton as ADXRibbonButton).ImageList = FParamObj.AddInsImagesFRM.VALNENEXImageList32;
						(AButton as ADXRibbonButton).ImageTransparentColor = System.Drawing.Color.Transparent;
					}
					else
					{
						(AButton as ADXRibbonButton).Size = ADXRibbonXControlSize.Regular;
						(AButton as ADXRibbonButton).ImageList = FParamObj.AddInsImagesFRM.VALNENEXImageList16;
						(AButton as ADXRibbonButton).ImageTransparentColor = System.Drawing.Color.Transparent;
					}

					(AButton as ADXRibbonButton).Visible = true;

					(AButton as ADXRibbonButton).ScreenTip = AScreenTip;

					(AButton as ADXRibbonButton).OnClick += new ADXRibbonOnAction_EventHandler(this.OnArchivButtonClick);
				}

				// Menus get the same appearance properties but no click handler. A menu only opens
				// its items, so its Tag is never read by OnArchivButtonClick.
				if(AButton is ADXRibbonMenu)
				{
					lStep = 4;

					(AButton as ADXRibbonMenu).Caption = ACaption;
					(AButton as ADXRibbonMenu).Id = "valnenexRibbonMenu" + GetAddInGUID() ;
					(AButton as ADXRibbonMenu).Description = ADB;
					(AButton as ADXRibbonMenu).Tag = ACommandTag ;
					(AButton as ADXRibbonMenu).Image = FParamObj.GetIconIndex(AImageIndex);
					(AButton as ADXRibbonMenu).SuperTip = AHint;
					(AButton as ADXRibbonMenu).Ribbons = ARibbons;

					if(ALargeSize)
					{
						(AButton as ADXRibbonMenu).Size = ADXRibbonXControlSize.Large;
						(AButton as ADXRibbonMenu).ImageList = FParamObj.AddInsImagesFRM.VALNENEXImageList32;
						(AButton as ADXRibbonMenu).ImageTransparentColor = System.Drawing.Color.Transparent;
					}
					else
					{
						(AButton as ADXRibbonMenu).Size = ADXRibbonXControlSize.Regular;
						(AButton as ADXRibbonMenu).ImageList = FParamObj.AddInsImagesFRM.VALNENEXImageList16;
						(AButton as ADXRibbonMenu).ImageTransparentColor = System.Drawing.Color.Transparent;
					}

					(AButton as ADXRibbonMenu).Visible = true;
				}

				// Separators only need an Id and their ribbon flags. The caption, hint, tag and
				// image arguments are not used.
				if(AButton is ADXRibbonMenuSeparator)
				{
					lStep = 5;

					(AButton as ADXRibbonMenuSeparator).Id = "valnenexRibbonMenuSeparator" + GetAddInGUID() ;
					(AButton as ADXRibbonMenuSeparator).Ribbons = ARibbons;

				}

			}
			catch(System.Exception Ex)
			{
				// The error is logged with the branch step (2 to 5). The method still returns
				// lIsOk.
				FParamObj.ShowErrorMessage("VALNENEXAddIn installieren", "Error in BMDCSADXTools.SetButtonProperties", lStep, false, Ex.ToString());
			}

			return lIsOk;
		}


		/// <summary>
		/// Returns a new Id suffix on each call by raising the counter before formatting it.
		/// Example: after two earlier calls the counter is 1002, so this call returns
		/// "_BMDGUID_1003". Ribbon control Ids must not repeat, which is why every control built
		/// here takes a fresh value.
		/// </summary>
		private string GetAddInGUID()
		{
			FIntRibbonGUID ++;
			return "_BMDGUID_" + FIntRibbonGUID.ToString();
		}


		// Event-Handler für Ribbonschaltflächen ---------------------------------
		private void adxRibbonButtonAbout_OnClick(object sender, IRibbonControl control, bool pressed)
		{
			// Shows the info dialog with a fixed first argument, the host name for the clicking
			// button's ribbon flags, and the first configured database.
			FParamObj.ShowInfo("Microsoft Word", this.GetInfoHostName((sender as ADXRibbonButton).Ribbons), "Info...", FParamObj.ADDINS_DBList[0]);
		}

		/// <summary>
		/// Opens the pop-up directly under the clicked command-bar button. Left stays the same and
		/// Top moves down by the button height plus one. Example: a button at Top 100 with Height
		/// 22 opens the menu at Top 123. ContextMenuStrip.Show(int, int) takes these as screen
		/// coordinates.
		/// </summary>
		private void OnArchivButton2007Click(object sender)
		{
			int Left, Top;

			    Left = ((sender as ADXCommandBarButton).Left);
				Top = ((sender as ADXCommandBarButton).Top + (sender as ADXCommandBarButton).Height) + 1;

			this.ShowPopup(Left, Top);

		}

		/// <summary>
		/// Shared click handler for ribbon buttons and split buttons. It reads back what
		/// SetButtonProperties stored: Tag as the command, Description as the database, and Ribbons
		/// to tell the explorer from an inspector. A sender of any other type keeps the defaults:
		/// explorer, ctDefault and "UNKNOWN".
		/// </summary>
		private void OnArchivButtonClick(object sender, IRibbonControl control, bool pressed)
		{
			string lDB = "UNKNOWN";
			int lStep = 1;
			TBMDCommandType lCommandType;
			bool lOnInspector = false;
			ADXRibbons lSupportedRibbons = ADXRibbons.msrOutlookExplorer ;


			try
			{
				lDB = "UNKNOWN";
				lCommandType = TBMDCommandType.ctDefault;

				if(sender is ADXRibbonButton)
				{
					lSupportedRibbons = (sender as ADXRibbonButton).Ribbons;
					lDB = (sender as ADXRibbonButton).Description;
					// Tag holds the boxed int set by SetButtonProperties, and the cast turns it
					// back into the command.
					lCommandType = (TBMDCommandType)(sender as ADXRibbonButton).Tag;
					// This is an exact equality test, so the inspector flag is true only when the
					// control's ribbon value is exactly mail read or exactly compose. A value
					// combining several ribbons counts as explorer.
					lOnInspector = ((sender as ADXRibbonButton).Ribbons == ADXRibbons.msrOutlookMailRead) || ((sender as ADXRibbonButton).Ribbons == ADXRibbons.msrOutlookMailCompose);
				}
				if(sender is ADXRibbonSplitButton)
				{
					lSupportedRibbons = (sender as ADXRibbonSplitButton).Ribbons;
					lDB = (sender as ADXRibbonSplitButton).Description;
					lCommandType = (TBMDCommandType)(sender as ADXRibbonSplitButton).Tag;
					lOnInspector = ((sender as ADXRibbonSplitButton).Ribbons == ADXRibbons.msrOutlookMailRead) || ((sender as ADXRibbonSplitButton).Ribbons == ADXRibbons.msrOutlookMailCompose);
				}

				// All ribbon commands end here, so the disabled check and the host dispatch in
				// StartAddInFunction apply to every button.
				this.StartAddInFunction(lSupportedRibbons, lOnInspector, lCommandType, lDB);
			}
			catch(System.Exception Ex)
			{
				FParamObj.ShowErrorMessage("VALNENEXAddIn installieren", "Error in BMDCSADXTools.OnArchivButtonClick", lStep, false, Ex.ToString());
			}
		}

		/// <summary>
		/// Runs one command. It first asks IsApplicationDisabled whether this host is disabled. If
		/// it is, it shows the returned error and solution text and does nothing else. Otherwise
		/// ctInfo shows the info dialog, ctMailArchiveOpenDialog opens the archive dialog for the
		/// explorer selection, and any other command is passed to the archive routine for the
		/// current host. Only the Outlook routine also receives the inspector flag and the command
		/// type. Word, Excel and PowerPoint get just the database.
		/// </summary>
		public void StartAddInFunction(ADXRibbons ARibbons, bool AOnInspector, TBMDCommandType ACommandType, string ADB)
		{
			string lErrorText = "";
			string lErrorSolution = "";
			int lStep = 0;


			try
			{
				FParamObj.ShowStepInfo("StartAddInFunction", lStep, "Show Info: --------------------- Funktion: " + FParamObj.GetNameFromCommandType(ACommandType) + " ----------------------");

				lStep = 1;
				// lErrorText and lErrorSolution are filled through ref by the check and are only
				// used when it returns true.
				if (BMDCSAddInsFunction.IsApplicationDisabled(FParamObj, this.FAddInModule.SupportedApps, ref lErrorText, ref lErrorSolution))
				{
					lStep = 2;
					FParamObj.ShowInfo(lErrorText, this.GetInfoHostName(ARibbons), lErrorSolution, ADB);
				}
				else
				{
                    lStep = 3;

                    if (ACommandType == TBMDCommandType.ctInfo)
					{
						lStep = 4;
						FParamObj.ShowInfo(FAddInModule.AddinName, this.GetInfoHostName(ARibbons), "Info...", ADB);
					}
					else
					{
						lStep = 5;
						if (ACommandType == TBMDCommandType.ctMailArchiveOpenDialog)
						{
							lStep = 6;
							// The dialog path takes the mail from the explorer selection, so the
							// database passed in is not used for it.
							this.StartArchivedialogFromMenue();
						}
						else
						{ 
							lStep = 7;

							// Each test compares SupportedApps for equality, so at most one host
							// routine runs. For any other host value nothing is archived.
							if (FAddInModule.SupportedApps == ADXOfficeHostApp.ohaOutlook)
							{
								BMDCSAddInsFunction.ArchivOutlookDocument(this.FAddInModule.HostApplication, FParamObj, AOnInspector, null, 
																			 ACommandType, ADB) ;
							}

							if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaWord)
							{
								BMDCSAddInsFunction.ArchivWordDocument(this.FAddInModule.HostApplication, FParamObj, ADB) ;
							}

							if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaExcel)
							{
								BMDCSAddInsFunction.ArchivExcelDocument(this.FAddInModule.HostApplication, FParamObj, ADB);
							}

							if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaPowerPoint)
							{
								BMDCSAddInsFunction.ArchivPowerPointDocument(this.FAddInModule.HostApplication, FParamObj, ADB);
							}
						}
                    }
				}

				// Logged only on success. A thrown exception skips this line and goes to the
				// catch.
				FParamObj.ShowStepInfo("StartAddInFunction", lStep, "Show Info: --------------------- Ende StartAddInFunction ----------------------");
			}
			catch(System.Exception Ex)
			{
				FParamObj.ShowErrorMessage("StartAddInFunction", "Error in BMDCSADXTools.StartAddInFunction", lStep, true, Ex.ToString());
			}
		}

		/// <summary>
		/// Does nothing until CreatePopUp has run, which only happens on the Outlook 2007
		/// command-bar path.
		/// </summary>
		public void ShowPopup(int ALeft, int ATop)
		{
			if(FPopUp != null)
			{ 
				FPopUp.Show(ALeft, ATop);
			}
		}

		/// <summary>
		/// Makes a pop-up item usable. With more than one database, and for any command other than
		/// ctInfo, it adds one sub-item per database and only the sub-items get the click handler,
		/// so the parent just opens the list. With zero or one database, or for ctInfo, the item
		/// itself gets the handler. Example: the item "Archivieren" with databases {"X","Y"} gets
		/// the sub-items "Archivieren (X)" and "Archivieren (Y)".
		/// </summary>
		private void AddDBItems(ToolStripMenuItem AMenuItem)
		{
			ToolStripMenuItem lMenuItem = null;
			int lStep;


			lStep = 1;
			try
			{
				TBMDCommandType lCommandType;


				// The Tag was set as a boxed int by AddMenuItem, and unboxing it as the enum works
				// because the enum has the same underlying type.
				lCommandType = (TBMDCommandType) AMenuItem.Tag ;

				lStep = 2;
				if(FParamObj.ADDINS_DBList.Count() > 1 && lCommandType != TBMDCommandType.ctInfo)
				{

					for(Int32 lCount = 0; lCount<FParamObj.ADDINS_DBList.Count(); lCount++)
					{
						lMenuItem = new ToolStripMenuItem();
						lStep = 3;
						// Each sub-item carries the parent's command, so PopUpMenuItem_Click needs
						// only the sub-item to know what to run.
						lMenuItem.Tag = (int)lCommandType;
						// The sub-item takes its Image directly from the 16-pixel list instead of
						// using an index.
						lMenuItem.Image = FParamObj.AddInsImagesFRM.VALNENEXImageList16.Images[FParamObj.ADDINS_Icon];
						lMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta ;
						// The caption carries the database name, which PopUpMenuItem_Click
						// recovers from the text through GetDBString.
						lMenuItem.Text = GetDBCaption(AMenuItem.Text, lCount);
						lStep = 4;
						AMenuItem.DropDownItems.Add(lMenuItem);
						lStep = 5;
						lMenuItem.Click += new System.EventHandler(this.PopUpMenuItem_Click);
					}
				}
				else
				{
					lStep = 6;
					AMenuItem.Click += new System.EventHandler(this.PopUpMenuItem_Click);
				}

			}
			catch(System.Exception Ex)
			{
				// The error is only logged. Sub-items added before the failure stay on the parent.
				lMenuItem = null;
				FParamObj.ShowErrorMessage("VALNENEXAddIn installieren", "Error in BMDCSADXTools.AddDBItems", lStep, false, Ex.ToString());
			}
		}

		/// <summary>
		/// Appends the database name in parentheses when the index is within the list and the
		/// trimmed name is not "UNKNOWN". Otherwise it returns the caption unchanged. Example:
		/// "Archivieren" with index 1 of {"A","B"} gives "Archivieren (B)", and an index of 2 or -1
		/// leaves "Archivieren".
		/// </summary>
		private string GetDBCaption(string ACaption, int AIndex)
		{
			string lString;



			lString = ACaption;

			if(AIndex >= 0 && AIndex < FParamObj.ADDINS_DBList.Count() &&
				FParamObj.ADDINS_DBList[AIndex].Trim() != "UNKNOWN")			
			{
				lString = ACaption + " (" + FParamObj.ADDINS_DBList[AIndex] + ")";
			}

			return lString;
		}

		/// <summary>
		/// Creates one top-level pop-up item for a command and attaches its database sub-items or
		/// click handler through AddDBItems. ImageIndex refers to FPopUp.ImageList, which
		/// CreatePopUp sets before adding items. The method returns null if building the item
		/// fails.
		/// </summary>
		private ToolStripMenuItem AddMenuItem(TBMDCommandType ACommandType)
		{
			ToolStripMenuItem lMenuItem = null;
			int lStep;


			lStep = 1;
			try
			{
				lMenuItem = new ToolStripMenuItem();

				lStep = 2;
				lMenuItem.Tag = (int)ACommandType;
				lMenuItem.ImageIndex = FParamObj.ADDINS_Icon;
				lMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta ;
				// The text from GetCaption is also the base that GetDBCaption extends with
				// database names.
				lMenuItem.Text = GetCaption(ACommandType);
				lStep = 3;
				AddDBItems(lMenuItem);
			}
			catch(System.Exception Ex)
			{
				lMenuItem = null;
				FParamObj.ShowErrorMessage("VALNENEXAddIn installieren", "Error in BMDCSADXTools.AddMenuItem", lStep, false, Ex.ToString());
			}

			return lMenuItem;
		}

		/// <summary>
		/// Builds the pop-up menu once. A second call leaves the existing menu unchanged. The order
		/// is fixed: the default archive item first, then each item whose flag is on in the order
		/// below, and Info last. Example: with only ADDINS_Attachment on, the menu shows default,
		/// attachment and Info.
		/// </summary>
		private void CreatePopUp(System.ComponentModel.IContainer components)
		{
			int lStep;

			lStep = 1;
			
			try
			{
			
				if(FPopUp == null)
				{
					lStep = 2;
					// Registered with the component container, which takes part in disposing it.
					FPopUp = new ContextMenuStrip(components);
					// The image list must be set before the items are added, because AddMenuItem
					// uses an ImageIndex into it.
					FPopUp.ImageList = FParamObj.AddInsImagesFRM.VALNENEXImageList16 ;
					FPopUp.Name = "MSArchiv";

					lStep = 3;
					ToolStripMenuItem lMenuItem = AddMenuItem(TBMDCommandType.ctDefault);
					FPopUp.Items.Add(lMenuItem);

					lStep = 4;
					if(FParamObj.ADDINS_MailDelete) 
					{
						lMenuItem = AddMenuItem(TBMDCommandType.ctMailArchiveDelete);
						FPopUp.Items.Add(lMenuItem);
					}

					lStep = 5;
					if(FParamObj.ADDINS_Attachment) 
					{
						lMenuItem = AddMenuItem(TBMDCommandType.ctMailArchiveAttachment);
						FPopUp.Items.Add(lMenuItem);					
					}

					lStep = 6;
					if(FParamObj.ADDINS_Dialog) 
					{
						lMenuItem = AddMenuItem(TBMDCommandType.ctMailArchiveOpenDialog);
						FPopUp.Items.Add(lMenuItem);	
					}

					lStep = 7;
					if(FParamObj.ADDINS_FIBU) 
					{
						lMenuItem = AddMenuItem(TBMDCommandType.ctFIBU);
						FPopUp.Items.Add(lMenuItem);	
					}
					
					lStep = 8;
					if(FParamObj.ADDINS_Task) 
					{
						lMenuItem = AddMenuItem(TBMDCommandType.ctTask);
						FPopUp.Items.Add(lMenuItem);	
					}

					lStep = 9;
					if(FParamObj.ADDINS_Ticket) 
					{
						lMenuItem = AddMenuItem(TBMDCommandType.ctTicket);
						FPopUp.Items.Add(lMenuItem);	
					}

					lStep = 9;
					if (FParamObj.ADDINS_TicketNew)
					{
						lMenuItem = AddMenuItem(TBMDCommandType.ctTicketNew);
						FPopUp.Items.Add(lMenuItem);
					}

					lStep = 9;
					if (FParamObj.ADDINS_TicketAdd)
					{
						lMenuItem = AddMenuItem(TBMDCommandType.ctTicketAdd);
						FPopUp.Items.Add(lMenuItem);
					}

					lStep = 10;
					if(FParamObj.ADDINS_ShowLog) 
					{
						lMenuItem = AddMenuItem(TBMDCommandType.ctShowLog);
						FPopUp.Items.Add(lMenuItem);	
					}

					lStep = 11;
					if(FParamObj.ADDINS_Einsatz) 
					{
						lMenuItem = AddMenuItem(TBMDCommandType.ctEinsatz);
						FPopUp.Items.Add(lMenuItem);	
					}

					lStep = 12;
					// Info is always added, whatever the flags are.
					lMenuItem = AddMenuItem(TBMDCommandType.ctInfo);
					FPopUp.Items.Add(lMenuItem);	

					lStep = 13;
				}    
			}
			catch(System.Exception Ex)
			{
				FParamObj.ShowErrorMessage("VALNENEXAddIn installieren", "Error in BMDCSADXTools.CreatePopUp", lStep, false, Ex.ToString());
			}

		}

		/// <summary>
		/// Handles clicks on pop-up items and sub-items. It gets the database from the item's text
		/// through GetDBString and the command from its Tag. It always passes the explorer ribbon
		/// with the inspector flag false, because the pop-up exists only for the Outlook 2007
		/// explorer command bar.
		/// </summary>
		private void PopUpMenuItem_Click(object sender, System.EventArgs e)
		{
			int lStep = 1;

			try
			{
				string lDB = "UNKNOWN";

				if(sender is ToolStripMenuItem) 
				{
					lStep = 3;
					ToolStripMenuItem lButton = sender as ToolStripMenuItem;
					lStep = 4;
					String lString = lButton.Text;
					lDB = FParamObj.GetDBString(lString);
					lStep = 5;
					StartAddInFunction(ADXRibbons.msrOutlookExplorer, false, (TBMDCommandType) lButton.Tag, lDB);
				}
			}
			catch(System.Exception Ex)
			{
				FParamObj.ShowErrorMessage("VALNENEXAddIn installieren", "Error in BMDCSADXTools.PopUpMenuItem_Click", lStep, false, Ex.ToString());
			}
		}

		/// <summary>
		/// Returns the label for a command. ctInfo gets the localized Info text on every host.
		/// Outlook gets the localized "Archivieren" label, replaced by the command-specific one
		/// when it matches. Word, Excel and PowerPoint keep a fixed, non-localized label for every
		/// other command. Each lookup passes a text group, a text number and the language setting,
		/// with German text as the last argument.
		/// </summary>
		public string GetCaption(TBMDCommandType ACommandType)
		{
			string lString = "VALNENEX Archiv";

            if (ACommandType == TBMDCommandType.ctInfo)
			{
				lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 86, '0', FParamObj.ADDINS_Language, "Info...");
			}
			else
			{
				if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaOutlook)
				{
					lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 70, '0', FParamObj.ADDINS_Language, "Archivieren");

					// These are independent if statements on distinct command values, so at most
					// one replaces the default Outlook label.
					if(ACommandType == TBMDCommandType.ctMailArchiveClose)
					{ 
						lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 52, '0', FParamObj.ADDINS_Language, "Archivieren und schließen");
					}

					if(ACommandType == TBMDCommandType.ctMailArchiveSend)
					{ 
						lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 53, '0', FParamObj.ADDINS_Language, "Archivieren und senden");
					}

					if(ACommandType == TBMDCommandType.ctMailArchiveAttachment) 
					{
						lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 54, '0', FParamObj.ADDINS_Language, "Anhang archivieren");
					}
					
					if(ACommandType == TBMDCommandType.ctMailArchiveDelete) 
					{
						lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 57, '0', FParamObj.ADDINS_Language, "Archivieren und löschen");
					}

					if(ACommandType == TBMDCommandType.ctMailArchiveOpenDialog) 
					{
						lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 167, '0', FParamObj.ADDINS_Language, "Dialog für halbautomatische Archivierung öffnen");
					}

					if(ACommandType == TBMDCommandType.ctTask) 
					{
						lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 55, '0', FParamObj.ADDINS_Language, "Aufgabe anlegen");
					}

					if(ACommandType == TBMDCommandType.ctFIBU) 
					{
						lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 157, '0', FParamObj.ADDINS_Language, "An FIBU senden");
					}

					
					if(ACommandType == TBMDCommandType.ctTicket) 
					{
						lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 136, '0', FParamObj.ADDINS_Language, "Ticket anlegen");
					}

					if (ACommandType == TBMDCommandType.ctTicketNew)
					{
						lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 171, '0', FParamObj.ADDINS_Language, "Neues Ticket anlegen");
					}

					if (ACommandType == TBMDCommandType.ctTicketAdd)
					{
						lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 172, '0', FParamObj.ADDINS_Language, "Zu Ticket hinzufügen");
					}

					if (ACommandType == TBMDCommandType.ctShowLog) 
					{
						lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 92, '0', FParamObj.ADDINS_Language, "Logdatei ansehen");
					} 

					if (ACommandType == TBMDCommandType.ctEinsatz) 
					{
						lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 132, '0', FParamObj.ADDINS_Language, "Einsatz anlegen");
					} 
				}
			}

			return lString;
		}

		/// <summary>
		/// Returns the tooltip text. Word, Excel and PowerPoint each have one hint that ignores the
		/// command. Outlook starts from the plain archive hint and replaces it for the matching
		/// command. Any other host gets an empty string. When AWithVersionText is true, a fixed
		/// version suffix in parentheses is appended, even to the empty string.
		/// </summary>
		public string GetHint(TBMDCommandType ACommandType, bool AWithVersionText)
		{
			string lString = "";

			if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaWord)
			{
				lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 1, '0', FParamObj.ADDINS_Language, "Das Dokument wird gespeichert und in das VALNENEX Archiv gesendet");
			}

			if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaExcel)
			{
				lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 3, '0', FParamObj.ADDINS_Language, "Die Tabelle wird in das VALNENEX Archiv gesendet");
			}

			if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaOutlook)
			{
				lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 75, '0', FParamObj.ADDINS_Language, "Das Mail wird archiviert");

				if(ACommandType == TBMDCommandType.ctMailArchiveClose)
				{ 
					lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 71, '0', FParamObj.ADDINS_Language, "Das Mail wird archiviert und geschlossen");
				}
					
				if(ACommandType == TBMDCommandType.ctMailArchiveSend)
				{ 
					lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 72, '0', FParamObj.ADDINS_Language, "Das Mail wird archiviert und versendet");
				}

				if(ACommandType == TBMDCommandType.ctMailArchiveAttachment) 
				{
					lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 73, '0', FParamObj.ADDINS_Language, "Der Anhang des Mails wird archiviert");
				}

				if(ACommandType == TBMDCommandType.ctMailArchiveOpenDialog) 
				{
					lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 158, '0', FParamObj.ADDINS_Language, "Der Dialog für die halbautomatische Archivierung wird geöffnet");
				}

				if(ACommandType == TBMDCommandType.ctMailArchiveDelete) 
				{
					lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 74, '0', FParamObj.ADDINS_Language, "Das Mail wird archiviert und gelöscht");
				}

				if (ACommandType == TBMDCommandType.ctTask) 
				{
					lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 55, '0', FParamObj.ADDINS_Language, "Als NTCS-Aufgabe speichern");
				}

				if(ACommandType == TBMDCommandType.ctFIBU) 
				{
					lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 158, '0', FParamObj.ADDINS_Language, "Anhang an NTCS-FIBU senden");
				}

				if(ACommandType == TBMDCommandType.ctTicket) 
				{
					lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 56, '0', FParamObj.ADDINS_Language, "Ticket");
				}

				if (ACommandType == TBMDCommandType.ctTicketNew)
				{
					lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 173, '0', FParamObj.ADDINS_Language, "Das Mail wird einem neuen Ticket zugeordnet!");
				}

				if (ACommandType == TBMDCommandType.ctTicketAdd)
				{
					lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 174, '0', FParamObj.ADDINS_Language, "Das Mail wird einem bestehenden Ticket zugeordnet!");

				}

				if (ACommandType == TBMDCommandType.ctShowLog) 
				{
					lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 93, '0', FParamObj.ADDINS_Language, "Die Logdatei wird mit dem Logviewer geöffnet");
				}

				if (ACommandType == TBMDCommandType.ctEinsatz) 
				{
					lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 133, '0', FParamObj.ADDINS_Language, "Aus dem eMail wird ein Einsatz angelegt");
				}
			}

			if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaPowerPoint)
			{
				lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 4, '0', FParamObj.ADDINS_Language, "Die Präsentation wird in das VALNENEX Archiv gesendet");
			}

			// Every call site in this code passes true, so every tooltip built here carries the
			// suffix.
			if(AWithVersionText)
			{
				lString += " (V: NTCS 2015  (2.5.49) .Net)" ;
			}


			return lString ;
		}

		/// <summary>
		/// Returns the headline used as ScreenTip. For Outlook it reuses GetCaption, so the
		/// headline matches the entry's caption. The other three hosts have one fixed headline
		/// each, and any other host gets an empty string.
		/// </summary>
		public string GetRibbonHintHeadLine(TBMDCommandType ACommandType)
		{
			string lString = "";

			if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaWord)
			{
				lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 88, '0', FParamObj.ADDINS_Language, "Dokument archvieren");
			}

			if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaExcel)
			{
				lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 89, '0', FParamObj.ADDINS_Language, "Tabelle archvieren");
			}

			if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaOutlook)
			{
				lString = this.GetCaption(ACommandType);
			}
            
            if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaPowerPoint)
			{
				lString = VALNENEX.Tools.VALNENEXBasicTools.LoadNLSStringEx(80061, 90, '0', FParamObj.ADDINS_Language, "Präsentation archvieren");
			}

			return lString ;
		}

		/// <summary>
		/// Builds the host label for the info dialog: "MS " plus the module's HostName, followed by
		/// a suffix only when the ribbon value is exactly one of the three Outlook ribbons.
		/// Example: HostName "H" with the mail-read ribbon gives "MS H (MailRead)", while a
		/// combined flag value gives just "MS H".
		/// </summary>
		public string GetInfoHostName(ADXRibbons ARibbons)
		{
			string lString = "MS " + FAddInModule.HostName;

			if(ARibbons == ADXRibbons.msrOutlookExplorer)
			{
				lString += " (Explorer)";
			}

			if(ARibbons == ADXRibbons.msrOutlookMailRead)
			{
				lString += " (MailRead)";
			}

			if(ARibbons == ADXRibbons.msrOutlookMailCompose)
			{
				lString += " (MailCompose)";
			}


			return lString;
		}

		/// <summary>
		/// Returns the two-letter log prefix for the host, falling back to "MS" when SupportedApps
		/// is none of the four hosts. InitializeComponent stores the result in ADDINS_LogShortStr.
		/// </summary>
		public string GetLogAppShortString()
		{
			string lString = "MS";

			if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaWord)
			{
				lString = "WW";
			}

			if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaExcel)
			{
				lString = "EX";
			}

			if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaOutlook)
			{
				lString = "OL";
			}

			if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaPowerPoint)
			{
				lString = "PP";
			}

			return lString;
		}

		/// <summary>
		/// Runs while Outlook sends an item. For a mail that passes CheckMailItem and is not yet
		/// marked sent, it first clears the mail's database user properties. It then starts one
		/// send-time archiving method, in this priority: the archive dialog, background marking
		/// when mail archiving and send-mail are on, or marking with the database chosen in the
		/// add-in when SentFromAddInSwitch is set. Example: with the dialog off and both mail flags
		/// on, the mail is marked with ctMailArchiveBackground and an empty database. lString
		/// collects the chosen path so the error message names it.
		/// </summary>
		public void OutlookItemSend(object sender, AddinExpress.MSO.ADXOlItemSendEventArgs e)
		{
			int lStep = 1;
			string lString = "OutlookItemSend";
			MailItem lMailItem = null;

			try
			{
				FParamObj.ShowStepInfo("StartAddInFunction", lStep, "TRUE  --------------- Start Funktion: OutlookItemSend ----------------------");

				// Becomes null when the sent item is not a MailItem, for example a meeting
				// request.
				lMailItem = e.Item as MailItem;

				// Sent is read only after CheckMailItem has returned true, because &&
				// short-circuits.
				if(BMDCSAddInsFunction.CheckMailItem(FParamObj, lMailItem, true) && !lMailItem.Sent) 
				{
					// Datenbankkz löschen
					lStep = 2;
					// Runs before any archiving path is chosen, so database marks already on the
					// mail are cleared even when no archiving method is on.
					BMDCSAddInsFunction.ClearMailUserProperties(FParamObj, lMailItem, false);

					if(FParamObj.ADDINS_Dialog ||
						(FParamObj.ADDINS_Mail_Enable && FParamObj.ADDINS_Mail_SendMail) ||
						FParamObj.SentFromAddInSwitch ) 

					{
						lStep = 3;

						if (FParamObj != null && FAddInModule != null)
						{
							lStep = 4;
							if (FAddInModule.SupportedApps == ADXOfficeHostApp.ohaOutlook)
							{
								lStep = 5;
								// The `as` cast gives the typed Outlook application needed by the
								// routines below. The branch is reached only when SupportedApps is
								// Outlook.
								Microsoft.Office.Interop.Outlook._Application lOutlookApp = FAddInModule.HostApplication as Microsoft.Office.Interop.Outlook._Application;

								if (FParamObj.ADDINS_Dialog)
								{
									lStep = 6;
									lString += ".StartArchiveDialog";
									BMDCSAddInsFunction.StartArchiveDialog(FParamObj, lOutlookApp, lMailItem, true, false);
									FParamObj.ShowStepInfo("StartAddInFunction", lStep, "TRUE  --------------------- Funktion: " + lString + " ----------------------");
								}
								else if (FParamObj.ADDINS_Mail_Enable && FParamObj.ADDINS_Mail_SendMail)
								{
									lStep = 7;
									lString += ".MarkSendMailItem(ctMailArchiveBackground)";
									BMDCSAddInsFunction.MarkSendMailItem(lOutlookApp, FParamObj, BMDCSAddInsFunction.GetMailSubject(lMailItem.Subject), TBMDCommandType.ctMailArchiveBackground, "", true);
									FParamObj.ShowStepInfo("StartAddInFunction", lStep, "TRUE  --------------------- Funktion: " + lString + " ----------------------");
								}
								else if (FParamObj.SentFromAddInSwitch)
								{
									lStep = 8;
									lString += ".MarkSendMailItem(ctMailArchiveSend)";
									// Unlike the background path, this path passes the database
									// remembered in SentFromAddInDB.
									BMDCSAddInsFunction.MarkSendMailItem(lOutlookApp, FParamObj, BMDCSAddInsFunction.GetMailSubject(lMailItem.Subject), TBMDCommandType.ctMailArchiveSend, FParamObj.SentFromAddInDB, true);
									FParamObj.ShowStepInfo("StartAddInFunction", lStep, "TRUE  --------------------- Funktion: " + lString + " ----------------------");
								}

							}
						}

					}
					else
					{
						// Logged when none of the three methods is on, so this send is not
						// archived.
						FParamObj.ShowStepInfo("StartAddInFunction", lStep, "Es ist kein System zur (halb)automatischen Archivierung gesendeter Mails eingeschalten!");
					}

				}
				FParamObj.ShowStepInfo("StartAddInFunction", lStep, "TRUE  --------------- Ende Funktion: OutlookItemSend -----------------------");
			}
			catch(System.Exception Ex)
			{
				FParamObj.ShowErrorMessage("OutlookItemSend", "Error in BMDCSADXTools." + lString, lStep, false, Ex.ToString());
			}

		}

		/// <summary>
		/// Opens the archive dialog for the mail selected in the active explorer. Every condition
		/// must hold: ADDINS_Dialog is on, the host is Outlook, an explorer is active, its current
		/// folder holds mail or post items, exactly one item is selected, and that item is a
		/// MailItem that passes CheckMailItem. If any condition fails it only writes the log line.
		/// Each ActiveExplorer() call is a separate COM call to Outlook.
		/// </summary>
		public void StartArchivedialogFromMenue()
		{
			int lStep = 1;
			MailItem lMailItem = null;

			try
			{
				if (FParamObj != null && FAddInModule != null && FParamObj.ADDINS_Dialog) 
				{
					lStep = 2;
					if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaOutlook)
					{
						lStep = 3;
						Microsoft.Office.Interop.Outlook._Application lOutlookApp = this.FAddInModule.HostApplication as Microsoft.Office.Interop.Outlook._Application ;

						if(lOutlookApp.ActiveExplorer() != null && lOutlookApp.ActiveExplorer().CurrentFolder != null)
						{
							if (lOutlookApp.ActiveExplorer().CurrentFolder.DefaultItemType == Microsoft.Office.Interop.Outlook.OlItemType.olMailItem || 
								lOutlookApp.ActiveExplorer().CurrentFolder.DefaultItemType == Microsoft.Office.Interop.Outlook.OlItemType.olPostItem) 
							{
								lStep = 4;
								if(lOutlookApp.ActiveExplorer().Selection != null) 
								{
									lStep = 5;
									// With several selected items the dialog is not opened at all.
									if(lOutlookApp.ActiveExplorer().Selection.Count == 1) 
									{
										lStep = 6;
										// Outlook's Selection collection is 1-based, so [1] is the
										// only selected item. The `as` cast yields null for a post
										// item or any other non-mail item.
										lMailItem = lOutlookApp.ActiveExplorer().Selection[1] as MailItem;

										if(BMDCSAddInsFunction.CheckMailItem(FParamObj, lMailItem, true)) 
										{
											lStep = 7;
											BMDCSAddInsFunction.StartArchiveDialog(FParamObj, lOutlookApp, lMailItem, false, true);
										}
									}
								}
							}
						}
					}
				}
				FParamObj.ShowStepInfo("BMDCSADXTools.StartArchivedialogFromMenue", lStep, "StartArchivedialogFromMenue");
			}
			catch(System.Exception Ex)
			{
				FParamObj.ShowErrorMessage("Archivdialog öffnen", "Error in BMDCSADXTools.StartArchivedialogFromMenue", lStep, true, Ex.ToString());
			}

		}

		/// <summary>
		/// Registers the sent-folder handling through SetEventForOneSentFolder. It always registers
		/// the default Sent Items folder, with the default store's name and type, or placeholder
		/// labels when there is no default store. Unless ADDINS_Check_All_Stores_Off is set, it
		/// also checks the first level of folders under each store's root and registers every other
		/// folder whose upper-cased name contains "GESENDETE" or "SENT". Example: a second store's
		/// "Sent Items" or "Gesendete Elemente" folder is registered. A folder nested deeper is
		/// not.
		/// </summary>
		public void SetEventForSentFolder(Microsoft.Office.Interop.Outlook._Application AOutlookApp)
		{
			int lStep = 0;

			try
			{
				lStep = 1;
				Microsoft.Office.Interop.Outlook.MAPIFolder lSentItemsFolder = null;

				if (AOutlookApp.Session != null)
				{
					lStep = 10;
					// This folder's EntryID is compared with each scanned folder below so the
					// default folder is not registered twice.
					lSentItemsFolder = AOutlookApp.Session.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderSentMail);

					lStep = 11;

					if (AOutlookApp.Session.DefaultStore != null)
					{
						SetEventForOneSentFolder(lSentItemsFolder, AOutlookApp.Session.DefaultStore.DisplayName, AOutlookApp.Session.DefaultStore.ExchangeStoreType.ToString());
					}
					else
					{
						SetEventForOneSentFolder(lSentItemsFolder, "DefaultStore", "DefaultStoreType");
					}

					if (!FParamObj.ADDINS_Check_All_Stores_Off)
					{
						lStep = 2;
						Microsoft.Office.Interop.Outlook.NameSpace lMyOutlookSession = AOutlookApp.Session;
						Microsoft.Office.Interop.Outlook.Stores lStores = lMyOutlookSession.Stores;

						foreach (Microsoft.Office.Interop.Outlook.Store lTmpStore in lStores)
						{
							lStep = 3;
							Microsoft.Office.Interop.Outlook.MAPIFolder oFld = lTmpStore.GetRootFolder();

							if (oFld != null)
							{
								lStep = 4;
								string lFolderName = "";
								// The try sits inside the store loop, so an error in one store is
								// logged with the last folder name and the scan goes on with the
								// next store.
								try
								{
									foreach (Microsoft.Office.Interop.Outlook.MAPIFolder lTmpFolder in oFld.Folders)
									{
										lStep = 5;
										lFolderName = lTmpFolder.Name;

										lStep = 6;

										if (lSentItemsFolder.EntryID != lTmpFolder.EntryID)
										{
											lStep = 7;
											// ToUpper makes the match case-insensitive, and
											// IndexOf matches the text anywhere in the name.
											if (lTmpFolder.Name.ToUpper().IndexOf("GESENDETE") >= 0 || lTmpFolder.Name.ToUpper().IndexOf("SENT") >= 0)
											{
												lStep = 8;
												SetEventForOneSentFolder(lTmpFolder, lTmpStore.DisplayName, lTmpStore.ExchangeStoreType.ToString());
												lStep = 9;
											}

										}
									}
								}
								catch (System.Exception Ex)
								{
									FParamObj.ShowErrorMessage("Events registrieren", "Error in BMDCSADXTools.SetEventForSentFolder: " + lFolderName, lStep, false, Ex.ToString());
								}
							}
						}
					}
				}
				else
				{ 
					FParamObj.ShowStepInfo("BMDCSADXTools.SetEventForSentFolder", lStep, "Es wurde keine aktive Outlook-Session gefunden!");
				}
			}
			catch(System.Exception Ex)
			{
				FParamObj.ShowErrorMessage("Events registrieren", "Error in BMDCSADXTools.SetEventForSentFolder", lStep, false, Ex.ToString());
			}
		}

		/// <summary>
		/// Runs the unread-mail archiving check when mail archiving and ADDINS_Mail_CheckUnRead are
		/// both on and the host is Outlook. Otherwise it does nothing and writes no log line.
		/// </summary>
		public void OnAutoDiscoverComplete()
		{
			int lStep = 1;

			try
			{
				if (FParamObj != null && FAddInModule != null )
				{
					if (FParamObj.ADDINS_Mail_Enable && FParamObj.ADDINS_Mail_CheckUnRead)
					{
						lStep = 2;
						if (FAddInModule.SupportedApps == ADXOfficeHostApp.ohaOutlook)
						{
							lStep = 3;
							Microsoft.Office.Interop.Outlook._Application lOutlookApp = FAddInModule.HostApplication as Microsoft.Office.Interop.Outlook._Application;
							BMDCSAddInsFunction.ArchiveOutlookCheckUnreadMails(lOutlookApp, FParamObj);
							FParamObj.ShowStepInfo("BMDCSADXTools.OnAutoDiscoverComplete", lStep, "TRUE  --------------------- Funktion: " + "ArchiveOutlookCheckUnreadMails" + " ----------------------");
						}
					}
				}
			}
			catch(System.Exception Ex)
			{
				FParamObj.ShowErrorMessage("AutoDiscoverComplete", "Error in BMDCSADXTools.OnAutoDiscoverComplete", lStep, false, Ex.ToString());
			}
		}

		/// <summary>
		/// Handles the new-mail entry ID. It loads the item from the session, logs the item type
		/// when it is not a mail, and continues only with a MailItem that passes CheckMailItem. A
		/// mail that already carries an archive status has its status and ID properties reset,
		/// because a newly received copy must not appear as already archived. If mail archiving is
		/// on, the status is read again, and background archiving with mkGetMail runs only when it
		/// reads as mpsNoStatus.
		/// </summary>
		private void OnOutLookAppNewMailEx(string AEntryID)
		{
			int lStep = 1;
			object lTemObjectNewMail = null;
			MailItem lMailItem = null;

			try
			{
				if(FParamObj != null && FAddInModule != null ) 
				{
					lStep = 2;
					if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaOutlook)
					{
						lStep = 3;
						Microsoft.Office.Interop.Outlook._Application lOutlookApp = this.FAddInModule.HostApplication as Microsoft.Office.Interop.Outlook._Application ;

						lStep = 31;

						try
						{
							// GetItemFromID is given Missing.Value for the optional store ID. A
							// failed lookup is logged and leaves the object null, which stops
							// further processing.
							lTemObjectNewMail = lOutlookApp.Explorers.Application.Session.GetItemFromID(AEntryID, Missing.Value);

							lStep = 32;
							if (FParamObj.GetTypeName(lTemObjectNewMail) != "_MailItem")
                            {
								FParamObj.ShowStepInfo("BMDCSADXTools.OnOutLookAppNewMailEx", lStep, "CurrentItemType: " + FParamObj.GetTypeName(lTemObjectNewMail)) ;
                            }
						}
						catch (System.Exception Ex)
						{
							lTemObjectNewMail = null;
							FParamObj.ShowErrorMessage("OnNewMail Ereignis", "Error in BMDCSADXTools.OnOutLookAppNewMailEx: Object not found in session (GetItemFromID)", lStep, false, Ex.ToString());
						}

						if(lTemObjectNewMail != null)
						{
							try
							{
								lStep = 33;
								// An `as` cast gives null for non-mail items such as meeting
								// notices. CheckMailItem then receives null.
								lMailItem = lTemObjectNewMail as MailItem;
							}
							catch (System.Exception Ex)
							{
								lMailItem = null;
								FParamObj.ShowErrorMessage("OnNewMail Ereignis", "Hinweis! BMDCSADXTools.OnOutLookAppNewMailEx: Event kann ignoriert werden! (Termininfo, Folderänderung,...)", lStep, false, Ex.ToString());
							}
						}


						TBMDMailPropertyStatus lMailPropStatus = TBMDMailPropertyStatus.mpsNoStatus;

						if (BMDCSAddInsFunction.CheckMailItem(FParamObj, lMailItem, true)) 
						{
							lStep = 4;
							lMailPropStatus = TBMDMailPropertyStatus.mpsNoStatus;

							BMDCSAddInsFunction.ReadMailUserProperty(FParamObj, lMailItem, ref lMailPropStatus);

							if (lMailPropStatus != TBMDMailPropertyStatus.mpsNoStatus)
							{
								// The status and ID properties are reset together before the
								// status is read again below.
								BMDCSAddInsFunction.WriteMailUserProperty(FParamObj, lMailItem, "", TBMDMailPropertyStatus.mpsNoStatus);
								BMDCSAddInsFunction.WriteMailIDUserProperty(FParamObj, lMailItem, true, true, "");
							}

							if (FParamObj.ADDINS_Mail_Enable)
							{
								lStep = 5;
								lMailPropStatus = TBMDMailPropertyStatus.mpsNoStatus;
								BMDCSAddInsFunction.ReadMailUserProperty(FParamObj, lMailItem, ref lMailPropStatus);

								if (lMailPropStatus == TBMDMailPropertyStatus.mpsNoStatus)
								{
									lStep = 6;
									// Set to true only for the start log line. It is replaced by
									// the result of the archiving routine.
									bool lHasArchivedDocsAfterSending = true;
									FParamObj.ShowStepInfo("BMDCSADXTools.OnOutLookAppNewMailEx", lStep, System.Convert.ToString(lHasArchivedDocsAfterSending) + "  --------------------- Funktion: Start " + "ArchivOutlookDocumentBackground" + " ----------------------");
									lHasArchivedDocsAfterSending = BMDCSAddInsFunction.ArchivOutlookDocumentBackground(lOutlookApp, FParamObj, lMailItem, true, TBMDMailKz.mkGetMail);
									FParamObj.ShowStepInfo("BMDCSADXTools.OnOutLookAppNewMailEx", lStep, System.Convert.ToString(lHasArchivedDocsAfterSending) + "  --------------------- Funktion: Ende " + "ArchivOutlookDocumentBackground" + " ----------------------");

								}
							}
						}
					}
				}
			}
			catch(System.Exception Ex)
			{
				FParamObj.ShowErrorMessage("OnNewMail Ereignis", "Error in BMDCSADXTools.OnOutLookAppNewMailEx", lStep, false, Ex.ToString());
			}
		}

		/// <summary>
		/// Handles an item added to a registered sent folder. It archives only mails that Outlook
		/// marks as sent. With mail archiving and send-mail on, it archives in the background with
		/// mkSendMail. Otherwise it uses ArchivOutlookSentFolderMailItem. Items that are not mails
		/// and unsent mails are only logged.
		/// </summary>
		public void OnSentFolderNewItem(System.Object AMailItem)
		{
			bool lHasArchivedDocsAfterSending = true;
			int lStep = 1;
			Microsoft.Office.Interop.Outlook._MailItem lMailItemImpl = null;

			try
			{

				FParamObj.ShowStepInfo("BMDCSADXTools.OnSentFolderNewItem", lStep, System.Convert.ToString(lHasArchivedDocsAfterSending) + "  --------------------- Start OnSentFolderNewItem ----------------------");

				if (FParamObj != null && FAddInModule != null)
				{
					lStep = 2;
					if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaOutlook)
					{
						lStep = 30;
						try
						{
							if (FParamObj.GetTypeName(AMailItem) != "_MailItem")
							{
								FParamObj.ShowStepInfo("OnNewMailFolder Ereignis", lStep, "CurrentItemType: " + FParamObj.GetTypeName(AMailItem));
							}
							lStep = 31;
							// The explicit cast throws for a non-mail item instead of returning
							// null. The inner catch logs this and sets the reference to null, so
							// the method continues at step 4 and logs "Mailitem is null!".
							lMailItemImpl = (Microsoft.Office.Interop.Outlook.MailItem)AMailItem;
						}
						catch (System.Exception Ex)
						{
							lMailItemImpl = null;
							FParamObj.ShowErrorMessage("OnNewMailFolder Ereignis", "Error Casting MailItem in BMDCSADXTools.OnSentFolderNewItem", lStep, false, Ex.ToString());
						}


						lStep = 4;

						if (lMailItemImpl != null)
						{
							lStep = 5;
							// A draft or unsent item placed in the folder is skipped here.
							if (lMailItemImpl.Sent)
							{
								lStep = 6;
								Microsoft.Office.Interop.Outlook._Application lOutlookApp = this.FAddInModule.HostApplication as Microsoft.Office.Interop.Outlook._Application;

								if (FParamObj.ADDINS_Mail_Enable && FParamObj.ADDINS_Mail_SendMail)
								{
									lStep = 7;

									FParamObj.ShowStepInfo("BMDCSADXTools.OnSentFolderNewItem", lStep, System.Convert.ToString(lHasArchivedDocsAfterSending) + "  --------------------- Funktion: Start " + "ArchivOutlookDocumentBackground" + " ----------------------");
									lHasArchivedDocsAfterSending = BMDCSAddInsFunction.ArchivOutlookDocumentBackground(lOutlookApp, FParamObj, lMailItemImpl, true, TBMDMailKz.mkSendMail);
		                        	lStep = 8;
			                        FParamObj.ShowStepInfo("BMDCSADXTools.OnSentFolderNewItem", lStep, System.Convert.ToString(lHasArchivedDocsAfterSending) + "  --------------------- Funktion: Ende " + "ArchivOutlookDocumentBackground" + " ----------------------");
								}
								else
								{
									lStep = 9;
									FParamObj.ShowStepInfo("BMDCSADXTools.OnSentFolderNewItem", lStep, System.Convert.ToString(lHasArchivedDocsAfterSending) + "  --------------------- Funktion: Start " + "ArchivOutlookSentFolderMailItem" + " ----------------------");
									lHasArchivedDocsAfterSending = BMDCSAddInsFunction.ArchivOutlookSentFolderMailItem(lOutlookApp, FParamObj, lMailItemImpl);
									lStep = 10;
									FParamObj.ShowStepInfo("BMDCSADXTools.OnSentFolderNewItem", lStep, System.Convert.ToString(lHasArchivedDocsAfterSending) + "  --------------------- Funktion: Ende " + "ArchivOutlookSentFolderMailItem" + " ----------------------");
								}
							}
							else
							{ 
								FParamObj.ShowStepInfo("BMDCSADXTools.OnSentFolderNewItem", lStep, "Das Mail ist nicht als versendet gekennzeichnet!");
							}
						}
						else
						{ 
							FParamObj.ShowStepInfo("BMDCSADXTools.OnSentFolderNewItem", lStep, "Mailitem is null!");
						}
					}
				}
				FParamObj.ShowStepInfo("BMDCSADXTools.OnSentFolderNewItem", lStep, System.Convert.ToString(lHasArchivedDocsAfterSending) + "  --------------------- Ende OnSentFolderNewItem ----------------------");

			}
			catch(System.Exception Ex)
			{
				FParamObj.ShowErrorMessage("OnNewMailFolder Ereignis", "Error in BMDCSADXTools.OnSentFolderNewItem", lStep, false, Ex.ToString());
			}
		}

		/// <summary>
		/// Handles an inspector being closed. For a mail that is sent and still unread, it marks
		/// the mail read and saves it. When ADDINS_Dialog is on, it opens the archive dialog for a
		/// sent mail that was not opened from an .msg file and whose archive status is not mpsOk.
		/// The finally block releases both COM references on every path, including after
		/// exceptions.
		/// </summary>
		public void OutlookInspectorClose(object sender, System.Object AInspector, String folderName)
		{
			int lStep = 1;
			System.Object lTemObjectNewMail = null;
			MailItem lMailItem = null;
			Microsoft.Office.Interop.Outlook._Application lOutlookApp = null ;

			try
			{

				lStep = 2;
				if(FParamObj != null && FAddInModule != null)
				{
					lStep = 3;
					if(FAddInModule.SupportedApps == ADXOfficeHostApp.ohaOutlook)
					{

						lStep = 4;
						try
						{
							lStep = 41;
							// If AInspector is not an Inspector, the `as` gives null and this
							// access throws. The catch logs the close as an ignorable event and
							// leaves the object null.
							lTemObjectNewMail = (AInspector as Inspector).CurrentItem;

							if (FParamObj.GetTypeName(lTemObjectNewMail) != "_MailItem")
							{
								FParamObj.ShowStepInfo("BMDCSADXTools.OutlookInspectorClose", lStep, "CurrentItemType: " + FParamObj.GetTypeName(lTemObjectNewMail));
							}
						}
						catch(System.Exception Ex)
						{
							lTemObjectNewMail = null;
							FParamObj.ShowErrorMessage("OutlookInspectorClose Ereignis", "Hinweis! BMDCSADXTools.OutlookInspectorClose: Event kann ignoriert werden! (Termininfo, Folderänderung,...)", lStep, false, Ex.ToString()) ;
						}

						if(lTemObjectNewMail != null)
						{
							try
							{
								lStep = 42;
								// CurrentItem is fetched a second time here, so the object and the
								// mail are two separate references, and the finally block releases
								// both.
								lMailItem = (AInspector as Inspector).CurrentItem as MailItem ;
							}
							catch(System.Exception Ex)
							{
								lMailItem = null;
								FParamObj.ShowErrorMessage("OutlookInspectorClose Ereignis", "Hinweis! BMDCSADXTools.OutlookInspectorClose: Event kann ignoriert werden! (Termininfo, Folderänderung,...)", lStep, false, Ex.ToString()) ;
							}
						}

						if (lMailItem != null)
						{
							try
							{
								// Errors while marking the mail read are swallowed so that they
								// cannot stop the dialog check below.
								if (BMDCSAddInsFunction.CheckMailItem(FParamObj, lMailItem, false) && lMailItem.Sent && lMailItem.UnRead)
								{
									lMailItem.UnRead= false;
									lMailItem.Save();
								}

							}
							catch
							{
							}
						}


						if(lMailItem != null && FParamObj.ADDINS_Dialog) 
						{
							lStep = 5;

							if(BMDCSAddInsFunction.CheckMailItem(FParamObj, lMailItem, false))
							{
								lStep = 6;
								lOutlookApp = this.FAddInModule.HostApplication as Microsoft.Office.Interop.Outlook._Application ;

								if(lMailItem.Sent)
								{
									lStep = 7;
									// A mail opened from an .msg file is not offered the dialog.
									// This is only logged.
									if(BMDCSAddInsFunction.IsMailOpenedFromMSGFile(FParamObj, lMailItem))
									{
										lStep = 8;
										FParamObj.ShowStepInfo("BMDCSADXTools.OutlookInspectorClose", lStep, "Start Dialog FALSE, Mail opend as MSG-File!");
									}
									else
									{
										lStep = 9;
										TBMDMailPropertyStatus lMailPropStatus = TBMDMailPropertyStatus.mpsNoStatus;
										BMDCSAddInsFunction.ReadMailUserProperty(FParamObj, lMailItem, ref lMailPropStatus);

										// Any status other than mpsOk, including no status at all,
										// opens the dialog. A mail already archived with status OK
										// is skipped.
										if (lMailPropStatus != TBMDMailPropertyStatus.mpsOk)
										{
											lStep = 10;
											BMDCSAddInsFunction.StartArchiveDialog(FParamObj, lOutlookApp, lMailItem, false, false);
											FParamObj.ShowStepInfo("BMDCSADXTools.OutlookInspectorClose", lStep, "TRUE  --------------------- Funktion: " + "OnOutlookInspectorClose" + " ----------------------");
										}
										else
										{
											FParamObj.ShowStepInfo("BMDCSADXTools.OutlookInspectorClose", lStep, "Archiv Staus ist OK, Das Mail wurde bereits archiviert!");
										}
									}
								}
								else
								{
									FParamObj.ShowStepInfo("BMDCSADXTools.OutlookInspectorClose", lStep, "Das Mail ist nicht als versendet gekennzeichnet!");
								}
							}
							else
							{
								FParamObj.ShowStepInfo("BMDCSADXTools.OutlookInspectorClose", lStep, "CheckMailItem = FALSE, versendete Mails werden über SentFolderNewItem versendet!");
							}

						}
					}
				}
			}
			catch(System.Exception Ex)
			{
				FParamObj.ShowErrorMessage("InspectorClose Ereignis", "Error in BMDCSADXTools.OutlookInspectorClose", lStep, false, Ex.ToString()) ;
			}
			finally
			{
				// Runs after both success and failure, so the references taken from the inspector
				// are handed to AddInsReleaseComObject even when processing stopped early.
				FParamObj.AddInsReleaseComObject("BMDCSADXTools.OutlookInspectorClose", "lTemObjectNewMail", lStep, lTemObjectNewMail);
				FParamObj.AddInsReleaseComObject("BMDCSADXTools.OutlookInspectorClose", "lMailItem", lStep, lMailItem);
			}
		}

		/// <summary>
		/// Writes the settings back through the parameter object. It is the counterpart of the
		/// ReadParameter call in the constructor.
		/// </summary>
		public void CloseAddIn()
		{
			try
			{
				if(FParamObj != null)
				{
					FParamObj.WriteParameter();
				}
			}
			catch(System.Exception Ex)
			{
				FParamObj.ShowErrorMessage("CloseAddIn Ereignis", "Error in BMDCSADXTools.CloseAddIn", 0, false, Ex.ToString()) ;
			}
		}

		/// <summary>
		/// Stores the given timestamp as DocumentLastSaveDate on the shared parameter object.
		/// </summary>
		public void WordDocumentBeforeSave(DateTime ATimeStamp)
		{
			try
			{
				if(FParamObj != null)
				{
					FParamObj.DocumentLastSaveDate = ATimeStamp;
				}
			}
			catch(System.Exception Ex)
			{
				FParamObj.ShowErrorMessage("CloseAddIn Ereignis", "Error in BMDCSADXTools.CloseAddIn", 0, false, Ex.ToString()) ;
			}
		}



	}
}
