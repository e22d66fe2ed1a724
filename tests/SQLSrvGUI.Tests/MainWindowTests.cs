/*
 * Drives the main window and ServerInfo against the class's StubServer fixture. The UI tests run
 * inside Ui.Run and open FormMain through Ui.StartMain, then read the tree's server node, its
 * database children and their display text, and the properties window after a backup job. The
 * theory builds ServerInfo directly from the first configured connection string. It checks how
 * Refresh turns a closed port, a rejected login or a successful login into InstanceStatus and into
 * the data it fills.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

namespace SQLSrvGUI.Tests
{
	/// <summary>
	/// Each test class has its own stand-in on the same port: connections to an earlier one, left
	/// open by forms of earlier tests, must not come back from the pool.
	/// </summary>
	public class MainWindowTests : IClassFixture<StubServer>
	{
		/// <summary>The connection string with its port changed to one where nothing listens.</summary>
		internal static string ClosedPort(string cs)
		{
			// Binding to port 0 lets the OS pick a free loopback port, and the listener is stopped
			// at once so nothing answers there afterwards.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			// Rewrites every comma-digits-semicolon run, so a source such as "host,1433;" becomes
			// "host,<port>;"; a string without that pattern comes back unchanged.
			return Regex.Replace(cs, @",\d+;", "," + port + ";");
		}

		[Fact]
		public void ListsTheInstanceWithItsDatabasesAndStatus()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain(null);
				TreeListNode server = main.TreeListDB.Nodes[0];
				ServerInfo si = (ServerInfo)server.Tag;
				Assert.Equal(@"VTHOST\SQL2005", server.GetValue(0));
				// The server node carries its ServerInfo in Tag, and a reached instance without
				// activation is UNAUTHORIZED, which the tree marks after the name.
				Assert.Equal(ServerInfo.InstanceStatus.UNAUTHORIZED, si.Status);
				Assert.Equal(@"VTHOST\SQL2005 (未激活)", main.TreeListDB.GetDisplayText(server, main.TreeListDB.Columns[0]));
				string[] dbs = server.Nodes.Cast<TreeListNode>().Select(n => (string)n.GetValue(0)).ToArray();
				Assert.Contains("master", dbs);
				Assert.Contains("Sales", dbs);
				// The child count must equal TableDBInfo's row count, so every database row gets
				// exactly one node.
				Assert.Equal(si.TableDBInfo.Rows.Count, dbs.Length);
			});
		}

		[Fact]
		public void AfterAJobTheTreeAndPropertiesShowTheNewState()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Inventory");
				Ui.Call(main, "menuProperties_Click", null, EventArgs.Empty);
				// Before any job the last full backup item is an empty string, not null.
				Assert.Equal("", PropertiesTests.Value(main.PropertiesForm, "上次完全备份"));
				FormActivity fa = BackupTests.Finish(main, BackupTests.WizardToSummary(main, null));
				Assert.Equal("作业成功完成。", Ui.Get<Label>(fa, "lblResult").Text);
				Assert.Equal("Inventory", main.TreeListDB.FocusedNode.GetValue(0));
				// The expected text comes from the refreshed database row, so the window must show
				// the date the job wrote rather than a fixed one.
				DateTime last = (DateTime)((ServerInfo)main.TreeListDB.Nodes[0].Tag).TableDBInfo.Rows.Find("Inventory")["LastFullBackup"];
				Assert.Equal(last.ToString("G"), PropertiesTests.Value(main.PropertiesForm, "上次完全备份"));
			});
		}

		[Theory]
		[InlineData("closed port", ServerInfo.InstanceStatus.STOPPED)]
		[InlineData("wrong password", ServerInfo.InstanceStatus.FAILED)]
		[InlineData("as configured", ServerInfo.InstanceStatus.UNAUTHORIZED)]
		public void ServerInfoStatusFollowsWhatTheServerAnswers(string connection, ServerInfo.InstanceStatus status)
		{
			string cs = ConfigurationManager.ConnectionStrings[0].ConnectionString;
			// Only the first two cases alter the connection; "as configured" uses it as it is.
			if (connection == "closed port")
				cs = ClosedPort(cs);
			else if (connection == "wrong password")
				cs = cs.Replace("Password=Passw0rd", "Password=wrong");
			ServerInfo si = new ServerInfo(cs);
			si.Refresh();
			Assert.Equal(status, si.Status);
			// Only a successful login (UNAUTHORIZED) leaves a data-access object and fills the
			// version, agent status, seven databases and registration columns; STOPPED and FAILED
			// leave them null or empty.
			bool reached = status == ServerInfo.InstanceStatus.UNAUTHORIZED;
			Assert.Equal(reached, si.Datc != null);
			Assert.Equal(reached ? 7 : 0, si.TableDBInfo.Rows.Count);
			Assert.Equal(reached ? "9.00.5000.00" : null, si.Version);
			Assert.Equal(reached ? "Running." : null, si.AgentStatus);
			// The registration columns FormProperties and the expiry check read; no row: not activated.
			Assert.Equal(reached ? new[] { "type", "SN", "expire" } : new string[0],
				si.TableRegInfo.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
			Assert.Empty(si.TableRegInfo.Rows);
		}
	}
}
