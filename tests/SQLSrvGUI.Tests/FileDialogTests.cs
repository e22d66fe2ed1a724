/*
 * Exercises FileDialog and FolderDialog, which browse the server's drives through ServerInfo.Datc
 * instead of the local disk. The dialogs are reached both from FormRecovery and FormBackup and
 * directly on a fixed folder tree. The constructor lays out a folder with one subfolder and five
 * files on the host through StubServer.HostPath. The theories then check which items each filter
 * or typed pattern lists, where an unreachable path falls back to, how Up and Back move through
 * the history, and what OK returns. Current reads the dialog's oldPath field: null until the first
 * listing, and an empty string while the drive list is shown.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Xunit;

namespace SQLSrvGUI.Tests
{
	public class FileDialogTests : IClassFixture<StubServer>
	{
		private const string Rules = @"D:\FDRules";
		private readonly StubServer server;

		public FileDialogTests(StubServer server)
		{
			this.server = server;
			// The constructor runs once per test. WriteAllText overwrites, so files from earlier
			// tests leave the listing unchanged.
			Directory.CreateDirectory(server.HostPath(Rules + @"\Sub"));
			foreach (string f in new[] { "a.vbf", "b.vbf", "notes.txt", "log1.log", "README" })
				File.WriteAllText(server.HostPath(Rules + @"\" + f), f);
		}

		private static string Items(FileDialog fd)
		{
			// Items are joined in display order, so expected strings also fix the sort: the folder
			// first, then names case-insensitively.
			return string.Join(",", Ui.Get<ListView>(fd, "listViewFiles").Items.Cast<ListViewItem>().Select(i => i.Text));
		}

		private static string Current(FileDialog fd)
		{
			return Ui.Get<string>(fd, "oldPath");
		}

		/// <summary>Shows a FileDialog as FormRecovery sets it up, at the given folder.</summary>
		private static FileDialog Open(string initial, Action<FileDialog> setup = null)
		{
			FormMain main = Ui.StartMain(null);
			FileDialog fd = new FileDialog(((ServerInfo)main.TreeListDB.Nodes[0].Tag).Datc);
			fd.HostName = "VTHOST";
			fd.Filter = "备份文件|*.vbf|所有文件|*.*";
			fd.InitialDirectory = initial;
			if (setup != null)
				setup(fd);
			fd.Show();
			// The listing is filled after Show returns; waiting for oldPath keeps tests from
			// reading an empty list.
			Ui.WaitFor(() => Current(fd) != null);
			return fd;
		}

		[Fact]
		public void RestoreFromFilesAddsTheFileChosenInFileDialog()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				BackupTests.Finish(main, BackupTests.WizardToSummary(main, null));
				string dir = @"C:\Program Files\Microsoft SQL Server\MSSQL.1\MSSQL\Backup";
				// A non-backup file next to the backup checks that the default .vbf filter hides
				// it.
				File.WriteAllText(server.HostPath(dir + @"\notes.txt"), "not a backup");
				string vbf = Path.GetFileName(Directory.GetFiles(server.HostPath(dir), "*Sales*.vbf").Single());
				FormRecovery fr = new FormRecovery(main);
				fr.Show();
				Ui.Get<ComboBox>(fr, "cbChooseFrom").SelectedIndex = 1;
				string listed = null;
				Ui.OnDialog = f =>
				{
					FileDialog fd = (FileDialog)f;
					// The dialog must first list the backup folder before the file can be picked
					// from it.
					Ui.WaitFor(() => Current(fd) == dir);
					listed = Items(fd);
					Ui.Get<ListView>(fd, "listViewFiles").Items.Cast<ListViewItem>().Single(i => i.Text == vbf).Selected = true;
					Ui.Click(fd, "buttonOK");
				};
				Ui.Click(fr, "btnAdd");
				Assert.Equal(vbf, listed);
				// Choosing the file adds exactly one row to the restore list, with its full path
				// and the database read from it.
				DataRow row = Ui.Get<DataTable>(fr, "dataTableFileList2").Rows.Cast<DataRow>().Single();
				Assert.Equal(dir + @"\" + vbf, row["filename"]);
				Assert.Equal("Sales", row["database_name"]);
			});
		}

		[Fact]
		public void FolderDialogFromBackupShowsTheDrivesAndReturnsTheChosenFolder()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				FormBackup fb = new FormBackup(main);
				fb.Show();
				TabControl steps = Ui.Get<TabControl>(fb, "tabControlSteps");
				ButtonEdit dir = Ui.Get<ButtonEdit>(fb, "bteBackupDir");
				// Presses Next until the page holding the backup folder editor is shown, however
				// many pages precede it.
				while (!steps.SelectedTab.Contains(dir))
					Ui.Click(fb, "btnNext");
				string start = dir.Text;
				string[] drives = null;
				string selected = null;
				Ui.OnDialog = f =>
				{
					TreeView tree = Ui.Get<TreeView>(f, "treeViewFolder");
					drives = tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
					selected = FolderDialog.GetFullPath(tree.SelectedNode);
					// Nodes[1] is the D: drive, per the drive names asserted after the dialog
					// closes.
					TreeNode d = tree.Nodes[1];
					d.Expand();
					tree.SelectedNode = d.Nodes.Cast<TreeNode>().Single(n => n.Text == "SQLLogs");
					Ui.Click(f, "buttonOK");
				};
				dir.PerformClick(dir.Properties.Buttons[0]);
				Assert.Equal(new[] { "System (C:)", "Data (D:)", "CD-ROM (E:)" }, drives);
				// The dialog opens with the editor's current folder selected.
				Assert.Equal(start, selected);
				Assert.Equal(@"D:\SQLLogs", dir.Text);
				// No message box may be raised while browsing the drives.
				Assert.Empty(Ui.Messages);
			});
		}

		[Theory]
		[InlineData(1, "", 1, "Sub,a.vbf,b.vbf,log1.log,notes.txt,README")]
		[InlineData(1, "log", 1, "Sub,log1.log")]
		[InlineData(1, "?.vbf", 0, "Sub,a.vbf,b.vbf")]
		[InlineData(0, "*.txt", 0, "Sub,notes.txt")]
		[InlineData(1, "[1]", 1, "Sub")]
		[InlineData(1, "*.VBF", 1, "Sub,a.vbf,b.vbf")]
		public void FilterAndTypedPatternSelectTheListedFiles(int filter, string typed, int filterAfter, string listed)
		{
			Ui.Run(delegate
			{
				FileDialog fd = Open(Rules);
				ComboBox filters = Ui.Get<ComboBox>(fd, "comboBoxFilter");
				Assert.Equal(new object[] { "备份文件 (*.vbf)", "所有文件 (*.*)" }, filters.Items.Cast<object>().ToArray());
				filters.SelectedIndex = filter;
				if (typed != "")
				{
					Ui.Get<TextBox>(fd, "textBoxFileName").Text = typed;
					Ui.Click(fd, "buttonOK");
				}
				Assert.Equal(filterAfter, filters.SelectedIndex);
				Assert.Equal(listed, Items(fd));
				// A typed pattern only relists the folder; the dialog never closes on it.
				Assert.True(fd.Visible);
			});
		}

		[Theory]
		[InlineData(Rules, Rules)]
		[InlineData(Rules + @"\missing\deeper", Rules)]
		[InlineData(@"Q:\nowhere", "")]
		public void ShowPathFallsBackToTheDeepestListableFolderOrTheDrives(string initial, string shown)
		{
			Ui.Run(delegate
			{
				FileDialog fd = Open(initial);
				Assert.Equal(shown, Current(fd));
				Assert.Equal(shown == "" ? "System (C:),Data (D:),CD-ROM (E:)" : "Sub,a.vbf,b.vbf", Items(fd));
				Assert.Equal(shown != "", Ui.Get<ToolStripButton>(fd, "toolStripButtonUp").Enabled);
			});
		}

		[Fact]
		public void UpAndBackWalkTheFoldersAndTheirHistory()
		{
			Ui.Run(delegate
			{
				FileDialog fd = Open(Rules);
				ListView list = Ui.Get<ListView>(fd, "listViewFiles");
				ToolStripSplitButton back = Ui.Get<ToolStripSplitButton>(fd, "toolStripSplitButtonBack");
				ToolStripButton up = Ui.Get<ToolStripButton>(fd, "toolStripButtonUp");
				Assert.False(back.Enabled);
				list.Items.Cast<ListViewItem>().Single(i => i.Text == "Sub").Selected = true;
				Ui.Call(fd, "listViewFiles_MouseDoubleClick", list, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
				Assert.Equal(Rules + @"\Sub", Current(fd));
				up.PerformClick();
				up.PerformClick();
				// Two Ups from Sub reach the drive, shown as "D:" without a backslash; a third Up
				// reaches the drive list.
				Assert.Equal("D:", Current(fd));
				up.PerformClick();
				Assert.Equal("", Current(fd));
				Assert.False(up.Enabled);
				list.Items.Cast<ListViewItem>().Single(i => i.Text == "Data (D:)").Selected = true;
				Ui.Call(fd, "listViewFiles_MouseDoubleClick", list, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
				Assert.Equal("D:", Current(fd));
				// Back history, newest first: the drive list (labelled with HostName), D:, then
				// the visited folders.
				Assert.Equal(new[] { "VTHOST", "D:", Rules, Rules + @"\Sub", Rules },
					back.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray());
				back.PerformButtonClick();
				Assert.Equal("", Current(fd));
				// Picking item 2, Sub, jumps there and drops it and every newer entry, leaving
				// only Rules.
				back.DropDownItems[2].PerformClick();
				Assert.Equal(Rules + @"\Sub", Current(fd));
				Assert.Equal(new[] { Rules }, back.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray());
				back.PerformButtonClick();
				Assert.Equal(Rules, Current(fd));
				// Once the history is empty, Back is disabled.
				Assert.False(back.Enabled);
				Assert.Equal("Sub,a.vbf,b.vbf", Items(fd));
			});
		}

		[Theory]
		[InlineData("a.vbf,b.vbf", "", true, @"D:\FDRules\a.vbf|D:\FDRules\b.vbf")]
		[InlineData("", "new.vbf", false, @"D:\FDRules\new.vbf")]
		[InlineData("", "new.vbf", true, null)]
		[InlineData("", "*.bak", false, null)]
		public void OpenReturnsTheSelectedFilesOrANewNameWhenNotChecked(string select, string typed, bool checkExists, string result)
		{
			Ui.Run(delegate
			{
				FileDialog fd = Open(Rules, f => { f.MultiSelect = true; f.CheckFileExists = checkExists; });
				ListView list = Ui.Get<ListView>(fd, "listViewFiles");
				Ui.Get<TextBox>(fd, "textBoxFileName").Text = typed;
				foreach (ListViewItem i in list.Items)
					i.Selected = select.Split(',').Contains(i.Text);
				Ui.Click(fd, "buttonOK");
				Assert.Equal(result != null, fd.DialogResult == DialogResult.OK);
				// FileNames is empty, not null, when the dialog does not return OK.
				Assert.Equal(result == null ? new string[0] : result.Split('|'), fd.FileNames);
			});
		}

		[Theory]
		[InlineData(@"D:\SQLLogs\missing", @"D:\SQLLogs")]
		[InlineData(@"d:\sqllogs", @"D:\SQLLogs")]
		[InlineData(@"E:", @"E:\")]
		public void FolderDialogSelectsTheDeepestExistingFolderOfItsPath(string path, string returned)
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain(null);
				FolderDialog d = new FolderDialog(((ServerInfo)main.TreeListDB.Nodes[0].Tag).Datc);
				d.Show();
				d.SelectedPath = path;
				Ui.Click(d, "buttonOK");
				Assert.Equal(DialogResult.OK, d.DialogResult);
				Assert.Equal(returned, d.SelectedPath);
			});
		}

		[Fact]
		public void FolderDialogShowsWhyAFolderCannotBeOpened()
		{
			Ui.Run(delegate
			{
				// Inner gives the node a child, so it can be expanded after the folder is removed.
				Directory.CreateDirectory(server.HostPath(@"D:\FDGone\Inner"));
				FormMain main = Ui.StartMain(null);
				FolderDialog d = new FolderDialog(((ServerInfo)main.TreeListDB.Nodes[0].Tag).Datc);
				d.Show();
				d.SelectedPath = @"D:\FDGone";
				TreeNode gone = Ui.Get<TreeView>(d, "treeViewFolder").SelectedNode;
				Assert.Equal("FDGone", gone.Text);
				// The folder is deleted on the host after the tree listed it, so the next expand
				// fails on the server side.
				Directory.Delete(server.HostPath(@"D:\FDGone"), true);
				gone.Expand();
				// The failure raises exactly one message box; the node stays empty and collapsed.
				Assert.StartsWith("无法打开目录: ", Assert.Single(Ui.Messages));
				Assert.Empty(gone.Nodes);
				Assert.False(gone.IsExpanded);
			});
		}
	}
}
