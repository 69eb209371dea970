/*
 * Builds the sales-screen touch panel as a grid of two rows and eight columns. Each button carries
 * a caption, a colour class and a Command of a given CommandType. Four buttons (payment, suspend,
 * resume and subtotal) are created first and kept in fields so that each can be given a DisplayKey
 * from F7 to F10. They are then placed in the grid.
 */
using Retail.AppModel;
using Retail.UiLib;
using System.Windows.Forms;

namespace Retail.Ui {
    class SalesTasksPanel : TouchPanel {
        /// <summary>
        /// These four buttons are held in fields so they can be given their DisplayKey before they
        /// are placed in the grid.
        /// </summary>
        TouchButton payment, subtotal, suspend, resume;

        public SalesTasksPanel() {
            this.payment = new TouchButton("Πληρωμή", ButtonColorClass.Green, new Command(CommandType.SalePayment, null));
            this.payment.DisplayKey = Keys.F10;

            this.suspend = new TouchButton("Σε αναμονή", ButtonColorClass.Blue, new Command(CommandType.SuspendSale, null));
            this.suspend.DisplayKey = Keys.F7;

            this.resume = new TouchButton("Από αναμονή", ButtonColorClass.Blue, new Command(CommandType.ResumeSuspendedSales, null));
            this.resume.DisplayKey = Keys.F8;

            this.subtotal = new TouchButton("Μερικό σύνολο", ButtonColorClass.Blue, new Command(CommandType.SubTotal, null));
            this.subtotal.DisplayKey = Keys.F9;

            // The first row holds line navigation, line deletion, cash withdrawal, price check,
            // and suspend/resume in its last two columns.
            this[0, 0] = new TouchButton("Πάνω", ButtonColorClass.Blue, new Command(CommandType.LinesGoPrevious, null));
            this[0, 1] = new TouchButton("Διαγραφή γραμμής", ButtonColorClass.Blue, new Command(CommandType.LinesDeleteCurrent, null));
            this[0, 2] = new TouchButton("Ανάληψη μετρητών", ButtonColorClass.Blue, new Command(CommandType.WithdrawCashFromDrawer, null));
            // Buttons with an empty caption and a null command fill the unused cells, here and at
            // row 1, columns 4 and 5.
            this[0, 3] = new TouchButton("", ButtonColorClass.Blue, null);
            this[0, 4] = new TouchButton("", ButtonColorClass.Blue, null);
            this[0, 5] = new TouchButton("Εύρεση τιμής", ButtonColorClass.Blue, new Command(CommandType.PriceCheck, null));
            this[0, 6] = suspend;
            this[0, 7] = resume;

            // The second row mirrors the first: next line, discard sale, cash deposit and exit.
            this[1, 0] = new TouchButton("Κάτω", ButtonColorClass.Blue, new Command(CommandType.LinesGoNext, null));
            this[1, 1] = new TouchButton("Ακύρωση πώλησης", ButtonColorClass.Blue, new Command(CommandType.DiscardSale, null));
            this[1, 2] = new TouchButton("Κατάθεση μετρητών", ButtonColorClass.Blue, new Command(CommandType.AddCashToDrawer, null));
            this[1, 3] = new TouchButton("Εξοδος", ButtonColorClass.Blue, new Command(CommandType.ExitSales, null));
            this[1, 4] = new TouchButton("", ButtonColorClass.Blue, null);
            this[1, 5] = new TouchButton("", ButtonColorClass.Blue, null);
            // Subtotal and payment take the last two columns of the second row, side by side.
            this[1, 6] = subtotal;
            this[1, 7] = payment;
        }
    }
}
