using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Alphard.Forms;

namespace Alphard.Client
{
    public partial class frmAlphardConfigurator
    {
        private IContainer components = null;

        private AlphardLabel clientBinaryPathLabel;
        private TextBox clientBinaryPathTextBox;
        private AlphardLabel alphardServerAddrLabel;
        private TextBox alphardServerAddrTextBox;
        private AlphardLabel alphardServerPortLabel;
        private TextBox alphardServerPortTextBox;
        private AlphardLabel webServerPortLabel;
        private TextBox webServerPortTextBox;
        private AlphardLabel binaryUpdateTypeLabel;
        private AlphardComboBox binaryUpdateTypeComboBox;
        private AlphardLabel binaryUpdateIntervalLabel;
        private TextBox binaryUpdateIntervalTextBox;
        private AlphardButton okButton;
        private AlphardButton cancelButton;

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
            this.clientBinaryPathLabel = new AlphardLabel();
            this.clientBinaryPathTextBox = new TextBox();
            this.alphardServerAddrLabel = new AlphardLabel();
            this.alphardServerAddrTextBox = new TextBox();
            this.alphardServerPortLabel = new AlphardLabel();
            this.alphardServerPortTextBox = new TextBox();
            this.webServerPortLabel = new AlphardLabel();
            this.webServerPortTextBox = new TextBox();
            this.binaryUpdateTypeLabel = new AlphardLabel();
            this.binaryUpdateTypeComboBox = new AlphardComboBox();
            this.binaryUpdateIntervalLabel = new AlphardLabel();
            this.binaryUpdateIntervalTextBox = new TextBox();
            this.okButton = new AlphardButton();
            this.cancelButton = new AlphardButton();
            this.SuspendLayout();
            // 
            // clientBinaryPathLabel
            // 
            this.clientBinaryPathLabel.FlatStyle = FlatStyle.Flat;
            this.clientBinaryPathLabel.Location = new Point(12, 15);
            this.clientBinaryPathLabel.Name = "clientBinaryPathLabel";
            this.clientBinaryPathLabel.Size = new Size(150, 18);
            this.clientBinaryPathLabel.TabIndex = 0;
            this.clientBinaryPathLabel.Text = "Client binary folder:";
            // 
            // clientBinaryPathTextBox
            // 
            this.clientBinaryPathTextBox.Location = new Point(168, 12);
            this.clientBinaryPathTextBox.Name = "clientBinaryPathTextBox";
            this.clientBinaryPathTextBox.Size = new Size(224, 21);
            this.clientBinaryPathTextBox.TabIndex = 1;
            // 
            // alphardServerAddrLabel
            // 
            this.alphardServerAddrLabel.FlatStyle = FlatStyle.Flat;
            this.alphardServerAddrLabel.Location = new Point(12, 42);
            this.alphardServerAddrLabel.Name = "alphardServerAddrLabel";
            this.alphardServerAddrLabel.Size = new Size(150, 18);
            this.alphardServerAddrLabel.TabIndex = 2;
            this.alphardServerAddrLabel.Text = "Alphard server address:";
            // 
            // alphardServerAddrTextBox
            // 
            this.alphardServerAddrTextBox.Location = new Point(168, 39);
            this.alphardServerAddrTextBox.Name = "alphardServerAddrTextBox";
            this.alphardServerAddrTextBox.Size = new Size(224, 21);
            this.alphardServerAddrTextBox.TabIndex = 3;
            // 
            // alphardServerPortLabel
            // 
            this.alphardServerPortLabel.FlatStyle = FlatStyle.Flat;
            this.alphardServerPortLabel.Location = new Point(12, 69);
            this.alphardServerPortLabel.Name = "alphardServerPortLabel";
            this.alphardServerPortLabel.Size = new Size(150, 18);
            this.alphardServerPortLabel.TabIndex = 4;
            this.alphardServerPortLabel.Text = "Alphard server port:";
            // 
            // alphardServerPortTextBox
            // 
            this.alphardServerPortTextBox.Location = new Point(168, 66);
            this.alphardServerPortTextBox.Name = "alphardServerPortTextBox";
            this.alphardServerPortTextBox.Size = new Size(224, 21);
            this.alphardServerPortTextBox.TabIndex = 5;
            // 
            // webServerPortLabel
            // 
            this.webServerPortLabel.FlatStyle = FlatStyle.Flat;
            this.webServerPortLabel.Location = new Point(12, 96);
            this.webServerPortLabel.Name = "webServerPortLabel";
            this.webServerPortLabel.Size = new Size(150, 18);
            this.webServerPortLabel.TabIndex = 6;
            this.webServerPortLabel.Text = "Web server port:";
            // 
            // webServerPortTextBox
            // 
            this.webServerPortTextBox.Location = new Point(168, 93);
            this.webServerPortTextBox.Name = "webServerPortTextBox";
            this.webServerPortTextBox.Size = new Size(224, 21);
            this.webServerPortTextBox.TabIndex = 7;
            // 
            // binaryUpdateTypeLabel
            // 
            this.binaryUpdateTypeLabel.FlatStyle = FlatStyle.Flat;
            this.binaryUpdateTypeLabel.Location = new Point(12, 123);
            this.binaryUpdateTypeLabel.Name = "binaryUpdateTypeLabel";
            this.binaryUpdateTypeLabel.Size = new Size(150, 18);
            this.binaryUpdateTypeLabel.TabIndex = 8;
            this.binaryUpdateTypeLabel.Text = "Update policy:";
            // 
            // binaryUpdateTypeComboBox
            // 
            this.binaryUpdateTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.binaryUpdateTypeComboBox.FlatStyle = FlatStyle.Popup;
            this.binaryUpdateTypeComboBox.Location = new Point(168, 120);
            this.binaryUpdateTypeComboBox.Name = "binaryUpdateTypeComboBox";
            this.binaryUpdateTypeComboBox.Size = new Size(224, 21);
            this.binaryUpdateTypeComboBox.TabIndex = 9;
            // 
            // binaryUpdateIntervalLabel
            // 
            this.binaryUpdateIntervalLabel.FlatStyle = FlatStyle.Flat;
            this.binaryUpdateIntervalLabel.Location = new Point(12, 150);
            this.binaryUpdateIntervalLabel.Name = "binaryUpdateIntervalLabel";
            this.binaryUpdateIntervalLabel.Size = new Size(150, 18);
            this.binaryUpdateIntervalLabel.TabIndex = 10;
            this.binaryUpdateIntervalLabel.Text = "Update interval (days):";
            // 
            // binaryUpdateIntervalTextBox
            // 
            this.binaryUpdateIntervalTextBox.Location = new Point(168, 147);
            this.binaryUpdateIntervalTextBox.Name = "binaryUpdateIntervalTextBox";
            this.binaryUpdateIntervalTextBox.Size = new Size(224, 21);
            this.binaryUpdateIntervalTextBox.TabIndex = 11;
            // 
            // okButton
            // 
            this.okButton.FlatAppearance.MouseOverBackColor = Color.White;
            this.okButton.FlatStyle = FlatStyle.Flat;
            this.okButton.Location = new Point(217, 180);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(85, 24);
            this.okButton.TabIndex = 12;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.FlatAppearance.MouseOverBackColor = Color.White;
            this.cancelButton.FlatStyle = FlatStyle.Flat;
            this.cancelButton.Location = new Point(308, 180);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(85, 24);
            this.cancelButton.TabIndex = 13;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // frmAlphardConfigurator
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(404, 216);
            this.Controls.Add(this.clientBinaryPathLabel);
            this.Controls.Add(this.clientBinaryPathTextBox);
            this.Controls.Add(this.alphardServerAddrLabel);
            this.Controls.Add(this.alphardServerAddrTextBox);
            this.Controls.Add(this.alphardServerPortLabel);
            this.Controls.Add(this.alphardServerPortTextBox);
            this.Controls.Add(this.webServerPortLabel);
            this.Controls.Add(this.webServerPortTextBox);
            this.Controls.Add(this.binaryUpdateTypeLabel);
            this.Controls.Add(this.binaryUpdateTypeComboBox);
            this.Controls.Add(this.binaryUpdateIntervalLabel);
            this.Controls.Add(this.binaryUpdateIntervalTextBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAlphardConfigurator";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Alphard Client Configuration";
            this.Load += new EventHandler(this.frmAlphardConfigurator_Load);
            this.ResumeLayout(false);
        }
    }
}
