namespace SQLSrvGUI {
    using System;
    using System.Windows.Forms;
    using System.Data;
    using System.Data.SqlClient;
    using System.Drawing;
    
    /// <summary>
    /// Folder browser of the server's disks through DataAccessTierClass. Drive nodes are named "v"
    /// and folder nodes "d", as in FileDialog, which also uses the static members below.
    /// </summary>
    public class FolderDialog : Form {
        private string selectedPath = "";
        
        private string hostName = "我的电脑";
        
        private DataAccessTierClass datc;
        
        private System.ComponentModel.IContainer components;
        
        private TreeView treeViewFolder;
        
        private ImageList imageList;
        
        private Button buttonOK;
        
        private Button buttonCancel;
        
        public FolderDialog(DataAccessTierClass datc) {
            this.InitializeComponent();
            this.datc = datc;
            this.HostName = this.hostName;
            this.AddIcon("drive");
            this.AddIcon("closed_folder");
            // Drives are loaded here, so an unreachable server fails in the caller's try block.
            foreach (DataRow row in FolderDialog.GetFileTable(datc, "").Rows) {
                TreeNode node = this.treeViewFolder.Nodes.Add("v", (row["name"] as string), "drive", "drive");
                // The empty child shows the plus sign until the node is listed.
                node.Nodes.Add("");
            }
        }
        
        public string HostName {
            get {
                return this.hostName;
            }
            set {
                this.hostName = value;
                if (this.hostName == null) {
                    this.hostName = "我的电脑";
                }
                this.Text = string.Format("浏览 {0} 上的文件夹", this.hostName);
            }
        }
        
        /// <summary>
        /// A drive reads "C:\", a folder "C:\a\b". Setting it expands the tree to the deepest
        /// existing folder of the path and selects that node.
        /// </summary>
        public string SelectedPath {
            get {
                return this.selectedPath;
            }
            set {
                this.selectedPath = value;
                if (this.selectedPath == null) {
                    this.selectedPath = "";
                }
                this.ShowPath(this.selectedPath.Replace('/', '\\').Replace("\"", "").Trim());
            }
        }
        
        /// <summary>
        /// Lists a folder on the server with the component's procedure master..vtdir. An empty
        /// path lists the drives. Columns are "name" and "type"; an unreadable path raises a
        /// SqlException.
        /// </summary>
        public static DataTable GetFileTable(DataAccessTierClass datc, string path) {
            DataTable table = new DataTable("files");
            table.Columns.Add("name", typeof(string));
            table.Columns.Add("type", typeof(string));
            lock (datc) {
                using (SqlCommand cmd = new SqlCommand("master..vtdir", datc.Connection)) {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 0;
                    cmd.Parameters.Add("@path", SqlDbType.NVarChar, 4000).Value = path == null ? "" : path;
                    using (SqlDataAdapter adapter = new SqlDataAdapter(cmd)) {
                        adapter.Fill(table);
                    }
                }
            }
            return table;
        }
        
        /// <summary>
        /// A drive node gives "C:" (upper case, from the "(C:)" ending of its text), a folder node
        /// its parent's path, a backslash and its text. There is no trailing backslash, so
        /// callers append "\" and a name.
        /// </summary>
        public static string GetFullPath(TreeNode node) {
            if (node.Name == "d" && node.Parent != null) {
                return FolderDialog.GetFullPath(node.Parent) + "\\" + node.Text;
            }
            string t = node.Text;
            if (t.Length >= 4 && t[t.Length - 1] == ')' && t[t.Length - 4] == '(') {
                return t.Substring(t.Length - 3, 2).ToUpper();
            }
            return t.TrimEnd('\\').ToUpper();
        }
        
        /// <summary>
        /// Missing art is a blank placeholder: a bitmap of the list's size filled with backColor.
        /// </summary>
        public static void AddIcon(ImageList list, Color backColor, string key) {
            if (list.Images.ContainsKey(key)) {
                return;
            }
            Bitmap bmp = new Bitmap(list.ImageSize.Width, list.ImageSize.Height);
            using (Graphics g = Graphics.FromImage(bmp)) {
                g.Clear(backColor);
            }
            list.Images.Add(key, bmp);
        }
        
        private void AddIcon(string type) {
            FolderDialog.AddIcon(this.imageList, this.treeViewFolder.BackColor, type);
        }
        
