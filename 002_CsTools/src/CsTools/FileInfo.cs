/*
 * Holds one search hit's path, folder, name, extension, text, size and write time; its name
 * clashes with System.IO.FileInfo when both namespaces are imported.
 */
using System;

namespace FullTextSearcher
{
    /// <summary>
    /// 検索結果のファイル情報
    /// </summary>
    public class FileInfo
    {
        public string FilePath { get; set; }
        public string Directory { get; set; }
        public string FileName { get; set; }
        public string Extension { get; set; }
        public string Content { get; set; }
        public int FileSize { get; set; }
        public DateTime LastWriteTime { get; set; }
    }
}
