/*
 * A Windows Forms dialog for viewing and editing the list of folder-monitor entries held by Setup.
 * On load it copies Setup.FolderList into listViewFolders, one row per entry, with five columns in
 * a fixed order: folder, mask, email, include-subdirs as "True" or "False", and plugin dll. New,
 * Edit and Discard change only the rows and set _IsDirty. Setup is not updated until DoSave
 * rebuilds the entries from the rows and passes them to Setup.UpdateFolders. Setup must be
 * assigned before the form is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace _CALBEZA_Software
{
    public partial class FormSetup : Form
    {
        /// <summary>
        /// Assigned by the caller; it is read once on load and written on every save.
        /// </summary>
        public _lorriNoSetup Setup;

        /// <summary>
        /// Set by any row change and cleared by DoSave; only the Cancel button reads it, to decide
        /// whether to ask before leaving.
        /// </summary>
        private bool _IsDirty;

        public FormSetup()
        {
            InitializeComponent();
        }

        private void FormSetup_Load(object sender, EventArgs e)
        {
            // With no Setup the list simply stays empty.
            if (Setup != null)
            {
                Populate();
            }
        }

        private void Populate()
        {
            RefreshFolders();
        }

        private void RefreshFolders()
        {
            listViewFolders.Items.Clear();
            foreach (_CALBEZA_FolderMonitor folder in Setup.FolderList)
            {
                // The column order must match the SubItems indexes read back in DoSave and
                // buttonEdit_Click; bool.ToString yields "True" or "False", which those reads
                // compare against exactly.
                string[] itemString = { folder.Folder, folder.FilenameMask, folder.NotifyEmailAddress, folder.IncludeSubDirs.ToString(), folder.PluginDll };
                ListViewItem newItem = new ListViewItem(itemString);
                listViewFolders.Items.Add(newItem);
            }
        }

        private void FormSetup_FormClosing(object sender, FormClosingEventArgs e)
        {

        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (_IsDirty)
            {
                if (MessageBox.Show("Are you sure you want to leave without saving changes?", "Leave?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;
            }
            // Cancel does not undo anything already pushed to Setup by an earlier Save click.
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // OK always saves, even when no row has changed.
            DoSave();
            DialogResult = DialogResult.OK;
            this.Close();
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            DoSave();
        }

       
        private int DoSave()
        {
            List<_CALBEZA_FolderMonitor> folders = new List<_CALBEZA_FolderMonitor>();

            // Each row becomes a new entry, and the complete list is handed to UpdateFolders in a
            // single call.
            for (int i = 0; i < listViewFolders.Items.Count; i++)
            {
                _CALBEZA_FolderMonitor folder = new _CALBEZA_FolderMonitor();
                folder.Folder = listViewFolders.Items[i].SubItems[0].Text;
                folder.FilenameMask = listViewFolders.Items[i].SubItems[1].Text;
                folder.NotifyEmailAddress = listViewFolders.Items[i].SubItems[2].Text;
                // Only the exact text "True" gives true; any other text gives false.
                folder.IncludeSubDirs = (listViewFolders.Items[i].SubItems[3].Text.Equals("True")) ? true : false;
                folder.PluginDll = listViewFolders.Items[i].SubItems[4].Text;
                folders.Add(folder);
            }
            Setup.UpdateFolders(folders);
            _IsDirty = false;

            // The result is always 0.
            return 0;
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            try
            {
                // A separate FormFolder opens for each selected row in turn. Any exception ends
                // the loop and is ignored.
                for (int i = 0; i < listViewFolders.Items.Count; i++)
                {
                    if (listViewFolders.Items[i].Selected)
                    {
                        FormFolder formFolder = new FormFolder();
                        formFolder.FolderName = listViewFolders.Items[i].SubItems[0].Text;
                        formFolder.Mask = listViewFolders.Items[i].SubItems[1].Text;
                        formFolder.Email = listViewFolders.Items[i].SubItems[2].Text;
                        formFolder.IncludeSubDirs = (listViewFolders.Items[i].SubItems[3].Text.Equals("True")) ? true : false;
                        formFolder.PluginDll = listViewFolders.Items[i].SubItems[4].Text;

                        if (formFolder.ShowDialog() == DialogResult.OK)
                        {
                            listViewFolders.Items[i].SubItems[0].Text = formFolder.FolderName;
                            listViewFolders.Items[i].SubItems[1].Text = formFolder.Mask;
                            listViewFolders.Items[i].SubItems[2].Text = formFolder.Email;
                            if (formFolder.IncludeSubDirs)
                                listViewFolders.Items[i].SubItems[3].Text = "True";
                            else
                                listViewFolders.Items[i].SubItems[3].Text = "False";
                            listViewFolders.Items[i].SubItems[4].Text = formFolder.PluginDll;
                            _IsDirty = true;
                        }
                        // Dispose is called here because a form shown with ShowDialog is not
                        // disposed when it closes.
                        formFolder.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void buttonNew_Click(object sender, EventArgs e)
        {
            FormFolder formFolder = new FormFolder();
            formFolder.FolderName = "";
            // New entries start with the mask "*.xml" and every other field empty or false.
            formFolder.Mask = "*.xml";
            formFolder.Email = "";
            formFolder.IncludeSubDirs = false;
            formFolder.PluginDll = "";

            if (formFolder.ShowDialog() == DialogResult.OK)
            {
                string[] itemString = { formFolder.FolderName, formFolder.Mask, formFolder.Email, formFolder.IncludeSubDirs.ToString(), formFolder.PluginDll };
                ListViewItem newItem = new ListViewItem(itemString);
                listViewFolders.Items.Add(newItem);
                _IsDirty = true;
            }
            formFolder.Dispose();
        }

        private void buttonDiscard_Click(object sender, EventArgs e)
        {
            try
            {
                for (int i = 0; i < listViewFolders.Items.Count; i++)
                {
                    if (listViewFolders.Items[i].Selected)
                    {
                        listViewFolders.Items[i].Remove();
                        _IsDirty = true;
                        // Removing a row shifts the next row into the same index, so i is moved
                        // back to check it. For example, if rows 1 and 2 are selected, removing
                        // row 1 moves the old row 2 to index 1, and i-- followed by i++ visits it.
                        i--;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
