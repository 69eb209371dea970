/*
 * Shows a two-way summary of the facts table and lets the user gather that table again. The form
 * draws selectors for domain, row dimension, column dimension and value function, binds them to a
 * private FormModel, and shows the model's GridData in a read-only grid. When one of those four
 * properties changes to a new value, the model looks up the matching definitions in its Manager,
 * runs grouped SQL over OlapFacts through getSingleDimension, and rebuilds the grid's columns and
 * rows. The Manager is created again on each domain change, and its flag is true only for PVL.
 * Most popup menu entries call gatherData.
 */
using EvriRio;
using EvriRio.DataBinding;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Em.OLAP {
    /// <summary>
    /// One dimension the user can pick. FieldName is a facts column. UseDimensionCaption makes
    /// getSingleDimension take captions from OlapDimensions instead of the raw code. OrderByCaption
    /// sorts by that caption instead of by the code.
    /// </summary>
    public class DimensionType {
        public string Caption;
        public string FieldName;
        public bool UseDimensionCaption;
        public bool OrderByCaption;

        public DimensionType(string caption, string fieldName, bool useDimensionCaption = false, bool orderByCaption = false) {
            Caption = caption;
            FieldName = fieldName;
            UseDimensionCaption = useDimensionCaption;
            OrderByCaption = orderByCaption;
        }
    }

    public class Form : QuarofenForm {
        private EmDatabase database;
        private FormModel formModel;
        private QuarofenGrid grid;

        public Form(EmDatabase database) {
            this.database = database;

            formModel = new FormModel(this.database);
            
            draw();
        }

        private void draw() {
            // Form info
            Text = "OLAP";
            SetSize(30, 120);

            // Caption
            Show(1, 1, 30, "Caption", -1, HorizontalAlignment.Left);
            PopupMenuButton(1, 1 + 34, 12, "Επιλογές");

            // Settings grid
            Line(2, 1, 120);
            Say(3, 1, "Δεδομένα");
            Say(4, 1, "Γραμμές");
            Say(5, 1, "Στήλες");
            Say(6, 1, "Τιμή");

            QuarofenDropDownListOptions domainOptions = new QuarofenDropDownListOptions();
            // These codes are stored as the model's Domain. FormModel passes true to Manager only
            // for "PVL", so any other code, such as "AGR", gives false.
            domainOptions.Add("PVL", "Πωλήσεις");
            domainOptions.Add("AGR", "Αγορές");
            Select(3, 1 + 11, "Domain", domainOptions);

            // The options come from the Manager that the FormModel constructor created with true,
            // and they are read once, here.
            Select(4, 1 + 11, "RowsDimension", formModel.Manager.GetDimensionsOptions(true));
            Select(5, 1 + 11, "ColsDimension", formModel.Manager.GetDimensionsOptions(true));

            Select(6, 1 + 11, "ValueFunction", formModel.Manager.GetValuesOptions());

            // Results grid
            Line(7, 1, 120);

            // The grid starts with the model's column collection, which is still empty, and is
            // bound to GridData. Apart from selecting several rows, it is read-only.
            grid = Grid(8, 1, 19, 120, "GridData", formModel.GridColumns, ModelBase.DefaultFactory);
            grid.AllowAppend = false;
            grid.AllowDelete = false;
            grid.AllowEdit = false;
            grid.AllowMoveRow = false;
            grid.AllowSelectMany = true;
            grid.FullRowNavigation = false;
            // refreshData rebuilds the model's columns; the grid shows each new set.
            formModel.GridColumns.ListChanged += columns => { grid.Columns.Clear(); grid.Columns.AddRange(columns); };

            // Load initial data
            formModel.Domain = "PVL";
            formModel.RowsDimension = "ITEM_GROUP";
            formModel.ColsDimension = "DATE_YEAR";
            formModel.ValueFunction = "cleanValueSum";

            Bind(formModel);
        }

        protected override void getPopupMenuItems(Menu.MenuItemCollection items) {
            items.Add("Νέο", (o, a) => { gatherData(); });
            items.Add("Ανοιγμα", (o, a) => { gatherData(); });
            items.Add("Αποθήκευση", (o, a) => { gatherData(); });
            items.Add("Αποθήκευση ως", (o, a) => { gatherData(); });
            items.Add("-");
            items.Add("Εκτύπωση");
            items.Add("-");
            items.Add("Συλλογή OLAP δεδομένων", (o, a) => { gatherData(); });
        }

        private void gatherData() {
            // If the user declines, nothing is gathered.
            if (!Quest.Confirm("Να γίνει συλλογή δεδομένων OLAP;", this)) {
                return;
            }

            // Only the current company is gathered, across every year the driver returns for it.
            List<string> compIds = new List<string> {
                database.Company.Id
            };

            List<Year> yearModels = database.Driver.GetExistingDatabasesYears(database.Company.Id);

            // The two collectors differ only in the boolean. It is the same flag that Manager
            // receives as domain == "PVL".
            DataCollector collector = new DataCollector(database, compIds, yearModels, true);
            DataCollector purchasesCollector = new DataCollector(database, compIds, yearModels, false);

            // The collectors run in order. If the first throws, the second does not run, and the
            // message is shown instead of the completion notice. The grid is not refreshed here.
            try {
                collector.Gather(this);
                purchasesCollector.Gather(this);

                Quest.Inform("Η εργασία ολοκληρώθηκε", this);
            } catch (Exception e) {
                Quest.Inform("Σφάλμα: " + e.Message, this);
            }
        }

        /// <summary>
        /// Holds the form's bound properties and the grid's columns and rows derived from them. The
        /// last* fields keep the values used by the most recent refresh.
        /// </summary>
        private class FormModel : BindableBase {
            private string caption;
            private string domain;
            private string rowsDimension;
            private string colsDimension;
            private string valueFunction;
            private ModelList gridData;
            private QuarofenGridColumnCollection gridColumns;
            private EmDatabase database;
            private Manager manager;
            private string lastDomain;
            private string lastRowsDimension;
            private string lastColsDimension;
            private string lastValueFunction;

            public FormModel(EmDatabase database) {
                this.database = database;
                // The initial Manager uses true, which matches the "PVL" domain that draw sets
                // first.
                manager = new Manager(database, true);

                gridData = new ModelList();
                gridColumns = new QuarofenGridColumnCollection();
            }

            public string Caption {
                get {
                    return caption;
                }
                set {
                    caption = value;
                    onPropertyChanged("Caption");
                }
            }

            public string Domain {
                get {
                    return domain;
                }
                set {
                    domain = value;
                    // The Manager is replaced before onPropertyChanged runs, so the refresh
                    // triggered by the new domain already uses the new definitions.
                    manager = new Manager(database, domain == "PVL");
                    onPropertyChanged("Domain");
                }
            }

            public string RowsDimension {
                get {
                    return rowsDimension;
                }
                set {
                    rowsDimension = value;
                    onPropertyChanged("RowsDimension");
                }
            }

            public string ColsDimension {
                get {
                    return colsDimension;
                }
                set {
                    colsDimension = value;
                    onPropertyChanged("ColsDimension");
                }
            }

            public string ValueFunction {
                get {
                    return valueFunction;
                }
                set {
                    valueFunction = value;
                    onPropertyChanged("ValueFunction");
                }
            }

            public ModelList GridData {
                get {
                    return gridData;
                }
            }

            public QuarofenGridColumnCollection GridColumns {
                get {
                    return gridColumns;
                }
            }

            public EmDatabase Database {
                get {
                    return database;
                }
            }

            public Manager Manager {
                get {
                    return manager;
                }
            }

            /// <summary>
            /// Only the four query properties trigger a refresh, and only when the value differs
            /// from the last refresh, so setting the same value again, or setting Caption, runs no
            /// query. The last* values are saved after refreshData returns. If it throws, the next
            /// assignment of the same value tries again.
            /// </summary>
            protected override void onPropertyChanged(string propertyName) {
                base.onPropertyChanged(propertyName);

                if (
                       propertyName == "Domain" && domain != lastDomain
                    || propertyName == "RowsDimension" && rowsDimension != lastRowsDimension
                    || propertyName == "ColsDimension" && colsDimension != lastColsDimension
                    || propertyName == "ValueFunction" && valueFunction != lastValueFunction
                ) {
                    refreshData();

                    lastDomain = domain;
                    lastRowsDimension = rowsDimension;
                    lastColsDimension = colsDimension;
                    lastValueFunction = valueFunction;
                }
            }

            private void refreshData() {
                DimensionType rowsType = null;
                DimensionType colsType = null;
                ValueType valueType = null;

                // The loops do not stop at the first match, so the last matching entry wins. An
                // empty or unknown code leaves that type null.
                foreach (DimensionType t in manager.DimensionTypes) {
                    if (t.FieldName == RowsDimension) {
                        rowsType = t;
                    }

                    if (t.FieldName == ColsDimension) {
                        colsType = t;
                    }
                }

                foreach (ValueType t in manager.ValueTypes) {
                    if (t.Code == ValueFunction) {
                        valueType = t;
                    }
                }

                // An unknown value function falls back to the first ValueType in the Manager's
                // list.
                if (valueType == null) {
                    valueType = manager.ValueTypes[0];
                }

                // Four layouts follow. With neither dimension, the grid is emptied. With columns
                // only, there is one row. With rows only, there are two columns. With both, there
                // is a cross table.
                if (rowsType == null && colsType == null) {
                    GridColumns.Clear();
                    GridData.Clear();
                } else if (rowsType == null && colsType != null) {
                    // For example, column codes A1 and B2 give grid columns VALUE_A1 and VALUE_B2
                    // and a single row that holds each code's value.
                    ModelList colModelData = getSingleDimension(colsType, valueType);

                    GridColumns.Clear();

                    foreach (ModelBase model in colModelData) {
                        string code = Cv.ToString(model["CODE"]);
                        string caption = Cv.ToString(model["CAPTION"]);

                        GridColumns.Add(new QuarofenGridColumn("VALUE_" + code, caption, 12, valueType.DecimalDigits, HorizontalAlignment.Right));
                    }

                    GridData.Clear();

                    ModelBase valuesRow = new ModelBase();

                    foreach (ModelBase model in colModelData) {
                        string code = Cv.ToString(model["CODE"]);

                        valuesRow["VALUE_" + code] = model["VALUE"];
                    }

                    GridData.Add(valuesRow);
                } else if (rowsType != null && colsType == null) {
                    // One grid row for each distinct row code, showing its caption and aggregated
                    // value.
                    ModelList rowsModelData = getSingleDimension(rowsType, valueType);

                    GridColumns.Clear();
                    GridColumns.Add(new QuarofenGridColumn("CAPTION", rowsType.Caption, 20, -1, HorizontalAlignment.Left));
                    GridColumns.Add(new QuarofenGridColumn("VALUE", valueType.Caption, 12, valueType.DecimalDigits, HorizontalAlignment.Right));

                    GridData.Clear();
                    foreach (ModelBase model in rowsModelData) {
                        ModelBase row = new ModelBase();
                        row["CAPTION"] = model["CAPTION"];
                        row["VALUE"] = model["VALUE"];

                        GridData.Add(row);
                    }
                } else if (rowsType != null && colsType != null) {
                    // Without a value type, VALUE is 0, so this query only supplies the codes and
                    // captions for the column headers.
                    ModelList colModelData = getSingleDimension(colsType);

                    GridColumns.Clear();
                    GridColumns.Add(new QuarofenGridColumn("CAPTION", rowsType.Caption, 20, -1, HorizontalAlignment.Left));

                    foreach (ModelBase model in colModelData) {
                        string code = Cv.ToString(model["CODE"]);
                        string caption = Cv.ToString(model["CAPTION"]);

                        GridColumns.Add(new QuarofenGridColumn("VALUE_" + code, caption, 12, valueType.DecimalDigits, HorizontalAlignment.Right));
                    }

                    GridData.Clear();

                    // Runs one query for the row list, then one filtered column query for each
                    // row. A column code missing from a row's result leaves that cell unset.
                    foreach (ModelBase model in getSingleDimension(rowsType)) {
                        string code = Cv.ToString(model["CODE"]);
                        // The code is quoted through FormatString, while the field name goes into
                        // the SQL as it stands.
                        string filter = rowsType.FieldName + " = " + database.Driver.FormatString(code);

                        ModelBase valuesRow = new ModelBase();
                        valuesRow["CAPTION"] = Cv.ToString(model["CAPTION"]);

                        foreach (ModelBase model2 in getSingleDimension(colsType, valueType, filter)) {
                            valuesRow["VALUE_" + Cv.ToString(model2["CODE"])] = model2["VALUE"];
                        }

                        GridData.Add(valuesRow);
                    }
                }
            }

            /// <summary>
            /// This builds a grouped query that returns CODE, CAPTION and VALUE for each distinct
            /// value of the dimension field in the facts of the chosen domain. With no cellsType,
            /// VALUE is the constant 0.
            /// </summary>
            private ModelList getSingleDimension(DimensionType dimType, ValueType cellsType = null, string filter = null) {
                string sql;
                // Without a value type, each group's VALUE is the literal 0.
                string cells = cellsType == null ? "0" : cellsType.SqlFunction;

                if (dimType.UseDimensionCaption) {
                    // LEFT JOIN keeps facts that have no matching OlapDimensions row, and their
                    // CAPTION comes back null. TYPE is matched to the field name and VALUE to the
                    // facts column.
                    string join = "LEFT JOIN OlapDimensions dims ON dims.DOMAIN = " + database.Driver.FormatString(domain) + " AND dims.TYPE = " + database.Driver.FormatString(dimType.FieldName) + " AND dims.VALUE = facts." + dimType.FieldName;

                    sql = "SELECT facts." + dimType.FieldName + " AS CODE, dims.CAPTION AS CAPTION, " + cells + " AS VALUE FROM OlapFacts facts " + join + " WHERE facts.DOMAIN = " + database.Driver.FormatString(domain);
                } else {
                    sql = "SELECT " + dimType.FieldName + " AS CODE, " + dimType.FieldName + " AS CAPTION, " + cells + " AS VALUE FROM OlapFacts WHERE DOMAIN = " + database.Driver.FormatString(domain);
                }

                // The filter is joined with AND because both branches already end in a WHERE on
                // DOMAIN.
                if (filter != null) {
                    sql += " AND " + filter;
                }

                sql += " GROUP BY " + dimType.FieldName;
                // CAPTION here is the column alias from the SELECT list, so in the join case it
                // orders by the dimension caption.
                sql += " ORDER BY " + (dimType.OrderByCaption ? "CAPTION" : dimType.FieldName);

                ModelList model = new ModelList();
                database.Driver.ExecuteQuery(sql, ModelBase.DefaultFactory, model);

                return model;
            }
        }
    }
}
