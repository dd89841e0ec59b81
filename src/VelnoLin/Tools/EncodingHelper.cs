/*
 * Picks a console-style code page from the process default encoding's Windows code page and
 * returns the matching Encoding.
 */
using System.Text;

namespace VelnoLin.Tools
{
    public class EncodingHelper
    {
        public static Encoding GetCurrentEncoding()
        {
            var windowsCodePage = Encoding.Default.WindowsCodePage;
            return Encoding.GetEncoding(GetOemCodePage(windowsCodePage));
        }

        /// <summary>
        /// Returns the code page unchanged when it is in the 874–950 group, maps 1250–1257 to fixed
        /// OEM pages and keeps 1258. Any other value falls to 850, including UTF-8's 65001.
        /// </summary>
        private static int GetOemCodePage(int windowsCodePage)
        {
            // This range test only narrows the identity checks; a page such as 900 matches none of
            // them and still reaches the switch and then the default.
            if (windowsCodePage <= 936)
            {
                if (windowsCodePage == 874)
                    return 874;
                if (windowsCodePage == 932)
                    return 932;
                if (windowsCodePage == 936)
                    return 936;
            }
            else if (windowsCodePage == 949)
                return 949;
            else if (windowsCodePage == 950)
                return 950;

            switch (windowsCodePage)
            {
                case 1250:
                    return 852;
                case 1251:
                    return 866;
                case 1252:
                    return 850;
                case 1253:
                    return 737;
                case 1254:
                    return 857;
                case 1255:
                    return 862;
                case 1256:
                    return 720;
                case 1257:
                    return 775;
                case 1258:
                    return 1258;
            }
            // Unlisted pages such as 437 or 65001 end up here.
            return 850;
        }
    }
}
