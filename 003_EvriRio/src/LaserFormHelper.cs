/*
 * Converts lengths between millimetres, screen pixels at a given zoom and hundredths of an inch,
 * assuming 96 pixels per inch at zoom 1. It also maps a mouse point over a rectangle measured in
 * millimetres to a numbered resize zone, and getPropertMouseCursor turns that number into a
 * cursor. The grab margin is 4 screen pixels, converted to millimetres at the current zoom, so it
 * stays the same on-screen width at any zoom.
 */
using System;
using System.Windows.Forms;

namespace EvriRio {
    public class LaserFormHelper {
        public static double mmToScreenPixels(double mm, double zoomMultiplier) {
            // 96 / 25.4 is about 3.78 pixels per mm, so 10 mm at zoom 2 gives about 75.6 pixels.
            double pixelsPerMmZoom100 = 96.0 / 25.4;
            return mm * pixelsPerMmZoom100 * zoomMultiplier; 
        }

        public static double screenPixelsToMM(int pixels, double zoomMultiplier) {
            double pixelsPerMmZoom100 = 96.0 / 25.4;
            // Inverse of mmToScreenPixels. Because this is double arithmetic, a zero zoom gives
            // infinity instead of throwing.
            return pixels/zoomMultiplier/pixelsPerMmZoom100;
        }

        public static double mmToInchHundredth(double mm) {
            // Dividing by 10 gives centimetres, dividing by 2.54 gives inches, and multiplying by
            // 100 gives hundredths, so 25.4 mm becomes 100.
            return mm / 10 / 2.54 * 100;
        }

        public static double inchHundredthToMM(double hundredths) {
            return hundredths / 100 * 2.54 * 10;
        }

        public static double getZoomMultiplier(double mm, int screenPixels) {
            double pixelsPerMmZoom100 = 96.0 / 25.4;
            // This is the zoom at which mm spans screenPixels. For example, 100 mm shown in 378
            // pixels gives about 1.0.
            return screenPixels / (mm * pixelsPerMmZoom100);
        }

        public static int getMouseResizingPosition(double x, double y, 
            double left, double top, double width, double height,
            double zoomFactor) 
        {
            // Edges count as inside the rectangle. Points outside it return 0, which gets the
            // default cursor.
            if (x < left || y < top || x > left + width || y > top + height) {
                return 0;
            }
            // At zoom 1, 4 pixels is about 1.06 mm.
            double marginMm = screenPixelsToMM(4, zoomFactor);
            // Corners are tested before edges, so a point near two edges gets the corner number.
            // Numbering runs clockwise: top 1, top-right 2, right 3, bottom-right 4, bottom 5,
            // bottom-left 6, left 7, top-left 8. The interior is 9.
            if (x <= left + marginMm && y <= top + marginMm) {
                return 8;
            } else if (x >= left + width - marginMm && y <= top + marginMm) {
                return 2;
            } else if (x >= left + width - marginMm && y >= top + height - marginMm) {
                return 4;
            } else if (x <= left + marginMm && y >= top + height - marginMm) {
                return 6;
            } else if (x <= left + marginMm) {
                return 7;
            } else if (x >= left + width - marginMm) {
                return 3;
            } else if (y <= top + marginMm) {
                return 1;
            } else if (y >= top + height - marginMm) {
                return 5;
            } else {
                return 9;
            }
        }

        public static Cursor getPropertMouseCursor(int pos) {
            switch (pos) {
                case 1: return Cursors.SizeNS;
                case 5: return Cursors.SizeNS;
                case 3: return Cursors.SizeWE;
                case 7: return Cursors.SizeWE;
                case 4: return Cursors.SizeNWSE;
                case 8: return Cursors.SizeNWSE;
                case 2: return Cursors.SizeNESW;
                case 6: return Cursors.SizeNESW;
                // Zones 0 (outside) and 9 (interior), and any other number, get the default
                // cursor.
                default: return Cursors.Default;
            } 
        }
        public static double ParseDouble(String text, double defaultValue) {
            double x;
            // Empty text returns 0, not defaultValue. Only non-empty text that fails to parse
            // falls back to defaultValue. text must not be null, and parsing follows the current
            // culture's number format.
            if (text.Length > 0) {
                try {
                   x = Double.Parse(text);
                } catch {
                    x = defaultValue;
                }
            } else {
                return 0;
            }
            return x;
        }
    }
}
