/*
 * Builds one ServerInfo per connection string in the application config and shows them as a
 * two-level tree of instances and databases. It also launches backup and restore jobs. StartJob
 * opens a FormActivity and runs RunJob asynchronously through the delegate's BeginInvoke. RunJob
 * holds the DataAccessTierClass lock for the whole job and relays server messages to the window.
 * When the job ends, JobEnd refreshes that instance on the UI thread and rebuilds the tree. It
 * then either hands the IAsyncResult to the caller's callback or calls EndInvoke itself.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace SQLSrvGUI
{
	/// <summary>
	/// 主窗口：配置文件中的 SQL Server 实例（第 0 层）及其数据库（第 1 层）
	/// </summary>
	public class FormMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// 运行一个作业的命令，全部成功时返回 true
		/// </summary>
		public delegate bool StartJobDelegate(DataAccessTierClass datc, string[] cmds, string[] descs, FormActivity fa);

		public DevExpress.XtraTreeList.TreeList TreeListDB;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnName;
		private System.Windows.Forms.MenuStrip menuStrip;
		private System.Windows.Forms.ToolStripMenuItem menuFile;
		private System.Windows.Forms.ToolStripMenuItem menuBackup;
		private System.Windows.Forms.ToolStripMenuItem menuRestore;
		private System.Windows.Forms.ToolStripMenuItem menuOptions;
		private System.Windows.Forms.ToolStripMenuItem menuProperties;

		/// <summary>
		/// 属性窗口，关闭时由其自己清空
		/// </summary>
		public FormProperties PropertiesForm;
		/// <summary>
		/// 最近一个作业的窗口
		/// </summary>
		public FormActivity LastActivityForm;

		/// <summary>
		/// 配置文件中的实例，与树的第 0 层节点一一对应
		/// </summary>
		private ArrayList servers = new ArrayList();

		public FormMain()
		{
			InitializeComponent();
			foreach (ConnectionStringSettings cs in ConfigurationManager.ConnectionStrings)
			{
				ServerInfo si = new ServerInfo(cs.ConnectionString);
				si.Name = cs.Name;
				servers.Add(si);
			}
			// This runs before any Refresh, so each instance shows whatever its ServerInfo holds
			// before the first check.
			LoadTree();
		}

		private void InitializeComponent()
		{
			this.TreeListDB = new DevExpress.XtraTreeList.TreeList();
			this.treeListColumnName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.menuStrip = new System.Windows.Forms.MenuStrip();
			this.menuFile = new System.Windows.Forms.ToolStripMenuItem();
			this.menuBackup = new System.Windows.Forms.ToolStripMenuItem();
			this.menuRestore = new System.Windows.Forms.ToolStripMenuItem();
			this.menuOptions = new System.Windows.Forms.ToolStripMenuItem();
			this.menuProperties = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.TreeListDB)).BeginInit();
			this.menuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// TreeListDB
			// 
			this.TreeListDB.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
				this.treeListColumnName});
			this.TreeListDB.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TreeListDB.Name = "TreeListDB";
			this.TreeListDB.TabIndex = 0;
			this.TreeListDB.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.TreeListDB_FocusedNodeChanged);
			this.TreeListDB.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(this.TreeListDB_CustomDrawNodeCell);
			// 
			// treeListColumnName
			// 
			this.treeListColumnName.Caption = "SQL Server";
			this.treeListColumnName.FieldName = "Name";
			this.treeListColumnName.Name = "treeListColumnName";
			this.treeListColumnName.VisibleIndex = 0;
			// 
			// menuStrip
			// 
			this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.menuFile});
			this.menuStrip.Name = "menuStrip";
			// 
			// menuFile
			// 
			this.menuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.menuBackup,
				this.menuRestore,
				this.menuOptions,
				this.menuProperties});
			this.menuFile.Name = "menuFile";
			this.menuFile.Text = "操作(&A)";
			// 
			// menuBackup
			// 
			this.menuBackup.Name = "menuBackup";
			this.menuBackup.Text = "备份(&B)...";
			this.menuBackup.Click += new System.EventHandler(this.menuBackup_Click);
			// 
			// menuRestore
			// 
			this.menuRestore.Name = "menuRestore";
			this.menuRestore.Text = "还原(&R)...";
			this.menuRestore.Click += new System.EventHandler(this.menuRestore_Click);
			// 
			// menuOptions
			// 
			this.menuOptions.Name = "menuOptions";
			this.menuOptions.Text = "选项(&O)...";
			this.menuOptions.Click += new System.EventHandler(this.menuOptions_Click);
			// 
			// menuProperties
			// 
			this.menuProperties.Name = "menuProperties";
			this.menuProperties.Text = "属性(&P)";
			this.menuProperties.Click += new System.EventHandler(this.menuProperties_Click);
			// 
			// FormMain
			// 
			this.ClientSize = new System.Drawing.Size(480, 400);
			this.Controls.Add(this.TreeListDB);
			this.Controls.Add(this.menuStrip);
			this.MainMenuStrip = this.menuStrip;
			this.Name = "FormMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SQL Server 备份与还原";
			this.Shown += new System.EventHandler(this.FormMain_Shown);
			((System.ComponentModel.ISupportInitialize)(this.TreeListDB)).EndInit();
			this.menuStrip.ResumeLayout(false);
			this.menuStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void FormMain_Shown(object sender, System.EventArgs e)
		{
			// Refresh runs on the UI thread one instance at a time, so the window does not respond
			// until every instance has been checked.
			Cursor = Cursors.WaitCursor;
			foreach (ServerInfo si in servers)
				si.Refresh();
			Cursor = Cursors.Default;
			LoadTree();
		}

		/// <summary>
		/// 按各实例的信息重建树，保持焦点所在的节点
		/// </summary>
		private void LoadTree()
		{
			string focusedServer = null, focusedDB = null;
			TreeListNode focused = TreeListDB.FocusedNode;
			if (focused != null)
			{
				// Focus is remembered by name because ClearNodes destroys every node. For example,
				// with database "Sales" focused under "Main", the rebuilt node with those names is
				// focused again; if it is gone, focus is not set.
				focusedServer = (string)(focused.Level == 0 ? focused : focused.ParentNode).GetValue(0);
				focusedDB = focused.Level == 0 ? null : (string)focused.GetValue(0);
			}
			TreeListNode newFocus = null;

			TreeListDB.BeginUnboundLoad();
			TreeListDB.ClearNodes();
			foreach (ServerInfo si in servers)
			{
				TreeListNode serverNode = TreeListDB.AppendNode(new object[] { si.Name }, null);
				// Database nodes carry no Tag and reach the ServerInfo through ParentNode.
				serverNode.Tag = si;
				if (si.Name == focusedServer)
					newFocus = serverNode;
				foreach (DataRow row in si.TableDBInfo.Rows)
				{
					TreeListNode dbNode = TreeListDB.AppendNode(new object[] { row["DatabaseName"] }, serverNode);
					if (si.Name == focusedServer && (string)row["DatabaseName"] == focusedDB)
						newFocus = dbNode;
				}
			}
			TreeListDB.EndUnboundLoad();
			TreeListDB.ExpandAll();
			if (newFocus != null)
				TreeListDB.FocusedNode = newFocus;
			// The rebuild may have moved focus, so the properties window is redrawn from the new
			// node.
			if (PropertiesForm != null)
				PropertiesForm.UpdateDetail();
		}

		/// <summary>
		/// 重新读取一个实例的信息并重建它的数据库节点
		/// </summary>
		public void UpdateDBInfo(DataAccessTierClass datc)
		{
			if (InvokeRequired)
			{
				// Invoke waits for the UI thread, so the caller returns only after the tree is
				// rebuilt, and exceptions from Refresh are raised in the caller.
				Invoke(new Action<DataAccessTierClass>(UpdateDBInfo), datc);
				return;
			}
			foreach (ServerInfo si in servers)
			{
				// Instances are matched by reference to their DataAccessTierClass object, not by
				// name.
				if (si.Datc == datc)
					si.Refresh();
			}
			LoadTree();
		}

		/// <summary>
		/// 立即运行备份命令
		/// </summary>
		public void BackupDatabases(DataAccessTierClass datc, string cmd)
		{
			BackupDatabases(datc, cmd, null);
		}

		/// <summary>
		/// 立即运行备份命令，结束后调用 callback，由它调用 EndInvoke
		/// </summary>
		public void BackupDatabases(DataAccessTierClass datc, string cmd, AsyncCallback callback)
		{
			StartJob("备份数据库 - " + datc.ServerName, datc, new string[] { cmd }, new string[] { "备份数据库" }, callback);
		}

		/// <summary>
		/// 依次运行还原命令，descs 是每条命令的说明
		/// </summary>
		public void RestoreDatabase(DataAccessTierClass datc, string[] cmds, string[] descs)
		{
			StartJob("还原数据库 - " + datc.ServerName, datc, cmds, descs, null);
		}

		private void StartJob(string title, DataAccessTierClass datc, string[] cmds, string[] descs, AsyncCallback callback)
		{
			FormActivity fa = new FormActivity(title);
			fa.Show();
			LastActivityForm = fa;
			StartJobDelegate job = new StartJobDelegate(RunJob);
			// JobEnd runs as the async callback on the worker thread after RunJob returns. The
			// state array carries datc and the caller's callback to it.
			job.BeginInvoke(datc, cmds, descs, fa, new AsyncCallback(JobEnd), new object[] { datc, callback });
		}

		/// <summary>
		/// 在工作线程上运行作业的命令，服务器消息通过连接的 InfoMessage 事件显示
		/// </summary>
		private bool RunJob(DataAccessTierClass datc, string[] cmds, string[] descs, FormActivity fa)
		{
			bool success = true;
			// AddLine marshals to the UI thread, so this handler can safely run on whatever thread
			// raises InfoMessage.
			SqlInfoMessageEventHandler handler = delegate(object sender, SqlInfoMessageEventArgs e)
			{
				foreach (SqlError err in e.Errors)
					fa.AddLine(err.Message);
			};
			// Holding the lock across the loop keeps other users of this object off the connection
			// until every command has finished.
			lock (datc)
			{
				datc.Connection.InfoMessage += handler;
				try
				{
					for (int i = 0; i < cmds.Length; i++)
					{
						// When descs is null or short, the command text is shown instead. With 3
						// commands and 2 descriptions, the third line shows cmds[2].
						fa.AddLine(descs != null && i < descs.Length ? descs[i] : cmds[i]);
						// 用 ExecReader 读完结果，服务器消息才能随执行逐条到达
						using (SqlDataReader reader = datc.ExecReader(cmds[i]))
						{
							// Only result sets are advanced; rows are never read. An error from a
							// later statement in the batch surfaces here as SqlException.
							while (reader.NextResult())
							{
							}
						}
					}
				}
				catch (SqlException e)
				{
					foreach (SqlError err in e.Errors)
						fa.AddLine("错误：" + err.Message);
					success = false;
				}
				catch (Exception e)
				{
					fa.AddLine("错误：" + e.Message);
					success = false;
				}
				finally
				{
					// Removed in finally so that later jobs on the same connection do not write
					// into this window.
					datc.Connection.InfoMessage -= handler;
				}
			}
			fa.Finish(success);
			return success;
		}

		/// <summary>
		/// 作业结束：刷新该实例，再交给调用者的回调；没有回调时在这里结束调用
		/// </summary>
		private void JobEnd(IAsyncResult ar)
		{
			object[] state = (object[])ar.AsyncState;
			try
			{
				// Refresh failures are swallowed so that the callback or EndInvoke below is still
				// reached.
				UpdateDBInfo((DataAccessTierClass)state[0]);
			}
			catch (Exception)
			{
			}
			AsyncCallback callback = (AsyncCallback)state[1];
			if (callback != null)
				callback(ar);
			else
				((StartJobDelegate)((AsyncResult)ar).AsyncDelegate).EndInvoke(ar);
		}

		private void TreeListDB_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
		{
			if (PropertiesForm != null)
				PropertiesForm.UpdateDetail();
		}

		/// <summary>
		/// 实例节点后显示其状态，数据库节点后显示非在线的状态
		/// </summary>
		private void TreeListDB_CustomDrawNodeCell(object sender, DevExpress.XtraTreeList.CustomDrawNodeCellEventArgs e)
		{
			string state = null;
			if (e.Node.Level == 0)
			{
				// Any status not listed leaves state null, so the name is drawn unchanged.
				switch (((ServerInfo)e.Node.Tag).Status)
				{
					case ServerInfo.InstanceStatus.UNKNOWN: state = "未检查"; break;
					case ServerInfo.InstanceStatus.STOPPED: state = "无法连接"; break;
					case ServerInfo.InstanceStatus.FAILED: state = "连接失败"; break;
					case ServerInfo.InstanceStatus.NOTINSTALLED: state = "未安装组件"; break;
					case ServerInfo.InstanceStatus.UNAUTHORIZED: state = "未激活"; break;
					case ServerInfo.InstanceStatus.EXPIRED: state = "已过期"; break;
				}
			}
			else
			{
				// Rows.Find searches the table's primary key, so TableDBInfo needs one on the
				// database name.
				DataRow row = ((ServerInfo)e.Node.ParentNode.Tag).TableDBInfo.Rows.Find(e.Node[0]);
				if (row != null)
					state = ((int)row["IsReadOnly"] == 1 || (int)row["IsInStandby"] == 1) ? "只读/备用" :
						(int)row["IsRestoring"] == 1 ? "还原中" : (int)row["IsOnline"] == 1 ? null : "离线";
			}
			if (state != null)
				e.CellText = e.CellText + " (" + state + ")";
		}

		private void menuBackup_Click(object sender, System.EventArgs e)
		{
			using (FormBackup f = new FormBackup(this))
				f.ShowDialog(this);
		}

		private void menuRestore_Click(object sender, System.EventArgs e)
		{
			using (FormRecovery f = new FormRecovery(this))
				f.ShowDialog(this);
		}

		private void menuOptions_Click(object sender, System.EventArgs e)
		{
			using (FormOptions f = new FormOptions(TreeListDB))
				f.ShowDialog(this);
		}

		private void menuProperties_Click(object sender, System.EventArgs e)
		{
			// At most one properties window exists; later clicks only refresh and activate it.
			if (PropertiesForm == null)
			{
				PropertiesForm = new FormProperties(this);
				PropertiesForm.Show(this);
			}
			PropertiesForm.UpdateDetail();
			PropertiesForm.Activate();
		}
	}
}
