/*
 * Asks the user what to do with one mail and reports the choice through a callback. Init takes the
 * shared parameter object, the mail's address list and the mail context. It localizes every
 * caption, removes the list tabs for features that are switched off and fills the checked list
 * boxes. The radio buttons map to a DM_ code through GetResult, which feeds both the hint text and
 * the callback. Ok, Cancel and closing the window each raise the callback once, with
 * FManuallyClosed keeping FormClosing from sending a second one. The two list tabs edit and save
 * the "always" and "never" lists on their own, apart from the main choice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using VALNENEX.Tools;

namespace VALNENEX.ComAddIns
{
    /// <summary>
    /// Callback signature for the close notification: it passes back the context given to Init plus
    /// AResult, one of the DM_ codes.
    /// </summary>
    public delegate void OnDialogHandler(TBMDAddInsParamObj AParamObj, Outlook._Application AOutlookApp, int AResult, Outlook._MailItem AItem, bool AIsSendItem);

    /// <summary>
    /// Holds no state beyond what Init passes in, so Init must be called before the form is shown.
    /// </summary>
    public class BMDCSDialogForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Set by Init from its AOnCloseEvent argument, which replaces any handler that was
        /// attached earlier.
        /// </summary>
        public event OnDialogHandler Event_OnDialogCloseing;

        /// <summary>
        /// The MOD_ values are text ids passed to LoadNLSStringEx together with 80061 and the
        /// language; the German string in each call is the fallback text.
        /// </summary>
        const int MOD_FILE_ARCHIVE = 70;
        const int MOD_MAIL_MAILARCHIV = 137;
        const int MOD_MAIL_ALWAYS_SEND = 138;
        const int MOD_MAIL_ALWAYS_RECEIVE = 139;
        const int MOD_MAIL_MAILADDRESS = 140;
        const int MOD_MAIL_NOT_ARCHIVE = 141;
        const int MOD_MAIL_BTN_OK = 142;
        const int MOD_MAIL_BTN_CANCEL = 143;
        const int MOD_MAIL_BLACKLIST = 144;
        const int MOD_MAIL_BLACKCAPTION = 145;
        const int MOD_MAIL_LISTE_SAVE = 146;
        const int MOD_MAIL_WHITELIST = 148;
        const int MOD_MAIL_WHITECAPTION = 149;
        const int MOD_MAIL_OPEN_CS_DIALOG = 151;
        const int MOD_MAIL_OPEN_ADD_BLACKLIST = 152;
        const int MOD_MAIL_ADD_BLACKLIST = 153;
        const int MOD_MAIL_NO_ARCHIV_STATR_CIRKULA = 154;
        const int MOD_MAIL_ADD_WHITELIST = 155;
        const int MOD_MAIL_LIST = 163;
        const int MOD_MAIL_ALLWAYS_ARCHIV = 164;
        const int MOD_MAIL_NEVER_ARCHIV = 165;

        /// <summary>
        /// Result codes handed to the close handler; GetResult starts from 0, so a form with no
        /// radio button checked reports DM_CANCEL_CIRCULATION.
        /// </summary>
        const int DM_CANCEL_CIRCULATION = 0;
        const int DM_DO_ARCHIVE = 1;
        const int DM_ADD_TO_BLACKLIST = 2;
        const int DM_ADD_TO_WHITELIST = 3;

        /// <summary>
        /// The caller's objects: FParamObj supplies the language, the feature flags and the two
        /// stored lists; FMailAddressList is rewritten in place by bOk_Click.
        /// </summary>
        TBMDAddInsParamObj FParamObj;
        TBMDStringList FMailAddressList;
        /// <summary>
        /// Kept as references because Init may remove these pages from tcDialog; null means the
        /// page has been removed.
        /// </summary>
        TabPage FTabPageWhiteList;
        TabPage FTabPageBlackList;
        Outlook._MailItem FMailItem;
        Outlook._Application FOutlookApp;

        bool FIsSendItem;
        /// <summary>
        /// Set by the Ok and Cancel handlers just before Close, so FormClosing can tell their close
        /// apart from a close by the window's own means.
        /// </summary>
        bool FManuallyClosed;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl tcDialog;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Panel pButton;
        private System.Windows.Forms.Button bOk;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel pSelect;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label lCaption;
        private System.Windows.Forms.RadioButton rbNever;
        private System.Windows.Forms.RadioButton rbAllways;
        private System.Windows.Forms.RadioButton rbCancel;
        private System.Windows.Forms.RadioButton rbArchive;
        private System.Windows.Forms.Panel pHint;
        private System.Windows.Forms.Label lHint;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Button bSaveWhitelist;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label lWhitelistCaption;
        private System.Windows.Forms.CheckedListBox clbWhitelist;
        private System.Windows.Forms.CheckedListBox clbBlacklist;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Label lBlacklistCaption;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Button bSaveBlacklist;
        /// <summary>
        /// Starts out hidden in the designer; its checked entries decide which addresses bOk_Click
        /// saves to a list.
        /// </summary>
        private System.Windows.Forms.CheckedListBox clbAddresslist;
        private System.Windows.Forms.Label lMailAddress;
        private System.Windows.Forms.Button bCancel;

        public BMDCSDialogForm()
        {

            InitializeComponent();

            // Must run before Init removes any page: index 1 is the whitelist page and index 2 the
            // blacklist page, matching the designer's order.
            FTabPageWhiteList = tcDialog.TabPages[1];
            FTabPageBlackList = tcDialog.TabPages[2];

            FParamObj = null;
            FManuallyClosed = false;
        }

        #region Public Methods

        /// <summary>
        /// Order matters here: FParamObj and FMailAddressList are assigned before the text loads
        /// and list loads that read them, and SetHint comes last so the hint matches the radio
        /// button that is checked.
        /// </summary>
        public void Init(TBMDAddInsParamObj AParamObj, Boolean AIsSendDialog, TBMDStringList AMailAddressList, Outlook._Application AOutlookApp, Outlook._MailItem AMailItem, Boolean AIsSendItem, OnDialogHandler AOnCloseEvent)
        {
            // The designer already checks rbArchive, so on a first call this raises no
            // CheckedChanged; on a reused form it resets an earlier choice.
            rbArchive.Checked = true;
            FMailItem = AMailItem;
            FIsSendItem = AIsSendItem;
            FOutlookApp = AOutlookApp;
            Event_OnDialogCloseing = AOnCloseEvent;

            FParamObj = AParamObj;
            FMailAddressList = AMailAddressList;

            LoadAddresslist();
            tcDialog.SelectTab(0);

            Text = VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_MAILARCHIV, '0', FParamObj.ADDINS_Language, "Mail archivieren");
            if (AIsSendDialog)
                lCaption.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_ALWAYS_SEND, '0', FParamObj.ADDINS_Language, "Gesendete Mails sollen immer archiviert werden! Wählen Sie eine der folgenden Optionen.");
            else
                lCaption.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_ALWAYS_RECEIVE, '0', FParamObj.ADDINS_Language, "Erhaltene Mails sollen immer archiviert werden! Wählen Sie eine der folgenden Optionen.");

            // Shows every address of the mail joined by the list's delimiter, before any address
            // is unchecked.
            lMailAddress.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_MAILADDRESS, '0', FParamObj.ADDINS_Language, "Mailadresse") + ": " + FMailAddressList.DelimitedText;

            tcDialog.TabPages[0].Text = VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_FILE_ARCHIVE, '0', FParamObj.ADDINS_Language, "Archivieren");
            bOk.Text = "&" + VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_BTN_OK, '0', FParamObj.ADDINS_Language, "Ok");
            bCancel.Text = "&" + VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_BTN_CANCEL, '0', FParamObj.ADDINS_Language, "Abbrechen");
            rbArchive.Text = "&" + VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_MAILARCHIV, '0', FParamObj.ADDINS_Language, "Mail archivieren");
            rbCancel.Text = "&" + VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_NOT_ARCHIVE, '0', FParamObj.ADDINS_Language, "Nicht archivieren");

            // The "always" radio button is tied to the blacklist flag and "never" to the whitelist
            // flag; a hidden button can't be chosen, so GetResult never returns its code.
            rbAllways.Visible = FParamObj.ADDINS_Blacklist;
            rbNever.Visible = FParamObj.ADDINS_Whitelist;

            if (FParamObj.ADDINS_Blacklist)
            {
                rbAllways.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_BLACKLIST, '0', FParamObj.ADDINS_Language, "Immer archivieren (In Liste hinzufügen)");
                lBlacklistCaption.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_BLACKCAPTION, '0', FParamObj.ADDINS_Language, "Für diese Mailadressen wird die Archivierung immer durchgeführt. Beim Speichern werden alle selektierten Einträge gespeichert und die anderen entfernt.");
                bSaveBlacklist.Text = "&" + VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_LISTE_SAVE, '0', FParamObj.ADDINS_Language, "Liste speichern");
                FTabPageBlackList.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_LIST, '0', FParamObj.ADDINS_Language, "Liste") + " '" + VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_ALLWAYS_ARCHIV, '0', FParamObj.ADDINS_Language, "Immer archivieren") + "'";
                LoadBlackList();
            }
            else
            {
                // Removes the page by reference instead of by index, so it makes no difference
                // whether the other page was removed first.
                if (FTabPageBlackList != null)
                {
                    tcDialog.TabPages.Remove(FTabPageBlackList);
                    FTabPageBlackList = null;
                }
            }

            if (FParamObj.ADDINS_Whitelist)
            {
                rbNever.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_WHITELIST, '0', FParamObj.ADDINS_Language, "Niemals archivieren (In Liste hinzufügen)");
                lWhitelistCaption.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_WHITECAPTION, '0', FParamObj.ADDINS_Language, "Für diese Mailadressen wird die Archivierung nie durchgeführt. Beim Speichern werden alle selektierten Einträge gespeichert und die anderen entfernt.");
                bSaveWhitelist.Text = "&" + VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_LISTE_SAVE, '0', FParamObj.ADDINS_Language, "Liste speichern");
                FTabPageWhiteList.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_LIST, '0', FParamObj.ADDINS_Language, "Liste") + " '" + VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_NEVER_ARCHIV, '0', FParamObj.ADDINS_Language, "Niemals archivieren") + "'";
                LoadWhiteList();
            }
            else
            {
                if (FTabPageWhiteList != null)
                {
                    tcDialog.TabPages.Remove(FTabPageWhiteList);
                    FTabPageWhiteList = null;
                }
            }
            SetHint();
        }

        /// <summary>
        /// The radio buttons share the pSelect panel, so at most one is checked and at most one
        /// branch applies; for example, rbNever checked gives DM_ADD_TO_WHITELIST, which is 3.
        /// </summary>
        private int GetResult()
        {
            int Result = DM_CANCEL_CIRCULATION;

            if (rbCancel.Checked)
                Result = DM_CANCEL_CIRCULATION;

            if (rbArchive.Checked)
                Result = DM_DO_ARCHIVE;

            if (rbAllways.Checked)
                Result = DM_ADD_TO_BLACKLIST;

            if (rbNever.Checked)
                Result = DM_ADD_TO_WHITELIST;

            return Result;
        }

        /// <summary>
        /// DM_CANCEL_CIRCULATION falls into the default branch; the two list choices add a second
        /// sentence that explains the list effect.
        /// </summary>
        private void SetHint()
        {
            switch (GetResult())
            {
                case DM_DO_ARCHIVE:
                    lHint.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_OPEN_CS_DIALOG, '0', FParamObj.ADDINS_Language, "Der Beschlagwortungsdialog wird geöffnet und das Mail kann archiviert werden.");
                    break;
                case DM_ADD_TO_BLACKLIST:
                    lHint.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_OPEN_ADD_BLACKLIST, '0', FParamObj.ADDINS_Language, "Der Beschlagwortungsdialog wird geöffnet und das Mail kann archiviert werden.") + "\n\r"
                               + VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_ADD_BLACKLIST, '0', FParamObj.ADDINS_Language, "Die Mailadresse wird in die Liste 'Immer archivieren' hinzugefügt. In Zukunft wird für diese Adresse sofort der Beschlagwortungsdialog geöffnet!");
                    break;
                case DM_ADD_TO_WHITELIST:
                    lHint.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_NO_ARCHIV_STATR_CIRKULA, '0', FParamObj.ADDINS_Language, "Das Mail wird nicht archiviert! Der Status wird auf 'Archivierung nicht durchgeführt' gesetzt!") + "\n\r"
                               + VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_ADD_WHITELIST, '0', FParamObj.ADDINS_Language, "Die Mailadresse wird in die Liste 'Niemals archivieren' hinzugefügt. In Zukunft wird für diese Adresse keine Archivierung durchgeführt!");
                    break;
                default:
                    lHint.Text = VALNENEXBasicTools.LoadNLSStringEx(80061, MOD_MAIL_NO_ARCHIV_STATR_CIRKULA, '0', FParamObj.ADDINS_Language, "Das Mail wird nicht archiviert! Der Status wird auf 'Archivierung nicht durchgeführt' gesetzt!");
                    break;
            }
        }

        /// <summary>
        /// Shared by all four radio buttons; one change fires twice (once unchecking, once
        /// checking) and SetHint simply runs again.
        /// </summary>
        private void rbCheckedChanged(object sender, EventArgs e)
        {
            SetHint();
        }

        #endregion

        #region Whitelist

        private void bSaveWhitelist_Click(object sender, EventArgs e)
        {
            FParamObj.ADDINS_DialogWhiteList.Clear();
            for (int i = 0; i < clbWhitelist.CheckedItems.Count; i++)
                FParamObj.ADDINS_DialogWhiteList.Add(clbWhitelist.CheckedItems[i].ToString().ToUpper());

            // The list is reloaded from storage and redisplayed only when the save reports
            // success; on failure the box keeps its current state.
            if (FParamObj.SaveDialogWhiteList(null))
            {
                FParamObj.LoadDialogWhiteList();
                LoadWhiteList();
            }
        }

        /// <summary>
        /// Each stored address is trimmed and blank ones are skipped; every entry is added checked,
        /// and the Sorted list box shows them in alphabetical order.
        /// </summary>
        private void LoadWhiteList()
        {
            string Address = "";

            clbWhitelist.Items.Clear();

            for (int i = 0; i < FParamObj.ADDINS_DialogWhiteList.Count(); i++)
            {
                Address = FParamObj.ADDINS_DialogWhiteList[i].Trim();
                if (Address != "")
                    clbWhitelist.Items.Add(Address, true);
            }
        }

        #endregion

        #region Blacklist

        /// <summary>
        /// Works the same way as the whitelist save: the checked entries are upper-cased and
        /// replace the stored blacklist, and the box is refreshed after a successful save.
        /// </summary>
        private void bSaveBlacklist_Click(object sender, EventArgs e)
        {
            FParamObj.ADDINS_DialogBlackList.Clear();
            for (int i = 0; i < clbBlacklist.CheckedItems.Count; i++)
                FParamObj.ADDINS_DialogBlackList.Add(clbBlacklist.CheckedItems[i].ToString().ToUpper());

            if (FParamObj.SaveDialogBlackList(null))
            {
                FParamObj.LoadDialogBlackList();
                LoadBlackList();
            }
        }

        /// <summary>
        /// Fills the box from the stored blacklist, trimming addresses, skipping blank ones and
        /// adding each entry checked.
        /// </summary>
        private void LoadBlackList()
        {
            string Address = "";

            clbBlacklist.Items.Clear();

            for (int i = 0; i < FParamObj.ADDINS_DialogBlackList.Count(); i++)
            {
                Address = FParamObj.ADDINS_DialogBlackList[i].Trim();
                if (Address != "")
                    clbBlacklist.Items.Add(Address, true);
            }
        }

        #endregion

        /// <summary>
        /// Every address of the mail is added checked, so by default all of them take part in the
        /// chosen action.
        /// </summary>
        private void LoadAddresslist()
        {
            string AMailAddress = "";

            clbAddresslist.Items.Clear();

            for (int i = 0; i < FMailAddressList.Count(); i++)
            {
                AMailAddress = FMailAddressList[i].Trim();
                if (AMailAddress != "")
                    clbAddresslist.Items.Add(AMailAddress, true);
            }
        }

        /// <summary>
        /// Clears AList and refills it with the checked, trimmed addresses; because bOk_Click
        /// passes FMailAddressList, the caller's own list shrinks to what the user kept.
        /// </summary>
        private void FillAddressList(TBMDStringList AList)
        {
            String AMailAddress = "";

            AList.Clear();
            for (int i = 0; i < clbAddresslist.CheckedItems.Count; i++)
            {
                AMailAddress = clbAddresslist.CheckedItems[i].ToString().Trim();
                if ((AMailAddress != ""))
                    AList.Add(AMailAddress);
            }
        }

        /// <summary>
        /// Ok is enabled only while at least one address is checked.
        /// </summary>
        private void clbAddresslist_SelectedValueChanged(object sender, EventArgs e)
        {
            bOk.Enabled = (clbAddresslist.CheckedItems.Count > 0);
        }

        /// <summary>
        /// Checking rbCancel first makes SendResultEvent report DM_CANCEL_CIRCULATION whatever the
        /// user had picked; the flag is set before Close so FormClosing does not report again.
        /// </summary>
        private void bCancel_Click(object sender, EventArgs e)
        {
            rbCancel.Checked = true;
            FManuallyClosed = true;
            SendResultEvent();
            this.Close();
        }

        /// <summary>
        /// The address list must be filled before the save calls, since they receive it; only the
        /// list that matches the chosen result is written.
        /// </summary>
        private void bOk_Click(object sender, EventArgs e)
        {
            FillAddressList(FMailAddressList);
            if (GetResult() == DM_ADD_TO_BLACKLIST)
                FParamObj.SaveDialogBlackList(FMailAddressList);
            if (GetResult() == DM_ADD_TO_WHITELIST)
                FParamObj.SaveDialogWhiteList(FMailAddressList);

            FManuallyClosed = true;
            SendResultEvent();
            this.Close();
        }

        /// <summary>
        /// Any close not started by Ok or Cancel, such as the title-bar button, counts as "don't
        /// archive" and still notifies the caller.
        /// </summary>
        private void BMDCSDialogForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!FManuallyClosed)
            {
                rbCancel.Checked = true;
                SendResultEvent();
            }
        }

        /// <summary>
        /// Sends the result together with the context stored by Init; with no handler set, the
        /// choice is lost.
        /// </summary>
        private void SendResultEvent()
        {
            int Result = GetResult();
            if (Event_OnDialogCloseing != null)
                Event_OnDialogCloseing(FParamObj, FOutlookApp, Result, FMailItem, FIsSendItem);
        }

        /// <summary>
        /// Frees the designer's component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the three tab pages and wires the events. Enter triggers bOk and Escape triggers
        /// bCancel, so the keyboard runs the same handlers as the buttons.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BMDCSDialogForm));
            this.tcDialog = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.pButton = new System.Windows.Forms.Panel();
            this.bCancel = new System.Windows.Forms.Button();
            this.bOk = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pSelect = new System.Windows.Forms.Panel();
            this.clbAddresslist = new System.Windows.Forms.CheckedListBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lMailAddress = new System.Windows.Forms.Label();
            this.lCaption = new System.Windows.Forms.Label();
            this.rbNever = new System.Windows.Forms.RadioButton();
            this.rbAllways = new System.Windows.Forms.RadioButton();
            this.rbCancel = new System.Windows.Forms.RadioButton();
            this.rbArchive = new System.Windows.Forms.RadioButton();
            this.pHint = new System.Windows.Forms.Panel();
            this.lHint = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.clbWhitelist = new System.Windows.Forms.CheckedListBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.lWhitelistCaption = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.bSaveWhitelist = new System.Windows.Forms.Button();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.clbBlacklist = new System.Windows.Forms.CheckedListBox();
            this.panel5 = new System.Windows.Forms.Panel();
            this.lBlacklistCaption = new System.Windows.Forms.Label();
            this.panel6 = new System.Windows.Forms.Panel();
            this.bSaveBlacklist = new System.Windows.Forms.Button();
            this.tcDialog.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.pButton.SuspendLayout();
            this.panel1.SuspendLayout();
            this.pSelect.SuspendLayout();
            this.panel2.SuspendLayout();
            this.pHint.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel3.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel6.SuspendLayout();
            this.SuspendLayout();
            // 
            // tcDialog
            // 
            this.tcDialog.Controls.Add(this.tabPage1);
            this.tcDialog.Controls.Add(this.tabPage2);
            this.tcDialog.Controls.Add(this.tabPage3);
            this.tcDialog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcDialog.Location = new System.Drawing.Point(0, 0);
            this.tcDialog.Name = "tcDialog";
            this.tcDialog.SelectedIndex = 0;
            this.tcDialog.Size = new System.Drawing.Size(672, 344);
            this.tcDialog.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.pButton);
            this.tabPage1.Controls.Add(this.panel1);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(664, 315);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Archivieren";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // pButton
            // 
            this.pButton.BackColor = System.Drawing.SystemColors.ControlLight;
            this.pButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pButton.Controls.Add(this.bCancel);
            this.pButton.Controls.Add(this.bOk);
            this.pButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pButton.Location = new System.Drawing.Point(3, 257);
            this.pButton.Name = "pButton";
            this.pButton.Size = new System.Drawing.Size(658, 55);
            this.pButton.TabIndex = 3;
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bCancel.BackColor = System.Drawing.SystemColors.Window;
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bCancel.Location = new System.Drawing.Point(490, 13);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(151, 29);
            this.bCancel.TabIndex = 1;
            this.bCancel.Text = "&Abbrechen";
            this.bCancel.UseVisualStyleBackColor = false;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // bOk
            // 
            this.bOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bOk.BackColor = System.Drawing.SystemColors.Window;
            this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOk.Location = new System.Drawing.Point(321, 13);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(149, 29);
            this.bOk.TabIndex = 0;
            this.bOk.Text = "&Ok";
            this.bOk.UseVisualStyleBackColor = false;
            this.bOk.Click += new System.EventHandler(this.bOk_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.pSelect);
            this.panel1.Controls.Add(this.pHint);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(658, 309);
            this.panel1.TabIndex = 2;
            // 
            // pSelect
            // 
            this.pSelect.BackColor = System.Drawing.SystemColors.Window;
            this.pSelect.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pSelect.Controls.Add(this.clbAddresslist);
            this.pSelect.Controls.Add(this.panel2);
            this.pSelect.Controls.Add(this.rbNever);
            this.pSelect.Controls.Add(this.rbAllways);
            this.pSelect.Controls.Add(this.rbCancel);
            this.pSelect.Controls.Add(this.rbArchive);
            this.pSelect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pSelect.Location = new System.Drawing.Point(0, 0);
            this.pSelect.Name = "pSelect";
            this.pSelect.Size = new System.Drawing.Size(658, 179);
            this.pSelect.TabIndex = 1;
            // 
            // clbAddresslist
            // 
            this.clbAddresslist.BackColor = System.Drawing.SystemColors.Window;
            this.clbAddresslist.Dock = System.Windows.Forms.DockStyle.Top;
            this.clbAddresslist.FormattingEnabled = true;
            this.clbAddresslist.Location = new System.Drawing.Point(0, 69);
            this.clbAddresslist.Name = "clbAddresslist";
            this.clbAddresslist.ScrollAlwaysVisible = true;
            this.clbAddresslist.Size = new System.Drawing.Size(656, 22);
            this.clbAddresslist.Sorted = true;
            this.clbAddresslist.TabIndex = 0;
            this.clbAddresslist.ThreeDCheckBoxes = true;
            this.clbAddresslist.Visible = false;
            this.clbAddresslist.SelectedValueChanged += new System.EventHandler(this.clbAddresslist_SelectedValueChanged);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.lMailAddress);
            this.panel2.Controls.Add(this.lCaption);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(656, 69);
            this.panel2.TabIndex = 4;
            // 
            // lMailAddress
            // 
            this.lMailAddress.AutoSize = true;
            this.lMailAddress.Location = new System.Drawing.Point(20, 38);
            this.lMailAddress.Name = "lMailAddress";
            this.lMailAddress.Size = new System.Drawing.Size(92, 17);
            this.lMailAddress.TabIndex = 1;
            this.lMailAddress.Text = "Mailadresse: ";
            this.lMailAddress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lCaption
            // 
            this.lCaption.AutoEllipsis = true;
            this.lCaption.AutoSize = true;
            this.lCaption.BackColor = System.Drawing.SystemColors.ControlLight;
            this.lCaption.Location = new System.Drawing.Point(20, 10);
            this.lCaption.Name = "lCaption";
            this.lCaption.Size = new System.Drawing.Size(581, 17);
            this.lCaption.TabIndex = 0;
            this.lCaption.Text = "Gesendetet Mails sollen immer archiviert werden! Wählen Sie eine der folgenden Optionen.";
            this.lCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // rbNever
            // 
            this.rbNever.AutoSize = true;
            this.rbNever.Location = new System.Drawing.Point(231, 135);
            this.rbNever.Name = "rbNever";
            this.rbNever.Size = new System.Drawing.Size(312, 21);
            this.rbNever.TabIndex = 3;
            this.rbNever.Text = "Niemals archivieren (In '&Whitelist' hinzufügen)";
            this.rbNever.UseVisualStyleBackColor = true;
            this.rbNever.CheckedChanged += new System.EventHandler(this.rbCheckedChanged);
            // 
            // rbAllways
            // 
            this.rbAllways.AutoSize = true;
            this.rbAllways.Location = new System.Drawing.Point(231, 87);
            this.rbAllways.Name = "rbAllways";
            this.rbAllways.Size = new System.Drawing.Size(298, 21);
            this.rbAllways.TabIndex = 2;
            this.rbAllways.Text = "&Immer archivieren (In '&Blacklist' hinzufügen)";
            this.rbAllways.UseVisualStyleBackColor = true;
            this.rbAllways.CheckedChanged += new System.EventHandler(this.rbCheckedChanged);
            // 
            // rbCancel
            // 
            this.rbCancel.AutoSize = true;
            this.rbCancel.Location = new System.Drawing.Point(24, 135);
            this.rbCancel.Name = "rbCancel";
            this.rbCancel.Size = new System.Drawing.Size(132, 21);
            this.rbCancel.TabIndex = 1;
            this.rbCancel.Text = "&Nicht archivieren";
            this.rbCancel.UseVisualStyleBackColor = true;
            this.rbCancel.CheckedChanged += new System.EventHandler(this.rbCheckedChanged);
            // 
            // rbArchive
            // 
            this.rbArchive.AutoSize = true;
            this.rbArchive.Checked = true;
            this.rbArchive.Location = new System.Drawing.Point(24, 87);
            this.rbArchive.Name = "rbArchive";
            this.rbArchive.Size = new System.Drawing.Size(125, 21);
            this.rbArchive.TabIndex = 0;
            this.rbArchive.TabStop = true;
            this.rbArchive.Text = "&Mail archivieren";
            this.rbArchive.UseVisualStyleBackColor = true;
            this.rbArchive.CheckedChanged += new System.EventHandler(this.rbCheckedChanged);
            // 
            // pHint
            // 
            this.pHint.BackColor = System.Drawing.SystemColors.ControlLight;
            this.pHint.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pHint.Controls.Add(this.lHint);
            this.pHint.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pHint.Location = new System.Drawing.Point(0, 179);
            this.pHint.Name = "pHint";
            this.pHint.Size = new System.Drawing.Size(658, 130);
            this.pHint.TabIndex = 0;
            // 
            // lHint
            // 
            this.lHint.BackColor = System.Drawing.SystemColors.ControlLight;
            this.lHint.Location = new System.Drawing.Point(24, 0);
            this.lHint.Name = "lHint";
            this.lHint.Size = new System.Drawing.Size(617, 71);
            this.lHint.TabIndex = 0;
            this.lHint.Text = "Hint";
            this.lHint.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.clbWhitelist);
            this.tabPage2.Controls.Add(this.panel4);
            this.tabPage2.Controls.Add(this.panel3);
            this.tabPage2.Location = new System.Drawing.Point(4, 25);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(664, 315);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Whitelist";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // clbWhitelist
            // 
            this.clbWhitelist.Dock = System.Windows.Forms.DockStyle.Fill;
            this.clbWhitelist.FormattingEnabled = true;
            this.clbWhitelist.Location = new System.Drawing.Point(3, 72);
            this.clbWhitelist.Name = "clbWhitelist";
            this.clbWhitelist.ScrollAlwaysVisible = true;
            this.clbWhitelist.Size = new System.Drawing.Size(658, 185);
            this.clbWhitelist.Sorted = true;
            this.clbWhitelist.TabIndex = 7;
            this.clbWhitelist.ThreeDCheckBoxes = true;
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel4.Controls.Add(this.lWhitelistCaption);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(3, 3);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(658, 69);
            this.panel4.TabIndex = 6;
            // 
            // lWhitelistCaption
            // 
            this.lWhitelistCaption.AutoEllipsis = true;
            this.lWhitelistCaption.BackColor = System.Drawing.SystemColors.ControlLight;
            this.lWhitelistCaption.Location = new System.Drawing.Point(17, 0);
            this.lWhitelistCaption.Name = "lWhitelistCaption";
            this.lWhitelistCaption.Size = new System.Drawing.Size(624, 68);
            this.lWhitelistCaption.TabIndex = 0;
            this.lWhitelistCaption.Text = "Für diese Mailadresse wird die Archivierung nie durchgeführt. Beim Speichern werden alle selektierten Einträge gespeichert und die anderen entfernt.";
            this.lWhitelistCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Controls.Add(this.bSaveWhitelist);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(3, 257);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(658, 55);
            this.panel3.TabIndex = 4;
            // 
            // bSaveWhitelist
            // 
            this.bSaveWhitelist.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bSaveWhitelist.BackColor = System.Drawing.SystemColors.Window;
            this.bSaveWhitelist.Location = new System.Drawing.Point(493, 13);
            this.bSaveWhitelist.Name = "bSaveWhitelist";
            this.bSaveWhitelist.Size = new System.Drawing.Size(150, 29);
            this.bSaveWhitelist.TabIndex = 0;
            this.bSaveWhitelist.Text = "&Liste speichern";
            this.bSaveWhitelist.UseVisualStyleBackColor = false;
            this.bSaveWhitelist.Click += new System.EventHandler(this.bSaveWhitelist_Click);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.clbBlacklist);
            this.tabPage3.Controls.Add(this.panel5);
            this.tabPage3.Controls.Add(this.panel6);
            this.tabPage3.Location = new System.Drawing.Point(4, 25);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(664, 315);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Blacklist";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // clbBlacklist
            // 
            this.clbBlacklist.Dock = System.Windows.Forms.DockStyle.Fill;
            this.clbBlacklist.FormattingEnabled = true;
            this.clbBlacklist.Location = new System.Drawing.Point(3, 72);
            this.clbBlacklist.Name = "clbBlacklist";
            this.clbBlacklist.ScrollAlwaysVisible = true;
            this.clbBlacklist.Size = new System.Drawing.Size(658, 185);
            this.clbBlacklist.Sorted = true;
            this.clbBlacklist.TabIndex = 10;
            this.clbBlacklist.ThreeDCheckBoxes = true;
            // 
            // panel5
            // 
            this.panel5.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel5.Controls.Add(this.lBlacklistCaption);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel5.Location = new System.Drawing.Point(3, 3);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(658, 69);
            this.panel5.TabIndex = 9;
            // 
            // lBlacklistCaption
            // 
            this.lBlacklistCaption.AutoEllipsis = true;
            this.lBlacklistCaption.BackColor = System.Drawing.SystemColors.ControlLight;
            this.lBlacklistCaption.Location = new System.Drawing.Point(20, 0);
            this.lBlacklistCaption.Name = "lBlacklistCaption";
            this.lBlacklistCaption.Size = new System.Drawing.Size(621, 67);
            this.lBlacklistCaption.TabIndex = 0;
            this.lBlacklistCaption.Text = "Für diese Mailadresse wird die Archivierung immer durchgeführt. Beim Speichern werden alle selektierten Einträge gespeichert und die anderen entfernt.";
            this.lBlacklistCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel6
            // 
            this.panel6.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel6.Controls.Add(this.bSaveBlacklist);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel6.Location = new System.Drawing.Point(3, 257);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(658, 55);
            this.panel6.TabIndex = 8;
            // 
            // bSaveBlacklist
            // 
            this.bSaveBlacklist.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bSaveBlacklist.BackColor = System.Drawing.SystemColors.Window;
            this.bSaveBlacklist.Location = new System.Drawing.Point(492, 13);
            this.bSaveBlacklist.Name = "bSaveBlacklist";
            this.bSaveBlacklist.Size = new System.Drawing.Size(150, 29);
            this.bSaveBlacklist.TabIndex = 0;
            this.bSaveBlacklist.Text = "&Liste speichern";
            this.bSaveBlacklist.UseVisualStyleBackColor = false;
            this.bSaveBlacklist.Click += new System.EventHandler(this.bSaveBlacklist_Click);
            // 
            // BMDCSDialogForm
            // 
            this.AcceptButton = this.bOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(672, 344);
            this.Controls.Add(this.tcDialog);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BMDCSDialogForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Mail archivieren";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BMDCSDialogForm_FormClosing);
            this.tcDialog.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.pButton.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.pSelect.ResumeLayout(false);
            this.pSelect.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.pHint.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
