/*
 * A tab page that lays out row and column controls through a QuarofenControlContainer and relays a
 * bound model to them. Bind and Unbind go to its own ReflectionBinder, whose AfterBind and
 * AfterUnbind events push the model to, or withdraw it from, each direct child implementing
 * IBindingControl. After binding, focus moves to the first editable text box, or else the first
 * editable grid. The Say, Get, Show and other builder methods only forward to the container, which
 * adds each new control to this page.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace EvriRio
{
   public class QuarofenTabPage : TabPage
   {
      private QuarofenControlContainer container;
      private DataBinding.ReflectionBinder binder = new EvriRio.DataBinding.ReflectionBinder();

      public QuarofenTabPage(string caption)
         : base()
      {
         // The container is given this page as parent, so every builder call below adds its
         // control to this page's Controls, the collection that the bind handlers walk.
         container = new QuarofenControlContainer( this );
         this.Text = caption;
         this.BackColor = QuarofenControls.BgColorLighter;
         binder = new EvriRio.DataBinding.ReflectionBinder();
         // The handlers hang on the binder created on the line above; these two events are what
         // carry the model down to the child controls.
         binder.AfterBind += new EventHandler(binder_AfterBind);
         binder.AfterUnbind += new EventHandler(binder_AfterUnbind);
      }

      public void Bind( object obj )
      {
         binder.Bind( obj );
      }

      public void Unbind()
      {
         binder.Unbind();
      }

      public object BoundModel { get { return binder.DataSource; } }

      void binder_AfterBind( object sender, EventArgs e )
      {
         // these are QuarofenTabPage children, not QuarofenTabControl children, if any...
         foreach ( Control ctrl in Controls )
         {
            // Only direct children are visited, so controls placed inside a group box from Box are
            // reached only if that box itself implements IBindingControl.
            if ( ctrl is IBindingControl )
            {
               ( (IBindingControl) ctrl ).Bind( binder.DataSource );
            }
         }
         // Focus is chosen only after every child has received the model.
         focusFirstTextBox();
      }

      void binder_AfterUnbind( object sender, EventArgs e )
      {
         foreach ( Control ctrl in Controls )
         {
            if ( ctrl is IBindingControl )
            {
               ( (IBindingControl) ctrl ).Unbind();
            }
         }
      }

      void focusFirstTextBox()
      {
         // to have the same behaviour as in Clipper,
         // the first focusble textbox gets the focus. TextBoxes and QuarofenGrids are the only
         // focusble constrols likely to occur.
         foreach ( Control ctrl in Controls )
         {
            // Children are checked in the order they were added, so the earliest editable text box
            // wins. CanFocus is false for controls that are not yet visible, so binding a page
            // before it is shown may leave focus where it was.
            if ( ctrl is TextBox && ( (TextBox) ctrl ).ReadOnly == false && ctrl.Enabled && ctrl.CanFocus )
            {
               ctrl.Focus();
               return;
            }
         }
         // This second pass runs only when no text box qualified.
         foreach ( Control ctrl in Controls )
         {
            if ( ctrl is QuarofenGrid && ( (QuarofenGrid) ctrl ).ReadOnly == false && ctrl.Enabled && ctrl.CanFocus )
            {
               ctrl.Focus();
               return;
            }
         }
      }

      /// <summary>
      /// The label width in characters comes from the text length, so a null text fails with
      /// NullReferenceException in the container.
      /// </summary>
      public Label Say( int row, int col, string what )
      {
         return container.Say( row, col, what );
      }

      public Label Say( int row, int col, int width, string what, ContentAlignment alignment )
      {
         return container.Say( row, col, width, what, alignment );
      }

      public Label Say( int row, int col, int width, string what, bool bold )
      {
         return container.Say( row, col, width, what, bold );
      }

      public QuarofenTextBox Get( int row, int col, int getWidth, string varName, QuarofenTextBoxValidateHandler validator )
      {
         return container.Get( row, col, getWidth, varName, validator );
      }

      public QuarofenTextBox Get( int row, int col, int getWidth, int decimalDigits, string varName, QuarofenTextBoxValidateHandler validator )
      {
         return container.Get( row, col, getWidth, decimalDigits, varName, validator );
      }

      /// <summary>
      /// A len of 5 or less also becomes the box's MaxLength; longer lengths leave MaxLength unset
      /// here.
      /// </summary>
      public QuarofenTextBox Get( int row, int col, int len, string attributeName, int decimalDigits = -1,
         HorizontalAlignment alignment = HorizontalAlignment.Left, QuarofenTextBoxValidateHandler validator = null )
      {
         return container.Get( row, col, len, attributeName, decimalDigits, alignment, validator );
      }

      public QuarofenTextBox Show( int row, int col, int len, string attributeName, int decimalDigits = -1, HorizontalAlignment alignment = HorizontalAlignment.Left )
      {
         return container.Show( row, col, len, attributeName, decimalDigits, alignment );
      }

      /// <summary>
      /// The container fixes MaxLength at 1024 whatever the width and height.
      /// </summary>
      public QuarofenTextBox MemoEdit( int row, int col, int width, int height, string attributeName, QuarofenTextBoxValidateHandler validator = null )
      {
         return container.MemoEdit( row, col, width, height, attributeName, validator );
      }

      public QuarofenDropDownList Select( int row, int col, string attributeName, Type enumType, QuarofenDropDownListValidateHandler validator = null )
      {
         // The enum items come from UiInfoManager; the box is sized from the longest option text
         // plus 3 characters, then one more character of padding. A longest option of 7 characters
         // gives 11 × 7.5 = 82.5, which Math.Round takes to 82 pixels.
         return container.Select( row, col, attributeName, enumType, validator );
      }

      /// <summary>
      /// Displays the given list options in a combo box.
      /// </summary>
      public QuarofenDropDownList Select( int row, int col, string attributeName, QuarofenDropDownListOptions listOptions, QuarofenDropDownListValidateHandler validator = null )
      {
         return container.Select( row, col, attributeName, listOptions, validator );
      }

      public QuarofenCheckBox CheckBox( int row, int col, string attributeName, string caption, bool yesNo = false, ModelCheckBoxValidateHandler validator = null )
      {
         // The width is the caption length plus 2 characters, or 1 character when caption is null.
         return container.CheckBox( row, col, attributeName, caption, yesNo, validator );
      }

      public QuarofenButton Button( int row, int col, int len, string caption, bool big, QuarofenButtonClickHandler handler )
      {
         return container.Button( row, col, len, caption, big, handler );
      }

      public QuarofenGroupBox Line( int row, int col, int width )
      {
         return container.Line( row, col, width );
      }

      public QuarofenGroupBox Box( int row, int col, int height, int width, string caption )
      {
         return container.Box( row, col, height, width, caption );
      }

      public QuarofenGrid Grid( int row, int col, int height, int width, string attributeName, QuarofenGridColumnCollection columns, IObjectFactory listModelFactory )
      {
         return container.Grid( row, col, height, width, attributeName, columns, listModelFactory );
      }
   }
}
