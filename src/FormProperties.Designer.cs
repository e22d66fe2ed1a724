namespace SQLSrvGUI {
    partial class FormProperties {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.dataGridViewProp = new System.Windows.Forms.DataGridView();
            this.dataSet = new System.Data.DataSet();
            this.tableProp = new System.Data.DataTable();
            this.dataColumnKey = new System.Data.DataColumn();
            this.dataColumnValue = new System.Data.DataColumn();
            this.ColumnKey = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewProp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tableProp)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewProp
            // 
            this.dataGridViewProp.AllowUserToAddRows = false;
            this.dataGridViewProp.AllowUserToDeleteRows = false;
            this.dataGridViewProp.AutoGenerateColumns = false;
            this.dataGridViewProp.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewProp.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewProp.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnKey,
            this.ColumnValue});
            this.dataGridViewProp.DataMember = "TableProp";
            this.dataGridViewProp.DataSource = this.dataSet;
            this.dataGridViewProp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewProp.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewProp.Name = "dataGridViewProp";
            this.dataGridViewProp.ReadOnly = true;
            this.dataGridViewProp.RowHeadersVisible = false;
            this.dataGridViewProp.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewProp.Size = new System.Drawing.Size(331, 225);
            this.dataGridViewProp.TabIndex = 0;
            // 
            // dataSet
            // 
            this.dataSet.DataSetName = "DataSet";
            this.dataSet.Tables.AddRange(new System.Data.DataTable[] {
            this.tableProp});
            // 
            // tableProp
            // 
            this.tableProp.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumnKey,
            this.dataColumnValue});
            this.tableProp.TableName = "TableProp";
            // 
            // dataColumnKey
            // 
            this.dataColumnKey.ColumnName = "Key";
            // 
            // dataColumnValue
            // 
            this.dataColumnValue.ColumnName = "Value";
            // 
            // ColumnKey
            // 
            this.ColumnKey.DataPropertyName = "Key";
            this.ColumnKey.HeaderText = "项";
            this.ColumnKey.Name = "ColumnKey";
            this.ColumnKey.ReadOnly = true;
            this.ColumnKey.Width = 125;
            // 
            // ColumnValue
            // 
            this.ColumnValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnValue.DataPropertyName = "Value";
            this.ColumnValue.HeaderText = "值";
            this.ColumnValue.Name = "ColumnValue";
            this.ColumnValue.ReadOnly = true;
            // 
            // FormProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(331, 225);
            this.Controls.Add(this.dataGridViewProp);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormProperties";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "属性";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormProperties_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewProp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tableProp)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dataGridViewProp;
        private System.Data.DataSet dataSet;
        private System.Data.DataTable tableProp;
        private System.Data.DataColumn dataColumnKey;
        private System.Data.DataColumn dataColumnValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnKey;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnValue;
    }
}
