namespace LicenseNS
{
    partial class TrialForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrialForm));
            this.imagePanel = new System.Windows.Forms.Panel();
            this.continueLink = new GuiTemplates.LinkLabelTemplate();
            this.textLabel = new System.Windows.Forms.Label();
            this.extendLink = new GuiTemplates.LinkLabelTemplate();
            this.cancelLink = new GuiTemplates.LinkLabelTemplate();
            this.SuspendLayout();
            // 
            // imagePanel
            // 
            this.imagePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.imagePanel.BackgroundImage = global::License.Properties.Resources.FensaTix_blue_on_white_large_corner;
            this.imagePanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.imagePanel.Location = new System.Drawing.Point(365, 0);
            this.imagePanel.Name = "imagePanel";
            this.imagePanel.Size = new System.Drawing.Size(140, 129);
            this.imagePanel.TabIndex = 0;
            // 
            // continueLink
            // 
            this.continueLink.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(41)))), ((int)(((byte)(42)))));
            this.continueLink.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.continueLink.AutoSize = true;
            this.continueLink.Cursor = System.Windows.Forms.Cursors.Hand;
            this.continueLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(152)))), ((int)(((byte)(212)))));
            this.continueLink.Location = new System.Drawing.Point(230, 145);
            this.continueLink.Name = "continueLink";
            this.continueLink.Size = new System.Drawing.Size(49, 13);
            this.continueLink.TabIndex = 1;
            this.continueLink.TabStop = true;
            this.continueLink.Text = "Continue";
            // 
            // textLabel
            // 
            this.textLabel.AutoSize = true;
            this.textLabel.Location = new System.Drawing.Point(12, 9);
            this.textLabel.Name = "textLabel";
            this.textLabel.Size = new System.Drawing.Size(334, 91);
            this.textLabel.TabIndex = 2;
            this.textLabel.Text = resources.GetString("textLabel.Text");
            // 
            // extendLink
            // 
            this.extendLink.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(41)))), ((int)(((byte)(42)))));
            this.extendLink.AutoSize = true;
            this.extendLink.Cursor = System.Windows.Forms.Cursors.Hand;
            this.extendLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(152)))), ((int)(((byte)(212)))));
            this.extendLink.Location = new System.Drawing.Point(416, 145);
            this.extendLink.Name = "extendLink";
            this.extendLink.Size = new System.Drawing.Size(63, 13);
            this.extendLink.TabIndex = 3;
            this.extendLink.TabStop = true;
            this.extendLink.Text = "Extend License";
            // 
            // cancelLink
            // 
            this.cancelLink.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(41)))), ((int)(((byte)(42)))));
            this.cancelLink.AutoSize = true;
            this.cancelLink.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cancelLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(152)))), ((int)(((byte)(212)))));
            this.cancelLink.Location = new System.Drawing.Point(12, 145);
            this.cancelLink.Name = "cancelLink";
            this.cancelLink.Size = new System.Drawing.Size(40, 13);
            this.cancelLink.TabIndex = 4;
            this.cancelLink.TabStop = true;
            this.cancelLink.Text = "Cancel";
            // 
            // TrialForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(505, 167);
            this.Controls.Add(this.cancelLink);
            this.Controls.Add(this.extendLink);
            this.Controls.Add(this.textLabel);
            this.Controls.Add(this.continueLink);
            this.Controls.Add(this.imagePanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrialForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Trail Expires in .. Days";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel imagePanel;
        private GuiTemplates.LinkLabelTemplate continueLink;
        private System.Windows.Forms.Label textLabel;
        private GuiTemplates.LinkLabelTemplate extendLink;
        private GuiTemplates.LinkLabelTemplate cancelLink;
    }
}
