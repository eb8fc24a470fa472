// PdfiumViewer の代替（スタンドイン）: PdfiumViewer は NuGet で配布されていないため、
// インデクサーが呼ぶ PdfReader だけを持ち、テキスト抽出は PdfPig に任せる。
using System.IO;
using System.Linq;
using UglyToad.PdfPig;

namespace PdfiumViewer
{
    /// <summary>
    /// PDF の全ページのテキストを読み込む。行末の単語がつながらないよう、単語を空白で区切る
    /// </summary>
    public class PdfReader : StringReader
    {
        public PdfReader(string filePath) : base(ExtractText(filePath))
        {
        }

        private static string ExtractText(string filePath)
        {
            using (PdfDocument document = PdfDocument.Open(filePath))
            {
                return string.Join("\n", document.GetPages().Select(page => string.Join(" ", page.GetWords().Select(word => word.Text))));
            }
        }
    }
}
