/*
 * Clicks the backup and restore menu items on a main window focused on Sales, and checks that each
 * opens exactly one dialog of the expected form type and shows no message.
 */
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
	}
}
