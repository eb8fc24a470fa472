/*
 * These tests open the real search form on its own STA thread, find its controls by name and drive
 * them with clicks, key handling and protected event methods called by reflection. Each instance
 * rebuilds a small document folder and index at fixed paths, which works because xUnit runs one
 * class's tests one at a time. Modal dialogs are answered by a Forms timer. Shell opens are
 * checked through the log that the stub xdg-open writes to the file named by XDG_OPEN_LOG.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using FullTextSearchApplication;
using Xunit;

namespace FullTextSearch.Tests
{
    /// <summary>
    /// Program が起動するのと同じ FullTextSearchForm を Xvfb 上で開き、コントロールを名前で探して操作する
    /// </summary>
    public class FormTests : IDisposable
    {
        // テスト用 App.config の設定に合わせたフォルダ
        private static readonly string Docs = Path.GetFullPath("formdocs");
        private static readonly string IndexPath = Path.GetFullPath("formindex");
        private static readonly string OpenLog = Path.GetFullPath("xdg-open.log");

        static FormTests()
        {
            // README の起動コマンドと同じく stubs/ の xdg-open を PATH の先頭に置く
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs"));
            // The stub folder is prepended so its xdg-open is found before any installed one; both
            // variables are set on this process, so the openers the form launches inherit them.
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("XDG_OPEN_LOG", OpenLog);
        }

        public FormTests()
        {
            // Removes anything an interrupted earlier run left behind, so the folders and index
            // start empty.
            Dispose();
            Directory.CreateDirectory(Path.Combine(Docs, "sub"));
            File.WriteAllText(Path.Combine(Docs, "old.txt"), "the old fox in a file");
            // A fixed write time lets the date column be compared exactly and makes old.txt sort
            // after the freshly written new.txt.
            File.SetLastWriteTime(Path.Combine(Docs, "old.txt"), new DateTime(2020, 1, 2, 3, 4, 5));
            File.WriteAllText(Path.Combine(Docs, "sub", "new.txt"), "全角のＡＢＣとfox");
            new FullTextSearchIndexer.FullTextSearchIndexer().CreateIndex(IndexPath, Docs);
        }

        public void Dispose()
        {
            foreach (var dir in new[] { Docs, IndexPath }.Where(Directory.Exists))
            {
                Directory.Delete(dir, true);
            }
            File.Delete(OpenLog);
        }

        /// <summary>
        /// 画面のスレッドでフォームを開いて、テストを実行する
        /// </summary>
        private static void WithForm(Action<Form> test)
        {
            Exception error = null;
            // The form gets its own thread, set to STA before Start as Windows Forms requires; any
            // error is carried out and rethrown on the test's thread.
            var thread = new Thread(() =>
            {
                try
                {
                    using (var form = new FullTextSearchForm())
                    {
                        form.Show();
                        // Pumps the messages queued by Show, so load-time setup such as the title
                        // and focus is done before the test looks.
                        Application.DoEvents();
                        test(form);
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
            {
                // Capture keeps the original stack trace, so a failed Assert inside test reports
                // where it failed.
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches all nested controls; Single fails when a name is missing or repeated, so a
            // renamed control breaks the test at once.
            return (T)form.Controls.Find(name, true).Single();
        }

        private static void Click(Form form, string name)
        {
            Find<Button>(form, name).PerformClick();
        }

        /// <summary>
        /// action の間に開いたダイアログに answer で答え、その「タイトル:本文」を返す（開かなければ null）
        /// </summary>
        private static string Answer(DialogResult answer, Action action)
        {
            string seen = null;
            // The Forms timer ticks on this thread, which is blocked inside action; it fires while
            // a modal dialog's loop pumps messages, so a tick finds that dialog and closes it, and
            // seen stays null if none opens.
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                    if (dialog != null)
                    {
                        // The text comes from the non-public msgbox_text field when the dialog
                        // type has one; otherwise only the title and colon are kept.
                        var message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        seen = dialog.Text + ":" + (message == null ? "" : message.GetValue(dialog));
                        if (answer == DialogResult.OK && dialog.AcceptButton != null)
                        {
                            // ファイル・フォルダのダイアログは、OK ボタンで選択を確定する
                            dialog.AcceptButton.PerformClick();
                        }
                        else
                        {
                            // Setting DialogResult on a modal form closes it and becomes the value
                            // ShowDialog returns.
                            dialog.DialogResult = answer;
                        }
                    }
                };
                timer.Start();
                action();
            }
            return seen;
        }

        private static object[][] Rows(Form form)
        {
            // Returns each row's cell values; the tests read column 1 and 2 as the folder and file
            // open buttons, 3 as write time, 4 as name, 5 as folder and 6 as excerpt.
            return Find<DataGridView>(form, "gridView").Rows.Cast<DataGridViewRow>()
                .Select(row => row.Cells.Cast<DataGridViewCell>().Select(cell => cell.Value).ToArray()).ToArray();
        }

        [Fact]
        public void StartsWithTitleIndexPathsAndCursorInKeyword()
        {
            WithForm(form =>
            {
                Assert.StartsWith("ぜんぶんけんさくん Ver.", form.Text);
                var indexPath = Find<ComboBox>(form, "IndexPath");
                // The combo starts on the first path in the test configuration, kept as the
                // relative name; later tests put the full IndexPath in its place.
                Assert.Equal("formindex", indexPath.Text);
                Assert.Equal(new object[] { "formindex", "otherindex" }, indexPath.Items.Cast<object>().ToArray());
                Assert.Same(Find<TextBox>(form, "Keyword"), form.ActiveControl);
            });
        }

        [Fact]
        public void KeywordSearchByButtonAndEnterFillsTheGridNewestFirst()
        {
            WithForm(form =>
            {
                Find<ComboBox>(form, "IndexPath").Text = IndexPath;
                // 半角のキーワードで、内容の全角の文字を探して、半角にして出す
                Find<TextBox>(form, "Keyword").Text = "abc";
                form.ActiveControl = Find<TextBox>(form, "Keyword");
                // Calls the protected ProcessDialogKey with Return while Keyword is active, the
                // route an Enter press takes, so Enter must start a search.
                form.GetType().GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { Keys.Return });
                // The half-width keyword abc finds the full-width ＡＢＣ, and the excerpt shows it
                // converted to half-width.
                Assert.Equal("全角のABCとfo", Rows(form).Single()[6]);

                Find<TextBox>(form, "Keyword").Text = "fox";
                Click(form, "Search");

                var rows = Rows(form);
                Assert.Equal(2, rows.Length);
                // new.txt comes first because its write time is now and old.txt's is 2020;
                // Skip(4).Take(2) are the name and folder columns.
                Assert.Equal(new object[] { "new.txt", Path.Combine(Docs, "sub") }, rows[0].Skip(4).Take(2).ToArray());
                Assert.Equal(new object[] { "フォルダ", "ファイル", "2020/01/02 03:04:05", "old.txt", Docs, "ld fox in" },
                    rows[1].Skip(1).Take(6).ToArray());
                // The label shows the time with two decimals, three spaces, then the hit count.
                Assert.Matches(new Regex(@"^検索時間:\d+\.\d\d秒   ヒット件数:2$"), Find<Label>(form, "lblResultCount").Text);
            });
        }

        [Fact]
        public void FolderOrFileNameAloneFindsThoseFiles()
        {
            WithForm(form =>
            {
                Find<ComboBox>(form, "IndexPath").Text = IndexPath;
                Find<TextBox>(form, "TargetDir").Text = "sub";
                Click(form, "Search");
                // Without a keyword the excerpt keeps the full-width ＡＢＣ, unlike the keyword
                // search in the test above.
                Assert.Equal("全角のＡＢＣ", Rows(form).Single()[6]);

                Find<TextBox>(form, "TargetDir").Text = "";
                Find<TextBox>(form, "TargetFileName").Text = "old.txt";
                Click(form, "Search");
                Assert.Equal("old.txt", Rows(form).Single()[4]);
            });
        }

        [Fact]
        public void MissingOrWrongConditionsShowTheirErrors()
        {
            WithForm(form =>
            {
                var indexPath = Find<ComboBox>(form, "IndexPath");
                indexPath.Text = "";
                // The checks are met in order: empty path, then missing folder, then no condition,
                // then an unparsable keyword, each shown in a dialog answered with OK.
                Assert.Equal("エラー:インデックスパスは必須入力です。", Answer(DialogResult.OK, () => Click(form, "Search")));
                indexPath.Text = Path.Combine(Docs, "none");
                Assert.StartsWith("エラー:インデックスパスに指定されたフォルダが存在しません。", Answer(DialogResult.OK, () => Click(form, "Search")));
                indexPath.Text = IndexPath;
                Assert.Equal("エラー:検索条件は、最低１つは指定してください。", Answer(DialogResult.OK, () => Click(form, "Search")));
                Find<TextBox>(form, "Keyword").Text = "fox AND (";
                Assert.StartsWith("検索エラー:検索キーワードに不正な内容が設定されました。", Answer(DialogResult.OK, () => Click(form, "Search")));
                Assert.Equal("", Find<Label>(form, "lblResultCount").Text);
            });
        }

        [Fact]
        public void ClearEmptiesFieldsGridAndLabel()
        {
            WithForm(form =>
            {
                Find<ComboBox>(form, "IndexPath").Text = IndexPath;
                Find<TextBox>(form, "Keyword").Text = "fox";
                Find<TextBox>(form, "TargetDir").Text = "sub";
                Find<TextBox>(form, "TargetFileName").Text = "new.txt";
                Click(form, "Search");
                Assert.Single(Rows(form));

                Click(form, "Clear");
                // Clear puts back the configured default index path instead of emptying it.
                Assert.Equal("formindex", Find<ComboBox>(form, "IndexPath").Text);
                Assert.All(new[] { "Keyword", "TargetDir", "TargetFileName" }, name => Assert.Equal("", Find<TextBox>(form, name).Text));
                Assert.Empty(Rows(form));
                Assert.Equal("", Find<Label>(form, "lblResultCount").Text);
            });
        }

        [Fact]
        public void IndexButtonAsksThenBuildsTheConfiguredFolders()
        {
            // Docs/../formindex/built resolves inside IndexPath, so deleting IndexPath in Dispose
            // also removes it.
            string newIndex = Path.Combine(Docs, "..", "formindex", "built");
            WithForm(form =>
            {
                Find<ComboBox>(form, "IndexPath").Text = newIndex;
                Assert.NotNull(Answer(DialogResult.No, () => Click(form, "Index")));
                Assert.False(Directory.Exists(newIndex));

                // After Yes, the folders from the test configuration are indexed into the path in
                // the combo, and a search there then finds both fox files.
                Assert.NotNull(Answer(DialogResult.Yes, () => Click(form, "Index")));
                Assert.Equal("インデックス構築完了！", Find<Label>(form, "lblResultCount").Text);
                Find<TextBox>(form, "Keyword").Text = "fox";
                Click(form, "Search");
                Assert.Equal(2, Rows(form).Length);
            });
        }

        [Fact]
        public void OpenButtonsAndLinkHandTheirTargetToTheOpener()
        {
            WithForm(form =>
            {
                Find<ComboBox>(form, "IndexPath").Text = IndexPath;
                Find<TextBox>(form, "TargetFileName").Text = "old.txt";
                Click(form, "Search");
                var grid = Find<DataGridView>(form, "gridView");
                // OnCellContentClick is protected, so it is invoked directly, as a click on column
                // 1, then column 2, of row 0 would.
                var onClick = typeof(DataGridView).GetMethod("OnCellContentClick", BindingFlags.NonPublic | BindingFlags.Instance);
                onClick.Invoke(grid, new object[] { new DataGridViewCellEventArgs(1, 0) });
                onClick.Invoke(grid, new object[] { new DataGridViewCellEventArgs(2, 0) });
                var link = Find<LinkLabel>(form, "linkLuceneSite");
                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
            });

            // Column 1 opens the folder, column 2 the file and the link its URL; lines are
            // compared sorted because the openers may finish in any order.
            var expected = new[] { Docs, Path.Combine(Docs, "old.txt"), "https://lucene.apache.org/core/3_0_3/queryparsersyntax.html" };
            // Waits up to 100 × 100 ms, about ten seconds, for the three log lines, since the
            // openers may still be writing after the form has closed.
            for (int i = 0; i < 100 && (!File.Exists(OpenLog) || File.ReadAllLines(OpenLog).Length < 3); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(expected.Select(target => "xdg-open: " + target).OrderBy(s => s), File.ReadAllLines(OpenLog).OrderBy(s => s));
        }

        [Fact]
        public void DialogButtonsPutTheChoiceIntoTheirFields()
        {
            WithForm(form =>
            {
                Find<TextBox>(form, "TargetFileName").Text = Path.Combine(Docs, "old.txt");
                Assert.NotNull(Answer(DialogResult.OK, () => Click(form, "btnFileName")));
                // OK on the file dialog leaves only the file name in the field, while the folder
                // dialog below keeps the full path.
                Assert.Equal("old.txt", Find<TextBox>(form, "TargetFileName").Text);

                Find<TextBox>(form, "TargetDir").Text = Docs;
                Assert.NotNull(Answer(DialogResult.OK, () => Click(form, "btnDir")));
                Assert.Equal(Docs, Find<TextBox>(form, "TargetDir").Text);
            });
        }
    }
}
