namespace FullTextSearchApplication
{
    partial class FullTextSearchForm
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox Keyword;
        private System.Windows.Forms.Button Search;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox TargetDir;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox TargetFileName;
        private System.Windows.Forms.Button Clear;
        private System.Windows.Forms.Button Index;
        private System.Windows.Forms.DataGridView gridView;
        private System.Windows.Forms.Label lblResultCount;
        private System.Windows.Forms.LinkLabel linkLuceneSite;
        private System.Windows.Forms.Button btnIndexPath;
        private System.Windows.Forms.Button btnDir;
        private System.Windows.Forms.Button btnFileName;
        private System.Windows.Forms.DataGridViewTextBoxColumn LabelNo;
        private System.Windows.Forms.DataGridViewButtonColumn OpenFolder;
        private System.Windows.Forms.DataGridViewButtonColumn OpenFile;
        private System.Windows.Forms.DataGridViewTextBoxColumn LastUpdateTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn FileName;
        private System.Windows.Forms.DataGridViewTextBoxColumn FolderName;
        private System.Windows.Forms.DataGridViewTextBoxColumn FileContent;
        private System.Windows.Forms.ComboBox IndexPath;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FullTextSearchForm));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.Keyword = new System.Windows.Forms.TextBox();
            this.Search = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.TargetDir = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.TargetFileName = new System.Windows.Forms.TextBox();
            this.Clear = new System.Windows.Forms.Button();
            this.Index = new System.Windows.Forms.Button();
            this.gridView = new System.Windows.Forms.DataGridView();
            this.LabelNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OpenFolder = new System.Windows.Forms.DataGridViewButtonColumn();
            this.OpenFile = new System.Windows.Forms.DataGridViewButtonColumn();
            this.LastUpdateTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FolderName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FileContent = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblResultCount = new System.Windows.Forms.Label();
            this.linkLuceneSite = new System.Windows.Forms.LinkLabel();
            this.btnIndexPath = new System.Windows.Forms.Button();
            this.btnDir = new System.Windows.Forms.Button();
            this.btnFileName = new System.Windows.Forms.Button();
            this.IndexPath = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("メイリオ", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.Location = new System.Drawing.Point(7, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(130, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "インデックスパス";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("メイリオ", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label2.Location = new System.Drawing.Point(7, 113);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(115, 23);
            this.label2.TabIndex = 0;
            this.label2.Text = "検索キーワード";
            // 
            // Keyword
            // 
            this.Keyword.Font = new System.Drawing.Font("メイリオ", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Keyword.Location = new System.Drawing.Point(143, 110);
            this.Keyword.Name = "Keyword";
            this.Keyword.Size = new System.Drawing.Size(860, 30);
            this.Keyword.TabIndex = 8;
            // 
            // Search
            // 
            this.Search.Font = new System.Drawing.Font("Meiryo UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Search.Location = new System.Drawing.Point(859, 141);
            this.Search.Name = "Search";
            this.Search.Size = new System.Drawing.Size(144, 23);
            this.Search.TabIndex = 9;
            this.Search.Text = "検索";
            this.Search.UseVisualStyleBackColor = true;
            this.Search.Click += new System.EventHandler(this.Search_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("メイリオ", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label3.Location = new System.Drawing.Point(7, 44);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 23);
            this.label3.TabIndex = 0;
            this.label3.Text = "対象フォルダ";
            // 
            // TargetDir
            // 
            this.TargetDir.Font = new System.Drawing.Font("メイリオ", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.TargetDir.Location = new System.Drawing.Point(143, 41);
            this.TargetDir.Name = "TargetDir";
            this.TargetDir.Size = new System.Drawing.Size(825, 30);
            this.TargetDir.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("メイリオ", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label4.Location = new System.Drawing.Point(7, 79);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(115, 23);
            this.label4.TabIndex = 0;
            this.label4.Text = "対象ファイル名";
            // 
            // TargetFileName
            // 
            this.TargetFileName.Font = new System.Drawing.Font("メイリオ", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.TargetFileName.Location = new System.Drawing.Point(143, 76);
            this.TargetFileName.Name = "TargetFileName";
            this.TargetFileName.Size = new System.Drawing.Size(825, 30);
            this.TargetFileName.TabIndex = 6;
            // 
            // Clear
            // 
            this.Clear.Font = new System.Drawing.Font("Meiryo UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Clear.Location = new System.Drawing.Point(778, 141);
            this.Clear.Name = "Clear";
            this.Clear.Size = new System.Drawing.Size(75, 23);
            this.Clear.TabIndex = 10;
            this.Clear.Text = "クリア";
            this.Clear.UseVisualStyleBackColor = true;
            this.Clear.Click += new System.EventHandler(this.Clear_Click);
            // 
            // Index
            // 
            this.Index.Enabled = false;
            this.Index.Font = new System.Drawing.Font("Meiryo UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Index.Location = new System.Drawing.Point(5, 141);
            this.Index.Name = "Index";
            this.Index.Size = new System.Drawing.Size(102, 23);
            this.Index.TabIndex = 12;
            this.Index.Text = "インデックス構築";
            this.Index.UseVisualStyleBackColor = true;
            this.Index.Click += new System.EventHandler(this.Index_Click);
            // 
            // gridView
            // 
            this.gridView.AllowUserToAddRows = false;
            this.gridView.AllowUserToDeleteRows = false;
            this.gridView.AllowUserToOrderColumns = true;
            this.gridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.gridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.LabelNo,
            this.OpenFolder,
            this.OpenFile,
            this.LastUpdateTime,
            this.FileName,
            this.FolderName,
            this.FileContent});
            this.gridView.Location = new System.Drawing.Point(7, 166);
            this.gridView.Name = "gridView";
            this.gridView.RowTemplate.Height = 21;
            this.gridView.Size = new System.Drawing.Size(996, 524);
            this.gridView.TabIndex = 13;
            this.gridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridView_CellContentClick);
            this.gridView.SizeChanged += new System.EventHandler(this.gridView_SizeChanged);
            // 
            // LabelNo
            // 
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.LabelNo.DefaultCellStyle = dataGridViewCellStyle1;
            this.LabelNo.FillWeight = 126.9036F;
            this.LabelNo.HeaderText = "No";
            this.LabelNo.Name = "LabelNo";
            this.LabelNo.ReadOnly = true;
            this.LabelNo.Width = 35;
            // 
            // OpenFolder
            // 
            this.OpenFolder.FillWeight = 93.27411F;
            this.OpenFolder.HeaderText = "フォルダを開く";
            this.OpenFolder.Name = "OpenFolder";
            this.OpenFolder.Width = 95;
            // 
            // OpenFile
            // 
            this.OpenFile.FillWeight = 93.27411F;
            this.OpenFile.HeaderText = "ファイルを開く";
            this.OpenFile.Name = "OpenFile";
            this.OpenFile.Width = 95;
            // 
            // LastUpdateTime
            // 
            this.LastUpdateTime.HeaderText = "最終更新日時";
            this.LastUpdateTime.Name = "LastUpdateTime";
            this.LastUpdateTime.ReadOnly = true;
            this.LastUpdateTime.Width = 115;
            // 
            // FileName
            // 
            this.FileName.FillWeight = 93.27411F;
            this.FileName.HeaderText = "ファイル名";
            this.FileName.Name = "FileName";
            this.FileName.ReadOnly = true;
            this.FileName.Width = 245;
            // 
            // FolderName
            // 
            this.FolderName.FillWeight = 93.27411F;
            this.FolderName.HeaderText = "フォルダ名";
            this.FolderName.MinimumWidth = 20;
            this.FolderName.Name = "FolderName";
            this.FolderName.ReadOnly = true;
            this.FolderName.Width = 150;
            // 
            // FileContent
            // 
            this.FileContent.HeaderText = "ファイル内容";
            this.FileContent.Name = "FileContent";
            this.FileContent.ReadOnly = true;
            this.FileContent.Width = 200;
            // 
            // lblResultCount
            // 
            this.lblResultCount.AutoSize = true;
            this.lblResultCount.Font = new System.Drawing.Font("メイリオ", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblResultCount.Location = new System.Drawing.Point(135, 142);
            this.lblResultCount.Name = "lblResultCount";
            this.lblResultCount.Size = new System.Drawing.Size(0, 23);
            this.lblResultCount.TabIndex = 0;
            // 
            // linkLuceneSite
            // 
            this.linkLuceneSite.AutoSize = true;
            this.linkLuceneSite.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.linkLuceneSite.Location = new System.Drawing.Point(569, 143);
            this.linkLuceneSite.Name = "linkLuceneSite";
            this.linkLuceneSite.Size = new System.Drawing.Size(203, 18);
            this.linkLuceneSite.TabIndex = 0;
            this.linkLuceneSite.TabStop = true;
            this.linkLuceneSite.Text = "Lucene Query Syntax(外部サイト)";
            this.linkLuceneSite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLuceneSite_LinkClicked);
            // 
            // btnIndexPath
            // 
            this.btnIndexPath.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnIndexPath.Location = new System.Drawing.Point(974, 9);
            this.btnIndexPath.Name = "btnIndexPath";
            this.btnIndexPath.Size = new System.Drawing.Size(28, 26);
            this.btnIndexPath.TabIndex = 2;
            this.btnIndexPath.TabStop = false;
            this.btnIndexPath.Text = "…";
            this.btnIndexPath.UseVisualStyleBackColor = true;
            this.btnIndexPath.Click += new System.EventHandler(this.btnIndexPath_Click);
            // 
            // btnDir
            // 
            this.btnDir.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnDir.Location = new System.Drawing.Point(974, 41);
            this.btnDir.Name = "btnDir";
            this.btnDir.Size = new System.Drawing.Size(28, 26);
            this.btnDir.TabIndex = 4;
            this.btnDir.TabStop = false;
            this.btnDir.Text = "…";
            this.btnDir.UseVisualStyleBackColor = true;
            this.btnDir.Click += new System.EventHandler(this.btnDir_Click);
            // 
            // btnFileName
            // 
            this.btnFileName.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnFileName.Location = new System.Drawing.Point(974, 76);
            this.btnFileName.Name = "btnFileName";
            this.btnFileName.Size = new System.Drawing.Size(28, 26);
            this.btnFileName.TabIndex = 7;
            this.btnFileName.TabStop = false;
            this.btnFileName.Text = "…";
            this.btnFileName.UseVisualStyleBackColor = true;
            this.btnFileName.Click += new System.EventHandler(this.btnFileName_Click);
            // 
            // IndexPath
            // 
            this.IndexPath.Font = new System.Drawing.Font("メイリオ", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.IndexPath.FormattingEnabled = true;
            this.IndexPath.Location = new System.Drawing.Point(144, 7);
            this.IndexPath.Name = "IndexPath";
            this.IndexPath.Size = new System.Drawing.Size(824, 31);
            this.IndexPath.TabIndex = 1;
            // 
            // FullTextSearchForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 702);
            this.Controls.Add(this.IndexPath);
            this.Controls.Add(this.btnFileName);
            this.Controls.Add(this.btnDir);
            this.Controls.Add(this.btnIndexPath);
            this.Controls.Add(this.linkLuceneSite);
            this.Controls.Add(this.lblResultCount);
            this.Controls.Add(this.gridView);
            this.Controls.Add(this.Index);
            this.Controls.Add(this.Clear);
            this.Controls.Add(this.TargetFileName);
            this.Controls.Add(this.TargetDir);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.Search);
            this.Controls.Add(this.Keyword);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "FullTextSearchForm";
            this.Text = "ぜんぶんけんさくん";
            this.Load += new System.EventHandler(this.FullTextSearchForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FullTextSearchForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
