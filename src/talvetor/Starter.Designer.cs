namespace talvetor
{
    partial class Starter
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Starter));
            this.WorkStartBlock = new System.Windows.Forms.GroupBox();
            this.WorkStartActionLastErrorResult = new System.Windows.Forms.Label();
            this.WorkStartActionLastErrorCaption = new System.Windows.Forms.Label();
            this.WorkStartActionEquipmentSystemBlock = new System.Windows.Forms.Panel();
            this.WorkStartActionLicenseActivateResult = new System.Windows.Forms.Label();
            this.WorkStartActionApiServerConnectResult = new System.Windows.Forms.Label();
            this.WorkStartActionConfigCheckResult = new System.Windows.Forms.Label();
            this.WorkStartActionEquipmentServerAuthCaption = new System.Windows.Forms.Label();
            this.WorkStartActionEquipmentServerConnectCaption = new System.Windows.Forms.Label();
            this.WorkStartActionLicenseActivateCaption = new System.Windows.Forms.Label();
            this.WorkStartActionApiServerConnectCaption = new System.Windows.Forms.Label();
            this.WorkStartActionConfigCheckCaption = new System.Windows.Forms.Label();
            this.WorkStartActionEquipmentSystemLastErrorBlock = new System.Windows.Forms.Panel();
            this.SendRequestTimer = new System.Windows.Forms.Timer(this.components);
            this.Logo = new System.Windows.Forms.Label();
            this.Menu = new System.Windows.Forms.MenuStrip();
            this.MenuMain = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuMinimize = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuClose = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuSetting = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuRegister = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuAutoRun = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuDebug = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuUpdate = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.TrayIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.PingTimer = new System.Windows.Forms.Timer(this.components);
            this.ApplicationTimer = new System.Windows.Forms.Timer(this.components);
            this.WorkStartBlock.SuspendLayout();
            this.Menu.SuspendLayout();
            this.SuspendLayout();
            // 
            // WorkStartBlock
            // 
            this.WorkStartBlock.Controls.Add(this.WorkStartActionLastErrorResult);
            this.WorkStartBlock.Controls.Add(this.WorkStartActionLastErrorCaption);
            this.WorkStartBlock.Controls.Add(this.WorkStartActionEquipmentSystemBlock);
            this.WorkStartBlock.Controls.Add(this.WorkStartActionLicenseActivateResult);
            this.WorkStartBlock.Controls.Add(this.WorkStartActionApiServerConnectResult);
            this.WorkStartBlock.Controls.Add(this.WorkStartActionConfigCheckResult);
            this.WorkStartBlock.Controls.Add(this.WorkStartActionEquipmentServerAuthCaption);
            this.WorkStartBlock.Controls.Add(this.WorkStartActionEquipmentServerConnectCaption);
            this.WorkStartBlock.Controls.Add(this.WorkStartActionLicenseActivateCaption);
            this.WorkStartBlock.Controls.Add(this.WorkStartActionApiServerConnectCaption);
            this.WorkStartBlock.Controls.Add(this.WorkStartActionConfigCheckCaption);
            this.WorkStartBlock.Controls.Add(this.WorkStartActionEquipmentSystemLastErrorBlock);
            this.WorkStartBlock.ForeColor = System.Drawing.Color.White;
            this.WorkStartBlock.Location = new System.Drawing.Point(15, 37);
            this.WorkStartBlock.Margin = new System.Windows.Forms.Padding(5);
            this.WorkStartBlock.Name = "WorkStartBlock";
            this.WorkStartBlock.Padding = new System.Windows.Forms.Padding(5);
            this.WorkStartBlock.Size = new System.Drawing.Size(539, 215);
            this.WorkStartBlock.TabIndex = 0;
            this.WorkStartBlock.TabStop = false;
            this.WorkStartBlock.Text = "Начало работы";
            // 
            // WorkStartActionLastErrorResult
            // 
            this.WorkStartActionLastErrorResult.AutoSize = true;
            this.WorkStartActionLastErrorResult.Cursor = System.Windows.Forms.Cursors.Hand;
            this.WorkStartActionLastErrorResult.ForeColor = System.Drawing.Color.Pink;
            this.WorkStartActionLastErrorResult.Location = new System.Drawing.Point(10, 185);
            this.WorkStartActionLastErrorResult.Name = "WorkStartActionLastErrorResult";
            this.WorkStartActionLastErrorResult.Size = new System.Drawing.Size(0, 13);
            this.WorkStartActionLastErrorResult.TabIndex = 12;
            this.WorkStartActionLastErrorResult.Click += new System.EventHandler(this.LastErrorResult_Click);
            // 
            // WorkStartActionLastErrorCaption
            // 
            this.WorkStartActionLastErrorCaption.AutoSize = true;
            this.WorkStartActionLastErrorCaption.ForeColor = System.Drawing.Color.White;
            this.WorkStartActionLastErrorCaption.Location = new System.Drawing.Point(10, 165);
            this.WorkStartActionLastErrorCaption.Name = "WorkStartActionLastErrorCaption";
            this.WorkStartActionLastErrorCaption.Size = new System.Drawing.Size(107, 13);
            this.WorkStartActionLastErrorCaption.TabIndex = 11;
            this.WorkStartActionLastErrorCaption.Text = "Последние ошибки:";
            // 
            // WorkStartActionEquipmentSystemBlock
            // 
            this.WorkStartActionEquipmentSystemBlock.Location = new System.Drawing.Point(190, 80);
            this.WorkStartActionEquipmentSystemBlock.Name = "WorkStartActionEquipmentSystemBlock";
            this.WorkStartActionEquipmentSystemBlock.Size = new System.Drawing.Size(343, 66);
            this.WorkStartActionEquipmentSystemBlock.TabIndex = 7;
            // 
            // WorkStartActionLicenseActivateResult
            // 
            this.WorkStartActionLicenseActivateResult.AutoSize = true;
            this.WorkStartActionLicenseActivateResult.Location = new System.Drawing.Point(195, 65);
            this.WorkStartActionLicenseActivateResult.Name = "WorkStartActionLicenseActivateResult";
            this.WorkStartActionLicenseActivateResult.Size = new System.Drawing.Size(16, 13);
            this.WorkStartActionLicenseActivateResult.TabIndex = 6;
            this.WorkStartActionLicenseActivateResult.Text = "...";
            // 
            // WorkStartActionApiServerConnectResult
            // 
            this.WorkStartActionApiServerConnectResult.AutoSize = true;
            this.WorkStartActionApiServerConnectResult.Location = new System.Drawing.Point(195, 45);
            this.WorkStartActionApiServerConnectResult.Name = "WorkStartActionApiServerConnectResult";
            this.WorkStartActionApiServerConnectResult.Size = new System.Drawing.Size(16, 13);
            this.WorkStartActionApiServerConnectResult.TabIndex = 4;
            this.WorkStartActionApiServerConnectResult.Text = "...";
            // 
            // WorkStartActionConfigCheckResult
            // 
            this.WorkStartActionConfigCheckResult.AutoSize = true;
            this.WorkStartActionConfigCheckResult.Location = new System.Drawing.Point(195, 25);
            this.WorkStartActionConfigCheckResult.Name = "WorkStartActionConfigCheckResult";
            this.WorkStartActionConfigCheckResult.Size = new System.Drawing.Size(16, 13);
            this.WorkStartActionConfigCheckResult.TabIndex = 2;
            this.WorkStartActionConfigCheckResult.Text = "...";
            // 
            // WorkStartActionEquipmentServerAuthCaption
            // 
            this.WorkStartActionEquipmentServerAuthCaption.AutoSize = true;
            this.WorkStartActionEquipmentServerAuthCaption.ForeColor = System.Drawing.Color.White;
            this.WorkStartActionEquipmentServerAuthCaption.Location = new System.Drawing.Point(10, 125);
            this.WorkStartActionEquipmentServerAuthCaption.Name = "WorkStartActionEquipmentServerAuthCaption";
            this.WorkStartActionEquipmentServerAuthCaption.Size = new System.Drawing.Size(176, 13);
            this.WorkStartActionEquipmentServerAuthCaption.TabIndex = 9;
            this.WorkStartActionEquipmentServerAuthCaption.Text = "Доступ к системе безопасности:";
            // 
            // WorkStartActionEquipmentServerConnectCaption
            // 
            this.WorkStartActionEquipmentServerConnectCaption.AutoSize = true;
            this.WorkStartActionEquipmentServerConnectCaption.ForeColor = System.Drawing.Color.White;
            this.WorkStartActionEquipmentServerConnectCaption.Location = new System.Drawing.Point(10, 105);
            this.WorkStartActionEquipmentServerConnectCaption.Name = "WorkStartActionEquipmentServerConnectCaption";
            this.WorkStartActionEquipmentServerConnectCaption.Size = new System.Drawing.Size(176, 13);
            this.WorkStartActionEquipmentServerConnectCaption.TabIndex = 8;
            this.WorkStartActionEquipmentServerConnectCaption.Text = "Связь с системой безопасности:";
            // 
            // WorkStartActionLicenseActivateCaption
            // 
            this.WorkStartActionLicenseActivateCaption.AutoSize = true;
            this.WorkStartActionLicenseActivateCaption.ForeColor = System.Drawing.Color.White;
            this.WorkStartActionLicenseActivateCaption.Location = new System.Drawing.Point(10, 65);
            this.WorkStartActionLicenseActivateCaption.Name = "WorkStartActionLicenseActivateCaption";
            this.WorkStartActionLicenseActivateCaption.Size = new System.Drawing.Size(79, 13);
            this.WorkStartActionLicenseActivateCaption.TabIndex = 5;
            this.WorkStartActionLicenseActivateCaption.Text = "Лицензия ПО:";
            // 
            // WorkStartActionApiServerConnectCaption
            // 
            this.WorkStartActionApiServerConnectCaption.AutoSize = true;
            this.WorkStartActionApiServerConnectCaption.ForeColor = System.Drawing.Color.White;
            this.WorkStartActionApiServerConnectCaption.Location = new System.Drawing.Point(10, 45);
            this.WorkStartActionApiServerConnectCaption.Name = "WorkStartActionApiServerConnectCaption";
            this.WorkStartActionApiServerConnectCaption.Size = new System.Drawing.Size(146, 13);
            this.WorkStartActionApiServerConnectCaption.TabIndex = 3;
            this.WorkStartActionApiServerConnectCaption.Text = "Связь с единым сервером:";
            // 
            // WorkStartActionConfigCheckCaption
            // 
            this.WorkStartActionConfigCheckCaption.AutoSize = true;
            this.WorkStartActionConfigCheckCaption.ForeColor = System.Drawing.Color.White;
            this.WorkStartActionConfigCheckCaption.Location = new System.Drawing.Point(10, 25);
            this.WorkStartActionConfigCheckCaption.Name = "WorkStartActionConfigCheckCaption";
            this.WorkStartActionConfigCheckCaption.Size = new System.Drawing.Size(114, 13);
            this.WorkStartActionConfigCheckCaption.TabIndex = 1;
            this.WorkStartActionConfigCheckCaption.Text = "Файл конфигурации:";
            // 
            // WorkStartActionEquipmentSystemLastErrorBlock
            // 
            this.WorkStartActionEquipmentSystemLastErrorBlock.Location = new System.Drawing.Point(190, 160);
            this.WorkStartActionEquipmentSystemLastErrorBlock.Name = "WorkStartActionEquipmentSystemLastErrorBlock";
            this.WorkStartActionEquipmentSystemLastErrorBlock.Size = new System.Drawing.Size(343, 36);
            this.WorkStartActionEquipmentSystemLastErrorBlock.TabIndex = 10;
            // 
            // SendRequestTimer
            // 
            this.SendRequestTimer.Interval = 1000;
            this.SendRequestTimer.Tick += new System.EventHandler(this.SendRequestTimer_Tick);
            // 
            // Logo
            // 
            this.Logo.Image = global::talvetor.Properties.Resources.logo;
            this.Logo.Location = new System.Drawing.Point(320, 46);
            this.Logo.Margin = new System.Windows.Forms.Padding(5);
            this.Logo.Name = "Logo";
            this.Logo.Size = new System.Drawing.Size(231, 69);
            this.Logo.TabIndex = 10;
            // 
            // Menu
            // 
            this.Menu.BackColor = System.Drawing.Color.White;
            this.Menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuMain,
            this.MenuSetting,
            this.MenuHelp});
            this.Menu.Location = new System.Drawing.Point(0, 0);
            this.Menu.Name = "Menu";
            this.Menu.Padding = new System.Windows.Forms.Padding(0);
            this.Menu.Size = new System.Drawing.Size(568, 24);
            this.Menu.TabIndex = 11;
            // 
            // MenuMain
            // 
            this.MenuMain.BackColor = System.Drawing.Color.White;
            this.MenuMain.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuMinimize,
            this.MenuClose});
            this.MenuMain.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(53)))), ((int)(((byte)(70)))));
            this.MenuMain.Name = "MenuMain";
            this.MenuMain.Size = new System.Drawing.Size(63, 24);
            this.MenuMain.Text = "Главная";
            // 
            // MenuMinimize
            // 
            this.MenuMinimize.BackColor = System.Drawing.Color.White;
            this.MenuMinimize.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(53)))), ((int)(((byte)(70)))));
            this.MenuMinimize.Name = "MenuMinimize";
            this.MenuMinimize.Size = new System.Drawing.Size(125, 22);
            this.MenuMinimize.Text = "Свернуть";
            this.MenuMinimize.Click += new System.EventHandler(this.MenuMinimize_Click);
            // 
            // MenuClose
            // 
            this.MenuClose.BackColor = System.Drawing.Color.White;
            this.MenuClose.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(53)))), ((int)(((byte)(70)))));
            this.MenuClose.Name = "MenuClose";
            this.MenuClose.Size = new System.Drawing.Size(125, 22);
            this.MenuClose.Text = "Закрыть";
            this.MenuClose.Click += new System.EventHandler(this.MenuClose_Click);
            // 
            // MenuSetting
            // 
            this.MenuSetting.BackColor = System.Drawing.Color.White;
            this.MenuSetting.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuRegister,
            this.MenuAutoRun,
            this.MenuDebug});
            this.MenuSetting.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(53)))), ((int)(((byte)(70)))));
            this.MenuSetting.Name = "MenuSetting";
            this.MenuSetting.Padding = new System.Windows.Forms.Padding(0);
            this.MenuSetting.Size = new System.Drawing.Size(70, 24);
            this.MenuSetting.Text = "Настройка";
            // 
            // MenuRegister
            // 
            this.MenuRegister.BackColor = System.Drawing.Color.White;
            this.MenuRegister.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(53)))), ((int)(((byte)(70)))));
            this.MenuRegister.Name = "MenuRegister";
            this.MenuRegister.Size = new System.Drawing.Size(217, 22);
            this.MenuRegister.Text = "Регистрационные данные";
            this.MenuRegister.Click += new System.EventHandler(this.MenuRegister_Click);
            // 
            // MenuAutoRun
            // 
            this.MenuAutoRun.BackColor = System.Drawing.Color.White;
            this.MenuAutoRun.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(53)))), ((int)(((byte)(70)))));
            this.MenuAutoRun.Name = "MenuAutoRun";
            this.MenuAutoRun.Size = new System.Drawing.Size(217, 22);
            this.MenuAutoRun.Text = "Автозапуск";
            this.MenuAutoRun.Click += new System.EventHandler(this.MenuAutoRun_Click);
            // 
            // MenuDebug
            // 
            this.MenuDebug.BackColor = System.Drawing.Color.White;
            this.MenuDebug.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(53)))), ((int)(((byte)(70)))));
            this.MenuDebug.Name = "MenuDebug";
            this.MenuDebug.Size = new System.Drawing.Size(217, 22);
            this.MenuDebug.Text = "Отладка";
            this.MenuDebug.Click += new System.EventHandler(this.MenuDebug_Click);
            // 
            // MenuHelp
            // 
            this.MenuHelp.BackColor = System.Drawing.Color.White;
            this.MenuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuUpdate,
            this.MenuAbout});
            this.MenuHelp.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(53)))), ((int)(((byte)(70)))));
            this.MenuHelp.Name = "MenuHelp";
            this.MenuHelp.Size = new System.Drawing.Size(65, 24);
            this.MenuHelp.Text = "Справка";
            // 
            // MenuUpdate
            // 
            this.MenuUpdate.BackColor = System.Drawing.Color.White;
            this.MenuUpdate.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(53)))), ((int)(((byte)(70)))));
            this.MenuUpdate.Name = "MenuUpdate";
            this.MenuUpdate.Size = new System.Drawing.Size(149, 22);
            this.MenuUpdate.Text = "Обновить";
            this.MenuUpdate.Click += new System.EventHandler(this.MenuUpdate_Click);
            // 
            // MenuAbout
            // 
            this.MenuAbout.BackColor = System.Drawing.Color.White;
            this.MenuAbout.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(53)))), ((int)(((byte)(70)))));
            this.MenuAbout.Name = "MenuAbout";
            this.MenuAbout.Size = new System.Drawing.Size(149, 22);
            this.MenuAbout.Text = "О программе";
            this.MenuAbout.Click += new System.EventHandler(this.MenuAbout_Click);
            // 
            // TrayIcon
            // 
            this.TrayIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("TrayIcon.Icon")));
            this.TrayIcon.Visible = true;
            // 
            // PingTimer
            // 
            this.PingTimer.Interval = 900000;
            this.PingTimer.Tick += new System.EventHandler(this.PingTimer_Tick);
            // 
            // ApplicationTimer
            // 
            this.ApplicationTimer.Enabled = true;
            this.ApplicationTimer.Interval = 1000;
            this.ApplicationTimer.Tick += new System.EventHandler(this.ApplicationTimer_Tick);
            // 
            // Starter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(53)))), ((int)(((byte)(70)))));
            this.ClientSize = new System.Drawing.Size(568, 265);
            this.ControlBox = false;
            this.Controls.Add(this.Logo);
            this.Controls.Add(this.WorkStartBlock);
            this.Controls.Add(this.Menu);
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.Menu;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Starter";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Starter_FormClosing);
            this.Load += new System.EventHandler(this.Starter_Load);
            this.WorkStartBlock.ResumeLayout(false);
            this.WorkStartBlock.PerformLayout();
            this.Menu.ResumeLayout(false);
            this.Menu.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox WorkStartBlock;
        private System.Windows.Forms.Label Logo;
        private System.Windows.Forms.MenuStrip Menu;
        private System.Windows.Forms.ToolStripMenuItem MenuSetting;
        private System.Windows.Forms.ToolStripMenuItem MenuRegister;
        private System.Windows.Forms.ToolStripMenuItem MenuMain;
        private System.Windows.Forms.ToolStripMenuItem MenuHelp;
        private System.Windows.Forms.NotifyIcon TrayIcon;
        private System.Windows.Forms.Timer PingTimer;
        private System.Windows.Forms.ToolStripMenuItem MenuAbout;
        private System.Windows.Forms.ToolStripMenuItem MenuAutoRun;
        private System.Windows.Forms.ToolStripMenuItem MenuUpdate;
        private System.Windows.Forms.Label WorkStartActionConfigCheckCaption;
        private System.Windows.Forms.Label WorkStartActionApiServerConnectCaption;
        private System.Windows.Forms.Label WorkStartActionLicenseActivateCaption;
        private System.Windows.Forms.Label WorkStartActionEquipmentServerConnectCaption;
        private System.Windows.Forms.Label WorkStartActionEquipmentServerAuthCaption;
        private System.Windows.Forms.Label WorkStartActionLicenseActivateResult;
        private System.Windows.Forms.Label WorkStartActionApiServerConnectResult;
        private System.Windows.Forms.Label WorkStartActionConfigCheckResult;
        private System.Windows.Forms.ToolStripMenuItem MenuDebug;
        private System.Windows.Forms.ToolStripMenuItem MenuMinimize;
        private System.Windows.Forms.ToolStripMenuItem MenuClose;
        private System.Windows.Forms.Panel WorkStartActionEquipmentSystemBlock;
        private System.Windows.Forms.Timer SendRequestTimer;
        private System.Windows.Forms.Timer ApplicationTimer;
        private System.Windows.Forms.Label WorkStartActionLastErrorCaption;
        private System.Windows.Forms.Panel WorkStartActionEquipmentSystemLastErrorBlock;
        private System.Windows.Forms.Label WorkStartActionLastErrorResult;
    }
}
