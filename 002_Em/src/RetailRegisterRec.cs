/*
 * Exposes a retail register row as typed properties over its columns. These cover the last batch
 * and invoice numbers, the counters of the current shift, batch defaults, price and discount code
 * choices, and receipt printing settings. Several string codes are also shown as boolean views for
 * option-style binding; setters on those codes raise change notices for the views. The insert and
 * delete hooks check the register code and its usage before the base behaviour runs, and a delete
 * is followed by a cascade. OpenShift and CloseShift reset the shift counters and save the row at
 * once through Update.
 */
using System;
using System.Collections.Generic;

using EvriRio;

namespace Em {

    public class RetailRegisterRec : Record {
        public RetailRegisterRec(Table table) : base(table) { Clear(); }

        public string RegNo { get { return strField("REGNO"); } set { setField("REGNO", value); } }
        public string Descrip { get { return strField("DESCRIP"); } set { setField("DESCRIP", value); } }

        public int LastBatchNo { get { return intField("LAST_BATCHNO"); } set { setField("LAST_BATCHNO", value); } }
        public DateTime LastBatchDate { get { return dateField("LAST_BATCH_DATE"); } set { setField("LAST_BATCH_DATE", value); } }
        public string LastBatchTime { get { return strField("LAST_BATCH_TIME"); } set { setField("LAST_BATCH_TIME", value); } }
        public int LastInvNo { get { return intField("LAST_INVNO"); } set { setField("LAST_INVNO", value); } }

        /// <summary>
        /// Stored as an integer column: any non-zero value reads as open, and the setter writes 1
        /// or 0.
        /// </summary>
        public bool ShiftIsOpen { get { return intField("SHIFT_IS_OPEN") != 0; } set { setField("SHIFT_IS_OPEN", value ? 1 : 0); } }
        public string ShiftCashier { get { return strField("SHIFT_CASHIER"); } set { setField("SHIFT_CASHIER", value); } }
        public decimal ShiftInitialCash { get { return decField("SHIFT_INITIAL_CASH"); } set { setField("SHIFT_INITIAL_CASH", value); } }
        public int ShiftSalesCount { get { return intField("SHIFT_SALES_COUNT"); } set { setField("SHIFT_SALES_COUNT", value); } }
        public decimal ShiftSalesTotal { get { return decField("SHIFT_SALES_TOTAL"); } set { setField("SHIFT_SALES_TOTAL", value); } }
        public decimal ShiftSalesCash { get { return decField("SHIFT_SALES_CASH"); } set { setField("SHIFT_SALES_CASH", value); } }
        public decimal ShiftSalesCard { get { return decField("SHIFT_SALES_CARD"); } set { setField("SHIFT_SALES_CARD", value); } }
        
        public decimal ShiftWithdrawals { get { return decField("SHIFT_WITHDRAWALS"); } set { setField("SHIFT_WITHDRAWALS", value); } }
        public decimal ShiftDeposits { get { return decField("SHIFT_DEPOSITS"); } set { setField("SHIFT_DEPOSITS", value); } }

        /// <summary>
        /// Computed, not stored: opening cash plus cash sales, minus withdrawals, plus deposits;
        /// card sales and the sales total play no part. For example, 100 opening, 250 cash sales,
        /// 40 withdrawn and 10 deposited gives 320.
        /// </summary>
        public decimal ShiftExpectedCash { get { return ShiftInitialCash + ShiftSalesCash - ShiftWithdrawals + ShiftDeposits; } }

        public string BatchInvCode { get { return strField("BATCH_INVCODE"); } set { setField("BATCH_INVCODE", value); } }
        public int BatchSeira { get { return intField("BATCH_SEIRA"); } set { setField("BATCH_SEIRA", value); } }
        public string BatchCustNo { get { return strField("BATCH_CUSTNO"); } set { setField("BATCH_CUSTNO", value); } }
        public string BatchWarehouseCode { get { return strField("BATCH_APXVROS"); } set { setField("BATCH_APXVROS", value); } }

        /// <summary>
        /// Κωδικός Τιμής Είδους
        /// </summary>
        public string PriceCode { get { return strField("PRICE_CODE"); } set { setField("PRICE_CODE", value); onPropertyChanged("PriceCode"); } }

