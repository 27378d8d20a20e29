using System.Windows.Forms;

namespace _CALBEZA_Software
{
    /// <summary>
    /// Asks for a licence key; OK returns the key entered.
    /// </summary>
    public partial class FormLicense : Form
    {
        public FormLicense()
        {
            InitializeComponent();
        }

        public string Message
        {
            get { return (labelMessage.Text); }
            set { labelMessage.Text = value; }
        }

        public string LicenseKey
        {
            get { return (textBoxKey.Text.Trim()); }
            set { textBoxKey.Text = value; }
        }
    }
}
