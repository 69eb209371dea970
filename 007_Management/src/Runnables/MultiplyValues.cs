/*
 * Multiplies the stored amounts in the listed tables of the current year by a non-zero factor the
 * user enters. onBeforeRun asks for the factor. onRunBackground maps each table name to its amount
 * fields and hands each table to multiplyValues_background_table, which rewrites every row. Fields
 * written as NAME/width.precision are packed fixed-width strings, and
 * multiplyValues_background_chunk_field handles them. Each table is committed in its own
 * transaction, so a failure rolls back only the current table and earlier tables stay multiplied;
 * running the job twice multiplies twice.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Em;
using EvriRio;

namespace Management.Runnables {
    /// <summary>
    /// Πολλαπλασιασμός αξιών
    /// </summary>
    class MultiplyValues : RunnableBase {
        private string results=string.Empty;
        /// <summary>
        /// Starts at one and keeps the last factor entered. That value is converted to text and
        /// passed to the prompt by ref.
        /// </summary>
        private decimal multiplier=decimal.One;

        public MultiplyValues(QuarofenEnvironment environment)
            : base(environment) {
            this.caption="Πολλαπλασιασμός αξιών";
            this.description="Η επιλογή αυτή πολλαπλασιάζει τις αξίες ενός έτους χρήσης στην Εμπορική Διαχειριση, με έναν αριθμό της επιλογής σας.";
        }

        protected override bool onBeforeRun(Form ownerForm) {
            // Asks again until the entered text converts to a non-zero value. Cancelling returns
            // false, and the run does not start.
            do {
                string sMultiplier=Cv.ToString(multiplier,1);
                if(!Quest.InputBox("Δώστε πολλαπλασιαστή",ref sMultiplier,10,ownerForm,false))
                    return false;
                multiplier=Cv.ToDecimal(sMultiplier);
            } while(multiplier==decimal.Zero);
            return true;
        }

        #region " background "
        protected override void onRunBackground() {
            Hashtable tables=new Hashtable();
            // A suffix such as /15.2 marks a field that holds packed 15-character slots with 2
            // decimals rather than one number.
            tables["accounts"]=new string[] { "APXREVSH", "APPISTVSH", "YTDXR", "YTDPI", "YPOLOIPO", "YPOLOIPA/15.2" };
            tables["apcass"]=new string[] { "CASH_AMOUNT", "AXIOGR_AMOUNT", "TOTAL_AMOUNT" };
            tables["apmast"]=new string[] { "TAX1", "TAX2", "TAX3", "TAX4", "TAX5", "TAX6", "TAX7", "TAX8", "SUB1", "SUB2", "SUB3", "SUB4", "SUB5", "SUB6", "SUB7", "SUB8", "EPTAX1", "EPTAX2", "EPTAX3", "EPTAX4", "EPTAX5", "EPTAX6", "EPTAX7", "EPTAX8", "EPSUB1", "EPSUB2", "EPSUB3", "EPSUB4", "EPSUB5", "EPSUB6", "EPSUB7", "EPSUB8", "INVAMT", "DISCSUM", "DISAMT", "EPFINAL", "PAIDAMT", "BALANCE", "PREV_BAL" };
            tables["aptran"]=new string[] { "PRICE", "EXTPRICE", "FPITEM", "DISCAMT" };
            tables["apvend"]=new string[] { "LIMIT", "APXREVSH", "APPISTVSH", "YTDSLSXR", "YTDSLSPI", "YTDXR", "YTDPI", "YPOLOIPO", "ONOFFER", "ONORDER", "ONDELAP", "YTDXONDR", "YTDLIAN", "YPOLOIPA/15.2", "ISTORIKO/15.2" };
            tables["arapox"]=new string[] { "CLIANAJ", "CXONDRAJ", "VLIANAJ", "VXONDRAJ", "YTDEISAJ", "YTDEXAJ", "APAUTOAJ", "APEISAJ", "APEXAJ", "YPOL_MEAN_VALUE", "YPOLAJ/15.2", "ISTAJ/15.2" };
            tables["arcasr"]=new string[] { "CASH_AMOUNT", "AXIOGR_AMOUNT", "TOTAL_AMOUNT" };
            tables["arcust"]=new string[] { "LIMIT", "APXREVSH", "APPISTVSH", "YTDSLSXR", "YTDSLSPI", "YTDXR", "YTDPI", "YPOLOIPO", "ONOFFER", "ONORDER", "ONDELAP", "YTDXONDR", "YTDLIAN", "YPOLOIPA/15.2", "ISTORIKO/15.2" };
            tables["arilot"]=new string[] { "CLIANAJ", "CXONDRAJ", "VLIANAJ", "VXONDRAJ", "YTDEISAJ", "YTDEXAJ", "APAUTOAJ", "APEISAJ", "APEXAJ", "YPOL_MEAN_VALUE", "YPOLAJ/15.2", "ISTAJ/15.2" };
            tables["arinvt"]=new string[] { "COST", "SUGG_COST", "COFFERAJ", "CORDERAJ", "CDELAPAJ", "CLIANAJ", "CXONDRAJ", "VOFFERAJ", "VORDERAJ", "VDELAPAJ", "VLIANAJ", "VXONDRAJ", "PRICE", "PRICE2", "PRICE3", "PRICE4", "PRICE5", "APAUTOAJ", "YTDEISAJ", "YTDEXAJ", "APEISAJ", "APEXAJ", "YPOL_MEAN_VALUE", "YPOLAJ/15.2", "ISTAJ/15.2" };
            tables["armast"]=new string[] { "TAX1", "TAX2", "TAX3", "TAX4", "TAX5", "TAX6", "TAX7", "TAX8", "SUB1", "SUB2", "SUB3", "SUB4", "SUB5", "SUB6", "SUB7", "SUB8", "EPTAX1", "EPTAX2", "EPTAX3", "EPTAX4", "EPTAX5", "EPTAX6", "EPTAX7", "EPTAX8", "EPSUB1", "EPSUB2", "EPSUB3", "EPSUB4", "EPSUB5", "EPSUB6", "EPSUB7", "EPSUB8", "INVAMT", "DISCSUM", "DISAMT", "EPFINAL", "PAIDAMT", "BALANCE", "PREV_BAL" };
            tables["artran"]=new string[] { "PRICE", "EXTPRICE", "FPITEM", "DISCAMT" };
            tables["axiogr"]=new string[] { "AMOUNT", "PAID_SO_FAR" };
            tables["axline"]=new string[] { "AMOUNT" };
            tables["axmast"]=new string[] { "INVAMT" };
            tables["axpays"]=new string[] { "AMOUNT" };
            tables["ecmast"]=new string[] { "AMOUNT" };
            tables["diamast"]=new string[] { "PAR_PRICE", "PAR_EXTPRICE", "INVAMT", "DISCSUM", "DISAMT", "EPFINAL", "PAIDAMT", "BALANCE" };
            tables["parmast"]=new string[] { "PAR_PRICE", "PAR_EXTPRICE", "INVAMT", "DISCSUM", "DISAMT", "EPFINAL", "PAIDAMT", "BALANCE" };
            tables["diatran"]=new string[] { "PRICE", "EXTPRICE" };
            tables["partran"]=new string[] { "PRICE", "EXTPRICE" };
            // δεν πειράζεται...
            string[] paramTableFields={ "PA_PAR01", "PA_PAR02", "PA_PAR03", "PA_PAR04", "PA_PAR05", "PA_PAR06", "PA_PAR07", "PA_PAR08", "PA_PAR09", "PA_PAR10", "PA_PAR11", "PA_PAR12" };
            // These apply only to artabl rows with PIN_CODE = 'FPA', handled after the main loop,
            // so other artabl rows are not touched.
            string[] fpaTableFields={ "PA_PAR10", "PA_PAR11", "PA_PAR12", "PA_PAR13" };

            EmDatabase emDb=new EmDatabase(new EmEnvironment(environment),company.Id,year);
            emDb.OpenDatabase(false);
            try {
                // Hashtable enumeration does not follow insertion order, so the tables are
                // processed in an unspecified order. count starts at 1 and is reported before each
                // table: with the 21 tables here the first report is 1*100/21 = 4 and the last is
                // 100.
                int count=1;
                foreach(string tblName in tables.Keys) {
                    Table tbl=emDb.GetTable(tblName);
                    string[] fields=(string[])tables[tblName];
                    worker.ReportProgress((count*100)/tables.Count,tbl.Caption);
                    count++;
                    multiplyValues_background_table(emDb,tbl,fields,string.Empty,multiplier);
                }
                // artabl is processed after the loop, without a progress report, in its own
                // transaction.
                Table artabl=emDb.GetTable("artabl");
                multiplyValues_background_table(emDb,artabl,fpaTableFields,"PIN_CODE = 'FPA'",multiplier);
            } finally {
                emDb.CloseDatabase();
            }
        }

        /// <summary>
        /// Loads every key that matches condition (an empty condition means the whole table),
        /// reloads each row, scales the named fields and updates the row. All of this runs in one
        /// transaction, committed at the end or rolled back and rethrown. Plain fields are
        /// multiplied without rounding: PRICE 12.50 with factor 2 becomes 25.00.
        /// </summary>
        private void multiplyValues_background_table(DatabaseWithTables database,Table tbl,string[] fieldNames,string condition,decimal multiplier) {
            database.Driver.BeginTransaction();
            try {
                foreach(PrimaryKey id in tbl.LoadIdentities(condition,null)) {
                    Record rec=tbl.LoadRec(id);
                    // A key whose row cannot be loaded is skipped rather than failing the table.
                    if(rec==null)
                        continue;
                    foreach(string fname in fieldNames) {
                        if(fname.IndexOf('/')==-1) {
                            decimal value=Cv.ToDecimal(rec[fname]);
                            value*=multiplier;
                            rec[fname]=value;
                        } else {
                            multiplyValues_background_chunk_field(rec,fname,multiplier);
                        }
                    }
                    rec.Update();
                }
                database.Driver.CommitTransaction();
            } catch {
                database.Driver.RollbackTransaction();
                throw;
            }
        }
        /// <summary>
        /// Parses fieldname as NAME/width or NAME/width.precision, then walks the field's text in
        /// slots of that width. Each non-blank slot is multiplied and written back right-aligned.
        /// For YPOLOIPA/15.2 the width is 15 and the precision 2; a slot holding 100.50 with factor
        /// 1.5 becomes 150.75, padded on the left to 15 characters.
        /// </summary>
        private void multiplyValues_background_chunk_field(Record rec,string fieldname,decimal multiplier) {
            int slashPos=fieldname.IndexOf('/');
            if(slashPos==-1)
                return;

            string fname=QuarofenStr.SubStr(fieldname,0,slashPos);
            // At most 10 characters after the slash are read as the width and precision spec.
            string chunk=QuarofenStr.SubStr(fieldname,slashPos+1,10);
            int fieldWidth=0,fieldPrecision=0;
            int dotPos=chunk.IndexOf('.');
            if(dotPos==-1) {
                fieldWidth=Cv.ToInteger(chunk);
                fieldPrecision=0;
            } else {
                fieldWidth=Cv.ToInteger(QuarofenStr.SubStr(chunk,0,dotPos));
                fieldPrecision=Cv.ToInteger(QuarofenStr.SubStr(chunk,dotPos+1,10));
            }

            string conts=Cv.ToString(rec[fname]);
            for(int i1=0;i1<conts.Length;) {
                string chunk2=QuarofenStr.SubStr(conts,i1,fieldWidth);
                // Blank slots are left as they are, so empty slots stay blank instead of becoming
                // zero.
                if(chunk2.Trim().Length==0) {
                    i1+=fieldWidth;
                    continue;
                }
                // The result is rounded to the slot's precision before formatting, unlike the
                // plain fields, which are not rounded.
                chunk2=Cv.ToString(QuarofenMath.Round(Cv.ToDecimal(chunk2)*multiplier,fieldPrecision),fieldPrecision).PadLeft(fieldWidth);
                conts=QuarofenStr.SetSubStr(conts,chunk2,i1,fieldWidth);
                i1+=fieldWidth;
            }
            rec[fname]=conts;
        }
        #endregion
    }
}
