/*
 * These tests write a fresh document tree under a unique temporary folder and build an index with
 * the static MergeMode set per call. They then search it through FullTextIndexSearcher with
 * optional folder and file-name conditions. The documents cover Japanese text, a file longer than
 * the IFilter buffer, a generated two-line PDF, an unlisted extension and a ~$ temporary file. One
 * test runs the indexer executable without arguments and checks its output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FullTextSearcher;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace FullTextSearch.Tests
{
    /// <summary>
    /// インデクサーで一時フォルダの索引を作り、FullTextIndexSearcher で検索する
    /// </summary>
    public class IndexerTests : IDisposable
    {
        /// <summary>
        /// A GUID per instance keeps each test's folder apart from every other run.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "ftstest-" + Guid.NewGuid().ToString("N"));
        private string Docs { get { return Path.Combine(root, "docs"); } }
        private string Index { get { return Path.Combine(root, "index"); } }

        static IndexerTests()
        {
            // 索引は UTC で日時を持つので、ローカル時刻が UTC と違う環境で確かめる
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            // Cached zone data would keep the previous local zone, so it is cleared after TZ
            // changes.
            TimeZoneInfo.ClearCachedData();
        }

        public IndexerTests()
        {
            Write("日本語/全文.txt", "これは全文検索のテストです。");
            Write("english/fox.txt", "The quick brown fox");
            Write("english/other.xyz", "zebra in an unlisted extension");
            Write("english/~$fox.txt", "zebra in a temporary file");
            // IFilter のバッファ（4096 文字）を越えるテキスト
            Write("english/long.txt", string.Join(" ", Enumerable.Repeat("filler", 1000)) + " tailword");
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            var page = builder.AddPage(PageSize.A4);
            // Two text runs 20 points apart make two lines; searching lineend and nextline
            // separately checks that the words are not joined into one token.
            page.AddText("portable lineend", 12, new UglyToad.PdfPig.Core.PdfPoint(50, 700), font);
            page.AddText("nextline", 12, new UglyToad.PdfPig.Core.PdfPoint(50, 680), font);
            File.WriteAllBytes(Path.Combine(Docs, "english", "doc.pdf"), builder.Build());
        }

        public void Dispose()
        {
            // MergeMode is static, so it is reset to keep one test's mode out of the next.
            FullTextSearchIndexer.FullTextSearchIndexer.MergeMode = null;
            Directory.Delete(root, true);
        }

        private void Write(string name, string text)
        {
            string path = Path.Combine(Docs, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        private void CreateIndex(string mergeMode = null)
        {
            FullTextSearchIndexer.FullTextSearchIndexer.MergeMode = mergeMode;
            new FullTextSearchIndexer.FullTextSearchIndexer().CreateIndex(Index, Docs);
        }

        private FullTextSearchResult Search(string keyword, string dir = null, string file = null)
        {
            return new FullTextIndexSearcher().Search(Index, keyword, 100, dir, file);
        }

        private string[] Names(string keyword, string dir = null, string file = null)
        {
            // Sorted so that results compare regardless of hit order.
            return Search(keyword, dir, file).FileInfoList.Select(f => f.FileName).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void IndexedFilesAreFoundWithEveryField()
        {
            CreateIndex();

            var result = Search("fox");
            Assert.Equal(1, result.TotalHits);
            var info = result.FileInfoList.Single();
            string path = Path.Combine(Docs, "english", "fox.txt");
            Assert.Equal(path, info.FilePath);
            Assert.Equal(Path.GetDirectoryName(path), info.Directory);
            Assert.Equal("fox.txt", info.FileName);
            Assert.Equal(".txt", info.Extension);
            Assert.StartsWith("The quick brown fox", info.Content);
            // 19 is the byte count of the 19 ASCII characters written.
            Assert.Equal(19, info.FileSize);
            var written = File.GetLastWriteTime(path);
            // The index keeps whole seconds, so sub-second ticks are cut: 10:20:30.734 becomes
            // 10:20:30; both sides are local time while TZ is Asia/Tokyo.
            Assert.Equal(written.AddTicks(-(written.Ticks % TimeSpan.TicksPerSecond)), info.LastWriteTime);

            Assert.Equal(new[] { "全文.txt" }, Names("全文検索"));
            // The same characters in reverse find nothing, so a Japanese keyword matches only in
            // its written order.
            Assert.Empty(Names("検索全文"));
            Assert.Equal(new[] { "doc.pdf" }, Names("lineend"));
            Assert.Equal(new[] { "doc.pdf" }, Names("nextline"));
            // 1000 fillers and 999 spaces make 6999 characters, plus 9 for " tailword", 7008 in
            // all, so tailword lies past the first 4096.
            Assert.Equal(new[] { "long.txt" }, Names("tailword"));
            // 対象外の拡張子と "~$" で始まる一時ファイルは索引に入らない
            Assert.Empty(Names("zebra"));
        }

        [Fact]
        public void QuerySyntaxAndFolderAndFileConditions()
        {
            CreateIndex();

            Assert.Equal(new[] { "fox.txt" }, Names("qu*"));
            Assert.Equal(new[] { "fox.txt", "全文.txt" }, Names("fox OR 全文検索"));
            Assert.Empty(Names("fox AND 全文検索"));
            // With no keyword, the folder condition alone returns the three indexed english files;
            // other.xyz and ~$fox.txt are absent.
            Assert.Equal(new[] { "doc.pdf", "fox.txt", "long.txt" }, Names(null, "english"));
            Assert.Equal(new[] { "fox.txt" }, Names(null, null, "fox.txt"));
            Assert.Equal(new[] { "fox.txt" }, Names("fox", "english", "fox.txt"));
            // The keyword and folder conditions must both hold.
            Assert.Empty(Names("fox", "日本語"));
        }

        [Fact]
        public void MergeModeUpdatesAndRebuildDropsOldFiles()
        {
            CreateIndex("true");
            Write("english/fox.txt", "The slow grey wolf");
            File.Delete(Path.Combine(Docs, "日本語", "全文.txt"));
            CreateIndex("true");

            // Merging re-indexes the changed fox.txt but keeps the deleted 全文.txt; a plain rebuild
            // then drops it.
            Assert.Equal(new[] { "fox.txt" }, Names("wolf"));
            Assert.Empty(Names("quick"));
            Assert.Equal(new[] { "全文.txt" }, Names("全文検索"));

            CreateIndex();
            Assert.Empty(Names("全文検索"));
        }

        [Fact]
        public void ReplaceDirectoryRewritesStoredPaths()
        {
            var indexer = new FullTextSearchIndexer.FullTextSearchIndexer();
            indexer.ReplaceKeywords.Add(Docs, @"\\server\share");
            indexer.CreateIndex(Index, Docs);

            // Only the Docs prefix is replaced; the rest keeps this platform's separator.
            Assert.Equal(@"\\server\share/english/fox.txt", Search("fox").FileInfoList.Single().FilePath);
        }

        [Fact]
        public void IndexerWithoutTargetDirectoryTellsTheUser()
        {
            string exe = typeof(FullTextSearchIndexer.FullTextSearchIndexer).Assembly.Location;
            var start = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            // C.UTF-8 gives the child a UTF-8 locale for its Japanese output.
            start.EnvironmentVariables["LANG"] = "C.UTF-8";
            using (var process = Process.Start(start))
            {
                // Reading all output before WaitForExit keeps a full pipe from blocking the child.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Contains("インデックス対象ディレクトリが取得出来ませんでした。", output);
                // Run with no arguments, the indexer must report the missing target folder and
                // stop before indexing starts.
                Assert.DoesNotContain("作成開始", output);
            }
        }
    }
}
