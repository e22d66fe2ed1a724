using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

namespace SQLSrvGUI.Tests
{
	public class RestoreTests : IClassFixture<StubServer>
	{
		private readonly StubServer server;

		public RestoreTests(StubServer server)
		{
			this.server = server;
		}

		/// <summary>Runs a backup as FormBackup's job does (FormBackup.PrepareStep case 6) and waits for it.</summary>
		internal static void Backup(FormMain main, string what, string with, string file, string password = null)
		{
			ServerInfo si = (ServerInfo)main.TreeListDB.Nodes[0].Tag;
			FormActivity last = main.LastActivityForm;
			main.BackupDatabases(si.Datc, "exec master..vtbackup '-S \"BACKUP " + what + " TO VIRTUAL_DEVICE = ''vtvdi'' WITH " + with
				+ "BUFFERCOUNT = 4, MAXTRANSFERSIZE = 1048576\"" + (password == null ? "" : " -P \"" + new Encrypt().EncryptString(password) + "\"")
				+ " -L \"" + file + "\"'");
			Ui.WaitFor(() => main.LastActivityForm != last && Ui.Get<Button>(main.LastActivityForm, "btnClose").Enabled);
			Assert.True(Ui.Get<Label>(main.LastActivityForm, "lblResult").Text == "作业成功完成。", Ui.Get<TextBox>(main.LastActivityForm, "txtLog").Text);
			Ui.WaitFor(() => main.TreeListDB.Nodes.Count > 0 && main.TreeListDB.Nodes[0].Nodes.Count > 0);
		}

		internal static int Page(FormRecovery fr)
		{
			return Ui.Get<TabControl>(fr, "tabControl").SelectedIndex;
		}

		/// <summary>Clicks Next and returns the page it reached.</summary>
		internal static int Next(FormRecovery fr)
		{
			Ui.Click(fr, "btnNext");
			return Page(fr);
		}

		internal static FormActivity Finish(FormMain main, FormRecovery fr)
		{
			FormActivity last = main.LastActivityForm;
			Ui.Click(fr, "btnFinish");
			Ui.WaitFor(() => main.LastActivityForm != last && Ui.Get<Button>(main.LastActivityForm, "btnClose").Enabled);
			Ui.WaitFor(() => main.TreeListDB.Nodes.Count > 0 && main.TreeListDB.Nodes[0].Nodes.Count > 0);
			return main.LastActivityForm;
		}

		/// <summary>Marks the history row of the given type (latest of that type) with a click.</summary>
		internal static void PickHistory(FormRecovery fr, string type)
		{
			GridView gv = Ui.Get<GridView>(fr, "gridViewHistory");
			int row = Enumerable.Range(0, gv.RowCount).Last(i => (string)gv.GetDataRow(i)["type"] == type);
			gv.FocusedRowHandle = row;
			Ui.Call(fr, "gridViewHistory_Click", gv, EventArgs.Empty);
		}

		[Fact]
		public void RestoreFromHistoryAsNewDatabase()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				Backup(main, "DATABASE [Sales]", "", @"D:\Backup\hist_full.vbf");
				FormRecovery fr = new FormRecovery(main);
				fr.Show();
				Assert.Equal("Sales", Ui.Get<ComboBox>(fr, "cbDatabase").Text);
				PickHistory(fr, "数据库-完全");
				Assert.Equal(1, Next(fr));
				Assert.Equal(3, Next(fr));
				Ui.Get<RadioButton>(fr, "rdBtnNewDB").Checked = true;
				Ui.Get<TextBox>(fr, "textBoxNewDB").Text = "SalesCopy";
				Assert.Equal(5, Next(fr));
				Assert.Equal(6, Next(fr));
				string script = Ui.Get<TextBox>(fr, "textBoxScript").Text;
				FormActivity fa = Finish(main, fr);
				string log = Ui.Get<TextBox>(fa, "txtLog").Text;
				Assert.True(Ui.Get<Label>(fa, "lblResult").Text == "作业成功完成。", script + "\n" + log + string.Join("\n", Ui.Messages));
			});
		}
	}
}
