/*
 * SettingsRec gives typed access to one row of the "settings" table, whose fields SettingsTable
 * declares. The table is kept to one row: LoadOrCreate reads the first stored row or makes a new
 * unsaved one, and Save deletes every row before inserting the given record. After a structure
 * migration, an empty table is seeded from the company's root system data record when one is
 * found.
 */
using System;
using System.Collections.Generic;
using EvriRio;

namespace Kepyo
{
    public class SettingsRec : Record
    {
        public SettingsRec(Table table)
            : base(table)
        {
            // Every record built by Create starts out cleared.
            Clear();
        }

        public decimal KepyoLimit
        {
            // Field names used here must match those declared in SettingsTable.
            get { return decField("KEPYO_LIMIT"); }
            set { setField("KEPYO_LIMIT", value); }
        }


        public int BlankLinesOnTheorimenes
        {
            get { return intField("THEOR_BLANK_LINES"); }
            set { setField("THEOR_BLANK_LINES", value); }
        }

        public string CustsSygkentrotikesSource
        {
            get { return strField("CUSTS_SYGKENTROTIKES_SOURCE"); }
            set { setField("CUSTS_SYGKENTROTIKES_SOURCE", value); }
        }

        public string VendsSygkentrotikesSource
        {
            get { return strField("VENDS_SYGKENTROTIKES_SOURCE"); }
            set { setField("VENDS_SYGKENTROTIKES_SOURCE", value); }
        }

        public string SygkentrotikesHeaderData
        {
            get { return strField("SYGKENTROTIKES_HEADER_DATA"); }
            set { this["SYGKENTROTIKES_HEADER_DATA"] = value; }
        }

        public string MyfData
        {
            get { return strField("MYF_DATA"); }
            set { this["MYF_DATA"] = value; }
        }


    }

    public class SettingsTable : Table
    {
        public SettingsTable(DatabaseWithTables database) : base(database)
        {
            name = "settings";
            caption = "Ρυθμίσεις";
            fields.Add("ID", "ID", FieldType.Numeric, 1, 0);
            // The field is declared Numeric with two decimals, and KepyoLimit reads it as a
            // decimal.
            fields.Add("KEPYO_LIMIT", "Οριο ΚΕΠΥΟ", FieldType.Numeric, 12, 2);
            fields.Add("THEOR_BLANK_LINES", "Κενές γραμμές σε θεωρημένες", FieldType.Numeric, 2, 0);
            fields.Add("CUSTS_SYGKENTROTIKES_SOURCE", "Πηγή δεδομένων συγκεντρωτικών πελατών", FieldType.String, 2, 0);
            fields.Add("VENDS_SYGKENTROTIKES_SOURCE", "Πηγή δεδομένων συγκεντρωτικών προμηθευτών", FieldType.String, 2, 0);
            fields.Add("SYGKENTROTIKES_HEADER_DATA", "Δεδομένα Συγκεντρωτικών ΚΕΠΥΟ", FieldType.String, 16000, 0);
            fields.Add("MYF_DATA", "Δεδομένα ΜΥΦ", FieldType.String, 16000, 0);

            // Unique index on ID. Because Save empties the table first, inserting a record cannot
            // clash with an older row.
            indexes.Add("pk", new string[] {"ID"}, true);

            captionFieldNames = new string[] {"ID"};
            lookupColumns.Add(new QuarofenGridColumn("ID", "ID", 30));
        }

        public override object Create()
        {
            return new SettingsRec(this);
        }

        public SettingsRec LoadOrCreate()
        {
            List<SettingsRec> list = new List<SettingsRec>();
            // Loads the stored rows into list; only the first one is used.
            LoadMany(null, null, null, list, 0);
            if (list.Count > 0)
            {
                return list[0];
            }
            // With no row stored, the new record exists only in memory until Save inserts it.
            return (SettingsRec)Create();
        }

        public void Save(SettingsRec settingsRec)
        {
            // Deleting first leaves the given record as the only row.
            MassDelete(null);
            InsertRec(settingsRec);
        }

        protected override void onAfterStructureMigration(int existingVersion, int targetVersion)
        {
            // Seeding runs only while the table is empty, so a later migration never overwrites
            // saved settings.
            if (Count(null) == 0)
            {
                Record sysdata = database.Environment.RootTables.Sysdata.LoadRec(new PrimaryKey("SYSID", database.DbName.CompanyId));
                if (sysdata == null)
                {
                    // Falls back to the key prefixed with "AR": for company id 01, the lookups use
                    // 01 and then AR01.
                    sysdata = database.Environment.RootTables.Sysdata.LoadRec(new PrimaryKey("SYSID", "AR" + database.DbName.CompanyId));
                }
                // If neither lookup finds a record, the table stays empty and LoadOrCreate later
                // returns a blank record.
                if (sysdata != null)
                {
                    SettingsRec rec = (SettingsRec) Create();
                    rec.KepyoLimit = Cv.ToDecimal(sysdata["NUM2"]);
                    string str3 = Cv.ToString(sysdata["STR3"]);
                    // STR3 packs several values. The blank-line count is two characters at offset
                    // 86, and the two source codes are one character each at offsets 88 and 89,
                    // counted as QuarofenStr.SubStr counts them.
                    rec.BlankLinesOnTheorimenes = Cv.ToInteger(QuarofenStr.SubStr(str3, 86, 2));
                    rec.CustsSygkentrotikesSource = QuarofenStr.SubStr(str3, 88, 1);
                    rec.VendsSygkentrotikesSource = QuarofenStr.SubStr(str3, 89, 1);
                    rec.SygkentrotikesHeaderData = Cv.ToString(sysdata["SYGG_DATA"]);
                    rec.MyfData = Cv.ToString(sysdata["MYF_DATA"]);
                    rec.Insert();
                }


            }



        }



    }
}
