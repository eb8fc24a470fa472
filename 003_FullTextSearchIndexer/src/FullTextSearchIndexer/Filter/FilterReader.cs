/*
 * Exposes the text an IFilter extracts from a file as a character stream. The constructor loads
 * the filter for the path through query.dll and initialises it. Read and Peek then call Fill,
 * which walks chunks with GetChunk, skips those without text and refills a 4096-unit buffer from
 * GetText. Characters are served from the buffer's position/length window. Dispose releases the
 * COM filter.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace FullTextSearchIndexer.Filter
{
    /// <summary>
    /// IFilter（query.dll の LoadIFilter で取得）を使って、ファイルのテキストを読み込む
    /// </summary>
    public class FilterReader : TextReader
    {
        /// <summary>
        /// Returns an HRESULT; only 0 (S_OK) counts as success, and then the out pointer carries a
        /// reference the caller must release.
        /// </summary>
        [DllImport("query.dll")]
        private static extern int LoadIFilter([MarshalAs(UnmanagedType.LPWStr)] string pwcsPath, IntPtr pUnkOuter, out IntPtr ppIUnk);

        private IFilter filter;
        private readonly ushort[] buffer = new ushort[4096];
        private int length;
        private int position;
        private bool inTextChunk;

        public FilterReader(string fileName)
        {
            IntPtr unknown;
            int hr = LoadIFilter(fileName, IntPtr.Zero, out unknown);
            if (hr != 0)
            {
                throw new COMException("IFilterを取得出来ませんでした。" + fileName, hr);
            }
            try
            {
                filter = (IFilter)Marshal.GetObjectForIUnknown(unknown);
            }
            finally
            {
                // GetObjectForIUnknown takes its own reference for the runtime wrapper, so
                // releasing the raw pointer here balances the one LoadIFilter handed out, on
                // success or failure.
                Marshal.Release(unknown);
            }

            IFILTER_FLAGS flags;
            IFilterReturnCode rc = filter.Init(IFILTER_INIT.CANON_PARAGRAPHS | IFILTER_INIT.HARD_LINE_BREAKS | IFILTER_INIT.CANON_SPACES
                | IFILTER_INIT.APPLY_INDEX_ATTRIBUTES | IFILTER_INIT.INDEXING_ONLY, 0, IntPtr.Zero, out flags);
            if (rc != IFilterReturnCode.S_OK)
            {
                // The caller never receives this object, so the filter is released here before
                // throwing.
                Dispose();
                throw new COMException("IFilterを初期化出来ませんでした。" + fileName, (int)rc);
            }
        }

        public override int Peek()
        {
            return Fill() ? buffer[position] : -1;
        }

        public override int Read()
        {
            return Fill() ? buffer[position++] : -1;
        }

        /// <summary>
        /// バッファを読み終えていれば、次のテキストを IFilter から取得する。テキストが尽きたら false
        /// </summary>
        private bool Fill()
        {
            // Loops until unread text is buffered: non-text chunks are skipped, and a GetText
            // result without text sets length to 0, so the next chunk is fetched.
            while (position >= length)
            {
                if (!inTextChunk)
                {
                    STAT_CHUNK chunk;
                    // FILTER_E_END_OF_CHUNKS（またはエラー）で終わり
                    if (filter.GetChunk(out chunk) != IFilterReturnCode.S_OK)
                    {
                        return false;
                    }
                    inTextChunk = (chunk.flags & CHUNKSTATE.CHUNK_TEXT) != 0;
                    continue;
                }

                // size goes in as the buffer capacity (4096) and comes back as the number of
                // UTF-16 units written; longer text arrives over several calls.
                uint size = (uint)buffer.Length;
                IFilterReturnCode rc = filter.GetText(ref size, buffer);
                length = (rc == IFilterReturnCode.S_OK || rc == IFilterReturnCode.FILTER_S_LAST_TEXT) ? (int)size : 0;
                position = 0;
                // FILTER_S_LAST_TEXT・FILTER_E_NO_MORE_TEXT なら、このチャンクのテキストは終わり
                inTextChunk = rc == IFilterReturnCode.S_OK;
            }
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (filter != null)
            {
                Marshal.ReleaseComObject(filter);
                filter = null;
            }
            base.Dispose(disposing);
        }
    }
}