        /// <summary>
        /// Each flag compares the raw code exactly, with no trimming or case change, so a padded or
        /// lower-case code matches none. The PriceCode setter raises a notice for PriceCode itself
        /// only, not for these flags.
        /// </summary>
        public bool PriceCode_Price1 { get { return PriceCode == "1"; } }
        public bool PriceCode_Price2 { get { return PriceCode == "2"; } }
        public bool PriceCode_Price3 { get { return PriceCode == "3"; } }
        public bool PriceCode_Price4 { get { return PriceCode == "4"; } }
        public bool PriceCode_Price5 { get { return PriceCode == "5"; } }
        public bool PriceCode_Retail { get { return PriceCode == "R"; } }
        public bool PriceCode_Internet { get { return PriceCode == "I"; } }

        

        /// <summary>
        /// Πεδίο Έκπτωσης Πελάτη
        /// </summary>
        public string DiscountCode { get { return strField("DISCOUNT_CODE"); } set { setField("DISCOUNT_CODE", value); onPropertyChanged("DiscountCode"); } }

        /// <summary>
        /// Maps the discount code to one of three choices: '1', '2', or '+' for both; any other
        /// value leaves all three false.
        /// </summary>
        public bool DiscountCode_OneOnly { get { return DiscountCode == "1"; } }
        public bool DiscountCode_TwoOnly { get { return DiscountCode == "2"; } }
        public bool DiscountCode_OneAndTwo { get { return DiscountCode == "+"; } }

        /// <summary>
        /// The setter raises notices for the two boolean views rather than for this property, so
        /// controls bound to the views refresh when the device type changes.
        /// </summary>
        public string ReceiptPrintDeviceType { get { return strField("RECEIPT_PRINT_DEVICE_TYPE"); } set { setField("RECEIPT_PRINT_DEVICE_TYPE", value); 
            onPropertyChanged("ReceiptPrintDeviceType_WindowsPrinter");
            onPropertyChanged("ReceiptPrintDeviceType_FiscalServer");
        } }

        /// <summary>
        /// Matched case-insensitively through ToUpper. Setting false does nothing, so an option is
        /// only switched off by setting the other one to true.
        /// </summary>
        public bool ReceiptPrintDeviceType_WindowsPrinter { get { return ReceiptPrintDeviceType.ToUpper() == "W"; } set { if(value) ReceiptPrintDeviceType = "W"; } }
        public bool ReceiptPrintDeviceType_FiscalServer { get { return ReceiptPrintDeviceType.ToUpper() == "F"; } set { if (value) ReceiptPrintDeviceType = "F"; } }

        public string ReceiptWindowsPrinterName { get { return strField("RECEIPT_PRINTER_NAME"); } set { setField("RECEIPT_PRINTER_NAME", value); } }

        /// <summary>
        /// Works like the device type: the setter notifies both format views, and each view's
        /// setter writes its code only when given true.
        /// </summary>
        public string ReceiptFormat { get { return strField("RECEIPT_FORMAT"); } set { setField("RECEIPT_FORMAT", value); onPropertyChanged("ReceiptFormat_PrintForm"); onPropertyChanged("ReceiptFormat_Report1"); } }
        public bool ReceiptFormat_PrintForm { get { return ReceiptFormat.ToUpper() == "PF"; } set { if (value) ReceiptFormat = "PF"; } }
        /// <summary>
        /// ToUpper does not change '1', so this is in effect an exact match.
        /// </summary>
        public bool ReceiptFormat_Report1 { get { return ReceiptFormat.ToUpper() == "1"; } set { if (value) ReceiptFormat = "1"; } }

        public string ReceiptPrintForm { get { return strField("RECEIPT_PRINT_FORM"); } set { setField("RECEIPT_PRINT_FORM", value); } }

        public string FiscalServerFolder { get { return strField("FISCAL_SERVER_FOLDER"); } set { setField("FISCAL_SERVER_FOLDER", value); onPropertyChanged("FiscalServerFolder"); } }

        public string GeneralPrinterName { get { return strField("GENERAL_PRINTER_NAME"); } set { setField("GENERAL_PRINTER_NAME", value); onPropertyChanged("GeneralPrinterName"); } }
        
        public string ReceiptHeader1 { get { return strField("RECEIPT_HEADER_1"); } set { setField("RECEIPT_HEADER_1", value); onPropertyChanged("ReceiptHeader1"); } }
        public string ReceiptHeader2 { get { return strField("RECEIPT_HEADER_2"); } set { setField("RECEIPT_HEADER_2", value); onPropertyChanged("ReceiptHeader2"); } }
        public string ReceiptHeader3 { get { return strField("RECEIPT_HEADER_3"); } set { setField("RECEIPT_HEADER_3", value); onPropertyChanged("ReceiptHeader3"); } }
        public string ReceiptHeader4 { get { return strField("RECEIPT_HEADER_4"); } set { setField("RECEIPT_HEADER_4", value); onPropertyChanged("ReceiptHeader4"); } }
        public string ReceiptHeader5 { get { return strField("RECEIPT_HEADER_5"); } set { setField("RECEIPT_HEADER_5", value); onPropertyChanged("ReceiptHeader5"); } }
        public string ReceiptHeader6 { get { return strField("RECEIPT_HEADER_6"); } set { setField("RECEIPT_HEADER_6", value); onPropertyChanged("ReceiptHeader6"); } }

