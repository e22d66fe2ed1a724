using System.Data;
using System.Linq;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

namespace SQLSrvGUI.Tests
{
	public class MainWindowTests : IClassFixture<StubServer>
	{
		[Fact]
		public void ListsTheInstanceWithItsDatabasesAndStatus()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain(null);
				TreeListNode server = main.TreeListDB.Nodes[0];
				ServerInfo si = (ServerInfo)server.Tag;
				Assert.Equal(@"VTHOST\SQL2005", server.GetValue(0));
				Assert.Equal(ServerInfo.InstanceStatus.UNAUTHORIZED, si.Status);
				string[] dbs = server.Nodes.Cast<TreeListNode>().Select(n => (string)n.GetValue(0)).ToArray();
				Assert.Contains("master", dbs);
				Assert.Contains("Sales", dbs);
				Assert.Equal(si.TableDBInfo.Rows.Count, dbs.Length);
			});
		}
	}
}
