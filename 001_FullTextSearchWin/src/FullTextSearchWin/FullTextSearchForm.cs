/*
 * A WinForms front end for a full-text index: it reads its settings once from the app config,
 * warms up the searcher for each configured index folder on load, and runs searches on the UI
 * thread through FullTextIndexSearcher. Each hit fills one grid row, and GetFindContent cuts a
 * short excerpt around the first keyword it can locate. Enter-key handling in ProcessDialogKey
 * shares the DoubleOperation flag with FullTextSearch and the KeyDown handler, so repeated Enter
 * presses do not rerun a search. Grid buttons and the query-syntax link open paths or URLs on a
 * background task via OpenWithShell, and the index button rebuilds the index from config-listed
 * folders.
 */
using FullTextSearchIndexer;
using FullTextSearcher;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using System.ComponentModel;
using System.Linq;

namespace FullTextSearchApplication
{
    public partial class FullTextSearchForm : Form
    {
        /// <summary>
        /// A comma-separated list of index folders; the first entry is the default in both Load and
        /// Clear_Click.
        /// </summary>
        public static readonly string IndexDir = System.Configuration.ConfigurationManager.AppSettings["FullTextSearch.IndexDirectory"];
        public static readonly string QueryLink = System.Configuration.ConfigurationManager.AppSettings["LuceneQueryLink"];
        /// <summary>
        /// These keys must be present and numeric: int.Parse throws inside the type initializer
        /// otherwise, and the form cannot be created.
        /// </summary>
        public static readonly int DisplayCount = int.Parse(System.Configuration.ConfigurationManager.AppSettings["FullTextSearch.DisplayCount"]);
        public static readonly int HitContentPrefixLength = int.Parse(System.Configuration.ConfigurationManager.AppSettings["FullTextSearch.HitContentPrefixLength"]);
        public static readonly int HitContentPostfixLength = int.Parse(System.Configuration.ConfigurationManager.AppSettings["FullTextSearch.HitContentPostfixLength"]);
        /// <summary>
        /// Compared exactly against "true" in the constructor, so any other spelling or case leaves
        /// the index button disabled.
        /// </summary>
        public static readonly string IndexerEnabled = System.Configuration.ConfigurationManager.AppSettings["Indexer.Enabled"];

        /// <summary>
        /// Every appSettings key starting with this text names one folder to index, for example
        /// "FullTextSearch.TargetDirectory1" and "FullTextSearch.TargetDirectory2".
        /// </summary>
        private const string PrefixIndexTargetDirectoryKeyName = "FullTextSearch.TargetDirectory";