        public string ReceiptFooter1 { get { return strField("RECEIPT_FOOTER_1"); } set { setField("RECEIPT_FOOTER_1", value); onPropertyChanged("ReceiptFooter1"); } }
        public string ReceiptFooter2 { get { return strField("RECEIPT_FOOTER_2"); } set { setField("RECEIPT_FOOTER_2", value); onPropertyChanged("ReceiptFooter2"); } }
        public string ReceiptFooter3 { get { return strField("RECEIPT_FOOTER_3"); } set { setField("RECEIPT_FOOTER_3", value); onPropertyChanged("ReceiptFooter3"); } }

        /// <summary>
        /// The index becomes part of the column name, so 1 reads RECEIPT_HEADER_1; the named
        /// properties cover headers 1 to 6 and footers 1 to 3.
        /// </summary>
        public string GetReceiptHeader(int i_oneBased) { return strField("RECEIPT_HEADER_" + i_oneBased.ToString()); }
        public string GetReceiptFooter(int i_oneBased) { return strField("RECEIPT_FOOTER_" + i_oneBased.ToString()); }

        /// <summary>
        /// Rejects a blank or whitespace-only code, and a code already present in the table, before
        /// the base insert logic runs; the table is cast to RetailRegistersTable to reach
        /// RecExists.
        /// </summary>
        protected override void onBeforeInsert() {
            if (RegNo.Trim().Length == 0)
                throw new Exception("Ο κωδικός δεν μπορεί να είναι κενός");
            if (((RetailRegistersTable)table).RecExists(RegNo))
                throw new Exception("Ο κωδικός αυτός υπάρχει ήδη");

            base.onBeforeInsert();
        }

        /// <summary>
        /// CanDelete fills whereUsedTables with the tables that still reference this code; their
        /// captions go into the error so the user sees what blocks the delete.
        /// </summary>
        protected override void onBeforeDelete() {
            List<Table> whereUsedTables = new List<Table>();
            if (!table.Database.CanDelete(this, RegNo, whereUsedTables)) {
                var names = whereUsedTables.ConvertAll<string>(t => t.Caption);
                throw new Exception(
                    "Η ταμειακή δεν μπορεί να διαγραφεί γιατί έχει κινήσεις\r\n\r\n(Πίνακες " +
                    String.Join(", ", names) + ")");
            }
            base.onBeforeDelete();
        }

        protected override void onAfterDelete() {
            // Runs after the row is deleted and hands this record and its code to the database's
            // CascadeDelete, then runs the base hook.
            table.Database.CascadeDelete(this, RegNo);
            base.onAfterDelete();
        }

        /// <summary>
        /// Copies the batch number, date and time from the given batch without saving, so the
        /// caller must call Update afterwards.
        /// </summary>
        public void SetLastBatch(RetailBatchRec batchRec) {
            LastBatchNo = batchRec.BatchNo;
            LastBatchDate = batchRec.InvDate;
            LastBatchTime = batchRec.InvTime;
        }

        /// <summary>
        /// Stores the cashier and opening cash, zeroes every shift amount and count, and saves
        /// immediately; totals from a shift still open are overwritten.
        /// </summary>
        public void OpenShift(string cashierCode, decimal initialCash) {
            ShiftIsOpen = true;
            ShiftCashier = cashierCode;
            ShiftInitialCash = initialCash;
            ShiftWithdrawals = 0;
            ShiftDeposits = 0;
            ShiftSalesCount = 0;
            ShiftSalesTotal = 0;
            ShiftSalesCash = 0;
            ShiftSalesCard = 0;
            Update();
        }

        /// <summary>
        /// Clears the cashier and every shift amount and count, then saves; the shift totals are
        /// not kept on this row, so anything that needs them must read them before this call.
        /// </summary>
        public void CloseShift() {
            ShiftIsOpen = false;
            ShiftCashier = "";
            ShiftInitialCash = 0;
            ShiftWithdrawals = 0;
            ShiftDeposits = 0;
            ShiftSalesCount = 0;
            ShiftSalesTotal = 0;
            ShiftSalesCash = 0;
            ShiftSalesCard = 0;
            Update();
        }
    }

}
