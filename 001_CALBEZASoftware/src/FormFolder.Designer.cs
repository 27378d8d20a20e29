namespace _CALBEZA_Software {
    using System.Drawing;
    using System.Windows.Forms;

    public partial class FormFolder {
        private TextBox textBoxFolder;
        private TextBox textBoxMask;
        private TextBox textBoxEmail;
        private CheckBox checkBoxSubDirs;
        private TextBox textBoxPlugin;
        private Button buttonOk;
        private Button buttonCancel;

        private TextBox AddField(string label, int y) {
            Label caption = new Label();
            caption.Location = new Point(12, y + 3);
            caption.Size = new Size(110, 18);
            caption.Text = label;
            TextBox textBox = new TextBox();
            textBox.Location = new Point(124, y);
            textBox.Size = new Size(360, 20);
            textBox.TabIndex = y;
            base.Controls.Add(caption);
            base.Controls.Add(textBox);
            return (textBox);
        }

        private void InitializeComponent() {
            base.SuspendLayout();
            this.textBoxFolder = AddField("Folder Pathname", 12);
            this.textBoxMask = AddField("Mask", 38);
            this.textBoxEmail = AddField("Notify Email", 64);
            this.textBoxPlugin = AddField("Plugin", 90);
            this.checkBoxSubDirs = new CheckBox();
            this.checkBoxSubDirs.Location = new Point(124, 116);
            this.checkBoxSubDirs.Name = "checkBoxSubDirs";
            this.checkBoxSubDirs.Size = new Size(200, 20);
            this.checkBoxSubDirs.TabIndex = 116;
            this.checkBoxSubDirs.Text = "Include Sub Dirs";
            this.buttonOk = new Button();
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(328, 146);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 146;
            this.buttonOk.Text = "OK";
            this.buttonCancel = new Button();
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(409, 146);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 147;
            this.buttonCancel.Text = "Cancel";
            base.Controls.Add(this.checkBoxSubDirs);
            base.Controls.Add(this.buttonOk);
            base.Controls.Add(this.buttonCancel);
            base.AcceptButton = this.buttonOk;
            base.CancelButton = this.buttonCancel;
            base.ClientSize = new Size(496, 181);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "FormFolder";
            base.ShowIcon = false;
            this.Text = "Folder";
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
