using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EvriRio
{
   /// <summary>
   /// Adds controls that are interpreted according to Clipper,
   /// to a control (usualy the client form or a tabControl).
   /// </summary>
   internal class QuarofenControlContainer
   {
      private Control container;

      /// <summary>
      /// Sets the control containing the newly added controls.
      /// </summary>
      public QuarofenControlContainer( Control container )
      {
         this.container = container;
      }

      /// <summary>
      /// Displays a fixed text.
      /// </summary>
      public Label Say( int row, int col, string what )
      {
         // The width is the text length, so the single-line overload fits the text exactly; an
         // empty string gives a width of zero characters plus the half character from GetBounds.
         return Say( row, col, what.Length, what, ContentAlignment.MiddleLeft );
      }

      /// <summary>
      /// Displays a fixed text with an extra alignment parameter.
      /// </summary>
      public Label Say( int row, int col, int width, string what, ContentAlignment alignment )
      {
         // Height is always one grid row; the label is sized from the grid, not from the font.
         Label lab = new Label();
         lab.Text = what;
         lab.TextAlign = alignment;
         lab.Bounds = QuarofenControls.GetBounds( row, col, 1, width, true );

         // Only left-aligned labels auto-size, so their text is never clipped; centred and
         // right-aligned labels keep the grid width, which their alignment needs.
         switch ( alignment )
         {
            case ContentAlignment.TopLeft:
            case ContentAlignment.MiddleLeft:
            case ContentAlignment.BottomLeft:
               lab.AutoSize = true;
               break;
         }

         container.Controls.Add( lab );
         return lab;
      }

      /// <summary>
      /// Displays a bold fixed text or, because we have a bold font,
      /// a bit larger.
      /// </summary>
      public Label Say( int row, int col, int width, string what, bool bold )
      {
         Label lab = new Label();
         lab.Text = what;
         lab.TextAlign = ContentAlignment.MiddleLeft;
         lab.Bounds = QuarofenControls.GetBounds( row, col, 1, width, true );
         // The bold font is derived from the label's current font, so it keeps the family and size
         // and changes only the style.
         lab.Font = new Font( lab.Font, FontStyle.Bold );
         container.Controls.Add( lab );
         return lab;
      }

      /// <summary>
      /// Prepares for keying a variable, without indication as to decimal digits.
      /// </summary>
      public QuarofenTextBox Get( int row, int col, int getWidth, string varName, QuarofenTextBoxValidateHandler validator )
      {
         // Passing -1 for the decimal digits marks a text field without a decimal format, and the
         // value is left-aligned.
         return Get( row, col, getWidth, varName, -1, HorizontalAlignment.Left, validator );
      }

      /// <summary>
      /// Prepares for keying a variable, with indication as to decimal digits.
      /// </summary>
      public QuarofenTextBox Get( int row, int col, int getWidth, int decimalDigits, string varName, QuarofenTextBoxValidateHandler validator )
      {
         // Numeric fields are right-aligned so that the digits line up in columns.
         return Get( row, col, getWidth, varName, decimalDigits, HorizontalAlignment.Right, validator );
      }

      /// <summary>
      /// Adds a TextBox to the collection for validation in such
      /// a way that a Tab will move to the next TextBox, by default.
      /// </summary>
      public QuarofenTextBox Get( int row, int col, int len, string attributeName, int decimalDigits = -1,
         HorizontalAlignment alignment = HorizontalAlignment.Left, QuarofenTextBoxValidateHandler validator = null )
      {
         QuarofenTextBox tb = new QuarofenTextBox();
         tb.DecimalDigits = decimalDigits;
         tb.AttributeName = attributeName;
         tb.Bounds = QuarofenControls.GetBounds( row, col, 1, len, true );
         // Takes one pixel off the height of a full grid row.
         tb.Height -= 1;
         // Only short fields limit input length; for longer fields the grid width is a display
         // width, not a limit on keyed characters.
         if ( len <= 5 )
         {
            tb.MaxLength = len;
         }
         tb.TextAlign = alignment;
         // Adding a null handler to an event has no effect, so a null validator is allowed here.
         tb.Validate += validator;
         container.Controls.Add( tb );
         return tb;
      }

      /// <summary>
      /// Displays a formatted variable as read-only.
      /// </summary>
      public QuarofenTextBox Show( int row, int col, int len, string attributeName, int decimalDigits = -1, HorizontalAlignment alignment = HorizontalAlignment.Left )
      {
         // Built through Get so that a shown value is laid out and bound exactly like an editable
         // one; only editing is switched off.
         QuarofenTextBox tb = Get( row, col, len, attributeName, decimalDigits, alignment, null );
         tb.AllowEdit = false;
         return tb;
      }

      /// <summary>
      /// Edits a multiline string. Note that the width is specified
      /// in characters, not in pixels.
      /// </summary>
      public QuarofenTextBox MemoEdit( int row, int col, int width, int height, string attributeName, QuarofenTextBoxValidateHandler validator = null )
      {
         // Get lays out a single row first; the bounds are replaced below with the full height and
         // without the extra half character.
         QuarofenTextBox tb = Get( row, col, width, attributeName, -1, HorizontalAlignment.Left, validator );
         tb.Multiline = true;
         tb.Bounds = QuarofenControls.GetBounds( row, col, height, width, false );
         tb.MemoEditBehaviour = true;
         // Set after Get, because Get limits MaxLength only for widths of 5 or less; memo text is
         // capped at 1024 characters whatever its width.
         tb.MaxLength = 1024;
         return tb;
      }

      /// <summary>
      /// Prepares for displaying the items of an enum type in a combo box.
      /// </summary>
      public QuarofenDropDownList Select( int row, int col, string attributeName, Type enumType, QuarofenDropDownListValidateHandler validator = null )
      {
         QuarofenDropDownListOptions listOptions = UiInfoManager.GetDropDownListOptions( enumType );
         return Select( row, col, attributeName, listOptions, validator );
      }

      /// <summary>
      /// Displays the given list options in a combo box, so that
      /// the user can select one of these items.
      /// </summary>
      public QuarofenDropDownList Select( int row, int col, string attributeName, QuarofenDropDownListOptions listOptions, QuarofenDropDownListValidateHandler validator = null )
      {
         // The width comes from the longest option text. With no options it stays 0, giving a list
         // 3 characters wide.
         int maxLength = 0;
         foreach ( string key in listOptions.Keys )
         {
            maxLength = Math.Max( maxLength, listOptions[key].Length );
         }

         QuarofenDropDownList dd = new QuarofenDropDownList();
         dd.AttributeName = attributeName;
         dd.ListOptions.AddRange( listOptions );
         // The 3 extra characters leave room for the drop-down arrow, e.g. a longest option of 10
         // characters gives 13 columns plus the half character.
         dd.Bounds = QuarofenControls.GetBounds( row, col, 1, maxLength + 3, true );
         dd.Validate += validator;
         container.Controls.Add( dd );
         return dd;
      }

      /// <summary>
      /// Displays the given list options in a list box.
      /// </summary>
      public QuarofenListBox ListBox( int row, int col, int height, int width, string attributeName,
         QuarofenDropDownListOptions listOptions, QuarofenListBoxValidateHandler validator = null )
      {
         QuarofenListBox lb = new QuarofenListBox();
         lb.AttributeName = attributeName;
         lb.ListOptions.AddRange( listOptions );
         lb.Bounds = QuarofenControls.GetBounds( row, col, height, width, false );
         lb.Validate += validator;
         container.Controls.Add( lb );
         return lb;
      }

      /// <summary>
      /// Prepares a check box to be bount to a Boolean property.
      /// </summary>
      public QuarofenCheckBox CheckBox( int row, int col, string attributeName, string caption, bool yesNo = false, ModelCheckBoxValidateHandler validator = null )
      {
         QuarofenCheckBox ch = new QuarofenCheckBox();
         ch.AttributeName = attributeName;
         ch.Text = caption;
         ch.TextAlign = ContentAlignment.MiddleLeft;
         // One character for the box, plus the caption and a separating space. For example,
         // "Active" gives 1 + 6 + 1 = 8 columns; a null caption gives 1.
         int chWidth = 1 + ( caption == null ? 0 : caption.Length + 1 );
         ch.Bounds = QuarofenControls.GetBounds( row, col, 1, chWidth, true );
         ch.YesNoBehaviour = yesNo;
         ch.Validate += validator;
         container.Controls.Add( ch );
         return ch;
      }

      /// <summary>
      /// Prepares a button
      /// </summary>
      public QuarofenButton Button( int row, int col, int len, string caption, bool big, QuarofenButtonClickHandler handler )
      {
         QuarofenButton but = QuarofenControls.CreateButton( row, col, len, caption, big, handler );
         container.Controls.Add( but );
         return but;
      }

      /// <summary>
      /// Adds a horizontal line
      /// </summary>
      public QuarofenGroupBox Line( int row, int col, int width )
      {
         QuarofenGroupBox gb = new QuarofenGroupBox();
         gb.Bounds = QuarofenControls.GetBounds( row, col, 1, width, false );
         // Moves the two-pixel-high box to the middle of the row, so only its border shows as a
         // horizontal rule. With a CharHeight of 20 it moves down 10 - 2 = 8 pixels.
         gb.Top += (int) ( QuarofenControls.CharHeight / 2f ) - 2;
         gb.Height = 2;
         container.Controls.Add( gb );
         return gb;
      }

      /// <summary>
      /// Adds a group box
      /// </summary>
      public QuarofenGroupBox Box( int row, int col, int height, int width, string caption )
      {
         QuarofenGroupBox gb = new QuarofenGroupBox();
         gb.Bounds = QuarofenControls.GetBounds( row, col, height, width, false );
         // Null or empty captions leave the group box text unset.
         if ( caption != null && caption.Length > 0 )
         {
            gb.Text = caption;
         }
         container.Controls.Add( gb );
         return gb;
      }

      /// <summary>
      /// Prepares a grid to show details from a list of models.
      /// </summary>
      public QuarofenGrid Grid( int row, int col, int height, int width, string attributeName, QuarofenGridColumnCollection columns, IObjectFactory listModelFactory )
      {
         QuarofenGrid grid = new QuarofenGrid();
         grid.AttributeName = attributeName;
         grid.ModelFactory = listModelFactory;
         grid.Columns.AddRange( columns );
         grid.Bounds = QuarofenControls.GetBounds( row, col, height, width, false );
         container.Controls.Add( grid );
         return grid;
      }

      /// <summary>
      /// Adds a tab control.
      /// </summary>
      public QuarofenTabControl Tabs( int row, int col, int height, int width, QuarofenTabPage[] tabPages = null )
      {
         QuarofenTabControl tc = new QuarofenTabControl();
         tc.Bounds = QuarofenControls.GetBounds( row, col, height, width, false );
         // Tab pages can be left out here and added later; a null array adds none.
         if ( tabPages != null )
         {
            tc.TabPages.AddRange( tabPages );
         }
         container.Controls.Add( tc );
         return tc;
      }
   }
}
