/*
 * A debug window that shows the countdown to the next data send and the recent errors from
 * Starter.aErrorList. oSendRequestTimerValue exposes the countdown label so other code can update
 * its text. On load, the window renders the error list and clears the "last error" labels on its
 * owner form's WorkStartBlock, including one label per equipment system. The window must therefore
 * be shown with an Owner that contains those controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

namespace talvetor
{
    public class Debug : Form
    {
        public Control oSendRequestTimerValue;
        private IContainer components = null;
        private Label SendRequestTimerCaption;
        private Label SendRequestTimerValue;
        private GroupBox ErrorBlock;
        private Label ErrorList;

        public Debug()
        {
            InitializeComponent();
            oSendRequestTimerValue = SendRequestTimerValue;
        }
        public void drawErrorList()
        {
            // The text is rebuilt from scratch on each call, so calling drawErrorList again does
            // not duplicate entries.
            ErrorList.Text = "";
            if (Starter.aErrorList.Count > 0)
            {
                for (int i = 0; i < Starter.aErrorList.Count; i++)
                {
                    ErrorList.Text += "Дата в время: " + Starter.aErrorList[i].dt
                    + "\r\nИсточник: " + (Starter.aErrorList[i].equipment_system != "" ? Starter.aErrorList[i].equipment_system : "приложение")
                    + "\r\nТип объекта: " + Starter.aErrorList[i].object_type
                    + "\r\nКод: " + Starter.aErrorList[i].code
                    + "\r\nОшибка: " + Starter.aErrorList[i].error
                    + (i < Starter.aErrorList.Count - 1 ? "\r\n\r\n" : "");
                }
            }
        }
        private void clearLastErrorResult(Control oControl)
        {
            oControl.Text = "";
            oControl.AutoSize = true;
        }
        private void Debug_Load(object sender, EventArgs e)
        {
            drawErrorList();

            clearLastErrorResult(Owner.Controls["WorkStartBlock"].Controls["WorkStartActionLastErrorResult"]);

            string sSystemName, sName;
            foreach (string sSystem in ApplicationData.hEquipmentSystem.Keys)
            {
                // The control name is built from the system key, and the check below skips any
                // system whose label does not exist on the owner form.
                sSystemName = VLib.getStudlyCase(sSystem);
                sName = "WorkStartAction" + sSystemName + "LastErrorResult";
                if (Owner.Controls["WorkStartBlock"].Controls["WorkStartActionEquipmentSystemLastErrorBlock"].Controls.ContainsKey(sName))
                {
                    clearLastErrorResult(Owner.Controls["WorkStartBlock"].Controls["WorkStartActionEquipmentSystemLastErrorBlock"].Controls[sName]);
                }
            }
        }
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Debug));
            Color oBackColor = Color.FromArgb(50, 53, 70);
            this.SendRequestTimerCaption = new Label();
            this.SendRequestTimerValue = new Label();
            this.ErrorBlock = new GroupBox();
            this.ErrorList = new Label();
            this.ErrorBlock.SuspendLayout();
            this.SuspendLayout();
            // 
            // SendRequestTimerCaption
            // 
            this.SendRequestTimerCaption.AutoSize = true;
            this.SendRequestTimerCaption.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.SendRequestTimerCaption.Location = new Point(10, 15);
            this.SendRequestTimerCaption.Margin = new Padding(0);
            this.SendRequestTimerCaption.Name = "SendRequestTimerCaption";
            this.SendRequestTimerCaption.Size = new Size(411, 25);
            this.SendRequestTimerCaption.TabIndex = 0;
            this.SendRequestTimerCaption.Text = "Время до следующей отправки данных:";
            // 
            // SendRequestTimerValue
            // 
            this.SendRequestTimerValue.AutoSize = true;
            this.SendRequestTimerValue.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.SendRequestTimerValue.Location = new Point(431, 15);
            this.SendRequestTimerValue.Name = "SendRequestTimerValue";
            this.SendRequestTimerValue.Size = new Size(30, 25);
            this.SendRequestTimerValue.TabIndex = 1;
            this.SendRequestTimerValue.Text = "...";
            // 
            // ErrorBlock
            // 
            this.ErrorBlock.AutoSize = true;
            this.ErrorBlock.BackColor = oBackColor;
            this.ErrorBlock.Controls.Add(this.ErrorList);
            this.ErrorBlock.ForeColor = Color.White;
            this.ErrorBlock.Location = new Point(15, 50);
            this.ErrorBlock.Margin = new Padding(5);
            this.ErrorBlock.Name = "ErrorBlock";
            this.ErrorBlock.Padding = new Padding(5);
            this.ErrorBlock.Size = new Size(480, 53);
            this.ErrorBlock.TabIndex = 2;
            this.ErrorBlock.TabStop = false;
            this.ErrorBlock.Text = "Последние ошибки";
            // 
            // ErrorList
            // 
            this.ErrorList.AutoSize = true;
            this.ErrorList.Location = new Point(9, 22);
            this.ErrorList.MaximumSize = new Size(1200, 0);
            this.ErrorList.Name = "ErrorList";
            this.ErrorList.Size = new Size(0, 13);
            this.ErrorList.TabIndex = 0;
            // 
            // Debug
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = oBackColor;
            this.ClientSize = new Size(508, 121);
            this.Controls.Add(this.ErrorBlock);
            this.Controls.Add(this.SendRequestTimerValue);
            this.Controls.Add(this.SendRequestTimerCaption);
            this.ForeColor = Color.White;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Debug";
            this.Padding = new Padding(10);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Отладка";
            this.Load += new EventHandler(this.Debug_Load);
            this.ErrorBlock.ResumeLayout(false);
            this.ErrorBlock.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
