/*
 * Runs a touch-screen retail sale. It keeps one open sale and at most one suspended sale, shows
 * the open sale's lines in a bound grid, and turns keypad, task, item-button and keyboard input
 * into commands. Keyboard keys and panel buttons both reach handleCommand. Some commands only grow
 * the entry buffer; others apply it to the current line as an item code, price, quantity or
 * discount. CurrentLineNo is the one setter that picks the current line, refreshes the display and
 * moves the grid, and grid navigation feeds back into it under a reentry guard. Payment saves and
 * prints the sale through the app, then resets it; the items panel is rebuilt from the app
 * configuration, which its context menu edits and saves.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;

using EvriRio;
using Em;
using Retail.UiLib;

namespace Retail.Ui
{
    /// <summary>
    /// Raises PropertyChanged for the three info lines and the entry buffer; the info-line setters
    /// also write the display panel directly.
    /// </summary>
    internal class SalesScreen : UserControl, INotifyPropertyChanged
    {
        #region ... members / initialization ...

        /// <summary>
        /// Application model that supplies the database, configuration and current register, plus
        /// the save, print and home-screen calls.
        /// </summary>
        private AppModel.App              app;
        /// <summary>
        /// The open sale, created once in the constructor. Reset, suspend and resume clear and
        /// refill this record rather than replace it, so the grid stays bound to the same object.
        /// </summary>
        private RetailSaleRec           currentSale;
        /// <summary>
        /// Line that price, quantity, discount and delete act on; null when the sale has no lines.
        /// Set through CurrentLineNo, and also directly by AddItem and SuspendCurrentSale.
        /// </summary>
        private RetailSaleLineRec            currentSaleLine;
        /// <summary>
        /// Holds at most one parked sale; null means none, which SuspendedSaleExists reports.
        /// </summary>
        private RetailSaleRec          suspendedSale;
        /// <summary>
        /// Index into currentSale.Lines, kept between 0 and the last index by the CurrentLineNo
        /// setter; it is 0 when there are no lines.
        /// </summary>
        private int                     currentLineNo = 0;
        /// <summary>
        /// True only while grid_Navigated pushes the grid row into CurrentLineNo, so a Navigated
        /// event raised by that setter returns at once.
        /// </summary>
        private bool                    settingLineNoBacauseOfGridNavigation = false;
        /// <summary>
        /// Zero-based page of the items panel whose item buttons are shown; changed through
        /// CurrentItemsPanelPageNo so its event fires.
        /// </summary>
        private int                     currentItemsPanelPageNo = 0;

        public SalesScreen(AppModel.App app)
        {
            // InitializeComponent must run first, because every statement below uses the panels it
            // creates.
            InitializeComponent();

            // Replaces the designer font with the layout's screen font for the whole control.
            this.Font = new Font(ButtonLayout.ScreenFontName, ButtonLayout.ScreenFontSize);
            this.Dock = DockStyle.Fill;

            this.app                    = app;
            // Reapplies the configuration whenever the app reports a change to its Configuration
            // property.
            this.app.PropertyChanged    += new PropertyChangedEventHandler(app_PropertyChanged);
            // The sale record comes from the database's RetailSales factory and is cleared of
            // header and lines, so the screen starts with an empty sale.
            currentSale                 = (RetailSaleRec)app.Environment.EmDatabase.RetailSales.Create();
            currentSale.Clear();
            currentSale.ClearLines();
            currentSaleLine             = null;
            suspendedSale               = null;

            // The grid shows the Lines attribute of the bound sale. Because currentSale is never
            // replaced, this one binding lasts for the screen's lifetime.
            gridPanel.grid.AttributeName                = "Lines";
            gridPanel.grid.Bind(CurrentSale);
            // Grid row changes feed back into CurrentLineNo through grid_Navigated.
            gridPanel.grid.Navigated                        += new QuarofenGridHandler(grid_Navigated);

            // All three touch panels send left clicks to the same command dispatch. Only the items
            // panel also handles right clicks, which open the configuration menu.
            keypadPanel.ButtonClicked                       += new TouchPanel.ButtonClickedEventHandler(keypadPanel_ButtonClicked);
            tasksPanel.ButtonClicked                        += new TouchPanel.ButtonClickedEventHandler(tasksPanel_ButtonClicked);
            itemsPanel.ButtonClicked                        += new TouchPanel.ButtonClickedEventHandler(itemsPanel_ButtonClicked);
            itemsPanel.ButtonRightClicked                   += new TouchPanel.ButtonClickedEventHandler(itemsPanel_ButtonRightClicked);
            // The screen listens to its own page-number event, so choosing a page tab rebuilds the
            // item buttons.
            CurrentItemsPanelPageNoChanged                  += new EventHandler(app_CurrentItemsPanelPageNoChanged);

            // Sets panel visibility and grid columns, and fills the items panel before the first
            // layout.
            applyConfiguration();

            // Starts with focus on the grid, so typed keys arrive at ProcessCmdKey.
            gridPanel.Select();
            gridPanel.Focus();
        }

        /// <summary>
        /// Acts only on a change of the whole Configuration property; other app property changes
        /// are ignored.
        /// </summary>
        private void app_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Configuration")
            {
                applyConfiguration();
            }
        }
        public AppModel.App App
        {
            get { return app; }
        }


        /// <summary>
        /// Applies the configuration to the panels. Hiding the items panel also changes the next
        /// OnLayout pass, which gives its width to the grid and tasks panel.
        /// </summary>
        private void applyConfiguration()
        {
            // ItemsPanel
            itemsPanel.Visible                  = app.Configuration.ShowItemsPanel;

            // GridPanel
            gridPanel.ShowDiscountColumns       = app.Configuration.ShowDiscountColumns;
            gridPanel.ShowDimensionsColumns     = app.Configuration.ShowDimensionsColumns;

            // ItemsPanel
            PopulateItemsPanel(itemsPanel);
        }

        #endregion

        #region ... props / events / refresh ...

        public RetailSaleRec CurrentSale
        {
            get { return currentSale; }
        }

        public RetailSaleLineRec CurrentSaleLine
        {
            get { return currentSaleLine; }
        }

        public RetailSaleRec SuspendedSale
        {
            get { return suspendedSale; }
        }

        /// <summary>
        /// Reading returns the stored index. Writing clamps the value, picks the line, refreshes
        /// the info lines and moves the grid.
        /// </summary>
        public int CurrentLineNo
        {
            get 
            { 
                return currentLineNo; 
            }
            set 
            {
                // Clamps into 0..Count-1. With 5 lines, 7 becomes 4 and -1 becomes 0. With no
                // lines, Min gives -1 and Max lifts it to 0, so the index is 0 while the line
                // below becomes null.
                currentLineNo = Math.Max(0, Math.Min(value, currentSale.Lines.Count - 1));
                // This range test catches the empty sale: index 0 with Count 0 fails it and clears
                // currentSaleLine.
                if (currentLineNo >= 0 && currentLineNo < currentSale.Lines.Count)
                {
                    currentSaleLine = (RetailSaleLineRec)currentSale.Lines[currentLineNo];
                }
                else
                {
                    currentSaleLine = null;
                }

                // Runs on every assignment, even when the index is unchanged. That is why the edit
                // handlers write CurrentLineNo = CurrentLineNo to redisplay a line after changing
                // it.
                PresentLineInfo();
                // The grid is moved only when its row differs. Setting it can raise Navigated,
                // which grid_Navigated ignores while its guard flag is set.
                if (gridPanel.grid.CurrentRowNo != currentLineNo)
                {
                    gridPanel.grid.CurrentRowNo = currentLineNo;
                }
            }
        }

        private string _infoLine1 = string.Empty;
        /// <summary>
        /// Notifies listeners only when the text changes, but writes the display panel on every
        /// assignment.
        /// </summary>
        public string InfoLine1
        { 
            get { return _infoLine1; } 
            set 
            { 
                if (value != _infoLine1)
                {
                    _infoLine1 = value;
                    onPropertyChanged("InfoLine1");
                }
                displayPanel.Line1 = value;
            }
        }
        
        private string _infoLine2 = string.Empty;
        /// <summary>
        /// Same pattern as InfoLine1, for the second display line.
        /// </summary>
        public string InfoLine2 
        {
            get { return _infoLine2; }
            set  
            { 
                if (value != _infoLine2)
                {
                    _infoLine2 = value;
                    onPropertyChanged("InfoLine2");
                }
                displayPanel.Line2 = value;
            }
        }


        private string _infoLineBig = string.Empty;
        /// <summary>
        /// Same pattern, for the large display line. It shows the entry buffer while the user
        /// types, and the line or sale amount otherwise.
        /// </summary>
        public string InfoLineBig
        {
            get { return _infoLineBig; }
            set 
            { 
                if (value != _infoLineBig)
                {
                    _infoLineBig = value;
                    onPropertyChanged("InfoLineBig");
                }
                displayPanel.LineLarge = value;
            }
        }


        private string entryBuffer = string.Empty;
        /// <summary>
        /// Text typed on the keypad or keyboard, waiting for a command such as Enter or quantity to
        /// consume it. Unlike the info lines it does not touch the display; the buffer handlers
        /// copy it into InfoLineBig themselves.
        /// </summary>
        public string EntryBuffer
        { 
            get { return entryBuffer; } 
            set 
            { 
                if (value != entryBuffer)
                {
                    entryBuffer = value;
                    onPropertyChanged("EntryBuffer");
                }
            } 
        }

        #endregion

        #region ... Layout ...

        /// <summary>
        /// Places the five panels by hand, with a 12-pixel margin and gap. The display runs across
        /// the top, the items panel sits on the left, the keypad on the right, the tasks panel
        /// along the bottom and the grid in the middle. At 960 x 540 the inner area is 936 x 516:
        /// the display is 77 high, the items and keypad panels are 234 wide, the tasks panel is 103
        /// high, and the grid sits at x 258, 444 wide and 312 high.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            const int sep = 12;
            int pnl_w = this.Width - sep - sep;
            int pnl_h = this.Height - sep - sep;

            // Sizes are fractions of the inner area, truncated to int: the display takes 15% of
            // the height, the items and keypad panels 25% of the width each, and the tasks panel
            // 20% of the height.
            int display_panel_h = (int)((double)pnl_h * 0.15);

            int items_panel_w = (int)((double)pnl_w * 0.25);
            int items_panel_h = pnl_h - display_panel_h - sep;

            int keypad_panel_w = (int)((double)pnl_w * 0.25);

            int tasks_panel_h = (int)((double)pnl_h * 0.20);

            displayPanel.Bounds = new Rectangle(
                sep, sep, 
                pnl_w, display_panel_h);

            itemsPanel.Bounds = new Rectangle(
                sep, sep + display_panel_h + sep,
                items_panel_w, items_panel_h);

            // With the items panel hidden, the tasks panel starts at the left margin and takes the
            // whole inner width. With it visible, the tasks panel starts after it, e.g. at x 258
            // with width 690 for a 960-wide control.
            int tasks_panel_x = itemsPanel.Visible ? sep + items_panel_w + sep : sep;
            int tasks_panel_w = itemsPanel.Visible ? pnl_w - items_panel_w - sep : pnl_w;
            tasksPanel.Bounds = new Rectangle(
                tasks_panel_x, (pnl_h - tasks_panel_h) + sep,
                tasks_panel_w, tasks_panel_h);

            // The keypad is right-aligned and fills the height between the display and the tasks
            // panel: at 540 high that is 516 - 12 - 77 - 12 - 103 = 312, starting at y 101.
            keypadPanel.Bounds = new Rectangle(
                (pnl_w - keypad_panel_w) + sep, sep + display_panel_h + sep,
                keypad_panel_w, pnl_h - sep - display_panel_h - sep - tasks_panel_h);

            // this must be done last
            int grid_panel_x = itemsPanel.Visible ? sep + items_panel_w + sep : sep;
            // With the items panel hidden, the grid starts at the left margin and its width
            // subtracts three gaps, leaving 36 pixels before the keypad instead of 12. At 960 wide
            // that gives a grid 666 wide.
            int grid_panel_w = itemsPanel.Visible 
                ? pnl_w - items_panel_w - sep - keypad_panel_w - sep
                : pnl_w - keypad_panel_w - sep - sep - sep;
            gridPanel.Bounds = new Rectangle(
                grid_panel_x, sep + display_panel_h + sep,
                grid_panel_w, pnl_h - display_panel_h - sep - tasks_panel_h - sep);
        }

        #endregion

        #region ... events reacting: grid navigation, gui clicks ...

        /// <summary>
        /// Focus given to the screen is passed on to the grid.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            gridPanel.grid.Focus();
        }

        /// <summary>
        /// Called by the grid when its row changes, and copies that row into CurrentLineNo. The
        /// guard flag is set for the whole call and cleared in finally, so an exception in the
        /// setter cannot leave navigation blocked. It returns true on every path.
        /// </summary>
        private bool grid_Navigated(QuarofenGrid sender, object rowModel, Form ownerForm)
        {
            // code might be reentered (see setter of CurrentLineNo)
            if (settingLineNoBacauseOfGridNavigation)
            {
                return true;
            }

            // set it
            settingLineNoBacauseOfGridNavigation = true;
            try
            {
                // Only a different row is assigned, which avoids a display refresh when the grid
                // reports the row the screen already holds.
                if (CurrentLineNo != gridPanel.grid.CurrentRowNo)
                {
                    CurrentLineNo = gridPanel.grid.CurrentRowNo;
                }
            }
            finally
            {
                settingLineNoBacauseOfGridNavigation = false;
            }
            return true;
        }

        /// <summary>
        /// Clicks that carry no button, or a button without a command, do nothing.
        /// </summary>
        private void itemsPanel_ButtonClicked(TouchPanel sender, TouchPanel.ButtonClickedEventArgs args)
        {
            if (args.Button != null && args.Button.Command != null)
            {
                handleCommand(args.Button.Command);
            }
        }

        /// <summary>
        /// Keypad buttons use the same dispatch as the keyboard, so a touched digit and a typed
        /// digit behave alike.
        /// </summary>
        private void keypadPanel_ButtonClicked(TouchPanel sender, TouchPanel.ButtonClickedEventArgs args)
        {
            if (args.Button != null && args.Button.Command != null)
            {
                handleCommand(args.Button.Command);
            }
        }

        /// <summary>
        /// Task buttons reach handleCommand with whatever command they were configured with.
        /// </summary>
        private void tasksPanel_ButtonClicked(TouchPanel sender, TouchPanel.ButtonClickedEventArgs args)
        {
            if (args.Button != null && args.Button.Command != null)
            {
                handleCommand(args.Button.Command);
            }
        }

        /// <summary>
        /// A right click on any items-panel button opens the configuration menu for that button.
        /// </summary>
        private void itemsPanel_ButtonRightClicked(TouchPanel sender, TouchPanel.ButtonClickedEventArgs args)
        {
            // make a context menu
            itemsPanelButtonConfiguration(args.Button);
        }




        /// <summary>
        /// Fires after CurrentItemsPanelPageNo changes. Rebuilding the panel shows the new page's
        /// item buttons; the page tabs stay the same.
        /// </summary>
        private void app_CurrentItemsPanelPageNoChanged(object sender, EventArgs e)
        {
            // populate it
            PopulateItemsPanel(itemsPanel);
        }

        /// <summary>
        /// Builds and shows a context menu for configuring items-panel buttons, and does nothing
        /// unless the app allows management. The button's Tag, set by PopulateItemsPanel, decides
        /// the first entries: a page tab gets rename and colour, and an item button gets rename,
        /// code and colour. Every menu also offers font size, rows, columns and page count. Each
        /// choice repopulates the panel and saves the configuration at once.
        /// </summary>
        private void itemsPanelButtonConfiguration(TouchButton button)
        {
            if (!(app.AllowManagement)) return;

            // Make the context menu
            ContextMenu menu = new ContextMenu();
            if (button.Tag is AppModel.ConfigItemsPage)
            {
                AppModel.ConfigItemsPage page = (AppModel.ConfigItemsPage)button.Tag;
                // The delegate captures page, so renaming edits this configuration entry, and the
                // button only shows it after repopulating.
                menu.MenuItems.Add("Μετονομασία...", delegate(Object sender, System.EventArgs e)
                {
                    renamePageButton(page);
                });
                menu.MenuItems.Add(createColorsSubmenu(page.Color,
                    delegate(Object sender, System.EventArgs args)
                    {
                        // The clicked menu item's Tag carries the enum value that
                        // createColorsSubmenu placed there.
                        page.Color = (ButtonColorClass)((MenuItem)sender).Tag;
                        PopulateItemsPanel(itemsPanel);
                        app.SaveConfiguration();
                    }));
            }
            else if (button.Tag is AppModel.ConfigItemButton)
            {
                AppModel.ConfigItemButton item = (AppModel.ConfigItemButton)button.Tag;
                menu.MenuItems.Add("Μετονομασία...", delegate(Object sender, System.EventArgs e)
                {
                    renameItemButton(item);
                });
                // Changing the code also replaces the button's dimension fields with the search
                // result.
                menu.MenuItems.Add("Κωδικός...", delegate(Object sender, System.EventArgs e)
                {
                    changeItemButtonCode(item);
                });
                menu.MenuItems.Add(createColorsSubmenu(item.Color,
                    delegate(Object sender, System.EventArgs args)
                    {
                        item.Color = (ButtonColorClass)((MenuItem)sender).Tag;
                        PopulateItemsPanel(itemsPanel);
                        app.SaveConfiguration();
                    }));
            }
            // A caption of a single dash makes a separator in WinForms menus.
            menu.MenuItems.Add("-");
            // The menu offers font sizes 4 to 20, rows 1 to 20, columns 1 to 10 and pages 1 to 12.
            // PopulateItemsPanel later clamps the stored values to its own, wider bounds.
            menu.MenuItems.Add(createNumericSubmenu("Μέγεθος font", 4, 20, app.Configuration.ItemsPanelFontSize,
                delegate(Object sender, System.EventArgs args)
                {
                    app.Configuration.ItemsPanelFontSize = (int)((MenuItem)sender).Tag;
                    PopulateItemsPanel(itemsPanel);
                    app.SaveConfiguration();
                }));
            menu.MenuItems.Add(createNumericSubmenu("Γραμμές", 1, 20, app.Configuration.ItemsPanelRowsCount,
                delegate(Object sender, System.EventArgs args)
                {
                    // Changing rows or columns changes the button count, which makes
                    // PopulateItemsPanel recreate the panel's buttons.
                    app.Configuration.ItemsPanelRowsCount = (int)((MenuItem)sender).Tag;
                    PopulateItemsPanel(itemsPanel);
                    app.SaveConfiguration();
                }));
            menu.MenuItems.Add(createNumericSubmenu("Στήλες", 1, 10, app.Configuration.ItemsPanelColumnsCount,
                delegate(Object sender, System.EventArgs args)
                {
                    app.Configuration.ItemsPanelColumnsCount = (int)((MenuItem)sender).Tag;
                    PopulateItemsPanel(itemsPanel);
                    app.SaveConfiguration();
                }));
            menu.MenuItems.Add(createNumericSubmenu("Σελίδες", 1, 12, app.Configuration.ItemsPanelPagesCount,
                delegate(Object sender, System.EventArgs args)
                {
                    app.Configuration.ItemsPanelPagesCount = (int)((MenuItem)sender).Tag;
                    PopulateItemsPanel(itemsPanel);
                    app.SaveConfiguration();
                }));
            // Show
            menu.Show(button, new Point(button.Width / 2, button.Height / 2));
        }

        /// <summary>
        /// Makes a submenu with one entry per integer from min to max inclusive, e.g. 1 to 10 gives
        /// ten entries. The current value is checked, and each entry's Tag holds its boxed int,
        /// which the shared handler reads back with (int)Tag to know which entry was picked.
        /// </summary>
        private System.Windows.Forms.MenuItem createNumericSubmenu(string subtitle, int min, int max, int current, EventHandler handler)
        {
            MenuItem submenu = new MenuItem(subtitle);
            for (int i = min; i <= max; i++)
            {
                MenuItem item = new MenuItem(i.ToString());
                item.Checked = (i == current);
                item.Tag = i;
                item.Click += handler;
                submenu.MenuItems.Add(item);
            }
            return submenu;
        }

        /// <summary>
        /// Adds one entry per ButtonColorClass value, captioned with the enum's description text
        /// and tagged with the value itself. All entries share one handler, which reads the Tag.
        /// </summary>
        private System.Windows.Forms.MenuItem createColorsSubmenu(ButtonColorClass current, EventHandler handler)
        {
            MenuItem submenu = new MenuItem();
            submenu.Text = "Χρώμα";
            foreach (ButtonColorClass colorClass in typeof(ButtonColorClass).GetEnumValues())
            {
                MenuItem colorItem = new MenuItem(QuarofenStr.GetEnumDescription(colorClass));
                colorItem.Checked = (colorClass == current);
                colorItem.Tag = colorClass;
                colorItem.Click += handler;
                submenu.MenuItems.Add(colorItem);
            }
            return submenu;
        }

        /// <summary>
        /// Asks for a new caption, starting from the current one. A cancelled box returns before
        /// anything is changed or saved.
        /// </summary>
        private void renamePageButton(AppModel.ConfigItemsPage page)
        {
            string caption = page.Caption;
            if (!Quest.InputBox("Δώστε τίτλο (\\n = νέα γραμμή)", ref caption, 30, FindForm())) return;
            page.Caption = caption;
            PopulateItemsPanel(itemsPanel);
            app.SaveConfiguration();
        }

        /// <summary>
        /// Same flow as renamePageButton, for an item button.
        /// </summary>
        private void renameItemButton(AppModel.ConfigItemButton button)
        {
            string caption = button.Caption;
            if (!Quest.InputBox("Δώστε τίτλο (\\n = νέα γραμμή)", ref caption, 30, FindForm())) return;
            button.Caption = caption;

            PopulateItemsPanel(itemsPanel);
            app.SaveConfiguration();
        }

        /// <summary>
        /// Asks for a code, then resolves it with the search that may show a popup for choosing
        /// among matches. The button then gets the item code plus the colour, size and third
        /// dimension returned. If either step is cancelled or fails, the button stays as it was and
        /// nothing is saved.
        /// </summary>
        private void changeItemButtonCode(AppModel.ConfigItemButton button)
        {
            string initialCode = button.ItemCode;
            if (!Quest.InputBox("Δώστε ή σκανάρετε κωδικό", ref initialCode, 30, FindForm())) return;

            string itemCode = string.Empty;
            string dimColor = string.Empty;
            string dimSize = string.Empty;
            string dim3d = string.Empty;

            ItemCodeSearchStrategy search = new ItemCodeSearchStrategy(app.Environment.EmDatabase);
            if (!search.SearchWithPopup(initialCode, ref itemCode, ref dimColor, ref dimSize, ref dim3d, FindForm()))
            {
                return;
            }

            button.ItemCode = itemCode;
            button.ItemDimColor = dimColor;
            button.ItemDimSize = dimSize;
            button.ItemDim3d = dim3d;

            // A button with no caption is labelled with its item code so it does not show up
            // blank.
            if (button.Caption.Length == 0) button.Caption = itemCode;

            PopulateItemsPanel(itemsPanel);
            app.SaveConfiguration();
        }

        #endregion

        #region ... handle commands ...

        /// <summary>
        /// Maps plain keys to commands. keyData carries modifier bits, so the ranges and equalities
        /// below match only keys pressed without Shift, Ctrl or Alt; those combinations fall
        /// through to the base handler. Each handled key returns true so the grid never receives
        /// it.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData >= Keys.NumPad0 && keyData <= Keys.NumPad9)
            {
                // Number-pad key codes are consecutive, so NumPad7 - NumPad0 gives 7.
                int number = (int)keyData - (int)Keys.NumPad0;
                AppModel.Command cmd = new AppModel.Command(AppModel.CommandType.NumberPressed, number);
                handleCommand(cmd);
                return true;
            }
            
            if (keyData >= Keys.D0 && keyData <= Keys.D9)
            {
                // Top-row digits are handled the same way: D3 - D0 gives 3.
                int number = (int)keyData - (int)Keys.D0;
                AppModel.Command cmd = new AppModel.Command(AppModel.CommandType.NumberPressed, number);
                handleCommand(cmd);
                return true;
            }

            // The decimal, period and comma keys all enter the decimal point, so either separator
            // key works.
            if (keyData == Keys.Decimal || keyData == Keys.OemPeriod || keyData == Keys.Oemcomma)
            { 
                handleCommand(new AppModel.Command(AppModel.CommandType.DecimalPointPressed, null));
                return true;
            }

            // Enter always means looking up the buffer as an item code.
            if (keyData == Keys.Return)                     // enter / keypad enter
            {
                handleCommand(new AppModel.Command(AppModel.CommandType.EnterItemCode, null));
                return true;
            }

            if (keyData == Keys.Multiply)                   // keypad *
            {
                handleCommand(new AppModel.Command(AppModel.CommandType.EnterQty, null));
                return true;
            }
            if (keyData == Keys.Add)                        // keypad +
            {
                handleCommand(new AppModel.Command(AppModel.CommandType.EnterQtyPlus, null));
                return true;
            }
            // Minus is shared. With an empty buffer it lowers the current line's quantity by 1;
            // otherwise it adds a '-' character to the buffer.
            if (keyData == Keys.Subtract)                   // keypad -
            {
                if (EntryBuffer.Length == 0)
                {
                    handleCommand(new AppModel.Command(AppModel.CommandType.EnterQtyMinus, null));
                    return true;
                }
                else
                {
                    handleCommand(new AppModel.Command(AppModel.CommandType.LetterPressed, '-'));
                    return true;
                }
            }

            if (keyData == Keys.Up)
            {
                handleCommand(new AppModel.Command(AppModel.CommandType.LinesGoPrevious, null));
                return true;
            }

            if (keyData == Keys.Down)
            {
                handleCommand(new AppModel.Command(AppModel.CommandType.LinesGoNext, null));
                return true;
            }

            if (keyData == Keys.Back)
            {
                handleCommand(new AppModel.Command(AppModel.CommandType.ClearEntry, null));
                return true;
            }

            // The function keys call the suspend, resume, subtotal and payment handlers directly,
            // without going through handleCommand.
            if (keyData == Keys.F7)
            {
                handleSuspendSale();
                return true;
            }

            if (keyData == Keys.F8)
            {
                handleResumeSale();
                return true;
            }

            if (keyData == Keys.F9)
            {
                handlePartialTotal();
                return true;
            }

            if (keyData == Keys.F10)
            {
                handlePayment();
                return true;
            }

            if (keyData >= Keys.A && keyData <= Keys.Z)
            {
                // Letter key codes are consecutive and equal uppercase ASCII, so Keys.C gives 'A'
                // + 2 = 'C'; letters always enter the buffer in upper case.
                char letter = (char)((int)'A' + ((int)keyData - (int)Keys.A));
                AppModel.Command cmd = new AppModel.Command(AppModel.CommandType.LetterPressed, letter);
                handleCommand(cmd);
                return true;
            }

            // Number-pad divide is entered as a '/' character.
            if (keyData == Keys.Divide)
            {
                handleCommand(new AppModel.Command(AppModel.CommandType.LetterPressed, '/'));
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Leaving for the home screen needs an empty current sale, no suspended sale and a
        /// confirmation. If any check fails, a message is shown and the screen stays.
        /// </summary>
        private void handleExit()
        {
            if (!CurrentSaleEmpty)
            {
                InformationForm.Inform("Υπάρχουν ήδη στην πώληση", this);
                return;
            }

            if (SuspendedSaleExists)
            {
                InformationForm.Inform("Υπάρχει πώληση σε αναμονή", this);
                return;
            }

            if (!ConfirmationForm.Confirm("Εξοδος στην αρχική οθόνη;", this))
            {
                return;
            }

            app.ShowHomeScreen();
        }


        /// <summary>
        /// Refuses a sale with no lines or a zero invoice amount. The sale is committed only when
        /// the payment dialog returns OK; any other result leaves it open and unchanged.
        /// </summary>
        private void handlePayment()
        {
            if (CurrentSaleEmpty || CurrentSale.InvoiceAmount == 0)
            {
                InformationForm.Inform("Η πώληση είναι κενή", this);
                return;
            }

            PaymentForm paymentForm = new PaymentForm(CurrentSale);
            if (paymentForm.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            CommitCurrentSale();
        }

        /// <summary>
        /// Dispatches one command. Digit, letter, point and clear commands only edit EntryBuffer;
        /// the Enter commands consume the buffer, applying it to the current line or adding an
        /// item. Command types with no case here are ignored.
        /// </summary>
        private void handleCommand(AppModel.Command command)
        {
            switch (command.Type)
            {
                case AppModel.CommandType.SalePayment:           // TENDER
                    {
                        handlePayment();
                        return;
                    }
                case AppModel.CommandType.ExitSales:
                    {
                        handleExit();
                        return;
                    }
                case AppModel.CommandType.NumberPressed:        // μια αριθμητική λέξη
                    {
                        // Param is unboxed to the type each command expects: int for digits and
                        // page numbers, char for letters, ConfigItemButton for item buttons. A
                        // mismatched type throws InvalidCastException.
                        int number = (int)command.Param;
                        handleBufferDigit(number);
                        return;
                    }
                case AppModel.CommandType.LetterPressed:        // ένας αλφαριθμητικός χαρακτήρας
                    {
                        char letter = (char)command.Param;
                        handleBufferLetter(letter);
                        return;
                    }
                case AppModel.CommandType.DecimalPointPressed:  // μια τελεία
                    {
                        handleBufferDecimalPoint();
                        return;
                    }
                case AppModel.CommandType.ClearEntry:           // clr
                    {
                        handleClearBuffer();
                        return;
                    }
                case AppModel.CommandType.EnterItemCode:
                    {
                        handleBufferAsItemCode();
                        return;
                    }
                case AppModel.CommandType.EnterUnitPrice:
                    {
                        handleBufferAsUnitPrice();
                        return;
                    }
                case AppModel.CommandType.EnterDiscPercent:     // %
                    {
                        handleBufferAsDisc(false);
                        return;
                    }
                case AppModel.CommandType.EnterDiscAmount:      // -$
                    {
                        handleBufferAsDisc(true);
                        return;
                    }
                case AppModel.CommandType.EnterQty:           // qty
                    {
                        handleBufferAsQty(0);
                        return;
                    }
                case AppModel.CommandType.EnterQtyPlus:           // qty +
                    {
                        handleBufferAsQty(+1);
                        return;
                    }
                case AppModel.CommandType.EnterQtyMinus:            // qty -
                    {
                        handleBufferAsQty(-1);
                        return;
                    }
                case AppModel.CommandType.SuspendSale:          // στο καλαθί F7
                    {
                        handleSuspendSale();
                        return;
                    }
                case AppModel.CommandType.ResumeSuspendedSales: // από το  καλαθί F8
                    {
                        handleResumeSale();
                        return;
                    }
                case AppModel.CommandType.LinesGoPrevious:      // πάνω βελάκι
                    {
                        handlePreviousLineNo();
                        return;
                    }
                case AppModel.CommandType.LinesGoNext:          // κάτω βελάκι
                    {
                        handleNextLineNo();
                        return;
                    }
                case AppModel.CommandType.LinesDeleteCurrent:
                    {
                        handleDeleteCurrentLine();
                        return;
                    }
                case AppModel.CommandType.DiscardSale:
                    {
                        handleDiscardSale();
                        return;
                    }
                case AppModel.CommandType.ItemsPanelPageSelect: // καρτέλες
                    {
                        handleItemsPanelPage((int)command.Param);
                        return;
                    }
                case AppModel.CommandType.ItemsPanelItemSelect:  // κουμπιά
                    {
                        handleItemsPanelItem((AppModel.ConfigItemButton)command.Param);
                        return;
                    }
                case AppModel.CommandType.SubTotal:              // SUBT F9
                    {
                        handlePartialTotal();
                        return;
                    }
                case AppModel.CommandType.PriceCheck:           // ρωτα τιμή
                    {
                        handlePrice();
                        return;
                    }
                case AppModel.CommandType.WithdrawCashFromDrawer:
                    {
                        handleWithdrawal();
                        return;
                    }
                case AppModel.CommandType.AddCashToDrawer:
                    {
                        handleDeposit();
                        return;
                    }
                case AppModel.CommandType.StockCheck:
                    {
                        return;
                    }
                case AppModel.CommandType.FindItem:
                    {
                        return;
                    }
            }
        }


        /// <summary>
        /// Appends the digit and shows the whole buffer in the large display line.
        /// </summary>
        private void handleBufferDigit(int number)
        {
            EntryBuffer += number.ToString();
            InfoLineBig = EntryBuffer;
        }

        private void handleBufferLetter(char letter)
        {
            EntryBuffer += letter.ToString();
            InfoLineBig = EntryBuffer;
        }

        /// <summary>
        /// Allows only one point: with '12.5' in the buffer, a second point leaves it unchanged,
        /// though the display is still refreshed.
        /// </summary>
        private void handleBufferDecimalPoint()
        {
            if (!EntryBuffer.Contains("."))
            { 
                EntryBuffer += ".";
            }
            InfoLineBig = EntryBuffer;
        }

        private void handleClearBuffer()
        {
            EntryBuffer = string.Empty;
            InfoLineBig = EntryBuffer;
        }

        /// <summary>
        /// With an empty buffer, Enter does nothing.
        /// </summary>
        private void handleBufferAsItemCode()
        {
            if (entryBuffer.Length == 0) return;
            this.AddUsingScannedCode(entryBuffer);
        }

        /// <summary>
        /// Sets the current line's unit price from the buffer, recalculates the line and then the
        /// sale, clears the buffer, and reassigns CurrentLineNo to redisplay the line. It needs
        /// both text in the buffer and a current line.
        /// </summary>
        private void handleBufferAsUnitPrice()
        {
            if (entryBuffer.Length == 0) return;
            if (currentSaleLine == null) return;

            decimal price = Tools.ToDecimal(entryBuffer);
            currentSaleLine.MixedUnitPrice = price;
            currentSaleLine.Recalculate();
            currentSale.Recalculate();

            EntryBuffer = string.Empty;
            CurrentLineNo = CurrentLineNo;
        }

        /// <summary>
        /// A modificationSign of 0 sets the quantity from the buffer; +1 or -1 adds or subtracts
        /// the buffer's value, or 1 when the buffer is empty. With quantity 3, buffer '2' and
        /// minus, the result is 1. With quantity 1, buffer '5' and minus, the -4 is raised to 0.
        /// </summary>
        private void handleBufferAsQty(int modificationSign)
        {
            if (currentSaleLine == null) return;

            if (modificationSign == 0)
            {
                if (entryBuffer.Length == 0) return;
                decimal qty = Tools.ToDecimal(entryBuffer);
                currentSaleLine.Qty = qty;
            }
            else // modification: rel plus or minus
            {
                decimal modifBy = entryBuffer.Length == 0 ? 1 : Tools.ToDecimal(entryBuffer);
                currentSaleLine.Qty += (modifBy * (decimal)modificationSign);
                if (currentSaleLine.Qty < 0) currentSaleLine.Qty = 0;
            }

            currentSaleLine.Recalculate();
            currentSale.Recalculate();

            EntryBuffer = string.Empty;
            CurrentLineNo = CurrentLineNo;
        }

        /// <summary>
        /// Turns the buffer into a line discount percentage, taken either directly or from an
        /// amount, then recalculates and redisplays like the price and quantity handlers.
        /// </summary>
        private void handleBufferAsDisc(bool asAmount)
        {
            if (entryBuffer.Length == 0) return;
            if (currentSaleLine == null) return;

            decimal value = Tools.ToDecimal(entryBuffer);
            decimal discPerCent = 0;

            if (asAmount)
            {
                if (currentSaleLine.MixedExtPrice != 0)
                {
                    // An amount is turned into a percentage of the line's undiscounted price,
                    // derived from the current extended price and discount.
                    // With an extended price of 50, an amount of 5 gives 5 * (100/50) = 10%. With
                    // an extended price of 0 the discount becomes 0.
                    discPerCent = value * ((100 - currentSaleLine.DiscountPerCent) / currentSaleLine.MixedExtPrice);
                }
            }
            else
            {
                discPerCent = value;
            }
            // In percent mode the typed value is used unchanged, e.g. buffer '15' sets a 15%
            // discount.
            currentSaleLine.DiscountPerCent = discPerCent;
            currentSaleLine.Recalculate();
            currentSale.Recalculate();

            EntryBuffer = string.Empty;
            CurrentLineNo = CurrentLineNo;
        }

        /// <summary>
        /// Only one sale can wait, so suspending needs no sale already waiting and a current sale
        /// with lines.
        /// </summary>
        private void handleSuspendSale()
        {
            if (SuspendedSaleExists)
            {
                InformationForm.Inform("Υπάρχει ήδη πώληση σε αναμονή", this);
                return;
            }

            if (CurrentSaleEmpty)
            {
                InformationForm.Inform("Η τρέχουσα πώληση είναι κενή", this);
                return;
            }

            SuspendCurrentSale();
        }

        /// <summary>
        /// Resuming needs an empty current sale, so it never overwrites lines, and a sale that is
        /// waiting.
        /// </summary>
        private void handleResumeSale()
        {
            if (!CurrentSaleEmpty)
            {
                InformationForm.Inform("Η τρέχουσα πώληση δεν είναι κενή", this);
                return;
            }

            if (!SuspendedSaleExists)
            {
                InformationForm.Inform("Δεν υπάρχει πώληση σε αναμονή", this);
                return;
            }

            ResumeSuspendedSale();
        }

        /// <summary>
        /// A sale with lines is reset only after confirmation; an empty one is reset at once.
        /// </summary>
        private void handleDiscardSale()
        {
            if (CurrentSale.Lines.Count > 0 &&
                !ConfirmationForm.Confirm("Να μηδενιστεί η τρέχουσα πώληση;", this))
            { 
                return;
            }

            ResetSale();
        }

        /// <summary>
        /// Moves up one line; because CurrentLineNo clamps, the index stays at 0 on the first line.
        /// </summary>
        public void handlePreviousLineNo()
        {
            CurrentLineNo -= 1;
        }

        /// <summary>
        /// On the last line the clamp keeps the index where it is.
        /// </summary>
        public void handleNextLineNo()
        {
            CurrentLineNo += 1;
        }

        /// <summary>
        /// Deletes the current line after confirmation. Reassigning CurrentLineNo afterwards clamps
        /// and refreshes: deleting index 2 of 3 lines leaves 2 lines, and the index becomes 1.
        /// </summary>
        public void handleDeleteCurrentLine()
        {
            // Guards against the empty sale, where the index is 0 but no line exists.
            if (CurrentLineNo < 0 || CurrentLineNo >= CurrentSale.Lines.Count)
            {
                return;
            }

            if (!ConfirmationForm.Confirm("Διαγραφή της γραμμής;", this))
            {
                return;
            }

            CurrentSale.Lines.RemoveAt(CurrentLineNo);
            CurrentSale.Recalculate();

            CurrentLineNo = CurrentLineNo;
        }

        /// <summary>
        /// Subtotal replaces the current-line display with the line count, quantity sum and amount
        /// of the whole sale.
        /// </summary>
        private void handlePartialTotal()
        {
            PresentSaleInfo();
        }

        /// <summary>
        /// Page buttons carry their index. Assigning it raises the page event, which repopulates
        /// the items panel.
        /// </summary>
        private void handleItemsPanelPage(int page)
        {
            CurrentItemsPanelPageNo = page;
        }


        /// <summary>
        /// An item button with no code does nothing; otherwise the item is added with the button's
        /// stored dimensions.
        /// </summary>
        private void handleItemsPanelItem(AppModel.ConfigItemButton button)
        {
            if (button == null || button.ItemCode == null || button.ItemCode.Length == 0) return;

            AddItem(button.ItemCode, button.ItemDimColor, button.ItemDimSize, button.ItemDim3d);
        }

        /// <summary>
        /// Loops asking for a barcode or item code until one is found or the entry dialog is
        /// cancelled. For a found code it shows the item code, description, any non-empty
        /// dimensions and item.Price, then returns. An unknown code shows a message and asks again.
        /// </summary>
        private void handlePrice()
        {
            while (true)
            {
                string barcode = string.Empty;
                if (!DataEntryForm.GetString("Εύρεση τιμής", "Barcode ή κωδικός είδους", this, ref barcode))
                {
                    return;
                }

                string itemCode = string.Empty;
                string dimColor = string.Empty;
                string dimSize = string.Empty;
                string dim3d = string.Empty;

                ItemCodeSearchStrategy search = new ItemCodeSearchStrategy(app.Environment.EmDatabase);
                if (search.SearchWithoutPopup(barcode, ref itemCode, ref dimColor, ref dimSize, ref dim3d))
                {
                    ItemRec item = app.Environment.EmDatabase.Items.LoadRec(itemCode);
                    string report = item.Item + "\r\n" + item.Descrip + "\r\n";
                    if (dimColor.Length > 0)
                        report += "Χρώμα: " + dimColor + "   ";
                    if (dimSize.Length > 0)
                        report += "Μέγεθος: " + dimSize + "   ";
                    if (dim3d.Length > 0)
                    {
                        // Items can name their third dimension; when the title is empty a short
                        // default label is used instead.
                        string title = item.Dimensions3DTitle.Length > 0 ? item.Dimensions3DTitle : "Δ.3";
                        report += title + ": " + dim3d + "   ";
                    }
                    report += "\r\n";
                    report += "Τ.Μ.: " + EvriRio.Cv.ToString(item.Price);
                    InformationForm.Inform(report, this);
                    return;
                }

                InformationForm.Inform("Ο κωδικός δεν βρέθηκε: " + barcode, this);
                entryBuffer = string.Empty;
            }
        }
        #endregion

        #region ... properties / ItemsPanel ...

        /// <summary>
        /// Adds the entered amount to the current register's shift withdrawals and stores the
        /// register. A cancelled entry changes nothing.
        /// </summary>
        private void handleWithdrawal()
        {
            decimal amount = new decimal();
            if (!DataEntryForm.GetNumber("Ανάληψη μετρητών", "Ποσό", this, ref amount)) return;

            app.CurrentRegister.ShiftWithdrawals += amount;
            app.CurrentRegister.Update();
        }

        /// <summary>
        /// Deposits work the same way, on ShiftDeposits.
        /// </summary>
        private void handleDeposit()
        {
            decimal amount = new decimal();
            if (!DataEntryForm.GetNumber("Κατάθεση μετρητών", "Ποσό", this, ref amount)) return;

            app.CurrentRegister.ShiftDeposits += amount;
            app.CurrentRegister.Update();
        }



        /// <summary>
        /// Δείκτης (από 0) στο app.Configuration.ItemsPanelConfigPages
        /// </summary>
        public int CurrentItemsPanelPageNo
        {
            get { return currentItemsPanelPageNo; }
            // The event fires only on a real change, so selecting the tab already shown does not
            // rebuild the panel.
            set 
            { 
                if (value != currentItemsPanelPageNo)
                {
                    currentItemsPanelPageNo = value;
                    if (CurrentItemsPanelPageNoChanged != null)
                    {
                        CurrentItemsPanelPageNoChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// The constructor subscribes to this event to repopulate the items panel.
        /// </summary>
        public event EventHandler CurrentItemsPanelPageNoChanged;



        /// <summary>
        /// Populate Items Panel
        /// Number of Buttons: A Pages και Β είδη 
        /// Total Buttons: rows * columns 
        /// Items Buttons: total_buttons - pages = rows * columns - A
        /// </summary>
        public void PopulateItemsPanel(SalesItemsPanel panel)
        {
            // font
            if (panel.Font.Size != app.Configuration.ItemsPanelFontSize)
            {
                // A new Font is made only when the size differs, and it keeps the current family.
                panel.Font = new Font(panel.Font.FontFamily, app.Configuration.ItemsPanelFontSize);
            }

            // pause paint
            panel.SuspendLayout();


            // Create or recreate
            if (panel.Count != app.Configuration.ItemsPanelRowsCount * app.Configuration.ItemsPanelColumnsCount)
            {
                // Buttons are recreated only when the panel's count differs from rows times
                // columns, e.g. 4 rows by 3 columns needs 12. Otherwise the existing buttons are
                // reused, and only their text, colour, tag and command change below.
                panel.Rows.Clear();
                panel.Controls.Clear();
                for (int r = 0; r < app.Configuration.ItemsPanelRowsCount; r++)
                {
                    for (int c = 0; c < app.Configuration.ItemsPanelColumnsCount; c++)
                    {
                        panel[r, c] = new UiLib.TouchButton();
                    }
                }
            }


            // Normalize params
            app.Configuration.ItemsPanelPagesCount = Math.Min(20, Math.Max(1, app.Configuration.ItemsPanelPagesCount));
            // The stored configuration is corrected in place: pages to 1..20, and rows and columns
            // to 1..50.
            app.Configuration.ItemsPanelRowsCount = Math.Min(50, Math.Max(1, app.Configuration.ItemsPanelRowsCount));
            app.Configuration.ItemsPanelColumnsCount = Math.Min(50, Math.Max(1, app.Configuration.ItemsPanelColumnsCount));
            // Keeps the page index within the page count, so lowering the page count moves the
            // view to the last remaining page. If this changes the index, the page event runs
            // PopulateItemsPanel again from inside this call.
            CurrentItemsPanelPageNo = Math.Min(app.Configuration.ItemsPanelPagesCount - 1, Math.Max(0, CurrentItemsPanelPageNo));


            // pass thru panel buttons
            int pageButtonsCount = app.Configuration.ItemsPanelColumnsCount * app.Configuration.ItemsPanelRowsCount;
            // Item slots are the buttons left after the page tabs: 12 buttons with 3 pages give 9
            // item slots. With as many pages as buttons or more, every button is a page tab.
            int itemButtonsCount = pageButtonsCount - app.Configuration.ItemsPanelPagesCount;
            int itemsUsedCount = 0;
            int pagesUsedCount = 0;
            for (int r = 0; r < app.Configuration.ItemsPanelRowsCount; r++)
            {
                for (int c = 0; c < app.Configuration.ItemsPanelColumnsCount; c++)
                {
                    // Page Buttons
                    TouchButton panel_button = panel[r, c];
                    // Buttons are visited row by row, so the first page-count buttons become tabs;
                    // with 3 columns and 3 pages, that is the whole first row.
                    if (pagesUsedCount < app.Configuration.ItemsPanelPagesCount)
                    {

                        // Page Button: Search the page, add it if not present
                        while (app.Configuration.ItemsPanelConfigPages.Count <= pagesUsedCount)
                        {
                            // The configuration's page list grows on demand, so a higher page
                            // count never indexes past its end.
                            app.Configuration.ItemsPanelConfigPages.Add(new AppModel.ConfigItemsPage());
                        }
                        AppModel.ConfigItemsPage configuredPageButton = app.Configuration.ItemsPanelConfigPages[pagesUsedCount];

                        // Page Button: Present its properties
                        panel_button.Text = configuredPageButton.Caption;
                        panel_button.ColorClass = configuredPageButton.Color;
                        panel_button.Tag = configuredPageButton;
                        // The command's Param is the page index, which handleItemsPanelPage
                        // assigns to CurrentItemsPanelPageNo.
                        panel_button.Command = new AppModel.Command(AppModel.CommandType.ItemsPanelPageSelect, pagesUsedCount);

                        pagesUsedCount += 1;

                        continue;
                    }

                    // Item Buttons: Search the item, add it if not present
                    while (app.Configuration.ItemsPanelConfigPages[CurrentItemsPanelPageNo].Buttons.Count <= itemButtonsCount)
                    {
                        // The current page's button list grows until it has more entries than item
                        // slots, e.g. 10 entries for 9 slots, so Buttons[itemsUsedCount] always
                        // exists.
                        app.Configuration.ItemsPanelConfigPages[CurrentItemsPanelPageNo].Buttons.Add(new AppModel.ConfigItemButton());
                    }
                    AppModel.ConfigItemButton configuredItemButton = app.Configuration.ItemsPanelConfigPages[CurrentItemsPanelPageNo].Buttons[itemsUsedCount];

                    // Item Button: Present its properties
                    panel_button.Text = configuredItemButton.Caption;
                    panel_button.ColorClass = configuredItemButton.Color;
                    panel_button.Tag = configuredItemButton;
                    // The command carries the configuration entry itself, so a click reads the
                    // entry's current code and dimensions.
                    panel_button.Command = new AppModel.Command(AppModel.CommandType.ItemsPanelItemSelect, configuredItemButton);

                    // Counter
                    itemsUsedCount += 1;
                }
            }

            // resume paint
            panel.ResumeLayout();
            // ResumeLayout only runs a layout that was requested while suspended. PerformLayout
            // lays the buttons out again even when none was.
            panel.PerformLayout();
        }

        #endregion

        #region ... simple actions (suspend, resume, commit, reset ...

        /// <summary>
        /// A suspended sale exists exactly when the reference is set; ResumeSuspendedSale clears
        /// it.
        /// </summary>
        public bool SuspendedSaleExists { get { return suspendedSale != null; } }
        /// <summary>
        /// Empty means no lines, whatever the header holds.
        /// </summary>
        public bool CurrentSaleEmpty { get { return currentSale.Lines.Count == 0; } }

        /// <summary>
        /// Parks the current sale. A new record takes the current header through CopyFrom and the
        /// current lines through AddRange, and only after that is the current sale cleared, so the
        /// order of these steps keeps the lines. The display then shows the emptied sale's totals.
        /// </summary>
        public void SuspendCurrentSale()
        {
            suspendedSale = (RetailSaleRec)app.Environment.EmDatabase.RetailSales.Create();
            suspendedSale.Clear();
            suspendedSale.ClearLines();

            suspendedSale.CopyFrom(currentSale);
            suspendedSale.Lines.AddRange(currentSale.Lines);

            currentSale.Clear();
            currentSale.ClearLines();
            // No line is current once the sale is emptied.
            currentSaleLine = null;
            currentSale.Recalculate();

            PresentSaleInfo();
        }

        /// <summary>
        /// Reverses suspending: the current sale is cleared, filled from the suspended sale's
        /// header and lines, recalculated, and the suspended reference is dropped. No current line
        /// is reselected here; the display shows the sale totals.
        /// </summary>
        public void ResumeSuspendedSale()
        {
            currentSale.Clear();
            currentSale.ClearLines();

            currentSale.CopyFrom(suspendedSale);
            currentSale.Lines.AddRange(suspendedSale.Lines);
            currentSale.Recalculate();
            suspendedSale = null;

            PresentSaleInfo();
        }

        /// <summary>
        /// Resolves the entered code without a popup and adds the item. The lookup reads the
        /// entryBuffer field, and the buffer is cleared through that field, which raises no
        /// EntryBuffer change notice.
        /// </summary>
        public void AddUsingScannedCode(string code)
        {
            // search by barcode
            // present items choose if ambiguous
            string itemCode = string.Empty;
            string dimColor = string.Empty;
            string dimSize = string.Empty;
            string dim3d = string.Empty;

            ItemCodeSearchStrategy search = new ItemCodeSearchStrategy(app.Environment.EmDatabase);
            if (!search.SearchWithoutPopup(entryBuffer, ref itemCode, ref dimColor, ref dimSize, ref dim3d))
            {
                InformationForm.Inform("Ο κωδικός δεν βρέθηκε: " + entryBuffer, this);
                entryBuffer = string.Empty;
                return;
            }

            AddItem(itemCode, dimColor, dimSize, dim3d);
            entryBuffer = string.Empty;
        }

        /// <summary>
        /// Loads the item and builds a new sale line with its description, dimensions and tax code.
        /// It takes price and discount from the register's settings, then adds the line and makes
        /// it current. An unknown item shows a message, clears the buffer and adds nothing.
        /// </summary>
        public void AddItem(string itemCode, string dimColor, string dimSize, string dim3d)
        {
            // search global (Em) item
            var item = app.Environment.EmDatabase.Items.LoadRec(itemCode);
            if (item == null)
            {
                InformationForm.Inform("Το είδος δεν βρέθηκε: " + itemCode, this);
                EntryBuffer = string.Empty;
                return;
            }

            currentSaleLine = (RetailSaleLineRec)app.Environment.EmDatabase.RetailSaleLines.Create();
            currentSaleLine.Item = item.Item;
            currentSaleLine.Descrip = item.Descrip;
            currentSaleLine.DimColor = dimColor;
            currentSaleLine.DimSize = dimSize;
            currentSaleLine.Dim3D = dim3d;
            currentSaleLine.TaxCode = item.TaxCode1;

            // A new line with quantity 0 gets 1, so adding an item sells one unit.
            if (currentSaleLine.Qty == 0)
            { 
                currentSaleLine.Qty = 1;
            }

            // The first price code set on the register decides the unit price; with none set, the
            // price is 0.
            if (app.CurrentRegister.PriceCode_Price1)
            {
                currentSaleLine.MixedUnitPrice = item.Price;
            }
            else if (app.CurrentRegister.PriceCode_Price2)
            {
                currentSaleLine.MixedUnitPrice = item.Price2;
            }
            else if (app.CurrentRegister.PriceCode_Price3)
            {
                currentSaleLine.MixedUnitPrice = item.Price3;
            }
            else if (app.CurrentRegister.PriceCode_Price4)
            {
                currentSaleLine.MixedUnitPrice = item.Price4;
            }
            else if (app.CurrentRegister.PriceCode_Price5)
            {
                currentSaleLine.MixedUnitPrice = item.Price5;
            }
            else if (app.CurrentRegister.PriceCode_Retail)
            {
                currentSaleLine.MixedUnitPrice = item.RetailPrice;
            }
            else if (app.CurrentRegister.PriceCode_Internet)
            {
                currentSaleLine.MixedUnitPrice = item.InternetPrice;
            }
            else
            { 
                currentSaleLine.MixedUnitPrice = 0;
            }

            // The discount follows the register's discount code, and OneAndTwo adds both rates,
            // e.g. 10 and 5 give 15%; with no code set the discount is 0.
            if (app.CurrentRegister.DiscountCode_OneOnly)
            {
                currentSaleLine.DiscountPerCent = item.DiscountRate;
            }
            else if (app.CurrentRegister.DiscountCode_TwoOnly)
            {
                currentSaleLine.DiscountPerCent = item.DiscountRate2;
            }
            else if (app.CurrentRegister.DiscountCode_OneAndTwo)
            {
                currentSaleLine.DiscountPerCent = item.DiscountRate + item.DiscountRate2;
            }
            else
            {
                currentSaleLine.DiscountPerCent = 0;
            }

            currentSaleLine.Recalculate();
            // The line is added only if the list does not already hold it.
            if (!currentSale.Lines.Contains(currentSaleLine))
            {
                currentSale.Lines.Add(currentSaleLine);
            }
            currentSale.Recalculate();

            // Selecting the line by index refreshes the info lines for it.
            CurrentLineNo = CurrentSale.Lines.IndexOf(currentSaleLine);

            // The info lines are saved here and restored below, so the display keeps what the
            // previous assignment produced.
            string i1 = InfoLine1;
            string i2 = InfoLine2;
            string i3 = InfoLineBig;
            // Count is one past the last index, so the setter clamps it to Count-1, the last line.
            CurrentLineNo = CurrentSale.Lines.Count;
            InfoLine1 = i1;
            InfoLine2 = i2;
            InfoLineBig = i3;
        }

        /// <summary>
        /// Saves the sale through the app, prints it, then resets the screen. Without a register an
        /// exception is thrown before anything is saved.
        /// </summary>
        public void CommitCurrentSale()
        {
            if (app.CurrentRegister == null)
            {
                throw new Exception("No Register selected");
            }

            try
            {
                // If saving fails, the sale stays open with its lines so it can be paid again.
                app.SaveRetailSale(app.CurrentRegister, CurrentSale);
            }
            catch (Exception ex)
            {
                InformationForm.Inform("Σφάλμα κατά την αποθήκευση:\r\n" + ex.Message, this);
                return;
            }

            // A Windows printer with an empty name means no receipt: the operator is told, and the
            // saved sale is still reset.
            if (app.CurrentRegister.ReceiptPrintDeviceType_WindowsPrinter
                && app.CurrentRegister.ReceiptWindowsPrinterName.Length == 0)
            {
                InformationForm.Inform("Η απόδειξη δεν θα τυπωθεί,\r\nδεν έχει επιλεχθεί εκτυπωτής αποδείξεων", this);
            }
            else
            {
                try
                {
                    app.PrintRetailSale(app.CurrentRegister, CurrentSale);
                }
                catch (Exception ex)
                {
                    InformationForm.Inform(
                        "Η συναλλαγή αποθηκεύτηκε,\r\nαλλά παρουσιάστηκε σφάλμα κατά την εκτύπωση:\r\n" + ex.Message, this);
                    // The sale was already saved, so a print error only warns and still resets the
                    // screen.
                    ResetSale();
                    return;
                }
            }
            
            ResetSale();
        }

        /// <summary>
        /// Clears lines and header, recalculates, and shows the sale totals; the suspended sale is
        /// left untouched.
        /// </summary>
        public void ResetSale()
        {
            currentSale.Lines.Clear();
            currentSale.Clear();
            currentSale.Recalculate();

            PresentSaleInfo();
        }


        public void PresentLineInfo()
        {
            if (CurrentSaleLine != null)
            {
                InfoLine1 = CurrentSaleLine.Descrip;
                string s2 = string.Empty;
                if (CurrentSaleLine.Qty != 1) s2 += EvriRio.Cv.ToString(CurrentSaleLine.Qty) + " x ";
                s2 += EvriRio.Cv.ToString(CurrentSaleLine.MixedUnitPrice);
                if (CurrentSaleLine.DiscountPerCent != 0) s2 += " - " + EvriRio.Cv.ToString(CurrentSaleLine.DiscountPerCent) + "%";
                InfoLine2 = s2;
                InfoLineBig = Cv.ToString(currentSaleLine.MixedExtPrice, 2);
            }
            else
            {
                InfoLine1 = string.Empty;
                InfoLine2 = string.Empty;
                InfoLineBig = string.Empty;
            }
        }

        /// <summary>
        /// Shows the whole sale: line count, sum of quantities and invoice amount.
        /// </summary>
        public void PresentSaleInfo()
        {
            InfoLine1 = "Γραμμές " + currentSale.Lines.Count; 
            InfoLine2 = "Συνολο ποσότητας " + EvriRio.Cv.ToString(currentSale.GetQtysSum());
            InfoLineBig = EvriRio.Cv.ToString(currentSale.InvoiceAmount, 2);
        }


        #endregion

        #region ... INotifyPropertyChanged ...
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the property name; with no subscribers it does nothing.
        /// </summary>
        protected virtual void onPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }  
        }
        #endregion










        #region ... designer generated code ...
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Panels created in InitializeComponent. OnLayout replaces their designer positions and
        /// sizes.
        /// </summary>
        private SalesTasksPanel tasksPanel;
        private SalesKeypadPanel keypadPanel;
        private SalesDisplayPanel displayPanel;
        private SalesItemsPanel itemsPanel;
        private SalesGridPanel gridPanel;
        
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container; base.Dispose disposes the child
            // controls through the Controls collection.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gridPanel = new Retail.Ui.SalesGridPanel();
            this.itemsPanel = new Retail.Ui.SalesItemsPanel();
            this.displayPanel = new Retail.Ui.SalesDisplayPanel();
            this.keypadPanel = new Retail.Ui.SalesKeypadPanel();
            this.tasksPanel = new Retail.Ui.SalesTasksPanel();
            this.SuspendLayout();
            // 
            // gridPanel
            // 
            this.gridPanel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gridPanel.Location = new System.Drawing.Point(252, 108);
            this.gridPanel.Margin = new System.Windows.Forms.Padding(4);
            this.gridPanel.Name = "gridPanel";
            this.gridPanel.ShowDimensionsColumns = true;
            this.gridPanel.ShowDiscountColumns = true;
            this.gridPanel.Size = new System.Drawing.Size(456, 300);
            this.gridPanel.TabIndex = 2;
            // 
            // itemsPanel
            // 
            this.itemsPanel.Location = new System.Drawing.Point(0, 108);
            this.itemsPanel.Name = "itemsPanel";
            this.itemsPanel.Size = new System.Drawing.Size(240, 432);
            this.itemsPanel.TabIndex = 1;
            // 
            // displayPanel
            // 
            this.displayPanel.BackColor = System.Drawing.SystemColors.ControlDark;
            this.displayPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.displayPanel.Line1 = "OLD HOLDBORN Κίτρινος";
            this.displayPanel.Line2 = "1 x 12.55";
            this.displayPanel.LineLarge = "0,00 ";
            this.displayPanel.Location = new System.Drawing.Point(0, 0);
            this.displayPanel.Margin = new System.Windows.Forms.Padding(5);
            this.displayPanel.Name = "displayPanel";
            this.displayPanel.Padding = new System.Windows.Forms.Padding(8);
            this.displayPanel.Size = new System.Drawing.Size(960, 96);
            this.displayPanel.TabIndex = 0;
            // 
            // keypadPanel
            // 
            this.keypadPanel.Location = new System.Drawing.Point(720, 108);
            this.keypadPanel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.keypadPanel.Name = "keypadPanel";
            this.keypadPanel.Size = new System.Drawing.Size(240, 300);
            this.keypadPanel.TabIndex = 3;
            // 
            // tasksPanel
            // 
            this.tasksPanel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tasksPanel.Location = new System.Drawing.Point(252, 420);
            this.tasksPanel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tasksPanel.Name = "tasksPanel";
            this.tasksPanel.Size = new System.Drawing.Size(708, 120);
            this.tasksPanel.TabIndex = 4;
            // 
            // SalesScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.gridPanel);
            this.Controls.Add(this.itemsPanel);
            this.Controls.Add(this.displayPanel);
            this.Controls.Add(this.keypadPanel);
            this.Controls.Add(this.tasksPanel);
            this.Font = new System.Drawing.Font("Tahoma", 14.25F);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "SalesScreen";
            this.Size = new System.Drawing.Size(960, 540);
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }
}
