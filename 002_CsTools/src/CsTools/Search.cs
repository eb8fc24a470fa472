/*
 * Runs a full-text query against a Lucene index on disk and turns each hit back into a file
 * record. The optional keyword, directory and file name each become a required clause of one
 * BooleanQuery, so a document must meet every criterion that was given. The index is opened on
 * each call and closed before returning. Stored fields are copied out while the reader is still
 * open.
 */
using System;
using System.Collections.Generic;

using Lucene.Net.Util;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Cjk;
using Lucene.Net.Documents;
using Lucene.Net.QueryParsers.Classic;

namespace FullTextSearcher
{
    /// <summary>
    /// 全文検索コア処理
    /// </summary>
    public class FullTextIndexSearcher
    {
        /// <summary>
        /// 全文検索を行う関数
        /// </summary>
        /// <param name="indexPath">索引のパス</param>
        /// <param name="keyword">検索キーワード</param>
        /// <param name="maxCount">検索結果の最大数</param>
        /// <param name="targetDir">ディレクトリ指定</param>        
        /// <param name="targetFile">ファイル名指定</param>
        /// <returns>検索結果</returns>
        public FullTextSearchResult Search(string indexPath, string keyword, int maxCount, string targetDir = null, string targetFile = null)
        {
            // The list is created up front, so callers get an empty list rather than null when
            // nothing matches.
            FullTextSearchResult result = new FullTextSearchResult();
            result.FileInfoList = new List<FileInfo>();
            // 日本語アナライザ
            CJKAnalyzer analyzer = new CJKAnalyzer(LuceneVersion.LUCENE_30);
            // クエリオブジェクトを生成するビルダー
            BooleanQuery query = new BooleanQuery();
            // キーワード検索式
            if (!String.IsNullOrEmpty(keyword))
            {
                // The keyword is parsed as full query syntax on the Content field, so operators
                // and wildcards work, including a leading * because of the next setting; invalid
                // syntax makes Parse throw.
                QueryParser queryParser = new QueryParser(LuceneVersion.LUCENE_30, "Content", analyzer);
                queryParser.AllowLeadingWildcard = true;
                Query q = queryParser.Parse(keyword);
                query.Add(q, Occur.MUST);
            }
            // ディレクトリ指定式
            if (!String.IsNullOrEmpty(targetDir))
            {
                QueryParser queryParser = new QueryParser(LuceneVersion.LUCENE_30, "Directory", analyzer);
                queryParser.AllowLeadingWildcard = true;
                // Escaping makes the directory text match literally, so characters in a path such
                // as a backslash or a colon are not read as query operators.
                Query q = queryParser.Parse(QueryParser.Escape(targetDir));
                query.Add(q, Occur.MUST);
            }
            // ファイル名指定式
            if (!String.IsNullOrEmpty(targetFile))
            {
                QueryParser queryParser = new QueryParser(LuceneVersion.LUCENE_30, "FileName", analyzer);
                queryParser.AllowLeadingWildcard = true;
                Query q = queryParser.Parse(QueryParser.Escape(targetFile));
                query.Add(q, Occur.MUST);
            }
            // 索引の読み込み
            using (FSDirectory directory = FSDirectory.Open(indexPath))
            {
                using (IndexReader reader = DirectoryReader.Open(directory))
                {
                    IndexSearcher searcher = new IndexSearcher(reader);
                    // At most maxCount hits come back, ranked by score; if no criterion was given,
                    // the query has no clauses and matches nothing.
                    TopDocs tc = searcher.Search(query, maxCount);
                    // TotalHits counts every matching document, so it can be larger than the
                    // number of entries added below.
                    result.TotalHits = tc.TotalHits;
                    foreach (ScoreDoc sd in tc.ScoreDocs)
                    {
                        Document doc = searcher.Doc(sd.Doc);
                        FileInfo fileInfo = new FileInfo();
                        fileInfo.FilePath = doc.Get("FilePath");
                        fileInfo.Directory = doc.Get("Directory");
                        fileInfo.FileName = doc.Get("FileName");
                        fileInfo.Extension = doc.Get("Extension");
                        fileInfo.Content = doc.Get("Content");
                        // A document without FileSize gets 0; a stored value that is not a number
                        // makes int.Parse throw.
                        fileInfo.FileSize = int.Parse(doc.Get("FileSize") ?? "0");
                        // The stored value uses the DateTools string format; when it is absent, a
                        // fixed default timestamp is used, and the result is converted to local
                        // time.
                        fileInfo.LastWriteTime = DateTools.StringToDate(doc.Get("LastWriteTime") ?? "19000101000000").ToLocalTime();

                        result.FileInfoList.Add(fileInfo);
                    }
                }
            }
            return result;
        }
    }
}
