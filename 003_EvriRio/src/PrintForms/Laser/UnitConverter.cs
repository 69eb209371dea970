using System.Drawing;

namespace EvriRio.PrintForms.Laser {
  /// <summary>Provides conversion from millimeters to dots, and vice versa.</summary>
  public class UnitConverter {
    /// <summary>Screen DPI</summary>
    public int Dpi = 96;

    /// <summary>Scale percent</summary>
    public double ScalePercent = 100;

    /// <summary>
    /// When set, Y is flipped to YAxisHeightMm - Y on points and rectangles only. Sizes and scalar
    /// values are not flipped, and DotsToMillimeters never flips back.
    /// </summary>
    public bool InvertYAxis;
    public float YAxisHeightMm;

    public UnitConverter(int dpi, double scalePercent, bool invertYAxis = false, float yAxisHeightMm = 0) {
      Dpi = dpi;
      ScalePercent = scalePercent;
      InvertYAxis = invertYAxis;
      YAxisHeightMm = yAxisHeightMm;
    }

    /// <summary>Converts millimeters to dots.</summary>
    /// <param name="mm">The millimeters to convert.</param>
    /// <returns>Converted millimeters to dots.</returns>
    public int MillimetersToDots(double mm) {
      // At 96 dpi there are 96 / 25.4 ≈ 3.78 dots per mm. So 10 mm at 150% gives 10 × 3.78 × 1.5 =
      // 56.7, which is truncated to 56.
      double mmpi = Dpi / 25.4; // dots per millimeter
      double dots = mm * mmpi;
      double scale = ScalePercent / 100.0;
      return (int)(dots * scale);
    }

    /// <summary>Converts millimeters to dots.</summary>
    /// <param name="mm">The millimeters to convert.</param>
    /// <returns>Converted millimeters to dots.</returns>
    public int MillimetersToDots(float mm) {
      return MillimetersToDots((double)mm);
    }

    /// <summary>Converts millimeters to dots.</summary>
    /// <param name="mm">The millimeters to convert.</param>
    /// <returns>Converted millimeters to dots.</returns>
    public int MillimetersToDots(int mm) {
      return MillimetersToDots((double)mm);
    }

    /// <summary> Converts millimeters to dots.</summary>
    /// <param name="mm">The millimeters to convert.</param>
    /// <returns>Converted millimeters to dots.</returns>
    public System.Drawing.Point MillimetersToDots(System.Drawing.Point mm) {
      // Each coordinate goes through the int overload; the flipped Y stays an int here.
      return new Point(
        MillimetersToDots(mm.X),
        MillimetersToDots(InvertYAxis ? YAxisHeightMm - mm.Y : mm.Y));
    }

    /// <summary>Converts millimeters to dots.</summary>
    /// <param name="mm">The millimeters to convert.</param>
    /// <returns>Converted millimeters to dots.</returns>
    public System.Drawing.Point MillimetersToDots(System.Drawing.PointF mm) {
      // mm is a struct copy, so flipping its Y leaves the caller's value unchanged.
      if (InvertYAxis) {
        mm.Y = YAxisHeightMm - mm.Y;
      }

      return new Point(
        MillimetersToDots(mm.X),
        MillimetersToDots(mm.Y));
    }

    /// <summary>Converts millimeters to dots.</summary>
    /// <param name="mm">The millimeters to convert.</param>
    /// <returns>Converted millimeters to dots.</returns>
    public System.Drawing.Size MillimetersToDots(System.Drawing.Size mm) {
      return new Size(
        MillimetersToDots(mm.Width),
        MillimetersToDots(mm.Height));
    }

    /// <summary>Converts millimeters to dots.</summary>
    /// <param name="mm">The millimeters to convert.</param>
    /// <returns>Converted millimeters to dots.</returns>
    public System.Drawing.Size MillimetersToDots(System.Drawing.SizeF mm) {
      return new Size(
        MillimetersToDots(mm.Width),
        MillimetersToDots(mm.Height));
    }

    /// <summary>Converts millimeters to dots.</summary>
    /// <param name="mm">The millimeters to convert.</param>
    /// <returns>Converted millimeters to dots.</returns>
    public System.Drawing.Rectangle MillimetersToDots(System.Drawing.Rectangle mm) {
      if (InvertYAxis) {
        // The flipped Y is truncated to whole millimeters before converting, unlike the RectangleF
        // overload. Width and Height are converted unchanged.
        mm.Y = (int)(YAxisHeightMm - mm.Y);
      }

      return new Rectangle(
        MillimetersToDots(mm.X),
        MillimetersToDots(mm.Y),
        MillimetersToDots(mm.Width),
        MillimetersToDots(mm.Height));
    }

    /// <summary>Converts millimeters to dots.</summary>
    /// <param name="mm">The millimeters to convert.</param>
    /// <returns>Converted millimeters to dots.</returns>
    public System.Drawing.Rectangle MillimetersToDots(System.Drawing.RectangleF mm) {
      if (InvertYAxis) {
        mm.Y = YAxisHeightMm - mm.Y;
      }

      return new Rectangle(
        MillimetersToDots(mm.X),
        MillimetersToDots(mm.Y),
        MillimetersToDots(mm.Width),
        MillimetersToDots(mm.Height));
    }

    /// <summary>Converts dots to millimeters.</summary>
    /// <param name="dots">The dots to convert.</param>
    /// <returns>Converted dots to millimeters.</returns>
    public float DotsToMillimeters(double dots) {
      // The inverse of MillimetersToDots, without truncation: 56 dots at 96 dpi and 150% gives 56
      // / 3.78 / 1.5 ≈ 9.88 mm. A ScalePercent of 0 yields infinity or NaN.
      double mmpi = Dpi / 25.4; // dots per millimeter
      double mm = dots / mmpi;
      float scale = (float)(ScalePercent / 100.0);
      return (float)(mm / scale);
    }

