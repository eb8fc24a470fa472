// Microsoft.VisualBasic の代替（スタンドイン）: Debian の Mono には Microsoft.VisualBasic.dll がなく、
// NuGet の Microsoft.VisualBasic には StrConv がないため、検索ウィンドウが呼ぶ全角・半角変換だけを持つ。
using System.Text;

namespace Microsoft.VisualBasic
{
    public enum VbStrConv
    {
        Wide = 4,
        Narrow = 8
    }

    public static class Strings
    {
        private const int WideOffset = 0xFEE0;

        /// <summary>
        /// Wide: 半角の ASCII 文字と空白を全角に、Narrow: 全角のそれらを半角に変換する
        /// </summary>
        public static string StrConv(string str, VbStrConv Conversion, int LocaleID = 0)
        {
            // Only ASCII and the space are mapped and LocaleID is ignored, whereas Visual Basic's
            // StrConv also converts katakana width.
            var result = new StringBuilder(str.Length);
            foreach (char c in str)
            {
                if (Conversion == VbStrConv.Wide)
                {
                    result.Append(c == ' ' ? '\u3000' : (c >= '!' && c <= '~') ? (char)(c + WideOffset) : c);
                }
                else
                {
                    result.Append(c == '\u3000' ? ' ' : (c >= '！' && c <= '～') ? (char)(c - WideOffset) : c);
                }
            }
            return result.ToString();
        }
    }
}
