/*
 * Fills in the About dialog laid out by the designer partial. Each property reads or writes one
 * label or text box, and some add a fixed prefix to what they show. Setting ShowLicenseInfo to
 * false hides the whole License group together with its key, validity and features.
 */
using System.Windows.Forms;

namespace _CALBEZA_Software
{
    /// <summary>
    /// Help > About: company, product and version, and with ShowLicenseInfo the key, whether it is
    /// valid and the licensed features.
    /// </summary>
    public partial class FormAbout : Form
    {
        public FormAbout()
        {
            InitializeComponent();
        }

        public string Company
        {
            get { return (labelCompany.Text); }
            set { labelCompany.Text = value; }
        }

        public string Product
        {
            get { return (labelProduct.Text); }
            // Besides the label, the window title becomes "About " plus the value, replacing the
            // designer's "About".
            set { labelProduct.Text = value; this.Text = "About " + value; }
        }

        public string Version
        {
            get { return (labelVersion.Text); }
            // The getter returns the label with its prefix, so setting "2.1" reads back as
            // "Version 2.1".
            set { labelVersion.Text = "Version " + value; }
        }

        public bool ShowLicenseInfo
        {
            get { return (groupBoxLicense.Visible); }
            set { groupBoxLicense.Visible = value; }
        }

        public string Key
        {
            get { return (labelKey.Text); }
            set { labelKey.Text = "License Key: " + value; }
        }

        public bool LicenseValid
        {
            // This property is write-only: the label shows one of two fixed texts, and the flag
            // cannot be read back.
            set { labelValid.Text = value ? "License valid" : "License not valid"; }
        }

        public string Features
        {
            get { return (textBoxFeatures.Text); }
            set { textBoxFeatures.Text = value; }
        }
    }
}
