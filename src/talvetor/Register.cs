/*
 * A Windows Forms dialog that edits license registration data and per-equipment-system server
 * connection settings. It reads and writes shared static state on Starter, and it hands saving off
 * to subscribers of its two events. The constructor builds one tab per entry in
 * ApplicationData.hEquipmentSystem, each with address, login and password text boxes. Later
 * methods find those boxes by rebuilding the same control names. Both save buttons clear
 * Starter.bEquipmentSystemReady, validate the input, then await eSendRequest with a data type
 * string.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace talvetor
{
    public class Register : Form
    {
        /// <summary>
        /// The equipment save handler reads the result as follows: a count equal to
        /// Starter.iEquipmentSystemConfigKeyCount means a complete config, 0 means an empty one
        /// that is skipped, and any other count means a partly filled one.
        /// </summary>
        public delegate int handlerGetEquipmentSystemConfigKeyCount(Starter.hEquipmentSystemConfig oEquipmentSystemConfig);
        /// <summary>
        /// Raised with an empty equipment system name and a data type of "activation_save" or
        /// "application_data_set". Both button handlers await the returned task.
        /// </summary>
        public delegate Task handlerSendRequest(string sEquipmentSystem, string sDataType, object aData);

        private System.ComponentModel.IContainer components;
        private Label LicenseObjectIdCaption;
        private TextBox LicenseObjectIdValue;
        private Label LicenseCaption;
        private TextBox LicenseActivationCodeValue;
        private Label LicenseActivationCodeCaption;
        private Label ServerCaption;
        private Button EquipmentSystemConfigListSave;
        private Button RegisterSave;
        private TabControl EquipmentSystemConfigList;

        public event handlerGetEquipmentSystemConfigKeyCount eGetEquipmentSystemConfigKeyCount;
        public event handlerSendRequest eSendRequest;

        public Register()
        {
            InitializeComponent();

            // Reading Handle forces the native tab control to be created, so that the
            // TabPages.Insert calls below actually add pages; a WinForms TabControl can ignore
            // Insert before its handle exists.
            IntPtr handle = EquipmentSystemConfigList.Handle;

            TabPage oTabPage;
            Padding oPadding = new Padding { All = 0 };

            // The keys set the row order and form part of each text box name, which
            // refreshEquipmentSystemConfigList and the save handler rebuild to find the boxes.
            Dictionary<string, string> hEquipmentSystemConfigCaption = new Dictionary<string, string>
            {
                { "ServerAddress", "Сервер" },
                { "ServerLogin", "Логин" },
                { "ServerPassword", "Пароль" }
            };

            string sEquipmentSystemNameStudly;

            foreach (string sEquipmentSystemKey in ApplicationData.hEquipmentSystem.Keys)
            {
                // For example, "abc_def" becomes "AbcDef", so its address box is named
                // "AbcDefServerAddressValue".
                sEquipmentSystemNameStudly = VLib.getStudlyCase(sEquipmentSystemKey);

                // Inserting at Count appends the page. The page Name is the raw key, so that
                // TabPages[key] and ContainsKey can find it later.
                EquipmentSystemConfigList.TabPages.Insert(
                    EquipmentSystemConfigList.TabPages.Count,
                    new TabPage
                    {
                        Name = sEquipmentSystemKey,
                        Text = ApplicationData.hEquipmentSystem[sEquipmentSystemKey],
                        BackColor = System.Drawing.Color.FromArgb(50, 53, 70),
                        Margin = oPadding,
                        Padding = oPadding
                    }
                );

                oTabPage = EquipmentSystemConfigList.TabPages[sEquipmentSystemKey];

                // Rows start at 15 px and step by 30, giving address at 15, login at 45 and
                // password at 75. Each text box sits 3 px above its label to line up the text.
                int iTop = 15;

                foreach (string sConfigKey in hEquipmentSystemConfigCaption.Keys)
                {
                    oTabPage.Controls.Add(new Label
                    {
                        Name = sEquipmentSystemNameStudly + sConfigKey + "Caption",
                        Text = hEquipmentSystemConfigCaption[sConfigKey] + ":",
                        Width = 50,
                        Height = 13,
                        Top = iTop,
                        Left = 10,
                        BackColor = System.Drawing.Color.Transparent,
                        ForeColor = System.Drawing.Color.White
                    });

                    // Only the password box gets a '*' mask; '\0' leaves the other two as plain
                    // text.
                    oTabPage.Controls.Add(new TextBox
                    {
                        Name = sEquipmentSystemNameStudly + sConfigKey + "Value",
                        Text = "",
                        Width = 250,
                        Top = iTop - 3,
                        Left = 60,
                        PasswordChar = sConfigKey != "ServerPassword" ? '\0' : '*'
                    });

                    iTop += 30;
                }
            }
        }

        private void Register_Load(object sender, EventArgs e)
        {
            LicenseObjectIdValue.Text = Starter.oLicense.object_id.ToString();
            LicenseActivationCodeValue.Text = Starter.oLicense.activation_code;

            // A non-empty activation code means a registration already exists, so the button is
            // relabelled as an update.
            if (Starter.oLicense.activation_code != "")
            {
                RegisterSave.Text = "Обновить регистрацию";
            }

            // Centres both buttons on the form's outer width; for example, a 375 px wide form and
            // the 113 px button give (375 - 113) / 2 = 131.
            RegisterSave.Left = (Width - RegisterSave.Width) / 2;
            EquipmentSystemConfigListSave.Left = (Width - EquipmentSystemConfigListSave.Width) / 2;

            refreshEquipmentSystemConfigList();
        }

        /// <summary>
        /// Overwrites every equipment tab's fields, discarding whatever was typed. When the license
        /// is activated, the fields are editable and filled from
        /// Starter.hEquipmentSystemConfigList, or blanked if there is no entry. Otherwise they are
        /// blanked and disabled.
        /// </summary>
        public void refreshEquipmentSystemConfigList()
        {
            string sEquipmentSystemNameStudly;

            foreach (string sEquipmentSystemKey in ApplicationData.hEquipmentSystem.Keys)
            {
                sEquipmentSystemNameStudly = VLib.getStudlyCase(sEquipmentSystemKey);

                // Tabs exist only for keys present when the constructor ran; any other key is
                // skipped.
                if (EquipmentSystemConfigList.TabPages.ContainsKey(sEquipmentSystemKey))
                {
                    if (Starter.bLicenseActivated)
                    {
                        // With no saved config for this system, the fields are cleared but stay
                        // editable so that one can be entered.
                        if (Starter.hEquipmentSystemConfigList.ContainsKey(sEquipmentSystemKey))
                        {
                            setTabControlData(
                                EquipmentSystemConfigList.TabPages[sEquipmentSystemKey].Controls[sEquipmentSystemNameStudly + "ServerAddressValue"],
                                Starter.hEquipmentSystemConfigList[sEquipmentSystemKey].sServerAddress,
                                true
                            );

                            setTabControlData(
                                EquipmentSystemConfigList.TabPages[sEquipmentSystemKey].Controls[sEquipmentSystemNameStudly + "ServerLoginValue"],
                                Starter.hEquipmentSystemConfigList[sEquipmentSystemKey].sServerLogin,
                                true
                            );

                            setTabControlData(
                                EquipmentSystemConfigList.TabPages[sEquipmentSystemKey].Controls[sEquipmentSystemNameStudly + "ServerPasswordValue"],
                                Starter.hEquipmentSystemConfigList[sEquipmentSystemKey].sServerPassword,
                                true
                            );
                        }
                        else
                        {
                            setTabControlData(
                                EquipmentSystemConfigList.TabPages[sEquipmentSystemKey].Controls[sEquipmentSystemNameStudly + "ServerAddressValue"],
                                "",
                                true
                            );

                            setTabControlData(
                                EquipmentSystemConfigList.TabPages[sEquipmentSystemKey].Controls[sEquipmentSystemNameStudly + "ServerLoginValue"],
                                "",
                                true
                            );

                            setTabControlData(
                                EquipmentSystemConfigList.TabPages[sEquipmentSystemKey].Controls[sEquipmentSystemNameStudly + "ServerPasswordValue"],
                                "",
                                true
                            );
                        }
                    }
                    else
                    {
                        // Without activation, the fields are emptied and locked, so no connection
                        // data is shown or editable.
                        setTabControlData(
                            EquipmentSystemConfigList.TabPages[sEquipmentSystemKey].Controls[sEquipmentSystemNameStudly + "ServerAddressValue"],
                            "",
                            false
                        );

                        setTabControlData(
                            EquipmentSystemConfigList.TabPages[sEquipmentSystemKey].Controls[sEquipmentSystemNameStudly + "ServerLoginValue"],
                            "",
                            false
                        );

                        setTabControlData(
                            EquipmentSystemConfigList.TabPages[sEquipmentSystemKey].Controls[sEquipmentSystemNameStudly + "ServerPasswordValue"],
                            "",
                            false
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Expects a control found by the names built in the constructor; ControlCollection's
        /// string indexer yields null when no control has that name.
        /// </summary>
        private void setTabControlData(Control oControl, string sValue, bool bEnabled)
        {
            oControl.Text = sValue;
            oControl.Enabled = bEnabled;
        }

        /// <summary>
        /// Restores the two text boxes from Starter.oLicenseLast; Starter.oLicense itself is not
        /// touched here.
        /// </summary>
        public void resetLicenseData()
        {
            LicenseObjectIdValue.Text = Starter.oLicenseLast.object_id.ToString();
            LicenseActivationCodeValue.Text = Starter.oLicenseLast.activation_code;
        }

        private async void RegisterSave_Click(object sender, EventArgs e)
        {
            // The readiness flag is cleared before validation, so it stays false even when the
            // input is rejected below.
            Starter.bEquipmentSystemReady = false;

            string sLicenseObjectId = LicenseObjectIdValue.Text.Trim();
            string sLicenseActivationCode = LicenseActivationCodeValue.Text.Trim();

            // Inputs are trimmed first, so whitespace-only entries count as empty.
            if (sLicenseObjectId == "" || sLicenseActivationCode == "")
            {
                MessageBox.Show("Все поля обязательны для заполнения", "Регистрация приложения", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // "12" parses, but "12a" or a value beyond int range fails and leaves Starter.oLicense
            // unchanged. On success, the new values are written to Starter.oLicense before the
            // request is sent.
            if (int.TryParse(sLicenseObjectId, out int iLicenseObjectId))
            {
                Starter.oLicense.object_id = iLicenseObjectId;
                Starter.oLicense.activation_code = sLicenseActivationCode;
            }
            else
            {
                MessageBox.Show("Поле \"" + LicenseObjectIdCaption.Text + "\" должно быть целым числом", "Сохранение регистрационных данных", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // No payload is passed; the new registration exists only in Starter.oLicense, which
            // was just updated.
            await eSendRequest.Invoke("", "activation_save", null);
        }

        private async void EquipmentSystemConfigListSave_Click(object sender, EventArgs e)
        {
            Starter.bEquipmentSystemReady = false;

            if (!Starter.bLicenseActivated)
            {
                MessageBox.Show("Приложение не зарегистрировано", "Регистрация приложения", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Collects only complete configs; empty systems are left out rather than sent blank.
            Dictionary<string, Starter.hEquipmentSystemConfig> hEquipmentSystemConfigList = new Dictionary<string, Starter.hEquipmentSystemConfig>();

            Starter.hEquipmentSystemConfig hEquipmentSystemConfig;

            string sEquipmentSystemNameStudly;
            // Comma-separated display names of systems whose fields were only partly filled.
            string sInvalidEquipmentSystemName = "";

            int iKeyCount;

            foreach (string sEquipmentSystemKey in ApplicationData.hEquipmentSystem.Keys)
            {
                sEquipmentSystemNameStudly = VLib.getStudlyCase(sEquipmentSystemKey);

                if (EquipmentSystemConfigList.TabPages.ContainsKey(sEquipmentSystemKey) && Starter.bLicenseActivated)
                {
                    // The values are taken as typed, not trimmed as the license fields are.
                    hEquipmentSystemConfig = new Starter.hEquipmentSystemConfig
                    {
                        sServerAddress = EquipmentSystemConfigList.TabPages[sEquipmentSystemKey].Controls[sEquipmentSystemNameStudly + "ServerAddressValue"].Text,
                        sServerLogin = EquipmentSystemConfigList.TabPages[sEquipmentSystemKey].Controls[sEquipmentSystemNameStudly + "ServerLoginValue"].Text,
                        sServerPassword = EquipmentSystemConfigList.TabPages[sEquipmentSystemKey].Controls[sEquipmentSystemNameStudly + "ServerPasswordValue"].Text
                    };

                    iKeyCount = eGetEquipmentSystemConfigKeyCount.Invoke(hEquipmentSystemConfig);

                    // For example, if Starter.iEquipmentSystemConfigKeyCount were 3, a count of 3
                    // adds the config, 0 skips it, and 1 or 2 records the system as invalid.
                    if (iKeyCount == Starter.iEquipmentSystemConfigKeyCount || iKeyCount == 0)
                    {
                        if (iKeyCount == Starter.iEquipmentSystemConfigKeyCount)
                        {
                            hEquipmentSystemConfigList[sEquipmentSystemKey] = hEquipmentSystemConfig;
                        }
                    }
                    else
                    {
                        sInvalidEquipmentSystemName += (sInvalidEquipmentSystemName != "" ? ", " : "") + ApplicationData.hEquipmentSystem[sEquipmentSystemKey];
                    }
                }
            }

            // Any partly filled system blocks the whole save, so nothing is sent. If every system
            // is empty, an empty dictionary is sent.
            if (sInvalidEquipmentSystemName == "")
            {
                await eSendRequest.Invoke("", "application_data_set", hEquipmentSystemConfigList);
            }
            else
            {
                MessageBox.Show(
                    "Все поля в рамках сервера оборудования (" + sInvalidEquipmentSystemName + ") обязательны для заполнения",
                    "Сохранение подключений к серверам оборудования",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
            }
        }

        /// <summary>
        /// Releases designer components, then lets Form dispose the controls and native window.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and positions the fixed controls and wires the button Click and form Load
        /// handlers; Register_Load runs only through this Load subscription. The tab control starts
        /// empty, and the constructor adds the pages after this returns.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Register));
            LicenseObjectIdCaption = new Label();
            LicenseObjectIdValue = new TextBox();
            LicenseCaption = new Label();
            LicenseActivationCodeValue = new TextBox();
            LicenseActivationCodeCaption = new Label();
            ServerCaption = new Label();
            EquipmentSystemConfigListSave = new Button();
            RegisterSave = new Button();
            EquipmentSystemConfigList = new TabControl();
            SuspendLayout();

            LicenseObjectIdCaption.AutoSize = true;
            LicenseObjectIdCaption.Location = new System.Drawing.Point(10, 40);
            LicenseObjectIdCaption.Margin = new Padding(0);
            LicenseObjectIdCaption.Name = "LicenseObjectIdCaption";
            LicenseObjectIdCaption.Size = new System.Drawing.Size(66, 13);
            LicenseObjectIdCaption.TabIndex = 0;
            LicenseObjectIdCaption.Text = "ID объекта:";

            LicenseObjectIdValue.Location = new System.Drawing.Point(95, 37);
            LicenseObjectIdValue.Margin = new Padding(0);
            LicenseObjectIdValue.Name = "LicenseObjectIdValue";
            LicenseObjectIdValue.Size = new System.Drawing.Size(250, 20);
            LicenseObjectIdValue.TabIndex = 1;

            LicenseCaption.AutoSize = true;
            LicenseCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
            LicenseCaption.Location = new System.Drawing.Point(10, 10);
            LicenseCaption.Margin = new Padding(0);
            LicenseCaption.Name = "LicenseCaption";
            LicenseCaption.Size = new System.Drawing.Size(114, 13);
            LicenseCaption.TabIndex = 0;
            LicenseCaption.Text = "Данные лицензии";

            LicenseActivationCodeValue.Location = new System.Drawing.Point(95, 67);
            LicenseActivationCodeValue.Margin = new Padding(0);
            LicenseActivationCodeValue.Name = "LicenseActivationCodeValue";
            LicenseActivationCodeValue.Size = new System.Drawing.Size(250, 20);
            LicenseActivationCodeValue.TabIndex = 2;

            LicenseActivationCodeCaption.AutoSize = true;
            LicenseActivationCodeCaption.Location = new System.Drawing.Point(10, 70);
            LicenseActivationCodeCaption.Margin = new Padding(0);
            LicenseActivationCodeCaption.Name = "LicenseActivationCodeCaption";
            LicenseActivationCodeCaption.Size = new System.Drawing.Size(85, 13);
            LicenseActivationCodeCaption.TabIndex = 2;
            LicenseActivationCodeCaption.Text = "Код активации:";

            ServerCaption.AutoSize = true;
            ServerCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
            ServerCaption.Location = new System.Drawing.Point(13, 137);
            ServerCaption.Margin = new Padding(0);
            ServerCaption.Name = "ServerCaption";
            ServerCaption.Size = new System.Drawing.Size(247, 13);
            ServerCaption.TabIndex = 4;
            ServerCaption.Text = "Подключения к серверам оборудования";

            EquipmentSystemConfigListSave.AutoSize = true;
            EquipmentSystemConfigListSave.BackColor = System.Drawing.Color.FromArgb(50, 53, 70);
            EquipmentSystemConfigListSave.Cursor = Cursors.Hand;
            EquipmentSystemConfigListSave.FlatStyle = FlatStyle.Flat;
            EquipmentSystemConfigListSave.ForeColor = System.Drawing.Color.White;
            EquipmentSystemConfigListSave.Location = new System.Drawing.Point(151, 307);
            EquipmentSystemConfigListSave.Margin = new Padding(0);
            EquipmentSystemConfigListSave.Name = "EquipmentSystemConfigListSave";
            EquipmentSystemConfigListSave.Size = new System.Drawing.Size(73, 25);
            EquipmentSystemConfigListSave.TabIndex = 7;
            EquipmentSystemConfigListSave.Text = "Сохранить";
            EquipmentSystemConfigListSave.UseVisualStyleBackColor = false;
            EquipmentSystemConfigListSave.Click += new EventHandler(EquipmentSystemConfigListSave_Click);

            RegisterSave.AutoSize = true;
            RegisterSave.BackColor = System.Drawing.Color.FromArgb(50, 53, 70);
            RegisterSave.Cursor = Cursors.Hand;
            RegisterSave.FlatStyle = FlatStyle.Flat;
            RegisterSave.ForeColor = System.Drawing.Color.White;
            RegisterSave.Location = new System.Drawing.Point(131, 97);
            RegisterSave.Margin = new Padding(0);
            RegisterSave.Name = "RegisterSave";
            RegisterSave.Size = new System.Drawing.Size(113, 25);
            RegisterSave.TabIndex = 3;
            RegisterSave.Text = "Зарегистрировать";
            RegisterSave.UseVisualStyleBackColor = false;
            RegisterSave.Click += new EventHandler(RegisterSave_Click);

            EquipmentSystemConfigList.Location = new System.Drawing.Point(13, 167);
            EquipmentSystemConfigList.Margin = new Padding(0);
            EquipmentSystemConfigList.Name = "EquipmentSystemConfigList";
            EquipmentSystemConfigList.Padding = new System.Drawing.Point(0, 0);
            EquipmentSystemConfigList.SelectedIndex = 0;
            EquipmentSystemConfigList.Size = new System.Drawing.Size(332, 130);
            EquipmentSystemConfigList.TabIndex = 4;

            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.FromArgb(50, 53, 70);
            ClientSize = new System.Drawing.Size(359, 344);
            Controls.Add(EquipmentSystemConfigList);
            Controls.Add(RegisterSave);
            Controls.Add(EquipmentSystemConfigListSave);
            Controls.Add(ServerCaption);
            Controls.Add(LicenseActivationCodeValue);
            Controls.Add(LicenseActivationCodeCaption);
            Controls.Add(LicenseObjectIdValue);
            Controls.Add(LicenseCaption);
            Controls.Add(LicenseObjectIdCaption);
            ForeColor = System.Drawing.Color.White;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Register";
            Padding = new Padding(10);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Регистрационные данные";
            Load += new EventHandler(Register_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
