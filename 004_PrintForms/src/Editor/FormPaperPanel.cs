/*
 * Panel that paints double-buffered to reduce flicker and can take input focus.
 */
using System.Windows.Forms;

namespace PrintForms.Editor
{
    class FormPaperPanel : Panel
    {
        public FormPaperPanel()
        {
            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.Selectable, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }
    }
}
