/*
 * Drives FormBackup against StubServer and checks that each page's validation refuses to advance.
 * To clicks Next from the first page up to a wanted page, optionally adjusting the second page on
 * the way. Refused clicks Next once, asserts that the page and the enabled Next button stayed, and
 * returns the ErrorProvider text on the named control. The first test covers the instance,
 * database, file group and schedule checks. The second covers the backup folder, the encryption
 * password, the mail address and the mirror folder, and then how the accepted values reach the
 * generated script.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

namespace SQLSrvGUI.Tests
{
	/// <summary>The wizard's checks: each shows its error on the page and keeps the page.</summary>
	public class BackupCheckTests : IClassFixture<StubServer>
	{
		/// <summary>Clicks Next on the page and returns the error shown on control; the page must stay.</summary>
		private static string Refused(FormBackup fb, string control)
		{
			TabControl steps = Ui.Get<TabControl>(fb, "tabControlSteps");
			int page = steps.SelectedIndex;
			Ui.Click(fb, "btnNext");
			Assert.Equal(page, steps.SelectedIndex);
			// A refusal must leave more than the page index unchanged: Next has to stay enabled
			// too.
			Assert.True(Ui.Get<Button>(fb, "btnNext").Enabled);
			return Ui.Get<ErrorProvider>(fb, "errorProvider").GetError(Ui.Get<Control>(fb, control));
		}

		/// <summary>Goes on to page (index) with the defaults.</summary>
		private static FormBackup To(FormMain main, int page, Action<FormBackup> onPage2 = null)
		{
			FormBackup fb = new FormBackup(main);
			fb.Show();
			TabControl steps = Ui.Get<TabControl>(fb, "tabControlSteps");
			while (steps.SelectedIndex < page)
			{
				// onPage2 runs while index 1 is shown, before Next leaves it, so a caller can
				// change the choices that page validates.
				if (steps.SelectedIndex == 1 && onPage2 != null)
					onPage2(fb);
				Ui.Click(fb, "btnNext");
			}
			Assert.Equal(page, steps.SelectedIndex);
			return fb;
		}

		[Fact]
		public void NoInstanceNoDatabaseNoFileNoSchedule()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				ServerInfo si = (ServerInfo)main.TreeListDB.Nodes[0].Tag;
				// FAILED on the first instance node is enough for the instance page to refuse.
				// UNAUTHORIZED is set next, and the later To calls pass the instance page with it.
				si.Status = ServerInfo.InstanceStatus.FAILED;
				Assert.Equal("无可用 SQL Server", Refused(To(main, 0), "cbInstance"));
				si.Status = ServerInfo.InstanceStatus.UNAUTHORIZED;
				// An instance FormMain could not reach.
				TreeListNode stopped = main.TreeListDB.AppendNode(new object[] { "VTHOST\\STOPPED" }, -1);
				// Port 1 and Connect Timeout=1 keep any connection attempt to this instance to
				// about a second. Its STOPPED status is what selecting the combo's second entry
				// tests.
				stopped.Tag = new ServerInfo("Data Source=127.0.0.1,1;User ID=sa;Password=x;Connect Timeout=1") { Status = ServerInfo.InstanceStatus.STOPPED };
				FormBackup fb = To(main, 0);
				Ui.Get<ComboBox>(fb, "cbInstance").SelectedIndex = 1;
				Assert.Equal("无可用 SQL Server", Refused(fb, "cbInstance"));
				// Removing the node leaves the main tree as it was for the rest of the test.
				main.TreeListDB.Nodes.Remove(stopped);

				// No database: included, and excluded with every one excluded.
				main.TreeListDB.FocusedNode = main.TreeListDB.Nodes[0];
				fb = To(main, 1);
				Assert.Equal("你还没有选中任何数据库", Refused(fb, "treeViewDB"));
				Ui.Get<ComboBox>(fb, "cbDB").SelectedIndex = 1;
				Assert.Equal("你还没有选中任何数据库", Refused(fb, "treeViewDB"));
				// Selecting one database then passes the check, and with the other settings left
				// as they are Next goes from page 1 straight to page 3.
				BackupTests.ClickNode(fb, "treeViewDB", Ui.Get<TreeList>(fb, "treeViewDB").Nodes[0].Nodes[1]);
				Ui.Click(fb, "btnNext");
				Assert.Equal(3, Ui.Get<TabControl>(fb, "tabControlSteps").SelectedIndex);

				// No file group or file.
				fb = To(main, 2, f =>
				{
					BackupTests.SetType(f, "rdBtnFileGroup");
					BackupTests.ClickNode(f, "treeViewDB", BackupTests.DbNode(f, "Archive"));
				});
				// Clicking every file-group node leaves none selected when Next is pressed, as the
				// refusal shows.
				foreach (TreeListNode g in Ui.Get<TreeList>(fb, "treeListFileGroup").Nodes.Cast<TreeListNode>().ToList())
					BackupTests.ClickNode(fb, "treeListFileGroup", g);
				Assert.Equal("请选择文件组", Refused(fb, "treeListFileGroup"));

				// Scheduled, with no schedule.
				main.TreeListDB.FocusedNode = main.TreeListDB.Nodes[0].Nodes.Cast<TreeListNode>().First(n => (string)n[0] == "Sales");
				fb = To(main, 3);
				// Choosing a scheduled run without adding any schedule is refused. Switching back
				// to run-now lets Next reach page 4.
				Ui.Get<RadioButton>(fb, "radioButtonSchedule").PerformClick();
				Assert.Equal("请选择作业运行时间", Refused(fb, "tabControlSchedule"));
				Ui.Get<RadioButton>(fb, "radioButtonRun").PerformClick();
				Ui.Click(fb, "btnNext");
				Assert.Equal(4, Ui.Get<TabControl>(fb, "tabControlSteps").SelectedIndex);
			});
		}

		[Fact]
		public void FolderPasswordAndMailAddress()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				FormBackup fb = To(main, 4);
				ButtonEdit dir = Ui.Get<ButtonEdit>(fb, "bteBackupDir");
				dir.Text = "";
				Assert.Equal("请选择目录", Refused(fb, "bteBackupDir"));
				// A UNC path is refused for the backup folder, though the mirror folder below
				// accepts one. A local drive path passes.
				dir.Text = @"\\server\share";
				Assert.Equal("路径格式错误", Refused(fb, "bteBackupDir"));
				dir.Text = @"D:\Backup";
				Ui.Click(fb, "btnNext");
				Assert.Equal(5, Ui.Get<TabControl>(fb, "tabControlSteps").SelectedIndex);

				CheckBox encrypt = Ui.Get<CheckBox>(fb, "chkEncrypt");
				TextBox password = Ui.Get<TextBox>(fb, "txtPasswd"), confirm = Ui.Get<TextBox>(fb, "txtComfirm");
				encrypt.Checked = true;
				Assert.Equal("密码不能为空", Refused(fb, "txtPasswd"));
				password.Text = "s3cret";
				Assert.Equal("密码不匹配", Refused(fb, "txtComfirm"));
				confirm.Text = "s3cret";

				CheckBox mail = Ui.Get<CheckBox>(fb, "chkEmail");
				TextBox address = Ui.Get<TextBox>(fb, "txtEmailAddr");
				mail.Checked = true;
				Assert.Equal("邮件地址不能为空", Refused(fb, "txtEmailAddr"));
				// Anything after the address makes it invalid. An address with an IP as its domain
				// is accepted further down.
				address.Text = "dba@example.com x";
				Assert.Equal("邮件地址格式错误", Refused(fb, "txtEmailAddr"));

				CheckBox mirror = Ui.Get<CheckBox>(fb, "chkRedunct");
				ButtonEdit copyTo = Ui.Get<ButtonEdit>(fb, "bteCopyTo");
				address.Text = "dba@example.com";
				mirror.Checked = true;
				Assert.Equal("目录不能为空", Refused(fb, "bteCopyTo"));
				copyTo.Text = "Mirror";
				Assert.Equal("路径格式错误", Refused(fb, "bteCopyTo"));
				// This path reaches the script with a backslash appended, as the -l argument
				// checked below shows.
				copyTo.Text = @"\\backupsrv\mirror";
				Ui.Click(fb, "btnNext");
				Assert.Equal(6, Ui.Get<TabControl>(fb, "tabControlSteps").SelectedIndex);
				Assert.Contains(@" -l ""\\backupsrv\mirror\""", Ui.Get<TextBox>(fb, "textBoxScript").Text);

				// Going back and then forward again rebuilds the script from the edited address.
				Ui.Click(fb, "btnBack");
				address.Text = "dba_1@10.0.0.2";
				Ui.Click(fb, "btnNext");
				Assert.Contains(@" -M ""dba_1@10.0.0.2""", Ui.Get<TextBox>(fb, "textBoxScript").Text);
			});
		}
	}
}