        private static string GetSelectedPath(TreeNode node) {
            if (node.Name == "v") {
                return (FolderDialog.GetFullPath(node) + "\\");
            }
            return FolderDialog.GetFullPath(node);
        }
        
        /// <summary>
        /// Replaces the node's children with its subfolders once. Errors propagate and leave the
        /// node unlisted.
        /// </summary>
        private void LoadFolders(TreeNode node) {
            if (node.Tag != null) {
                return;
            }
            DataTable table = FolderDialog.GetFileTable(this.datc, FolderDialog.GetFullPath(node));
            this.treeViewFolder.BeginUpdate();
            node.Nodes.Clear();
            foreach (DataRow row in table.Rows) {
                if ((row["type"] as string) == "D") {
                    TreeNode child = node.Nodes.Add("d", (row["name"] as string), "closed_folder", "closed_folder");
                    child.Nodes.Add("");
                }
            }
            node.Tag = true;
            this.treeViewFolder.EndUpdate();
        }
        
        /// <summary>
        /// Walks a backslash-separated path from its drive, listing each level, and selects the
        /// deepest node found. A missing drive leaves the tree as it is; unreadable or missing
        /// folders stop the walk without a message.
        /// </summary>
        private void ShowPath(string path) {
            string[] roots = path.Split('\\');
            TreeNode node = null;
            foreach (TreeNode rootNode in this.treeViewFolder.Nodes) {
                if (FolderDialog.GetFullPath(rootNode) == roots[0].ToUpper()) {
                    node = rootNode;
                    break;
                }
            }
            if (node == null) {
                return;
            }
            for (int i = 1; (i < roots.Length); i++) {
                if (roots[i] == "") {
                    continue;
                }
                try {
                    this.LoadFolders(node);
                }
                catch {
                    break;
                }
                TreeNode found = null;
                foreach (TreeNode child in node.Nodes) {
                    if (string.Equals(child.Text, roots[i], StringComparison.OrdinalIgnoreCase)) {
                        found = child;
                        break;
                    }
                }
                if (found == null) {
                    break;
                }
                node.Expand();
                node = found;
            }
            this.treeViewFolder.SelectedNode = node;
            node.EnsureVisible();
            this.buttonOK.Enabled = true;
        }
        
        private void treeViewFolder_BeforeExpand(object sender, TreeViewCancelEventArgs e) {
            try {
                this.LoadFolders(e.Node);
            }
            catch (Exception exc) {
                // An unreadable folder loses its plus sign, and the server's message is shown.
                e.Node.Nodes.Clear();
                e.Cancel = true;
                MessageBox.Show(this, ("无法打开目录: " + exc.Message), "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        private void treeViewFolder_AfterSelect(object sender, TreeViewEventArgs e) {
            this.buttonOK.Enabled = e.Node != null;
        }
        
        private void buttonOK_Click(object sender, EventArgs e) {
            if (this.treeViewFolder.SelectedNode == null) {
                return;
            }
            this.selectedPath = FolderDialog.GetSelectedPath(this.treeViewFolder.SelectedNode);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.treeViewFolder = new TreeView();
            this.imageList = new ImageList(this.components);
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // treeViewFolder
            // 
            this.treeViewFolder.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
                        | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.treeViewFolder.HideSelection = false;
            this.treeViewFolder.ImageIndex = 0;
            this.treeViewFolder.ImageList = this.imageList;
            this.treeViewFolder.Location = new Point(12, 12);
            this.treeViewFolder.Name = "treeViewFolder";
            this.treeViewFolder.SelectedImageIndex = 0;
            this.treeViewFolder.Size = new Size(320, 300);
            this.treeViewFolder.TabIndex = 0;
            this.treeViewFolder.BeforeExpand += new TreeViewCancelEventHandler(this.treeViewFolder_BeforeExpand);
            this.treeViewFolder.AfterSelect += new TreeViewEventHandler(this.treeViewFolder_AfterSelect);
            // 
            // imageList
            // 
            this.imageList.ColorDepth = ColorDepth.Depth24Bit;
            this.imageList.ImageSize = new Size(16, 16);
            this.imageList.TransparentColor = Color.Transparent;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new Point(176, 322);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "确定";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(257, 322);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "取消";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FolderDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(344, 357);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.treeViewFolder);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(260, 240);
            this.Name = "FolderDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "浏览文件夹";
            this.ResumeLayout(false);
        }
    }
}
