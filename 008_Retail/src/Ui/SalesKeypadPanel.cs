/*
 * Builds a touch keypad of digit, comma, clear-entry and entry-mode buttons and places them in the
 * cells of its TouchPanel base. Each button gets a Command of some CommandType, and number keys
 * also carry their digit. Nothing here acts on those commands.
 */
using Retail.UiLib;
using Retail.AppModel;

namespace Retail.Ui {
    class SalesKeypadPanel : TouchPanel {
        TouchButton ce;
        TouchButton[] nums;
        TouchButton dec;
        TouchButton item;
        TouchButton qty;
        TouchButton qtyInc;
        TouchButton qtyDec;
        TouchButton price;
        TouchButton discPc;
        TouchButton discAmt;

		public SalesKeypadPanel() {
            ce = new TouchButton("CE", ButtonColorClass.Yellow, new Command(CommandType.ClearEntry));
            nums = new TouchButton[10];
            // Button i shows the text of i and sends NumberPressed with i, so each digit label
            // matches the value it sends.
            for(int i=0; i<10; ++i) { 
                nums[i] = new TouchButton(i.ToString(), ButtonColorClass.LightGray, new Command(CommandType.NumberPressed, i));
            }
            nums[0].ColSpan = 2;


            dec = new TouchButton(",", ButtonColorClass.LightGray, new Command(CommandType.DecimalPointPressed));

            item = new TouchButton("Κωδ.", ButtonColorClass.Green, new Command(CommandType.EnterItemCode));
            price = new TouchButton("Τιμή", ButtonColorClass.DarkGray, new Command(CommandType.EnterUnitPrice));
            discPc = new TouchButton("Εκπτ. %", ButtonColorClass.DarkGray, new Command(CommandType.EnterDiscPercent));
            discAmt = new TouchButton("Εκπτ. Ποσό", ButtonColorClass.DarkGray, new Command(CommandType.EnterDiscAmount));
            qty = new TouchButton("Ποσ.", ButtonColorClass.DarkGray, new Command(CommandType.EnterQty));
            qtyInc = new TouchButton("+", ButtonColorClass.DarkGray, new Command(CommandType.EnterQtyPlus));
            qtyDec = new TouchButton("-", ButtonColorClass.DarkGray, new Command(CommandType.EnterQtyMinus));



            // Cells are filled like a calculator pad: 7-8-9 at first index 0, then 4-5-6, then
            // 1-2-3, and 0 with the comma at index 3. Second index 3 holds ce, item, price and
            // discAmt.
            this[0, 0] = nums[7];
            this[0, 1] = nums[8];
            this[0, 2] = nums[9];
            this[0, 3] = ce;

            this[1, 0] = nums[4];
            this[1, 1] = nums[5];
            this[1, 2] = nums[6];
            this[1, 3] = item;

            this[2, 0] = nums[1];
            this[2, 1] = nums[2];
            this[2, 2] = nums[3];
            this[2, 3] = price;

            this[3, 0] = nums[0];
            this[3, 1] = dec;
            this[3, 2] = discPc;

            // First index 4 holds the quantity keys qty, qtyInc and qtyDec, beside discAmt.
            this[4, 0] = qty;
            this[4, 1] = qtyInc;
            this[4, 2] = qtyDec;
            this[4, 3] = discAmt;
        }
    }
}