    /// <summary>Converts dots to millimeters.</summary>
    /// <param name="dots">The dots to convert.</param>
    /// <returns>Converted dots to millimeters.</returns>
    public float DotsToMillimeters(float dots) {
      return DotsToMillimeters((double)dots);
    }

    /// <summary>Converts dots to millimeters.</summary>
    /// <param name="dots">The dots to convert.</param>
    /// <returns>Converted dots to millimeters.</returns>
    public float DotsToMillimeters(int dots) {
      return DotsToMillimeters((double)dots);
    }

    /// <summary>Converts dots to millimeters.</summary>
    /// <param name="dots">The dots to convert.</param>
    /// <returns>Converted dots to millimeters.</returns>
    public System.Drawing.PointF DotsToMillimeters(System.Drawing.Point dots) {
      return new PointF(
        DotsToMillimeters(dots.X),
        DotsToMillimeters(dots.Y));
    }

    /// <summary>Converts dots to millimeters.</summary>
    /// <param name="dots">The dots to convert.</param>
    /// <returns>Converted dots to millimeters.</returns>
    public System.Drawing.PointF DotsToMillimeters(System.Drawing.PointF dots) {
      return new PointF(
        DotsToMillimeters(dots.X),
        DotsToMillimeters(dots.Y));
    }

    /// <summary>Converts dots to millimeters.</summary>
    /// <param name="dots">The dots to convert.</param>
    /// <returns>Converted dots to millimeters.</returns>
    public System.Drawing.SizeF DotsToMillimeters(System.Drawing.Size dots) {
      return new SizeF(
        DotsToMillimeters(dots.Width),
        DotsToMillimeters(dots.Height));
    }

    /// <summary>Converts dots to millimeters.</summary>
    /// <param name="dots">The dots to convert.</param>
    /// <returns>Converted dots to millimeters.</returns>
    public System.Drawing.SizeF DotsToMillimeters(System.Drawing.SizeF dots) {
      return new SizeF(
        DotsToMillimeters(dots.Width),
        DotsToMillimeters(dots.Height));
    }

    /// <summary>Converts dots to millimeters.</summary>
    /// <param name="dots">The dots to convert.</param>
    /// <returns>Converted dots to millimeters.</returns>
    public System.Drawing.RectangleF DotsToMillimeters(System.Drawing.Rectangle dots) {
      return new RectangleF(
        DotsToMillimeters(dots.X),
        DotsToMillimeters(dots.Y),
        DotsToMillimeters(dots.Width),
        DotsToMillimeters(dots.Height));
    }

    /// <summary>Converts dots to millimeters.</summary>
    /// <param name="dots">The dots to convert.</param>
    /// <returns>Converted dots to millimeters.</returns>
    public System.Drawing.RectangleF DotsToMillimeters(System.Drawing.RectangleF dots) {
      return new RectangleF(
        DotsToMillimeters(dots.X),
        DotsToMillimeters(dots.Y),
        DotsToMillimeters(dots.Width),
        DotsToMillimeters(dots.Height));
    }

    /// <summary>Converts an integer to float.</summary>
    /// <param name="i">The integer to convert.</param>
    /// <returns>Converted int to float.</returns>
    public float IntToFloat(int i) {
      return (float)i;
    }

    /// <summary>Converts a Point to PointF.</summary>
    /// <param name="p">The Point to convert.</param>
    /// <returns>Converted Point to PointF.</returns>
    public System.Drawing.PointF IntToFloat(System.Drawing.Point p) {
      return new PointF(p.X, p.Y);
    }

    /// <summary>Converts a Size to SizeF.</summary>
    /// <param name="s">The Size to convert.</param>
    /// <returns>Converted Size to SizeF.</returns>
    public System.Drawing.SizeF IntToFloat(System.Drawing.Size s) {
      return new SizeF(s.Width, s.Height);
    }

    /// <summary>Converts a Rectangle to RectangleF.</summary>
    /// <param name="r">The Rectangle to convert.</param>
    /// <returns>Converted Rectangle to RectangleF.</returns>
    public System.Drawing.RectangleF IntToFloat(System.Drawing.Rectangle r) {
      return new RectangleF(r.Left, r.Top, r.Width, r.Height);
    }

    /// <summary>Converts a float to int.</summary>
    /// <param name="f">The float to convert.</param>
    /// <returns>Converted float to int.</returns>
    public int FloatToInt(float f) {
      // Casts truncate toward zero, e.g. 2.9 gives 2 and -2.9 gives -2.
      return (int)f;
    }

    /// <summary>Converts a PointF to Point.</summary>
    /// <param name="p">The PointF to convert.</param>
    /// <returns>Converted PointF to Point.</returns>
    public System.Drawing.Point FloatToInt(System.Drawing.PointF p) {
      return new Point((int)p.X, (int)p.Y);
    }

    /// <summary>Converts a SizeF to Size.</summary>
    /// <param name="s">The SizeF to convert.</param>
    /// <returns>Converted SizeF to Size.</returns>
    public System.Drawing.Size FloatToInt(System.Drawing.SizeF s) {
      return new Size((int)s.Width, (int)s.Height);
    }

    /// <summary>Converts a RectangleF to Rectangle.</summary>
    /// <param name="r">The RectangleF to convert.</param>
    /// <returns>Converted RectangleF to Rectangle.</returns>
    public System.Drawing.Rectangle FloatToInt(System.Drawing.RectangleF r) {
      return new Rectangle((int)r.Left, (int)r.Top, (int)r.Width, (int)r.Height);
    }
  }
}
