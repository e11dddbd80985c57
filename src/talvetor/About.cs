/*
 * Shows an "about" dialog with the product version, a rights text built from ApplicationData
 * constants, and support contacts whose link labels hand the mail address or the site address to
 * Process.Start. InitializeComponent builds all the controls, and the constructor fills in the
 * dynamic texts only after it has run, because the labels do not exist before then.
 */
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

namespace talvetor
{
    public class About : Form
    {
        private IContainer components = null;
        private Label VersionCaption;
        private Label VersionValue;
        private Label Rights;
        private Label Info1;
        private Label Info2;
        private Label Info3;
        private Label InfoEmailCaption;
        private LinkLabel InfoEmailValue;
        private Label InfoSiteCaption;
        private LinkLabel InfoSiteValue;

        public About()
        {
            InitializeComponent();
            // The version comes from Starter and the product name from ApplicationData, so the
            // dialog's text follows those values without being edited here.
            VersionValue.Text = Starter.sProductVersion;
            Rights.Text = "Исключительное право на программное обеспечение «" + ApplicationData.sApplicationFullName + "» принадлежит российской коммерческой организации ООО «PRILEREX» (ИНН 7727453581). Свидетельство о государственной регистрации программы для ЭВМ № " + ApplicationData.sCertificateRegistrationNumber + ", выданное Федеральной службой по интеллектуальной собственности (РОСПАТЕНТ), подтверждает владение ООО «PRILEREX» исключительным правом на программу «" + ApplicationData.sApplicationFullName + "».";
            Info1.Text = "ООО «PRILEREX» осуществляет постоянную поддержку программы «" + ApplicationData.sApplicationFullName + "», обновления и совершенствования ее компонентов, исправления ошибок.";
        }
        private void InfoEmailValue_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The label text is prefixed with "mailto:" so Process.Start receives a mail URI
            // rather than a bare address.
            Process.Start("mailto:" + InfoEmailValue.Text);
        }
        private void InfoSiteValue_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(InfoSiteValue.Text);
        }
        /// <summary>
        /// The components container is disposed only on an explicit Dispose call (disposing true);
        /// the base class handles the rest.
        /// </summary>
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(About));
            Color oLinkColor = Color.FromArgb(14, 196, 127);
            this.VersionCaption = new Label();
            this.VersionValue = new Label();
            this.Rights = new Label();
            this.Info1 = new Label();
            this.Info2 = new Label();
            this.Info3 = new Label();
            this.InfoEmailCaption = new Label();
            this.InfoEmailValue = new LinkLabel();
            this.InfoSiteCaption = new Label();
            this.InfoSiteValue = new LinkLabel();
            this.SuspendLayout();
            // 
            // VersionCaption
            // 
            this.VersionCaption.AutoSize = true;
            this.VersionCaption.Location = new Point(10, 10);
            this.VersionCaption.Name = "VersionCaption";
            this.VersionCaption.Size = new Size(94, 13);
            this.VersionCaption.TabIndex = 0;
            this.VersionCaption.Text = "Текущая версия:";
            // 
            // VersionValue
            // 
            this.VersionValue.AutoSize = true;
            this.VersionValue.Location = new Point(100, 10);
            this.VersionValue.Name = "VersionValue";
            this.VersionValue.Size = new Size(0, 13);
            this.VersionValue.TabIndex = 1;
            // 
            // Rights
            // 
            this.Rights.AutoSize = true;
            this.Rights.Location = new Point(10, 50);
            this.Rights.MaximumSize = new Size(600, 0);
            this.Rights.Name = "Rights";
            this.Rights.Size = new Size(0, 13);
            this.Rights.TabIndex = 2;
            // 
            // Info1
            // 
            this.Info1.AutoSize = true;
            this.Info1.Location = new Point(10, 150);
            this.Info1.MaximumSize = new Size(600, 0);
            this.Info1.Name = "Info1";
            this.Info1.Size = new Size(0, 13);
            this.Info1.TabIndex = 3;
            // 
            // Info2
            // 
            this.Info2.AutoSize = true;
            this.Info2.Location = new Point(10, 180);
            this.Info2.MaximumSize = new Size(600, 0);
            this.Info2.Name = "Info2";
            this.Info2.Size = new Size(579, 26);
            this.Info2.TabIndex = 4;
            this.Info2.Text = "Поддержка осуществляется своими силами и силами привлеченных независимых российских специалистов в области IT-технологий.";
            // 
            // Info3
            // 
            this.Info3.AutoSize = true;
            this.Info3.Location = new Point(10, 210);
            this.Info3.MaximumSize = new Size(600, 0);
            this.Info3.Name = "Info3";
            this.Info3.Size = new Size(590, 26);
            this.Info3.TabIndex = 5;
            this.Info3.Text = "Заявки на устранение неисправностей (выявленных багов) и доработку программного продукта принимаются по следующим каналам связи:";
            // 
            // InfoEmailCaption
            // 
            this.InfoEmailCaption.AutoSize = true;
            this.InfoEmailCaption.Location = new Point(20, 240);
            this.InfoEmailCaption.Name = "InfoEmailCaption";
            this.InfoEmailCaption.Size = new Size(204, 13);
            this.InfoEmailCaption.TabIndex = 6;
            this.InfoEmailCaption.Text = "- электронной почте правообладателя:";
            // 
            // InfoEmailValue
            // 
            this.InfoEmailValue.ActiveLinkColor = oLinkColor;
            this.InfoEmailValue.AutoSize = true;
            this.InfoEmailValue.LinkColor = oLinkColor;
            this.InfoEmailValue.Location = new Point(220, 240);
            this.InfoEmailValue.Name = "InfoEmailValue";
            this.InfoEmailValue.Size = new Size(96, 13);
            this.InfoEmailValue.TabIndex = 7;
            this.InfoEmailValue.TabStop = true;
            this.InfoEmailValue.Text = "support@talvetor.example";
            this.InfoEmailValue.VisitedLinkColor = oLinkColor;
            this.InfoEmailValue.LinkClicked += new LinkLabelLinkClickedEventHandler(this.InfoEmailValue_LinkClicked);
            // 
            // InfoSiteCaption
            // 
            this.InfoSiteCaption.AutoSize = true;
            this.InfoSiteCaption.Location = new Point(20, 255);
            this.InfoSiteCaption.Name = "InfoSiteCaption";
            this.InfoSiteCaption.Size = new Size(177, 13);
            this.InfoSiteCaption.TabIndex = 8;
            this.InfoSiteCaption.Text = "- телефону, указанному на сайте:";
            // 
            // InfoSiteValue
            // 
            this.InfoSiteValue.ActiveLinkColor = oLinkColor;
            this.InfoSiteValue.AutoSize = true;
            this.InfoSiteValue.LinkColor = oLinkColor;
            this.InfoSiteValue.Location = new Point(193, 255);
            this.InfoSiteValue.Name = "InfoSiteValue";
            this.InfoSiteValue.Size = new Size(91, 13);
            this.InfoSiteValue.TabIndex = 9;
            this.InfoSiteValue.TabStop = true;
            this.InfoSiteValue.Text = "https://talvetor.example/";
            this.InfoSiteValue.VisitedLinkColor = oLinkColor;
            this.InfoSiteValue.LinkClicked += new LinkLabelLinkClickedEventHandler(this.InfoSiteValue_LinkClicked);
            // 
            // About
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(50, 53, 70);
            this.ClientSize = new Size(615, 282);
            this.Controls.Add(this.InfoSiteValue);
            this.Controls.Add(this.InfoSiteCaption);
            this.Controls.Add(this.InfoEmailValue);
            this.Controls.Add(this.InfoEmailCaption);
            this.Controls.Add(this.Info3);
            this.Controls.Add(this.Info2);
            this.Controls.Add(this.Info1);
            this.Controls.Add(this.Rights);
            this.Controls.Add(this.VersionValue);
            this.Controls.Add(this.VersionCaption);
            this.ForeColor = Color.White;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.Padding = new Padding(10);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "О программе";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
