/*
 * Sends one test mail from the server. The user types a recipient, and the click handler runs the
 * stored procedure master..vtmail with it as @to, on the connection of the DataAccessTierClass
 * handed to the constructor. Send stays disabled until the trimmed address is non-empty. Any
 * exception from the call is reported with its message instead of propagating.
 */
namespace SQLSrvGUI {
    using System;
    using System.Windows.Forms;
    using System.Data;
    using System.Data.SqlClient;
    using System.Drawing;
    
    /// <summary>
    /// Has the server send a test mail with the SMTP settings stored on it, through the
    /// component's procedure master..vtmail. Only the recipient is asked for here.
    /// </summary>
    public class FormSendMailTest : Form {
        private DataAccessTierClass datc;
        
        private System.ComponentModel.IContainer components;
        
        private Label label1;
        
        private TextBox textBoxTo;
        
        private Button buttonSend;
        
        private Button buttonClose;
        
        public FormSendMailTest(DataAccessTierClass datc) {
            this.InitializeComponent();
            this.datc = datc;
        }
        
        private void textBoxTo_TextChanged(object sender, EventArgs e) {
            this.buttonSend.Enabled = this.textBoxTo.Text.Trim() != "";
        }
        
        /// <summary>
        /// The server raises an error when no SMTP settings are stored or sending fails. Its
        /// message is shown as it is.
        /// </summary>
        private void buttonSend_Click(object sender, EventArgs e) {
            string to = this.textBoxTo.Text.Trim();
            // Repeats the TextChanged check, so a whitespace-only address never reaches the
            // server, however the click was raised.
            if (to == "") {
                return;
            }
            this.Cursor = Cursors.WaitCursor;
            try {
                // Locks the data access object, as ServerInfo.Refresh does, so code that shares
                // one instance and takes the same lock never runs commands on its connection at
                // the same time.
                lock (this.datc) {
                    using (SqlCommand cmd = new SqlCommand("master..vtmail", this.datc.Connection)) {
                        cmd.CommandType = CommandType.StoredProcedure;
                        // A timeout of 0 means no time limit, so the dialog waits on the UI thread
                        // for as long as the server takes to send.
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.Add("@to", SqlDbType.NVarChar, 4000).Value = to;
                        cmd.ExecuteNonQuery();
                    }
                }
                this.Cursor = Cursors.Default;
                MessageBox.Show(this, ("测试邮件已发送到 " + to), "发送测试邮件", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception exc) {
                // The cursor is reset in both branches before the message box opens, so the wait
                // cursor never stays up behind it.
                this.Cursor = Cursors.Default;
                MessageBox.Show(this, ("发送测试邮件失败: " + exc.Message), "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.label1 = new Label();
            this.textBoxTo = new TextBox();
            this.buttonSend = new Button();
            this.buttonClose = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 18);
            this.label1.Name = "label1";
            this.label1.Size = new Size(59, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "收件人(&T):";
            // 
            // textBoxTo
            // 
            this.textBoxTo.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.textBoxTo.Location = new Point(83, 15);
            this.textBoxTo.Name = "textBoxTo";
            this.textBoxTo.Size = new Size(269, 21);
            this.textBoxTo.TabIndex = 1;
            this.textBoxTo.TextChanged += new EventHandler(this.textBoxTo_TextChanged);
            // 
            // buttonSend
            // 
            this.buttonSend.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonSend.Enabled = false;
            this.buttonSend.Location = new Point(196, 50);
            this.buttonSend.Name = "buttonSend";
            this.buttonSend.Size = new Size(75, 23);
            this.buttonSend.TabIndex = 2;
            this.buttonSend.Text = "发送(&S)";
            this.buttonSend.UseVisualStyleBackColor = true;
            this.buttonSend.Click += new EventHandler(this.buttonSend_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonClose.DialogResult = DialogResult.Cancel;
            this.buttonClose.Location = new Point(277, 50);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(75, 23);
            this.buttonClose.TabIndex = 3;
            this.buttonClose.Text = "关闭";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // FormSendMailTest
            // 
            this.AcceptButton = this.buttonSend;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new Size(364, 85);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonSend);
            this.Controls.Add(this.textBoxTo);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSendMailTest";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "发送测试邮件";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
