/*
 * Edits a BinaryConfig handed in by the caller. On Load it fills the policy list with every
 * BinaryUpdateEnum value, calls binConfig.Load and copies each field into its box. OK parses the
 * three number boxes, copies all fields back, calls Save and closes the dialog.
 * IsUserFillConfiguration tells the caller whether that save ran, since only a completed OK sets
 * the flag. Errors from either step go to Program.ShowError and leave the dialog open.
 */
using System;
using System.Windows.Forms;

using Alphard.Forms;

namespace Alphard.Client
{
    /// <summary>
    /// The client settings dialog: shows the saved BinaryConfig (or its defaults) and saves the
    /// values entered when OK is clicked. Cancel, Esc or closing the window saves nothing.
    /// </summary>
    public partial class frmAlphardConfigurator : AlphardWindowsForm
    {
        private BinaryConfig binConfig;
        private bool userFillConfiguration = false;

        public frmAlphardConfigurator(BinaryConfig par_binConfig)
        {
            InitializeComponent();
            binConfig = par_binConfig;
        }

        public bool IsUserFillConfiguration()
        {
            return userFillConfiguration;
        }

        private void frmAlphardConfigurator_Load(object sender, EventArgs e)
        {
            try
            {
                // The items are boxed enum values, so setting SelectedItem below matches the saved
                // policy by value; they must be added first or nothing gets selected.
                foreach (BinaryUpdateEnum binaryUpdateType in Enum.GetValues(typeof(BinaryUpdateEnum)))
                    this.binaryUpdateTypeComboBox.Items.Add(binaryUpdateType);

                binConfig.Load();

                this.clientBinaryPathTextBox.Text = binConfig.clientBinaryPath;
                this.alphardServerAddrTextBox.Text = binConfig.alphardServerAddr;
                this.alphardServerPortTextBox.Text = binConfig.alphardServerPort.ToString();
                this.webServerPortTextBox.Text = binConfig.webServerPort.ToString();
                this.binaryUpdateTypeComboBox.SelectedItem = binConfig.binaryUpdateType;
                this.binaryUpdateIntervalTextBox.Text = binConfig.binaryUpdateInterval.ToString();
            }
            catch (Exception ex)
            {
                Program.ShowError(ex);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Every number is read before any field is copied, so a bad entry changes nothing.
                int alphardServerPort = GetWholeNumber(this.alphardServerPortTextBox.Text, "Alphard server port");
                int webServerPort = GetWholeNumber(this.webServerPortTextBox.Text, "Web server port");
                int binaryUpdateInterval = GetWholeNumber(this.binaryUpdateIntervalTextBox.Text, "Update interval");

                binConfig.clientBinaryPath = this.clientBinaryPathTextBox.Text;
                binConfig.alphardServerAddr = this.alphardServerAddrTextBox.Text;
                binConfig.alphardServerPort = alphardServerPort;
                binConfig.webServerPort = webServerPort;
                // With no policy selected, SelectedItem is null and this unboxing cast throws, so
                // Save is not reached.
                binConfig.binaryUpdateType = (BinaryUpdateEnum)this.binaryUpdateTypeComboBox.SelectedItem;
                binConfig.binaryUpdateInterval = binaryUpdateInterval;
                binConfig.Save();

                // Set only after Save returns, so a failed save leaves the flag false.
                userFillConfiguration = true;
                // Setting DialogResult closes the modal dialog; okButton has no DialogResult of
                // its own, so a thrown error keeps the dialog open.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                Program.ShowError(ex);
            }
        }

        private int GetWholeNumber(string text, string fieldName)
        {
            int number;

            // No range is checked: "-1" and "70000" both pass, while "12x" throws "Alphard server
            // port must be a whole number.".
            if (!int.TryParse(text.Trim(), out number))
                throw new Exception(fieldName + " must be a whole number.");

            return number;
        }
    }
}
