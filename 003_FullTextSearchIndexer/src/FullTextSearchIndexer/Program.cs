/*
 * Console entry point that reads target directories and path replacements from app settings and
 * prints the planned run. It then waits ten seconds so the run can be aborted, and builds the
 * index through FullTextSearchIndexer. Every setting whose key starts with the given prefix
 * counts, so several targets can be configured under keys that share the prefix.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;

namespace FullTextSearchIndexer
{
    class Program
    {
        public static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const String PrefixIndexTargetDirectoryKeyName = "FullTextSearch.TargetDirectory";
        private const String PrefixIndexReplaceDirectoryKeyName = "FullTextSearch.ReplaceDirectory";
        static void Main(string[] args)
        {
            Version appVer = Assembly.GetExecutingAssembly().GetName().Version;
            System.Console.WriteLine("インデクサー Ver." + appVer);
            FullTextSearchIndexer indexer = new FullTextSearchIndexer();
            indexer.ReplaceKeywords = GetIndexReplaceDirectory(PrefixIndexReplaceDirectoryKeyName);
            var targetDirs = GetIndexTargetDirectory(PrefixIndexTargetDirectoryKeyName);
            // Count() enumerates the lazy sequence, and ToArray below enumerates it again, reading
            // the settings a second time.
            if (targetDirs.Count() == 0)
            {
                Logger.Info("インデックス対象ディレクトリが取得出来ませんでした。設定ファイル(App.config)を確認してください。");
                Logger.Info("キー値は「FullTextSearch.TargetDirectory＋任意の値」にしてください。");
                return;
            }

            System.Console.WriteLine("インデックス保存ディレクトリ：");
            System.Console.WriteLine("　{0}", FullTextSearchIndexer.IndexDir);
            System.Console.WriteLine("対象ディレクトリ：");
            foreach (var dir in targetDirs)
            {
                System.Console.WriteLine("　{0}", dir);
            }

            System.Console.WriteLine("対象拡張子：");
            System.Console.Write("　");
            bool first = true;
            foreach (var e in indexer.Extensions)
            {
                if (!first)
                {
                    System.Console.Write(",");
                }

                System.Console.Write("{0}", e);
                first = false;
            }

            System.Console.WriteLine();

            System.Console.WriteLine();
            System.Console.WriteLine("インデックスファイルを作成します。10秒後に開始します。");
            System.Console.WriteLine("中止する場合は、Ctrl+Cを押してください。");
            for (int i = 0; i < 10; i++)
            {
                System.Console.Write(".");
                System.Threading.Thread.Sleep(1000);
            }

            System.Console.WriteLine();
            System.Console.WriteLine("作成開始");

            // An empty index directory makes CreateIndex use the IndexDirectory setting.
            indexer.CreateIndex("", targetDirs.ToArray());

            System.Threading.Thread.Sleep(1000);
        }

        static Dictionary<string, string> GetIndexReplaceDirectory(string startWithKeyName)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (var key in ConfigurationManager.AppSettings.Keys)
            {
                if (((string)key).StartsWith(startWithKeyName))
                {
                    var s = ConfigurationManager.AppSettings[(string)key];
                    if (!String.IsNullOrEmpty(s))
                    {
                        // Each value is "from,to"; for example, "D:\Docs,X:\Docs" rewrites D:\Docs
                        // to X:\Docs in stored paths. Only the first two parts are used, and a
                        // repeated "from" value makes Add throw.
                        string[] array = s.Split(',');
                        result.Add(array[0], array[1]);
                    }
                }
            }

            return result;
        }

        static IEnumerable<string> GetIndexTargetDirectory(string startWithKeyName)
        {
            // App.config の設定を読み込んで、'FullTextSearch.TargetDirectory'で始まるキー名の値を全て取得する。
            foreach (var key in ConfigurationManager.AppSettings.Keys)
            {
                if (((string)key).StartsWith(startWithKeyName))
                {
                    var s = ConfigurationManager.AppSettings[(string)key];
                    // Empty values are skipped, so a target can be switched off by blanking its
                    // value.
                    if (!String.IsNullOrEmpty(s))
                    {
                        yield return s;
                    }
                }
            }
        }
    }
}
