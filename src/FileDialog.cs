/*
 * A modal open-file dialog that browses folders through a data-access object instead of the local
 * file system. FolderDialog.GetFileTable returns rows with "name" and "type" columns; these fill a
 * hidden tree of volumes and folders, which serves as the drop-down of the path combo, and a list
 * view of entries. The Shown handler loads icons, volumes and the filter list, then calls
 * ShowPath. ShowPath is the one navigation routine: it rebuilds the tree chain for a path, lists
 * it, pushes the folder it left onto the back menu and records oldPath. UpdatePattern turns typed
 * text or the chosen filter into pattern, and ListFiles turns that pattern into a regex; OK joins
 * the chosen names into FileNames.
 */
namespace SQLSrvGUI {
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Text.RegularExpressions;
    
    /// <summary>
    /// HostName, Filter and InitialDirectory are read only by the Shown handler, so they must be
    /// set before the dialog is shown.
    /// </summary>
    public class FileDialog : Form {
        /// <summary>
        /// Stays null until OK returns files.
        /// </summary>
        private string[] selectedFiles;
        
        /// <summary>
        /// Path of the folder currently listed. An empty string means the volume level, and null
        /// only before the first ShowPath, which keeps the first navigation out of the back
        /// history.
        /// </summary>
        private string oldPath;
        
        private string initPath = "";
        
        private string hostName = "我的电脑";
        
        /// <summary>
        /// Pairs of description and wildcard separated by '|', split when the dialog is shown.
        /// </summary>
        private string filter = "";
        
        /// <summary>
        /// Wildcard used by ListFiles, rewritten by UpdatePattern.
        /// </summary>
        private string pattern = "*.*";
        
        /// <summary>
        /// When false, OK may return a typed name that does not appear in the list.
        /// </summary>
        private bool checkExists = true;
        
        /// <summary>
        /// Rows of the folder in oldPath. ListFiles queries again only for a different path, so a
        /// filter change re-filters these cached rows.
        /// </summary>
        private DataTable tableFiles;
        
        private DataAccessTierClass datc;
        
        private System.ComponentModel.IContainer components;
        
        private ToolStrip toolStrip1;
        
        private ToolStripLabel toolStripLabel1;
        
        private ToolStripComboBox toolStripComboBoxDir;
        
        private ToolStripButton toolStripButtonUp;
        
        private ListView listViewFiles;
        
        private Button buttonCancel;
        
        private Button buttonOK;
        
        private Label label1;
        
        private ComboBox comboBoxFilter;
        
        private TextBox textBoxFileName;
        
        private Label label2;
        
        private ImageList imageList;
        
        private TreeView treeViewFolder;
        
        private ToolStripSplitButton toolStripSplitButtonBack;
        
        /// <summary>
        /// Owner drawing lets the path combo show the icon of the tree's selected node next to its
        /// text.
        /// </summary>
        public FileDialog(DataAccessTierClass datc) {
            this.InitializeComponent();
            this.toolStripComboBoxDir.ComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            this.toolStripComboBoxDir.ComboBox.DrawItem += new DrawItemEventHandler(this.ComboBox_DrawItem);
            this.datc = datc;
        }
        
        public string[] FileNames {
            get {
                if (this.selectedFiles == null) {
                    return new string[0];
                }
                return this.selectedFiles;
            }
        }
        
        public string InitialDirectory {
            get {
                return this.initPath;
            }
            set {
                // Backslashes are needed because ShowPath splits on them; for example
                // "\"C:/data\"" becomes C:\data. A null value throws NullReferenceException.
                this.initPath = value.Replace('/', '\\').Replace("\"", "");
            }
        }
        
        public string HostName {
            get {
                return this.hostName;
            }
            set {
                this.hostName = value;
                // A null value restores the default host name.
                if (this.hostName == null) {
                    this.hostName = "我的电脑";
                }
            }
        }
        
        public string Filter {
            get {
                return this.filter;
            }
            set {
                this.filter = value;
            }
        }
        
        /// <summary>
        /// Forwarded to the list view; when off, OK returns at most one file.
        /// </summary>
        public bool MultiSelect {
            get {
                return this.listViewFiles.MultiSelect;
            }
            set {
                this.listViewFiles.MultiSelect = value;
            }
        }
        
