using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

namespace SQLSrvGUI.Tests
{
	/// <summary>
	/// What the wizard offers: the instances and the server's folder and name format (page 1),
	/// the databases each backup type can take (page 2).
	/// </summary>
	public class BackupChoiceTests : IClassFixture<StubServer>
	{
		private const int Disabled = 3, Include = 1;

		/// <summary>Opens the wizard on the instance and stops on page 2.</summary>
		private static FormBackup Page2(FormMain main)
		{
			main.TreeListDB.FocusedNode = main.TreeListDB.Nodes[0];
			FormBackup fb = new FormBackup(main);
			fb.Show();
			Ui.Click(fb, "btnNext");
			Assert.Equal(1, Ui.Get<TabControl>(fb, "tabControlSteps").SelectedIndex);
			return fb;
		}

		private static TreeListNode All(FormBackup fb)
		{
			return Ui.Get<TreeList>(fb, "treeViewDB").Nodes[0];
		}

		/// <summary>The databases that can be chosen: clicks "全部" and lists what it took.</summary>
		private static string[] Choosable(FormBackup fb)
		{
			TreeListNode all = All(fb);
			if (all.ImageIndex != 0)
				BackupTests.ClickNode(fb, "treeViewDB", all);
			if (all.ImageIndex != 0)
				BackupTests.ClickNode(fb, "treeViewDB", all);
			BackupTests.ClickNode(fb, "treeViewDB", all);
			return all.Nodes.Cast<TreeListNode>().SelectMany(p => p.Nodes.Cast<TreeListNode>()).Where(n => n.ImageIndex == Include).Select(n => (string)n[0]).ToArray();
		}

		[Fact]
		public void InstancesAndTheServersFolderAndNameFormat()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				ServerInfo si = (ServerInfo)main.TreeListDB.Nodes[0].Tag;
				si.Status = ServerInfo.InstanceStatus.EXPIRED;
				using (FormBackup left = new FormBackup(main))
					Assert.Empty(Ui.Get<ComboBox>(left, "cbInstance").Items);
				si.Status = ServerInfo.InstanceStatus.UNAUTHORIZED;

				FormBackup fb = new FormBackup(main);
				fb.Show();
				ComboBox instances = Ui.Get<ComboBox>(fb, "cbInstance");
				Assert.Equal(new[] { @"VTHOST\SQL2005" }, instances.Items.Cast<string>());
				Assert.Equal(@"VTHOST\SQL2005", instances.Text);
				Ui.Click(fb, "btnNext");
				Assert.Equal(BackupTests.BackupDir, Ui.Get<ButtonEdit>(fb, "bteBackupDir").Text);
				Assert.Equal("<TYPE>_<INSTANCE>_<DATABASE>_<DATETIME>.vbf", Ui.Get<TextBox>(fb, "txtFileName").Text);
				// The focused database comes chosen.
				Assert.Equal(Include, BackupTests.DbNode(fb, "Sales").ImageIndex);
				Assert.Equal("1/3", All(fb).Nodes[1][1]);

