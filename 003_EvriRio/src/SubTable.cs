/*
 * Models one sub-table whose rows live in a shared owner table and are told apart by PIN_CODE
 * being equal to Code. Each row is keyed by PIN_CODE plus PA_CODE, with its description in
 * PA_DESCR. Counting, loading and searching all pass GetSqlFilter to the owner, which scopes every
 * call to this code. UserLookupValidate turns typed text into a confirmed code: it tries a direct
 * load or a search dialog, copies the description into a bound model property by reflection, and
 * adjusts one-digit codes when Code is "FPA".
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio.SubTables.Pars;

namespace EvriRio {
	public class SubTable: IObjectFactory {

		
		public string Code;
		public string Title;
		public bool Hidden;
		private Enum pinValue;
		private TableWithSubtables owner;
        private List<BasePar> pars = new List<BasePar>();
		
		public SubTable(TableWithSubtables owner, Enum pinValue, string code, string title) {
			this.owner = owner;
			this.pinValue = pinValue;
			this.Code = code;
			this.Title = title;
		}

		public TableWithSubtables Owner {
			get { return owner; }
		}
		public Enum PinValue {
			get { return pinValue; }
		}

		public List<BasePar> Pars {
			get { return pars; }
		}
		
		/// <summary>
		/// Sets PIN_CODE on each new row so that rows created through this factory belong to this
		/// sub-table.
		/// </summary>
		public virtual object Create() {
			Record rec = new Record(owner);
			rec["PIN_CODE"] = Code;
			return rec;
		}
		
        public virtual bool RecExists(string paCode) {
            PrimaryKey primaryKey = new PrimaryKey();
            primaryKey["PIN_CODE"] = this.Code;
            primaryKey["PA_CODE"] = paCode;
            return owner.RecExists(primaryKey);
        }

        /// <summary>
        /// Inserts a row only when none exists for this PIN_CODE and PA_CODE, so repeated calls add
        /// it at most once.
        /// </summary>
        public virtual void VerifyRecExists(string paCode, string description) {
            if (!RecExists(paCode)) {
                Record rec = (Record)Create();
                rec["PIN_CODE"] = Code;
                rec["PA_CODE"] = paCode;
                rec["PA_DESCR"] = description;
                rec.Insert();
            }
        }

		public int Count() {
			return owner.Count(GetSqlFilter());
		}
		
		public virtual Record LoadRec(string paCode) {
            PrimaryKey primaryKey = new PrimaryKey();
            primaryKey["PIN_CODE"] = this.Code;
            primaryKey["PA_CODE"] = paCode;
            return owner.LoadRec(primaryKey);
        }

        public virtual ModelList LoadRecords() {
            return owner.LoadMany(GetSqlFilter(), "PA_CODE");
        }

        public virtual void LoadRecords(System.Collections.IList target) {
            owner.LoadMany(GetSqlFilter(), "PA_CODE", null, target, 0);
        }

        /// <summary>
        /// Blank or whitespace-only codes return an empty string without querying. Unknown codes
        /// also return an empty string.
        /// </summary>
        public virtual string GetDescription(string paCode) {
            if (paCode == null || paCode.Trim().Length == 0) return string.Empty;
            Record rec = LoadRec(paCode);
            if (rec == null) return string.Empty;
            return Cv.ToString(rec["PA_DESCR"]);
        }

		/// <summary>
		/// Code is put between quotes without escaping, so a code with an apostrophe throws instead
		/// of building the filter. For example, Code "FPA" gives `PIN_CODE` = 'FPA'.
		/// </summary>
		public virtual string GetSqlFilter() {
            if (Code.Contains("'")) throw new Exception("PIN_CODEs were not supposed to have quotes. Please refactor this");
            return "`PIN_CODE` = '" + Code + "'";
		}
		
		public Record UserLookup(string paCode, System.Windows.Forms.Form ownerForm) {
            return UserLookup(paCode, string.Empty, ownerForm);
	    }

	    public Record UserLookup(string paCode, string permanentFilter, System.Windows.Forms.Form ownerForm) {
            Record rec = null;
			// A direct load is tried only when there is no permanent filter, so that a filtered
			// lookup always goes through the search with the filter applied.
			if (permanentFilter == null || permanentFilter.Length == 0)
				rec = LoadRec(paCode);
			if (rec == null) {
                string filter = SqlSyntax.And(GetSqlFilter(), permanentFilter);
				PrimaryKey key = SearchStrategy.SearchingFor(owner, "PA_CODE", paCode, filter, ownerForm);
				if (key != null) {
					// The code chosen in the search is loaded again to return the full record.
					rec = LoadRec(Cv.ToString(key["PA_CODE"]));
				}
			}
			return rec;
		}

        public bool UserLookupValidate(ref string enteredText, object model, string descriptionPropertyName, bool allowEmpty, System.Windows.Forms.Form ownerForm) {
            return UserLookupValidate(ref enteredText, model, descriptionPropertyName, string.Empty, allowEmpty, ownerForm);
        }

        public bool UserLookupValidate(ref string enteredText, object model, string descriptionPropertyName, string permanentFilter, bool allowEmpty, System.Windows.Forms.Form ownerForm) {
            // With allowEmpty, empty text is accepted and clears the bound description. Without
            // it, empty text still goes through the lookup.
            if (enteredText.Length == 0 & allowEmpty) {
                if (model != null && !string.IsNullOrEmpty(descriptionPropertyName) && EvriRio.DataBinding.ReflectionBinder.PropertyExists(model, descriptionPropertyName)) {
                    EvriRio.DataBinding.ReflectionBinder.SetPropertyValue(model, descriptionPropertyName, string.Empty);
                }
                return true;
            }
            // For example, typing "5" looks up "05". If the lookup fails, the method returns false
            // and enteredText stays "05".
            if (this.Code == "FPA" && enteredText.Length == 1) {
                enteredText = "0" + enteredText; // convert one-digit vats to two-digit vats
            }
            Record rec = UserLookup(enteredText, permanentFilter, ownerForm);
            if (rec == null) return false;
            // enteredText is replaced by the stored code, which can differ from what was typed
            // when the user picked a row in the dialog.
            enteredText = Cv.ToString(rec["PA_CODE"]);
            if (model != null && !string.IsNullOrEmpty(descriptionPropertyName) && EvriRio.DataBinding.ReflectionBinder.PropertyExists(model, descriptionPropertyName)) {
                EvriRio.DataBinding.ReflectionBinder.SetPropertyValue(model, descriptionPropertyName, Cv.ToString(rec["PA_DESCR"]));
            }
            if (this.Code == "FPA" && enteredText.Length == 2 && enteredText[0] == '0') {
                enteredText = enteredText.Substring(1); // zero-padded two-digit vats are converted back to one-digit vat codes.
            }
            return true;
        }

    }
}
