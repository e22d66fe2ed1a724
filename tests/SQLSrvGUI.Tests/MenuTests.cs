using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace SQLSrvGUI.Tests
{
	public class MenuTests : IClassFixture<StubServer>
	{
		[Theory]
		[InlineData("menuBackup", typeof(FormBackup))]
		[InlineData("menuRestore", typeof(FormRecovery))]
		[InlineData("menuOptions", typeof(FormOptions))]
		public void EachMenuItemOpensItsForm(string item, System.Type form)
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				List<Form> opened = new List<Form>();
				Ui.OnDialog = delegate(Form f) { opened.Add(f); f.Close(); };
				Ui.Get<ToolStripMenuItem>(main, item).PerformClick();
				Assert.IsType(form, Assert.Single(opened));
				Assert.Empty(Ui.Messages);
			});
		}

		[Fact]
		public void PropertiesOpensOnceAndFollowsTheFocusedNode()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				Ui.Get<ToolStripMenuItem>(main, "menuProperties").PerformClick();
				FormProperties props = main.PropertiesForm;
				Assert.Equal("数据库属性", props.Text);
				main.TreeListDB.FocusedNode = main.TreeListDB.Nodes[0];
				Assert.Equal("SQL Server 属性", props.Text);
				props.Close();
				Assert.Null(main.PropertiesForm);
				Ui.Get<ToolStripMenuItem>(main, "menuProperties").PerformClick();
				Assert.NotSame(props, main.PropertiesForm);
			});
		}
	}
}
