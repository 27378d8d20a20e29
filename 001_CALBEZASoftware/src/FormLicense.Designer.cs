namespace _CALBEZA_Software {
    using System.Drawing;
    using System.Windows.Forms;

    public partial class FormLicense {
        private Label labelMessage;
        private TextBox textBoxKey;
        private Button buttonOk;
        private Button buttonCancel;

        private void InitializeComponent() {
            this.labelMessage = new Label();
            this.textBoxKey = new TextBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            base.SuspendLayout();
            this.labelMessage.Location = new Point(12, 12);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new Size(360, 32);
            this.textBoxKey.Location = new Point(12, 50);
            this.textBoxKey.Name = "textBoxKey";
            this.textBoxKey.Size = new Size(360, 20);
            this.textBoxKey.TabIndex = 0;
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(216, 84);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "OK";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(297, 84);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            base.AcceptButton = this.buttonOk;
            base.CancelButton = this.buttonCancel;
            base.ClientSize = new Size(384, 119);
            base.Controls.Add(this.labelMessage);
            base.Controls.Add(this.textBoxKey);
            base.Controls.Add(this.buttonOk);
            base.Controls.Add(this.buttonCancel);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "FormLicense";
            base.ShowIcon = false;
            this.Text = "License Key";
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