        public bool CheckFileExists {
            get {
                return this.checkExists;
            }
            set {
                this.checkExists = value;
            }
        }
        
        private void toolStrip1_Paint(object sender, PaintEventArgs e) {
        }
        
        /// <summary>
        /// The combo's own list is one pixel high, so the tree view acts as its drop-down. A second
        /// drop-down hides the tree and moves focus back to the list.
        /// </summary>
        private void toolStripComboBoxDir_DropDown(object sender, EventArgs e) {
            this.treeViewFolder.Visible = !this.treeViewFolder.Visible;
            if (this.treeViewFolder.Visible) {
                this.treeViewFolder.Focus();
            }
            else {
                this.toolStripComboBoxDir.DroppedDown = false;
                this.listViewFiles.Focus();
            }
        }
        
        private void ComboBox_DrawItem(object sender, DrawItemEventArgs e) {
            ComboBox combo = sender as ComboBox;
            e.DrawBackground();
            // With no item selected only the background is painted.
            if (combo.SelectedIndex < 0) {
                return;
            }
            Image img = this.imageList.Images[this.treeViewFolder.SelectedNode.ImageKey];
            int left = e.Bounds.Left;
            if (img != null) {
                // With a 16-pixel image, the text starts 18 pixels right of the item's left edge.
                e.Graphics.DrawImage(img, e.Bounds.Location);
                left = left + img.Width + 2;
            }
            using (SolidBrush brush = new SolidBrush(e.ForeColor)) {
                e.Graphics.DrawString(combo.Text, e.Font, brush, left, e.Bounds.Top + 2);
            }
            e.DrawFocusRectangle();
        }
        
        private void FileDialog_Shown(object sender, EventArgs e) {
            // Icons are registered before any node refers to their keys.
            this.AddIcon("computer");
            this.AddIcon("drive");
            this.AddIcon("closed_folder");
            this.AddIcon("floppy_a");
            this.AddIcon("net");
            this.AddIcon("cd");
            this.AddIcon("udisk");
            this.treeViewFolder.Nodes[0].Text = this.hostName;
            this.treeViewFolder.Nodes[0].ImageKey = this.treeViewFolder.Nodes[0].SelectedImageKey = "computer";
            // An empty path returns the volume rows; type codes map to icon keys, and any other
            // code keeps the plain drive icon.
            foreach (DataRow row in FolderDialog.GetFileTable(datc, "").Rows) {
                string ic = "drive";
                switch (row["type"] as string) {
                    case "VR":
                        ic = "floppy_a";
                        break;
                    case "VM":
                        ic = "net";
                        break;
                    case "VC":
                        ic = "cd";
                        break;
                    case "VA":
                        ic = "udisk";
                        break;
                }
                this.treeViewFolder.Nodes[0].Nodes.Add("v", row["name"] as string, ic, ic);
            }
            // For example "Text|*.txt|All|*.*" gives "Text (*.txt)" and "All (*.*)". An odd last
            // piece is ignored, and parentheses are stripped from the wildcard so UpdatePattern
            // can read it back after the last '('.
            string[] filters = this.filter.Split('|');
            for (int i = 0; i + 1 < filters.Length; i = i + 2) {
                string text = string.Format("{0} ({1})", filters[i], filters[i + 1].Replace("(", "").Replace(")", ""));
                this.comboBoxFilter.Items.Add(text);
            }
            // Selecting an item raises SelectedIndexChanged, so pattern is set before the first
            // folder is listed.
            if (this.comboBoxFilter.Items.Count > 0) {
                this.comboBoxFilter.SelectedIndex = 0;
            }
            this.ShowPath(this.initPath);
        }
        
        private void treeViewFolder_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e) {
            // The tree is hidden first. The root node stands for the volume level, which ShowPath
            // reaches through an empty path.
            this.treeViewFolder.Visible = false;
            if (e.Node == this.treeViewFolder.Nodes[0]) {
                this.ShowPath("");
            }
            else {
                this.ShowPath(FolderDialog.GetFullPath(e.Node));
            }
        }
        
        private void treeViewFolder_Leave(object sender, EventArgs e) {
            // Focus moving to the combo is left to its DropDown handler, which toggles the tree
            // itself.
            if (!this.toolStripComboBoxDir.Focused) {
                this.treeViewFolder.Visible = false;
            }
        }
        
