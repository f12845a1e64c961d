/*
 * Shows a small topmost progress window without a close box. Init hides it, places it and sets the
 * bar's range, and each later ShowProgress call reveals it, shows that step's text and advances
 * the bar by one.
 */
using System.Drawing;
using System.Windows.Forms;

namespace VALNENEX.ComAddIns
{
    public class VALNENEXProgressForm : Form
    {

        public int ShowAtCount;
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.ProgressBar PBBMD;
        private System.Windows.Forms.Label LPB;

        public VALNENEXProgressForm()
        {
            InitializeComponent();
            ShowAtCount = 1;
        }

        public void Init(string AFormCaption, int AMin, int AMax, int ALeft, int ATop, int AShowAtCount)
        {
            this.Visible = false;
            ShowAtCount = AShowAtCount;
            this.Text = AFormCaption;
            this.Left = ALeft;
            this.Top = ATop;
            PBBMD.Minimum = AMin;
            PBBMD.Maximum = AMax;
            // Value restarts at 1, so the range set above must include 1 or ProgressBar throws.
            PBBMD.Value = 1;
            PBBMD.Step = 1;
            LPB.Text = "";
        }

        public void ShowProgress(string AFormCaption, string AText)
        {
            // For example, with AMax 5 and AShowAtCount 10 the window stays hidden and the bar
            // never steps.
            if (ShowAtCount <= PBBMD.Maximum)
            {
                if (AFormCaption != "")
                {
                    this.Text = AFormCaption;
                }

                this.Visible = true;
                Show();
                LPB.Text = AText;
                // Update repaints at once instead of waiting for the message loop, so the changes
                // appear even while the UI thread is busy.
                LPB.Update();
                PBBMD.PerformStep();
                PBBMD.Update();
                this.Update();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.PBBMD = new System.Windows.Forms.ProgressBar();
            this.LPB = new System.Windows.Forms.Label();
            this.SuspendLayout();

            this.PBBMD.Location = new System.Drawing.Point(12, 22);
            this.PBBMD.Name = "PBBMD";
            this.PBBMD.Size = new System.Drawing.Size(425, 23);
            this.PBBMD.Step = 1;
            this.PBBMD.TabIndex = 0;

            this.LPB.AutoEllipsis = true;
            this.LPB.Location = new System.Drawing.Point(12, 58);
            this.LPB.Name = "LPB";
            this.LPB.Size = new System.Drawing.Size(425, 23);
            this.LPB.TabIndex = 1;
            this.LPB.UseMnemonic = false;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(449, 118);
            this.ControlBox = false;
            this.Controls.Add(this.LPB);
            this.Controls.Add(this.PBBMD);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VALNENEXProgressForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "VALNENEX";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
