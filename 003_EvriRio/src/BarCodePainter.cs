using System;
using System.Collections.Generic;
using System.Drawing;

namespace EvriRio
{
    /// <summary>
    /// Draws Code 128 bar codes for the laser print forms. Text of digits only, of even length,
    /// is written in code set C (two digits a symbol); any other text in code set B, where
    /// characters outside ASCII 32-126 become '?'.
    /// </summary>
    public class BarCodePainter
    {
        // Widths of bar, space, bar, ... in modules for the symbol values 0-106; each symbol is 11
        // modules wide, the stop (106) 13 with its final bar.
        static readonly string[] patterns = {
            "212222", "222122", "222221", "121223", "121322", "131222", "122213", "122312", "132212", "221213",
            "221312", "231212", "112232", "122132", "122231", "113222", "123122", "123221", "223211", "221132",
            "221231", "213212", "223112", "312131", "311222", "321122", "321221", "312212", "322112", "322211",
            "212123", "212321", "232121", "111323", "131123", "131321", "112313", "132113", "132311", "211313",
            "231113", "231311", "112133", "112331", "132131", "113123", "113321", "133121", "313121", "211331",
            "231131", "213113", "213311", "213131", "311123", "311321", "331121", "312113", "312311", "332111",
            "314111", "221411", "431111", "111224", "111422", "121124", "121421", "141122", "141221", "112214",
            "112412", "122114", "122411", "142112", "142211", "241211", "221114", "413111", "241112", "134111",
            "111242", "121142", "121241", "114212", "124112", "124211", "411212", "421112", "421211", "212141",
            "214121", "412121", "111143", "111341", "131141", "114113", "114311", "411113", "411311", "113141",
            "114131", "311141", "411131", "211412", "211214", "211232", "2331112" };

        const int startB = 104, startC = 105, stop = 106;
        const int quietZoneModules = 10;

        /// <summary>
        /// Fits the code to rect: the bars take its whole width, less a quiet zone of 10 modules
        /// on each side when deadZone is set, and its height, less a line for the text under the
        /// bars when footer is set.
        /// </summary>
        public void PaintCode128(Graphics g, string text, Rectangle rect, bool deadZone, bool footer)
        {
            if (text == null || text.Length == 0 || rect.Width <= 0 || rect.Height <= 0) return;

            List<int> symbols = encode(text);

            int modules = symbols.Count * 11 + 2 + (deadZone ? 2 * quietZoneModules : 0);
            float moduleWidth = (float)rect.Width / modules;

            float barsHeight = rect.Height;
            float footerHeight = 0;
            if (footer)
            {
                footerHeight = rect.Height / 4f;
                barsHeight = rect.Height - footerHeight;
            }

            float x = rect.Left + (deadZone ? quietZoneModules * moduleWidth : 0);
            foreach (int symbol in symbols)
            {
                string widths = patterns[symbol];
                for (int i = 0; i < widths.Length; i++)
                {
                    float w = (widths[i] - '0') * moduleWidth;
                    // Even positions are bars, odd ones spaces.
                    if (i % 2 == 0) g.FillRectangle(Brushes.Black, x, rect.Top, w, barsHeight);
                    x += w;
                }
            }

            if (footer && footerHeight > 0)
            {
                using (Font font = new Font("Arial", footerHeight * 0.8f, FontStyle.Regular, GraphicsUnit.World))
                using (StringFormat sf = new StringFormat())
                {
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;
                    g.DrawString(text, font, Brushes.Black, new RectangleF(rect.Left, rect.Top + barsHeight, rect.Width, footerHeight), sf);
                }
            }
        }

        /// <summary>
        /// The symbol values from the start to the stop, the check symbol included: the start
        /// value plus each data value times its position, modulo 103.
        /// </summary>
        static List<int> encode(string text)
        {
            List<int> symbols = new List<int>();
            bool allDigits = text.Length % 2 == 0;
            foreach (char c in text)
                if (c < '0' || c > '9') { allDigits = false; break; }

            if (allDigits)
            {
                symbols.Add(startC);
                for (int i = 0; i < text.Length; i += 2)
                    symbols.Add((text[i] - '0') * 10 + (text[i + 1] - '0'));
            }
            else
            {
                symbols.Add(startB);
                foreach (char c in text)
                    symbols.Add((c >= 32 && c <= 126 ? c : '?') - 32);
            }

            int check = symbols[0];
            for (int i = 1; i < symbols.Count; i++)
                check += symbols[i] * i;
            symbols.Add(check % 103);
            symbols.Add(stop);
            return symbols;
        }
    }
}
