/*
 * Declares the command kinds used by the retail code and a settings object that is saved as an XML
 * document. Configuration.ToXml builds a configuration root with one child element per setting,
 * plus an items_pages list whose entries are each filled by a ConfigItemsPage. FromXml reads the
 * same paths back: it rebuilds the page list first, then sets each scalar and falls back to a
 * fixed value wherever an element is absent.
 */
using System.Windows.Forms;
using System.Xml;
using System.Collections.Generic;
using Em;
using EvriRio;

namespace Retail.AppModel {
    /// <summary>
    /// None is pinned to 0 and the rest count up from 1 in declaration order, so NumberPressed is 1
    /// and Quit is 33. Inserting a member shifts the value of every member after it.
    /// </summary>
    internal enum CommandType {
        None = 0,  
        NumberPressed,
        LetterPressed,
        DecimalPointPressed,
        ClearEntry,
        EnterItemCode,
        EnterUnitPrice,
        EnterQty,
        EnterQtyPlus,
        EnterQtyMinus,
        EnterDiscPercent,
        EnterDiscAmount,
        SubTotal,
        LinesGoPrevious,
        LinesGoNext,
        LinesDeleteCurrent,
        PaymentReceivedBill,
        PaymentReceivedExactCash,
        PaymentReceivedExactCard,
        PaymentCash, 
        PaymentCard,
        SuspendSale,
        ResumeSuspendedSales,
        DiscardSale,
        PriceCheck,
        StockCheck,
        FindItem,
        SalePayment,
        ExitSales,
        ItemsPanelPageSelect,
        ItemsPanelItemSelect,
        AddCashToDrawer,
        WithdrawCashFromDrawer,
        Quit
    }

    class Configuration : EvriRio.DataBinding.BindableBase {
        public bool ShowItemsPanel { get; set; }
        public bool ShowDiscountColumns { get; set; }
        public bool ShowDimensionsColumns { get; set; }
        public string CashiersCodes { get; set; }

        protected List<ConfigItemsPage> itemsPanelConfigPages=new List<ConfigItemsPage>();
        public IList<ConfigItemsPage> ItemsPanelConfigPages {
            get { return (itemsPanelConfigPages); }
        }
        /// <summary>
        /// These are public fields rather than properties. FromXml overwrites all four, using its
        /// own fallbacks when an element is missing.
        /// </summary>
        public int ItemsPanelRowsCount=7;
        public int ItemsPanelColumnsCount=4;
        public int ItemsPanelPagesCount=4;
        public int ItemsPanelFontSize=10;
        

        public Configuration() {
        }

        /// <summary>
        /// Booleans are written as "1" or "0" text, and integers as their ToString form.
        /// </summary>
        public XmlDocument ToXml() {
            XmlDocument doc = new XmlDocument();
            XmlNode node;

            XmlNode root = doc.CreateElement("configuration");
            doc.AppendChild(root);

            node = doc.CreateElement("show_discount_columns");
            node.InnerText = (this.ShowDiscountColumns)? "1":"0";
            root.AppendChild(node);

            node = doc.CreateElement("show_dimensions_columns");
            node.InnerText = (this.ShowDimensionsColumns) ? "1" : "0";
            root.AppendChild(node);

            node = doc.CreateElement("show_items_panel");
            node.InnerText = (this.ShowItemsPanel) ? "1" : "0";
            root.AppendChild(node);

            node = doc.CreateElement("cashiers_codes");
            node.InnerText = this.CashiersCodes;
            root.AppendChild(node);

            node = doc.CreateElement("items_panel_pages_count");
            node.InnerText = this.ItemsPanelPagesCount.ToString();
            root.AppendChild(node);

            node = doc.CreateElement("items_panel_rows_count");
            node.InnerText = this.ItemsPanelRowsCount.ToString();
            root.AppendChild(node);

            node = doc.CreateElement("items_panel_columns_count");
            node.InnerText = this.ItemsPanelColumnsCount.ToString();
            root.AppendChild(node);

            node = doc.CreateElement("items_panel_font_size");
            node.InnerText = this.ItemsPanelFontSize.ToString();
            root.AppendChild(node);

            // The items_pages element is always appended, even when there are no pages, so FromXml
            // finds an empty list rather than nothing.
            XmlNode xmlChilds = doc.CreateElement("items_pages");
            foreach (var page in this.itemsPanelConfigPages) {
                XmlNode xmlChild = doc.CreateElement("items_page");
                page.ToXml(doc, xmlChild);
                xmlChilds.AppendChild(xmlChild);
            }
            root.AppendChild(xmlChilds);

            return(doc);
        }

        public void FromXml(XmlDocument doc) {
            XmlNode node;

            // Existing pages are dropped before loading, so a document with no items_pages element
            // leaves the list empty.
            ItemsPanelConfigPages.Clear();
            node=doc.SelectSingleNode("/configuration/items_pages");
            if (node != null) {
                foreach(XmlNode xmlChild in node.ChildNodes) {
                    ConfigItemsPage newPage=new ConfigItemsPage();
                    newPage.FromXml(xmlChild);
                    this.ItemsPanelConfigPages.Add(newPage);
                }
            }

            node = doc.SelectSingleNode("/configuration/show_discount_columns");
            // A missing element counts as true, while any text other than exactly "1" counts as
            // false. For example, "0", "true" or "" all give false.
            ShowDiscountColumns = (node==null || node.InnerText=="1");
            node = doc.SelectSingleNode("/configuration/show_dimensions_columns");
            ShowDimensionsColumns = (node == null || node.InnerText == "1");
            node = doc.SelectSingleNode("/configuration/show_items_panel");
            ShowItemsPanel = (node == null || node.InnerText == "1");

            node = doc.SelectSingleNode("/configuration/cashiers_codes");
            // A missing element gives an empty string rather than null.
            CashiersCodes = (node == null)? string.Empty : node.InnerText;

            node = doc.SelectSingleNode("/configuration/items_panel_pages_count");
            // Missing elements fall back to 4 pages, 7 rows and 4 columns. Present text is handed
            // to Cv.ToInteger.
            ItemsPanelPagesCount = (node == null) ? 4 : Cv.ToInteger(node.InnerText);

            node = doc.SelectSingleNode("/configuration/items_panel_rows_count");
            ItemsPanelRowsCount = (node == null) ? 7 : Cv.ToInteger(node.InnerText);

            node = doc.SelectSingleNode("/configuration/items_panel_columns_count");
            ItemsPanelColumnsCount = (node == null) ? 4 : Cv.ToInteger(node.InnerText);

            node = doc.SelectSingleNode("/configuration/items_panel_font_size");
            // A missing font size element gives 9.
            ItemsPanelFontSize = (node == null) ? 9 : Cv.ToInteger(node.InnerText);
        }

    }
}
