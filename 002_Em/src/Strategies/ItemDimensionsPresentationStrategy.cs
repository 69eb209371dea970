/*
 * Works out how an item's quantities are laid out in a grid across its dimensions (color, size and
 * a third one) and loads the parameter entries for each dimension. The constructor finds which
 * dimension groups the item has and orders them by the item's presentation mode. It pads that list
 * with None up to three entries, then gives the first to rows, the second to columns and the third
 * to a filter. Each resulting DimensionInfo loads the entries of the item's group, and those
 * entries feed the filter drop-down options and the per-entry grid columns.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Em.Artabl.Records;
using EvriRio;

namespace Em.Strategies
{
    public class ItemDimensionsPresentationStrategy
    {
        /// <summary>
        /// Binds one dimension to its caption, the item field holding its group code and the
        /// parameter subtables for groups and entries. LoadArtablEntries must run before
        /// GetFilterOptions or GetGridColumns, because artablRecs stays null until then and
        /// iterating it would throw.
        /// </summary>
        public class DimensionInfo
        {
            private EmDatabase database;
            private ItemDimension dimension;
            private string caption;
            private string itemFieldName;
            private SubTable artablGroupSubTable;
            private SubTable artablEntriesSubTable;
            private string itemDimensionsFieldName;
            private List<ArtablRec> artablRecs;

            /// <summary>
            /// Only the three real dimensions get subtables. Any other value, None included, leaves
            /// both subtables null, so LoadArtablEntries yields an empty list.
            /// </summary>
            public DimensionInfo(EmDatabase database, ItemDimension dimension, string alt3dTitle)
            {
                this.database = database;
                this.dimension = dimension;
                if (this.dimension == ItemDimension.Color)
                {
                    caption = "Χρώμα";
                    itemFieldName = "DIM_COLOR_GROUP";
                    itemDimensionsFieldName = "DIM_COLOR";
                    artablGroupSubTable = database.Artabl.ItemColorGroups;
                    artablEntriesSubTable = database.Artabl.ItemColors;
                }
                else if (this.dimension == ItemDimension.Size)
                {
                    caption = "Μέγεθος";
                    itemFieldName = "DIM_SIZE_GROUP";
                    itemDimensionsFieldName = "DIM_SIZE";
                    artablGroupSubTable = database.Artabl.ItemSizeGroups;
                    artablEntriesSubTable = database.Artabl.ItemSizes;
                }
                else if (this.dimension == ItemDimension.Third)
                {
                    // A non-empty alt3dTitle replaces the default caption for the third dimension.
                    caption = (alt3dTitle.Length > 0) ? alt3dTitle : "3η διάσταση";
                    itemFieldName = "DIM_3D_GROUP";
                    itemDimensionsFieldName = "DIM_3D";
                    artablGroupSubTable = database.Artabl.Item3dDimGroups;
                    artablEntriesSubTable = database.Artabl.Item3dDim;
                }
                else
                {
                    caption = string.Empty;
                    itemFieldName = string.Empty;
                    artablGroupSubTable = null;
                    artablEntriesSubTable = null;
                }
            }

            public EmDatabase Database
            {
                get { return database; }
            }

            public ItemDimension Dimension
            {
                get { return dimension; }
            }

            public string Caption
            {
                get { return caption; }
            }

            public string ItemDimensionsFieldName
            {
                get { return itemDimensionsFieldName; }
            }

            public List<ArtablRec> ArtablRecs
            {
                get { return artablRecs; }
            }

            /// <summary>
            /// Each call replaces artablRecs with a fresh list, so repeated calls do not pile up
            /// entries. When there is no subtable or no group matches the item's group code, the
            /// list stays empty.
            /// </summary>
            public void LoadArtablEntries(ItemRec item)
            {
                artablRecs = new List<ArtablRec>();
                if (artablGroupSubTable != null)
                {
                    string groupCode = Cv.ToString(item[itemFieldName]);
                    ItemDimensionGroupBaseRec group = (ItemDimensionGroupBaseRec)artablGroupSubTable.LoadRec(groupCode);
                    if (group != null)
                    {
                        // The subtable's own filter is joined by SQL AND with the group's PA code
                        // filter, so only entries of this item's group are loaded.
                        string filter = SqlSyntax.And(artablEntriesSubTable.GetSqlFilter(), group.GetPaCodeFilter());
                        database.Artabl.LoadMany(filter, "PA_CODE", null, artablRecs);
                    }
                }
            }

            public QuarofenDropDownListOptions GetFilterOptions()
            {
                QuarofenDropDownListOptions result = new QuarofenDropDownListOptions();
                foreach (ArtablRec rec in artablRecs)
                {
                    result.Add(rec.PaCode, rec.PaDescr);
                }
                return result;
            }

            /// <summary>
            /// Builds one right-aligned column per loaded entry, keyed by prefix plus PA code. For
            /// example, prefix "COUNT_" and code "XL" give the key "COUNT_XL", headed by the
            /// entry's description.
            /// </summary>
            public QuarofenGridColumnCollection GetGridColumns(string attributePrefix, int width, int decimals)
            {
                QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
                foreach (ArtablRec rec in artablRecs)
                {
                    QuarofenGridColumn column = new QuarofenGridColumn(attributePrefix + rec.PaCode, rec.PaDescr, width, decimals, HorizontalAlignment.Right, null);
                    columns.Add(column);
                }
                return columns;
            }
        }

        /// <summary>
        /// Holds a mode code and three dimensions in priority order. The first dimension the item
        /// has goes to rows, the next to columns and the last to the filter.
        /// </summary>
        public class PresentationMode
        {
            public string Code;
            public ItemDimension Dim1;
            public ItemDimension Dim2;
            public ItemDimension Dim3;

            public PresentationMode(string code, ItemDimension dim1, ItemDimension dim2, ItemDimension dim3)
            {
                Code = code;
                Dim1 = dim1;
                Dim2 = dim2;
                Dim3 = dim3;
            }

            /// <summary>
            /// Joins the three short captions with commas, so mode "1" lists color, size and third
            /// in that order.
            /// </summary>
            public string GetOptionCaption()
            {
                return getDimensionCaption(Dim1) + ", " + getDimensionCaption(Dim2) + ", " + getDimensionCaption(Dim3);
            }

            private string getDimensionCaption(ItemDimension dim)
            {
                switch (dim)
                {
                    case ItemDimension.None: return "Καμμία";
                    case ItemDimension.Color: return "Χρώμα";
                    case ItemDimension.Size: return "Μέγεθος";
                    case ItemDimension.Third: return "Διαστ. 3";
                    default: return string.Empty;
                }
            }

            /// <summary>
            /// Keeps only the dimensions the item has, in this mode's order. With mode Third,
            /// Color, Size and an item that has Color and Third, the result is Third, Color; Size
            /// is dropped.
            /// </summary>
            public List<ItemDimension> ArrangeInPriority(List<ItemDimension> dimensions)
            {
                List<ItemDimension> result = new List<ItemDimension>();
                if (dimensions.Contains(Dim1)) result.Add(Dim1);
                if (dimensions.Contains(Dim2)) result.Add(Dim2);
                if (dimensions.Contains(Dim3)) result.Add(Dim3);
                return result;
            }
        }

        private static List<PresentationMode> modes; 
        private ItemRec item;
        private DimensionInfo rowsInfo, colsInfo, filterInfo;

        /// <summary>
        /// The six modes cover every ordering of the three dimensions. Their codes "1" to "6" are
        /// what the item's presentation field is matched against.
        /// </summary>
        static ItemDimensionsPresentationStrategy()
        {
            modes = new List<PresentationMode>();
            modes.Add(new PresentationMode("1", ItemDimension.Color, ItemDimension.Size, ItemDimension.Third));
            modes.Add(new PresentationMode("2", ItemDimension.Color, ItemDimension.Third, ItemDimension.Size));
            modes.Add(new PresentationMode("3", ItemDimension.Size, ItemDimension.Color, ItemDimension.Third));
            modes.Add(new PresentationMode("4", ItemDimension.Size, ItemDimension.Third, ItemDimension.Color));
            modes.Add(new PresentationMode("5", ItemDimension.Third, ItemDimension.Color, ItemDimension.Size));
            modes.Add(new PresentationMode("6", ItemDimension.Third, ItemDimension.Size, ItemDimension.Color));
        }

        public static QuarofenDropDownListOptions GetDropDownListOptions()
        {
            QuarofenDropDownListOptions result = new QuarofenDropDownListOptions();
            foreach (PresentationMode mode in modes)
            {
                result.Add(mode.Code, mode.GetOptionCaption());
            }
            return result;
        }

        /// <summary>
        /// Builds all three infos and loads their entries from the database here, so the properties
        /// are ready as soon as construction ends.
        /// </summary>
        public ItemDimensionsPresentationStrategy(ItemRec item)
        {
            this.item = item;
            prepareInfos(this.item);
        }

        public ItemRec Item
        {
            get { return item; }
        }

        public DimensionInfo RowsInfo
        {
            get { return rowsInfo; }
        }

        public DimensionInfo ColsInfo
        {
            get { return colsInfo; }
        }

        public DimensionInfo FilterInfo
        {
            get { return filterInfo; }
        }

        /// <summary>
        /// Also false whenever the item has fewer than three dimension groups, because the padded
        /// third slot is None.
        /// </summary>
        public bool HaveFilter
        {
            get { return filterInfo != null && filterInfo.Dimension != ItemDimension.None; }
        }

        public string GetFilterCaption()
        {
            return filterInfo.Caption;
        }

        public QuarofenDropDownListOptions GetFilterOptions()
        {
            return filterInfo.GetFilterOptions();
        }

        /// <summary>
        /// False when the item has at most one dimension group, since the second slot is then
        /// padded with None.
        /// </summary>
        public bool HaveDimColumns
        {
            get { return colsInfo != null && colsInfo.Dimension != ItemDimension.None; }
        }

        /// <summary>
        /// Starts with a left-aligned title column captioned with the row dimension. It then adds
        /// either one "COUNT_" column of width 6 per column-dimension entry, or a single "COUNT"
        /// column of width 12 when there is no column dimension.
        /// </summary>
        public QuarofenGridColumnCollection GetGridColumns()
        {
            QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
            columns.Add(new QuarofenGridColumn("TITLE", rowsInfo.Caption, 15, -1, HorizontalAlignment.Left, null));
            if (HaveDimColumns)
            {
                columns.AddRange(colsInfo.GetGridColumns("COUNT_", 6, Item.Dekadika));
            }
            else
            {
                columns.Add(new QuarofenGridColumn("COUNT", rowsInfo.Caption, 12, Item.Dekadika, HorizontalAlignment.Left, null));
            }
            return columns;
        }

        private void prepareInfos(ItemRec item)
        {
            List<ItemDimension> itemDims = getItemDimensions(item);
            List<ItemDimension> arrangedDims = findItemPresentationMode(item).ArrangeInPriority(itemDims);
            while (arrangedDims.Count < 3) arrangedDims.Add(ItemDimension.None);
            // The database is taken from the item's own table and cast to EmDatabase.
            EmDatabase db = (EmDatabase)item.Table.Database;

            rowsInfo = new DimensionInfo(db, arrangedDims[0], item.Dimensions3DTitle);
            colsInfo = new DimensionInfo(db, arrangedDims[1], item.Dimensions3DTitle);
            filterInfo = new DimensionInfo(db, arrangedDims[2], item.Dimensions3DTitle);

            rowsInfo.LoadArtablEntries(item);
            colsInfo.LoadArtablEntries(item);
            filterInfo.LoadArtablEntries(item);
        }

        /// <summary>
        /// A dimension counts as present when the item's group code for it is non-empty. The order
        /// here does not matter, because ArrangeInPriority reorders the list.
        /// </summary>
        private List<ItemDimension> getItemDimensions(ItemRec item)
        {
            List<ItemDimension> list = new List<ItemDimension>();
            if (item.DimensionsColorGroup.Length > 0) list.Add(ItemDimension.Color);
            if (item.DimensionsSizeGroup.Length > 0) list.Add(ItemDimension.Size);
            if (item.Dimensions3DGroup.Length > 0) list.Add(ItemDimension.Third);
            return list;
        }

        /// <summary>
        /// An unmatched or empty presentation code falls back to the first mode, Color, Size,
        /// Third.
        /// </summary>
        private PresentationMode findItemPresentationMode(ItemRec item)
        {
            PresentationMode mode = null;
            foreach (PresentationMode m in modes)
            {
                if (item.DimensionsPresentation == m.Code)
                {
                    mode = m;
                    break;
                }
            }
            if (mode == null) mode = modes[0];
            return mode;
        }
    }
}
