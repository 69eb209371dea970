using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Fonts;

namespace EvriRio.Reports.Outputs
{
    /// <summary>
    /// Font resolver for PDFsharp 6, which finds no system fonts by itself. The reports ask for
    /// Windows families (Courier New, Lucida Console, Arial, Tahoma, Verdana...); they are mapped
    /// to the Liberation and DejaVu files of Debian (/usr/share/fonts/truetype). Set once, before
    /// the first PDF, by Install().
    /// </summary>
    public class PdfFontResolver : IFontResolver
    {
        private static readonly string[] fontFolders = {
            "/usr/share/fonts/truetype/liberation",
            "/usr/share/fonts/truetype/liberation2",
            "/usr/share/fonts/truetype/dejavu"
        };

        private static bool installed;
        private static readonly object installLock = new object();
        private readonly Dictionary<string, byte[]> faces = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public static void Install()
        {
            lock (installLock)
            {
                if (installed) return;
                GlobalFontSettings.FontResolver = new PdfFontResolver();
                installed = true;
            }
        }

        /// <summary>
        /// File names (without style and extension) to try for a family, best match first.
        /// Monospaced families go to Liberation Mono (the metrics of Courier New), Verdana and
        /// Tahoma to DejaVu Sans, serif families to Liberation Serif, everything else to
        /// Liberation Sans (the metrics of Arial).
        /// </summary>
        private static string[] filesOfFamily(string familyName)
        {
            string family = (familyName ?? String.Empty).Trim().ToLowerInvariant();
            if (family.Contains("courier") || family.Contains("lucida console") || family.Contains("consolas") || family.Contains("mono"))
                return new string[] { "LiberationMono", "DejaVuSansMono" };
            if (family.Contains("verdana") || family.Contains("tahoma") || family.StartsWith("dejavu sans"))
                return new string[] { "DejaVuSans", "LiberationSans" };
            if (family.Contains("times") || family.Contains("serif") || family.Contains("georgia"))
                return new string[] { "LiberationSerif", "DejaVuSerif", "LiberationSans" };
            return new string[] { "LiberationSans", "DejaVuSans" };
        }

        private static string[] styleSuffixes(bool bold, bool italic)
        {
            if (bold && italic) return new string[] { "-BoldItalic", "-BoldOblique" };
            if (bold) return new string[] { "-Bold" };
            if (italic) return new string[] { "-Italic", "-Oblique" };
            return new string[] { "-Regular", "" };
        }

        private static string findFile(string faceName)
        {
            foreach (string folder in fontFolders)
            {
                string path = Path.Combine(folder, faceName + ".ttf");
                if (File.Exists(path)) return path;
            }
            return null;
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            foreach (string file in filesOfFamily(familyName))
            {
                foreach (string suffix in styleSuffixes(isBold, isItalic))
                    if (findFile(file + suffix) != null) return new FontResolverInfo(file + suffix);
                // No face of that style: the regular face, with bold/italic simulated.
                foreach (string suffix in styleSuffixes(false, false))
                    if (findFile(file + suffix) != null) return new FontResolverInfo(file + suffix, isBold, isItalic);
            }
            return null;
        }

        public byte[] GetFont(string faceName)
        {
            lock (faces)
            {
                byte[] data;
                if (!faces.TryGetValue(faceName, out data))
                {
                    string path = findFile(faceName);
                    data = path == null ? null : File.ReadAllBytes(path);
                    faces[faceName] = data;
                }
                return data;
            }
        }
    }
}