        private int prevWidth;
        /// <summary>
        /// Set by FullTextSearch and cleared by any other dialog key or by Backspace, so holding or
        /// repeating Enter in the keyword box runs only one search.
        /// </summary>
        private bool DoubleOperation = false;
        /// <summary>
        /// Regex-escaped forms of line breaks and Lucene query operators; the constructor joins
        /// them, and GetFindContent wraps the result in brackets to form one character class.
        /// </summary>
        private static readonly HashSet<string> IgnoreWords = new HashSet<string>(){ @"\r", @"\n",@"\*", @"\?", @"\+", @"\-", @"\~", @"\(",@"\)" ,@"\@",@"\""" ,@"\:" ,@"\;" ,@"\[" , @"\]" };
        private string _ignoreRegrexWords;
        private string IgnoreRegrexWords 
        {
            get 
            {
                return _ignoreRegrexWords;
            }
            set 
            {
                _ignoreRegrexWords = value;
            }
        }
        private object dummyObj = new object();
        FullTextIndexSearcher searcher = new FullTextIndexSearcher();

        #region コンストラクタ

        public FullTextSearchForm()
        {
            this.InitializeComponent();

            //インデックス生成のフラグ
            Index.Enabled = (IndexerEnabled == "true");

            //一緒に正規表現文字列を作る
            foreach (var val in IgnoreWords) 
            {
                // HashSet order is unspecified, but inside a character class the order does not
                // matter; each entry is escaped, so "-" is never read as a range.
                IgnoreRegrexWords += val;
            }
        }

        #endregion
        #region 初期処理

        ///<summary>
        ///フォーム起動時イベント
        ///</summary>
        private void FullTextSearchForm_Load(object sender, EventArgs e)
        {
            gridView.Rows.Clear();
            prevWidth = this.gridView.Width;
            // Each folder is listed in the combo box, and the first one is also shown as its text.
            var indexDirs = IndexDir.Split(',');
            var first = true;
            foreach (var val in indexDirs)
            {
                if (first) 
                {
                    IndexPath.Text = val;
                    first = false;
                }
                IndexPath.Items.Add(val);
                //初回起動を早くするために、　カラのインデックスでリソースを読み込む
                try
                {
                    // Runs one search with display count 1 so the searcher's first-use cost is
                    // paid at startup; failures are ignored so a missing or unbuilt index does not
                    // stop the form from opening.
                    searcher.Search(val, "×××××", 1, "", "");
                }
                catch (Exception)
                {
                }
            }

            //リストボックス並びを更新日時 降順で並び替え
            this.gridView.Sort(this.gridView.Columns[3], System.ComponentModel.ListSortDirection.Descending);

            //ヘッダ文字列に画面バージョン番号を出力
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            // Appends the assembly version, for example " Ver.1.0.0.0", to the title set in the
            // designer.
            this.Text = this.Text + " Ver." + version.ToString();

            //カーソル位置を初期化
            this.ActiveControl = Keyword;
        }

        #endregion
        #region キーイベント

        ///<summary>
        ///検索キーワードでＥｎｔｅｒキーを押したときのイベント
        ///</summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            //リターンキー押下の時
            if ((keyData & Keys.KeyCode) == Keys.Return
                && (keyData & (Keys.Control | Keys.Alt)) == Keys.None)
            {
                //ボタンもしくはテキストボックス上でのリターンキー押下
                if (this.ActiveControl == Search || this.ActiveControl == Keyword)
                {
                    // Returning true still swallows the key, so a second Enter after a search does
                    // nothing until another dialog key or Backspace clears the flag.
                    if (DoubleOperation)
                    {
                        return true;
                    }

                    lock (dummyObj)
                    {
                        FullTextSearch();
                        return true;
                    }
                }
                else
                {
                    //Tabキー相当の動作
                    if (this.ActiveControl == btnIndexPath)
                    {
                        // On the browse buttons, Enter opens the same dialog a click would,
                        // instead of moving focus.
                        ShowFolderDialog(IndexPath);
                    }
                    else if (this.ActiveControl == btnDir)
                    {
                        ShowFolderDialog(TargetDir);
                    }
                    else if (this.ActiveControl == btnFileName)
                    {
                        ShowFileDialog(TargetFileName);
                    }
                    else if (this.ActiveControl == Clear)
                    {
                        Clear_Click(this.ActiveControl, null);
                    }
                    else
                    {
                        // Every other control treats Enter as Tab, sent as a simulated keystroke.
                        this.MoveNextControl(true);
                    }

                    DoubleOperation = false;
                    return true;
                }
            }

            DoubleOperation = false;
            // Returning true in the branches above stops WinForms from running its own Enter
            // handling; other keys go to the base class unchanged.
            return base.ProcessDialogKey(keyData);
        }

        private void FullTextSearchForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on in the designer, so this sees Backspace from any child control,
            // including the keyword box.
            if (e.KeyCode == Keys.Back)
            {
                DoubleOperation = false;
            }
        }

