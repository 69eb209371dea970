/*
 * Describes accounting periods as inclusive date ranges with captions, and keeps them in an
 * ordered list that answers date lookups and feeds period pickers. FindByDate only looks at the
 * first twelve entries, and so does LetUserSelectPeriod unless allowIsologismo is set.
 * GetLatestDate and GetDropDownListOptions cover every entry, and the options are numbered from 1
 * in list order.
 */
using System;

using EvriRio;
namespace EvriRio
{
	public class GlPeriod
	{
		public string PaCode;
		public DateTime Start;
		public DateTime End;
		public string Caption;
		public bool Locked;
        public bool IsIsologismos;

		/// <summary>
		/// The default constructor leaves Start and End at DateTime.MinValue, so ContainsDate
		/// matches only that day until they are set.
		/// </summary>
		public GlPeriod() : this(string.Empty, DateTime.MinValue, DateTime.MinValue, string.Empty, false) {}

		public GlPeriod(string paCode, DateTime start, DateTime end, string caption, bool is_isologismos)
		{
			this.PaCode = paCode;
			this.Start = start;
			this.End = end;
			this.Caption = caption;
            this.IsIsologismos = is_isologismos;
		}

		public bool ContainsDate(DateTime date)
		{
			// Only the date parts are compared, so time of day is ignored and both ends count:
			// with Start 1 Jan and End 31 Jan, 31 Jan 23:59 is inside.
			return date.Date >= Start.Date && date.Date <= End.Date;
		}
    }
    //-----------------------------------------------------------


	public class GlPeriodCollection : System.Collections.CollectionBase
	{
		public void Add(GlPeriod item)
		{
            List.Add(item);
		}

		public GlPeriod this[int index]
		{
			get
			{
				return (GlPeriod)List[index];
			}
		}



		public int IndexOf(GlPeriod item)
		{
			return this.List.IndexOf( item );
		}


		/// <summary>
		/// The returned number is a position in this collection, because captions are copied in by
		/// index.
		/// </summary>
		public int LetUserSelectPeriod(string title, System.Windows.Forms.Form ownerForm, bool allowIsologismo)
		{
            int maxCount = this.Count;
            if(!allowIsologismo)
                maxCount = 12;
            
            string[] periods = new string[maxCount];
            
			// If no shown period holds today, the first one is suggested; if several do, the last
			// match wins.
			int suggestedPeriodNo = 0;
			for (int i = 0; i < System.Math.Min(this.Count, maxCount); i++)
			{
				periods[i] = this[i].Caption;
				if (this[i].ContainsDate(DateTime.Today))
					suggestedPeriodNo = i;
			}

			return Quest.SelectOne(periods, title, suggestedPeriodNo, ownerForm);
        }


        public GlPeriod FindByDate(System.DateTime target)
        {
            for (int i = 0; i < System.Math.Min(this.Count, 12); i++)
                if( this[i].ContainsDate(target))
                    return this[i];

            return null;
            
        }


		public DateTime GetLatestDate()
		{
			DateTime result = DateTime.MinValue;

			foreach (GlPeriod pe in this)
				if (pe.End.Date > result.Date)
					result = pe.End;

			return result;
		}

		public QuarofenDropDownListOptions GetDropDownListOptions()
		{
			QuarofenDropDownListOptions rlo = new QuarofenDropDownListOptions();
			
			int no = 1;
			foreach (GlPeriod pe in this)
			{
				rlo.Add(no.ToString(), pe.Caption);
                no++;
			}

			return rlo;
		}
	}
}
