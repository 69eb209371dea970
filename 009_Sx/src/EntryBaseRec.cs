/*
 * Typed record for an invoice entry with eight numbered slots (SUBn, TAXCODEn, TAXn, CATEGORYn)
 * plus totals derived from them. FieldsToLines turns the slots that have amounts into line models
 * in a ModelList. LinesToFields writes such a list back into the slots and recomputes the EP,
 * KENA, PARAKRAT and INVAMT totals, using flags on each line's category record. Both find the
 * category sub-table through the virtual CategoriesPinValue and throw when that lookup yields
 * null. ApplyTemplate copies header fields and the template's lines into this record's related
 * "Lines" list.
 */
using System;
using EvriRio;

namespace Sx
{
    public class EntryBaseRec : Record
    {
        public EntryBaseRec(Table table): base(table)
        {
            Clear();
        }

        /// <summary>
        /// Subclasses override this to choose which Sxtabl sub-table holds their categories.
        /// FieldsToLines and LinesToFields use it to find that sub-table.
        /// </summary>
        public virtual Sxtabl.Pin CategoriesPinValue { get { return Sxtabl.Pin.None; } }

        //-----

        public string InvCode
        {
            get { return strField("INVCODE"); }
            set { setField("INVCODE", value); }
        }

        public int Seira
        {
            get { return intField("SEIRA"); }
            set { setField("SEIRA", value); }
        }

        public string InvNo
        {
            get { return strField("INVNO"); }
            set { setField("INVNO", value); }
        }

        public DateTime InvDate
        {
            get { return dateField("INVDTE"); }
            set { setField("INVDTE", value); }
        }

        /// <summary>
        /// In this base class the setter discards the value, so ApplyTemplate's assignment of
        /// PersonNo has an effect only in a subclass that overrides it.
        /// </summary>
        public virtual string PersonNo
        {
            get { return string.Empty; }
            set { }
        }

        public string Company
        {
            get { return strField("COMPANY"); }
            set { setField("COMPANY", value); }
        }

        public int TxnsCount
        {
            get { return intField("TXNS_COUNT"); }
            set { setField("TXNS_COUNT", value); }
        }

        public string CashRegister
        {
            get { return strField("CASHREG"); }
            set { setField("CASHREG", value); }
        }


        public decimal SubGet(int num_one_based)
        {
            // This does no bounds check, unlike BookBaseRec.MonthGet. The loops in this class pass
            // only 1 through 8.
            return decField("SUB" + num_one_based.ToString());
        }

        public void SubSet(int num_one_based, decimal value)
        {
            setField("SUB" + num_one_based.ToString(), value);
        }

        public string TaxCodeGet(int num_one_based)
        {
            return strField("TAXCODE" + num_one_based.ToString());
        }

        public void TaxCodeSet(int num_one_based, string value)
        {
            setField("TAXCODE" + num_one_based.ToString(), value);
        }

        public decimal TaxGet(int num_one_based)
        {
            return decField("TAX" + num_one_based.ToString());
        }

        public void TaxSet(int num_one_based, decimal value)
        {
            setField("TAX" + num_one_based.ToString(), value);
        }

        public string CategoryGet(int num_one_based)
        {
            return strField("CATEGORY" + num_one_based.ToString());
        }

        public void CategorySet(int num_one_based, string value)
        {
            setField("CATEGORY" + num_one_based.ToString(), value);
        }


        public decimal EpSub
        {
            get { return decField("EPSUB"); }
            set { setField("EPSUB", value); }
        }

        public decimal EpTax
        {
            get { return decField("EPTAX"); }
            set { setField("EPTAX", value); }
        }

        public decimal KenaSub
        {
            get { return decField("KENA_SUB"); }
            set { setField("KENA_SUB", value); }
        }

        public decimal KenaTax
        {
            get { return decField("KENA_TAX"); }
            set { setField("KENA_TAX", value); }
        }

        public decimal ParakratSub
        {
            get { return decField("PARAKRAT_SUB"); }
            set { setField("PARAKRAT_SUB", value); }
        }

        public decimal ParakratTax
        {
            get { return decField("PARAKRAT_TAX"); }
            set { setField("PARAKRAT_TAX", value); }
        }

        public decimal InvoiceAmount
        {
            get { return decField("INVAMT"); }
            set { setField("INVAMT", value); }
        }

        public decimal MyfSub
        {
            get { return decField("MYF_SUB"); }
            set { setField("MYF_SUB", value); }
        }

        public decimal MyfTax
        {
            get { return decField("MYF_TAX"); }
            set { setField("MYF_TAX", value); }
        }

        /// <summary>
        /// Fill 'lines' from our fields
        /// </summary>
        public void FieldsToLines(ModelList lines)
        {
            // The category sub-table is resolved before lines is cleared, so a bad pin value
            // throws and leaves the caller's list untouched.
            SubTable categories = ((SxDatabase)table.Database).Sxtabl.FindSubTableByPinValue(CategoriesPinValue);
            if (categories == null)
                throw new Exception("Bad categories pin value: " + CategoriesPinValue.ToString());

            //Load lines
            lines.Clear();
            // Slot i maps to the columns SUBi, TAXCODEi, TAXi and CATEGORYi.
            for (int i = 1; i <= 8; i++)
            {
                decimal sub = this.SubGet(i);
                string tax_code = this.TaxCodeGet(i);
                decimal tax = this.TaxGet(i);
                string category = this.CategoryGet(i);

                decimal tax_percent = ((SxDatabase)table.Database).VatCategories.GetPercentageOrZero(tax_code);
                string category_descr = categories.GetDescription(category);

                // A slot is skipped only when both amounts are zero. A slot with sub 0 and tax
                // 2.40 still gives a line, with a TOTAL of 2.40.
                if (sub != decimal.Zero || tax != decimal.Zero)
                {
                    IModel line = new ModelBase();
                    line["SUB"] = sub;
                    line["TAXCODE"] = tax_code;
                    line["TAX"] = tax;
                    line["TAX_PC"] = tax_percent;
                    // TOTAL, TAX_PC and CAT_TITLE are there for display only; LinesToFields does
                    // not read them back. For example, a sub of 100 and tax of 24 give a TOTAL of
                    // 124.
                    line["TOTAL"] = sub + tax;
                    line["CATEGORY"] = category;
                    line["CAT_TITLE"] = category_descr;
                    lines.Add(line);
                }
            }
        }

