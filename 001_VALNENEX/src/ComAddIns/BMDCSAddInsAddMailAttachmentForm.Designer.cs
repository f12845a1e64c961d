namespace VALNENEX.ComAddIns
{
    partial class BMDCSAddInsAddMailAttachmentForm
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.PButton = new System.Windows.Forms.Panel();
            this.BtPackAndArchive = new System.Windows.Forms.Button();
            this.BtOpen = new System.Windows.Forms.Button();
            this.BtArchive = new System.Windows.Forms.Button();
            this.BtCancel = new System.Windows.Forms.Button();
            this.PAttachment = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.CLBAttachments = new System.Windows.Forms.CheckedListBox();
            this.CMSSelection = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.alleSelektierenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alleNichtSelektierenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel2 = new System.Windows.Forms.Panel();
            this.CBContainerMail = new System.Windows.Forms.CheckBox();
            this.PButton.SuspendLayout();
            this.PAttachment.SuspendLayout();
            this.panel3.SuspendLayout();
            this.CMSSelection.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // PButton
            // 
            this.PButton.BackColor = System.Drawing.SystemColors.ControlLight;
            this.PButton.Controls.Add(this.BtPackAndArchive);
            this.PButton.Controls.Add(this.BtOpen);
            this.PButton.Controls.Add(this.BtArchive);
            this.PButton.Controls.Add(this.BtCancel);
            this.PButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.PButton.Location = new System.Drawing.Point(3, 396);
            this.PButton.Name = "PButton";
            this.PButton.Size = new System.Drawing.Size(497, 42);
            this.PButton.TabIndex = 0;
            // 
            // BtPackAndArchive
            // 
            this.BtPackAndArchive.BackColor = System.Drawing.SystemColors.Control;
            this.BtPackAndArchive.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.BtPackAndArchive.Location = new System.Drawing.Point(131, 10);
            this.BtPackAndArchive.Name = "BtPackAndArchive";
            this.BtPackAndArchive.Size = new System.Drawing.Size(179, 24);
            this.BtPackAndArchive.TabIndex = 2;
            this.BtPackAndArchive.Text = "Packen und &Archivieren";
            this.BtPackAndArchive.UseVisualStyleBackColor = false;
            this.BtPackAndArchive.Click += new System.EventHandler(this.BtPackAndArchive_Click);
            // 
            // BtOpen
            // 
            this.BtOpen.BackColor = System.Drawing.SystemColors.Control;
            this.BtOpen.Location = new System.Drawing.Point(6, 10);
            this.BtOpen.Name = "BtOpen";
            this.BtOpen.Size = new System.Drawing.Size(96, 24);
            this.BtOpen.TabIndex = 1;
            this.BtOpen.Text = "&Datei öffnen";
            this.BtOpen.UseVisualStyleBackColor = false;
            this.BtOpen.Click += new System.EventHandler(this.BtOpen_Click);
            // 
            // BtArchive
            // 
            this.BtArchive.BackColor = System.Drawing.SystemColors.Control;
            this.BtArchive.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.BtArchive.Location = new System.Drawing.Point(316, 10);
            this.BtArchive.Name = "BtArchive";
            this.BtArchive.Size = new System.Drawing.Size(87, 24);
            this.BtArchive.TabIndex = 3;
            this.BtArchive.Text = "A&rchivieren";
            this.BtArchive.UseVisualStyleBackColor = false;
            this.BtArchive.Click += new System.EventHandler(this.BtArchive_Click);
            // 
            // BtCancel
            // 
            this.BtCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BtCancel.BackColor = System.Drawing.SystemColors.Control;
            this.BtCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BtCancel.Location = new System.Drawing.Point(409, 10);
            this.BtCancel.Name = "BtCancel";
            this.BtCancel.Size = new System.Drawing.Size(81, 24);
            this.BtCancel.TabIndex = 4;
            this.BtCancel.Text = "&Abbrechen";
            this.BtCancel.UseVisualStyleBackColor = false;
            this.BtCancel.Click += new System.EventHandler(this.BtCancel_Click);
            // 
            // PAttachment
            // 
            this.PAttachment.Controls.Add(this.panel3);
            this.PAttachment.Controls.Add(this.panel2);
            this.PAttachment.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PAttachment.Location = new System.Drawing.Point(3, 3);
            this.PAttachment.Name = "PAttachment";
            this.PAttachment.Size = new System.Drawing.Size(497, 393);
            this.PAttachment.TabIndex = 1;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.CLBAttachments);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 26);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(497, 367);
            this.panel3.TabIndex = 3;
            // 
            // CLBAttachments
            // 
            this.CLBAttachments.CheckOnClick = true;
            this.CLBAttachments.ContextMenuStrip = this.CMSSelection;
            this.CLBAttachments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CLBAttachments.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CLBAttachments.FormattingEnabled = true;
            this.CLBAttachments.IntegralHeight = false;
            this.CLBAttachments.Location = new System.Drawing.Point(0, 0);
            this.CLBAttachments.Name = "CLBAttachments";
            this.CLBAttachments.ScrollAlwaysVisible = true;
            this.CLBAttachments.Size = new System.Drawing.Size(497, 367);
            this.CLBAttachments.TabIndex = 2;
            this.CLBAttachments.ThreeDCheckBoxes = true;
            // 
            // CMSSelection
            // 
            this.CMSSelection.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.alleSelektierenToolStripMenuItem,
            this.alleNichtSelektierenToolStripMenuItem});
            this.CMSSelection.Name = "CMSSelection";
            this.CMSSelection.Size = new System.Drawing.Size(184, 48);
            // 
            // alleSelektierenToolStripMenuItem
            // 
            this.alleSelektierenToolStripMenuItem.Name = "alleSelektierenToolStripMenuItem";
            this.alleSelektierenToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.alleSelektierenToolStripMenuItem.Text = "Alle selektieren";
            this.alleSelektierenToolStripMenuItem.Click += new System.EventHandler(this.alleSelektierenToolStripMenuItem_Click);
            // 
            // alleNichtSelektierenToolStripMenuItem
            // 
            this.alleNichtSelektierenToolStripMenuItem.Name = "alleNichtSelektierenToolStripMenuItem";
            this.alleNichtSelektierenToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.alleNichtSelektierenToolStripMenuItem.Text = "Alle nicht selektieren";
            this.alleNichtSelektierenToolStripMenuItem.Click += new System.EventHandler(this.alleNichtSelektierenToolStripMenuItem_Click);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.Control;
            this.panel2.Controls.Add(this.CBContainerMail);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(497, 26);
            this.panel2.TabIndex = 1;
            // 
            // CBContainerMail
            // 
            this.CBContainerMail.AutoSize = true;
            this.CBContainerMail.BackColor = System.Drawing.SystemColors.Control;
            this.CBContainerMail.Location = new System.Drawing.Point(3, 3);
            this.CBContainerMail.Name = "CBContainerMail";
            this.CBContainerMail.Size = new System.Drawing.Size(283, 21);
            this.CBContainerMail.TabIndex = 4;
            this.CBContainerMail.Text = "Gesamtes Mail und Anhänge archivieren";
            this.CBContainerMail.UseVisualStyleBackColor = false;
            // 
            // BMDCSAddInsAddMailAttachmentForm
            // 
            this.AcceptButton = this.BtArchive;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BtCancel;
            this.ClientSize = new System.Drawing.Size(503, 441);
            this.Controls.Add(this.PAttachment);
            this.Controls.Add(this.PButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "BMDCSAddInsAddMailAttachmentForm";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Mail-Dateien für das Archivieren auswählen";
            this.Shown += new System.EventHandler(this.BMDCSAddInsAddMailAttachmentForm_Shown);
            this.PButton.ResumeLayout(false);
            this.PAttachment.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.CMSSelection.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel PButton;
        private System.Windows.Forms.Panel PAttachment;
        private System.Windows.Forms.Button BtOpen;
        private System.Windows.Forms.Button BtArchive;
        private System.Windows.Forms.Button BtCancel;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.CheckedListBox CLBAttachments;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.CheckBox CBContainerMail;
        private System.Windows.Forms.ContextMenuStrip CMSSelection;
        private System.Windows.Forms.ToolStripMenuItem alleSelektierenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem alleNichtSelektierenToolStripMenuItem;
        private System.Windows.Forms.Button BtPackAndArchive;
    }
}
