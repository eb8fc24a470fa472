/*
 * Holds one search outcome: the total match count and a record for each returned file.
 */
using System.Collections.Generic;

namespace FullTextSearcher
{
    public class FullTextSearchResult
    {
        public int TotalHits { get; set; }
        public List<FileInfo> FileInfoList { get; set; }
    }
}
