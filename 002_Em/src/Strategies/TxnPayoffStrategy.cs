/*
 * Picks, by the sales flag, either the customer, sales, income and sale payoff tables or the
 * vendor, purchase, payment and purchase payoff tables for one person's payoffs.
 */
using System;
using EvriRio;

namespace Em.Strategies
{
    public class TxnPayoffStrategy
    {
        private EmDatabase db;
        private bool isSales;
        private string personCode;
        private Table personsTable;
        private Table txnsTable;
        private Table cashTable;
        private Table payoffsTable;

        public TxnPayoffStrategy(EmDatabase db, bool isSales, string personCode)
        {
            this.db = db;
            this.isSales = isSales;
            this.personCode = personCode;

            // The casts to Table let the conditional operator choose between two differently typed
            // tables.
            personsTable = isSales ? (Table)db.Customers : (Table)db.Vendors;
            txnsTable = isSales ? (Table)db.Sales : (Table)db.Purchases;
            cashTable = isSales ? (Table)db.Incomes : (Table)db.Payments;
            payoffsTable = isSales ? (Table)db.SalePayoffs : (Table)db.PurchPayoffs;
        }

        public void RecalculateBg(DateTime fromDate)
        {
        }
    }
}