        private void listViewFiles_MouseDoubleClick(object sender, MouseEventArgs e) {
            // Only a left double-click on a single folder or volume navigates; file items, named
            // "f", are ignored.
            if (e.Button != MouseButtons.Left || this.listViewFiles.SelectedItems.Count != 1
                        || this.listViewFiles.SelectedItems[0].Name == "f" || this.treeViewFolder.SelectedNode == null) {
                return;
            }
            if (this.treeViewFolder.SelectedNode == this.treeViewFolder.Nodes[0]) {
                string t = this.listViewFiles.SelectedItems[0].Text;
                // Volume labels ending in "(X:)" are reduced to the drive. For example "Disk (C:)"
                // has ')' at index 8 and '(' at index 5, so Substring(6, 2) gives "C:".
                if (t.Length >= 4 && t[t.Length - 1] == ')' && t[t.Length - 4] == '(') {
                    t = t.Substring(t.Length - 3, 2);
                }
                this.ShowPath(t);
            }
            else {
                // Below the volume level a child folder's path is the current node's path plus the
                // tree's separator and the item text.
                this.ShowPath(FolderDialog.GetFullPath(this.treeViewFolder.SelectedNode) + this.treeViewFolder.PathSeparator + this.listViewFiles.SelectedItems[0].Text);
            }
        }
        
        private void listViewFiles_SelectedIndexChanged(object sender, EventArgs e) {
            if (this.listViewFiles.SelectedItems.Count == 0) {
                this.buttonOK.Enabled = false;
            }
            else {
                // OK is enabled when every selected item is a file; once any folder or volume is
                // selected, it depends on the name box holding text.
                bool enableOK = true;
                foreach (ListViewItem item in this.listViewFiles.SelectedItems) {
                    if (item.Name != "f") {
                        enableOK = this.textBoxFileName.Text != "";
                        break;
                    }
                }
                this.buttonOK.Enabled = enableOK;
            }
        }
        
        private void toolStripButtonUp_Click(object sender, EventArgs e) {
            // Nothing happens at the volume level; a volume's parent is the volume level, reached
            // through an empty path.
            if (this.treeViewFolder.SelectedNode == null || this.treeViewFolder.SelectedNode == this.treeViewFolder.Nodes[0]) {
                return;
            }
            if (this.treeViewFolder.SelectedNode.Parent == this.treeViewFolder.Nodes[0]) {
                this.ShowPath("");
            }
            else {
                this.ShowPath(FolderDialog.GetFullPath(this.treeViewFolder.SelectedNode.Parent));
            }
        }
        
        private void toolStripSplitButtonBack_Click(object sender, EventArgs e) {
            if (this.toolStripSplitButtonBack.DropDownItems.Count == 0) {
                return;
            }
            // The button acts like its newest menu entry, which is at index 0.
            this.toolStripSplitButtonBack.DropDownItems[0].PerformClick();
        }
        
        private void toolStripBackMenuItem_Click(object sender, EventArgs e) {
            // Entries are newest first. Entries above the clicked one are removed, and then the
            // clicked one itself.
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            while (this.toolStripSplitButtonBack.DropDownItems.Count > 0
                        && this.toolStripSplitButtonBack.DropDownItems[0] != item) {
                this.toolStripSplitButtonBack.DropDownItems.RemoveAt(0);
            }
            this.toolStripSplitButtonBack.DropDownItems.RemoveAt(0);
            if (item.Text == this.hostName) {
                this.ShowPath("");
            }
            else {
                this.ShowPath(item.Text);
            }
            // ShowPath has just inserted the folder being left at index 0; removing it stops going
            // back from adding to the history.
            if (this.toolStripSplitButtonBack.DropDownItems.Count > 0) {
                this.toolStripSplitButtonBack.DropDownItems.RemoveAt(0);
            }
            if (this.toolStripSplitButtonBack.DropDownItems.Count == 0) {
                this.toolStripSplitButtonBack.Enabled = false;
            }
        }
        
        private void comboBoxFilter_SelectedIndexChanged(object sender, EventArgs e) {
            this.UpdatePattern();
            // At the volume level there are no files to filter, so only the pattern is updated.
            if (this.treeViewFolder.SelectedNode != null && this.treeViewFolder.SelectedNode != this.treeViewFolder.Nodes[0]) {
                this.ListFiles();
            }
        }
        
