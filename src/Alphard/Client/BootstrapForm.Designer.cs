using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Alphard.Forms;

namespace Alphard.Client
{
    public partial class BootstrapForm
    {
        private IContainer components = null;

        private AlphardLabel dashboardLabel;
        private AlphardButton closeButton;
        private ProgressBar downloadProgressBar;
        private AlphardButton configureButton;
        private AlphardButton launchButton;
        private AlphardLabel welcomeLabel;
        private AlphardComboBox appUrlComboBox;
        private AlphardLabel appUrlLabel;
        private AlphardLabel runtimeVersionLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BootstrapForm));
            this.dashboardLabel = new AlphardLabel();
            this.closeButton = new AlphardButton();
            this.downloadProgressBar = new ProgressBar();
            this.configureButton = new AlphardButton();
            this.launchButton = new AlphardButton();
            this.welcomeLabel = new AlphardLabel();
            this.appUrlComboBox = new AlphardComboBox();
            this.appUrlLabel = new AlphardLabel();
            this.runtimeVersionLabel = new AlphardLabel();
            this.SuspendLayout();
            // 
            // dashboardLabel
            // 
            this.dashboardLabel.FlatStyle = FlatStyle.Flat;
            this.dashboardLabel.Location = new Point(9, 161);
            this.dashboardLabel.Name = "dashboardLabel";
            this.dashboardLabel.Size = new Size(384, 36);
            this.dashboardLabel.TabIndex = 0;
            this.dashboardLabel.Text = "<downloading>";
            // 
            // closeButton
            // 
            this.closeButton.DialogResult = DialogResult.Cancel;
            this.closeButton.FlatAppearance.MouseOverBackColor = Color.White;
            this.closeButton.FlatStyle = FlatStyle.Flat;
            this.closeButton.Location = new Point(308, 245);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(85, 24);
            this.closeButton.TabIndex = 3;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new EventHandler(this.closeButton_Click);
            // 
            // downloadProgressBar
            // 
            this.downloadProgressBar.Location = new Point(12, 200);
            this.downloadProgressBar.Name = "downloadProgressBar";
            this.downloadProgressBar.Size = new Size(381, 23);
            this.downloadProgressBar.Style = ProgressBarStyle.Continuous;
            this.downloadProgressBar.TabIndex = 3;
            // 
            // configureButton
            // 
            this.configureButton.FlatAppearance.MouseOverBackColor = Color.White;
            this.configureButton.FlatStyle = FlatStyle.Flat;
            this.configureButton.Location = new Point(126, 245);
            this.configureButton.Name = "configureButton";
            this.configureButton.Size = new Size(85, 24);
            this.configureButton.TabIndex = 1;
            this.configureButton.Text = "Configure";
            this.configureButton.UseVisualStyleBackColor = true;
            this.configureButton.Click += new EventHandler(this.btnConfigure_Click);
            // 
            // launchButton
            // 
            this.launchButton.FlatAppearance.MouseOverBackColor = Color.White;
            this.launchButton.FlatStyle = FlatStyle.Flat;
            this.launchButton.Location = new Point(217, 245);
            this.launchButton.Name = "launchButton";
            this.launchButton.Size = new Size(85, 24);
            this.launchButton.TabIndex = 2;
            this.launchButton.Text = "Launch";
            this.launchButton.UseVisualStyleBackColor = true;
            this.launchButton.Click += new EventHandler(this.btnLaunch_Click);
            // 
            // welcomeLabel
            // 
            this.welcomeLabel.FlatStyle = FlatStyle.Flat;
            this.welcomeLabel.Location = new Point(12, 7);
            this.welcomeLabel.Name = "welcomeLabel";
            this.welcomeLabel.Size = new Size(381, 96);
            this.welcomeLabel.TabIndex = 4;
            this.welcomeLabel.Text = "<welcoming>";
            // 
            // appUrlComboBox
            // 
            this.appUrlComboBox.FlatStyle = FlatStyle.Popup;
            this.appUrlComboBox.Location = new Point(12, 124);
            this.appUrlComboBox.Name = "appUrlComboBox";
            this.appUrlComboBox.Size = new Size(381, 21);
            this.appUrlComboBox.TabIndex = 0;
            this.appUrlComboBox.Leave += new EventHandler(this.appUrlText_Leave);
            this.appUrlComboBox.Enter += new EventHandler(this.appUrlText_Enter);
            // 
            // appUrlLabel
            // 
            this.appUrlLabel.FlatStyle = FlatStyle.Flat;
            this.appUrlLabel.Location = new Point(12, 103);
            this.appUrlLabel.Name = "appUrlLabel";
            this.appUrlLabel.Size = new Size(376, 18);
            this.appUrlLabel.TabIndex = 6;
            this.appUrlLabel.Text = "Please enter application to be launched:";
            // 
            // runtimeVersionLabel
            // 
            this.runtimeVersionLabel.BorderStyle = BorderStyle.FixedSingle;
            this.runtimeVersionLabel.Dock = DockStyle.Bottom;
            this.runtimeVersionLabel.FlatStyle = FlatStyle.Flat;
            this.runtimeVersionLabel.Location = new Point(0, 281);
            this.runtimeVersionLabel.Name = "runtimeVersionLabel";
            this.runtimeVersionLabel.Size = new Size(404, 20);
            this.runtimeVersionLabel.TabIndex = 7;
            this.runtimeVersionLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // BootstrapForm
            // 
            this.AcceptButton = this.launchButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.ClientSize = new Size(404, 301);
            this.Controls.Add(this.runtimeVersionLabel);
            this.Controls.Add(this.appUrlLabel);
            this.Controls.Add(this.appUrlComboBox);
            this.Controls.Add(this.welcomeLabel);
            this.Controls.Add(this.launchButton);
            this.Controls.Add(this.configureButton);
            this.Controls.Add(this.downloadProgressBar);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.dashboardLabel);
            this.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "BootstrapForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Alphard Bootstrap";
            this.Load += new EventHandler(this.BootstrapForm_Load);
            this.FormClosing += new FormClosingEventHandler(this.BootstrapForm_FormClosing);
            this.ResumeLayout(false);
        }
    }
}