				// The component's options, as FormOptions stores them, come first (the other
				// tests of this class do not depend on them).
				OptionsTests.WriteOptions(si.Datc, OptionsTests.WriteArgs(si.Datc.InstanceName, "", 25));
				fb = new FormBackup(main);
				fb.Show();
				Ui.Click(fb, "btnNext");
				Assert.Equal(@"D:\Bak'up", Ui.Get<ButtonEdit>(fb, "bteBackupDir").Text);
				Assert.Equal("<DATABASE>_<DATETIME>.vbf", Ui.Get<TextBox>(fb, "txtFileName").Text);
			});
		}

		[Fact]
		public void FullBackupTakesEveryOnlineDatabase()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain(null);
				DataRow archive = ((ServerInfo)main.TreeListDB.Nodes[0].Tag).TableDBInfo.Rows.Find("Archive");
				archive["IsOnline"] = 0;
				archive["IsOffline"] = 1;
				FormBackup fb = Page2(main);
				TreeListNode all = All(fb);
				Assert.Equal(new[] { "全部", "系统数据库", "用户数据库" }, new[] { all[0], all.Nodes[0][0], all.Nodes[1][0] });
				Assert.Equal("0/7", all[1]);
				Assert.Equal(8, BackupTests.DbNode(fb, "Archive").StateImageIndex);
				Assert.Equal(Disabled, BackupTests.DbNode(fb, "Archive").ImageIndex);

				Assert.Equal(new[] { "master", "model", "msdb", "tempdb", "Inventory", "Sales" }, Choosable(fb));
				Assert.Equal(new object[] { "6/7", "4/4", "2/3" }, new[] { all[1], all.Nodes[0][1], all.Nodes[1][1] });
				// A greyed database stays out when clicked.
				BackupTests.ClickNode(fb, "treeViewDB", BackupTests.DbNode(fb, "Archive"));
				Assert.Equal(Disabled, BackupTests.DbNode(fb, "Archive").ImageIndex);
				// "用户数据库" takes its children off and on.
				BackupTests.ClickNode(fb, "treeViewDB", all.Nodes[1]);
				Assert.Equal(new object[] { "4/7", "0/3" }, new[] { all[1], all.Nodes[1][1] });
				BackupTests.ClickNode(fb, "treeViewDB", BackupTests.DbNode(fb, "Sales"));
				Assert.Equal(2, all.Nodes[1].ImageIndex);

				// "只显示能备份的数据库" hides the others from the tree and the counts.
				Ui.Get<CheckBox>(fb, "cbFilter").Checked = true;
				Assert.False(BackupTests.DbNode(fb, "Archive").Visible);
				Assert.Equal(new object[] { "5/6", "4/4", "1/2" }, new[] { all[1], all.Nodes[0][1], all.Nodes[1][1] });
				Ui.Get<CheckBox>(fb, "cbFilter").Checked = false;
				Assert.True(BackupTests.DbNode(fb, "Archive").Visible);
				Assert.Equal("5/7", all[1]);
			});
		}

		[Fact]
		public void EachTypeTakesTheDatabasesItCan()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain(null);
				FormBackup fb = Page2(main);
				BackupTests.SetType(fb, "rdBtnDiff");
				Assert.Empty(Choosable(fb));
				BackupTests.SetType(fb, "rdBtnLog");
				Assert.Empty(Choosable(fb));
				BackupTests.SetType(fb, "rdBtnFileGroup");
				Assert.Equal(Disabled, BackupTests.DbNode(fb, "Inventory").ImageIndex);
				Assert.Equal(Disabled, BackupTests.DbNode(fb, "master").ImageIndex);

				foreach (string db in new[] { "master", "Sales", "Inventory" })
					BackupTests.FullBackup(main, db);
				fb = Page2(main);
				BackupTests.SetType(fb, "rdBtnDiff");
				// Differential: a full backup first.
				Assert.Equal(new[] { "master", "Inventory", "Sales" }, Choosable(fb));
				// Log: full or bulk-logged recovery and a full backup.
				BackupTests.SetType(fb, "rdBtnLog");
				Assert.Equal(new[] { "Sales" }, Choosable(fb));
				Assert.Equal("1/7", All(fb)[1]);

				// Going back to full keeps the choice and offers the rest again.
				BackupTests.SetType(fb, "rdBtnFull");
				Assert.Equal(Include, BackupTests.DbNode(fb, "Sales").ImageIndex);
				Assert.Equal(0, BackupTests.DbNode(fb, "Inventory").ImageIndex);

				// File groups: one database at a time, not in simple recovery.
				BackupTests.SetType(fb, "rdBtnFileGroup");
				Assert.Equal(0, BackupTests.DbNode(fb, "Sales").ImageIndex);
				Assert.False(Ui.Get<ComboBox>(fb, "cbDB").Enabled);
				BackupTests.ClickNode(fb, "treeViewDB", All(fb));
				Assert.Equal("0/7", All(fb)[1]);
				BackupTests.ClickNode(fb, "treeViewDB", BackupTests.DbNode(fb, "Sales"));
				BackupTests.ClickNode(fb, "treeViewDB", BackupTests.DbNode(fb, "Archive"));
				BackupTests.ClickNode(fb, "treeViewDB", BackupTests.DbNode(fb, "Inventory"));
				Assert.Equal(new[] { "model", "Archive", "Sales" }, All(fb).Nodes.Cast<TreeListNode>().SelectMany(p => p.Nodes.Cast<TreeListNode>())
					.Where(n => n.ImageIndex != Disabled).Select(n => (string)n[0]));
				Assert.Equal(Include, BackupTests.DbNode(fb, "Archive").ImageIndex);
				Assert.Equal("1/7", All(fb)[1]);
			});
		}
	}

	/// <summary>A database left restoring (its own stand-in: it stays so).</summary>
	public class BackupChoiceRestoringTests : IClassFixture<StubServer>
	{
		[Fact]
		public void ADatabaseLeftRestoringIsGreyed()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				BackupTests.FullBackup(main, "Sales");
				// A tail-log backup WITH NORECOVERY, as FormBackupWNR makes before a restore.
				BackupTests.Query(@"exec master..vtbackup '-S ""BACKUP LOG [ Sales ] TO VIRTUAL_DEVICE = ''vtvdi'' WITH NORECOVERY"" -L ""D:\tail.vbf""'");
				main.UpdateDBInfo(((ServerInfo)main.TreeListDB.Nodes[0].Tag).Datc);
				main.TreeListDB.FocusedNode = main.TreeListDB.Nodes[0];
				FormBackup fb = BackupTests.WizardToSummary(main, (f, page) =>
				{
					if (page != 1)
						return;
					Assert.Equal(7, BackupTests.DbNode(f, "Sales").StateImageIndex);
					Assert.Equal(3, BackupTests.DbNode(f, "Sales").ImageIndex);
					BackupTests.ClickNode(f, "treeViewDB", Ui.Get<TreeList>(f, "treeViewDB").Nodes[0].Nodes[1]);
					Assert.Equal(3, BackupTests.DbNode(f, "Sales").ImageIndex);
				});
				Assert.Contains("[ Archive, Inventory ]", Ui.Get<TextBox>(fb, "textBoxScript").Text);
			});
		}
	}
}