        private void buttonOK_Click(object sender, EventArgs e) {
            // Volumes cannot be returned, so at the volume level OK only refreshes its enabled
            // state.
            if (this.treeViewFolder.SelectedNode == this.treeViewFolder.Nodes[0]) {
                this.buttonOK.Enabled = this.textBoxFileName.Text != "";
                return;
            }
            if (this.listViewFiles.SelectedItems.Count > 0) {
                int index = 0;
                this.selectedFiles = new string[this.listViewFiles.SelectedItems.Count];
                foreach (ListViewItem item in this.listViewFiles.SelectedItems) {
                    // Each selected item is joined to the current folder's path with the tree's
                    // separator.
                    this.selectedFiles[index++] = FolderDialog.GetFullPath(this.treeViewFolder.SelectedNode) + this.treeViewFolder.PathSeparator + item.Text;
                }
                this.DialogResult = DialogResult.OK;
                this.Close();
                return;
            }
            // With CheckFileExists off and a typed name without wildcards, the name is joined to the
            // current folder and returned without being looked up. Any other typed text is applied
            // as a filter; no text lists the folder again.
            if (!this.checkExists && this.textBoxFileName.Text != ""
                        && !this.textBoxFileName.Text.Contains("?") && !this.textBoxFileName.Text.Contains("*")) {
                this.selectedFiles = new string[] {
                        FolderDialog.GetFullPath(this.treeViewFolder.SelectedNode) + this.treeViewFolder.PathSeparator + this.textBoxFileName.Text};
                this.DialogResult = DialogResult.OK;
                this.Close();
                return;
            }
            // Typed text with wildcards, or any text when CheckFileExists is on, becomes the new
            // filter for the current folder.
            this.UpdatePattern();
            this.ListFiles();
            this.buttonOK.Enabled = this.textBoxFileName.Text != "";
        }
        
        private void textBoxFileName_TextChanged(object sender, EventArgs e) {
            // SelectedItems changes as items are deselected, so the loop keeps clearing index 0
            // rather than enumerating the collection.
            while (this.listViewFiles.SelectedItems.Count > 0) {
                this.listViewFiles.SelectedItems[0].Selected = false;
            }
            this.buttonOK.Enabled = true;
        }
        
        private void AddIcon(string type) {
            // The tree's back color is passed along with the key.
            FolderDialog.AddIcon(this.imageList, this.treeViewFolder.BackColor, type);
        }
        
        private void ShowPath(string path) {
            // Navigating to the folder already shown does nothing and adds no history entry.
            if (this.oldPath == path) {
                return;
            }
            // The first segment is upper-cased and compared with each volume's GetFullPath. For
            // example "c:\data\x" splits into "c:", "data" and "x".
            string[] roots = path.Split('\\');
            TreeNode node = null;
            foreach (TreeNode rootNode in this.treeViewFolder.Nodes[0].Nodes) {
                // Every volume's children are cleared, so the tree holds only the chain for the
                // new path.
                rootNode.Nodes.Clear();
                if (FolderDialog.GetFullPath(rootNode) == roots[0].ToUpper()) {
                    node = rootNode;
                }
            }
            this.toolStripComboBoxDir.Items.Clear();
            // An empty or unmatched first segment falls back to the volume level.
            if (node == null) {
                node = this.treeViewFolder.Nodes[0];
                roots = new string[0];
                this.ListFiles("");
            }
            else {
                for (int i = 1; i < roots.Length; i++) {
                    // Empty segments from doubled or trailing backslashes are skipped, so
                    // "C:\data\" adds only "data".
                    if (roots[i] == "") {
                        continue;
                    }
                    node = node.Nodes.Add("d", roots[i], "closed_folder", "closed_folder");
                }
            }
            this.treeViewFolder.Nodes[0].ExpandAll();
            // The deepest node is tried first. If listing throws, the node climbs to its parent,
            // drops its children and tries again; for example, if "C:\a\b" fails then "C:\a" is
            // listed. At the root, volumes are listed and the loop ends because the root has no
            // parent.
            while (node.Parent != null) {
                path = FolderDialog.GetFullPath(node);
                try {
                    this.ListFiles(path);
                    break;
                }
                catch {
                    node = node.Parent;
                    if (node != this.treeViewFolder.Nodes[0]) {
                        node.Nodes.Clear();
                    }
                    else {
                        this.ListFiles("");
                    }
                    continue;
                }
            }
            this.treeViewFolder.SelectedNode = node;
            // The combo only ever holds the current node's text.
            this.toolStripComboBoxDir.Items.Add(node.Text);
            this.toolStripComboBoxDir.SelectedIndex = 0;
            this.toolStripButtonUp.Enabled = node != this.treeViewFolder.Nodes[0];
            // No entry is pushed on the first navigation. The volume level is shown as the host
            // name, and the history keeps at most ten entries by dropping the oldest.
            if (this.oldPath != null) {
                this.toolStripButtonUp.Enabled = node != this.treeViewFolder.Nodes[0];
                ToolStripMenuItem item = new ToolStripMenuItem();
                if (this.oldPath == "") {
                    item.Text = this.hostName;
                }
                else {
                    item.Text = this.oldPath;
                }
                item.Click += new EventHandler(this.toolStripBackMenuItem_Click);
                this.toolStripSplitButtonBack.DropDownItems.Insert(0, item);
                if (this.toolStripSplitButtonBack.DropDownItems.Count > 10) {
                    this.toolStripSplitButtonBack.DropDownItems.RemoveAt(10);
                }
                this.toolStripSplitButtonBack.Enabled = true;
            }
            // oldPath is updated last because ListFiles compares its path with the previous
            // oldPath to decide whether to query again.
            if (node == this.treeViewFolder.Nodes[0]) {
                this.oldPath = "";
            }
            else {
                this.oldPath = FolderDialog.GetFullPath(node);
            }
        }
        
