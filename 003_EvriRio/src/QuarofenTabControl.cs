/*
 * Binds one model to every tab page at once. Bind first unbinds any previous model, then passes
 * the new one to each page, and Unbind clears each page before dropping the reference.
 */
using System.Windows.Forms;

namespace EvriRio
{
   public class QuarofenTabControl : TabControl, IBindingControl
   {
      private object boundObj = null;

      public QuarofenTabControl()
         : base()
      {
         this.Appearance = System.Windows.Forms.TabAppearance.Normal;
         this.DrawMode = System.Windows.Forms.TabDrawMode.Normal;
         this.TabStop = false;
      }

      public void Bind( object obj )
      {
         if ( boundObj != null )
         {
            Unbind();
         }
         boundObj = obj;
         // The loop casts every entry to QuarofenTabPage, so a plain TabPage in TabPages would
         // raise InvalidCastException here.
         foreach ( QuarofenTabPage tabPage in this.TabPages )
         {
            tabPage.Bind( boundObj );
         }
      }

      public void Unbind()
      {
         foreach ( QuarofenTabPage tabPage in this.TabPages )
         {
            tabPage.Unbind();
         }
         boundObj = null;
      }

      public object BoundModel { get { return boundObj; } }
   }
}
