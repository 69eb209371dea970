using System;

namespace EvriRio
{
	public class PrinterInfo : EvriRio.DataBinding.BindableBase
	{
		private string printerName = string.Empty;

		/// <summary>
		/// Το όνομα του εκτυπωτή όπως εμφανίζεται στον Έλεγχο Συσκευών.
		/// </summary>
		public string PrinterName
		{
			get { return printerName; }
			set
			{
				if (value != printerName)
				{
					printerName = value;
					onPropertyChanged("PrinterName");
				}
			}
		}

		private bool isDotMatrix = false;

		/// <summary>
		/// Αναγνωρίζει το είδος του εκτυπωτή. Εάν είναι false τότε είναι εκτυπωτής laser,
		/// ψεκασμού μελάνης ή άλλου είδους. Αντίθετα, απαιτεί ειδικού χειρισμού εάν είναι true.
		/// </summary>
		public bool IsDotMatrix
		{
			get { return isDotMatrix; }
			set
			{
				if (value != isDotMatrix)
				{
					isDotMatrix = value;
					onPropertyChanged("IsDotMatrix");
				}
			}
		}

		/// <summary>
		/// Ορίζει εάν ο εκτυπωτής είναι στενού πλάτους και συγκεκριμένα εάν το πλάτος του
		/// είναι 132 χαρακτήρες ή συμπυκνωμένοι 17.14 χαρακτήρες ανά ίντσα.
		/// </summary>
		public bool IsNarrowDotMatrix
		{
			// Narrow when the single-character Width code is one of the letters in "ΣσSs", either
			// Greek or Latin, in either case.
			get { return QuarofenStr.CharClass(this.Width, "ΣσSs"); }
		}

		private string width = string.Empty;

		public string Width
		{
			get { return width; }
			set
			{
				if (value != width)
				{
					width = value;
					onPropertyChanged("Width");
				}
			}
		}
		private int linesPerPage = 60;
		public int LinesPerPage
		{
			get { return linesPerPage; }
			set
			{
				if (value != linesPerPage)
				{
					linesPerPage = value;
					onPropertyChanged("LinesPerPage");
				}
			}
		}

		private Gsis.TaxMachineType taxMachineType;
		/// <summary>
		/// Αναγνωρίζει εάν ο εκτυπωτής είναι συνδεδεμένος με τερματικό της ΑΑΔΕ
		/// </summary>
		public Gsis.TaxMachineType TaxMachineType
		{
			get { return taxMachineType; }
			set
			{
				if (value != taxMachineType)
				{
					taxMachineType = value;
					onPropertyChanged("TaxMachineType");
				}
			}
		}

		// External storage
		public void FromStorageValue(string printerName, string value)
		{
			this.PrinterName = printerName;
			IsDotMatrix = QuarofenStr.Yes(value, 0);
			Width = QuarofenStr.SubStr(value, 1, 1);
			LinesPerPage = Cv.ToInteger(QuarofenStr.SubStr(value, 2, 2));
			// A missing or non-numeric line count reads as 0, so it falls back to the default of
			// 60.
			if (LinesPerPage == 0)
				LinesPerPage = 60;
			Gsis.TaxMachineType machineType;
			// The machine type name is parsed ignoring case; unknown or empty text becomes None.
			if (!Enum.TryParse(QuarofenStr.SubStr(value, 4, 20), true, out machineType))
				machineType = Gsis.TaxMachineType.None;
			this.TaxMachineType = machineType;
		}
		public string ToStorageValue()
		{
			// Example: a dot-matrix, width "S", 66 lines gives "NS66" followed by the type name
			// padded to 20 characters. More than 99 lines widens the field and shifts the type
			// name.
			return (IsDotMatrix ? "N" : "O")
				+ Width.PadRight(1)
				+ LinesPerPage.ToString().PadLeft(2, '0')
				+ TaxMachineType.ToString().PadRight(20, ' ');
		}

		private static PrinterInfoFactory factory = new PrinterInfoFactory();
		public static PrinterInfoFactory Factory
		{
			get { return PrinterInfo.factory; }
		}
	}
}
