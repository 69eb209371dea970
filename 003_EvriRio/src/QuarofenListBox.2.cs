using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace EvriRio
{
   public class QuarofenListBox : ListBox, IBindingControl
   {
      public QuarofenListBox() : base()
      {
         // With owner-drawn fixed items the item drawing is left to the program, and the default
         // text drawing is not used.
         this.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
         this.BorderStyle = BorderStyle.FixedSingle;
         binder = new DataBinding.ReflectionBinder();
         binder.PropertyChanged += new PropertyChangedEventHandler( binder_PropertyChanged );
         binder.AfterBind += new EventHandler( binder_AfterBind );
         binder.AfterUnbind += new EventHandler( binder_AfterUnbind );
      }

      private DataBinding.ReflectionBinder binder;

      /// <summary>
      /// The model we're currently showing values of.
      /// </summary>
      public object BoundModel { get { return binder.DataSource; } }

      /// <summary>
      /// Binds the list box to a model.
      /// </summary>
      public void Bind( object model )
      {
         binder.Bind( model );
      }

      /// <summary>
      /// Unbinds the list box from the model.
      /// </summary>
      public void Unbind()
      {
         binder.Unbind();
      }

      void binder_PropertyChanged( object sender, PropertyChangedEventArgs e )
      {
         if ( e.PropertyName == AttributeName )
         {
            refreshData();
         }
      }

      void binder_AfterBind( object sender, EventArgs e )
      {
         refreshData();
      }

      void binder_AfterUnbind( object sender, EventArgs e )
      {
         refreshData();
      }

      public string AttributeName;

      private QuarofenDropDownListOptions listOptions = new QuarofenDropDownListOptions();


      public QuarofenDropDownListOptions ListOptions
      {
         get
         {
            return listOptions;
         }
      }

      public string ValueAsSelectedIndex
      {
         get
         {
            // Returns the option key of the current selection, or null when nothing is selected.
            return SelectedIndex >= 0 ? listOptions[SelectedIndex].Key : null;
         }
         set
         {
            // The value is looked up by key, so an unknown or null key gives whatever index
            // IndexOf returns for that lookup.
            SelectedIndex = listOptions.IndexOf( listOptions[value] );
         }
      }

      private void refreshData()
      {
         if ( BoundModel == null )
         {
            ValueAsSelectedIndex = null;
            return;
         }
         ValueAsSelectedIndex = (string) Conversion.ToType( binder.GetPropertyValue( AttributeName ), typeof( string ) );
      }

      protected override bool ProcessKeyMessage( ref Message m )
      {
         // Only key-down messages are handled; all other messages go to the base class unchanged.
         if ( m.Msg == 0x100 ) // WM_KEYDOWN
         {
            Keys keyData = ( (Keys) ( (int) m.WParam ) ) | ModifierKeys;
            if ( keyData == Keys.Enter )
            {
               // advance to the next control imitating the enter key
               Form parentForm = FindForm();
               if(parentForm != null)
               {
                  // Enter moves focus to the next control in tab order, wrapping around, in the
                  // same way Tab would.
                  parentForm.SelectNextControl( this, true, true, true, true );
               }
               return true;
            }
            if ( keyData == Keys.Escape )
            {
               onExitRequested(QuarofenControlExitMode.Cancel);
               return true;
            }
         }
         return base.ProcessKeyMessage( ref m );
      }

      protected override void OnValidating( System.ComponentModel.CancelEventArgs e )
      {
         if ( !onValidate() )
         {
            e.Cancel = true;
            return;
         }
         base.OnValidating( e );
      }

      protected override void OnValidated( EventArgs e )
      {
         onValidateSucceeded();
         base.OnValidated( e );
      }

      protected virtual bool onValidate()
      {
         Form parentForm = FindForm();
         string info = ValueAsSelectedIndex;

         if ( Validate != null && !Validate( this, BoundModel, ref info, parentForm ) )
         {
            return false;
         }
         // The validator's result is written back to the selection before the option's own check,
         // so the option checked is the one the validator chose.
         ValueAsSelectedIndex = info;

         QuarofenDropDownListOption option = SelectedIndex >= 0 ? listOptions[SelectedIndex] : null;
         if ( option != null )
         {
            // possibility for double validation here, but that is unlikely to happen, and not especially harmful
            if ( option.Validate != null && !option.Validate( this, option.Key, out info, parentForm ) )
            {
               return false;
            }
            // The option validator's output replaces the stored key of the option.
            option.Key = info;
         }
         return true;
      }

      protected virtual void onValidateSucceeded()
      {
         if ( BoundModel == null )
         {
            return;
         }

         // tranport info to the bound model
         Type type = binder.GetPropertyType( AttributeName );
         QuarofenDropDownListOption option = SelectedIndex >= 0 ? listOptions[SelectedIndex] : null;

         // A bool property gets false when nothing is selected; any other type gets null.
         if ( type == typeof( bool ) )
         {
            binder.SetPropertyValue( AttributeName, option == null ? false : Cv.ToBool( option.Key ) );
         }
         else
         {
            binder.SetPropertyValue( AttributeName, option == null ? null : option.Key );
         }
      }

      public event ModelListBoxValidateHandler Validate;

      /// <summary>
      /// Performs a validation. Can be run from code or through the Validate event.
      /// </summary>
      /// <returns>True on no errors, false if there are problems.</returns>
      public bool PerformValidate()
      {
         if ( !onValidate() )
         {
            return false;
         }
         onValidateSucceeded();
         return true;
      }

      QuarofenControlExitMode exitMode;

      /// <summary>
      /// Pass along the Escape click.
      /// </summary>
      private void onExitRequested( QuarofenControlExitMode exitMode )
      {
         this.exitMode = exitMode;
         if ( ExitRequested != null )
         {
            ExitRequested( this, exitMode );
         }
      }

      public event ModelExitRequestingHandler ExitRequested;
      public QuarofenControlExitMode ExitMode { get { return exitMode; } }
   }
}
