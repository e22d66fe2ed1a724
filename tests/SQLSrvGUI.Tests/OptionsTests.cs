/*
 * Covers the options dialog and the mail test: which instances FormOptions lists, how Apply and OK
 * check and store the mail settings, and that the read template returns what the write template
 * stored. WriteArgs and WriteOptions let other tests store settings through the dialog's own write
 * template, run by ExecNoQueryWithCmdshell. SmtpSink listens on a background thread and keeps a
 * log, which the mail test reads after Ui.Run has returned.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

namespace SQLSrvGUI.Tests
{
	public class OptionsTests : IClassFixture<StubServer>
	{
		/// <summary>The 16 arguments FormOptions.buttonApply_Click gives the write template, in its order.</summary>
		internal static object[] WriteArgs(string instance, string smtp, int port)
		{
			// The template takes these values by position through string.Format: index 0 is the
			// instance, 11 the port, 12 the sender, 14 the encrypted password and 15 the last
			// switch, and 3m * 24 stores 72. The backup path holds a single quote, so a round trip
			// also covers the quote doubling in WriteOptions.
			return new object[] {
				instance, @"D:\Bak'up", "<DATABASE>_<DATETIME>.vbf", @"C:\Logs\SQL2005",
				1, 3m * 24, 0, 1, 36m, 1,
				smtp, (decimal)port, "backup@vthost.local", "mailer", new Encrypt().EncryptString("s3cret"), "off" };
		}

		internal static void WriteOptions(DataAccessTierClass datc, object[] args)
		{
			// A FormOptions over an empty TreeList is created only to read the template text from
			// textBoxRegWrite.
			using (FormOptions fo = new FormOptions(new TreeList()))
			{
				// Starting at 1 leaves the instance name at index 0 as it is; every other string
				// has its quotes doubled in the caller's array, so D:\Bak'up becomes D:\Bak''up.
				for (int i = 1; i < args.Length; i++)
					if (args[i] is string)
						args[i] = ((string)args[i]).Replace("'", "''");
				datc.ExecNoQueryWithCmdshell(string.Format(Ui.Get<TextBox>(fo, "textBoxRegWrite").Text, args));
			}
		}

		[Fact]
		public void OptionsLeaveTheNotActivatedInstanceOut()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain(null);
				FormOptions shown = null;
				// Every dialog the menu opens is recorded and closed at once, so the test can go
				// on.
				Ui.OnDialog = f => { shown = f as FormOptions; f.Close(); };
				Ui.Call(main, "menuOptions_Click", null, EventArgs.Empty);
				Assert.NotNull(shown);
				// The only instance is reached but not activated, so it is left out, and the
				// settings tabs stay disabled without any message.
				Assert.Empty(Ui.Get<ComboBox>(shown, "comboBoxServer").Items);
				Assert.False(Ui.Get<TabControl>(shown, "tabControl1").Enabled);
				Assert.Empty(Ui.Messages);
			});
		}

		[Fact]
		public void InstancesWithoutAConnectionAreListedAndTheirReadFailureShown()
		{
			Ui.Run(delegate
			{
				TreeList tree = new TreeList();
				tree.Columns.Add();
				string cs = ConfigurationManager.ConnectionStrings[0].ConnectionString;
				// Two instances reach the server and the third points at a closed port, so it ends
				// STOPPED.
				ServerInfo[] infos = { new ServerInfo(cs), new ServerInfo(cs), new ServerInfo(MainWindowTests.ClosedPort(cs)) };
				foreach (ServerInfo si in infos)
					si.Refresh();
				// A reader left open makes every check of the second one fail after its login.
				using (infos[1].Datc.ExecReader("select 1"))
					infos[1].Refresh();
				// Each node shows its status name, which is the text the combo box is expected to
				// list; the UNAUTHORIZED first instance is left out.
				foreach (ServerInfo si in infos)
					tree.AppendNode(new object[] { si.Status.ToString() }, null).Tag = si;
				// The focused FAILED instance is listed first and selected; reading its settings
				// fails, so exactly one read-failure message is shown and the tabs stay disabled.
				tree.FocusedNode = tree.Nodes[1];
				using (FormOptions fo = new FormOptions(tree))
				{
					ComboBox servers = Ui.Get<ComboBox>(fo, "comboBoxServer");
					Assert.Equal(new object[] { "FAILED", "STOPPED" }, servers.Items.Cast<object>().ToArray());
					Assert.Equal(0, servers.SelectedIndex);
					Assert.False(Ui.Get<TabControl>(fo, "tabControl1").Enabled);
					Assert.StartsWith("读取配置信息失败", Assert.Single(Ui.Messages));
				}
			});
		}

		/// <summary>buttonApply_Click's address checks, run behind the licence check with a reachable instance put in the list.</summary>
		[Theory]
		[InlineData("smtp at vthost.com", "backup@vthost.com", "textBoxSmtp", "网络地址格式错误")]
		[InlineData("smtp.vthost.com", "backup at vthost.com", "textBoxFrom", "邮件地址格式错误")]
		[InlineData("smtp.vthost.com", "backup@vthost.com", null, null)]
		public void ApplyChecksTheMailAddressesBeforeStoring(string smtp, string from, string field, string error)
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain(null);
				ServerInfo si = (ServerInfo)main.TreeListDB.Nodes[0].Tag;
				using (FormOptions fo = new FormOptions(main.TreeListDB))
				{
					ComboBox servers = Ui.Get<ComboBox>(fo, "comboBoxServer");
					// The dialog leaves the not-activated instance out, so its ServerInfo is added
					// to the private servers list and its name to the combo box by hand, and
					// selecting index 0 loads its settings.
					Ui.Get<System.Collections.ArrayList>(fo, "servers").Add(si);
					servers.Items.Add(si.Name);
					servers.SelectedIndex = 0;
					// Reads column 11, the sender address, through the dialog's read template; a
					// missing row or a NULL gives an empty string.
					Func<string> stored = delegate
					{
						using (SqlDataReader r = si.Datc.ExecReader(string.Format(Ui.Get<TextBox>(fo, "textBoxRegRead").Text, si.Datc.InstanceName)))
							return r.Read() && !r.IsDBNull(11) ? r.GetString(11) : "";
					};
					string before = stored();
					Ui.Get<TextBox>(fo, "textBoxSmtp").Text = smtp;
					Ui.Get<TextBox>(fo, "textBoxFrom").Text = from;
					Ui.Call(fo, "buttonApply_Click", null, EventArgs.Empty);
					// When a case names no field, both sides are empty, and only the storing check
					// below counts.
					Assert.Equal(error ?? "", field == null ? "" : Ui.Get<ErrorProvider>(fo, "errorProvider").GetError(Ui.Get<TextBox>(fo, field)));
					// A rejected address leaves the stored sender as it was before Apply; an
					// accepted one stores the new sender.
					Assert.Equal(error == null ? from : before, stored());
					// OK saves like Apply; it closes only when nothing is left unsaved.
					fo.Show();
					Ui.Click(fo, "buttonOK");
					Assert.Equal(error != null, fo.Visible);
				}
			});
		}

		[Fact]
		public void ReadTemplateReturnsTheFifteenValuesTheWriteTemplateStored()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain(null);
				DataAccessTierClass datc = ((ServerInfo)main.TreeListDB.Nodes[0].Tag).Datc;
				object[] args = WriteArgs(datc.InstanceName, "smtp.example.com", 2525);
				// The last value is switched to "on" so the read-back differs from WriteArgs'
				// default "off".
				args[15] = "on";
				// WriteOptions doubles quotes in the array it is given, so it gets a copy and args
				// keeps the raw values.
				WriteOptions(datc, (object[])args.Clone());
				using (FormOptions fo = new FormOptions(new TreeList()))
				using (SqlDataReader r = datc.ExecReader(string.Format(Ui.Get<TextBox>(fo, "textBoxRegRead").Text, datc.InstanceName)))
				{
					Assert.True(r.Read());
					// The write takes 16 values but the read returns 15, because the instance name
					// goes into the read template as its argument and is not read back as a
					// column.
					Assert.Equal(15, r.FieldCount);
					// Read back with the same getters as comboBoxServer_SelectedIndexChanged.
					object[] read = {
						r.GetString(0), r.GetString(1), r.GetString(2),
						r.GetInt32(3), r.GetInt32(4), r.GetInt32(5), r.GetInt32(6), r.GetInt32(7), r.GetInt32(8),
						r.GetString(9), r.GetInt32(10), r.GetString(11), r.GetString(12),
						new Encrypt().DecryptString(r.GetString(13)), r.GetString(14) };
					// The decimals written (72, 36, 2525) come back as Int32, and the path comes
					// back with a single quote, so the doubling was only for the SQL literal.
					object[] expected = {
						@"D:\Bak'up", "<DATABASE>_<DATETIME>.vbf", @"C:\Logs\SQL2005",
						1, 72, 0, 1, 36, 1, "smtp.example.com", 2525, "backup@vthost.local", "mailer", "s3cret", "on" };
					Assert.Equal(expected, read);
				}
				// xp_cmdshell is switched off again after the write.
				Assert.Throws<SqlException>(() => datc.ExecNoQuery("exec master..xp_cmdshell 'set OS'"));
			});
		}

		[Theory]
		[InlineData(true, "测试邮件已发送到 ops@example.com")]
		[InlineData(false, "发送测试邮件失败: No SMTP settings")]
		public void SendMailTestSendsThroughTheStoredSettingsOrShowsTheError(bool configured, string message)
		{
			using (SmtpSink sink = new SmtpSink())
			{
				Ui.Run(delegate
				{
					FormMain main = Ui.StartMain(null);
					DataAccessTierClass datc = ((ServerInfo)main.TreeListDB.Nodes[0].Tag).Datc;
					// An empty SMTP host is the unconfigured case, which must fail with a message
					// and send nothing to the sink.
					WriteOptions(datc, WriteArgs(datc.InstanceName, configured ? "127.0.0.1" : "", sink.Port));
					FormSendMailTest f = new FormSendMailTest(datc);
					f.Show();
					Ui.Get<TextBox>(f, "textBoxTo").Text = "ops@example.com";
					Ui.Click(f, "buttonSend");
					// The result message may appear after the click returns, so the test waits
					// until one is there before checking it.
					Ui.WaitFor(() => Ui.Messages.Count > 0);
					Assert.StartsWith(message, Ui.Messages[0]);
				});
				// The sink's log is read only after Ui.Run has returned.
				if (configured)
				{
					Assert.Contains("RCPT TO:<ops@example.com>", sink.Log);
					Assert.Contains("Subject: SQL Backup test mail from VTHOST\\SQL2005", sink.Log);
				}
				else
					Assert.Empty(sink.Log);
			}
		}

		/// <summary>A mail sink on 127.0.0.1: answers SMTP and keeps what it was sent.</summary>
		internal sealed class SmtpSink : IDisposable
		{
			/// <summary>
			/// Port 0 lets the OS choose a free port, which is read back into Port once the
			/// listener has started.
			/// </summary>
			private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			/// <summary>
			/// Every line any client sends is kept here; both the serving thread and Log lock it.
			/// </summary>
			private readonly List<string> lines = new List<string>();
			public readonly int Port;

			public SmtpSink()
			{
				listener.Start();
				Port = ((IPEndPoint)listener.LocalEndpoint).Port;
				// Being a background thread, a sink still blocked in AcceptTcpClient does not keep
				// the test process alive.
				new Thread(Serve) { IsBackground = true }.Start();
			}

			public string Log
			{
				get { lock (lines) return string.Join("\n", lines); }
			}

			private void Serve()
			{
				// Dispose stops the listener, which makes AcceptTcpClient throw, and the empty
				// catch then ends the thread quietly, as it does on any client error.
				try
				{
					// Clients are served one at a time: each connection gets a 220 greeting, then
					// one reply per command line until the client closes or sends QUIT.
					while (true)
						using (TcpClient c = listener.AcceptTcpClient())
						using (NetworkStream ns = c.GetStream())
						using (StreamReader rd = new StreamReader(ns))
						using (StreamWriter wr = new StreamWriter(ns) { NewLine = "\r\n", AutoFlush = true })
						{
							wr.WriteLine("220 sink ready");
							bool data = false;
							string line;
							while ((line = rd.ReadLine()) != null)
							{
								lock (lines) lines.Add(line);
								// Inside a message body nothing is answered until a lone dot line,
								// which ends the body with 250.
								if (data)
								{
									if (line == ".") { data = false; wr.WriteLine("250 queued"); }
									continue;
								}
								// Only the first word decides the reply: DATA opens the body with
								// 354, QUIT answers 221 and ends this connection, and anything
								// else gets 250.
								string verb = line.Split(' ')[0].ToUpperInvariant();
								if (verb == "DATA") { data = true; wr.WriteLine("354 go on"); }
								else if (verb == "QUIT") { wr.WriteLine("221 bye"); break; }
								else wr.WriteLine("250 ok");
							}
						}
				}
				catch (Exception)
				{
				}
			}

			public void Dispose()
			{
				listener.Stop();
			}
		}
	}
}
