/*
 * Draws a control into a bitmap of its full size, then asks the user where to save it as a PNG
 * file. The suggested file name is made from the control's text and the current time. If the
 * capture fails, the error is logged and shown and nothing is saved. If saving fails, the error is
 * only shown.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace EvriRio
{
    /// <summary>
    /// Ctrl+Shift+F11 snapshots: the picture of a window as it stands on screen, saved as a PNG
    /// file where the user chooses.
    /// </summary>
    public static class ScreenGrabber
    {
        public static void TakeSnapshotOf(Control control)
        {
            if (control == null) return;
            Form ownerForm = control.FindForm();

            Bitmap bitmap;
            try
            {
                // A Bitmap cannot have a zero width or height, so a collapsed control still gives
                // a 1x1 image instead of throwing here.
                bitmap = new Bitmap(Math.Max(1, control.Width), Math.Max(1, control.Height));
                control.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            }
            catch (Exception ex)
            {
                QuarofenLog.Error("TakeSnapshotOf: " + ex.Message);
                Quest.Inform("Δεν ήταν δυνατή η λήψη της εικόνας:\r\n\r\n" + ex.Message, ownerForm);
                return;
            }

            // Both using blocks dispose the bitmap and the dialog on every exit, including a
            // cancelled dialog.
            using (bitmap)
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                // For example "Παραστατικά 20240305 093012.png".
                string caption = control.Text == null || control.Text.Trim().Length == 0 ? "Οθόνη" : control.Text.Trim();
                // Characters that are not allowed in file names become underscores, so a caption
                // such as "A/B" is suggested as "A_B".
                foreach (char c in Path.GetInvalidFileNameChars())
                    caption = caption.Replace(c, '_');
                dlg.Title = "Αποθήκευση εικόνας οθόνης";
                dlg.Filter = "Εικόνες PNG (*.png)|*.png";
                dlg.FileName = caption + " " + DateTime.Now.ToString("yyyyMMdd HHmmss") + ".png";
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                if (dlg.ShowDialog(ownerForm) != DialogResult.OK) return;

                try
                {
                    bitmap.Save(dlg.FileName, ImageFormat.Png);
                }
                catch (Exception ex)
                {
                    Quest.Inform("Δεν ήταν δυνατή η αποθήκευση της εικόνας:\r\n\r\n" + ex.Message, ownerForm);
                }
            }
        }
    }
}
