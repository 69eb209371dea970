/*
 * Defines the sysdata table of company settings, keyed by SYSID, and builds Company records from
 * it. It gives the next two-digit company id and lists ids with company names. Before a structure
 * migration it converts old 'AR'-prefixed ids to their last two characters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvriRio
{
	public class SysdataTable : Table
	{
        public SysdataTable(DatabaseWithTables database) : base(database)
		{
			name = "sysdata";
						
			fields.Add("SYSID", "", FieldType.String, 4, 0);
            fields.Add("COMPANY", "", FieldType.String, 35, 0);
            fields.Add("ADDRESS", "", FieldType.String, 120, 0);
            fields.Add("EPIBAR", "", FieldType.String, 15, 0);
            fields.Add("STR1", "", FieldType.String, 30, 0);
            fields.Add("STR2", "", FieldType.String, 30, 0);
            fields.Add("STR3", "", FieldType.String, 200, 0);
            fields.Add("STR4", "", FieldType.String, 200, 0);
            fields.Add("NUM1", "", FieldType.Numeric, 15, 2);
            fields.Add("NUM2", "", FieldType.Numeric, 15, 2);
            fields.Add("NUM3", "", FieldType.Numeric, 15, 2);
            fields.Add("SYGG_DATA", "", FieldType.String, 1024, 0);
            fields.Add("ISO_KEPYO_DATA", "", FieldType.String, 1024, 0);
            fields.Add("MYF_DATA", "", FieldType.String, 1024, 0);
			
			indexes.Add("pk", new string[] { "SYSID" }, true);
			
			lookupColumns.Add(new QuarofenGridColumn("SYSID", "Κδ", 4, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("COMPANY", "Εταιρία", 30, -1, HorizontalAlignment.Left, null));
			lookupOrder = "COMPANY";
		}
		
		public override object Create()
		{
			return new Company(this);
		}

        /// <summary>
        /// Loads company data
        /// </summary>
        public Company LoadCompany(string id)
        {
            // The cast holds because Create builds Company records.
            return (Company) this.LoadRec(new PrimaryKey("SYSID", id));
        }

        /// <summary>
        /// Gets the next autonum id
        /// </summary>
        public string GetNextCompanyId()
        {
            // Relies on ids being numeric text: the maximum is parsed and increased, so '07' gives
            // '08'. When no rows are returned, the first id is '01'.
            string sql = "SELECT MAX(sysid) AS mid FROM sysdata";
            ModelList rows = new ModelList();
            this.database.Driver.ExecuteQuery(sql, ModelBase.DefaultFactory, rows);
            if (rows.Count < 1)
                return "01";

            int t = Cv.ToInteger(Cv.ToString(rows[0]["mid"]));
            ++t;
            // PadLeft only widens to two digits, so 99 + 1 gives '100' unchanged.
            return t.ToString().PadLeft(2, '0');
        }

        /// <summary>
        /// Appends to the caller's lists in the order LoadMany returns, so ids[i] and names[i]
        /// belong to the same company.
        /// </summary>
        public void GetCompaniesIdsAndNames(List<string> ids, List<string> names)
        {
            foreach (IModel irow in this.LoadMany())
            {
                ids.Add(Cv.ToString(irow["SYSID"]));
                names.Add(Cv.ToString(irow["COMPANY"]));
            }
        }

        public Dictionary<string, string> LoadCompaniesNames()
        {
            // Loads only SYSID and COMPANY, ordered by SYSID.
            ModelList irows = this.LoadMany(null, "SYSID", "SYSID, COMPANY");
            Dictionary<string, string> hash = new Dictionary<string, string>();
            foreach (IModel irow in irows)
            {
                // Dictionary.Add throws on a duplicate SYSID; the unique pk index keeps ids
                // distinct.
                hash.Add(Cv.ToString(irow["SYSID"]), Cv.ToString(irow["COMPANY"]));
            }
            return hash;
        }

        protected override void onBeforeStructureMigration(int existingVersion, int targetVersion)
        {
            // Skipped on a first run, when the table does not exist yet.
            if (this.database.Driver.TableExists(this.name))
            {
                int withArPrefix = this.Count("SUBSTR(SYSID,1,2)='AR'"); // Old companies having prefix 'AR'
                int withoutArPrefix = this.Count("SUBSTR(SYSID,1,2)<>'AR'");
                // Converts only when every row has the prefix, so a mixed table is left alone. For
                // example, 'AR05' becomes '05'.
                if (withArPrefix > 0 && withoutArPrefix == 0) // Achieves the conversiion to the new format
                    this.MassUpdate("SYSID = SUBSTR(SYSID,3,2)", "SUBSTR(SYSID,1,2)='AR'");
            }
        }
    }
}
