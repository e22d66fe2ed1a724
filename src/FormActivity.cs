/*
 * Shows one job's progress. Worker threads append to a read-only log through AddLine and report
 * the outcome through Finish. Both methods re-post themselves to the UI thread when called from
 * another thread. The Close button stays disabled until Finish runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SQLSrvGUI
{
	/// <summary>
	/// 一个正在运行的作业的窗口：显示每一步的说明、服务器消息和结果。
	/// 作业在工作线程上运行，这里的方法都转到窗口的线程上执行。
	/// </summary>
	public class FormActivity : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtLog;
		private System.Windows.Forms.Label lblResult;
		private System.Windows.Forms.Button btnClose;

		public FormActivity(string title)
		{
			InitializeComponent();
			this.Text = title;
		}

		private void InitializeComponent()
		{
			this.txtLog = new System.Windows.Forms.TextBox();
			this.lblResult = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtLog
			// 
			this.txtLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtLog.Location = new System.Drawing.Point(8, 8);
			this.txtLog.Multiline = true;
			this.txtLog.Name = "txtLog";
			this.txtLog.ReadOnly = true;
			this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtLog.Size = new System.Drawing.Size(476, 280);
			this.txtLog.TabIndex = 0;
			this.txtLog.WordWrap = false;
			// 
			// lblResult
			// 
			this.lblResult.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblResult.Location = new System.Drawing.Point(8, 300);
			this.lblResult.Name = "lblResult";
			this.lblResult.Size = new System.Drawing.Size(380, 20);
			this.lblResult.TabIndex = 1;
			this.lblResult.Text = "正在执行...";
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.Enabled = false;
			this.btnClose.Location = new System.Drawing.Point(408, 296);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(76, 24);
			this.btnClose.TabIndex = 2;
			this.btnClose.Text = "关闭";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// FormActivity
			// 
			this.ClientSize = new System.Drawing.Size(492, 328);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.lblResult);
			this.Controls.Add(this.txtLog);
			this.Name = "FormActivity";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// 添加一行：步骤说明或服务器消息
		/// </summary>
		public void AddLine(string text)
		{
			if (InvokeRequired)
			{
				// BeginInvoke queues the call without waiting, so the worker is never blocked by
				// the UI. Queued lines are appended in the order they were posted.
				BeginInvoke(new Action<string>(AddLine), text);
				return;
			}
			txtLog.AppendText(text + Environment.NewLine);
		}

		/// <summary>
		/// 显示作业结果，允许关闭窗口
		/// </summary>
		public void Finish(bool success)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action<bool>(Finish), success);
				return;
			}
			lblResult.Text = success ? "作业成功完成。" : "作业失败！";
			lblResult.ForeColor = success ? Color.Green : Color.Red;
			btnClose.Enabled = true;
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
