/*
 * Owner-drawn Windows Forms grid that binds to a model object, reads an IList from the property
 * named by AttributeName, and paints that list as rows and columns with its own headers,
 * scrollbars, frozen columns, selection, quick find and in-place editing. Bind hands the model to
 * modelBinder; its AfterBind calls bindList, which binds listBinder; every list event then runs
 * onDataChanged, which calls PerformLayout. OnLayout sizes the scrollbars and invalidates, and
 * OnPaint draws the grid. The vertical scrollbar value is the top visible row and the horizontal
 * value is the pixel offset of the unfrozen columns. The current row and column live in
 * _currentRowNo and _currentColNo; their setters call onNavigated, which scrolls the cell into
 * view and raises Navigated. Edits, clipboard actions and row moves go through commandManager so
 * Undo and Redo can replay them.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Collections;
using System.ComponentModel;
using EvriRio.DataBinding;

namespace EvriRio {
    /// <summary>
    /// Keyboard, mouse and context-menu actions all end in the public Go*, Select*, Scroll* and
    /// edit methods, and those methods read and write the same row, column and scroll state. A
    /// change to the current cell therefore always passes through the CurrentRowNo and CurrentColNo
    /// setters.
    /// </summary>
    public class QuarofenGrid : Control, IBindingControl {
        /// <summary>
        /// vscrollBar.Value doubles as TopVisibleRow, an absolute row index, while hscrollBar.Value
        /// doubles as ViewportLeftOffset, a pixel offset. OnLayout resets both ranges whenever
        /// rows, columns or size change.
        /// </summary>
        private VScrollBar     vscrollBar;
        private HScrollBar     hscrollBar;
        
        /// <summary>
        /// Every change to the data (commit edit, copy, delete selections, paste, insert row, move
        /// row) is wrapped in a command and run through Execute; Undo and Redo delegate to this
        /// same instance.
        /// </summary>
        private QuarofenGridCommandManager commandManager;
        /// <summary>
        /// Characters typed in quick-find mode accumulate here. Each keypress restarts
        /// quickFindTimer, so the expression is cleared 3000 ms after the last character.
        /// </summary>
        private string quickFindExpression;
        private Timer  quickFindTimer;
        
        /// <summary>
        /// StartEditing returns early while this is null; otherwise it calls Create to get the
        /// working object that an edit session fills in.
        /// </summary>
        public IObjectFactory ModelFactory;
        
        /// <summary>
        /// initializeComponent replaces this instance with one whose ListChanged handler is
        /// subscribed, and only that second instance triggers relayout.
        /// </summary>
        private QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
        /// <summary>
        /// Name of the property on the bound model whose value must be an IList; bindList throws if
        /// the property is missing or has another type.
        /// </summary>
        private string attributeName = string.Empty;
        /// <summary>
        /// modelBinder watches the outer model object, and listBinder watches the list read from
        /// its AttributeName property.
        /// </summary>
        private ReflectionBinder modelBinder = new ReflectionBinder();
        private ReflectionListBinder listBinder = new ReflectionListBinder();
        
        /// <summary>
        /// Defaults used until measureFont recomputes both from the real font; rowHeight is the
        /// pixel height of every data row and also feeds the header height.
        /// </summary>
        private int rowHeight = 22;
        private int charWidth = 9;
        
        #region Constructor
        /// <summary>
        /// initializeComponent runs first so that the columns, scrollbars and selection list exist
        /// before any binder event can reach the handlers subscribed below.
        /// </summary>
        public QuarofenGrid() {
            initializeComponent();

            // Binding the model binds the list. Unbinding the model unbinds the list. A change to
            // the list property itself rebinds the list.
            modelBinder.AfterBind         += modelBinder_AfterBind;
            modelBinder.AfterUnbind       += modelBinder_AfterUnbind;
            modelBinder.PropertyChanged   += modelBinder_PropertyChanged;
        
            // All four list events end in onDataChanged, so adding, removing or editing an item
            // re-clamps the current row and re-lays out the grid.
            listBinder.AfterBind          += listBinder_AfterBind;
            listBinder.AfterUnbind        += listBinder_AfterUnbind;
            listBinder.CollectionChanged     += listBinder_CollectionChanged;
            listBinder.CollectionItemChanged += listBinder_CollectionItemChanged;
        }
        void initializeComponent() {
            // UserPaint and double buffering let OnPaint draw everything off-screen in one pass.
            // Selectable lets the control take focus and receive key events.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.Selectable, true);
            this.Anchor = AnchorStyles.Left 
                | AnchorStyles.Top 
                | AnchorStyles.Right 
                | AnchorStyles.Bottom;
            
            columns = new QuarofenGridColumnCollection();
            columns.ListChanged  += columns_ListChanged;
            
            // The scrollbars are child controls whose positions are set in OnLayout. Their ranges
            // start at zero, so nothing scrolls until data is bound and laid out.
            vscrollBar = new VScrollBar();
            hscrollBar = new HScrollBar();
            Controls.Add(vscrollBar);
            Controls.Add(hscrollBar);
            vscrollBar.Minimum = 0;
            vscrollBar.Maximum = 0;
            vscrollBar.Value   = 0;
            hscrollBar.Minimum = 0;
            hscrollBar.Maximum = 0;
            hscrollBar.Value   = 0;
            vscrollBar.ValueChanged += vscrollBar_ValueChanged;
            hscrollBar.ValueChanged += hscrollBar_ValueChanged;
            
            // A fresh list with CollectionChanged subscribed replaces the field initializer's
            // list, so any change to the selection triggers a repaint.
            selectedModels = new BindableList<object>();
            selectedModels.CollectionChanged += selectedModels_CollectionChanged;
            
            commandManager = new QuarofenGridCommandManager();
            
            // Each quick-find keypress restarts the 3000 ms timer; its first tick clears the
            // accumulated expression and leaves quick-find mode.
            quickFindTimer = new Timer();
            quickFindTimer.Interval = 3000;
            quickFindTimer.Tick += quickFindTimer_Tick;
            quickFindExpression = string.Empty;
        }
        #endregion

        #region Columns
        /// <summary>
        /// A column added, removed or changed can alter header height, stretching and scroll range,
        /// so the grid re-lays out.
        /// </summary>
        private void columns_ListChanged(QuarofenGridColumnCollection sender) {
            PerformLayout();
        }
        #endregion

        #region Scrollbar ValueChanged
        /// <summary>
        /// Keeps the current row inside the visible window after a scroll: with TopVisibleRow 10
        /// and VisibleRows 5, current row 3 becomes 10 and current row 20 becomes 14. Each
        /// assignment goes through the CurrentRowNo setter and raises Navigated.
        /// </summary>
        private void vscrollBar_ValueChanged(object sender, EventArgs e) {
            if (CurrentRowNo < TopVisibleRow) CurrentRowNo = TopVisibleRow;
            if (CurrentRowNo > TopVisibleRow+VisibleRows-1) CurrentRowNo = TopVisibleRow+VisibleRows-1;
            Invalidate();
        }
        private void hscrollBar_ValueChanged(object sender, EventArgs e) {
            Invalidate();
        }
        #endregion

        #region Property AttributeName
        /// <summary>
        /// Setting the name does not rebind; it takes effect on the next Bind or the next
        /// PropertyChanged event for that name.
        /// </summary>
        public string AttributeName {
            get { return attributeName; }
            set {
                attributeName = value;
            }
        }
        #endregion

        #region Property Columns
        /// <summary>
        /// Content serialization makes the designer save the individual columns rather than
        /// replacing the collection object.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public QuarofenGridColumnCollection Columns {
            get { return columns; }
        }    
        #endregion

        #region Bound Model (List)
        /// <summary>
        /// The outer model object, as held by modelBinder.
        /// </summary>
        public object BoundModel {
            get { return modelBinder.DataSource; }
        }
        /// <summary>
        /// The list currently displayed; most methods treat null here as "nothing bound" and return
        /// early.
        /// </summary>
        public IList BoundModelList {
            get { return listBinder.DataSource; }
        }
        
        /// <summary>
        /// The grid shows data only once modelBinder raises AfterBind, which leads to bindList.
        /// </summary>
        public void Bind(object model) {
            modelBinder.Bind(model);
        }
        /// <summary>
        /// Releases only the list binding; modelBinder is not called here.
        /// </summary>
        public void Unbind() {
            listBinder.Unbind();
        }

        private void modelBinder_AfterBind(object sender, EventArgs e) {
            bindList();
        }
        private void modelBinder_AfterUnbind(object sender, EventArgs e) {
            listBinder.Unbind();
        }
        /// <summary>
        /// The comparison is by reference, since both sides are typed object. The list is rebound
        /// only when the watched property now holds a different list instance, not when the same
        /// list is reassigned.
        /// </summary>
        private void modelBinder_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == AttributeName && modelBinder.GetPropertyValue(AttributeName) != listBinder.DataSource) {
                unbindList();
                bindList();
            }
        }

        /// <summary>
        /// assuming model has been bound and has a binding attribute
        /// </summary>
        private void bindList() {
            // bindList requires the model to be bound already; a missing property or a non-IList
            // value throws before listBinder is touched.
            if (!modelBinder.PropertyExists(AttributeName)) {
                throw new Exception("QuarofenGrid: bound model does not have attribute \""+AttributeName+"\"");
            }
            object val = modelBinder.GetPropertyValue(AttributeName);
            if (!(val is IList)) {
                throw new Exception("QuarofenGrid: can only bind to IList");
            }
            listBinder.Bind((IList)val);
        }
        private void unbindList() {
            listBinder.Unbind();
        }
        

        /// <summary>
        /// Binding or unbinding the list changes the row count, so the current row and the layout
        /// must be recomputed.
        /// </summary>
        private void listBinder_AfterBind(object sender, EventArgs e) {
            onDataChanged();
        }
        private void listBinder_AfterUnbind(object sender, EventArgs e) {
            onDataChanged();
        }
        private void listBinder_CollectionItemChanged(object sender, int index, PropertyChangedEventArgs e) {
            onDataChanged();
        }
        private void listBinder_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            onDataChanged();
        }
        private void onDataChanged() {
            // A current row past the last valid row (the append line when AllowAppend is on) is
            // moved back to it; for 5 rows with AllowAppend that is row 5.
            if (listBinder.DataSource == null) CurrentRowNo = 0;
            else if (CurrentRowNo > listBinder.Count - (AllowAppend ? 0 : 1)) CurrentRowNo = listBinder.Count - (AllowAppend ? 0 : 1);
            // PerformLayout recomputes the scrollbar ranges for the new row count and ends in
            // Invalidate, so the new data is painted.
            PerformLayout();
        }
        #endregion

        #region Control Events
        /// <summary>
        /// Copies the parent's font onto the grid and measures a ten-character sample to derive the
        /// metrics. A measured height of 15.2 gives rowHeight ceil(15.2)+3 = 19, and a width of
        /// 72.4 gives charWidth ceil(7.24) = 8. Without a parent, the old metrics are kept but
        /// layout still runs.
        /// </summary>
        private void measureFont() {
            if (Parent != null) {
                Font = Parent.Font;
                using (Graphics g = CreateGraphics()) {
                    string testString = "ABCabci123";
                    SizeF size = g.MeasureString(testString, Font);
                    
                    // The 3 extra pixels are padding; OnLayout subtracts them per caption line and
                    // adds them back once when it sizes the column headers.
                    rowHeight = (int)Math.Ceiling(size.Height) + 3;
                    charWidth = (int)Math.Ceiling(size.Width / testString.Length);
                }
            }
            PerformLayout();
        }
        /// <summary>
        /// Parent, font and parent-font changes all re-measure, because row height and character
        /// width depend on the font the parent supplies.
        /// </summary>
        protected override void OnParentChanged(EventArgs e) {
            base.OnParentChanged(e);
            measureFont();
        }
        protected override void OnFontChanged(EventArgs e) {
            base.OnFontChanged(e);
            measureFont();
        }
        protected override void OnParentFontChanged(EventArgs e) {
            base.OnParentFontChanged(e);
            measureFont();
        }
        /// <summary>
        /// Pixel height of the column header band, set in OnLayout; painting, hit testing,
        /// VisibleRows and CurrentCellBounds all offset from it.
        /// </summary>
        private int columnsHeadersHeight;

        protected override void OnLayout(LayoutEventArgs levent) {
            base.OnLayout(levent);
            // Returns while the scrollbars or columns have not been created yet, since the code
            // below dereferences all three.
            if (vscrollBar == null || hscrollBar == null || columns == null) return;

            // With 2 caption lines and rowHeight 19, the header is 2*(19-3)+3 = 35 pixels high.
            columnsHeadersHeight = Columns.GetCaptionHeightLines() * (rowHeight-3) + 3;

            // layout scrollbars
            vscrollBar.Top    = 1+columnsHeadersHeight;
            // Both scrollbars sit inside the 1-pixel border. The vertical bar runs from below the
            // headers down to the horizontal bar, and the horizontal bar starts right of the row
            // headers. rowsHeadersWidth is the value from the last paint.
            vscrollBar.Left   = Width-vscrollBar.Width-1;
            vscrollBar.Height = Height-1-columnsHeadersHeight-hscrollBar.Height-1;
            vscrollBar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            hscrollBar.Top    = Height-hscrollBar.Height-1;
            hscrollBar.Left   = 1+rowsHeadersWidth;
            hscrollBar.Width  = Width-1-rowsHeadersWidth-vscrollBar.Width-1;
            hscrollBar.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;

            // handle change in grid width
            Columns.StretchToWidth(ViewportWidth, charWidth);

            // recalculate horizontal scrolling
            int unfrozenWidth       = Columns.GetUnfrozenRuntimeWidth(frozenColumns);
            int unfrozenViewport    = ViewportWidth - Columns.GetFrozenRuntimeWidth(frozenColumns);
            hscrollBar.Enabled      = unfrozenWidth > unfrozenViewport;
            hscrollBar.Maximum      = unfrozenWidth;
            hscrollBar.LargeChange  = unfrozenViewport;

            // recalculate vertical scrolling
            int boundRows       = listBinder.DataSource==null ? 0 : listBinder.Count+(AllowAppend ? 1 : 0);
            vscrollBar.Enabled  = boundRows > VisibleRows;
            vscrollBar.Maximum  = boundRows;
            vscrollBar.LargeChange = VisibleRows;

            // make sure TopVisibleRow is valid
            if (VisibleRows > boundRows-TopVisibleRow) TopVisibleRow = boundRows-VisibleRows;

            Invalidate();
        }
        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            PerformLayout();
        }
        /// <summary>
        /// Focus can arrive after the data has shrunk, so the row is clamped before the view is
        /// scrolled to it. Repainting shows the highlight, which getDataCellColors draws only while
        /// focused.
        /// </summary>
        protected override void OnGotFocus(EventArgs e) {
            base.OnGotFocus(e);

            // ensure that current line number is valid
            ensureCurrentRowNumValid();
            // ensure that current cell is visible
            ensureCurrentCellVisible();
            Invalidate();
        }
        protected override void OnLostFocus(EventArgs e) {
            base.OnLostFocus(e);
            Invalidate();
        }
        protected override void OnEnabledChanged(EventArgs e) {
            base.OnEnabledChanged(e);
            Invalidate();
        }
        #endregion
        
        #region OnPaint
        /// <summary>
        /// Darkens the system Control colour by 5% for the header and corner fill: (240,240,240)
        /// becomes (228,228,228). The pen and its brush are built on the first paint and reused
        /// after that.
        /// </summary>
        const float controlColorMultiplier = .95f;
        private Pen myControlPen;
        private Brush myControlBrush;
        protected override void OnPaint(PaintEventArgs e) {
            // paint background wall
            if (myControlPen == null) {
                Color c = Color.FromKnownColor(KnownColor.Control);
                Color m = Color.FromArgb(
                    (int)(c.R * controlColorMultiplier),
                    (int)(c.G * controlColorMultiplier),
                    (int)(c.B * controlColorMultiplier));
                myControlPen = new Pen(m);
                myControlBrush = myControlPen.Brush;
            }
            e.Graphics.FillRectangle(myControlBrush, 0, 0, Width, Height);
             
            // compose rows headers
            int lines = listBinder.DataSource == null ? 0 : listBinder.Count;
            rowsHeadersWidth = rowsHeadersWidthWithoutRowNums;
            if (showRowNumbers && lines < 10) rowsHeadersWidth += charWidth;
            else if (showRowNumbers && lines < 100) rowsHeadersWidth += charWidth*2;
            else if (showRowNumbers && lines >= 100) rowsHeadersWidth += charWidth*3;

            // Order matters: the background and grid lines come first, then the cells, then the
            // headers and borders, so the headers cover any cell scrolled beneath them.
            paintGridLines(e.Graphics);
            paintDataArea(e.Graphics);
            paintDecorations(e.Graphics);
        }
        const int  borderThickness           = 1;
        const int  columnsHeadersHeightPerLine = 20;

        /// <summary>
        /// Fills the data background, then draws a light line at the bottom of every row slot down
        /// to the horizontal scrollbar. It then draws a line at the right edge of each visible
        /// column: the unfrozen columns shifted by the scroll offset, and then the frozen ones from
        /// the left edge.
        /// </summary>
        private void paintGridLines(Graphics g) {
            Brush dataBackground = Enabled ? SystemBrushes.Window : SystemBrushes.ControlLight;
            g.FillRectangle(dataBackground, 
                1+rowsHeadersWidth, 
                1+columnsHeadersHeight, 
                Width-rowsHeadersWidth-vscrollBar.Width-2, 
                Height-columnsHeadersHeight-hscrollBar.Height-2);
            int y = 1+columnsHeadersHeight;
            while (y < Height-hscrollBar.Height) {
                g.DrawLine(SystemPens.ControlLight, rowsHeadersWidth, y+rowHeight-1, Width, y+rowHeight-1);
                y += rowHeight;
            }
            int x;
            // The unfrozen columns start after the frozen block, moved left by the scroll offset.
            // With row headers 20, frozen 100 and offset 30, x = 1+20+100-30 = 91.
            x = 1 + rowsHeadersWidth 
                + columns.GetFrozenRuntimeWidth(frozenColumns) 
                - ViewportLeftOffset;
            for (int i = frozenColumns; i < Columns.Count; i++) { // not frozen columns
                QuarofenGridColumn col = Columns[i];
                if (col.Visible) {
                    g.DrawLine(SystemPens.ControlLight, x+col.RunTime_WidthPixels-1, columnsHeadersHeight, x+col.RunTime_WidthPixels-1, Height);
                    x += col.RunTime_WidthPixels; 
                }
            }
            x = 1 + rowsHeadersWidth;
            for (int i = 0; i < frozenColumns; i++) { // frozen columns
                QuarofenGridColumn col = Columns[i];
                if (col.Visible) {
                    g.DrawLine(SystemPens.ControlLight, x+col.RunTime_WidthPixels-1, columnsHeadersHeight, x+col.RunTime_WidthPixels-1, Height);
                    x += col.RunTime_WidthPixels; 
                }
            }
        }
        
        /// <summary>
        /// Walks the row slots from below the header to the horizontal scrollbar and passes each
        /// slot's visible index; paintDataRow decides whether that slot holds data, the append line
        /// or nothing.
        /// </summary>
        private void paintDataArea(Graphics g) {
            if (BoundModelList == null) return;

            int visibleRowNo = 0;
            int y = 1+columnsHeadersHeight;
            while (y < Height-hscrollBar.Height) {
                paintDataRow(g, y, visibleRowNo);
                y += rowHeight;
                visibleRowNo++;
            }
        }
        private void paintDataRow(Graphics g, int y, int visibleNum) {
            // Maps the slot to an absolute row through TopVisibleRow. Slots past the data, or at
            // Count when appending is off, keep the plain background.
            int absoluteRowNo = visibleNum + TopVisibleRow;
            if (listBinder.DataSource == null) return;
            if (absoluteRowNo < 0) return;
            if (absoluteRowNo > listBinder.Count) return;
            if (absoluteRowNo == listBinder.Count && !AllowAppend) return;
            // The append line has no model, so its cells are painted with empty text but with the
            // normal highlight rules.
            bool inAppendLine = absoluteRowNo == listBinder.Count && AllowAppend;
            object rowModel   = inAppendLine ? null : listBinder[absoluteRowNo];
            
            int x;
            // unfrozen columns
            x = 1 + rowsHeadersWidth 
                + columns.GetFrozenRuntimeWidth(frozenColumns) 
                - ViewportLeftOffset;
            for (int colNo = frozenColumns; colNo < Columns.Count; colNo++) {
                QuarofenGridColumn col = Columns[colNo];
                if (col.Visible) {
                    paintDataCell(g, y, x, rowModel, absoluteRowNo, inAppendLine, colNo, col);
                    x += col.RunTime_WidthPixels; 
                }
            }
            // frozen columns
            x = 1 + rowsHeadersWidth;
            for (int colNo = 0; colNo < frozenColumns; colNo++) {
                QuarofenGridColumn col = Columns[colNo];
                if (col.Visible) {
                    paintDataCell(g, y, x, rowModel, absoluteRowNo, inAppendLine, colNo, col);
                    x += col.RunTime_WidthPixels; 
                }
            }
        }
        /// <summary>
        /// Draws one cell: the text comes from the column's FormatValue, the colours come from
        /// getDataCellColors, and the alignment follows the column's alignment.
        /// </summary>
        private void paintDataCell(Graphics g, int y, int x, object rowModel, 
            int absoluteRowNo, bool inAppendLine, int colNo, 
            QuarofenGridColumn col) {
            string text   = inAppendLine ? string.Empty : col.FormatValue(rowModel);
            // The rectangle is one pixel narrower and shorter than the slot, so the grid lines
            // drawn at the slot edges stay visible.
            RectangleF r  = new RectangleF(x, y, col.RunTime_WidthPixels-1, rowHeight-1);
            Brush bg      = Brushes.White;
            Brush fg      = Brushes.Black;
            const int cellTextHorizontalPadding = 2;
            getDataCellColors(absoluteRowNo, colNo, ref bg, ref fg);
            
            g.FillRectangle(bg, r);
            // Shrinks the text area by 4 px on each side, 8 px in total, while the background fill
            // above uses the full cell.
            r.Inflate(-cellTextHorizontalPadding*2, 0);
            StringFormat sFormat            = new StringFormat();
            sFormat.Alignment               = col.GetStringAlignment();
            sFormat.LineAlignment           = StringAlignment.Center;
            sFormat.FormatFlags             = StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap;
            sFormat.Trimming                = StringTrimming.None;
            g.DrawString(text, Font, fg, r, sFormat);
        }
        /// <summary>
        /// The colours are chosen by priority: disabled, then the focused current cell (the whole
        /// current row in full-row mode), then a selected row, then the default. The incoming
        /// brushes are always overwritten. The selection colour shows without focus, but the cursor
        /// colour needs focus.
        /// </summary>
        private void getDataCellColors(int absoluteRowNo, int colNo, ref Brush bg, ref Brush fg) {
            if (!Enabled) {
                bg = SystemBrushes.ControlLight;
                fg = SystemBrushes.GrayText;
            } else if (Focused 
                && ((!FullRowNavigation
                    && absoluteRowNo == CurrentRowNo && colNo == CurrentColNo) 
                || (FullRowNavigation
                    && absoluteRowNo == CurrentRowNo))) {
                bg = SystemBrushes.Highlight;
                fg = SystemBrushes.HighlightText;
            } else if (BoundModelList != null 
                && absoluteRowNo >= 0 
                && absoluteRowNo < listBinder.Count 
                && selectedModels.Contains(listBinder[absoluteRowNo])) {
                bg = SystemBrushes.Control;
                fg = SystemBrushes.WindowText;
            } else {
                bg = SystemBrushes.Window;
                fg = SystemBrushes.WindowText;
            }            
        }
        const int columnsHeadersSeparatorsGap = 3;
        const int rowsHeadersWidthWithoutRowNums = 20;
        const int rowsHeadersWidthWithRowNumsX = 20+6;
        const int rowsHeadersWidthWithRowNumsXX = 20+6+6;
        const int rowsHeadersWidthWithRowNumsXXX = 20+6+6+7;
        /// <summary>
        /// Recomputed at the start of each OnPaint from ShowRowNumbers and the row count; until the
        /// first paint it is the plain 20 px width.
        /// </summary>
        int rowsHeadersWidth = rowsHeadersWidthWithoutRowNums;
        /// <summary>
        /// Draws everything except the cell contents: a row header for every slot, then the column
        /// headers (unfrozen, then frozen), the frozen separator, the corner patches and the outer
        /// border.
        /// </summary>
        private void paintDecorations(Graphics g) {
            // paint row headers
            int absoluteRowNo = TopVisibleRow;
            int y = 1+columnsHeadersHeight;
            while (y < Height-hscrollBar.Height) {
                bool currentLine = absoluteRowNo == CurrentRowNo;
                // Only rows that hold data get a number. Row numbers shown to the user are
                // one-based, so absolute row 0 is labelled 1.
                bool appendLine  = BoundModelList != null && AllowAppend && absoluteRowNo == listBinder.Count;
                bool emptyLine   = BoundModelList == null || absoluteRowNo >= listBinder.Count;
                paintRowHeader(g, y, currentLine, absoluteRowNo+1, appendLine, emptyLine);
                y += rowHeight;
                absoluteRowNo++;
            }
            // paint column headers
            int x;
            // not frozen columns
            x = 1 + rowsHeadersWidth 
                + Columns.GetFrozenRuntimeWidth(frozenColumns) 
                - ViewportLeftOffset;
            for (int colNo = frozenColumns; colNo < Columns.Count; colNo++) {
                QuarofenGridColumn col = Columns[colNo];
                if (col.Visible) {
                    paintColHeader(g, x, col);
                    x += col.RunTime_WidthPixels; 
                }
            }
            // frozen columns
            x = 1 + rowsHeadersWidth;
            for (int colNo = 0; colNo < frozenColumns; colNo++) {
                QuarofenGridColumn col = Columns[colNo];
                if (col.Visible) {
                    paintColHeader(g, x, col);
                    x += col.RunTime_WidthPixels; 
                }
            }
            // A darker vertical line marks the right edge of the frozen block, drawn only when
            // some columns are frozen.
            if (frozenColumns > 0) {
                x = 1 + rowsHeadersWidth 
                    + Columns.GetFrozenRuntimeWidth(frozenColumns) 
                    - 1;
                g.DrawLine(SystemPens.ControlDark, x, 1+columnsHeadersHeight, x, Height-columnsHeadersHeight);
            }
            // paint headers corners
            g.FillRectangle(myControlBrush, 0, 0, 1+rowsHeadersWidth, 1+columnsHeadersHeight);
            g.DrawLine(SystemPens.ControlDark, 1+rowsHeadersWidth-1, columnsHeadersSeparatorsGap+1, 1+rowsHeadersWidth-1, 1+columnsHeadersHeight-(columnsHeadersSeparatorsGap+3));
            g.FillRectangle(myControlBrush, Width-vscrollBar.Width-1, 0, vscrollBar.Width, columnsHeadersHeight);
            g.FillRectangle(myControlBrush, 1, Height-hscrollBar.Height-1, rowsHeadersWidth, hscrollBar.Height);
            g.DrawLine(SystemPens.ControlLightLight, 1, Height-hscrollBar.Height-1, 1+rowsHeadersWidth, Height-hscrollBar.Height-1);
            g.FillRectangle(myControlBrush, Width-vscrollBar.Width-1, Height-hscrollBar.Height-1, vscrollBar.Width, hscrollBar.Height);
            
            // paint borderlines
            g.DrawLine(SystemPens.ControlDark,     1, 1+columnsHeadersHeight-2, Width-1-1, 1+columnsHeadersHeight-2);
            g.DrawLine(SystemPens.ControlDarkDark, 1, 1+columnsHeadersHeight-1, Width-1-1, 1+columnsHeadersHeight-1);
            // Draws a dark left and top edge and a light right and bottom edge, repeated
            // borderThickness times inward, for a sunken frame.
            for (int i = 0; i < borderThickness; i++) {
                g.DrawLine(SystemPens.ControlDarkDark,   i,         i,               i,               Height-1-i); // left
                g.DrawLine(SystemPens.ControlDarkDark,   i,         i,               Width -1-i,      i          ); // top
                g.DrawLine(SystemPens.ControlLightLight, Width-1-i, i+1,             Width -1-i,      Height-1-i ); // right
                g.DrawLine(SystemPens.ControlLightLight, i+1,       Height-1-i,      Width -1-i,      Height-1-i ); // bottom
            }
        }
        const int rowIndicatorWidth = 4;
        const int columnsHeadersSeparatorsGapXl = 6;
        /// <summary>
        /// Paints one row header. On the current row it draws either the "?" glyph (in quick-find
        /// mode) or a filled triangle. A star is added when that row is also the append line. The
        /// right-aligned number appears only on data rows.
        /// </summary>
        private void paintRowHeader(Graphics g, int y, bool currentLine, int lineNo, bool appendLine, bool emptyLine) {
            Rectangle r = new Rectangle(1, y, rowsHeadersWidth, rowHeight);
            g.FillRectangle(myControlBrush, r);
            if (currentLine) {
                if (QuickFindMode) paintMagnifier(g, Pens.Black, rowsHeadersWidth-rowIndicatorWidth-7, y+rowHeight/2-rowIndicatorWidth-3);
                else paintLineIndicator(g, Pens.Black, rowsHeadersWidth-rowIndicatorWidth-3, y+rowHeight/2-rowIndicatorWidth-2);
            }
            if (currentLine & appendLine) {
                paintStar(g, SystemPens.ControlDarkDark, rowsHeadersWidth-(rowIndicatorWidth+3+2*columnsHeadersSeparatorsGapXl), y+rowHeight/2-2-2);
            }
            if (showRowNumbers && !emptyLine) {
                StringFormat sFormat            = new StringFormat();
                sFormat.Alignment               = StringAlignment.Far;  
                sFormat.FormatFlags             = StringFormatFlags.NoWrap;
                const int RowNumPadding         = 3;
                // Row numbers use a font one point smaller than the grid font, vertically centred
                // in the slot.
                Font numFont = new Font(Font.FontFamily, Font.Size-1);
                // The number area stops short of the indicator: with a 36 px header it is 36-4-6-3
                // = 23 px wide, right-aligned from x = 2.
                RectangleF nr = new RectangleF(2, y+(rowHeight-numFont.Height)/2-1, rowsHeadersWidth-rowIndicatorWidth-columnsHeadersSeparatorsGapXl-RowNumPadding, Font.Height);
                g.DrawString(lineNo.ToString(), numFont, SystemBrushes.ControlDarkDark, nr, sFormat);
            }
            
            g.DrawLine(SystemPens.ControlDark, 1+rowsHeadersWidth-1, y, 1+rowsHeadersWidth-1, y+rowHeight-1);
            g.DrawLine(SystemPens.ControlDark, 1,                    y+rowHeight-1, 1+rowsHeadersWidth-1, y+rowHeight-1);
        }
        /// <summary>
        /// Caption text is aligned to the bottom of the header band, so multi-line headers share a
        /// baseline area. A light line on the left and a dark line on the right give each header a
        /// raised edge.
        /// </summary>
        private void paintColHeader(Graphics g, int x, QuarofenGridColumn col) {
            RectangleF r = new RectangleF(x, 1, col.RunTime_WidthPixels, columnsHeadersHeight-2);
            g.FillRectangle(myControlBrush, r);
            StringFormat sFormat            = new StringFormat();
            sFormat.Alignment               = col.GetStringAlignment();
            sFormat.LineAlignment           = StringAlignment.Far;
            sFormat.FormatFlags             = StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap;
            sFormat.Trimming                = StringTrimming.None;
            r.Inflate(-4, 0);
            Brush fg = Enabled ? SystemBrushes.WindowText : SystemBrushes.GrayText;
            g.DrawString(col.Caption, Font, fg, r, sFormat);
            g.DrawLine(SystemPens.ControlLight, x, columnsHeadersSeparatorsGap+1, x, 1+columnsHeadersHeight-(columnsHeadersSeparatorsGap+3));
            g.DrawLine(SystemPens.ControlDark,  x+col.RunTime_WidthPixels-1, columnsHeadersSeparatorsGap+1, x+col.RunTime_WidthPixels-1, 1+columnsHeadersHeight-(columnsHeadersSeparatorsGap+3));
        }
        /// <summary>
        /// Right-pointing triangle: with rowIndicatorWidth 4 it is 5 px wide and 10 px tall,
        /// starting at (x, y).
        /// </summary>
        protected void paintLineIndicator(Graphics g, Pen p, int x, int y) {
            Point[] triangle = new Point[] {
                new Point(x,y),
                new Point(x+rowIndicatorWidth+1,y+rowIndicatorWidth+1),
                new Point(x,y+rowIndicatorWidth+1+rowIndicatorWidth+1)};
            g.FillPolygon(p.Brush, triangle);
        }
        /// <summary>
        /// A 6-pixel asterisk made of a horizontal, a vertical and two diagonal strokes, used to
        /// mark the append line.
        /// </summary>
        protected void paintStar(Graphics g, Pen p, int x, int y) {
            g.DrawLine(p, x,   y+3,   x+6,   y+3);
            g.DrawLine(p, x+3, y,     x+3,   y+6);
            g.DrawLine(p, x+1, y+1,   x+6-1, y+6-1);
            g.DrawLine(p, x+6-1, y+1, x+1,   y+6-1);
        }
        protected void paintMagnifier(Graphics g, Pen p, int x, int y) {
            Font magnifierFont = new Font(Font, FontStyle.Bold);
            g.DrawString("?", magnifierFont, p.Brush, x, y);
        }
        #endregion

        #region Keyboard
        /// <summary>
        /// Returning true makes Windows Forms pass these keys to OnKeyDown instead of using them
        /// for dialog navigation. Keys.Prior and Keys.PageUp are the same value, as are Keys.Next
        /// and Keys.PageDown. Insert, Delete and Return count as input only while appending,
        /// deleting or editing is allowed.
        /// </summary>
        protected override bool IsInputKey(Keys keyData) {
            const Keys arrowUp       = Keys.Up;
            const Keys shiftArrowUp  = Keys.Up      | Keys.Shift;
            const Keys arrowDown     = Keys.Down;
            const Keys shiftArrowDown= Keys.Down    | Keys.Shift;
            const Keys pageUp        = Keys.Prior;
            const Keys shiftPageUp   = Keys.PageUp  | Keys.Shift;
            const Keys pageDown      = Keys.Next;
            const Keys shiftPageDown = Keys.PageDown| Keys.Shift;
            const Keys ctrlHome      = Keys.Home    | Keys.Control;
            const Keys ctrlShiftHome = Keys.Home    | Keys.Control | Keys.Shift;
            const Keys ctrlEnd       = Keys.End     | Keys.Control;
            const Keys ctrlShiftEnd  = Keys.End     | Keys.Control | Keys.Shift;
            const Keys home          = Keys.Home;
            const Keys arrowLeft     = Keys.Left;
            const Keys arrowRight    = Keys.Right;
            const Keys end           = Keys.End;
            const Keys ctrlA         = Keys.Control | Keys.A;
            const Keys ctrlX         = Keys.Control | Keys.X;
            const Keys ctrlC         = Keys.Control | Keys.C;
            const Keys ctrlV         = Keys.Control | Keys.V;
            const Keys shiftDelete   = Keys.Shift   | Keys.Delete;
            const Keys shiftInsert   = Keys.Shift   | Keys.Insert;
            const Keys ctrlInsert    = Keys.Control | Keys.Insert;
            const Keys ctrlUp        = Keys.Control | Keys.Up;
            const Keys ctrlDown      = Keys.Control | Keys.Down;
            const Keys ctrlZ         = Keys.Control | Keys.Z;
            const Keys ctrlY         = Keys.Control | Keys.Y;
            const Keys ctrlF         = Keys.Control | Keys.F;
            const Keys ctrlShiftE    = Keys.Control | Keys.Shift | Keys.E;

            if (new Keys[] { arrowUp, shiftArrowUp, arrowDown, shiftArrowDown,
                    pageUp, shiftPageUp, pageDown, shiftPageDown,
                    ctrlHome, ctrlShiftHome, ctrlEnd, ctrlShiftEnd,
                    home, arrowLeft, arrowRight, end,
                    ctrlA, ctrlX, ctrlC, ctrlV,
                    shiftDelete, ctrlInsert, shiftInsert, ctrlUp, ctrlDown,
                    ctrlZ, ctrlY, ctrlF, ctrlShiftE
                }.Contains(keyData)) return true;
            
            if (AllowAppend && keyData == Keys.Insert) return true;
            if (AllowDelete && keyData == Keys.Delete) return true;
            if (AllowEdit && keyData == Keys.Return) return true;

            return base.IsInputKey(keyData);
        }
        /// <summary>
        /// Unmodified moves clear the selection; Shift moves add every row from the old row to the
        /// new one. Because SelectRange only adds, moving back with Shift never shrinks the
        /// selection. Most handled keys also leave quick-find mode.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e) {
            int oldN;
            switch (e.KeyData) {
                case Keys.Up:
                    // Up on the first row moves focus to the previous control in tab order,
                    // searching backwards and wrapping, and leaves the selection and quick-find
                    // state unchanged.
                    if (CurrentRowNo == 0) {
                        // transfer focus to the previous control in the tab order
                        Form f = FindForm();
                        if (f != null) f.SelectNextControl(this, false, true, true, true);
                        return;
                    }
                    GoUp(1);
                    SelectNone();
                    QuickFindMode = false;
                    return;
                case Keys.Shift|Keys.Up:
                    // For example, with the current row at 5, Shift+Up moves to 4 and adds rows 4
                    // and 5 to the selection.
                    oldN = CurrentRowNo;
                    GoUp(1);
                    SelectRange(oldN, CurrentRowNo, false);
                    QuickFindMode = false;
                    return;
                case Keys.Down:
                    GoDown(1);
                    SelectNone();
                    QuickFindMode = false;
                    return;
                case Keys.Shift|Keys.Down:
                    oldN = CurrentRowNo;
                    GoDown(1);
                    SelectRange(oldN, CurrentRowNo, false);
                    QuickFindMode = false;
                    return;
                case Keys.PageUp:
                    GoUp(VisibleRows);
                    SelectNone();
                    QuickFindMode = false;
                    return;
                case Keys.PageUp|Keys.Shift:
                    oldN = CurrentRowNo;
                    GoUp(VisibleRows);
                    SelectRange(oldN, CurrentRowNo, false);
                    QuickFindMode = false;
                    return;
                case Keys.PageDown:
                    GoDown(VisibleRows);
                    SelectNone();
                    QuickFindMode = false;
                    return;
                case Keys.PageDown|Keys.Shift:
                    oldN = CurrentRowNo;
                    GoDown(VisibleRows);
                    SelectRange(oldN, CurrentRowNo, false);
                    QuickFindMode = false;
                    return;
                case Keys.Home|Keys.Control:
                    GoTop();
                    SelectNone();
                    QuickFindMode = false;
                    return;
                case Keys.Home|Keys.Shift|Keys.Control:
                    oldN = CurrentRowNo;
                    GoTop();
                    SelectRange(oldN, CurrentRowNo, false);
                    QuickFindMode = false;
                    return;
                case Keys.End|Keys.Control:
                    GoBottom();
                    SelectNone();
                    QuickFindMode = false;
                    return;
                case Keys.End|Keys.Shift|Keys.Control:
                    oldN = CurrentRowNo;
                    GoBottom();
                    SelectRange(oldN, CurrentRowNo, false);
                    QuickFindMode = false;
                    return;
                // In full-row mode there is no current column, so Left and Right scroll the
                // columns by 20 pixels instead of moving the cursor.
                case Keys.Left:
                    if (FullRowNavigation) ScrollLeft(20);
                    else GoLeft();
                    QuickFindMode = false;
                    return;
                case Keys.Right:
                    if (FullRowNavigation) ScrollRight(20);
                    else GoRight();
                    QuickFindMode = false;
                    return;
                // When there is horizontal scrolling, Home goes to the first visible column (or
                // the left edge in full-row mode); when everything fits, it behaves like
                // Ctrl+Home.
                case Keys.Home:
                    if (hscrollBar.Enabled) {
                        if (FullRowNavigation) ScrollHome();
                        else GoHome();
                    } else {
                        GoTop();
                        SelectNone();
                    }
                    QuickFindMode = false;
                    return;
                case Keys.End:
                    if (hscrollBar.Enabled) {
                        if (FullRowNavigation) ScrollEnd();
                        else GoEnd();
                    } else {
                        GoBottom();
                        SelectNone();
                    }
                    QuickFindMode = false;
                    return;
                case Keys.Control|Keys.A:
                    SelectAll();
                    QuickFindMode = false;
                    return;
                case Keys.Control|Keys.X:
                case Keys.Shift|Keys.Delete:
                    Cut();
                    QuickFindMode = false;
                    return;
                case Keys.Control|Keys.C:
                case Keys.Control|Keys.Insert:
                    Copy();
                    QuickFindMode = false;
                    return;
                case Keys.Control|Keys.V:
                case Keys.Shift|Keys.Insert:
                    Paste();
                    QuickFindMode = false;
                    return;
                case Keys.Delete:
                    Delete();
                    QuickFindMode = false;
                    return;
                case Keys.Insert:
                    InsertRow();
                    QuickFindMode = false;
                    return;
                case Keys.Up|Keys.Control:
                    MoveRow(true);
                    QuickFindMode = false;
                    return;
                case Keys.Down|Keys.Control:
                    MoveRow(false);
                    QuickFindMode = false;
                    return;
                case Keys.Control|Keys.Z:
                    Undo();
                    QuickFindMode = false;
                    return;
                case Keys.Control|Keys.Y:
                    Redo();
                    QuickFindMode = false;
                    return;
                // Ctrl+F toggles quick find, and Ctrl+Shift+E toggles frozen columns; both leave
                // the current quick-find state to that toggle.
                case Keys.Control|Keys.F:
                    ToggleQuickFind();
                    return;
                // Return starts editing the current cell without an initial character.
                case Keys.Return:
                    StartEditing(false, ' ');
                    QuickFindMode = false;
                    return;
                case Keys.Control|Keys.Shift|Keys.E:
                    ToggleFreezeColumns();
                    return;
                default:
                    base.OnKeyDown(e);
                    return;
            }
        }
        /// <summary>
        /// Only letters, digits, symbols and punctuation are handled; space and control characters
        /// go straight to the base handler. In quick-find mode, or when editing is not allowed, the
        /// character extends the search; otherwise it opens the editor with that character.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e) {
            if (!(Char.IsLetterOrDigit(e.KeyChar) || Char.IsSymbol(e.KeyChar) || Char.IsPunctuation(e.KeyChar))) {
                base.OnKeyPress(e);
                return;
            }
            if (QuickFindMode || !AllowEdit) quickFindCharacterPressed(e.KeyChar);
            else StartEditing(true, e.KeyChar);
            base.OnKeyPress(e);
        }
        #endregion

        #region Mouse
        /// <summary>
        /// Every press first takes focus. A left click inside the data area moves the cursor; Ctrl
        /// adds both the old and new rows to the selection, Shift adds the range between them, and
        /// a plain click clears the selection. A right click anywhere opens the actions menu.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) {
            Select();
            int rowNo = 0;
            int colNo = 0;
            if (e.Button == MouseButtons.Left 
                && findMouseLocation(e.X, e.Y, ref rowNo, ref colNo)) {
                int oldN = CurrentRowNo;
                // The setter ignores rows beyond the data, so a click below the last row leaves
                // the current row, and the selection built from it, unchanged.
                CurrentRowNo = rowNo;
                CurrentColNo = colNo;
                if ((Control.ModifierKeys & Keys.Control) == Keys.Control) {
                    SelectOne(oldN, false);
                    SelectOne(CurrentRowNo, false);
                } else if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift) {
                    SelectRange(oldN, CurrentRowNo, false);
                } else {
                    SelectNone();
                }
            } else if (e.Button == MouseButtons.Right) {
                PopupActionsMenu(e.X, e.Y);
            }
            base.OnMouseDown(e);
        }
        protected override void OnMouseWheel(MouseEventArgs e) {
            // One wheel notch (delta 120) scrolls 3 rows, so a delta of -240 scrolls down 6.
            // Integer division makes a delta below 120 scroll nothing.
            int n = Math.Abs(e.Delta/120 * 3);
            if (e.Delta < 0) ScrollDown(n);
            else ScrollUp(n);
            base.OnMouseWheel(e);
        }
        #endregion

        #region Services
        /// <summary>
        /// find the line number and column number of the cell with mouse click location
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="rowNo"></param>
        /// <param name="colNo"></param>
        /// <returns>true if the row and column numbers are valid; false if the location is not in the data area</returns>
        protected bool findMouseLocation(int x, int y, ref int rowNo, ref int colNo) {
            // y (row)
            if (y <= 1+columnsHeadersHeight) return false;
            if (y >= Height-1-hscrollBar.Height) return false;
            // With a 22 px header and rowHeight 19, y = 60 gives offset 37 and viewport row 1,
            // then TopVisibleRow is added. The row is not checked against the row count here, and
            // it is already written when a later x test returns false.
            int offsetY = y - (1+columnsHeadersHeight);
            int rowWithinViewport = offsetY / rowHeight;
            rowNo = TopVisibleRow + rowWithinViewport;
            // x (column)
            if (x <= 1+rowsHeadersWidth) return false;
            if (x >= Width-1-vscrollBar.Width) return false;
            // The collection resolves the column from the x position inside the data area, taking
            // frozen columns and the scroll offset into account; -1 means the point hits no
            // column.
            int colIndex = Columns.IndexOfMouseX(x - 1 - rowsHeadersWidth, FrozenColumns, ViewportLeftOffset);
            if (colIndex == -1) return false;
            colNo = colIndex; 
            return true;
        }
        #endregion

        #region popup actions menu
        /// <summary>
        /// Builds a new context menu on every call. Most items show the keyboard shortcut that runs
        /// the same method. Each item's Enabled state comes from one of the Allow flags, while
        /// select-all, quick find, freeze and copy are always enabled. The move-row items show
        /// their key hint in the caption after a tab instead of as a Shortcut value.
        /// </summary>
        public void PopupActionsMenu(int x, int y) {
            ContextMenu actionsMenu = new ContextMenu();
            MenuItem  item;
            
            item = new MenuItem("Επιλογή όλων",            this.popupActionMenu_SelectAll, Shortcut.CtrlA);           actionsMenu.MenuItems.Add(item);
            
            actionsMenu.MenuItems.Add("-");
            item = new MenuItem("Γρήγορη αναζήτηση",       this.popupActionMenu_QuickFind, Shortcut.CtrlF);           actionsMenu.MenuItems.Add(item);
            item = new MenuItem("Πάγωμα στηλών",           this.popupActionMenu_ToggleFreezeColumns, Shortcut.CtrlShiftE); actionsMenu.MenuItems.Add(item);
            actionsMenu.MenuItems.Add("-");
            item = new MenuItem("Αποκοπή",                 this.popupActionMenu_Cut, Shortcut.CtrlX);                 actionsMenu.MenuItems.Add(item); item.Enabled = AllowDelete;
            item = new MenuItem("Αντιγραφή",                this.popupActionMenu_Copy, Shortcut.CtrlC);                actionsMenu.MenuItems.Add(item);
            item = new MenuItem("Επικόλληση",              this.popupActionMenu_Paste, Shortcut.CtrlV);               actionsMenu.MenuItems.Add(item); item.Enabled = AllowAppend;
            item = new MenuItem("Διαγραφή",                this.popupActionMenu_Delete, Shortcut.Del);               actionsMenu.MenuItems.Add(item); item.Enabled = AllowDelete;
            
            actionsMenu.MenuItems.Add("-");
            item = new MenuItem("Εισαγωγή γραμμής", this.popupActionMenu_InsertRow,   Shortcut.Ins);            actionsMenu.MenuItems.Add(item); item.Enabled = AllowAppend;
            item = new MenuItem("Μετακίνηση γραμμής πάνω\tCtrl+Up",  this.popupActionMenu_MoveRowUp);            actionsMenu.MenuItems.Add(item); item.Enabled = AllowMoveRow;
            item = new MenuItem("Μετακίνηση γραμμής κάτω\tCtrl+Down",  this.popupActionMenu_MoveRowDown);          actionsMenu.MenuItems.Add(item); item.Enabled = AllowMoveRow;
            
            actionsMenu.MenuItems.Add("-");
            item = new MenuItem("Αναίρεση", this.popupActionMenu_Undo, Shortcut.CtrlZ);                         actionsMenu.MenuItems.Add(item); item.Enabled = AllowAppend;
            item = new MenuItem("Επανάληψη",   this.popupActionMenu_Redo, Shortcut.CtrlY);                         actionsMenu.MenuItems.Add(item); item.Enabled = AllowMoveRow;
            
            actionsMenu.Show(this, new Point(x, y));
        }
        /// <summary>
        /// The menu handlers only forward to the public actions, so the menu and the keyboard share
        /// the same guards and commands.
        /// </summary>
        private void popupActionMenu_QuickFind(object sender, EventArgs a) {
            ToggleQuickFind();
        }
        private void popupActionMenu_ToggleFreezeColumns(object sender, EventArgs a) {
            ToggleFreezeColumns();
        }
        private void popupActionMenu_SelectAll(object sender, EventArgs a) {
            SelectAll();
        }
        private void popupActionMenu_Cut(object sender, EventArgs a) {
            Cut();
        }
        private void popupActionMenu_Copy(object sender, EventArgs a) {
            Copy();
        }
        private void popupActionMenu_Paste(object sender, EventArgs a) {
            Paste();
        }
        private void popupActionMenu_Delete(object sender, EventArgs a) {
            Delete();
        }
        private void popupActionMenu_InsertRow(object sender, EventArgs a) {
            InsertRow();
        }
        private void popupActionMenu_MoveRowUp(object sender, EventArgs a) {
            MoveRow(true);
        }
        private void popupActionMenu_MoveRowDown(object sender, EventArgs a) {
            MoveRow(false);
        }
        private void popupActionMenu_Undo(object sender, EventArgs a) {
            Undo();
        }
        private void popupActionMenu_Redo(object sender, EventArgs a) {
            Redo();
        }
        #endregion
        
        #region Edit
        /// <summary>
        /// Editing works on a copy. The factory creates a new object and the current row's
        /// properties are copied into it; on the append line an IModel instead gets null for every
        /// column attribute. BeforeEdit may veto. The column's editor is then opened over the
        /// current cell, and CurrentColNo must be a valid column index.
        /// </summary>
        public void StartEditing(bool usingLetter, char specificLetter) {
            if (!AllowEdit) return;
            if (BoundModelList == null) return;
            if (columns.Count == 0) return;
            if (this.ModelFactory == null) return;
            
            object model = this.ModelFactory.Create();
            if (CurrentRowNo >= 0 && CurrentRowNo < listBinder.Count) {
                ReflectionBinder.CopyProperties(BoundModelList[CurrentRowNo], model);
            } else if (model is IModel) {
                // set default values for IModel
                foreach (QuarofenGridColumn col in columns) {
                    ((IModel)model)[col.AttributeName] = null;
                }
            }
            if (!onBeforeEdit(model, usingLetter, specificLetter)) return;
                
            Rectangle cellR = CurrentCellBounds;
            // The editor is placed 2 px inside the cell horizontally and 1 px vertically, so the
            // cell border stays visible around it.
            cellR.Inflate(-2, -1);
            QuarofenGridColumn column = columns[CurrentColNo];
            // One subscription is added per edit session, and column_DoneEditing removes it when
            // that session ends.
            column.DoneEditing += column_DoneEditing;
            column.StartEditing(this, cellR, model, usingLetter, specificLetter);
        }
        /// <summary>
        /// Unsubscribes before anything else. A cancelled edit stops there. Otherwise the edited
        /// copy is committed through an undoable command, and only then do AfterEdit or the default
        /// navigation run.
        /// </summary>
        private void column_DoneEditing(QuarofenGridColumn sender, bool canceled, QuarofenControlExitMode exitMode, object rowModel) {
            sender.DoneEditing -= column_DoneEditing;
            if (canceled) return;

            commandManager.Execute(
                new QuarofenGridCommitEditCommand(this, rowModel)
                );                        
            onAfterEdit(rowModel, exitMode);
        }
        #endregion
        #region BeforeEdit and AfterEdit events
        public event QuarofenGridBeforeEditHandler       BeforeEdit;
        public event QuarofenGridAfterEditHandler        AfterEdit;

        /// <summary>
        /// With no handler the edit goes ahead. Otherwise the handler's return value decides, and
        /// it also receives the containing form, which may be null.
        /// </summary>
        protected bool onBeforeEdit(object rowModel, bool usingLetter, char specificLetter) {
            if (this.BeforeEdit == null) return true;
            Form f = FindForm();
            return this.BeforeEdit(this, rowModel, usingLetter, specificLetter, f);
        }
        /// <summary>
        /// Without an AfterEdit handler, the exit mode picks the next cell: Down and Up move one
        /// row, and Default moves right or wraps to the next line. With a handler, any navigation
        /// is left to it and its result is returned.
        /// </summary>
        protected bool onAfterEdit(object rowModel, QuarofenControlExitMode exitMode) {
            if (this.AfterEdit == null) {
                if (exitMode == QuarofenControlExitMode.Down)  GoDown(1);
                else if (exitMode == QuarofenControlExitMode.Up)    GoUp(1);
                else if (exitMode == QuarofenControlExitMode.Default) GoRightOrNewLine();
                return true;
            }
            Form f = FindForm();
            return this.AfterEdit(this, rowModel, exitMode, f);
        }
        #endregion
        
        #region BeforeDelete and AfterDelete events
        public event QuarofenGridBeforeDeleteHandler BeforeDelete;
        public event QuarofenGridAfterDeleteHandler  AfterDelete;

        /// <summary>
        /// Without a handler, deletion is allowed; otherwise the handler's return value decides.
        /// The form passed along may be null.
        /// </summary>
        protected bool onBeforeDelete() {
            if (this.BeforeDelete == null) return true;
            Form f = FindForm();
            return this.BeforeDelete(this, f);
        }
        protected bool onAfterDelete() {
            if (this.AfterDelete == null) return true;
            Form f = FindForm();
            return this.AfterDelete(this, f);
        }
        #endregion

        #region Quick find functionality
        /// <summary>
        /// Toggling only flips the mode and repaints; the accumulated expression is left to the
        /// timer.
        /// </summary>
        public void ToggleQuickFind() {
            QuickFindMode = !QuickFindMode;
        }
        /// <summary>
        /// Searches the current column's attribute (the first column in full-row mode) from the
        /// current row to the end, then wraps from the top up to the current row. For "apple",
        /// "banana", "blueberry" at row 0, "b" finds row 1 and then "bl" finds row 2.
        /// </summary>
        public void QuickFind(string fragment) {
            if (BoundModelList == null) return;
            if (listBinder.Count == 0) return;
            if (columns.Count == 0) return;
            
            int colNo = FullRowNavigation ? 0 : CurrentColNo;
            string attributeName = columns[colNo].AttributeName;
            // The search includes the current row, so typing more letters keeps the cursor in
            // place as long as that row still matches.
            int bestRow = findFragment(fragment, CurrentRowNo, listBinder.Count, attributeName);
            if (bestRow == -1) {
                bestRow = findFragment(fragment, 0, CurrentRowNo, attributeName);
            }
            if (bestRow == -1) return;
            CurrentRowNo = bestRow;
        }
        /// <summary>
        /// Matches the start of the text regardless of case by lowercasing both sides; values
        /// shorter than the fragment are skipped before Substring. Returns the first matching index
        /// in [fromRowNo, toRowNo), or -1.
        /// </summary>
        private int findFragment(string fragment, int fromRowNo, int toRowNo, string attributeName) {
            fragment = fragment.ToLower();
            for (int i = fromRowNo; i < toRowNo; i++) {
                string val = Cv.ToString(ReflectionBinder.GetPropertyValue(BoundModelList[i], attributeName));
                if (val.Length < fragment.Length) continue;
                if (val.Substring(0, fragment.Length).ToLower() != fragment) continue;
                return i;
            }
            return -1;
        }
        /// <summary>
        /// Stopping and starting the timer restarts its 3000 ms countdown, and the whole
        /// accumulated expression is searched again on each keypress.
        /// </summary>
        private void quickFindCharacterPressed(char specificLetter) {
            quickFindExpression += specificLetter.ToString();
            quickFindTimer.Stop();
            quickFindTimer.Start();
            QuickFind(quickFindExpression);
        }
        /// <summary>
        /// The pause ends the search: the expression is cleared and quick-find mode is switched
        /// off, which also repaints the row indicator.
        /// </summary>
        private void quickFindTimer_Tick(object sender, EventArgs e) {
            quickFindExpression = string.Empty;
            quickFindTimer.Stop();
            if (QuickFindMode) QuickFindMode = false; 
        }
        #endregion
        
        #region GoXxx actions
        /// <summary>
        /// Clamps at row 0: from row 3, GoUp(10) moves 3 rows and lands on 0.
        /// </summary>
        public void GoUp(int times) {
            if (BoundModelList == null) return;
            if (listBinder.Count == 0) return;
            times = Math.Min(times, CurrentRowNo);
            CurrentRowNo -= times;
        }
        /// <summary>
        /// From the last data row with appending on, it steps onto the append line, whatever the
        /// count. Otherwise it clamps to the last data row: with 10 rows, row 4 plus 20 lands on 9.
        /// From the append line it does nothing.
        /// </summary>
        public void GoDown(int times) {
            if (BoundModelList == null) return;
            if (listBinder.Count == 0) return;
            if (CurrentRowNo == listBinder.Count-1 && AllowAppend) { CurrentRowNo++; return; }
            if (CurrentRowNo < listBinder.Count-1) {
                times = Math.Min(times, listBinder.Count-1 - CurrentRowNo);
                CurrentRowNo += times;
            }
        }
        public void GoTop() {
            if (BoundModelList == null) return;
            if (listBinder.Count == 0) return;
            CurrentRowNo = 0;
        }
        /// <summary>
        /// The bottom is the append line when appending is allowed, else the last data row.
        /// </summary>
        public void GoBottom() {
            if (BoundModelList == null) return;
            if (listBinder.Count == 0) return;
            if (AllowAppend) CurrentRowNo = listBinder.Count;
            else             CurrentRowNo = listBinder.Count-1;
        }
        /// <summary>
        /// The collection helpers skip hidden columns and return -1 when there is no such column,
        /// in which case the current column stays.
        /// </summary>
        public void GoLeft() {
            int n = Columns.GetPrevVisible(CurrentColNo);
            if (n != -1) CurrentColNo = n; 
        }
        public void GoRight() {
            int n = Columns.GetNextVisible(CurrentColNo);
            if (n != -1) CurrentColNo = n;
        }
        public void GoHome() {
            int n = Columns.GetFirstVisible();
            if (n != -1) CurrentColNo = n;
        }
        public void GoEnd() {
            int n = Columns.GetLastVisible();
            if (n != -1) CurrentColNo = n;
        }
        /// <summary>
        /// Moving right past the last visible column goes to the first visible column of the next
        /// row, which may be the append line. Without data or columns it does nothing.
        /// </summary>
        public void GoRightOrNewLine() {
            if (BoundModelList == null) return;
            if (listBinder.Count == 0) return;
            if (Columns.Count == 0) return;
            int lastVisibleCol = Columns.GetLastVisible();
            if (CurrentColNo == lastVisibleCol) {
                GoHome();
                GoDown(1);
                return;
            }
            GoRight();
        }
        #endregion

        #region Scroll actions
        /// <summary>
        /// Each scroll action does nothing while its bar is disabled. Setting Value raises
        /// ValueChanged, which repaints and, for the vertical bar, pulls the current row into view.
        /// </summary>
        public void ScrollHome() {
            if (!hscrollBar.Enabled) return;
            hscrollBar.Value = hscrollBar.Minimum;
        }
        public void ScrollLeft(int pixels) {
            if (!hscrollBar.Enabled) return;
            int n = hscrollBar.Value;
            n = Math.Max(n - pixels, hscrollBar.Minimum);
            hscrollBar.Value = n;
        }
        public void ScrollRight(int pixels) {
            if (!hscrollBar.Enabled) return;
            int n = hscrollBar.Value;
            // The right edge is capped at Maximum - LargeChange; with Maximum 800 and LargeChange
            // 500, Value never passes 300 here. While the bar is enabled, OnLayout keeps Maximum
            // above LargeChange.
            n = Math.Min(n + pixels, hscrollBar.Maximum - hscrollBar.LargeChange);
            hscrollBar.Value = n;
        }
        public void ScrollEnd() {
            if (!hscrollBar.Enabled) return;
            hscrollBar.Value = hscrollBar.Maximum - hscrollBar.LargeChange;
        }
        public void ScrollTop() {
            if (!vscrollBar.Enabled) return;
            vscrollBar.Value = vscrollBar.Minimum;
        }
        public void ScrollUp(int rows) {
            if (!vscrollBar.Enabled) return;
            int n = vscrollBar.Value;
            // Scrolling is in rows; ensureCurrentCellVisible and the mouse wheel both call these
            // with row counts.
            n = Math.Max(n - rows, vscrollBar.Minimum);
            vscrollBar.Value = n;
        }
        public void ScrollDown(int rows) {
            if (!vscrollBar.Enabled) return;
            int n = vscrollBar.Value;
            n = Math.Min(n + rows, vscrollBar.Maximum - vscrollBar.LargeChange);
            vscrollBar.Value = n;
        }
        public void ScrollBottom() {
            if (!vscrollBar.Enabled) return;
            vscrollBar.Value = vscrollBar.Maximum;
        }
        #endregion

        #region Selections
        /// <summary>
        /// Adds every bound row that is not already selected; it does nothing unless multi-select
        /// is allowed.
        /// </summary>
        public void SelectAll() {
            if (!AllowSelectMany) return;
            if (BoundModelList == null) return;
            foreach (IModel row in BoundModelList) {
                if (!selectedModels.Contains(row)) selectedModels.Add(row);
            }
        }
        /// <summary>
        /// Clearing ignores AllowSelectMany, so plain navigation can always empty the selection.
        /// </summary>
        public void SelectNone() {
            selectedModels.Clear();
        }
        /// <summary>
        /// Selection stores row objects, not indices, and Contains prevents duplicates.
        /// Out-of-range rows and the append line are ignored, after any requested clear.
        /// </summary>
        public void SelectOne(int rowNo, bool clearOtherSelections) {
            if (!AllowSelectMany) return;

            if (clearOtherSelections) selectedModels.Clear();
            if (BoundModelList == null || rowNo < 0 || rowNo >= listBinder.Count) return;
            if (!selectedModels.Contains(BoundModelList[rowNo])) selectedModels.Add(BoundModelList[rowNo]);
        }
        /// <summary>
        /// The range is inclusive in either direction, and indices outside the data are skipped:
        /// (7, 3) with 5 rows adds rows 3 and 4.
        /// </summary>
        public void SelectRange(int fromRowNo, int toRowNo, bool clearOtherSelections) {
            if (!AllowSelectMany) return;
            if (clearOtherSelections) selectedModels.Clear();
            if (BoundModelList == null) return;
            int minIndex = Math.Min(fromRowNo, toRowNo);
            int maxIndex = Math.Max(fromRowNo, toRowNo);
            for (int i = minIndex; i <= maxIndex; i++) {
                if (i < 0 || i >= listBinder.Count) continue;
                object o = BoundModelList[i];
                if (!selectedModels.Contains(o)) selectedModels.Add(o);
            }
        }
        /// <summary>
        /// Adds the row if absent and removes it if present; out-of-range rows and the append line
        /// are ignored.
        /// </summary>
        public void SelectToggle(int rowNo) {
            if (!AllowSelectMany) return;
            if (BoundModelList == null || rowNo < 0 || rowNo >= listBinder.Count) return;
            object o = BoundModelList[rowNo];
            if (selectedModels.Contains(o)) selectedModels.Remove(o);
            else selectedModels.Add(o);
        }
        #endregion

        #region Cut, copy and paste
        /// <summary>
        /// Copy runs before delete so the selected rows are captured before they are removed; both
        /// go through the command manager.
        /// </summary>
        public void Cut() {
            if (!AllowDelete) return;
            if (BoundModelList == null) return;
            commandManager.Execute(new QuarofenGridCopyCommand(this));
            commandManager.Execute(new QuarofenGridDeleteSelectionsCommand(this));
        }
        public void Copy() {
            if (BoundModelList == null) return;
            commandManager.Execute(new QuarofenGridCopyCommand(this));
        }
        public void Paste() {
            if (!AllowAppend) return;
            if (BoundModelList == null) return;
            commandManager.Execute(new QuarofenGridPasteCommand(this));
        }
        /// <summary>
        /// BeforeDelete can cancel. AfterDelete runs after the delete command, and its return value
        /// is not used.
        /// </summary>
        public void Delete() {
            if (!AllowDelete) return;
            if (BoundModelList == null) return;
            if (!onBeforeDelete()) return;
            
            commandManager.Execute(new QuarofenGridDeleteSelectionsCommand(this));
            
            onAfterDelete();
        }
        #endregion
        
        #region Insert and move rows
        /// <summary>
        /// Insertion goes through an undoable command, and only while appending is allowed and a
        /// list is bound.
        /// </summary>
        public void InsertRow() {
            if (!AllowAppend) return;
            if (BoundModelList == null) return;
            commandManager.Execute(new QuarofenGridInsertRowCommand(this));
        }
        /// <summary>
        /// The first row cannot move up and the last data row cannot move down.
        /// </summary>
        public void MoveRow(bool upwards) {
            if (!AllowMoveRow) return;
            if (BoundModelList == null) return;
            if (upwards && CurrentRowNo == 0) return;
            if (!upwards && CurrentRowNo == BoundModelList.Count-1) return;
            commandManager.Execute(new QuarofenGridMoveRowCommand(this, upwards));
        }
        #endregion
        
        #region Undo and redo
        public void Undo() {
            commandManager.Undo();
        }
        public void Redo() {
            commandManager.Redo();
        }		
        #endregion
        
        #region Grid-specific public methods
        /// <summary>
        /// Counts whole rows between the header band and the horizontal scrollbar. With Height 250,
        /// a 22 px header, a 17 px bar and rowHeight 19: (250-2-22-17)/19 = 11. A negative space
        /// counts as 0 rows.
        /// </summary>
        public int VisibleRows {
            get { 
                return Math.Max(Height-2 - columnsHeadersHeight - hscrollBar.Height, 0) / rowHeight;
            }
        }
        /// <summary>
        /// Clamps into the scrollbar's range before assigning, since ScrollBar.Value throws on
        /// values outside Minimum to Maximum.
        /// </summary>
        public int TopVisibleRow {
            get { return vscrollBar.Value; }
            set {
                 value = Math.Max(value, vscrollBar.Minimum);
                 value = Math.Min(value, vscrollBar.Maximum);
                 vscrollBar.Value = value;
            }
        }
        /// <summary>
        /// The pixel width left for columns after the borders, the row headers and the vertical
        /// scrollbar, never negative.
        /// </summary>
        public int ViewportWidth {
            get { 
                return Math.Max(Width-2 - rowsHeadersWidth - vscrollBar.Width, 0);
            }
        }
        /// <summary>
        /// Clamped the same way as TopVisibleRow; it shifts only the unfrozen columns.
        /// </summary>
        public int ViewportLeftOffset {
            get { return hscrollBar.Value; }
            set {
                 value = Math.Max(value, hscrollBar.Minimum);
                 value = Math.Min(value, hscrollBar.Maximum);
                 hscrollBar.Value = value;
            }
        }
        /// <summary>
        /// Frozen columns ignore the scroll offset. The width is capped at the viewport, so a
        /// column wider than the view gives an editor no wider than the view. The y value is
        /// outside the data area when the current row is scrolled out of view.
        /// </summary>
        public Rectangle CurrentCellBounds {
            get {
                int y = 1+columnsHeadersHeight + (CurrentRowNo - TopVisibleRow) * rowHeight;
                int x = 1 + rowsHeadersWidth - (CurrentColNo < frozenColumns ? 0 : ViewportLeftOffset) + Columns[CurrentColNo].RunTime_OffsetPixels;
                int w = Math.Min(Columns[CurrentColNo].RunTime_WidthPixels, ViewportWidth);
                int h = rowHeight;
                return new Rectangle(x, y, w, h);
            }
        }
        /// <summary>
        /// Number of leading columns pinned against horizontal scrolling; changing it re-lays out
        /// the grid because the scroll range depends on it.
        /// </summary>
        int frozenColumns;
        public int FrozenColumns {
            get { return frozenColumns; }
            set {
                frozenColumns = value; 
                PerformLayout();
            }
        }
        /// <summary>
        /// Freezes every column left of the current one, or unfreezes all: at column 3, columns 0
        /// to 2 become frozen. At column 0 nothing happens.
        /// </summary>
        public void ToggleFreezeColumns() {
            if (FrozenColumns > 0) {
                FrozenColumns = 0;
                return;
            } 
            if (CurrentColNo > 0) FrozenColumns = CurrentColNo;
        }
        #endregion
        #region CurrentColNo
        protected int _currentColNo;
        /// <summary>
        /// Values outside the column range are ignored. Every accepted value, even an unchanged
        /// one, runs onNavigated, which scrolls the cell into view and raises Navigated.
        /// </summary>
        public int CurrentColNo {
            get { return _currentColNo; }
            set {
                if (value < 0 || value >= Columns.Count) return;
                _currentColNo = value;
                onNavigated();
                Invalidate();
            }
        }
        #endregion
        #region CurrentRowNo
        protected int _currentRowNo;
        /// <summary>
        /// Valid rows run from 0 to Count-1, plus Count (the append line) when appending is
        /// allowed. Anything else, or any value while unbound, is ignored.
        /// </summary>
        public int CurrentRowNo {
            get { return _currentRowNo; }
            set {
                if (BoundModelList == null) return;
                if (value < 0 || value > listBinder.Count) return;
                if (value == listBinder.Count && !AllowAppend) return;
                _currentRowNo = value;
                onNavigated();
                Invalidate();
            }
        }
        #endregion

        #region ShowRowNumbers
        private bool showRowNumbers;
        /// <summary>
        /// Only repaints; the wider row headers take effect in the next OnPaint, and layout sees
        /// them at the next PerformLayout.
        /// </summary>
        public bool ShowRowNumbers {
            get { return showRowNumbers; }
            set {
                showRowNumbers = value;
                Invalidate();
            }
        }
        #endregion

        #region Allow Rules
        /// <summary>
        /// The Allow setters only store the flag. Menus, IsInputKey and the action guards read them
        /// on their next use, and no relayout happens.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowAppend { 
            get { return allowAppend; }
            set { allowAppend = value; }
        }
        [DefaultValue(true)]
        public bool AllowEdit { 
            get { return allowEdit; }
            set { allowEdit = value; }
        }
        [DefaultValue(true)]
        public bool AllowDelete {
            get { return allowDelete; }
            set { allowDelete = value; }
        }
        [DefaultValue(true)]
        public bool AllowMoveRow { 
            get { return allowMoveRow; }
            set { allowMoveRow = value; }
        }
        [DefaultValue(true)]
        public bool AllowSelectMany { 
            get { return allowSelectMany; }
            set { allowSelectMany = value; }
        }
        private bool fullRowNavigation;
        [DefaultValue(false)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool FullRowNavigation { 
            get { return fullRowNavigation; }
            set { fullRowNavigation = value; }
        }
        /// <summary>
        /// The getter reflects only AllowEdit. Setting read-only also turns on full-row navigation.
        /// Multi-select is always enabled either way.
        /// </summary>
        public bool ReadOnly {
            get { return !AllowEdit; }
            set {
                AllowAppend          = !value;
                AllowEdit            = !value;
                AllowDelete          = !value;
                AllowSelectMany      = true;
                AllowMoveRow         = !value;
                FullRowNavigation    = value;
            }
        }
        /// <summary>
        /// Inverse of ReadOnly, hidden from the property grid.
        /// </summary>
        [Browsable(false)]
        public bool ReadWrite {
            get { return !ReadOnly; }
            set { ReadOnly = !value; }
        }
        #endregion
        #region QuickFindMode
        private bool quickFindMode = false;
        [DefaultValue(false)]
        public bool QuickFindMode { 
            get { return quickFindMode; }
            set {
                quickFindMode = value;
                Invalidate();
            }
        }
        #endregion
        #region Property SelectedModels
        /// <summary>
        /// Returns the live list, so outside changes to it also repaint through
        /// selectedModels_CollectionChanged.
        /// </summary>
        [Browsable(false)]
        public BindableList<object> SelectedModels {
            get { return selectedModels; }
        }
        private void selectedModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            Invalidate();
        }
        #endregion
        
        #region Navigated events
        public event QuarofenGridHandler         Navigated;

        /// <summary>
        /// Scrolls the current cell into view, re-lays out and repaints, then raises Navigated with
        /// the row object. The row object is null on the append line or when unbound, and the form
        /// passed along may be null.
        /// </summary>
        private void onNavigated() {
            ensureCurrentCellVisible();
            PerformLayout();
            Invalidate();
        
            object row = BoundModelList != null && CurrentRowNo >= 0 && CurrentRowNo < listBinder.Count 
                ? BoundModelList[CurrentRowNo]
                : null;
            Form f = FindForm();
            if (Navigated != null) Navigated(this, row, f);
        }
        #endregion

        #region Private core helper methods
        /// <summary>
        /// With 5 rows and no append line the highest valid row is 4, and with appending it is 5.
        /// When nothing is bound or the list is empty, row 0 is requested.
        /// </summary>
        private void ensureCurrentRowNumValid() {
            if (BoundModelList == null || listBinder.Count == 0) {
                CurrentRowNo = 0;
                return;
            }
            int viewableLines = listBinder.Count;
            if (AllowAppend) viewableLines++;
            if (CurrentRowNo >= viewableLines) CurrentRowNo = viewableLines-1;
        }
        /// <summary>
        /// The vertical check scrolls by the exact overshoot: with top 0, 10 visible rows and row
        /// 12, ScrollDown(3) shows rows 3 to 12. The horizontal checks are skipped in full-row
        /// mode, since no single column is current there.
        /// </summary>
        private void ensureCurrentCellVisible() {
            // V E R T I C A L
            // ensure that vertical scrolling keeps us visible
            if (CurrentRowNo > TopVisibleRow+VisibleRows-1) {
                ScrollDown(CurrentRowNo - TopVisibleRow - VisibleRows+1);
            }
            if (CurrentRowNo < TopVisibleRow) {
                ScrollUp(TopVisibleRow - CurrentRowNo);
            }
            if (Columns.Count == 0) return;
            // H O R I Z O N T A L
            if (FullRowNavigation) return;

            // ensure that current column number is valid
            if (CurrentColNo >= Columns.Count) CurrentColNo = Columns.Count-1;
            // ensure that horizontal scrolling keeps us visible
            int x = Columns[CurrentColNo].RunTime_OffsetPixels;
            int w = Columns[CurrentColNo].RunTime_WidthPixels;
            // If the cell's right edge is past the viewport it scrolls right by the overshoot: x
            // 400, width 100, offset 0 and viewport 450 give a scroll of 50.
            if (x + w > ViewportLeftOffset + ViewportWidth) ScrollRight(x + w - ViewportLeftOffset - ViewportWidth);
            
            bool isUnfrozen = CurrentColNo >= frozenColumns;
            int frozenWidth = Columns.GetFrozenRuntimeWidth(frozenColumns);
            // Frozen columns cover the leftmost frozenWidth pixels, so an unfrozen column must
            // start at or right of offset plus frozenWidth. With offset 200, frozen 100 and x 250,
            // it scrolls left by 50.
            if (isUnfrozen && x < ViewportLeftOffset + frozenWidth) ScrollLeft(ViewportLeftOffset + frozenWidth - x);
        }
        #endregion
        #region Private fields
        /// <summary>
        /// Holds row objects rather than row numbers, so the selection stays with the same objects
        /// when rows move. initializeComponent replaces this instance.
        /// </summary>
        protected BindableList<object> selectedModels = new BindableList<object>();
        
        /// <summary>
        /// Every permission starts enabled, matching the DefaultValue(true) attributes on the
        /// public properties.
        /// </summary>
        private bool allowAppend     = true;
        private bool allowEdit       = true;
        private bool allowDelete     = true;
        private bool allowMoveRow    = true;
        private bool allowSelectMany = true;
        #endregion
    }
}
