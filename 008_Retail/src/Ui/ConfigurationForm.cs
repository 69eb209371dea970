/*
 * Builds a settings dialog for the sales screen options and, when a register is current, the
 * fields of that register. The constructor takes an XML round-trip copy of the configuration and a
 * freshly loaded register, draws the screen (its height and register section depend on whether a
 * register was loaded), and binds the form to the register record, or to the configuration when
 * there is none. The four configuration controls are bound to the configuration copy separately,
 * through Bind delegates collected while drawing. On commit the register is written first, and
 * only if that succeeds is the copy of the configuration moved back into the application.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using EvriRio;
using Em;
using Retail.AppModel;

namespace Retail.Ui
{
    /// <summary>
    /// Ρυθμίσεις: the sales screen configuration and the fields of the current register. Both are
    /// edited on copies; commit writes the register copy and moves the copy of the configuration
    /// into the application, so that the caller saves it. Escape leaves everything unchanged.
    /// </summary>
    class ConfigurationForm : QuarofenForm
    {
        private App app;
        private Configuration configuration;
        private RetailRegisterRec registerRec;
        /// <summary>
        /// Bind methods of the configuration controls, gathered by drawScreen and called at the end
        /// of the constructor.
        /// </summary>
        private List<Action<object>> configurationControls = new List<Action<object>>();

        private int col1 = 1;
        private int col2 = 26;

        public ConfigurationForm(App app)
        {
            this.app = app;

            // Copy of the configuration, through its own XML form
            configuration = new Configuration();
            // ToXml followed by FromXml gives an object separate from app.Configuration, so edits
            // made in the dialog reach the application only at commit.
            configuration.FromXml(app.Configuration.ToXml());

            // Fresh copy of the current register, if any
            if (app.CurrentRegister != null)
                registerRec = app.Environment.EmDatabase.RetailRegisters.LoadRec(app.CurrentRegister.RegNo);

            // Must come after registerRec is set, since drawScreen reads it to size the form and
            // to decide on the register section.
            drawScreen();

            if (registerRec != null)
                Bind(registerRec);
            else
                Bind(configuration);

            // These four controls are bound to the configuration copy, while the rest of the form
            // may be bound to the register record.
            foreach (Action<object> bind in configurationControls)
                bind(configuration);
        }

        private void drawScreen()
        {
            Text = "Ρυθμίσεις";
            // 9 rows fit the configuration part (rows 1 to 4); 31 fit the register part, which
            // runs to row 29.
            SetSize(registerRec == null ? 9 : 31, 100);

            // Configuration
            Say(1, col1, "Κωδικοί ταμιών");
            configurationControls.Add(Get(1, col2, 40, "CashiersCodes").Bind);
            configurationControls.Add(CheckBox(2, col2, "ShowItemsPanel", "Εμφάνιση πίνακα ειδών").Bind);
            configurationControls.Add(CheckBox(3, col2, "ShowDiscountColumns", "Εμφάνιση στηλών έκπτωσης").Bind);
            configurationControls.Add(CheckBox(4, col2, "ShowDimensionsColumns", "Εμφάνιση στηλών διαστάσεων").Bind);

            if (registerRec != null)
            {
                Line(5, 1, 100);
                Say(6, col1, "Ταμειακή");
                Say(6, col2, 50, registerRec.RegNo + ", " + registerRec.Descrip, true);

                QuarofenDropDownListOptions priceOptions = new QuarofenDropDownListOptions();
                priceOptions.Add("1", "Τιμή 1");
                priceOptions.Add("2", "Τιμή 2");
                priceOptions.Add("3", "Τιμή 3");
                priceOptions.Add("4", "Τιμή 4");
                priceOptions.Add("5", "Τιμή 5");
                priceOptions.Add("R", "Τιμή λιανικής");
                priceOptions.Add("I", "Τιμή internet");
                Say(7, col1, "Κωδικός τιμής είδους");
                Select(7, col2, "PRICE_CODE", priceOptions);

                QuarofenDropDownListOptions discountOptions = new QuarofenDropDownListOptions();
                discountOptions.Add("", "Καμμία");
                discountOptions.Add("1", "Εκπτωση 1");
                discountOptions.Add("2", "Εκπτωση 2");
                discountOptions.Add("+", "Εκπτωση 1 και 2");
                Say(8, col1, "Πεδίο έκπτωσης πελάτη");
                Select(8, col2, "DISCOUNT_CODE", discountOptions);

                Line(9, 1, 100);

                QuarofenDropDownListOptions deviceOptions = new QuarofenDropDownListOptions();
                deviceOptions.Add("W", "Εκτυπωτής Windows");
                deviceOptions.Add("F", "Fiscal Server");
                Say(10, col1, "Συσκευή απόδειξης");
                Select(10, col2, "RECEIPT_PRINT_DEVICE_TYPE", deviceOptions);

                QuarofenDropDownListOptions formatOptions = new QuarofenDropDownListOptions();
                formatOptions.Add("PF", "Φόρμα εκτύπωσης");
                formatOptions.Add("1", "Αναφορά 1");
                Say(11, col1, "Μορφή απόδειξης");
                Select(11, col2, "RECEIPT_FORMAT", formatOptions);

                Say(12, col1, "Φόρμα απόδειξης");
                Get(12, col2, 10, "RECEIPT_PRINT_FORM");
                Say(13, col1, "Εκτυπωτής απόδειξης");
                Get(13, col2, 60, "RECEIPT_PRINTER_NAME");
                Say(14, col1, "Φάκελος Fiscal Server");
                Get(14, col2, 60, "FISCAL_SERVER_FOLDER");
                Say(15, col1, "Γενικός εκτυπωτής");
                Get(15, col2, 60, "GENERAL_PRINTER_NAME");

                // Headers take rows 16 to 21 and footers rows 22 to 24, e.g. i = 6 puts
                // RECEIPT_HEADER_6 on row 21 and the first footer lands on row 22, just before the
                // separator on row 25.
                for (int i = 1; i <= 6; i++)
                {
                    Say(15 + i, col1, "Επικεφαλίδα " + i.ToString());
                    Get(15 + i, col2, 40, "RECEIPT_HEADER_" + i.ToString());
                }
                for (int i = 1; i <= 3; i++)
                {
                    Say(21 + i, col1, "Υποσέλιδο " + i.ToString());
                    Get(21 + i, col2, 40, "RECEIPT_FOOTER_" + i.ToString());
                }

                Line(25, 1, 100);
                Say(26, col1, "Παρ/κό κλεισίματος ημέρας");
                Get(26, col2, 10, "BATCH_INVCODE");
                Say(27, col1, "Σειρά");
                Get(27, col2, 2, "BATCH_SEIRA", 0, HorizontalAlignment.Right);
                Say(28, col1, "Πελάτης");
                Get(28, col2, 20, "BATCH_CUSTNO");
                Say(29, col1, "Αποθ. χώρος");
                Get(29, col2, 4, "BATCH_APXVROS");
            }

            ShowMenu(new string[] { "ΟΚ", "Ακυρο" }, -1, 0, 1);
        }

        protected override void onCommit()
        {
            try
            {
                // Without a register there is nothing to write to the database here.
                if (registerRec != null)
                    registerRec.Update();
            }
            catch (Exception e)
            {
                Quest.Inform("Παρουσιάστηκε σφάλμα κατά την καταχώρηση:\r\n" + e.Message, this);
                // On failure the form stays open and the configuration is not copied back.
                return;
            }

            // The caller saves the configuration when the dialog returns OK
            app.Configuration.FromXml(configuration.ToXml());

            // DialogResult and Close are set here directly; base.onCommit is not called.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
