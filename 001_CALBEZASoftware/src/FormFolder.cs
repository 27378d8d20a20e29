using System.Windows.Forms;

namespace _CALBEZA_Software
{
    /// <summary>
    /// One watched folder of the Setup dialog: pathname, file mask, notify address, subdirectory
    /// flag and plug-in; OK keeps the values entered.
    /// </summary>
    public partial class FormFolder : Form
    {
        public FormFolder()
        {
            InitializeComponent();
        }

        public string FolderName
        {
            get { return (textBoxFolder.Text); }
            set { textBoxFolder.Text = value; }
        }

        public string Mask
        {
            get { return (textBoxMask.Text); }
            set { textBoxMask.Text = value; }
        }

        public string Email
        {
            get { return (textBoxEmail.Text); }
            set { textBoxEmail.Text = value; }
        }

        public bool IncludeSubDirs
        {
            get { return (checkBoxSubDirs.Checked); }
            set { checkBoxSubDirs.Checked = value; }
        }

        public string PluginDll
        {
            get { return (textBoxPlugin.Text); }
            set { textBoxPlugin.Text = value; }
        }
    }
}