        public void LinesToFields(ModelList lines)
        {
            SubTable categories = ((SxDatabase)table.Database).Sxtabl.FindSubTableByPinValue(CategoriesPinValue);
            if (categories == null)
                throw new Exception("Bad categories pin value: " + CategoriesPinValue.ToString());

            // Too many lines throw before any field is written, so the record keeps its previous
            // slots and totals.
            if (lines.Count > 8)
                throw new Exception("Cannot store more than 8 subtotals in an invoice");

            // Every slot is reset first, so slots past lines.Count lose their old values. Going
            // from five lines to three leaves slots 4 and 5 zero and empty.
            for (int i = 1; i <= 8; i++)
            {
                SubSet(i, decimal.Zero);
                TaxCodeSet(i, string.Empty);
                TaxSet(i, decimal.Zero);
                CategorySet(i, string.Empty);
            }

            // Line i goes to slot i+1 in list order. Lines with zero amounts are stored as they
            // are, not dropped.
            for (int i = 0; i < lines.Count; i++)
            {
                IModel line = lines[i];
                decimal sub = Cv.ToDecimal(line["SUB"]);
                string tax_code = Cv.ToString(line["TAXCODE"]);
                decimal tax = Cv.ToDecimal(line["TAX"]);
                string category = Cv.ToString(line["CATEGORY"]);

                SubSet(i + 1, sub);
                TaxCodeSet(i + 1, tax_code);
                TaxSet(i + 1, tax);
                CategorySet(i + 1, category);
            }

            // The totals are zeroed because the loop below adds to them with +=. Without this they
            // would build on the values already stored.
            EpSub = decimal.Zero;
            EpTax = decimal.Zero;
            KenaSub = decimal.Zero;
            KenaTax = decimal.Zero;
            ParakratSub = decimal.Zero;
            ParakratTax = decimal.Zero;
            InvoiceAmount = decimal.Zero;


            for (int i = 1; i <= 8; i++)
            {
                //Obtain is_kena, is_parakratisi
                bool is_kena = false, is_parakratisi = false;
                // An empty category, or one whose record is not found, leaves both flags false.
                // Such a slot counts only toward the EP totals and InvoiceAmount.
                string category = CategoryGet(i);
                if (category.Length > 0)
                {
                    SxtablRec category_rec = (SxtablRec)categories.LoadRec(category);
                    if (category_rec != null)
                    {
                        // If both flags are set, the else-if below adds the slot to the KENA
                        // totals only.
                        is_kena = QuarofenStr.Yes(category_rec.PaPar01);
                        is_parakratisi = QuarofenStr.Yes(category_rec.PaPar02);
                    }
                }

                //Collect totals
                decimal sub = this.SubGet(i);
                decimal tax = this.TaxGet(i);
                // The EP totals include every slot, whatever its category flags.
                EpSub += sub;
                EpTax += tax;
                if (is_kena)
                {
                    KenaSub += sub;
                    KenaTax += tax;
                }
                else if (is_parakratisi)
                {
                    ParakratSub += sub;
                    ParakratTax += tax;
                }

                // For example, slots (100, 24) and (50, 6.50) give an InvoiceAmount of 180.50.
                InvoiceAmount += sub + tax;
            }
        } //LinesToFields()


        /// <summary>
        /// Copies fields from 'templateRec' and replaces the existing lines with its lines
        /// </summary>
        public virtual void ApplyTemplate(EntryTemplateRec templateRec)
        {
            // Only header fields and the related Lines list are filled here. The numbered slot
            // columns are not written; LinesToFields would do that from the lines.
            InvCode = templateRec.InvCode;
            Seira = templateRec.Seira;
            InvNo = templateRec.InvNo;
            PersonNo = templateRec.PersonNo;
            Company = templateRec.Company;
            CashRegister = templateRec.CashRegister;
            TxnsCount = templateRec.TxnsCount;

            // The template's slots are expanded into a temporary list. Each line is then copied
            // into a new ModelBase, so the related list holds its own model instances.
            ModelList lines = new ModelList();
            templateRec.FieldsToLines(lines);
            ModelList my_lines = RelatedModelList("Lines");
            my_lines.Clear();
            foreach (IModel line in lines)
            {
                IModel my_line = new ModelBase();
                my_line.CopyFrom(line);
                my_lines.Add(my_line);
            }

            // These totals are copied instead of recomputed. KenaSub, KenaTax, ParakratSub and
            // ParakratTax are not touched and keep their earlier values.
            EpSub = templateRec.EpSub;
            EpTax = templateRec.EpTax;
            InvoiceAmount = templateRec.InvoiceAmount;
        }


    }
}
