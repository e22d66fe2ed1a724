/*
 * Drives the restore wizard end to end through its controls. Each test starts the main form on a
 * database and makes backups through the same command path the backup job uses. It then opens
 * FormRecovery, steps pages with Next while checking the page index reached, runs Finish, and
 * checks the activity result and the server's database table. The helpers share Ui.OnDialog, which
 * a test sets before the click that opens a dialog. They wait on FormMain.LastActivityForm
 * changing, so each job has ended before the next step, and one StubServer is shared by all three
 * tests.
 */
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
			// The first tree node is the server, and its Tag holds the ServerInfo whose Datc the
			// backup runs on.
			ServerInfo si = (ServerInfo)main.TreeListDB.Nodes[0].Tag;
			// Captured before the job starts so the wait below can tell the new activity form from
			// an earlier one.
			FormActivity last = main.LastActivityForm;
			// The vtbackup argument is a single-quoted string, so the device name's quotes are
			// doubled and the BACKUP statement goes in double quotes after -S. A password is sent
			// encrypted after -P, and null leaves -P out. A non-empty with must end in ", ", as in
			// "DIFFERENTIAL, ", because it is joined straight to BUFFERCOUNT.
			main.BackupDatabases(si.Datc, "exec master..vtbackup '-S \"BACKUP " + what + " TO VIRTUAL_DEVICE = ''vtvdi'' WITH " + with
				+ "BUFFERCOUNT = 4, MAXTRANSFERSIZE = 1048576\"" + (password == null ? "" : " -P \"" + new Encrypt().EncryptString(password) + "\"")
				+ " -L \"" + file + "\"'");
			// The job has ended once a new activity form exists and its Close button is enabled.
			Ui.WaitFor(() => main.LastActivityForm != last && Ui.Get<Button>(main.LastActivityForm, "btnClose").Enabled);
			// On failure the job log becomes the assertion message.
			Assert.True(Ui.Get<Label>(main.LastActivityForm, "lblResult").Text == "作业成功完成。", Ui.Get<TextBox>(main.LastActivityForm, "txtLog").Text);
			// The tree is refilled after a job, so waiting for the server node and its children
			// keeps later reads of Nodes[0] off an empty tree.
			Ui.WaitFor(() => main.TreeListDB.Nodes.Count > 0 && main.TreeListDB.Nodes[0].Nodes.Count > 0);
		}

		/// <summary>Lets more than a second pass, so a log's time range holds at least one step of the slider.</summary>
		internal static void NextSecond()
		{
			DateTime start = DateTime.Now;
			// Waiting 1.2 s rather than 1 s gives margin, so consecutive backups differ by at
			// least a whole second.
			Ui.WaitFor(() => DateTime.Now > start.AddSeconds(1.2));
		}

		internal static int Page(FormRecovery fr)
		{
			return Ui.Get<TabControl>(fr, "tabControl").SelectedIndex;
		}

		/// <summary>Clicks Next and returns the page it reached.</summary>
		internal static int Next(FormRecovery fr)
		{
			// A refused step leaves the page unchanged, so callers assert a repeated index to
			// check a validation.
			Ui.Click(fr, "btnNext");
			return Page(fr);
		}

		internal static FormActivity Finish(FormMain main, FormRecovery fr)
		{
			FormActivity last = main.LastActivityForm;
			Ui.Click(fr, "btnFinish");
			// As in Backup, the job must end and the tree refill before the caller reads results.
			Ui.WaitFor(() => main.LastActivityForm != last && Ui.Get<Button>(main.LastActivityForm, "btnClose").Enabled);
			Ui.WaitFor(() => main.TreeListDB.Nodes.Count > 0 && main.TreeListDB.Nodes[0].Nodes.Count > 0);
			return main.LastActivityForm;
		}

		/// <summary>Marks the history row of the given type (latest of that type) with a click.</summary>
		internal static void PickHistory(FormRecovery fr, string type)
		{
			GridView gv = Ui.Get<GridView>(fr, "gridViewHistory");
			// Last takes the final matching row in grid order and throws InvalidOperationException
			// when no row has the type.
			int row = Enumerable.Range(0, gv.RowCount).Last(i => (string)gv.GetDataRow(i)["type"] == type);
			gv.FocusedRowHandle = row;
			// Setting the focused row does not raise the click handler, so it is invoked directly.
			Ui.Call(fr, "gridViewHistory_Click", gv, EventArgs.Empty);
		}

		/// <summary>Answers FileDialog: opens the folder, marks the named files and clicks OK.</summary>
		internal static void PickFiles(string folder, params string[] names)
		{
			// The handler answers the next dialog opened. Items are matched by exact text, so
			// names must include the extension.
			Ui.OnDialog = delegate(Form f)
			{
				Ui.Call(f, "ShowPath", folder);
				foreach (ListViewItem item in Ui.Get<ListView>(f, "listViewFiles").Items)
					item.Selected = names.Contains(item.Text);
				Ui.Click(f, "buttonOK");
			};
		}

		internal static DataRow DbRow(FormMain main, string db)
		{
			// Rows.Find looks up by the table's primary key and returns null when the database is
			// absent.
			return ((ServerInfo)main.TreeListDB.Nodes[0].Tag).TableDBInfo.Rows.Find(db);
		}

		internal static string Summary(FormRecovery fr)
		{
			string text = "";
			foreach (TreeListNode n in Ui.Get<TreeList>(fr, "treeListSummary").Nodes)
				foreach (TreeListNode c in n.Nodes)
					text += n[0] + "" + c[0] + "=" + c[1] + "\n";
			return text;
		}

		/// <summary>A log chain from the history, over the database, point in time, standby.</summary>
		[Fact]
		public void RestoreFromHistory()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Archive");
				// Chain order is full, log1, differential, log2, log3, log4. NextSecond spaces
				// log3 and log4 so the slider has a range to step over.
				Backup(main, "DATABASE [Archive]", "", @"D:\Backup\a_full.vbf");
				Backup(main, "LOG [Archive]", "", @"D:\Backup\a_log1.vbf");
				Backup(main, "DATABASE [Archive]", "DIFFERENTIAL, ", @"D:\Backup\a_diff.vbf");
				Backup(main, "LOG [Archive]", "", @"D:\Backup\a_log2.vbf");
				NextSecond();
				Backup(main, "LOG [Archive]", "", @"D:\Backup\a_log3.vbf");
				NextSecond();
				Backup(main, "LOG [Archive]", "", @"D:\Backup\a_log4.vbf");
				FormRecovery fr = new FormRecovery(main);
				fr.Show();
				Assert.Equal("Archive", Ui.Get<ComboBox>(fr, "cbDatabase").Text);
				PickHistory(fr, "事务日志");
				Assert.Equal(1, Next(fr));
				DataTable chain = (DataTable)Ui.Get<DevExpress.XtraGrid.GridControl>(fr, "gridControlFileList").DataSource;
				// The expected set leaves out a_log1, which precedes the differential. Backslashes
				// are turned to slashes so the file name is taken correctly whatever the path
				// separator, and sorting makes the comparison order-free.
				Assert.Equal(new[] { "a_diff", "a_full", "a_log2", "a_log3", "a_log4" }, chain.Rows.Cast<DataRow>().Select(r => Path.GetFileNameWithoutExtension(((string)r["filename"]).Replace('\\', '/'))).OrderBy(n => n));
				GridView files = Ui.Get<GridView>(fr, "gridViewFileList");
				DataRow log3 = chain.Rows.Cast<DataRow>().Single(r => ((string)r["filename"]).EndsWith("a_log3.vbf"));
				// Setting a DataRow value does not raise the grid event, so the handler is called
				// by hand. Unticking a file in the chain shows the warning panel.
				log3["restore"] = false;
				Ui.Call(fr, "gridViewFileList_CellValueChanged", files, null);
				Assert.Equal("如果所需的文件未被还原，可能导致本次还原失败！", Ui.Get<Label>(fr, "label13").Text);
				Assert.True(Ui.Get<Panel>(fr, "panelWarning").Visible);
				log3["restore"] = true;
				Ui.Call(fr, "gridViewFileList_CellValueChanged", files, null);
				Assert.False(Ui.Get<Panel>(fr, "panelWarning").Visible);
				// From page 1 the wizard goes straight to page 3.
				Assert.Equal(3, Next(fr));
				Assert.Equal(4, Next(fr));
				Ui.Get<RadioButton>(fr, "rdBtnDiscardLog").Checked = true;
				Assert.Equal(5, Next(fr));
				Ui.Get<CheckBox>(fr, "checkBoxLog").Checked = true;
				ComboBox logs = Ui.Get<ComboBox>(fr, "comboBoxLog");
				// The point-in-time list offers three logs.
				Assert.Equal(3, logs.Items.Count);
				logs.SelectedIndex = 0;
				logs.SelectedIndex = 2;	// a later log than the one shown: the time range moves up
				// One click of btnDec moves the slider one step below its maximum.
				Ui.Click(fr, "btnDec");
				Assert.Equal(Ui.Get<TrackBar>(fr, "trackBar").Maximum - 1, Ui.Get<TrackBar>(fr, "trackBar").Value);
				Ui.Get<RadioButton>(fr, "rbStandby").Checked = true;
				// This answer types a new file name instead of selecting existing files.
				Ui.OnDialog = delegate(Form f)
				{
					Ui.Call(f, "ShowPath", @"D:\Backup");
					Ui.Get<TextBox>(f, "textBoxFileName").Text = "undo_archive.dat";
					Ui.Click(f, "buttonOK");
				};
				Ui.Call(fr, "bteUndoFile_ButtonClick", null, null);
				Assert.Equal(@"D:\Backup\undo_archive.dat", Ui.Get<DevExpress.XtraEditors.ButtonEdit>(fr, "bteUndoFile").Text);
				Assert.Equal(6, Next(fr));
				// After Back, Finish stays disabled until the summary page is reached again.
				Ui.Click(fr, "btnBack");
				Assert.False(Ui.Get<Button>(fr, "btnFinish").Enabled);
				Assert.Equal(6, Next(fr));
				string script = Ui.Get<TextBox>(fr, "textBoxScript").Text;
				// Quotes are doubled because the restore statement sits inside a quoted string in
				// the script.
				Assert.Contains("STANDBY = ''D:\\Backup\\undo_archive.dat'', STOPAT = ''", script);
				string summary = Summary(fr);
				FormActivity fa = Finish(main, fr);
				Assert.True(Ui.Get<Label>(fa, "lblResult").Text == "作业成功完成。", script + Ui.Get<TextBox>(fa, "txtLog").Text);
				// The standby choice must leave the database marked IsInStandby and the undo file
				// written on the server's disk.
				Assert.Equal(1, (int)DbRow(main, "Archive")["IsInStandby"]);
				Assert.True(File.Exists(server.HostPath(@"D:\Backup\undo_archive.dat")));
				Assert.Contains("目标数据库：数据文件=D:\\SQLData\\Archive.mdf", summary);
				Assert.True(File.Exists(server.HostPath(@"D:\SQLData\Archive_Hist.ndf")));
			});
		}

		/// <summary>An encrypted full backup and a log backup picked on the server's disk, restored under a new name.</summary>
		[Fact]
		public void RestoreFromBackupFiles()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				Backup(main, "DATABASE [Sales]", "", @"D:\Files\f_full.vbf", "pw1");
				Backup(main, "LOG [Sales]", "", @"D:\Files\f_log.vbf");
				Backup(main, "DATABASE [Inventory]", "", @"D:\Files\f_inv.vbf");
				FormRecovery fr = new FormRecovery(main);
				fr.Show();
				// Index 1 switches the source to backup files picked on disk.
				Ui.Get<ComboBox>(fr, "cbChooseFrom").SelectedIndex = 1;
				PickFiles(@"D:\Files", "f_full.vbf", "f_log.vbf", "f_inv.vbf");
				Ui.Click(fr, "btnAdd");
				Assert.True(Ui.Get<Panel>(fr, "panelError").Visible);	// backups of two databases
				GridView gv = Ui.Get<GridView>(fr, "gridViewFileList2");
				// Focusing the Inventory row makes Remove drop that backup, leaving the two Sales
				// files.
				gv.FocusedRowHandle = Enumerable.Range(0, gv.RowCount).First(r => (string)gv.GetDataRow(r)["database_name"] == "Inventory");
				Ui.Click(fr, "btnRemove");
				Assert.Equal(2, Ui.Get<DataTable>(fr, "dataTableFileList2").Rows.Count);
				Assert.False(Ui.Get<Panel>(fr, "panelError").Visible);
				Assert.Equal(0, Next(fr));	// the encrypted file has no password yet
				gv.FocusedRowHandle = Enumerable.Range(0, gv.RowCount).First(r => (bool)gv.GetDataRow(r)["encrypted"]);
				Assert.True(Ui.Get<Panel>(fr, "panelDecrypt2").Enabled);
				Ui.Get<TextBox>(fr, "textBoxDecrypt2").Text = "wrong";
				Ui.Click(fr, "btnDecrypt2");
				// Ui.Messages gathers shown message texts. A wrong password must produce the
				// verification error naming the password.
				Assert.Contains(Ui.Messages, m => m.StartsWith("验证密码出错：") && m.Contains("password"));
				Ui.Get<TextBox>(fr, "textBoxDecrypt2").Text = "pw1";
				Ui.Click(fr, "btnDecrypt2");
				Assert.False(Ui.Get<Panel>(fr, "panelDecrypt2").Enabled);
				Assert.Equal(3, Next(fr));
				Ui.Get<RadioButton>(fr, "rdBtnNewDB").Checked = true;
				Ui.Get<TextBox>(fr, "textBoxNewDB").Text = "Sales";
				Assert.Equal(3, Next(fr));	// an existing name is refused
				Ui.Get<TextBox>(fr, "textBoxNewDB").Text = "SalesFile";
				// A new, unused name passes, and the wizard goes on to page 5.
				Assert.Equal(5, Next(fr));
				Assert.Equal(6, Next(fr));
				string summary = Summary(fr);
				Assert.Contains("要还原的备份：SQL Server=VTHOST\\SQL2005", summary);
				// This child has an empty caption, so the entry reads "目标数据库：" followed directly
				// by "=".
				Assert.Contains("目标数据库：=D:\\SQLLogs\\SalesFile_log.ldf", summary);
				FormActivity fa = Finish(main, fr);
				Assert.True(Ui.Get<Label>(fa, "lblResult").Text == "作业成功完成。", Ui.Get<TextBox>(fa, "txtLog").Text);
				// The database restored under the new name must be online and listed under the
				// server node.
				Assert.Equal(1, (int)DbRow(main, "SalesFile")["IsOnline"]);
				Assert.Contains(main.TreeListDB.Nodes[0].Nodes.Cast<TreeListNode>(), n => (string)n[0] == "SalesFile");
				Assert.True(File.Exists(server.HostPath(@"D:\SQLData\SalesFile.mdf")));
				Assert.True(File.Exists(server.HostPath(@"D:\SQLLogs\SalesFile_log.ldf")));
			});
		}

		/// <summary>The log tail backed up WITH NORECOVERY from page 5, then the restore without REPLACE.</summary>
		[Fact]
		public void TailLogBackupBeforeRestore()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				Backup(main, "DATABASE [Sales]", "", @"D:\Backup\t_full.vbf");
				FormRecovery fr = new FormRecovery(main);
				fr.Show();
				PickHistory(fr, "数据库-完全");
				Assert.Equal(1, Next(fr));
				Assert.Equal(3, Next(fr));
				Assert.Equal(4, Next(fr));
				Assert.Equal(4, Next(fr));	// the tail is not backed up yet
				bool logType = false;
				Ui.OnDialog = delegate(Form f)
				{
					// Records whether the backup dialog opened preset to a log backup with
					// no-recovery, then walks it to page 6 and finishes.
					logType = Ui.Get<RadioButton>(f, "rdBtnLog").Checked && Ui.Get<BakDetail>(f, "bdDetail").OptSet.bNoRecovery;
					while (Ui.Get<TabControl>(f, "tabControlSteps").SelectedIndex < 6)
						Ui.Click(f, "btnNext");
					Ui.Click(f, "btnFinish");
				};
				FormActivity last = main.LastActivityForm;
				Ui.Click(fr, "btnBackup");
				Assert.True(logType);
				// label24 becomes visible once the tail backup has finished.
				Ui.WaitFor(() => Ui.Get<Label>(fr, "label24").Visible);
				Assert.Contains("BACKUP LOG", Ui.Get<TextBox>(main.LastActivityForm, "txtLog").Text);
				Assert.Equal(5, Next(fr));
				Assert.Equal(6, Next(fr));
				string script = Ui.Get<TextBox>(fr, "textBoxScript").Text;
				// With the tail backed up, the script must restore without REPLACE.
				Assert.DoesNotContain("REPLACE", script);
				FormActivity fa = Finish(main, fr);
				Assert.True(Ui.Get<Label>(fa, "lblResult").Text == "作业成功完成。", script + Ui.Get<TextBox>(fa, "txtLog").Text);
				Assert.Equal(1, (int)DbRow(main, "Sales")["IsOnline"]);
			});
		}
	}
}
