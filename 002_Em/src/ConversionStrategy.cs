/*
 * Reads a fixed-layout string of up to ten conversion slots, keeps those whose code exists in an
 * invoice-codes subtable, and exposes them as a list, as parallel code and caption arrays, and as
 * a per-code delete flag. Parsing happens once, in the constructor, so the list is filled before
 * any getter is used.
 */
using System;
using System.Collections.Generic;
using EvriRio;

namespace Em
{
    /// <summary>
    /// Conversion Interface
    /// </summary>
    class ConversionStrategy
	{
		public class Conversion
		{
            public string InvCode;
			public string Title;
			public bool DeleteOriginal;

			public Conversion()
			{
			}
		}

		private List<ConversionStrategy.Conversion> conversions = new List<ConversionStrategy.Conversion>();

		private EmDatabase db;

        /// <summary>
        /// Constructor
        /// </summary>
		/// <param name="db">Active database</param>
        /// <param name="conversionStr">As returned by DocumentRules.InvCode</param>
        /// <param name="invCodePinValue">The Findex of the hardcoded Invoice Codes table</param>
        /// <see cref="DocumentRules.InvCode"/>
        public ConversionStrategy(EmDatabase db, string conversionStr, Enum invCodePinValue)
		{
			this.db = db;
            this.parse(conversionStr, invCodePinValue);
		}

		public List<ConversionStrategy.Conversion> Conversions
		{
			get
			{
				return conversions;
			}
		}

        /// <summary>
        /// Extracts conversions info
        /// </summary>
        /// <param name="conversionStr">As returned by DocumentRules.InvCode</param>
        /// <param name="invCodePinValue">The Findex of the hardcoded Invoice Codes table</param>
		private void parse(string conversionStr, Enum invCodePinValue)
		{
            SubTable invCodesTable = db.Artabl.FindSubTableByPinValue(invCodePinValue);
			if (invCodesTable == null)
				throw new Exception("Conversion Subtable not found!");

            this.conversions.Clear();

			// Each slot is 6 characters wide, with a 4-character code at i*6 and a flag at i*6+4;
			// e.g. slot 2 reads its code from offset 12 and its flag from offset 16. Blank codes
			// and codes not found in the subtable are dropped, so the list may hold fewer than ten
			// entries.
			for (int i = 0; i < 10; ++i)
			{
				Conversion conversion = new Conversion();
                conversion.InvCode = QuarofenStr.SubStr(conversionStr, i * 6, 4).Trim();
                
                if (conversion.InvCode.Length == 0)
                    continue;

				conversion.DeleteOriginal = QuarofenStr.Yes(conversionStr, i * 6 + 4);

				ArtablRec rec = (ArtablRec)invCodesTable.LoadRec(conversion.InvCode);
				if (rec != null)
				{
					conversion.Title = rec.PaDescr;
					conversions.Add(conversion);
				}
			}
		}

		public void GetConversions(ref string[] codes, ref string[] captions)
		{
			codes = new string[this.conversions.Count];
			captions = new string[this.conversions.Count];
			for (int i = 0; i < this.conversions.Count; ++i)
			{
				codes[i] = this.conversions[i].InvCode;
				captions[i] = this.conversions[i].Title;
			}
		}
		public bool GetDeleteOriginal(string selectedInvCode)
		{
			// When codes repeat, the first entry with that code wins; an unknown code gives false.
			foreach (Conversion c in conversions)
				if (c.InvCode == selectedInvCode)
					return c.DeleteOriginal;
			return false;
		}
    }

}
