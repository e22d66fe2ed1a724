using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace SQLSrvGUI {
	/// <summary>
	/// FormProperties is the form that displays the properties of the object selected in FormMain.
	/// </summary>
	public partial class FormProperties : Form {
		/// <summary>
		/// The MainForm instance.
		/// </summary>
		private FormMain formMain;

		/// <summary>
		/// The TreeList in MainForm representing the selectable objects.
		/// </summary>
		private TreeList treeListDB;

        /// <summary>
        /// Creates a new instance of the Form.
        /// </summary>
        /// <param name="formMain">The MainForm instance</param>
        public FormProperties(FormMain formMain) {
            InitializeComponent();
            this.formMain = formMain;
            this.treeListDB = formMain.TreeListDB;
        }

        /// <summary>
        /// Updates the items displayed in the grid based on the currently selected object.
        /// </summary>
        public void UpdateDetail() {
            TreeListNode node = treeListDB.FocusedNode;
            if (node == null) {
                return;
            }
            // Level 0 nodes are instances. Deeper nodes are databases whose parent's Tag holds the
            // ServerInfo.
            if (node.Level == 0) {
                ShowInstanceDetail(node);
            } else {
                ShowDBDetail(node);
            }
        }
        
        /// <summary>
        /// Updates the items displayed in the grid when the selected object is a SQL Server instance.
        /// </summary>
        /// <param name="node"></param>
        private void ShowInstanceDetail(TreeListNode node) {
            this.Text = "SQL Server 属性";
            ServerInfo info = node.Tag as ServerInfo;
            // The title has already changed, but the grid keeps the previous object's rows.
            if (info == null || info.Status == ServerInfo.InstanceStatus.UNKNOWN) {
                return;
            }
            bool installed = info.Status != ServerInfo.InstanceStatus.NOTINSTALLED;
            bool isRegistered = info.Status == ServerInfo.InstanceStatus.REGISTERED;
            bool expired = info.Status == ServerInfo.InstanceStatus.EXPIRED;
            string[] typeName = new string[] { "试用版", "精简版", "标准版", "专业版" };
            // type is 1-based into typeName, so type 3 maps to typeName[2], and values outside 1–4
            // show an empty string. Row 0 is read only when registered.
            int type = isRegistered ? (int)info.TableRegInfo.Rows[0]["type"] : -1;
            string verType = isRegistered ? (type >= 1 && type <= 4 ? typeName[type - 1] : "") : "";
            string sn = isRegistered ? info.TableRegInfo.Rows[0]["SN"] as string : (expired ? "过期或序列号重复" : "未激活");
            // Only the exact text "Running." counts as running. A null status means the agent is
            // not installed.
            string agentStatus = (info.AgentStatus == null ? "未安装" : info.AgentStatus == "Running." ? "运行" : "未运行");
            string[,] prop = {
                { "名称", node[0] as string},
                { "服务器名", info.ServerName},
                { "SQL Server 版本", info.Version},                
                { "SQL Server 代理状态", agentStatus},
                { "已安装VSB?", installed ? "已安装" : "未安装"},
                { "VSB发布版本", "1.0"},
                { "VSB序列号", sn},
                { "VSB授权类型", verType},
            };
            ShowDetail(prop);
        }

        /// <summary>
        /// Updates the items displayed in the grid when the selected object is a database.
        /// </summary>
        /// <param name="node"></param>
        private void ShowDBDetail(TreeListNode node) {
            this.Text = "数据库属性";
            ServerInfo info = node.ParentNode.Tag as ServerInfo;
            
            // Rows.Find needs a primary key on TableDBInfo, looked up by the name in column 0. If
            // nothing is found, the grid keeps its previous rows.
            DataRow dbRow = info.TableDBInfo.Rows.Find(node[0]);
            if (dbRow == null) {
                return;
            }
            // The order sets priority: read-only or standby wins over restoring, and restoring
            // wins over online.
            string status = ((int)dbRow["IsReadOnly"] == 1 || (int)dbRow["IsInStandby"] == 1) ? "只读/备用" :
                ((int)dbRow["IsRestoring"] == 1 ? "还原" : (int)dbRow["IsRecovering"] == 1 ? "恢复" :
                ((int)dbRow["IsEmergency"] == 1 ? "紧急" : (int)dbRow["IsSuspect"] == 1 ? "可疑" :
                ((int)dbRow["IsOnline"] == 1 ? "在线" : (int)dbRow["IsOffline"] == 1 ? "离线" : "其它")));

            // Any value other than 1 or 2 falls to the last label.
            int recoveryModel = (int)dbRow["RecoveryModel"];
            string recoveryModelString;
            switch (recoveryModel) {
                case 2: recoveryModelString = "完全"; break;
                case 1: recoveryModelString = "简单"; break;
                default: recoveryModelString = "大容量日志"; break;
            }

            string[,] prop = {
                { "名称", node[0] as string},
                { "状态", status},
                { "类型", (int)dbRow["IsSystemDatabase"] == 1 ? "系统" : "用户"},
                { "创建时间", ((DateTime)dbRow["CreationDate"]).ToString("G")},
                { "主文件", dbRow["FileName"] as string},                
                { "恢复模型", recoveryModelString},
                { "上次完全备份", dbRow.IsNull("LastFullBackup") ? "" : ((DateTime)dbRow["LastFullBackup"]).ToString("G") },
            };
            ShowDetail(prop);
        }
        
        /// <summary>
        /// Put key/value pairs into the grid
        /// </summary>
        /// <param name="prop">A 2D string array containing keys and values to be displayed, with each row being a key/value pair</param>
        private void ShowDetail(string[,] prop) {
            // Clear first so that selecting another object replaces the rows instead of appending
            // to them.
            tableProp.Rows.Clear();
            // The array is always two columns wide, so Length / 2 is the row count, e.g. an 8×2
            // array has Length 16, giving 8 rows.
            int rows = prop.Length / 2;
            for (int i = 0; i < rows; i++) {
                DataRow row = tableProp.NewRow();
                row[0] = prop[i, 0];
                row[1] = prop[i, 1];
                tableProp.Rows.Add(row);
            }
        }
        
        /// <summary>
        /// Unregiester with MainForm when the Properties form is closed.
        /// </summary>
        private void FormProperties_FormClosed(object sender, FormClosedEventArgs e) {
            // Clear the reference only if it still points to this window, so a newer Properties
            // window stays registered.
            if (formMain.PropertiesForm == this) {
                formMain.PropertiesForm = null;
            }
        }
    }
}