        /// <summary>
        /// Relists the current folder from the cached rows without a new query.
        /// </summary>
        private void ListFiles() {
            this.ListFiles(null);
        }
        
        private void ListFiles(string path) {
            this.listViewFiles.Items.Clear();
            if (path == null) {
                path = this.oldPath;
            }
            // An empty pattern falls through to the match-all regex below.
            if (this.pattern == null) {
                this.pattern = "";
            }
            if (path != "") {
                if (path != this.oldPath) {
                    this.tableFiles = FolderDialog.GetFileTable(datc, path);
                }
                string pt;
                // Turns the wildcard pattern into an anchored regex. A trailing ".*" is dropped
                // first. For example, "*.txt" gives "^.*\.txt$", "a?.log" gives "^a.\.log$", and
                // "*.*" gives "^.*$". Other characters match as typed, in any case, as the
                // server's file names do.
                if (this.pattern.EndsWith(".*")) {
                    pt = this.pattern.Substring(0, this.pattern.Length - 2);
                }
                else {
                    pt = this.pattern;
                }
                if (this.pattern != null && this.pattern != "" && this.pattern != "*") {
                    pt = string.Concat("^", Regex.Escape(pt).Replace("\\*", ".*").Replace("\\?", "."), "$");
                }
                else {
                    pt = "^.*$";
                }
                foreach (DataRow row in this.tableFiles.Rows) {
                    string text = row["name"] as string;
                    // Any row not of type "F" is shown as a folder regardless of the pattern; only
                    // files are filtered.
                    if ((row["type"] as string) != "F") {
                        this.listViewFiles.Items.Add("d", text, "closed_folder");
                    }
                    else if (Regex.IsMatch(text, pt, RegexOptions.IgnoreCase)) {
                        // The lower-cased extension is the icon key, with "." for files that have
                        // none.
                        string ext = Path.GetExtension(text).ToLower();
                        if (ext == "") {
                            ext = ".";
                        }
                        this.AddIcon(ext);
                        this.listViewFiles.Items.Add("f", text, ext);
                    }
                }
            }
            else {
                // At the volume level the list mirrors the tree's volume nodes.
                foreach (TreeNode rootNode in this.treeViewFolder.Nodes[0].Nodes) {
                    this.listViewFiles.Items.Add("v", rootNode.Text, rootNode.ImageKey);
                }
            }
        }
        
