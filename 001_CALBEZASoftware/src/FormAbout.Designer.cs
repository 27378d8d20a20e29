namespace _CALBEZA_Software {
    using System.Drawing;
    using System.Windows.Forms;

    public partial class FormAbout {
        private Label labelCompany;
        private Label labelProduct;
        private Label labelVersion;
        private GroupBox groupBoxLicense;
        private Label labelKey;
        private Label labelValid;
        private TextBox textBoxFeatures;
        private Button buttonOk;

        private void InitializeComponent() {
            this.labelCompany = new Label();
            this.labelProduct = new Label();
            this.labelVersion = new Label();
            this.groupBoxLicense = new GroupBox();
            this.labelKey = new Label();
            this.labelValid = new Label();
            this.textBoxFeatures = new TextBox();
            this.buttonOk = new Button();
            this.groupBoxLicense.SuspendLayout();
            base.SuspendLayout();
            this.labelProduct.Font = new Font(this.Font, FontStyle.Bold);
            this.labelProduct.Location = new Point(12, 12);
            this.labelProduct.Name = "labelProduct";
            this.labelProduct.Size = new Size(360, 18);
            this.labelVersion.Location = new Point(12, 34);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new Size(360, 18);
            this.labelCompany.Location = new Point(12, 56);
            this.labelCompany.Name = "labelCompany";
            this.labelCompany.Size = new Size(360, 18);
            this.groupBoxLicense.Controls.Add(this.labelKey);
            this.groupBoxLicense.Controls.Add(this.labelValid);
            this.groupBoxLicense.Controls.Add(this.textBoxFeatures);
            this.groupBoxLicense.Location = new Point(12, 82);
            this.groupBoxLicense.Name = "groupBoxLicense";
            this.groupBoxLicense.Size = new Size(360, 150);
            this.groupBoxLicense.Text = "License";
            this.labelKey.Location = new Point(8, 20);
            this.labelKey.Name = "labelKey";
            this.labelKey.Size = new Size(344, 18);
            this.labelValid.Location = new Point(8, 40);
            this.labelValid.Name = "labelValid";
            this.labelValid.Size = new Size(344, 18);
            this.textBoxFeatures.Location = new Point(8, 62);
            this.textBoxFeatures.Multiline = true;
            this.textBoxFeatures.Name = "textBoxFeatures";
            this.textBoxFeatures.ReadOnly = true;
            this.textBoxFeatures.Size = new Size(344, 80);
            this.textBoxFeatures.TabStop = false;
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(297, 240);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.Text = "OK";
            base.AcceptButton = this.buttonOk;
            base.CancelButton = this.buttonOk;
            base.ClientSize = new Size(384, 275);
            base.Controls.Add(this.labelProduct);
            base.Controls.Add(this.labelVersion);
            base.Controls.Add(this.labelCompany);
            base.Controls.Add(this.groupBoxLicense);
            base.Controls.Add(this.buttonOk);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "FormAbout";
            base.ShowIcon = false;
            this.Text = "About";
            this.groupBoxLicense.ResumeLayout(false);
            this.groupBoxLicense.PerformLayout();
            base.ResumeLayout(false);
        }
    }
}
