/*
 * Paints one element either as text or as a Code 128 bar code, after resolving its Text into the
 * string to show. At run time Text may be a page placeholder or an "@" field name read from the
 * content provider, with numbers formatted by Decimals and optionally blanked when zero. In design
 * mode Text is shown as written. Every property setter raises onPropertyChanged, and ToFastText
 * and FromFastText write and read the same keys.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace EvriRio.PrintForms.Laser {
  /// <summary>Represents a text element.</summary>
  public class Element : Printable {
    public Element() {}

    /// <summary>
    /// Backing fields for the formatting and bar code options below; each keeps its default until
    /// it is set or loaded.
    /// </summary>
    private int decimals;
    private bool spaceIfZero;
    private bool asBarCode;
    private bool barCodeDeadZone;
    private bool barCodeFooter;

    public int Decimals {
      get { return decimals; }
      set {
        decimals = value;
        onPropertyChanged("Decimals");
      }
    }

    public bool SpaceIfZero {
      get { return spaceIfZero; }
      set {
        spaceIfZero = value;
        onPropertyChanged("SpaceIfZero");
      }
    }

    public bool AsBarCode {
      get { return asBarCode; }
      set {
        asBarCode = value;
        onPropertyChanged("AsBarCode");
      }
    }

    public bool BarCodeDeadZone {
      get { return barCodeDeadZone; }
      set {
        barCodeDeadZone = value;
        onPropertyChanged("BarCodeDeadZone");
      }
    }

    public bool BarCodeFooter {
      get { return barCodeFooter; }
      set {
        barCodeFooter = value;
        onPropertyChanged("BarCodeFooter");
      }
    }

    protected override void onPaint(RuntimePaintParams paintParams, IContentProvider provider, PointF offset) {
      // Elements marked LastPageOnly draw nothing on pages other than the last.
      if (LastPageOnly && provider.PageNo != provider.PagesCount) {
        return;
      }

      // Background and image are drawn first, then the content, then the border, and the selection
      // handles last so they stay on top.
      base.paintBackrground(paintParams);
      base.paintImage(paintParams);
      string paintText = resolveText(paintParams, provider);

      if (asBarCode) {
        BarCodePainter barCodePainter = new BarCodePainter();
        // The bar code box starts at the origin and takes Size converted from millimeters to dots;
        // at 96 dpi and 100 percent, a 50 mm width gives (int)188.97 = 188 dots.
        Rectangle paintRect = new Rectangle(new Point(0, 0), paintParams.UnitConverter.FloatToInt(paintParams.UnitConverter.MillimetersToDots(Size)));
        barCodePainter.PaintCode128(paintParams.Graphics, paintText, paintRect, BarCodeDeadZone, BarCodeFooter);
      } else {
        base.paintText(paintParams, paintText);
      }

      base.paintBorder(paintParams);
      if (paintParams.DesignMode && Selected) {
        base.paintHandles(paintParams);
      }
    }

    private string resolveText(RuntimePaintParams paintParams, IContentProvider provider) {
      if (paintParams.DesignMode) {
        return Text;
      } else {
        // The exact placeholders are tested before the generic "@" case, so "@page" is never read
        // as a field named "page".
        if (Text == "#page" || Text == "@page") {
          return provider.PageNo.ToString();
        } else if (Text == "#pages" || Text == "@pages") {
          return provider.PagesCount.ToString();
        } else if (Text == "#original" || Text == "@original") {
          return provider.Original;
        } else if (Text.Length > 0 && Text.StartsWith("@")) {
          object value = provider.GetValue(Text.Substring(1));
          if (value == null) {
            return string.Empty;
          } else if (value is decimal || value is int) {
            decimal dec = Cv.ToDecimal(value);
            if (SpaceIfZero && dec == decimal.Zero) {
              return string.Empty;
            } else {
              return Cv.ToString(dec, Decimals);
            }
          } else {
            return Cv.ToString(value);
          }
        }
      }

      // Plain text, and "#" text that matches no placeholder, is shown as written.
      return Text;
    }


    /// <summary>Converts this element into a FastText structure.</summary>
    /// <returns>A fast text representation of this elementt.</returns>
    public override void ToFastText(FastText ft) {
      base.ToFastText(ft);
      ft.Set("Decimals", Decimals);
      ft.Set("SpaceIfZero", SpaceIfZero);
      ft.Set("AsBarCode", AsBarCode);
      ft.Set("BarCodeDeadZone", BarCodeDeadZone);
      ft.Set("BarCodeFooter", BarCodeFooter);
    }

    /// <summary>
    /// Initializes this element from a fast text structure.
    /// </summary>
    /// <param name="ft">The fasttext structure to use.</param>
    public override void FromFastText(FastText ft) {
      base.FromFastText(ft);
      // Missing keys fall back to 0 or false.
      Decimals = ft.Get("Decimals", 0);
      SpaceIfZero = ft.Get("SpaceIfZero", false);
      AsBarCode = ft.Get("AsBarCode", false);
      BarCodeDeadZone = ft.Get("BarCodeDeadZone", false);
      BarCodeFooter = ft.Get("BarCodeFooter", false);
    }
  }
}
