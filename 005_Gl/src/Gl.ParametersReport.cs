/*
 * Prints a report of parameter records from the Gltabl table for one chosen sub-table, one line
 * per record with its code and title. The user picks the sub-table and optional code and
 * description ranges through the nested Criteria. Prepare stores those criteria and takes the
 * report caption from the sub-table's title, and onRun then loads the matching record keys and
 * prints each record. When PrintPaParsToo is set, each record's parameter values follow its line.
 * They appear either as extra columns that stop before a width of 136, or as a caption/value block
 * under the record. onHeaderNeeded applies the same width rule so the headings line up with the
 * values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;
using EvriRio.SubTables;
using EvriRio.SubTables.Pars;

namespace Gl
{
	class ParametersReport : GlReportBase
	{
		/// <summary>
		/// Set by Prepare and read by the header and row printing, so Prepare has to run before the
		/// paginator asks for a header or onRun starts.
		/// </summary>
		Criteria criteria;


		public ParametersReport(GlDatabase database)
			: base(database)
		{
			Caption = "Παράμετροι";
		}


		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(database, Caption);
		}


		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is Criteria))
				throw new ArgumentException("Criteria is wrong type");
			this.criteria = (Criteria)criteria;

			// table

			if (this.criteria.SubTable == null)
				throw new Exception("Ο πίνακας παραμέτρων δεν βρέθηκε");
			// Throwing above stops the report when the chosen code matches no sub-table, since the
			// header and row code read SubTable.Pars without a null check.
			this.Caption = this.criteria.SubTable.Title;

			return true;
		}


		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			base.standardPageHeader(paginator);

			paginator.AddString("Κωδ.", 4, HorizontalAlignment.Left);
			paginator.AddString("Τίτλος", 30, HorizontalAlignment.Left);
			if (criteria.PrintPaParsToo && criteria.PrintPaParsAsColumns)
			{
				// 36 is 4 + 1 + 30 + 1: the code and title columns, each counted with the
				// one-character gap the loop also adds per parameter column.
				int length = 36;
				foreach (BasePar x in criteria.SubTable.Pars)
				{
					// With length 36 and a parameter of length 10, 36 + 1 + 10 = 47 is under 136,
					// so it prints and length becomes 47. The break drops the first column that
					// would reach 136 and every parameter after it, even shorter ones.
					if (length + 1 + x.DataLength >= 136)
						break;

					paginator.AddString(x.Caption, x.DataLength, HorizontalAlignment.Left);
					length += 1 + x.DataLength;
				}
			}
			paginator.LineFinished(null);

			paginator.SeparatorLine(false);
		}


		protected override void onRun(IReportPaginator paginator)
		{
			var pks = database.Gltabl.LoadIdentities(
				criteria.GetSqlFilter(),
				criteria.GetSqlOrder());

			for (int i = 0; i < pks.Count; i++)
			{
				if (paginator.Canceled)
					return;

				paginator.NotifyProgress(i * 100 / pks.Count);
				var rec = (GltablRec)database.Gltabl.LoadRec(pks[i]);
				if (rec == null)
					continue;

				printMainRec(paginator, rec);
			}

			paginator.ReportFinished();
		}

		/// <summary>
		/// The column loop must mirror the one in onHeaderNeeded, with the same start, gap and 136
		/// limit, or values would drift away from their headings.
		/// </summary>
		private void printMainRec(IReportPaginator paginator, GltablRec rec)
		{
			paginator.AddString(rec.PaCode, 4, HorizontalAlignment.Left);
			paginator.AddString(rec.PaDescr, 30, HorizontalAlignment.Left);
			int length = 36;
			if (criteria.PrintPaParsToo && criteria.PrintPaParsAsColumns)
			{
				foreach (BasePar x in criteria.SubTable.Pars)
				{
					if (length + 1 + x.DataLength >= 136)
						break;

					paginator.AddString(rec.PaParGet(x.PaparNo), x.DataLength, HorizontalAlignment.Left);
					length += 1 + x.DataLength;
				}
			}
			paginator.LineFinished(rec);

			// The block layout is used only when columns are off and the sub-table has parameters.
			// It is framed by separator lines and followed by an empty line before the next
			// record.
			if (criteria.PrintPaParsToo && !criteria.PrintPaParsAsColumns && criteria.SubTable.Pars.Count > 0)
			{
				paginator.SeparatorLine(false);
				// Separator entries are skipped; every other parameter prints its caption in 30
				// characters and the record's value in 60.
				foreach (BasePar x in criteria.SubTable.Pars)
					if (!(x is SeparatorPar))
					{
						paginator.AddString(x.Caption, 30, HorizontalAlignment.Left);
						paginator.AddString(rec.PaParGet(x.PaparNo), 60, HorizontalAlignment.Left);
						paginator.LineFinished(null);
					}
				paginator.SeparatorLine(false);
				paginator.LineFinished(null);
			}
		}


		/// <summary>
		/// Holds the selection controls for the report and turns their bound values into the SQL
		/// filter and sort order that onRun uses.
		/// </summary>
		public class Criteria : BaseCriteria
		{
			SelectCriterio pinCrit;
			LookupRangeCriterio codeCrit;
			LookupRangeCriterio descrCrit;


			public Criteria(GlDatabase database, string caption)
				: base(database, caption, "parametersReport")
			{
				// Sorting by title adds PA_CODE as a tie-breaker so records with equal titles keep
				// a stable order.
				Orders.Add(new Order("Κωδικό", "PA_CODE"));
				Orders.Add(new Order("Τίτλο", "PA_DESCR, PA_CODE"));

				var pinOptions = database.Gltabl.GetSubTablesDropDownOptions();
				pinCrit = new SelectCriterio("Πίνακας", "PinCode", pinOptions, string.Empty);
				pinCrit.Validate += new QuarofenDropDownListValidateHandler(pinCrit_Validate);
				// The code and description ranges use the nested subclass, which limits their
				// lookups to records of the chosen sub-table.
				codeCrit = new GltablLookupRangeCriterio("Κωδικός", "Code", database.Gltabl, "PA_CODE", 4, "PA_DESCR", 30, string.Empty, true);
				descrCrit = new GltablLookupRangeCriterio("Περιγραφή", "Descr", database.Gltabl, "PA_DESCR", 30, null, 0, string.Empty, true);

				criteria.Add(new OrderCriterio("Ταξινόμηση με", orders));
				criteria.Add(new GapCriterio());
				criteria.Add(pinCrit);
				criteria.Add(new GapCriterio());
				criteria.Add(codeCrit);
				criteria.Add(descrCrit);
				criteria.Add(new GapCriterio());
				criteria.Add(new BooleanCriterio("Εκτύπωση τιμών παραμέτρων κάθε εγγραφής", "PrintPaParsToo", true));
				criteria.Add(new BooleanCriterio("Εκτύπωση παραμέτρων σε στήλες", "PrintPaParsAsColumns", true));
			}


			/// <summary>
			/// Whenever the sub-table selection is validated, both ranges are reset to All with
			/// empty bounds and descriptions, so values picked under one sub-table do not carry
			/// over to another. It always returns true, so the selection itself is never rejected.
			/// </summary>
			bool pinCrit_Validate(QuarofenDropDownList sender, object boundObj, ref string text, Form ownerForm)
			{
				if (boundObj is IModel)
				{
					((IModel)boundObj)["CodeOperator"] = LookupRangeOperator.All;
					((IModel)boundObj)["CodeValue1"] = string.Empty;
					((IModel)boundObj)["CodeValue2"] = string.Empty;
					((IModel)boundObj)["CodeValue1Descr"] = string.Empty;
					((IModel)boundObj)["CodeValue2Descr"] = string.Empty;

					((IModel)boundObj)["DescrOperator"] = LookupRangeOperator.All;
					((IModel)boundObj)["DescrValue1"] = string.Empty;
					((IModel)boundObj)["DescrValue2"] = string.Empty;
					((IModel)boundObj)["DescrValue1Descr"] = string.Empty;
					((IModel)boundObj)["DescrValue2Descr"] = string.Empty;
				}

				return true;
			}


			public string PinCode
			{
				get { return Cv.ToString(this["PinCode"]); }
			}

			public SubTable SubTable
			{
				// Looked up again on every access and may be null when PinCode matches no
				// sub-table.
				get { return ((GlDatabase)Database).Gltabl.FindSubTableByCode(PinCode); }
			}

			public bool PrintPaParsToo
			{
				get { return Cv.ToBool(this["PrintPaParsToo"]); }
			}
			
			public bool PrintPaParsAsColumns
			{
				get { return Cv.ToBool(this["PrintPaParsAsColumns"]); }
			}


			protected override bool onValidate(Form ownerForm)
			{
				// A sub-table must be chosen before the report can run; an empty or null code
				// shows a message and fails validation.
				if (PinCode == null || PinCode.Length == 0)
				{
					Quest.Inform("Πρέπει να διαλέξετε πίνακα παραμέτρων", ownerForm);
					return false;
				}

				return true;
			}

			protected override string onGetSqlOrder()
			{
				if (SelectedOrder != null)
					return SelectedOrder.OrderBy;

				return string.Empty;
			}

			protected override string onGetSqlFilter()
			{
				var parts = new List<string>();

				// The sub-table's own filter is added only when the code resolves; the code and
				// description range filters are always added, and SqlSyntax.And joins them all.
				var subTable = ((GlDatabase)Database).Gltabl.FindSubTableByCode(PinCode);
				if (subTable != null)
					parts.Add(subTable.GetSqlFilter());

				parts.Add(codeCrit.GetSqlFilter(Database.Driver, this, "PA_CODE"));
				parts.Add(descrCrit.GetSqlFilter(Database.Driver, this, "PA_DESCR"));

				return SqlSyntax.And(parts);
			}

			
			// private

			class GltablLookupRangeCriterio : LookupRangeCriterio
			{
				public GltablLookupRangeCriterio(string caption, string varName, Table table,
					string fieldName, int fieldLength,
					string descriptionFieldName = null, int descriptionLength = 0,
					string filter = null, bool twoLines = false)
					: base(caption, varName, table, fieldName, fieldLength, descriptionFieldName, descriptionLength, filter, twoLines)
				{
				}

				/// <summary>
				/// Empty text passes without any check. Otherwise a chosen and existing sub-table
				/// is required, and its filter is set as LookupFilter before base validation, so
				/// any lookup there is limited to that sub-table's records.
				/// </summary>
				protected override bool onValidateAny(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm, string varSuffix)
				{
					if (text.Length == 0)
					{
						return true;
					}

					string pin_code = Cv.ToString(((IModel)boundObj)["PinCode"]);
					if (pin_code.Length == 0)
					{
						Quest.Inform("Πρέπει να διαλέξετε πίνακα παραμέτρων", ownerForm);
						return false;
					}

					var subTable = ((GlDatabase)Table.Database).Gltabl.FindSubTableByCode(pin_code);
					if (subTable == null)
					{
						Quest.Inform("Δεν βρέθηκε πίνακας παραμέτρων με κωδικό \"" + pin_code + "\"", ownerForm);
						return false;
					}

					LookupFilter = subTable.GetSqlFilter();

					return base.onValidateAny(sender, boundObj, ref text, ownerForm, varSuffix);
				}
			}
		}
	}
}
