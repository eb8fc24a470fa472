/*
 * Walks configured directory trees, extracts text from files with chosen extensions and writes one
 * Lucene document per file into an on-disk index. CreateIndex opens the index as a fresh build or
 * an append, depending on MergeMode. AddDocuments then runs three activities together: AddQueue
 * fills fileQueue on one pool thread, OutputProgress prints progress on another, and the calling
 * thread drains the queue. They share the queue, its lock, isEntryQueueAllFiles and the counters,
 * and draining ends only after the producer sets the flag and the queue is empty. Each file's
 * extraction is its own task bounded by a timeout, and the index is merged to one segment at the
 * end.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using FullTextSearchIndexer.Filter;
using Lucene.Net.Analysis.Cjk;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Store;
using Lucene.Net.Search;
using PdfiumViewer;
using log4net;
using Lucene.Net.Analysis.Miscellaneous;

namespace FullTextSearchIndexer
{
    public class FullTextSearchIndexer
    {

        public static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const string TempFileNamePrefix = "~$";

        /// <summary>
        /// These settings are read once when the type is first used; a missing key leaves the field
        /// null.
        /// </summary>
        public static readonly string IndexDir = ConfigurationManager.AppSettings["FullTextSearch.IndexDirectory"];
        public static string IndexExtension = ConfigurationManager.AppSettings["FullTextSearch.TargetExtension"];
        /// <summary>
        /// Static, so it is shared by every instance; the constructor fills it with lower-case
        /// extensions that start with a dot, and the HashSet ignores repeats.
        /// </summary>
        public static HashSet<string> IndexingExtentionSet = new HashSet<string>();
        public static string ExtractWaitSecond = ConfigurationManager.AppSettings["FullTextSearch.ExtractWaitSecond"];
        public static string MergeMode = ConfigurationManager.AppSettings["FullTextSearch.MergeMode"];

        public long ProcessCount { get; set; }
        /// <summary>
        /// Set by the producer once every directory is listed; volatile so that the drain and
        /// progress loops on other threads see the change.
        /// </summary>
        public volatile bool isEntryQueueAllFiles = false;
        /// <summary>
        /// Queue&lt;T&gt; is not thread-safe, so every Enqueue and Dequeue takes the lock on its
        /// SyncRoot; 100000 is only the initial capacity.
        /// </summary>
        public Queue<string> fileQueue = new Queue<string>(100000);
        /// <summary>
        /// Grows while the producer is still scanning, so progress percentages are relative to the
        /// files found so far.
        /// </summary>
        public int allFilesCount = 0;
        /// <summary>
        /// Snapshot of fileQueue.Count that both loop conditions write.
        /// </summary>
        public int queueCount = 0;

        /// <summary>
        /// Started in the constructor, so the remaining-time estimate counts from object creation,
        /// including the countdown in Main.
        /// </summary>
        private Stopwatch sw = new Stopwatch();

        /// <summary>
        /// Substring pairs that rewrite each path before it is stored; the caller assigns them
        /// after construction.
        /// </summary>
        public Dictionary<string, string> ReplaceKeywords { get; set; }
        bool _mergeMode = false;

        private bool IsMerge { get { return _mergeMode; } }

        private string IndexDirectory { get; set; }

        public string[] Extensions { get; set; }


        public FullTextSearchIndexer()
        {
            sw.Start();
            // A missing or unparsable MergeMode setting means a full rebuild.
            if (!bool.TryParse(MergeMode, out _mergeMode))
            {
                _mergeMode = false;
            }

            // The default list is replaced wholesale when TargetExtension is non-blank. For
            // example, "pdf, .DOCX" puts .pdf and .docx in the set, while Extensions keeps the raw
            // entries for display.
            Extensions = new[] { "txt", "xls", "xlsx", "xlsm", "ppt", "pptx", "pptm", "doc", "docx", "docm", "pdf" };
            if (!string.IsNullOrWhiteSpace(IndexExtension))
            {
                Extensions = IndexExtension.Split(',');
            }
            foreach(string extension in Extensions)
            {
                // Blank entries, such as the one a trailing comma produces, are skipped.
                if (!string.IsNullOrWhiteSpace(extension))
                {
                    string word = extension.Trim().ToLower();
                    if (!word.StartsWith("."))
                    {
                        word = "." + word;
                    }
                    IndexingExtentionSet.Add(word);
                }
            }

            ReplaceKeywords = new Dictionary<string, string>();
        }

        public void CreateIndex(string indexDir, params string[] targetDirs)
        {
            Logger.Info("インデックス作成 START");
            // An empty argument falls back to the configured IndexDir.
            if (string.IsNullOrEmpty(indexDir))
            {
                indexDir = IndexDir;
            }
            IndexDirectory = indexDir;

            // Stays true unless an index already exists and merge mode is on; in that case
            // documents are appended to it.
            bool createFlag = true;
            using (Lucene.Net.Store.Directory dir = FSDirectory.Open(IndexDirectory))
            {
                if (DirectoryReader.IndexExists(dir))
                {
                    // 新規作成モード
                    if (!IsMerge)
                    {
                        // Without merge mode, an existing index is discarded by deleting and
                        // recreating the whole folder, so any other files in it go too.
                        System.IO.Directory.Delete(indexDir, true);
                        System.IO.Directory.CreateDirectory(indexDir);
                    }
                    else
                    {// マージモード
                        createFlag = false;
                    }
                }

                // CJK tokenizing is wrapped in a per-field limit of 10000 tokens, so text past
                // that point in long files is not searchable.
                using (IndexWriter writer =
                    new IndexWriter(
                        dir
                        , new IndexWriterConfig(Lucene.Net.Util.LuceneVersion.LUCENE_30, new LimitTokenCountAnalyzer(new CJKAnalyzer(Lucene.Net.Util.LuceneVersion.LUCENE_30), 10000))
                        { OpenMode = createFlag ? OpenMode.CREATE : OpenMode.APPEND }))
                {
                    try
                    {
                        AddDocuments(writer, targetDirs);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(string.Format("エラー内容：{0}", ex.ToString().Replace("\r", "").Replace("\n", "")));
                    }
                    finally
                    {
                        Logger.Info("インデックス最適化 START");
                        // Runs in finally, so the index is merged to a single segment even when
                        // AddDocuments throws.
                        writer.ForceMerge(1);
                        Logger.Info("インデックス最適化 END");
                    }
                }
            }
            Logger.Info("インデックス作成 END");
        }

        void AddDocuments(IndexWriter writer, params string[] targetDirs)
        {
            // The wait per file is in milliseconds. It is 5000 without the setting and the setting
            // times 1000 with it; a value that is not a whole number gives 5 seconds.
            int timeoutMiliSecond = 5000;
            if (!string.IsNullOrWhiteSpace(ExtractWaitSecond))
            {
                if (!int.TryParse(ExtractWaitSecond.Trim(), out timeoutMiliSecond))
                {
                    timeoutMiliSecond = 5;
                }
                timeoutMiliSecond = timeoutMiliSecond * 1000;
            }

            // Neither task is awaited; the loop below coordinates with them only through the
            // queue, its lock and isEntryQueueAllFiles.
            Task.Run(() =>
            {
                AddQueue(targetDirs);
            });
            Task.Run(() =>
            {
                OutputProgress();
            });

            int allFileCount = 0;
            int fileCount = 0;

            // 登録完了フラグを先に読み、その後の件数で残りを確かめる（| で毎回件数も読む）
            while (!isEntryQueueAllFiles | (queueCount = fileQueue.Count) > 0)
            {
                try
                {
                    // The queue can be empty while the producer is still scanning, so the loop
                    // polls every 10 ms instead of exiting.
                    if (queueCount == 0)
                    {
                        Thread.Sleep(10);
                        continue;
                    }
                    string filePath = "";
                    #region  スレッド分
                    // Only this thread dequeues, so the non-zero count just read cannot drop to
                    // zero before Dequeue runs.
                    lock (((ICollection)fileQueue).SyncRoot)
                    {
                        filePath = fileQueue.Dequeue();
                    }

                    allFileCount++;
                    ProcessCount++;
                    Logger.Debug(string.Format("ファイル内容抽出中・・・{0}", filePath));
                    // Extraction runs on its own task so that a hanging file can be abandoned
                    // after the timeout; nothing cancels that task, so it keeps running in the
                    // background.
                    Task<Document> doc = Task.Run(() =>
                    {
                        return GetDocument(filePath);
                    });

                    if (!Task.WaitAll(new[] { doc }, timeoutMiliSecond))
                    {
                        Logger.Error(string.Format("対象ファイル：{0} エラー内容：既定時間を経過しても処理が完了しないため、スキップしました。", filePath));
                        continue;
                    }

                    // A null document means extraction or field building failed and was already
                    // logged, so the file counts in allFileCount but not in fileCount.
                    Document document = doc.Result;
                    if (document == null)
                    {
                        continue;
                    }
                    fileCount++;
                    // In merge mode, any earlier document with the same stored FilePath is deleted
                    // first, so reindexing a file replaces it instead of duplicating it.
                    if (IsMerge)
                    {
                        Term term = new Term("FilePath", document.Get("FilePath"));
                        writer.DeleteDocuments(term);
                    }
                    writer.AddDocument(document);
                    #endregion
                }
                catch (Exception ex)
                {
                    Logger.Error(string.Format("エラー内容：{0}", ex.ToString().Replace("\r", "").Replace("\n", "")));
                }
            }
            // Prints a final progress line, since the reporter may have stopped between its
            // 3-second updates.
            if (allFilesCount != 0)
            {
                WriteProgress(ProcessCount, allFilesCount);
            }

            Logger.Info(string.Format("対象ディレクトリ END   - 総ファイル数：{0}件 インデックス数：{1}", allFileCount.ToString("#,##0"), fileCount.ToString("#,##0")));
        }

        void OutputProgress()
        {
            // Ends on the same condition as the drain loop and prints every 3 seconds in the
            // meantime.
            while (!isEntryQueueAllFiles | (queueCount = fileQueue.Count) > 0)
            {
                if (allFilesCount != 0)
                {
                    WriteProgress(ProcessCount, allFilesCount);
                }
                Thread.Sleep(3000);
            }
        }

        /// <summary>
        /// Works from the shared ProcessCount and allFilesCount fields; for example, 250 of 1000
        /// gives 25.
        /// </summary>
        decimal GetPercent(long nowCount, long allCount)
        {
            return ProcessCount / (decimal)allFilesCount * 100;
        }

        string NumberFormat(long num)
        {
            // Adds thousands separators and right-aligns to 10 characters; for example, 1234567
            // becomes " 1,234,567".
            return num.ToString("#,##0").PadLeft(10);
        }

        void WriteProgress(long nowCount, long allCount)
        {
            try
            {
                // Returns before any division by zero: either nothing has been enqueued yet or no
                // file has been processed.
                if (allFilesCount == 0 || (nowCount / (decimal)allFilesCount) == 0)
                {
                    return;
                }
                // Remaining seconds equal elapsed whole seconds divided by the finished fraction,
                // minus elapsed. For example, 120 s with 300 of 1200 done gives 120 / 0.25 - 120 =
                // 360 s, shown as 6 minutes 0 seconds.
                var finTime =
                    (sw.ElapsedMilliseconds / 1000) / (nowCount / (decimal)allFilesCount)
                    - (sw.ElapsedMilliseconds / 1000);

                long min = (long)finTime / 60;
                long second = (long)finTime - min * 60;

                // The leading carriage return overwrites the same console line on each update.
                System.Console.Write("\r {0} / {1} 完了（{2}%）あと{3}分{4}秒",
                    NumberFormat(nowCount), NumberFormat(allCount),
                     ((int)GetPercent(nowCount, allCount)).ToString().PadLeft(3, ' '),
                     min.ToString().PadLeft(4, ' '),
                     second.ToString().PadLeft(2, ' '));
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("エラー内容：{0}", ex.ToString().Replace("\r", "").Replace("\n", "")));
            }
        }

        /// <summary>
        /// オリジナルのキューへ登録する
        /// </summary>
        /// <param name="targetDirs"></param>
        void AddQueue(params string[] targetDirs)
        {
            // Files are enqueued as soon as each directory is listed, so the consumer can start
            // before the scan ends; an error in one directory is logged and the scan continues
            // with the next.
            foreach (var dir in targetDirs)
            {
                int enqueueCount = 0;
                try
                {
                    foreach (var subDir in GetDirectoryList(dir))
                    {
                        try
                        {
                            foreach (var filePath in GetFileList(subDir))
                            {
                                var ext = Path.GetExtension(filePath).ToLower();
                                var filename = Path.GetFileName(filePath);
                                // Only configured extensions are taken, and names starting with
                                // TempFileNamePrefix are skipped as temporary files.
                                if (IndexingExtentionSet.Contains(ext) && !filename.StartsWith(TempFileNamePrefix))
                                {
                                    lock (((ICollection)fileQueue).SyncRoot)
                                    {
                                        fileQueue.Enqueue(filePath);
                                    }

                                    enqueueCount++;
                                    allFilesCount++;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(string.Format("エラー内容：{0}", ex.ToString().Replace("\r", "").Replace("\n", "")));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(string.Format("エラー内容：{0}", ex.ToString().Replace("\r", "").Replace("\n", "")));
                }
                Logger.Info(string.Format("対象ディレクトリ END   - {0} 総ファイル数：{1}件", dir, enqueueCount.ToString("#,##0")));
            }

            // Set only after every target is done, which lets the drain and progress loops finish
            // once the queue empties.
            isEntryQueueAllFiles = true;
        }





                /// <summary>
        /// ディレクトリリストを取得する。※ 再帰的に取得するよ
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        static IEnumerable<string> GetDirectoryList(string dir)
        {
            // Recursion is lazy and depth-first, and each subtree is yielded before its parent.
            // For example, root holding A, which holds B, yields B, then A, then root. An
            // unreadable directory is logged and yields only itself.
            var dirs = new string[0];
            try
            {
                dirs = System.IO.Directory.GetDirectories(dir);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("エラー内容：{0}", ex.ToString().Replace("\r", "").Replace("\n", "")));
            }

            foreach (var subDir in dirs)
            {
                foreach (var subsubDir in GetDirectoryList(subDir))
                {
                    yield return subsubDir;
                }
            }

            Logger.Debug(string.Format("ディレクトリ検索中・・・{0}", dir));
            yield return dir;
        }

        /// <summary>
        /// ファイルリストを取得する
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        static IEnumerable<string> GetFileList(string dir)
        {
            // An unreadable directory is logged and yields no files.
            var files = new string[0];
            try
            {
                files = System.IO.Directory.GetFiles(dir);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("エラー内容：{0}", ex.ToString().Replace("\r", "").Replace("\n", "")));
            }

            foreach (var file in files)
            {
                yield return file;
            }
        }

        
      
        Document GetDocument(string filePath)
        {
            try
            {
                // Null means extraction failed; an empty file still yields a document, because
                // GetContent turns a null result into an empty string.
                string content = GetContent(filePath);
                if (content == null)
                {
                    return null;
                }
                // Appending the path makes the path itself searchable through Content.
                content = content + " " + filePath;


                Document document = new Document();
                // FileInfo is built before the path is rewritten, so size and timestamp come from
                // the real file.
                var fileInfo = new FileInfo(filePath);

                // All stored fields use the rewritten path, so search results show the replacement
                // text rather than the scanned location.
                filePath = ReplaceFilePath(filePath);

                // FilePath is indexed as a single untokenized term, which the exact-match delete
                // in merge mode depends on.
                document.Add(new Field("FilePath", filePath, Field.Store.YES, Field.Index.NOT_ANALYZED));
                document.Add(new Field("Directory", Path.GetDirectoryName(filePath), Field.Store.YES, Field.Index.ANALYZED));
                document.Add(new Field("FileName", Path.GetFileName(filePath), Field.Store.YES, Field.Index.ANALYZED));
                document.Add(new Field("Extension", Path.GetExtension(filePath) ?? "", Field.Store.YES, Field.Index.ANALYZED));
                document.Add(new Field("Content", content, Field.Store.YES, Field.Index.ANALYZED));
                document.Add(new Field("FileSize", fileInfo.Length.ToString(), Field.Store.YES, Field.Index.ANALYZED));
                // The timestamp is stored as a sortable string at one-second resolution.
                document.Add(new Field("LastWriteTime", DateTools.DateToString(fileInfo.LastWriteTime, DateResolution.SECOND), Field.Store.YES, Field.Index.ANALYZED));

                return document;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("対象ファイル：{0} エラー内容：{1}", filePath, ex.ToString().Replace("\r", "").Replace("\n", "")));
                return null;
            }
        }
        string ReplaceFilePath(string filePath)
        {
            // Pairs are applied one after another in dictionary order, so a later replacement can
            // act on the output of an earlier one.
            foreach (string key in ReplaceKeywords.Keys)
            {
                filePath = filePath.Replace(key, ReplaceKeywords[key]);
            }
            return filePath;
        }

        string GetContent(string filePath)
        {
            try
            {
                var ext = Path.GetExtension(filePath).ToLower();
                // PDFs go through PdfReader, and every other extension goes through FilterReader.
                if (ext == ".pdf")
                {
                    using (PdfReader reader = new PdfReader(filePath))
                    {
                        return (reader.ReadToEnd() ?? "");
                    }
                }
                using (var reader = new FilterReader(filePath))
                {
                    return (reader.ReadToEnd() ?? "");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("対象ファイル：{0} エラー内容：{1}", filePath, ex.ToString().Replace("\r", "").Replace("\n", "")));
                return null;
            }
        }

    }

    public class NotifyCountEventArgs : EventArgs
    {
        public long RecordCount { get; set; }

        public NotifyCountEventArgs()
        {
        }
    }

}
