// Test harness: starts stubs/SqlServer on a fresh folder for each test class, runs each test's
// UI code on an STA thread with a message pump, and answers the message boxes the forms show.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SQLSrvGUI.Tests
{
	public class StubServer : IDisposable
	{
		/// <summary>14331, or SQLSTUB_PORT where several test runs share the machine.</summary>
		public static readonly int Port = int.Parse(Environment.GetEnvironmentVariable("SQLSTUB_PORT") ?? "14331");
		public readonly string DataDir;
		private readonly Process process;

		public static string Root
		{
			get
			{
				string dir = AppDomain.CurrentDomain.BaseDirectory;
				while (!Directory.Exists(Path.Combine(dir, "stubs")))
					dir = Path.GetDirectoryName(dir.TrimEnd('/'));
				return dir;
			}
		}

		public StubServer()
		{
			// Pooled connections to an earlier class's server must not be reused.
			System.Data.SqlClient.SqlConnection.ClearAllPools();
			DataDir = Path.Combine(Path.GetTempPath(), "sqlstub-" + Guid.NewGuid().ToString("N"));
			string dll = Directory.GetFiles(Path.Combine(Root, "stubs", "SqlServer", "bin"), "SqlServerStub.dll", SearchOption.AllDirectories).First();
			process = Process.Start(new ProcessStartInfo("dotnet", string.Format("\"{0}\" --port {1} --data \"{2}\"", dll, Port, DataDir))
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			});
			process.OutputDataReceived += delegate { };
			process.ErrorDataReceived += delegate { };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			for (int i = 0; ; i++)
			{
				try
				{
					using (TcpClient c = new TcpClient("127.0.0.1", Port))
						break;
				}
				catch (SocketException)
				{
					if (i > 300 || process.HasExited)
						throw new Exception("stubs/SqlServer did not start");
					Thread.Sleep(100);
				}
			}
			// FormMain reads the instance from the config file: point it at this port (Mono's field).
			ConnectionStringSettings cs = ConfigurationManager.ConnectionStrings[0];
			typeof(ConfigurationElement).GetField("readOnly", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(cs, false);
			cs.ConnectionString = Regex.Replace(cs.ConnectionString, @",\d+;", "," + Port + ";");
		}

		/// <summary>A drive letter's folder on the stand-in's disks.</summary>
		public string HostPath(string windowsPath)
		{
			return Path.Combine(DataDir, windowsPath.Substring(0, 1).ToUpper(), windowsPath.Substring(3).Replace('\\', '/'));
		}

		public void Dispose()
		{
			try { process.Kill(); process.WaitForExit(5000); } catch (Exception) { }
			try { Directory.Delete(DataDir, true); } catch (Exception) { }
		}
	}

	/// <summary>
	/// Runs UI code on an STA thread. Message boxes are recorded in Messages and answered by
	/// Answer; any other modal form is handed to OnDialog.
	/// </summary>
	public static class Ui
	{
		public static List<string> Messages = new List<string>();
		public static Func<string, DialogResult> Answer;
		public static Action<Form> OnDialog;

		public static void Run(Action body)
		{
			Exception error = null;
			Messages = new List<string>();
			Answer = null;
			OnDialog = null;
			Thread t = new Thread(delegate()
			{
				// An exception that escapes an event handler fails the test.
				Application.ThreadException += (s, e) => { if (error == null) error = e.Exception; };
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
				HashSet<Form> seen = new HashSet<Form>();
				timer.Tick += delegate
				{
					foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
					{
						if (f.GetType().Name == "MessageBoxForm")
						{
							FieldInfo fi = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
							string text = fi == null ? f.Text : (string)fi.GetValue(f);
							Messages.Add(text);
							f.DialogResult = Answer == null ? DialogResult.OK : Answer(text);
						}
						else if (f.Modal && OnDialog != null && seen.Add(f))
						{
							OnDialog(f);
						}
					}
				};
				timer.Start();
				try
				{
					body();
				}
				catch (Exception e)
				{
					if (error == null)
						error = e;
				}
				timer.Stop();
				foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
					f.Dispose();
			});
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
			if (!t.Join(120000))
				throw new TimeoutException("UI test did not finish");
			if (error != null)
				throw new Exception(error.Message, error);
		}

		/// <summary>Starts FormMain against the stand-in and focuses one database (or the instance).</summary>
		public static FormMain StartMain(string db)
		{
			FormMain main = new FormMain();
			main.Show();
			WaitFor(() => ((ServerInfo)main.TreeListDB.Nodes[0].Tag).Status != ServerInfo.InstanceStatus.UNKNOWN);
			if (db != null)
				main.TreeListDB.FocusedNode = main.TreeListDB.Nodes[0].Nodes.Cast<TreeListNode>().First(n => (string)n.GetValue(0) == db);
			return main;
		}

		/// <summary>Pumps messages until cond holds.</summary>
		public static void WaitFor(Func<bool> cond, int ms = 60000)
		{
			Stopwatch sw = Stopwatch.StartNew();
			while (!cond())
			{
				if (sw.ElapsedMilliseconds > ms)
					throw new TimeoutException("condition not met");
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		public static T Get<T>(object o, string field)
		{
			Type t = o.GetType();
			while (t != null)
			{
				FieldInfo fi = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (fi != null)
					return (T)fi.GetValue(o);
				t = t.BaseType;
			}
			throw new MissingFieldException(o.GetType().Name, field);
		}

		public static object Call(object o, string method, params object[] args)
		{
			Type t = o.GetType();
			while (t != null)
			{
				MethodInfo mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
					.FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
				if (mi != null)
				{
					try { return mi.Invoke(mi.IsStatic ? null : o, args); }
					catch (TargetInvocationException e) { throw e.InnerException; }
				}
				t = t.BaseType;
			}
			throw new MissingMethodException(o.GetType().Name, method);
		}

		/// <summary>Clicks a button through its Click handler as a user would.</summary>
		public static void Click(object form, string button)
		{
			Get<Button>(form, button).PerformClick();
			Application.DoEvents();
		}
	}
}
