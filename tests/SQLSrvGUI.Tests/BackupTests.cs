/*
 * Runs the backup wizard to completion against the StubServer fixture and checks its effects: the
 * files written on the host, the reloaded database table in FormMain, the msdb job rows and the
 * saved settings file. It also provides the helpers BackupScriptTests and FileDialogTests build
 * on. WizardToSummary pushes FormBackup page by page, and page hooks act on a page before Next
 * leaves it. Finish and Run press Finish and wait on the FormActivity that FormMain opens for the
 * job. ClickNode, SetType and AddSchedule act on the form's controls as a user would. Query reads
 * the server's tables over a connection of its own.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

namespace SQLSrvGUI.Tests
{
	/// <summary>The three backup jobs, each run once as a user runs it.</summary>
	public class BackupTests : IClassFixture<StubServer>
	{
		/// <summary>
		/// Backup folder as the server sees it; tests map it to the host with StubServer.HostPath.
		/// </summary>
		internal const string BackupDir = @"C:\Program Files\Microsoft SQL Server\MSSQL.1\MSSQL\Backup";
		private readonly StubServer server;

		public BackupTests(StubServer server)
		{
			this.server = server;
		}

		/// <summary>Opens FormBackup from FormMain's focused database and goes through the pages to the summary.</summary>
		internal static FormBackup WizardToSummary(FormMain main, Action<FormBackup, int> onPage)
		{
			// The wizard reads FormMain's focused tree node, so callers must focus the server or
			// database first.
			FormBackup fb = new FormBackup(main);
			fb.Show();
			TabControl steps = Ui.Get<TabControl>(fb, "tabControlSteps");
			// Index 6 is the summary page. The hook runs before Next, so it sees each page's
			// controls before they are committed.
			while (steps.SelectedIndex < 6)
			{
				int page = steps.SelectedIndex;
				if (onPage != null)
					onPage(fb, page);
				Ui.Click(fb, "btnNext");
				// If Next did not move on, a page refused its input. The loop stops there and the
				// caller gets the form on that page, rather than spinning.
				if (steps.SelectedIndex == page)
					break;
			}
			return fb;
		}

		internal static FormActivity Finish(FormMain main, FormBackup fb)
		{
			// The last activity form and the current TableDBInfo are captured first, so the waits
			// below can tell the new job and the reload from earlier ones.
			FormActivity last = main.LastActivityForm;
			ServerInfo si = (ServerInfo)main.TreeListDB.Nodes[0].Tag;
			DataTable before = si.TableDBInfo;
			Ui.Click(fb, "btnFinish");
			// Waits for a new activity form whose Close button is enabled, which happens only
			// after the job has ended.
			Ui.WaitFor(() => main.LastActivityForm != last && Ui.Get<Button>(main.LastActivityForm, "btnClose").Enabled);
			// FormMain reloads the instance after the job: wait for it, as its tree is rebuilt.
			Ui.WaitFor(() => si.TableDBInfo != before && main.TreeListDB.Nodes.Count > 0);
			return main.LastActivityForm;
		}

		/// <summary>Finishes the wizard and returns the job's log; asserts the outcome.</summary>
		internal static string Run(FormMain main, FormBackup fb, bool success = true)
		{
			FormActivity fa = Finish(main, fb);
			string log = Ui.Get<TextBox>(fa, "txtLog").Text;
			// The job log is passed as the assertion message, so a wrong result shows the log. The
			// result label must match the success or failure text exactly.
			Assert.True(Ui.Get<Label>(fa, "lblResult").Text == (success ? "作业成功完成。" : "作业失败！"), log);
			return log;
		}

		/// <summary>A full backup of one database with the wizard's defaults.</summary>
		internal static void FullBackup(FormMain main, string db)
		{
			// Databases are the children of the first server node. The match is on the first
			// column's text, and First throws if the name is absent.
			main.TreeListDB.FocusedNode = main.TreeListDB.Nodes[0].Nodes.Cast<TreeListNode>().First(n => (string)n.GetValue(0) == db);
			Run(main, WizardToSummary(main, null));
		}

		/// <summary>A database's node in page 2's tree.</summary>
		internal static TreeListNode DbNode(FormBackup fb, string db)
		{
			TreeListNode all = Ui.Get<TreeList>(fb, "treeViewDB").Nodes[0];
			// Databases sit two levels below the root node of treeViewDB, under intermediate nodes
			// that are flattened here.
			return all.Nodes.Cast<TreeListNode>().SelectMany(p => p.Nodes.Cast<TreeListNode>()).First(n => (string)n[0] == db);
		}

		/// <summary>Clicks a node's text in one of FormBackup's trees, as a user does.</summary>
		internal static void ClickNode(FormBackup fb, string tree, TreeListNode node)
		{
			TreeList t = Ui.Get<TreeList>(fb, tree);
			// Scans the visible area in steps of 4×2 pixels for a point that CalcHitInfo maps to
			// the node's cell. A node collapsed or scrolled out of view is never hit, so the throw
			// below is reached.
			for (int y = 0; y < t.Height; y += 2)
				for (int x = 0; x < t.Width; x += 4)
				{
					TreeListHitInfo h = t.CalcHitInfo(new Point(x, y));
					if (h.Node == node && h.HitInfoType == HitInfoType.Cell)
					{
						t.FocusedNode = node;
						// The form's own MouseUp handler is invoked with the found coordinates, so
						// its hit test resolves the same node.
						Ui.Call(fb, tree + "_MouseUp", t, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
						return;
					}
				}
			throw new Exception("node not shown: " + node[0]);
		}

		/// <summary>Picks a backup type on page 2.</summary>
		internal static void SetType(FormBackup fb, string radio, bool truncate = true)
		{
			Ui.Get<RadioButton>(fb, radio).Checked = true;
			// The truncate checkbox is set even for non-log types; the default of true matches the
			// wizard's own.
			Ui.Get<CheckBox>(fb, "chkTruncateLog").Checked = truncate;
		}

		/// <summary>Adds one schedule through FormSch, filled by fill, and returns it.</summary>
		internal static BakDetail.ScheduleSet AddSchedule(FormBackup fb, Action<FormSch> fill)
		{
			// The count before the dialog opens identifies which entry, if any, the dialog added.
			int n = Ui.Get<BakDetail>(fb, "bdDetail").SchSet.Count;
			Ui.OnDialog = f =>
			{
				if (!(f is FormSch))
					return;
				fill((FormSch)f);
				Ui.Click(f, "btnOK");
				// If OK left the dialog open because its input was refused, Cancel closes it so
				// the modal call returns. In that case the count is unchanged and null is
				// returned.
				if (f.Visible)
					Ui.Click(f, "btnCancel");
			};
			Ui.Click(fb, "btnSchCreate");
			// The hook is cleared so that a later dialog from another step is not filled as a
			// schedule.
			Ui.OnDialog = null;
			return Ui.Get<BakDetail>(fb, "bdDetail").SchSet.Count > n ? (BakDetail.ScheduleSet)Ui.Get<BakDetail>(fb, "bdDetail").SchSet[n] : null;
		}

		/// <summary>Runs a query on the stand-in over a connection of the test's own.</summary>
		internal static DataTable Query(string sql)
		{
			// Not pooled: a pooled connection would outlive this class's stand-in and be handed to the next class's FormMain.
			using (SqlConnection c = new SqlConnection(ConfigurationManager.ConnectionStrings[0].ConnectionString + ";Pooling=false"))
			using (SqlDataAdapter a = new SqlDataAdapter(sql, c))
			{
				DataTable t = new DataTable();
				a.Fill(t);
				return t;
			}
		}

		[Fact]
		public void BackUpNowWritesTheFileAndUpdatesLastFullBackup()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				FormBackup fb = WizardToSummary(main, null);
				Assert.Equal(6, Ui.Get<TabControl>(fb, "tabControlSteps").SelectedIndex);
				// Going back from the summary disables Finish, and Next to the summary is needed
				// before the job can run.
				Ui.Click(fb, "btnBack");
				Assert.False(Ui.Get<Button>(fb, "btnFinish").Enabled);
				Ui.Click(fb, "btnNext");
				string log = Run(main, fb);
				Assert.Contains("Database 'Sales' backed up to", log);
				// Exactly one file with the expanded name format must exist for Sales.
				Assert.Single(Directory.GetFiles(server.HostPath(BackupDir), "FULL_SQL2005_Sales_*.vbf"));
				ServerInfo si = (ServerInfo)main.TreeListDB.Nodes[0].Tag;
				// Finish waited for the reload, so this row reflects the server after the backup.
				Assert.False(si.TableDBInfo.Rows.Find("Sales").IsNull("LastFullBackup"));
				DataTable history = Query("exec master..vtdata 'select dbname, backup_type, filename, I_code from backuphistory'");
				Assert.Contains(history.Rows.Cast<DataRow>(), r => (string)r["dbname"] == "Sales" && (string)r["backup_type"] == "D" && (int)r["code"] == 0);
			});
		}

		[Fact]
		public void ScheduledBackupAddsTheJobItsSchedulesAndStep()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Archive");
				ServerInfo si = (ServerInfo)main.TreeListDB.Nodes[0].Tag;
				ServerInfo.InstanceStatus status = si.Status;
				FormBackup fb = WizardToSummary(main, (f, page) =>
				{
					if (page != 3)
						return;
					// The schedule choice is on page index 3; returning early leaves every other
					// page at its defaults.
					Ui.Get<RadioButton>(f, "radioButtonSchedule").PerformClick();
					AddSchedule(f, s => Ui.Get<ComboBox>(s, "cbScheduleType").SelectedIndex = 0);
					AddSchedule(f, s => Ui.Get<ComboBox>(s, "cbScheduleType").SelectedIndex = 3);
					AddSchedule(f, s => Ui.Get<ComboBox>(s, "cbScheduleType").SelectedIndex = 2);
					ListBox list = Ui.Get<ListBox>(f, "LBSch1");
					Assert.Equal(new[] { "CPU空闲时候运行", "SQL Server Agent 启动后运行" }, list.Items.Cast<string>().Skip(1));
					string daily = (string)list.Items[0];
					// Deleting the second entry checks that removal takes out the chosen item and
					// keeps the order of the rest.
					list.SelectedIndex = 1;
					Ui.Click(f, "btnSchDel");
					Assert.Equal(new[] { daily, "SQL Server Agent 启动后运行" }, list.Items.Cast<string>());
				});
				Ui.Click(fb, "btnFinish");
				// A scheduled job does not open an activity form; the only feedback is this one
				// message box.
				Assert.Equal(new[] { "作业已添加到周期计划中！" }, Ui.Messages);
				// The instance is read again after the job is added, and reads as before.
				Assert.Equal(status, si.Status);
				Assert.NotNull(si.Datc);

				DataTable job = Query("select job_id, name from msdb..sysjobs");
				Assert.Contains("完全备份作业 创建于 ", (string)Assert.Single(job.Rows.Cast<DataRow>())["name"]);
				string id = job.Rows[0]["job_id"].ToString();
				Assert.Single(Query("select server_name from msdb..sysjobservers where job_id = '" + id + "'").Rows);
				DataTable schedules = Query("select freq_type from msdb..sysjobschedules where job_id = '" + id + "' order by name");
				// The two schedules left after the delete come back as two msdb schedule rows,
				// ordered by name.
				Assert.Equal(new[] { 4, 64 }, schedules.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])));
				DataTable step = Query("select command from msdb..sysjobsteps where job_id = '" + id + "'");
				string command = (string)Assert.Single(step.Rows.Cast<DataRow>())["command"];
				// The job step must be exactly "exec " plus the procedure text built on BakDetail.
				Assert.Equal("exec " + Ui.Get<BakDetail>(fb, "bdDetail").strProc, command);
				// What the agent runs when a schedule fires: the step's command.
				Query(command);
				Assert.Single(Directory.GetFiles(server.HostPath(BackupDir), "FULL_SQL2005_Archive_*.vbf"));
			});
		}

		[Fact]
		public void SaveOptionWritesTheSettingsFile()
		{
			// The first commit's name: under Mono a file of that name in the working folder.
			string file = @"c:\sqlbackupjob.dat";
			// The file's previous bytes are kept so the finally block can restore it, or delete it
			// if the test created it.
			byte[] before = File.Exists(file) ? File.ReadAllBytes(file) : null;
			try
			{
				Ui.Run(delegate
				{
					FormMain main = Ui.StartMain("Archive");
					FormBackup fb = WizardToSummary(main, (f, page) =>
					{
						if (page == 1)
							SetType(f, "rdBtnFileGroup");
						if (page == 1)
							ClickNode(f, "treeViewDB", DbNode(f, "Archive"));
						if (page == 2)
							ClickNode(f, "treeListFileGroup", Ui.Get<TreeList>(f, "treeListFileGroup").Nodes.Cast<TreeListNode>().First(n => (string)n[0] == "PRIMARY"));
					});
					CheckBox save = Ui.Get<CheckBox>(fb, "chkSaved");
					Assert.True(save.Enabled);
					save.Checked = true;
					Run(main, fb);
				});
				XmlDocument doc = new XmlDocument();
				doc.Load(file);
				XmlElement type = (XmlElement)doc.SelectSingleNode("/Backup/Type");
				Assert.Equal("Y", type.GetAttribute("FILEGROUPS"));
				Assert.Equal("#FILEGROUP#", type.GetAttribute("SECONDARY"));
				Assert.False(type.HasAttribute("PRIMARY"));
				XmlElement sel = (XmlElement)doc.SelectSingleNode("//Selection");
				Assert.Equal(@"VTHOST\SQL2005", sel.GetAttribute("Instance"));
				// List values in the saved file carry a trailing asterisk after each entry, as
				// DBList and BackupPath show.
				Assert.Equal("Archive*", sel.GetAttribute("DBList"));
				Assert.Equal("True", sel.GetAttribute("Include"));
				Assert.Equal(BackupDir + "*", ((XmlElement)doc.SelectSingleNode("//Target")).GetAttribute("BackupPath"));
				XmlElement opt = (XmlElement)doc.SelectSingleNode("//Option");
				Assert.Equal("FileGroup", opt.GetAttribute("Type"));
				Assert.Equal("True", opt.GetAttribute("Compress"));
				Assert.Equal("1048576", opt.GetAttribute("MaxTrans"));
			}
			finally
			{
				if (before != null)
					File.WriteAllBytes(file, before);
				else
					File.Delete(file);
			}
		}
	}
}
