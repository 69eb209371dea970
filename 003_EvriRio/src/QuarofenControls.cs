using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvriRio
{
   public class QuarofenControls
   {
      /// <summary>
      /// Both fonts use character set 161, which the GDI charset table lists as Greek, so the fixed
      /// Greek captions draw correctly.
      /// </summary>
      private static Font formVariableFont = new Font( "Verdana", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ( (byte) ( 161 ) ) );
      private static Font formFixedFont = new Font( "Lucida Console", 9f, FontStyle.Regular, GraphicsUnit.Point, ( (byte) ( 161 ) ) );
      private static Color bgColor = Color.FromArgb(208, 224, 251);
      private static Color bgColorLighter = Color.FromArgb(222, 233, 251);
      private static Color bgColorDarker = Color.FromArgb(197, 212, 238);
      private static int formMargin = 8; // px from edge to first focus field
      /// <summary>
      /// These two sizes define the character grid; every layout in the forms is derived from them.
      /// Changing them moves and resizes every control.
      /// </summary>
      private static float charHeight = 20.0f; // pixels
      private static float charWidth = 7.5f; // px approx. for Lucida Console

      public static Font FormVariableFont { get { return formVariableFont; } }
      public static Font FormFixedFont { get { return formFixedFont; } }
      public static Color BgColor { get { return bgColor; } }
      public static Color BgColorLighter { get { return bgColorLighter; } }
      public static Color BgColorDarker { get { return bgColorDarker; } }
      public static int FormMargin { get { return formMargin; } }
      public static float CharHeight { get { return charHeight; } }
      public static float CharWidth { get { return charWidth; } }

      /// <summary>
      /// Calculates the rectangle in container, to contain a rich text with the given height and width.
      /// </summary>
      /// <param name="row">Placement row, where the top rectangle pixel is to be placed.</param>
      /// <param name="col">Placement column, where the left rectangle pixel is to be placed.</param>
      /// <param name="height">Height of rich text.</param>
      /// <param name="width">Width of rich text.</param>
      /// <returns>A rectangle containing the control.</returns>
      public static Rectangle GetBounds( int row, int col, int height, int width, bool addHalfCharToWidth )
      {
         // Rows and columns are 1-based. For example, row 3, column 5 gives the point (8 + 4*7.5,
         // 8 + 2*20) = (38, 48). The position is truncated, while the size below is rounded.
         Point pt = new Point( formMargin + (int) ( ( col - 1 ) * charWidth ), formMargin + (int) ( ( row - 1 ) * charHeight ) );
         if ( addHalfCharToWidth )
         {
            // One extra column is added, not half a column. A width of 10 becomes 11, giving 83
            // pixels (82.5 rounded).
            width += 1;
         }
         Size bounds = new Size( (int) Math.Round( width * charWidth ), (int) Math.Round( height * charHeight ) );
         return new Rectangle( pt, bounds );
      }

      /// <summary>
      /// Calculates the size of a rectangle in a container, to contain a rich text of the given height and width.
      /// </summary>
      /// <param name="width">Width of rich text.</param>
      /// <param name="height">Height of rich text.</param>
      /// <returns>A size to contain the rich text.</returns>
      public static Size GetSize( int width, int height )
      {
         // Unlike GetBounds, this adds no extra column.
         return new Size( (int) Math.Round( width * charWidth ), (int) Math.Round( height * charHeight ) );
      }

      /// <summary>
      /// Calculates the position in container, placing a rich text in a row and column.
      /// </summary>
      /// <param name="row">Placement row, where the top rectangle pixel is to be placed.</param>
      /// <param name="col">Placement column, where the left rectangle pixel is to be placed.</param>
      /// <returns>A Point containing the rich text.</returns>
      public static Point GetPoint( int row, int col )
      {
         return new System.Drawing.Point( formMargin + (int) ( ( col - 1 ) * charWidth ), formMargin + (int) ( ( row - 1 ) * charHeight ) );
      }

      /// <summary>
      /// Buttons get no extra width. Big buttons are 5 pixels taller and move down 7 pixels; normal
      /// buttons move up 1 pixel and grow 1 pixel, with a CharHeight of 20.
      /// </summary>
      public static QuarofenButton CreateButton( int row, int col, int len, string caption, bool big, QuarofenButtonClickHandler handler )
      {
         QuarofenButton but = new QuarofenButton();
         but.Text = caption;
         but.Bounds = GetBounds( row, col, 1, len, false );
         if ( big )
         {
            but.Height += (int) ( CharHeight * 0.25f );
            but.Top += (int) ( CharHeight * 0.375f );
         }
         else
         {
            but.Top -= (int) ( CharHeight * 0.05f );
            but.Height += (int) ( CharHeight * 0.05f );
         }
         but.TextAlign = ContentAlignment.MiddleCenter;
         but.Click += handler;
         return but;
      }
   }
}
