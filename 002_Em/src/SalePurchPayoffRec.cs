/*
 * Holds one line of a receipt or payment breakdown as a Record whose properties read and write
 * named fields through strField, intField, dateField and decField. It pairs a document side (code,
 * description, series, number, date, time, amount) with a cash side of the same shape, and adds
 * the amount, net value and tax covered. Subclasses supply the person number by overriding
 * PersonNo.
 */
using System;
using System.Windows.Forms;
using EvriRio;


namespace Em
{
	// Record definition: SalePurchPayoffRec, "Ανάλυση Εισπράξεων/Πληρωμών Πελατών/Προμηθευτών", 

	public class SalePurchPayoffRec : Record
	{
		public SalePurchPayoffRec(Table table)
			: base(table)
		{
			Clear();
		}

		#region Fields

		/// <summary>
		/// The base getter always returns an empty string and the setter discards its value, so
		/// assigning PersonNo on an instance without an override stores nothing.
		/// </summary>
		public virtual string PersonNo
		{
			get { return string.Empty; }
			set {  }
		}

		public int LineNo
		{
			get { return intField("LINENO"); }
			set { setField("LINENO", value); }
		}

		public string InvCode
		{
			get { return strField("INVCODE"); }
			set { setField("INVCODE", value); }
		}

		public string InvDescr
		{
			get { return strField("INVDESCR"); }
			set { setField("INVDESCR", value); }
		}

		public int InvSeira
		{
			get { return intField("INVSEIRA"); }
			set { setField("INVSEIRA", value); }
		}

		public int InvNo
		{
			get { return intField("INVNO"); }
			set { setField("INVNO", value); }
		}

		public DateTime InvDate
		{
			get { return dateField("INVDTE"); }
			set { setField("INVDTE", value); }
		}

		public string InvTime
		{
			get { return strField("INVTIME"); }
			set { setField("INVTIME", value); }
		}

		public decimal InvAmount
		{
			get { return decField("INVAMT"); }
			set { setField("INVAMT", value); }
		}

		public string CashCode
		{
			get { return strField("CASHCODE"); }
			set { setField("CASHCODE", value); }
		}

		public string CashDescr
		{
			get { return strField("CASHDESCR"); }
			set { setField("CASHDESCR", value); }
		}

		public int CashSeira
		{
			get { return intField("CASHSEIRA"); }
			set { setField("CASHSEIRA", value); }
		}

		public int CashNumber
		{
			get { return intField("CASHNUMBER"); }
			set { setField("CASHNUMBER", value); }
		}

		public DateTime CashDate
		{
			get { return dateField("CASHDATE"); }
			set { setField("CASHDATE", value); }
		}

		public string CashTime
		{
			get { return strField("CASHTIME"); }
			set { setField("CASHTIME", value); }
		}

		public decimal CashAmount
		{
			get { return decField("CASHAMT"); }
			set { setField("CASHAMT", value); }
		}

		/// <summary>
		/// AMOUNT_COVERED, SUB_COVERED and TAX_COVERED are stored separately from INVAMT and
		/// CASHAMT; these accessors compute nothing between them.
		/// </summary>
		public decimal AmountCovered
		{
			get { return decField("AMOUNT_COVERED"); }
			set { setField("AMOUNT_COVERED", value); }
		}

		public decimal SubCovered
		{
			get { return decField("SUB_COVERED"); }
			set { setField("SUB_COVERED", value); }
		}

		public decimal TaxCovered
		{
			get { return decField("TAX_COVERED"); }
			set { setField("TAX_COVERED", value); }
		}
		#endregion
	}
}
