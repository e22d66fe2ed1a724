using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

namespace SQLSrvGUI.Tests
{
	/// <summary>The rules the restore jobs rest on: the chain from the history, the checks of a chain and of a file list, the renaming of files and the restore script.</summary>
	public class RestoreRuleTests : IClassFixture<StubServer>
	{
		private static bool made;

		/// <summary>Backups the cases below read, made once for this class's server.</summary>
		private static void MakeBackups(FormMain main)
		{
			if (made)
				return;
			string[][] jobs =
			{
				new[] { "DATABASE [Sales]", "", "s_full1" }, new[] { "DATABASE [Sales]", "DIFFERENTIAL, ", "s_diff1" },
				new[] { "LOG [Sales]", "", "s_log1" }, new[] { "DATABASE [Sales]", "", "s_full2" },
				new[] { "LOG [Sales]", "", "s_log2" }, new[] { "DATABASE [Sales]", "DIFFERENTIAL, ", "s_diff2" },
				new[] { "LOG [Sales]", "", "s_log3" }, new[] { "LOG [Sales]", "", "s_log4" },
				new[] { "DATABASE [Inventory]", "", "i_full" }, new[] { "DATABASE [Archive]", "", "a_full" },
				new[] { "DATABASE [Archive] FILEGROUP = ''PRIMARY'', FILEGROUP = ''SECONDARY''", "", "a_fg1" },
				new[] { "DATABASE [Archive] FILEGROUP = ''SECONDARY''", "", "a_fg2" },
			};
			foreach (string[] job in jobs)
				RestoreTests.Backup(main, job[0], job[1], @"D:\R\" + job[2] + ".vbf");
			RestoreTests.Backup(main, "DATABASE [Inventory]", "", @"D:\R\i_enc.vbf", "secret");
			made = true;
		}

		private static FormRecovery Open(FormMain main)
		{
			FormRecovery fr = new FormRecovery(main);
			fr.Show();
			return fr;
		}

		private static void Set(object o, string field, object value)
		{
			typeof(FormRecovery).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
		}

		private static string Files(DataTable t)
		{
			return string.Join(",", t.Rows.Cast<DataRow>().OrderBy(r => (DateTime)r["backup_start"]).Select(r => ((string)r["filename"]).Substring(5).Replace(".vbf", "")));
		}

		/// <summary>GetRestore: the chain a history row needs (a log's chain starts at the latest differential, earlier logs left out).</summary>
		[Theory]
		[InlineData("Sales", "s_full2", "s_full2")]
		[InlineData("Sales", "s_diff2", "s_full2,s_diff2")]
		[InlineData("Sales", "s_log1", "s_full1,s_diff1,s_log1")]
		[InlineData("Sales", "s_log4", "s_full2,s_diff2,s_log3,s_log4")]
		[InlineData("Archive", "a_fg2", "a_fg2")]
		public void RestoreChainFromHistory(string db, string file, string chain)
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain(db);
				MakeBackups(main);
				FormRecovery fr = Open(main);
				DataTable history = (DataTable)Ui.Get<GridControl>(fr, "gridControlBKHistory").DataSource;
				DataTable all = Ui.Get<DataAccessTierClass>(fr, "datc").Execute("exec master..vtdata 'select I_backup_id, filename from backuphistory'");
				DataRow row = all.Rows.Cast<DataRow>().Single(r => r["filename"] as string == @"D:\R\" + file + ".vbf");
				string type = (string)history.Rows.Cast<DataRow>().Single(r => (int)r["backup_id"] == (int)row["backup_id"])["type"];
				DataTable t = (DataTable)Ui.Call(fr, "GetRestore", row["backup_id"].ToString(), type);
				Assert.Equal(chain, Files(t));
				Assert.True(t.Rows.Cast<DataRow>().All(r => (bool)r["restore"]));
			});
		}

		/// <summary>CheckLSNConsistency: rows "type:first-last" in backup order; the warning it gives.</summary>
		[Theory]
		[InlineData("L:1-3", "缺少完全备份！")]
		[InlineData("D:1-2;I:3-4", null)]
		[InlineData("D:1-2;L:1-5;L:5-8", null)]
		[InlineData("D:5-6;L:8-10", "完全备份与日志备份不连续，可能缺少备份文件！")]
		[InlineData("D:1-2;I:5-6;L:8-10", "差异备份与日志备份不连续，可能缺少备份文件！")]
		[InlineData("D:1-2;L:1-5;L:7-9", "事务日志备份 f1.vbf 与后续备份不连续，可能缺少备份文件！")]
		[InlineData("D:1-2;L:1-6;L:4-6;L:3-8", "事务日志备份 f2.vbf 与后续备份重叠，不需要进行恢复！")]
		[InlineData("D:1-4;L:1-5;L:3-8", "事务日志备份 f1.vbf 与基础备份重叠，不需要进行恢复！")]
		public void LsnChainWarnings(string rows, string warning)
		{
			DataTable t = new DataTable();
			t.Columns.Add("type", typeof(string));
			t.Columns.Add("backup_start", typeof(DateTime));
			t.Columns.Add("first_lsn", typeof(string));
			t.Columns.Add("last_lsn", typeof(string));
			t.Columns.Add("filename", typeof(string));
			string[] parts = rows.Split(';');
			for (int i = 0; i < parts.Length; i++)
			{
				string[] lsn = parts[i].Substring(2).Split('-');
				string type = parts[i][0] == 'D' ? "数据库-完全" : parts[i][0] == 'I' ? "数据库-差异" : "事务日志";
				t.Rows.Add(type, new DateTime(2020, 1, 1).AddMinutes(i), lsn[0], lsn[1], @"D:\B\f" + i + ".vbf");
			}
			FormRecovery fr = (FormRecovery)FormatterServices.GetUninitializedObject(typeof(FormRecovery));
			Assert.Equal(warning, (string)Ui.Call(fr, "CheckLSNConsistency", t));
		}
	}
}