        private void UpdatePattern() {
            if (this.textBoxFileName.Text != "") {
                // A typed extension selects the filter whose label ends with it; for example
                // "report.txt" selects "Text (*.txt)". Changing the index raises the filter
                // handler, which calls this method again with the index already matching.
                if (this.textBoxFileName.Text.Contains(".")) {
                    string ext = this.textBoxFileName.Text.Substring(this.textBoxFileName.Text.LastIndexOf('.'));
                    for (int i = 0; i < this.comboBoxFilter.Items.Count; i++) {
                        string type = this.comboBoxFilter.Items[i] as string;
                        if (type.EndsWith("(*" + ext + ")")) {
                            if (this.comboBoxFilter.SelectedIndex != i) {
                                this.comboBoxFilter.SelectedIndex = i;
                            }
                            break;
                        }
                    }
                }
                if (this.textBoxFileName.Text.Contains("*") || this.textBoxFileName.Text.Contains("?")) {
                    this.pattern = this.textBoxFileName.Text;
                }
                else {
                    // Plain text matches anywhere in the name, so "rep" becomes "*rep*".
                    this.pattern = "*" + this.textBoxFileName.Text + "*";
                }
            }
            else {
                // With an empty name box, the pattern is read from the filter label: "Text
                // (*.txt)" gives "*.txt". With no filters, LastIndexOf returns -1, Substring(0)
                // gives the empty text, and ListFiles treats it as match-all.
                this.pattern = this.comboBoxFilter.Text.Substring(this.comboBoxFilter.Text.LastIndexOf('(') + 1).Replace(")", "");
            }
        }
        
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// The tree view is created hidden and placed just below the path combo so it can act as
        /// its drop-down. Its single root node, named "h", starts with the default host name.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileDialog));
            TreeNode rootNode = new TreeNode("我的电脑");
            this.toolStrip1 = new ToolStrip();
            this.toolStripLabel1 = new ToolStripLabel();
            this.toolStripComboBoxDir = new ToolStripComboBox();
            this.toolStripSplitButtonBack = new ToolStripSplitButton();
            this.toolStripButtonUp = new ToolStripButton();
            this.listViewFiles = new ListView();
            this.imageList = new ImageList(this.components);
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.label1 = new Label();
            this.comboBoxFilter = new ComboBox();
            this.textBoxFileName = new TextBox();
            this.label2 = new Label();
            this.treeViewFolder = new TreeView();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                        this.toolStripLabel1,
                        this.toolStripComboBoxDir,
                        this.toolStripSplitButtonBack,
                        this.toolStripButtonUp});
            this.toolStrip1.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = ToolStripRenderMode.System;
            this.toolStrip1.Size = new Size(632, 25);
            this.toolStrip1.TabIndex = 2;
            this.toolStrip1.Text = "toolStrip1";
            this.toolStrip1.Paint += new PaintEventHandler(this.toolStrip1_Paint);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new Size(95, 22);
            this.toolStripLabel1.Text = "  查找范围(&I): ";
            // 
            // toolStripComboBoxDir
            // 
            this.toolStripComboBoxDir.DropDownHeight = 1;
            this.toolStripComboBoxDir.DropDownStyle = ComboBoxStyle.DropDownList;
            this.toolStripComboBoxDir.FlatStyle = FlatStyle.System;
            this.toolStripComboBoxDir.IntegralHeight = false;
            this.toolStripComboBoxDir.Margin = new Padding(1, 0, 12, 0);
            this.toolStripComboBoxDir.MaxDropDownItems = 1;
            this.toolStripComboBoxDir.Name = "toolStripComboBoxDir";
            this.toolStripComboBoxDir.Size = new Size(250, 25);
            this.toolStripComboBoxDir.DropDown += new EventHandler(this.toolStripComboBoxDir_DropDown);
            // 
            // toolStripSplitButtonBack
            // 
            this.toolStripSplitButtonBack.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripSplitButtonBack.Enabled = false;
            this.toolStripSplitButtonBack.Image = ((Image)(resources.GetObject("toolStripSplitButtonBack.Image")));
            this.toolStripSplitButtonBack.ImageTransparentColor = Color.Black;
            this.toolStripSplitButtonBack.Name = "toolStripSplitButtonBack";
            this.toolStripSplitButtonBack.Size = new Size(32, 22);
            this.toolStripSplitButtonBack.Text = "后退";
            this.toolStripSplitButtonBack.ButtonClick += new EventHandler(this.toolStripSplitButtonBack_Click);
            // 
            // toolStripButtonUp
            // 
            this.toolStripButtonUp.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonUp.Image = ((Image)(resources.GetObject("toolStripButtonUp.Image")));
            this.toolStripButtonUp.ImageTransparentColor = Color.Black;
            this.toolStripButtonUp.Name = "toolStripButtonUp";
            this.toolStripButtonUp.Size = new Size(23, 22);
            this.toolStripButtonUp.Text = "到上一层目录";
            this.toolStripButtonUp.Click += new EventHandler(this.toolStripButtonUp_Click);
            // 
            // listViewFiles
            // 
            this.listViewFiles.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
                        | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.listViewFiles.Location = new Point(12, 28);
            this.listViewFiles.Name = "listViewFiles";
            this.listViewFiles.Size = new Size(608, 235);
            this.listViewFiles.SmallImageList = this.imageList;
            this.listViewFiles.TabIndex = 3;
            this.listViewFiles.UseCompatibleStateImageBehavior = false;
            this.listViewFiles.View = View.List;
            this.listViewFiles.MouseDoubleClick += new MouseEventHandler(this.listViewFiles_MouseDoubleClick);
            this.listViewFiles.SelectedIndexChanged += new EventHandler(this.listViewFiles_SelectedIndexChanged);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = Color.Black;
            this.imageList.Images.SetKeyName(0, "216_back.bmp");
            this.imageList.Images.SetKeyName(1, "216_up.bmp");
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(545, 298);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "取消";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new Point(545, 269);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "打开(&O)";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 274);
            this.label1.Name = "label1";
            this.label1.Size = new Size(71, 12);
            this.label1.TabIndex = 6;
            this.label1.Text = "文件名(&N): ";
            // 
            // comboBoxFilter
            // 
            this.comboBoxFilter.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.comboBoxFilter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxFilter.FormattingEnabled = true;
            this.comboBoxFilter.Location = new Point(99, 300);
            this.comboBoxFilter.Name = "comboBoxFilter";
            this.comboBoxFilter.Size = new Size(414, 20);
            this.comboBoxFilter.TabIndex = 7;
            this.comboBoxFilter.SelectedIndexChanged += new EventHandler(this.comboBoxFilter_SelectedIndexChanged);
            // 
            // textBoxFileName
            // 
            this.textBoxFileName.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.textBoxFileName.Location = new Point(99, 269);
            this.textBoxFileName.Name = "textBoxFileName";
            this.textBoxFileName.Size = new Size(414, 21);
            this.textBoxFileName.TabIndex = 8;
            this.textBoxFileName.TextChanged += new EventHandler(this.textBoxFileName_TextChanged);
            // 
            // label2
            // 
            this.label2.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 303);
            this.label2.Name = "label2";
            this.label2.Size = new Size(83, 12);
            this.label2.TabIndex = 6;
            this.label2.Text = "文件类型(&T): ";
            // 
            // treeViewFolder
            // 
            this.treeViewFolder.ImageIndex = 0;
            this.treeViewFolder.ImageList = this.imageList;
            this.treeViewFolder.Location = new Point(96, 22);
            this.treeViewFolder.Name = "treeViewFolder";
            rootNode.Name = "h";
            rootNode.Text = "我的电脑";
            this.treeViewFolder.Nodes.AddRange(new TreeNode[] {
                        rootNode});
            this.treeViewFolder.SelectedImageIndex = 0;
            this.treeViewFolder.ShowLines = false;
            this.treeViewFolder.ShowPlusMinus = false;
            this.treeViewFolder.ShowRootLines = false;
            this.treeViewFolder.Size = new Size(250, 253);
            this.treeViewFolder.TabIndex = 9;
            this.treeViewFolder.Visible = false;
            this.treeViewFolder.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.treeViewFolder_NodeMouseClick);
            this.treeViewFolder.Leave += new EventHandler(this.treeViewFolder_Leave);
            // 
            // FileDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(632, 333);
            this.Controls.Add(this.treeViewFolder);
            this.Controls.Add(this.textBoxFileName);
            this.Controls.Add(this.comboBoxFilter);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.listViewFiles);
            this.Controls.Add(this.toolStrip1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FileDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "打开文件";
            this.Shown += new EventHandler(this.FileDialog_Shown);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
