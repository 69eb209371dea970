/*
 * Typed record for one glsygg row: each property reads or writes one named column defined in
 * SyggTable, and the constructor calls Clear so a new record starts with every field reset.
 */
using System;
using EvriRio;

namespace Gl {
	public class SyggRec : Record {

		public SyggRec(Table table)
			: base(table) {
			Clear();
		}

		public string InvCode {
			get { return strField("INVCODE"); }
			set { setField("INVCODE", value); }
		}
		public string InvNo {
			get { return strField("INVNO"); }
			set { setField("INVNO", value); }
		}
		public string AccountCode {
			get { return strField("ACNTCODE"); }
			set { setField("ACNTCODE", value); }
		}
		public string AccountDescription {
			get { return strField("ACNTDESC"); }
			set { setField("ACNTDESC", value); }
		}
		public DateTime InvDate {
			get { return dateField("INVDATE"); }
			set { setField("INVDATE", value); }
		}
		
		public decimal Amount {
			get { return decField("VALUE"); }
			set { setField("VALUE", value); }
		}
	}
}
