using System;
using System.Collections.Generic;
using Em;
using EvriRio;

namespace Retail.AppModel
{
    partial class App
    {
        #region Em sales

        /// <summary>
        /// Builds the Em sale that carries a closed batch (Z) into Em: the register's batch
        /// document code, series, customer and warehouse, the batch date and time, one line for
        /// every retail sale line of the batch and the VAT totals of the batch. The caller converts
        /// the prices, inserts, posts and numbers it.
        /// </summary>
        public SaleRec CreateEmSalesRec(RetailRegisterRec register, RetailBatchRec batch)
        {
            EmDatabase database = environment.EmDatabase;

            SaleRec sale = (SaleRec)database.Sales.Create();
            sale.ClearLines();

            sale.InvCode = register.BatchInvCode;
            sale.InvSeira = register.BatchSeira;
            sale.InvDate = batch.InvDate;
            sale.InvTime = batch.InvTime;
            sale.CustNo = register.BatchCustNo;

            if (sale.RelatedInvCode == null)
                throw new Exception("Ο κωδικός παρ/κού κλεισίματος ημέρας '" + register.BatchInvCode + "' της ταμειακής '" + register.RegNo + "' δεν βρέθηκε");

            CustomerRec cust = database.Customers.LoadRec(register.BatchCustNo);
            if (cust != null)
                sale.Company = cust.Company;

            // Next free number of the document code and series, as the sales form takes it.
            sale.InvNo = EmLogic.GetNextInvoiceNum(database, Em.Artabl.Pin.SaleTypes, sale.RelatedInvCode, sale.InvSeira);
            while (EmLogic.InvoiceExists(database, Em.Artabl.Pin.SaleTypes, sale.RelatedInvCode, sale.InvSeira, sale.InvNo))
                sale.InvNo++;

            // Lines: every line of every retail sale of the batch, with its VAT-inclusive prices.
            string filter = "REGNO = " + database.Driver.FormatString(batch.RegNo) + " AND BATCHNO = " + batch.BatchNo.ToString();
            List<RetailSaleRec> list = new List<RetailSaleRec>();
            database.RetailSales.LoadMany(filter, "INVNO", null, list, 0);

            foreach (RetailSaleRec retailSale in list)
            {
                retailSale.LoadLines();
                foreach (RetailSaleLineRec retailLine in retailSale.Lines)
                {
                    SaleLineRec line = (SaleLineRec)database.SaleLines.Create();
                    line.Item = retailLine.Item;
                    line.Descrip = retailLine.Descrip;
                    line.DimColor = retailLine.DimColor;
                    line.DimSize = retailLine.DimSize;
                    line.Dim3D = retailLine.Dim3D;
                    line.TaxCode = retailLine.TaxCode;
                    line.Qty = retailLine.Qty;
                    line.Price = retailLine.MixedUnitPrice;
                    line.Disc = retailLine.DiscountPerCent;
                    line.DiscAmt = retailLine.DiscountAmount;
                    line.ExtPrice = retailLine.MixedExtPrice;
                    line.ApXvros = register.BatchWarehouseCode;
                    sale.Lines.Add(line);
                }
            }

            // Totals: the batch's net and VAT amounts per VAT category.
            decimal total = 0;
            for (int i = 1; i <= 8; i++)
            {
                sale.SetSub(i, batch.GetSub(i));
                sale.SetTax(i, batch.GetTax(i));
                total += batch.GetSub(i) + batch.GetTax(i);
            }
            sale.InvoiceAmount = total;

            return sale;
        }
        #endregion
    }
}
