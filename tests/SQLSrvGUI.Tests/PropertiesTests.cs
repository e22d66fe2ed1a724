/*
 * Checks the properties window that FormMain opens. It covers the items shown for the server node
 * and for a database node, that the window follows the focused node, and that closing it clears
 * FormMain.PropertiesForm so the menu builds a new one. It also checks how a database's status
 * flags and recovery model become labels in the window and in the main tree. Value reads one item
 * by its Key from the form's private tableProp, and Focus moves the tree's focus to the server or
 * to a named database.
 */
using System;
using System.Data;
using System.Linq;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

namespace SQLSrvGUI.Tests
{
	public class PropertiesTests : IClassFixture<StubServer>
	{
		/// <summary>The value the properties window shows for one item.</summary>
		internal static string Value(FormProperties form, string key)
		{
			DataRow row = Ui.Get<DataTable>(form, "tableProp").Rows.Cast<DataRow>().Single(r => (string)r["Key"] == key);
			// A DBNull value gives null, so tests can tell a missing value from an empty string.
			return row.IsNull("Value") ? null : (string)row["Value"];
		}

		private static void Focus(FormMain main, string db)
		{
			TreeListNode server = main.TreeListDB.Nodes[0];
			// A null name focuses the server node itself; a name with no matching child makes
			// First throw.
			main.TreeListDB.FocusedNode = db == null ? server : server.Nodes.Cast<TreeListNode>().First(n => (string)n.GetValue(0) == db);
		}

		[Fact]
		public void PropertiesFollowTheFocusedNodeAndReopenAfterClosing()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain(null);
				Focus(main, null);
				Ui.Call(main, "menuProperties_Click", null, EventArgs.Empty);
				FormProperties fp = main.PropertiesForm;
				Assert.Equal("SQL Server 属性", fp.Text);
				string[] keys = { "名称", "服务器名", "SQL Server 版本", "SQL Server 代理状态", "已安装VSB?", "VSB序列号", "VSB授权类型" };
				Assert.Equal(new[] { @"VTHOST\SQL2005", @"VTHOST\SQL2005", "9.00.5000.00", "运行", "已安装", "未激活", "" },
					keys.Select(k => Value(fp, k)).ToArray());

				Focus(main, "Inventory");
				// Moving the focus alone retitles and refills the open window, with no further
				// menu call.
				Assert.Equal("数据库属性", fp.Text);
				keys = new[] { "名称", "状态", "类型", "创建时间", "主文件", "恢复模型", "上次完全备份" };
				Assert.Equal(new[] { "Inventory", "在线", "用户", new DateTime(2010, 9, 2, 9, 45, 52, 540).ToString("G"),
					@"C:\Program Files\Microsoft SQL Server\MSSQL.1\MSSQL\Data\Inventory.mdf", "简单", "" },
					keys.Select(k => Value(fp, k)).ToArray());
				Focus(main, "master");
				Assert.Equal("系统", Value(fp, "类型"));

				fp.Close();
				// Closing clears FormMain's reference, so the next menu call builds a new, visible
				// form that still shows the focused master.
				Assert.Null(main.PropertiesForm);
				Ui.Call(main, "menuProperties_Click", null, EventArgs.Empty);
				Assert.NotSame(fp, main.PropertiesForm);
				Assert.True(main.PropertiesForm.Visible);
				Assert.Equal("master", Value(main.PropertiesForm, "名称"));
			});
		}

		[Theory]
		[InlineData("IsReadOnly", 1, "只读/备用", "简单", " (只读/备用)")]
		[InlineData("IsInStandby,IsRestoring", 2, "只读/备用", "完全", " (只读/备用)")]
		[InlineData("IsRestoring,IsOnline", 3, "还原", "大容量日志", " (还原中)")]
		[InlineData("IsRecovering,IsOnline", 2, "恢复", "完全", "")]
		[InlineData("IsEmergency", 2, "紧急", "完全", " (离线)")]
		[InlineData("IsSuspect", 2, "可疑", "完全", " (离线)")]
		[InlineData("IsOnline", 1, "在线", "简单", "")]
		[InlineData("IsOffline", 2, "离线", "完全", " (离线)")]
		[InlineData("", 0, "其它", "大容量日志", " (离线)")]
		public void DatabaseStateAndRecoveryModelLabels(string flags, int recoveryModel, string state, string model, string inTree)
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Archive");
				Ui.Call(main, "menuProperties_Click", null, EventArgs.Empty);
				DataRow row = ((ServerInfo)main.TreeListDB.Nodes[0].Tag).TableDBInfo.Rows.Find("Archive");
				// Every flag column is rewritten, so nothing from the loaded row stays set; for
				// example "IsRestoring,IsOnline" sets just those two to 1 and the rest to 0.
				foreach (string c in new[] { "IsReadOnly", "IsInStandby", "IsRestoring", "IsRecovering", "IsEmergency", "IsSuspect", "IsOnline", "IsOffline" })
					row[c] = flags.Split(',').Contains(c) ? 1 : 0;
				row["RecoveryModel"] = recoveryModel;
				// UpdateDetail re-reads the edited row. The cases fix the order in which flags
				// win: IsReadOnly or IsInStandby beat IsRestoring, and IsRestoring or IsRecovering
				// beat IsOnline; recovery models 1, 2 and 3 give three different labels.
				main.PropertiesForm.UpdateDetail();
				Assert.Equal(state, Value(main.PropertiesForm, "状态"));
				Assert.Equal(model, Value(main.PropertiesForm, "恢复模型"));
				// The main tree marks the same state more coarsely.
				Assert.Equal("Archive" + inTree, main.TreeListDB.GetDisplayText(main.TreeListDB.FocusedNode, main.TreeListDB.Columns[0]));
			});
		}
	}
}
