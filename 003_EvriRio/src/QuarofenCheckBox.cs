using System;
using System.Windows.Forms;

namespace EvriRio
{
   public class QuarofenCheckBox : CheckBox, IBindingControl, IValidatingModelControl, IExitRequestingModelControl
   {
      public string AttributeName;
      public bool YesNoBehaviour;
      private DataBinding.ReflectionBinder binder;
      private bool gridCellBehaviour;
      private bool loadingValue;
      private QuarofenControlExitMode exitMode;

      public QuarofenCheckBox()
         : base()
      {
         binder = new DataBinding.ReflectionBinder();
         binder.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler( binder_PropertyChanged );
         binder.AfterBind += new EventHandler( binder_AfterBind );
         binder.AfterUnbind += new EventHandler( binder_AfterUnbind );
      }

      /// <summary>
      /// We want to see one focus rectangle at a time. This is achieved by making ShowFocusCues always return true.
      /// </summary>
      protected override bool ShowFocusCues
      {
         get
         {
            return true;
         }
      }

      /// <summary>
      /// The property is usualy set to false for one out of two variations
      /// of an editable variable, to make it read-only.
      /// </summary>
      public bool AllowEdit
      {
         get
         {
            return this.Enabled;
         }
         set
         {
            // TabStop follows Enabled, so a read-only box is skipped by Tab as well as disabled.
            this.Enabled = value;
            this.TabStop = value;
         }
      }

      /// <summary>
      /// The model we're currently showing values of.
      /// </summary>
      public object BoundModel { get { return binder.DataSource; } }

      /// <summary>
      /// Binds the check box to a model.
      /// </summary>
      public void Bind( object model )
      {
         binder.Bind( model );
      }

      /// <summary>
      /// Unbinds the check box from the model.
      /// </summary>
      public void Unbind()
      {
         binder.Unbind();
      }

      void binder_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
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

      /// <summary>
      /// Adds some extra behaviour for a cell in a grid, where
      /// Escape requests a cancel.
      /// </summary>
      public bool GridCellBehaviour
      {
         get
         {
            return gridCellBehaviour;
         }
         set
         {
            gridCellBehaviour = value;
         }
      }

      /// <summary>
      /// Puts the model property value on screen.
      /// </summary>
      private void refreshData()
      {
         // With no model bound, the box is cleared without writing anything back.
         if ( BoundModel == null )
         {
            // unbinding, clear the checkbox
            loadValue( false );
            return;
         }

         if ( YesNoBehaviour )
         {
            loadValue( QuarofenStr.Yes( binder.GetPropertyValue( AttributeName ) ) );
         }
         else
         {
            loadValue( Cv.ToBool( binder.GetPropertyValue( AttributeName ) ) );
         }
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

      protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
      {
         // Up, Down and Enter are always handled here and do not reach the base class. Escape is
         // handled only inside a grid cell.
         if ( keyData == Keys.Up )
         {
            onExitRequested( QuarofenControlExitMode.Up );
            return true;
         }
         if ( keyData == Keys.Down )
         {
            onExitRequested( QuarofenControlExitMode.Down );
            return true;
         }
         if ( keyData == Keys.Enter )
         {
            onExitRequested( QuarofenControlExitMode.Default );
            return true;
         }
         if ( keyData == Keys.Escape && GridCellBehaviour )
         {
            onExitRequested( QuarofenControlExitMode.Cancel );
            return true;
         }
         return base.ProcessCmdKey( ref msg, keyData );
      }

      private void loadValue(bool value)
      {
         // The flag stops OnCheckedChanged from validating and writing back a value that was just
         // read from the model. The finally block resets it even if an exception is thrown.
         loadingValue = true;
         try
         {
            Checked = value;
         }
         finally
         {
            loadingValue = false;
         }
      }

      protected override void OnCheckedChanged( EventArgs e )
      {
         base.OnCheckedChanged( e );
         // A change the user makes validates and updates the model at once, not only when focus
         // leaves.
         if ( !loadingValue )
         {
            PerformValidate();
         }
      }

      protected virtual bool onValidate()
      {
         Form parentForm = FindForm();
         string info = Text;
         // The validator may change the info string passed by reference, and the result becomes
         // the caption. Returning false keeps the caption as it was.
         if ( Validate != null && !Validate( this, BoundModel, ref info, parentForm ) )
         {
            return false;
         }
         Text = info;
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
         // The value written back depends on the type of the model property. A DateTime, int,
         // short, long or decimal property gets a converted value instead of a bool.
         if ( type == typeof( DateTime ) )
         {
            // checked stores the current moment, unchecked the minimum date
            binder.SetPropertyValue( AttributeName, Checked ? DateTime.Now : DateTime.MinValue );
         }
         else if ( type == typeof( int ) || type == typeof( short ) || type == typeof( Int32 ) || type == typeof( Int64 ) ||
            type == typeof( decimal ) || type == typeof( Decimal ) )
         {
            // numeric types
            binder.SetPropertyValue( AttributeName, Checked ? 1 : 0 );
         }
         else if ( type == typeof( bool ) || type == typeof( Boolean ) )
         {
            binder.SetPropertyValue( AttributeName, Checked );
         }
         else
         {
            // here we assume a character type property
            binder.SetPropertyValue( AttributeName, Checked ? ( YesNoBehaviour ? "N" : "true" ) : ( YesNoBehaviour ? "O" : "false" ) );
         }
      }

      /// <summary>
      /// Triggered directly after the control validates and before the model is updated.
      /// </summary>
      public event ModelCheckBoxValidateHandler Validate;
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

      private void onExitRequested(QuarofenControlExitMode exitMode)
      {
         this.exitMode = exitMode;
         if(ExitRequested != null)
         {
            ExitRequested(this, exitMode);
         }
      }

      public event ModelExitRequestingHandler ExitRequested;
      public QuarofenControlExitMode ExitMode { get { return exitMode; } }
   }
}
