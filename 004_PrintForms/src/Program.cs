using System;
using System.Windows.Forms;

namespace PrintForms
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // This must run before any window is created; passing false keeps controls drawing
            // text with GDI rather than GDI+.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Editor.EditorParentForm());
        }
    }
}
