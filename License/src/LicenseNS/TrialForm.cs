/*
 * Shows a modal dialog about days remaining on a trial or license, taking days left and activation
 * date from License.Instance, so a License must be constructed first. The message, the title and
 * which links appear depend on whether any days remain, and ISTRIAL picks trial or license
 * wording.
 */
using License;
using System.Windows.Forms;

namespace LicenseNS
{
    public partial class TrialForm : Form
    {

        /// <summary>
        /// With a 90-day trial, 75 days left does not show the form, but exactly 90, a fresh
        /// activation, and any count of 60 or fewer do.
        /// </summary>
        private static readonly int showFormDaysCutoff = 60;
        /// <summary>
        /// Static and public; License.getSubKey also reads it to pick the registry subkey prefix.
        /// </summary>
        public static bool ISTRIAL = true;

        private TrialForm()
        {
            this.InitializeComponent();

            this.StartPosition = FormStartPosition.CenterScreen;

            this.continueLink.Click += this.ContinueLink_Click;
            // Extend uses the continue handler, so both links close the dialog with OK.
            this.extendLink.Click += this.ContinueLink_Click;
            this.cancelLink.Click += this.CancelLink_Click;
        }

        /// <summary>
        /// Cancel returns DialogResult.Cancel through ShowDialog to License.ShowTrialMessage.
        /// </summary>
        private void CancelLink_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
            Dispose();
        }

        private void ContinueLink_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
            Dispose();
        }

        public TrialForm(string softwareName) : this()
        {
            int daysLeft = License.Instance.getDaysLeft();
            this.textLabel.Text = this.getExpirationMessageString(softwareName, daysLeft);
            string LicenceOrTrial = ISTRIAL ? "Trial" : "License";
            // With days remaining only Continue is offered; once expired, Extend and Cancel
            // replace it.
            if (daysLeft > 0)
            {
                this.Text = LicenceOrTrial+" expires in " + daysLeft + " days...";
                this.continueLink.Visible = true;
                this.extendLink.Visible = false;
                this.cancelLink.Visible = false;
            }
            else
            {
                this.continueLink.Visible = false;
                this.extendLink.Visible = true;
                this.cancelLink.Visible = true;
                this.Text = LicenceOrTrial + " expired!";
            }
        }

        public static bool ShowTrialForm()
        {
            int daysLeft = License.Instance.getDaysLeft();
            return(daysLeft <= showFormDaysCutoff || daysLeft == License.TOTAL_DAYS_OF_TRIAL);
        }

        /// <summary>
        /// The shown expiry date is the stored activation timestamp plus TOTAL_DAYS_OF_TRIAL, so it
        /// stays correct after invalidation. Returns null when days remain but ShowTrialForm is
        /// false.
        /// </summary>
        private string getExpirationMessageString(string softwareName, int daysLeft)
        {
            var activation = License.Instance.getOriginalActivationDate();
            activation = activation.AddDays(License.TOTAL_DAYS_OF_TRIAL);
            string expirationDate = activation.ToShortDateString();

            if (daysLeft <= 0)
            {
                if (ISTRIAL)
                {
                    return "Thank you for using this trial copy of " + softwareName + ".\n\n" +
                           "Your trial version has expired on " + expirationDate + ".\n" +
                           "We hope you had a great experience with our software!\n\n" +
                           "Please contact support@vendor.example if you like to provide feedback\nor if you have any questions.";
                }
                return "Thank you for using this copy of " + softwareName + ".\n\n" +
                       "Your license has expired on " + expirationDate + ".\n" +
                       "To renew your license please visit our online shop.\n\n" +
                       "Please contact support@vendor.example if you like to provide feedback\nor if you have any questions.";
            }
            else if (ShowTrialForm())
            {
                if (ISTRIAL)
                {
                    return "Thank you for using this trial copy of " + softwareName + ".\n\n" +
                           "Your trial version will expire on " + expirationDate + ".\n" +
                           "We hope you have a great experience with our software!\n\n" +
                           "Please contact support@vendor.example if you like to provide feedback\nor if you have any questions.";
                }
                return "Thank you for using this copy of " + softwareName + ".\n\n" +
                       "Your license will expire on " + expirationDate + ".\n" +
                       "To renew your license please visit our online shop.\n\n" +
                       "Please contact support@vendor.example if you like to provide feedback\nor if you have any questions.";
            }
            else
            {
                return null;
            }
        }
    }
}