        /// <summary>
        /// Tabキー相当
        /// </summary>
        /// <param name="forward">trueは次のコントロールに、falseは前のコントロールに動く</param>
        public void MoveNextControl(bool forward = true)
        {
            if (forward)
            {
                System.Windows.Forms.SendKeys.Send("{TAB}");
            }
            else
            {
                // "+" in SendKeys means Shift, so this sends Shift+Tab to move focus backwards.
                System.Windows.Forms.SendKeys.Send("+{TAB}");
            }
        }

        #endregion




        #region ボタン押下イベント
        ///<summary>
        ///検索ボタン押下時
        ///</summary>
        private void Search_Click(object sender, EventArgs e)
        {
            FullTextSearch();
        }

        ///<summary>
        ///フルテキスト検索の処理
        ///</summary>
        private void FullTextSearch()
        {
            //ダブルオペレーション防止
            DoubleOperation = true;

            //未入力の場合は警告表示
            if (string.IsNullOrEmpty(IndexPath.Text))
            {
                MessageBox.Show(@"インデックスパスは必須入力です。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                IndexPath.Focus();
                return;
            }

            //インデックスパスの指定がない場合は警告表示
            if (!Directory.Exists(IndexPath.Text))
            {
                MessageBox.Show(@"インデックスパスに指定されたフォルダが存在しません。正しいフォルダを指定してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                IndexPath.Focus();
                return;
            }

            //未入力の場合は警告表示
            if (string.IsNullOrEmpty(Keyword.Text) &&
                string.IsNullOrEmpty(TargetFileName.Text) &&
                string.IsNullOrEmpty(TargetDir.Text)
                )
            {
                // The keyword may be empty when a folder or file name is given; the searcher gets
                // the empty strings as they are.
                MessageBox.Show(@"検索条件は、最低１つは指定してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Keyword.Focus();
                return;
            }

            //一時間がかかる場合があるのでビジーカーソル表示
            Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            // The search blocks the UI thread, so Refresh forces the wait cursor and status text
            // to paint before it starts.
            this.Refresh();
            System.Diagnostics.Stopwatch swatch = new System.Diagnostics.Stopwatch();
            try
            {
                swatch.Start();
                gridView.Rows.Clear();
                lblResultCount.Text = @"検索中・・・しばらくお待ちください。";
                this.Refresh();
                FullTextSearchResult result = searcher.Search(IndexPath.Text, Keyword.Text, DisplayCount, TargetDir.Text, TargetFileName.Text);
                // Only the index search is timed; building the grid rows comes after Stop.
                swatch.Stop();
                //表示用編集
                lblResultCount.Text = @"表示用に編集中・・・";
                this.Refresh();
                int i = 0;
                foreach (var info in result.FileInfoList)
                {
                    // Column indexes 0 to 6 follow the designer's column order, and the cell click
                    // handler relies on 4 and 5 for file name and folder.
                    var rowNumber = gridView.Rows.Add(1);
                    gridView[0, rowNumber].Value = ++i;
                    gridView[1, rowNumber].Value = "フォルダ";
                    gridView[2, rowNumber].Value = "ファイル";
                    gridView[3, rowNumber].Value = info.LastWriteTime.ToString("yyyy/MM/dd HH:mm:ss");
                    gridView[4, rowNumber].Value = info.FileName;
                    gridView[5, rowNumber].Value = info.Directory;
                    gridView[6, rowNumber].Value = GetFindContent(Keyword.Text, info.Content);
                }

                //並び順の再適用
                if (gridView.SortedColumn != null)
                {
                    // Rows added to a sorted grid are not re-sorted automatically, so the current
                    // column and direction are applied again.
                    gridView.Sort(gridView.SortedColumn, gridView.SortOrder == SortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending);
                }

                //レコード数
                lblResultCount.Text = @"検索時間:" + ((decimal)(swatch.Elapsed.TotalMilliseconds / 1000)).ToString("#,##0.00") + @"秒   ヒット件数:" + result.TotalHits.ToString("#,##0");

            }
            catch (Exception ex)
            {
                lblResultCount.Text = "";
                // Every exception from the search or the row building is reported as a keyword
                // problem, with the full exception text in the message.
                MessageBox.Show(@"検索キーワードに不正な内容が設定されました。" + "\n" + ex.ToString(), "検索エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            //カーソルは常に戻す
            Cursor.Current = Cursors.Default;
        }

        ///<summary>
        ///ヒットした中から、最適な出力を探して、その文書を表示する。
        ///</summary>
        private string GetFindContent(string keyword, string content) 
        {
            try
            {
                //オリジナルのコンテンツ
                string SourceContent = content;

                //検索テキスト（小文字に変換済み）
                string srchContent = content.ToLower();

                //検索キーワード（小文字に変換済み）
                string srchKeyword = keyword.ToLower();

                /////キーワードにクエリレベルの演算子とかを抜く
                string ignoreRegrexWords = @"[" + IgnoreRegrexWords + @"]";
                SourceContent = Regex.Replace(SourceContent, ignoreRegrexWords, "");
                srchContent = Regex.Replace(srchContent, ignoreRegrexWords, "");
                //スペースが消えると困るので、キーワードにあるRegrexはAnd(空白）に置換してます。
                srchKeyword = Regex.Replace(srchKeyword, ignoreRegrexWords, " ");


                //キーワードがブランクの時は、先頭X文字だけ取得する
                if (string.IsNullOrWhiteSpace(keyword)) { 
                
                    // With no keyword, the first prefix-plus-postfix characters are returned: with
                    // 20 and 30, content of 40 characters is returned whole and longer content is
                    // cut to 50.
                    int contentlength = (content.Length > HitContentPrefixLength + HitContentPostfixLength) ? HitContentPrefixLength + HitContentPostfixLength : content.Length;
                    return content.Substring(0, contentlength);
                }


                // Terms are tried in order, and the excerpt comes from the first one that is
                // found.
                foreach (var keys in srchKeyword.Split(' '))
                {
                    if (!string.IsNullOrWhiteSpace(keys))
                    {
                        ////キーワードをcontentのなかから、最初に見つかった場所をピックアップして、返す
                        int indexof = srchContent.IndexOf(keys);


                        //「NOT_INDEX」などで大文字小文字を無視して検索した場合や、
                        //全角英数字（１００検索など）の対象文字を無視して検索した場合に、
                        //元の文字列から探す
                        if (indexof == -1)
                        {
                            // Converting content and term to full-width with the Japanese locale
                            // 1041 lets a half-width term match full-width text and the reverse;
                            // the wide forms of the operator characters are then removed in the
                            // same way.
                            SourceContent = Strings.StrConv(SourceContent, VbStrConv.Wide, 1041);
                            srchContent = Strings.StrConv(srchContent, VbStrConv.Wide, 1041);
                            // From here on the term is searched in its full-width form, and the
                            // converted content stays in place for the later terms.
                            srchKeyword = Strings.StrConv(keys, VbStrConv.Wide, 1041);
                            var ignoreWideWords = @"["+ Strings.StrConv(Regex.Unescape(IgnoreRegrexWords), VbStrConv.Wide, 1041) + @"]";
                            SourceContent = Regex.Replace(SourceContent, ignoreWideWords, "");
                            srchContent = Regex.Replace(srchContent, ignoreWideWords, "");
                            srchKeyword = Regex.Replace(srchKeyword, ignoreWideWords, " ");
                            indexof = srchContent.IndexOf(srchKeyword);
                        }

                        if (indexof != -1)
                        {
                            int indexFrom = ((indexof - HitContentPrefixLength) > 0) ? indexof - HitContentPrefixLength : 0;
                            // The length is twice the postfix plus the term length, capped at the
                            // end of the text. With prefix 20, postfix 30, term "abc" at 50 and
                            // 200 characters, the excerpt starts at 30 and is 63 characters long;
                            // at offset 5 it starts at 0.
                            int indexTo = (srchContent.Length >= indexFrom + (HitContentPostfixLength * 2 + keys.Length)) ? HitContentPostfixLength * 2 + keys.Length : srchContent.Length - indexFrom;
                            // The excerpt is converted back to half-width before it is shown, so
                            // full-width letters and digits appear narrow.
                            return Strings.StrConv(SourceContent.Substring(indexFrom,
                                indexTo                    
                                ), VbStrConv.Narrow, 1041);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "検索エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Reached when no term is found in the content, and after an error has been shown.
            return "内容不明";

        }

        ///<summary>
        ///クリアボタン押下時
        ///</summary>
        private void Clear_Click(object sender, EventArgs e)
        {
            this.Keyword.Text = "";
            this.IndexPath.Text = IndexDir.Split(',')[0];             //初期値に変更
            this.TargetDir.Text = "";
            this.TargetFileName.Text = "";
            this.lblResultCount.Text = "";
            this.gridView.Rows.Clear();
            if (this.gridView.SortedColumn != null)
            {
                // Rows.Clear keeps SortedColumn, so only the arrow is hidden; the next search
                // still sorts by that column.
                this.gridView.SortedColumn.HeaderCell.SortGlyphDirection = SortOrder.None;		//ソートの▲▼を消す
            }
        }

        ///<summary>
        ///インデックス構築ボタン押下時
        ///</summary>
        private void Index_Click(object sender, EventArgs e)
        {
            lblResultCount.Text = "";
            // Only an explicit No cancels; closing the dialog any other way also goes ahead.
            if (MessageBox.Show(@"構築されているインデックスファイルは削除されます。よろしいですか？", "注意", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
            {
                return;
            }

            //一時間がかかる場合があるのでビジーカーソル表示
            FullTextSearchIndexer.FullTextSearchIndexer indexer = new FullTextSearchIndexer.FullTextSearchIndexer();

            lblResultCount.Text = @"インデックス構築中・・・しばらくお待ちください。";
            Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            this.Refresh();
            try
            {
                // The index goes to the folder currently in the combo box, not always the
                // configured default.
                indexer.CreateIndex(this.IndexPath.Text, GetIndexTargetDirectory(PrefixIndexTargetDirectoryKeyName).ToArray());
            }
            finally
            {
                // The cursor is restored even on failure; an exception skips the completion text
                // below and goes to the caller.
                Cursor.Current = Cursors.Default;
            }
            lblResultCount.Text = @"インデックス構築完了！";

        }

        /// <summary>
        /// インデックス対象フォルダ名を取得
        /// </summary>
        /// <param name="startWithKeyName">対象フォルダのプレフィックスキー</param>
        /// <returns>対象フォルダ一覧</returns>
        private static IEnumerable<string> GetIndexTargetDirectory(string startWithKeyName)
        {
            // A lazy iterator over all appSettings keys; nothing is read until ToArray in
            // Index_Click enumerates it.
            foreach (var key in ConfigurationManager.AppSettings.Keys)
            {
                var keyName = key as string;
                if ((!keyName.StartsWith(startWithKeyName)))
                {
                    continue;
                }

                // 設定値を取得
                var targetDirectory = ConfigurationManager.AppSettings[keyName];
                // Keys that match the prefix but have an empty value are skipped, so a blank entry
                // adds no folder.
                if (string.IsNullOrEmpty(targetDirectory))
                {
                    continue;
                }

                yield return targetDirectory;
            }
        }
        ///<summary>
        ///ヘッダーの在「フォルダを開く」や「ファイルを開く」を押下したときのイベント
        ///</summary>
        private void gridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            var senderGrid = (DataGridView)sender;

            var link = "";
            if (senderGrid.Columns[e.ColumnIndex].Name == "OpenFile"
                && e.RowIndex >= 0 && e.RowIndex < senderGrid.RowCount)
            {
                // The file path is the folder in column 5 joined with the file name in column 4,
                // the cells FullTextSearch filled.
                link = Path.Combine((string)(senderGrid)[5, e.RowIndex].Value, (string)(senderGrid)[4, e.RowIndex].Value);
            }
            else if (senderGrid.Columns[e.ColumnIndex].Name == "OpenFolder"
                && e.RowIndex >= 0 && e.RowIndex < senderGrid.RowCount)
            {
                link = (string)(senderGrid)[5, e.RowIndex].Value;
            }

            if (!string.IsNullOrWhiteSpace(link))
            {
                // The path is URL-decoded, and the launch runs on a worker task so the shell call
                // does not hold up the grid.
                Task.Run(() => OpenWithShell(HttpUtility.UrlDecode(link)));
            }
        }

        ///<summary>
        ///ファイル・フォルダ・URLを既定のアプリで開く。
        ///Mono の Process.Start(パス) は xdg-open に渡せないため、Windows 以外では xdg-open を直接起動する。
        ///</summary>
        private static void OpenWithShell(string target)
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    // The target is wrapped in double quotes so paths with spaces reach xdg-open
                    // as one argument.
                    Process.Start("xdg-open", "\"" + target + "\"");
                }
                else
                {
                    // On the .NET Framework, Process.Start with a path goes through the shell,
                    // which opens the default program for the file, folder or URL.
                    Process.Start(target);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + target, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        ///<summary>
        ///Gridのサイズを変更したとき
        ///</summary>
        private void gridView_SizeChanged(object sender, EventArgs e)
        {
        }

        private void linkLuceneSite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The query syntax link comes from the LuceneQueryLink setting and opens the same way
            // as grid paths.
            Task.Run(() => OpenWithShell(HttpUtility.UrlDecode(QueryLink)));
        }
        #endregion

        #region ダイアログボタン
        /// <summary>
        /// インデックスパス選択ボタンを押したときのイベント
        /// </summary>
        private void btnIndexPath_Click(object sender, EventArgs e)
        {
            ShowFolderDialog(IndexPath);
        }

        /// <summary>
        /// 対象ディレクトリ選択用ボタンを押したときのイベント
        /// </summary>
        private void btnDir_Click(object sender, EventArgs e)
        {
            ShowFolderDialog(TargetDir);
        }

        /// <summary>
        /// ファイル名ボタンを押したときのイベント
        /// </summary>
        private void btnFileName_Click(object sender, EventArgs e)
        {
            ShowFileDialog(TargetFileName);
        }

        /// <summary>
        /// TextBoxの情報を初期値に、ファイルを選択して、TextBoxに戻す
        /// </summary>
        private void ShowFileDialog(TextBox textbox)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.FileName = textbox.Text;
            dialog.RestoreDirectory = true;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Only the file name is kept, without its folder, so the field holds a name for
                // the search and not a full path.
                textbox.Text = Path.GetFileName(dialog.FileName);
            }
        }
        /// <summary>
        /// TextBoxの情報を初期値に、フォルダを選択して、TextBoxに戻す
        /// </summary>
        private void ShowFolderDialog(TextBox textbox)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            // The current text becomes the starting folder; choosing OK replaces it, and Cancel
            // leaves the field unchanged.
            dialog.SelectedPath = textbox.Text;
            dialog.ShowNewFolderButton = false;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                textbox.Text = dialog.SelectedPath;
            }
        }
        /// <summary>
        /// ComboBoxの情報を初期値に、フォルダを選択して、特定のComboBoxに戻す
        /// </summary>
        private void ShowFolderDialog(ComboBox combobox)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            // The same as the TextBox overload, but for the editable index path combo box; the
            // chosen folder becomes its text and is not added to its item list.
            dialog.SelectedPath = combobox.Text;
            dialog.ShowNewFolderButton = false;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                combobox.Text = dialog.SelectedPath;
            }
        }
        #endregion
    }
}
