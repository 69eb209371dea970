/*
 * Defines a tree of rectangular print elements, each with geometry, text, image, font, border,
 * fill and opacity settings, and a child list that keeps every child's Parent pointing back at its
 * owner. Property setters raise change notifications. Child changes are turned into a "Children"
 * notification on the owning element, so they travel up to the root. Painting is recursive: each
 * element moves the Graphics origin to its absolute offset, then draws its background, image,
 * text, border, design-time handles and children. Font attributes and opacity are combined from up
 * to two ancestors. Hit testing, moving and resizing serve a designer and keep an element inside
 * its parent, and ToFastText/FromFastText save and load the settings, reading older key names when
 * the current ones are missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.IO;
using EvriRio.DataBinding;

namespace EvriRio.PrintForms.Laser
    {
    /// <summary>
    /// Base print element. Left, Top, Width and Height are relative to the parent element. The
    /// paint code turns them into drawing units through UnitConverter.MillimetersToDots. Most
    /// setters store the value and call onPropertyChanged from BindableBase without checking
    /// whether it changed; Parent, Collection and Selected do compare first.
    /// </summary>
    public class Printable : BindableBase
        {
        //===================================
        // Enums
        //===================================

        public enum BorderStyleType
            {
            /// <summary>
            /// Each member carries a UiInfo display label. paintBorder maps every member except
            /// None to the lines it draws. None, like a BorderWidth of 0, draws no border and only
            /// shows the dashed outline in design mode.
            /// </summary>
            [UiInfo("Χωρίς πλαίσιο")] None,
            [UiInfo("Κανονικό")] Normal,
            [UiInfo("Πάνω και κάτω")] TopAndBottom,
            [UiInfo("Αριστερά και δεξιά")] LeftAndRight,
            [UiInfo("Πάνω μόνο")] Top,
            [UiInfo("Κάτω μόνο")] Bottom,
            [UiInfo("Αριστερά μόνο")] Left,
            [UiInfo("Δεξιά μόνο")] Right,
            [UiInfo("Διαγώνια (/)")] DiagonalNE,
            [UiInfo("Διαγώνια (\\)")] DiagonalSE,
            [UiInfo("Χιαστί")] CrossDiagonal,
            [UiInfo("Ελλειψη")] Ellipsis
            }

        /// <summary>
        /// Kinds reported by PrintablesCollection.ListChanged. A replacement through the indexer is
        /// reported as ItemDeleted followed by ItemInserted at the same index, and ListClearing is
        /// raised before the items are removed.
        /// </summary>
        public enum ListChangeType
            {
            ListClearing,
            ItemInserted,
            ItemDeleted,
            ItemPropertyChanged
            }

        /// <summary>
        /// Result of GetHitPosition and the input to ResizeFrom. The eight handle members name the
        /// corner and edge-midpoint squares drawn by paintHandles. ClientArea means inside the
        /// bounds but on no handle, and None means outside.
        /// </summary>
        public enum HitPosition
            {
            None,
            TopLeft,
            TopCenter,
            TopRight,
            MiddleLeft,
            MiddleRight,
            BottomLeft,
            BottomCenter,
            BottomRight,
            ClientArea
            }

        /// <summary>
        /// For ListClearing the index is -1 and item and propertyName are null. propertyName is set
        /// only for ItemPropertyChanged.
        /// </summary>
        public delegate void ListChangedEventHandler(PrintablesCollection sender, ListChangeType type, int index, Printable item, string propertyName);

        /// <summary>
        /// Typed list of elements owned by one Printable. The CollectionBase hooks below set each
        /// inserted item's Parent to the owner, clear it on removal, and subscribe to each item's
        /// PropertyChanged so item edits are relayed as ListChanged events. Because Parent is set
        /// after the item is already in the list, Printable.onParentChanged finds it there and does
        /// not add it again.
        /// </summary>
        public class PrintablesCollection : System.Collections.CollectionBase
            {
            /// <summary>
            /// May be null, in which case inserted items get a null Parent and no font or opacity
            /// inheritance.
            /// </summary>
            private Printable owner;

            public PrintablesCollection(Printable owner)
                {
                this.owner = owner;
                }

            public Printable Owner
                {
                get
                    {
                    return this.owner;
                    }
                }

            public void Add(Printable element)
                {
                this.List.Add(element);
                }

            /// <summary>
            /// Each item goes through List.Add, so each one fires OnInsertComplete and is
            /// re-parented to this owner. The items also stay in the source collection.
            /// </summary>
            public void AddRange(PrintablesCollection collection)
                {
                foreach (Printable p in collection) List.Add(p);
                }

            /// <summary>
            /// Assigning through the setter runs OnSetComplete, which detaches the old item and
            /// attaches the new one.
            /// </summary>
            public Printable this[int index]
                {
                get
                    {
                    return (Printable)this.List[index];
                    }
                set
                    {
                    this.List[index] = value;
                    }
                }

            public void Insert(int index, Printable element)
                {
                this.List.Insert(index, element);
                }

            public void Remove(Printable element)
                {
                this.List.Remove(element);
                }

            public int IndexOf(Printable element)
                {
                return this.List.IndexOf(element);
                }

            public bool Contains(Printable element)
                {
                return this.List.Contains(element);
                }

            //======================================
            //======================================
            // Collection events
            //======================================
            //======================================

            protected override void OnClear()
                {
                // Clear does not call OnRemoveComplete, so items are unhooked here while the inner
                // list still holds them. Setting Parent to null does not modify this list, so the
                // enumeration stays valid.
                foreach (Printable p in this)
                    {
                    p.Parent = null;
                    p.PropertyChanged -= listItem_PropertyChanged;
                    }
                // Listeners get ListClearing while the items are still present and can still
                // inspect them.
                this.onListChanged(ListChangeType.ListClearing);
                base.OnClear();
                }

            protected override void OnClearComplete()
                {
                base.OnClearComplete();
                }

            protected override void OnInsertComplete(int index, object value)
                {
                // At this point the item is already in the inner list, so the Parent setter's
                // IndexOf check succeeds and no second Add happens.
                Printable p = (Printable)value;
                p.Parent = this.owner;
                p.PropertyChanged += listItem_PropertyChanged;
                base.OnInsertComplete(index, value);
                // The event is raised after the base call, so handlers see the item at the given
                // index.
                onListChanged(ListChangeType.ItemInserted, index, p);
                }

            protected override void OnRemoveComplete(int index, object value)
                {
                Printable p = (Printable)value;
                // Clearing Parent first means the owner's font and opacity no longer affect the
                // removed item when the event fires.
                p.Parent = null;
                p.PropertyChanged -= listItem_PropertyChanged;
                base.OnRemoveComplete(index, value);
                onListChanged(ListChangeType.ItemDeleted, index, p);
                }

            protected override void OnSetComplete(int index, object oldValue, object newValue)
                {
                base.OnSetComplete(index, oldValue, newValue);
                Printable oldp = (Printable)oldValue;
                Printable newp = (Printable)newValue;
                // The null checks allow replacing to or from null; each non-null side gets its own
                // Deleted or Inserted event.
                if (oldValue != null)
                    {
                    oldp.Parent = null;
                    oldp.PropertyChanged -= listItem_PropertyChanged;
                    onListChanged(ListChangeType.ItemDeleted, index, oldp);
                    }
                if (newValue != null)
                    {
                    newp.Parent = this.owner;
                    newp.PropertyChanged += listItem_PropertyChanged;
                    onListChanged(ListChangeType.ItemInserted, index, newp);
                    }
                }

            //======================================
            //======================================
            // ListChanged handling
            //======================================
            //======================================
            private void onListChanged(ListChangeType type, int index = -1, Printable item = null, string itemPropertyName = null)
                {
                // Copying the delegate is not needed for correctness here; the null check only
                // skips raising when nobody is subscribed.
                if (this.ListChanged != null) this.ListChanged.Invoke(this, type, index, item, itemPropertyName);
                }

            /// <summary>
            /// Relays any property change of a contained item. The index is looked up at
            /// notification time with a linear search, so it reflects the item's current position.
            /// </summary>
            private void listItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
                {
                Printable p = (Printable)sender;
                int index = this.IndexOf(p);
                this.onListChanged(ListChangeType.ItemPropertyChanged, index, p, e.PropertyName);
                }

            public event ListChangedEventHandler ListChanged;

            /// <summary>
            /// Returns the element after current. For example, with three items and current at
            /// index 2, it returns item 0 when wrap is true and null when wrap is false. It also
            /// returns null for an empty list or when current is not in the list.
            /// </summary>
            public Printable GetNext(Printable current, bool wrap)
                {
                if (this.Count == 0) return null;

                int index = this.IndexOf(current);
                if (index == -1) return null;

                if (index == (this.Count - 1))
                    {
                    if (!wrap) return null;
                    return this[0];
                    }
                else
                    {
                    return this[index + 1];
                    }
                }

            /// <summary>
            /// Mirror of GetNext. At index 0 it returns the last item when wrapping and null
            /// otherwise; an empty list or an unknown current also gives null.
            /// </summary>
            public Printable GetPrev(Printable current, bool wrap)
                {
                if (this.Count == 0) return null;

                int index = this.IndexOf(current);
                if (index == -1) return null;

                if (index == 0)
                    {
                    if (!wrap) return null;
                    return this[this.Count - 1];
                    }
                else
                    {
                    return this[index - 1];
                    }
                }
            }

        //===================================
        // Fields
        //===================================
        private const int handlerSquareSizeInPixels = 8;

        /// <summary>
        /// Set through Parent, which also inserts this element into the new parent's Children if it
        /// is missing.
        /// </summary>
        private Printable parent = null;
        /// <summary>
        /// The collection this element was explicitly assigned to through the Collection property,
        /// which may differ from parent.Children.
        /// </summary>
        private PrintablesCollection collection;
        /// <summary>
        /// Created in the constructor with this element as owner; the reference is never replaced.
        /// </summary>
        private PrintablesCollection children = null;

        private bool selected = false;
        /// <summary>
        /// Position and size fields, stored relative to the parent and converted to drawing units
        /// only at paint time.
        /// </summary>
        private float x = 0;
        private float y = 0;
        private float w = 0;
        private float h = 0;
        private string text = null;
        private Image image = null;
        private ContentAlignment alignment = ContentAlignment.MiddleLeft;
        private bool wordWrap = false;
        private bool autoHeight = false;
        private string fontName = null;
        private int fontSizeAdjust = 0;
        private bool fontBold = false;
        private bool fontItalic = false;
        private bool fontUnderline = false;
        private bool fontStrikeout = false;
        /// <summary>
        /// Six hex digits of colour. An empty value makes TextColor black, through generateColor.
        /// </summary>
        private string textColorHex = "000000";
        private int borderWidth = 0;
        private int borderRadius = 0;
        private string borderColorHex = "000000";
        private BorderStyleType borderStyle = BorderStyleType.Normal;
        /// <summary>
        /// An empty string means no fill, because generateColor returns Color.Transparent for it
        /// with defaultToBlack false.
        /// </summary>
        private string fillColorHex = "";
        /// <summary>
        /// Percentage applied to colour alpha together with up to two ancestors' values, and on its
        /// own to the image alpha.
        /// </summary>
        private int opacityPercent = 100;
        private bool lastPageOnly = false;

        //===================================
        // Constructor
        //===================================
        public Printable()
            {
            // The subscription turns every insert, delete, clear or child property edit into a
            // "Children" change on this element. Since this element is itself an item in its
            // parent's Children, that change is relayed upward to the root.
            this.children = new PrintablesCollection(this);
            this.children.ListChanged += children_ListChanged;
            }

        //===================================
        // Event: Parent Changed
        //===================================
        public Printable Parent
            {
            get
                {
                return this.parent;
                }
            set
                {
                // The equality guard keeps onParentChanged from running again when the same parent
                // is assigned.
                if (this.parent != value)
                    {
                    this.parent = value;
                    this.onParentChanged();
                    }
                }
            }

        protected virtual void onParentChanged()
            {
            // Only the new parent's list is updated. An element that is re-parented by assignment
            // stays in its former parent's Children until that collection removes it.
            if (this.parent != null && this.parent.Children.IndexOf(this) == -1) this.parent.Children.Add(this);
            if (this.ParentChanged != null) this.ParentChanged.Invoke(this, EventArgs.Empty);
            }

        public event EventHandler ParentChanged;

        //===================================
        // Event: Collection Changed
        //===================================
        public PrintablesCollection Collection
            {
            get
                {
                return this.collection;
                }
            set
                {
                // Guarded so the add-and-reparent logic in onCollectionChanged runs only on a real
                // change.
                if (this.collection != value)
                    {
                    this.collection = value;
                    this.onCollectionChanged();
                    }
                }
            }

        protected virtual void onCollectionChanged()
            {
            // Adding runs the collection's OnInsertComplete, which already sets Parent to the
            // owner. The next line then matters only when the element was already in the list.
            // Setting Collection to null changes neither the list nor Parent.
            if (this.collection != null && this.collection.IndexOf(this) == -1) this.collection.Add(this);
            if(this.collection!=null && this.collection.Owner != null) this.Parent = this.collection.Owner;
            if (this.CollectionChanged != null) this.CollectionChanged.Invoke(this, EventArgs.Empty);
            }

        public event EventHandler CollectionChanged;

        //===================================
        // Children
        //===================================
        public PrintablesCollection Children
            {
            get
                {
                return this.children;
                }
            }

        /// <summary>
        /// Type, index and item are dropped; listeners of this element learn only that Children
        /// changed and must re-read it.
        /// </summary>
        private void children_ListChanged(PrintablesCollection sender, ListChangeType type, int index, Printable item, string propertyName)
            {
            this.onPropertyChanged("Children");
            }

        //===================================
        // Bounds
        //===================================
        public bool Selected
            {
            get
                {
                return this.selected;
                }
            set
                {
                // Notifies only on a real change. onPaint reads this flag to decide whether to
                // draw resize handles in design mode.
                if (this.selected != value)
                    {
                    this.selected = value;
                    this.onPropertyChanged("Selected");
                    }
                }
            }

        /// <summary>
        /// The setter goes through Left and Top, so listeners get two notifications, Left first and
        /// then Top.
        /// </summary>
        public PointF Location
            {
            get
                {
                return new PointF(this.x, this.y);
                }
            set
                {
                this.Left = value.X;
                this.Top = value.Y;
                }
            }

        public SizeF Size
            {
            get
                {
                return new SizeF(this.w, this.h);
                }
            set
                {
                this.Width = value.Width;
                this.Height = value.Height;
                }
            }

        /// <summary>
        /// Raises four notifications in the order Left, Top, Width, Height. Listeners can see
        /// partly updated bounds between them.
        /// </summary>
        public RectangleF Bounds
            {
            get
                {
                return new RectangleF(this.x, this.y, this.w, this.h);
                }
            set
                {
                this.Left = value.Left;
                this.Top = value.Top;
                this.Width = value.Width;
                this.Height = value.Height;
                }
            }

        /// <summary>
        /// Raises a notification even when the value is unchanged. MoveFrom and verifyWithinParent
        /// can therefore notify Top more than once per call.
        /// </summary>
        public float Top
            {
            get
                {
                return this.y;
                }
            set
                {
                this.y = value;
                this.onPropertyChanged("Top");
                }
            }

        public float Left
            {
            get
                {
                return this.x;
                }
            set
                {
                this.x = value;
                this.onPropertyChanged("Left");
                }
            }

        /// <summary>
        /// Derived value with no setter; for example, Top 10 and Height 5 give Bottom 15.
        /// </summary>
        public float Bottom
            {
            get
                {
                return this.y + this.h;
                }
            }

        public float Right
            {
            get
                {
                return this.x + this.w;
                }
            }

        public float Width
            {
            get
                {
                return this.w;
                }
            set
                {
                this.w = value;
                this.onPropertyChanged("Width");
                }
            }

        public float Height
            {
            get
                {
                return this.h;
                }
            set
                {
                this.h = value;
                this.onPropertyChanged("Height");
                }
            }

        public string Text
            {
            get
                {
                return this.text;
                }
            set
                {
                this.text = value;
                this.onPropertyChanged("Text");
                }
            }

        public Image Image
            {
            get
                {
                return this.image;
                }
            set
                {
                this.image = value;
                this.onPropertyChanged("Image");
                }
            }

        /// <summary>
        /// The getter re-encodes the current image as PNG whatever format it was loaded from, and
        /// returns the hex text from Cv.BytesToHexString. It returns an empty string when there is
        /// no image, which the setter turns back into null.
        /// </summary>
        public string ImageInHex
            {
            get
                {
                if (this.image == null) return string.Empty;
                MemoryStream ms = new MemoryStream();
                this.Image.Save(ms, ImageFormat.Png);
                // Save leaves the stream position at the end, so it must be rewound before
                // reading, or Read would return no bytes.
                ms.Seek(0, SeekOrigin.Begin);
                byte[] b = new byte[ms.Length];
                ms.Read(b, 0, b.Length);
                return Cv.BytesToHexString(b);
                }
            set
                {
                // A null or empty value clears the image, which keeps the round trip symmetric
                // with the getter's empty string.
                if (value == null || value.Length == 0)
                    {
                    this.Image = null;
                    return;
                    }
                // The stream is left open on purpose: GDI+ requires the stream passed to
                // Image.FromStream to stay available for the lifetime of the image.
                MemoryStream ms = new MemoryStream(Cv.HexStringToBytes(value));
                this.Image = Image.FromStream(ms);
                this.onPropertyChanged("Image");
                }
            }

        /// <summary>
        /// paintText splits the value into a horizontal part (StringFormat.Alignment) and a
        /// vertical part (LineAlignment).
        /// </summary>
        public ContentAlignment Alignment
            {
            get
                {
                return this.alignment;
                }
            set
                {
                this.alignment = value;
                this.onPropertyChanged("Alignment");
                }
            }

        public bool WordWrap
            {
            get
                {
                return this.wordWrap;
                }
            set
                {
                this.wordWrap = value;
                this.onPropertyChanged("WordWrap");
                }
            }

        /// <summary>
        /// Has an effect only together with WordWrap; CalculatePrintableSize measures the text only
        /// when both are true.
        /// </summary>
        public bool AutoHeight
            {
            get
                {
                return this.autoHeight;
                }
            set
                {
                this.autoHeight = value;
                this.onPropertyChanged("AutoHeight");
                }
            }

        /// <summary>
        /// Null or empty means the name is inherited, first from the parent and then from the
        /// grandparent in generateFont, with "Arial" as the final fallback.
        /// </summary>
        public string FontName
            {
            get
                {
                return this.fontName;
                }
            set
                {
                this.fontName = value;
                this.onPropertyChanged("FontName");
                }
            }

        /// <summary>
        /// Added to the parent's and grandparent's adjustments in generateFont. A total of 0
        /// becomes size 9 and a negative total becomes size 1.
        /// </summary>
        public int FontSizeAdjust
            {
            get
                {
                return this.fontSizeAdjust;
                }
            set
                {
                this.fontSizeAdjust = value;
                this.onPropertyChanged("FontSizeAdjust");
                }
            }

        public bool FontBold
            {
            get
                {
                return this.fontBold;
                }
            set
                {
                this.fontBold = value;
                this.onPropertyChanged("FontBold");
                }
            }

        public bool FontItalic
            {
            get
                {
                return this.fontItalic;
                }
            set
                {
                this.fontItalic = value;
                this.onPropertyChanged("FontItalic");
                }
            }

        public bool FontUnderline
            {
            get
                {
                return this.fontUnderline;
                }
            set
                {
                this.fontUnderline = value;
                this.onPropertyChanged("FontUnderline");
                }
            }

        public bool FontStrikeout
            {
            get
                {
                return this.fontStrikeout;
                }
            set
                {
                this.fontStrikeout = value;
                this.onPropertyChanged("FontStrikeout");
                }
            }

        /// <summary>
        /// Combines only this element's four style flags. generateFont builds its own combination
        /// that also ORs in the ancestors' flags.
        /// </summary>
        private FontStyle FontStyle
            {
            get
                {
                FontStyle fs = FontStyle.Regular;

                if (this.FontBold) fs |= FontStyle.Bold;
                if (this.FontItalic) fs |= FontStyle.Italic;
                if (this.FontUnderline) fs |= FontStyle.Underline;
                if (this.FontStrikeout) fs |= FontStyle.Strikeout;

                return fs;
                }
            }

        public string TextColorHex
            {
            get
                {
                return this.textColorHex;
                }
            set
                {
                this.textColorHex = value;
                this.onPropertyChanged("TextColorHex");
                }
            }

        /// <summary>
        /// Alpha comes from the opacity chain in generateColor, and an empty hex gives black.
        /// </summary>
        public Color TextColor
            {
            get
                {
                return this.generateColor(this.TextColorHex, true);
                }
            }

        /// <summary>
        /// Passed to the Pen as-is in the Graphics' units, with no MillimetersToDots conversion,
        /// unlike BorderRadius. Zero suppresses the border.
        /// </summary>
        public int BorderWidth
            {
            get
                {
                return this.borderWidth;
                }
            set
                {
                this.borderWidth = value;
                this.onPropertyChanged("BorderWidth");
                }
            }

        /// <summary>
        /// Converted with MillimetersToDots and used by createGraphicsPath. It rounds only the
        /// background and the Normal border style; 0 gives square corners.
        /// </summary>
        public int BorderRadius
            {
            get
                {
                return this.borderRadius;
                }
            set
                {
                this.borderRadius = value;
                this.onPropertyChanged("BorderRadius");
                }
            }

        public string BorderColorHex
            {
            get
                {
                return this.borderColorHex;
                }
            set
                {
                this.borderColorHex = value;
                this.onPropertyChanged("BorderColorHex");
                }
            }

        public Color BorderColor
            {
            get
                {
                return this.generateColor(this.BorderColorHex, true);
                }
            }

        public BorderStyleType BorderStyle
            {
            get
                {
                return this.borderStyle;
                }
            set
                {
                this.borderStyle = value;
                this.onPropertyChanged("BorderStyle");
                }
            }

        public string FillColorHex
            {
            get
                {
                return this.fillColorHex;
                }
            set
                {
                this.fillColorHex = value;
                this.onPropertyChanged("FillColorHex");
                }
            }

        /// <summary>
        /// An empty FillColorHex gives Color.Transparent, which paintBackrground treats as "no
        /// fill".
        /// </summary>
        public Color FillColor
            {
            get
                {
                return this.generateColor(this.FillColorHex, false);
                }
            }

        /// <summary>
        /// In generateColor this is multiplied with the parent's and grandparent's values; for
        /// example, 50 under a parent at 50 gives alpha 0.25 × 255 = 63. paintImage uses only this
        /// element's own value.
        /// </summary>
        public int OpacityPercent
            {
            get
                {
                return this.opacityPercent;
                }
            set
                {
                this.opacityPercent = value;
                this.onPropertyChanged("OpacityPercent");
                }
            }

        /// <summary>
        /// Persisted by ToFastText and FromFastText.
        /// </summary>
        public bool LastPageOnly
            {
            get
                {
                return this.lastPageOnly;
                }
            set
                {
                this.lastPageOnly = value;
                this.onPropertyChanged("LastPageOnly");
                }
            }

        //===================================
        // Dispatch methods
        //===================================
        public virtual void Paint(RuntimePaintParams paintParams, IContentProvider provider, PointF offset)
            {
            // Template for painting. offset is this element's absolute top-left before conversion,
            // and children are painted with offset plus their own Left and Top. Each child's paint
            // resets the transform, so when onPaint returns the Graphics is translated to the last
            // painted child. That is why onAfterPaint receives offset, so an override can relocate
            // before drawing.
            this.onBeforePaint(paintParams, offset);
            this.onPaint(paintParams, provider, offset);
            this.onAfterPaint(paintParams, offset);
            }

        /// <summary>
        /// Relocates to this element's own Location rather than to an absolute offset, so the grid
        /// lines up only when Location is already absolute, as for a root element.
        /// </summary>
        public virtual void PaintGrid(RuntimePaintParams paintParams, int gridSize)
            {
            this.paintRelocate(paintParams, this.Location);

            Pen pen1 = new Pen(Color.FromArgb(7, 0, 0, 255));
            Pen pen2 = new Pen(Color.FromArgb(20, 0, 0, 255));
            // Lines run from 0 to Width inclusive, every gridSize. Every tenth line uses the
            // darker pen; with gridSize 5, lines at 0 and 50 are darker and 5 to 45 are faint.
            for (int i = 0; i <= this.Width; i += gridSize)
                {
                PointF p1 = (PointF)paintParams.UnitConverter.MillimetersToDots(new PointF(i, 0));
                PointF p2 = (PointF)paintParams.UnitConverter.MillimetersToDots(new PointF(i, this.Height));
                Pen pen = ((i % (gridSize * 10)) == 0) ? pen2 : pen1;
                paintParams.Graphics.DrawLine(pen, p1, p2);
                }
            for (int i = 0; i <= this.Height; i += gridSize)
                {
                PointF p1 = (PointF)paintParams.UnitConverter.MillimetersToDots(new PointF(0, i));
                PointF p2 = (PointF)paintParams.UnitConverter.MillimetersToDots(new PointF(this.Width, i));
                Pen pen = ((i % (gridSize * 10)) == 0) ? pen2 : pen1;
                paintParams.Graphics.DrawLine(pen, p1, p2);
                }
            }

        /// <summary>
        /// Sets the origin so the rest of painting can draw from (0,0) in local coordinates.
        /// </summary>
        protected virtual void onBeforePaint(RuntimePaintParams paintParams, PointF offset)
            {
            this.paintRelocate(paintParams, offset);
            }

        /// <summary>
        /// Drawing order sets the layering: background, image, text, border, handles, children,
        /// with later items on top. Text is drawn from the raw Text value; the provider is passed
        /// only to the children.
        /// </summary>
        protected virtual void onPaint(RuntimePaintParams paintParams, IContentProvider provider, PointF offset)
            {
            this.paintBackrground(paintParams);
            this.paintImage(paintParams);
            this.paintText(paintParams, this.text);
            this.paintBorder(paintParams);
            if (paintParams.DesignMode && this.Selected) this.paintHandles(paintParams);
            this.paintChildren(paintParams, provider, offset);
            }

        protected virtual void onAfterPaint(RuntimePaintParams paintParams, PointF offset)
            {
            }

        //===================================
        // Actual paint methods
        //===================================
        protected void paintRelocate(RuntimePaintParams paintParams, PointF offset)
            {
            // Converts the millimetre offset to drawing units. ResetTransform discards any earlier
            // translation so the offset is absolute, not accumulated.
            float x = paintParams.UnitConverter.MillimetersToDots(offset.X);
            float y = paintParams.UnitConverter.MillimetersToDots(offset.Y);
            paintParams.Graphics.ResetTransform();
            paintParams.Graphics.TranslateTransform(x, y);
            }

        protected virtual void paintBackrground(RuntimePaintParams paintParams)
            {
            // Drawn at the local origin, because paintRelocate has already translated the
            // Graphics. The same rounded path as the Normal border is used so the fill and the
            // outline match.
            RectangleF rectPoints = new RectangleF(new PointF(0, 0), paintParams.UnitConverter.MillimetersToDots(this.Size));
            int radPoints = paintParams.UnitConverter.MillimetersToDots(this.BorderRadius);
            GraphicsPath path = this.createGraphicsPath(rectPoints, radPoints);
            // Only an empty FillColorHex yields Color.Transparent. A hex colour at zero opacity
            // compares unequal, because Color equality also compares known-colour identity, so it
            // takes the fill branch with alpha 0.
            if (this.FillColor != Color.Transparent)
                {
                Pen penf = new Pen(this.FillColor);
                paintParams.Graphics.FillPath(penf.Brush, path);
                penf.Dispose();
                }
            else
                {
                if (paintParams.DesignMode)
                    {
                    // In design mode an unfilled element still gets an almost invisible fill with
                    // alpha 2.
                    Pen penDesignTime = new Pen(Color.FromArgb(2, 0, 0, 0));
                    paintParams.Graphics.FillPath(penDesignTime.Brush, path);
                    penDesignTime.Dispose();
                    }
                }
            }

        protected virtual void paintBorder(RuntimePaintParams paintParams)
            {
            // The pen width is BorderWidth unconverted, and lines are centred on the edges, so
            // half of the width extends outside the element's area.
            RectangleF rectPoints = new RectangleF(new PointF(0, 0), paintParams.UnitConverter.MillimetersToDots(this.Size));
            int radPoints = paintParams.UnitConverter.MillimetersToDots(this.BorderRadius);
            Pen pen = new Pen(this.BorderColor, this.BorderWidth);

            // For each style listed in BorderStyleType, this chain draws only the named edges or
            // diagonals. Only Normal uses the rounded path; the other styles ignore BorderRadius.
            if (this.BorderWidth > 0 && this.BorderStyle != BorderStyleType.None)
                {
                if (this.BorderStyle == BorderStyleType.Normal)
                    {
                    GraphicsPath path = createGraphicsPath(rectPoints, radPoints);
                    paintParams.Graphics.DrawPath(pen, path);
                    }
                else if (this.BorderStyle == BorderStyleType.Top) paintParams.Graphics.DrawLine(pen, 0, 0, rectPoints.Width, 0);
                else if (this.BorderStyle == BorderStyleType.Bottom) paintParams.Graphics.DrawLine(pen, 0, rectPoints.Height, rectPoints.Width, rectPoints.Height);
                else if (this.BorderStyle == BorderStyleType.TopAndBottom)
                    {
                    paintParams.Graphics.DrawLine(pen, 0, 0, rectPoints.Width, 0);
                    paintParams.Graphics.DrawLine(pen, 0, rectPoints.Height, rectPoints.Width, rectPoints.Height);
                    }
                else if (this.BorderStyle == BorderStyleType.Left) paintParams.Graphics.DrawLine(pen, 0, 0, 0, rectPoints.Height);
                else if (this.BorderStyle == BorderStyleType.Right) paintParams.Graphics.DrawLine(pen, rectPoints.Width, 0, rectPoints.Width, rectPoints.Height);
                else if (this.BorderStyle == BorderStyleType.LeftAndRight)
                    {
                    paintParams.Graphics.DrawLine(pen, 0, 0, 0, rectPoints.Height);
                    paintParams.Graphics.DrawLine(pen, rectPoints.Width, 0, rectPoints.Width, rectPoints.Height);
                    }
                else if (this.BorderStyle == BorderStyleType.DiagonalNE) paintParams.Graphics.DrawLine(pen, 0, rectPoints.Height, rectPoints.Width, 0);
                else if (this.BorderStyle == BorderStyleType.DiagonalSE) paintParams.Graphics.DrawLine(pen, 0, 0, rectPoints.Width, rectPoints.Height);
                else if (this.BorderStyle == BorderStyleType.CrossDiagonal)
                    {
                    paintParams.Graphics.DrawLine(pen, 0, rectPoints.Height, rectPoints.Width, 0);
                    paintParams.Graphics.DrawLine(pen, 0, 0, rectPoints.Width, rectPoints.Height);
                    }
                else if (this.BorderStyle == BorderStyleType.Ellipsis) paintParams.Graphics.DrawEllipse(pen, rectPoints);
                }
            else
                {
                // Gives an element without a visible border a faint dashed outline in the
                // designer; in print mode nothing is drawn.
                if (paintParams.DesignMode)
                    {
                    pen = new Pen(Color.FromArgb(50, 0, 0, 0));
                    pen.DashStyle = DashStyle.Dash;
                    paintParams.Graphics.DrawRectangle(pen, rectPoints.X, rectPoints.Y, rectPoints.Width, rectPoints.Height);
                    }
                }
            pen.Dispose();
            }

        protected virtual void paintHandles(RuntimePaintParams paintParams)
            {
            // Handle positions are computed from szPix in local coordinates, because the Graphics
            // is already translated to this element. The eight points match the order and
            // positions tested by GetHitPosition.
            RectangleF rPix = paintParams.UnitConverter.MillimetersToDots(this.Bounds);
            SizeF szPix = paintParams.UnitConverter.MillimetersToDots(this.Size);

            this.paintHandle(paintParams, 0, 0);
            this.paintHandle(paintParams, szPix.Width / 2, 0);
            this.paintHandle(paintParams, szPix.Width, 0);
            this.paintHandle(paintParams, 0, szPix.Height / 2);
            this.paintHandle(paintParams, szPix.Width, szPix.Height / 2);
            this.paintHandle(paintParams, 0, szPix.Height);
            this.paintHandle(paintParams, 0 + szPix.Width / 2, szPix.Height);
            this.paintHandle(paintParams, szPix.Width, szPix.Height);
            }

        protected virtual void paintHandle(RuntimePaintParams paintParams, float xInPixels, float yInPixels)
            {
            // Centres an 8-pixel square on the point; for example, x = 100 gives a square from 96
            // to 104.
            int radius = handlerSquareSizeInPixels / 2;
            RectangleF rect = new RectangleF(xInPixels - radius, yInPixels - radius, handlerSquareSizeInPixels, handlerSquareSizeInPixels);
            paintParams.Graphics.FillRectangle(Brushes.LightCyan, rect);
            paintParams.Graphics.DrawRectangle(Pens.Black, rect.X, rect.Y, rect.Width, rect.Height);
            }

        protected virtual void paintText(RuntimePaintParams paintParams, string text)
            {
            // Null or empty text draws nothing and skips creating a font.
            if (text == null || text.Length == 0) return;

            RectangleF rectPoints = new RectangleF(new PointF(0, 0), paintParams.UnitConverter.MillimetersToDots(this.Size));

            StringFormat sf = new StringFormat();
            // Maps ContentAlignment onto StringFormat. For example, BottomCenter matches neither
            // the left nor the right list and becomes Center horizontally, then Far vertically.
            if (this.Alignment == ContentAlignment.TopLeft || this.Alignment == ContentAlignment.MiddleLeft || this.Alignment == ContentAlignment.BottomLeft) sf.Alignment = StringAlignment.Near;
            else if (this.Alignment == ContentAlignment.TopRight || this.Alignment == ContentAlignment.MiddleRight || this.Alignment == ContentAlignment.BottomRight) sf.Alignment = StringAlignment.Far;
            else sf.Alignment = StringAlignment.Center;

            if (this.Alignment == ContentAlignment.TopLeft || this.Alignment == ContentAlignment.TopCenter || this.Alignment == ContentAlignment.TopRight) sf.LineAlignment = StringAlignment.Near;
            else if (this.Alignment == ContentAlignment.BottomLeft || this.Alignment == ContentAlignment.BottomCenter || this.Alignment == ContentAlignment.BottomRight) sf.LineAlignment = StringAlignment.Far;
            else sf.LineAlignment = StringAlignment.Center;

            // NoWrap is cleared for WordWrap and set otherwise. Without wrapping, text wider than
            // the box is clipped at the layout rectangle.
            if (this.WordWrap) sf.FormatFlags = (StringFormatFlags)(sf.FormatFlags & ~StringFormatFlags.NoWrap);
            else sf.FormatFlags = sf.FormatFlags | StringFormatFlags.NoWrap;

            // The font comes from generateFont, so it includes inherited name, size and style,
            // scaled by the converter's ScalePercent.
            Font font = this.generateFont(paintParams.UnitConverter);

            Pen pen = new Pen(this.TextColor);
            RectangleF rbtmp = new RectangleF(rectPoints.X, rectPoints.Y, rectPoints.Width, rectPoints.Height);
            paintParams.Graphics.DrawString(text, font, pen.Brush, rbtmp, sf);
            }

        protected virtual void paintImage(RuntimePaintParams paintParams)
            {
            // No image means nothing is drawn; otherwise the image is stretched to fill the whole
            // element.
            if (this.image == null) return;

            SizeF szPix = paintParams.UnitConverter.MillimetersToDots(this.Size);
            // The size is truncated to whole drawing units; for example, 99.7 by 50.2 becomes 99
            // by 50.
            Rectangle dest = new Rectangle(new Point(0, 0), new Size((int)szPix.Width, (int)szPix.Height));

            ColorMatrix cm = new ColorMatrix();
            // Matrix33 scales the alpha channel; for example, OpacityPercent 40 draws the image at
            // 0.4 of its own alpha.
            cm.Matrix33 = (float)((double)this.OpacityPercent / 100d);
            ImageAttributes ia = new ImageAttributes();
            ia.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

            paintParams.Graphics.DrawImage(this.image, dest, 0, 0, this.image.Width, this.image.Height, GraphicsUnit.Pixel, ia);
            }

        protected virtual void paintChildren(RuntimePaintParams paintParams, IContentProvider provider, PointF offset)
            {
            foreach (Printable p in this.children)
                {
                // Child positions are relative to this element, so the absolute offset is this
                // element's offset plus the child's Left and Top.
                PointF loc = new PointF(offset.X + p.Left, offset.Y + p.Top);
                p.Paint(paintParams, provider, loc);
                }
            }

        /// <summary>
        /// Builds a closed outline at the given rectangle. With radius 0 it is four straight edges.
        /// Otherwise it is four edges shortened by the radius, joined by clockwise 90-degree arcs
        /// in 2r squares. For example, a 100×50 rectangle with r = 10 starts the top edge at x 10
        /// and ends it at x 90, then adds an arc in the box (80, 0, 20, 20) from 270 degrees.
        /// </summary>
        protected virtual GraphicsPath createGraphicsPath(RectangleF rectPoints, int radPoints)
            {
            GraphicsPath path = new GraphicsPath();
            if (radPoints == 0)
                {
                path.AddLine(rectPoints.Left, rectPoints.Top, rectPoints.Left + rectPoints.Width, rectPoints.Top);
                path.AddLine(rectPoints.Left + rectPoints.Width, rectPoints.Top, rectPoints.Left + rectPoints.Width, rectPoints.Top + rectPoints.Height);
                path.AddLine(rectPoints.Left + rectPoints.Width, rectPoints.Top + rectPoints.Height, rectPoints.Left, rectPoints.Top + rectPoints.Height);
                path.AddLine(rectPoints.Left, rectPoints.Top + rectPoints.Height, rectPoints.Left, rectPoints.Top);
                }
            else
                {
                path.AddLine(rectPoints.Left + radPoints, rectPoints.Top, rectPoints.Left + rectPoints.Width - radPoints, rectPoints.Top);
                path.AddArc(rectPoints.Left + rectPoints.Width - radPoints * 2, rectPoints.Top, radPoints * 2, radPoints * 2, 270, 90);
                path.AddLine(rectPoints.Left + rectPoints.Width, rectPoints.Top + radPoints, rectPoints.Left + rectPoints.Width, rectPoints.Top + rectPoints.Height - radPoints);
                path.AddArc(rectPoints.Left + rectPoints.Width - radPoints * 2, rectPoints.Top + rectPoints.Height - radPoints * 2, radPoints * 2, radPoints * 2, 0f, 90);
                path.AddLine(rectPoints.Left + rectPoints.Width - radPoints, rectPoints.Top + rectPoints.Height, rectPoints.Left + radPoints, rectPoints.Top + rectPoints.Height);
                path.AddArc(rectPoints.Left, rectPoints.Top + rectPoints.Height - radPoints * 2, radPoints * 2, radPoints * 2, 90, 90);
                path.AddLine(rectPoints.Left, rectPoints.Top + rectPoints.Height - radPoints, rectPoints.Left, rectPoints.Top + radPoints);
                path.AddArc(rectPoints.Left, rectPoints.Top, radPoints * 2, radPoints * 2, 180, 90);
                }
            // Closing the figure joins the last arc back to the first line, so DrawPath draws a
            // continuous outline.
            path.CloseFigure();
            return path;
            }

        //===================================
        // Methods
        //===================================
        public SizeF CalculatePrintableSize(System.Drawing.Graphics g, UnitConverter unitConverter, IContentProvider provider)
            {
            // Only an element with both WordWrap and AutoHeight grows with its content; all others
            // report their design size.
            if (this.WordWrap == false || this.AutoHeight == false) return this.Size;

            // Text is passed to provider.GetValue and the result goes through Cv.ToString.
            // provider must therefore be non-null when both flags are set.
            string text = Cv.ToString(provider.GetValue(this.Text));
            // Empty content keeps the design width and collapses the height to 0.
            if (text == null || text.Length == 0) return new SizeF(this.Width, 0);

            Font font = this.generateFont(unitConverter);
            int widthInDots = unitConverter.MillimetersToDots(this.Width);
            // The measurement is limited to the element's width in drawing units, so wrapped text
            // grows downward. The measured width is returned, which can be narrower than Width.
            SizeF dotsF = g.MeasureString(text, font, widthInDots);
            return unitConverter.DotsToMillimeters(dotsF);
            }

        /// <summary>
        /// Returns the furthest right and bottom reached by any child, in this element's local
        /// coordinates. For example, one child at Left 10 with width 30 and one at Top 40 with
        /// height 5 give (40, 45). With no children the result is (0, 0), and it is never negative.
        /// </summary>
        public SizeF CalculateChildrenSize(System.Drawing.Graphics g, UnitConverter unitConverter, IContentProvider provider)
            {
            float right = 0;
            float bottom = 0;

            foreach (Printable child in this.children)
                {
                SizeF childSize;
                // Without a provider the children's design sizes are used, which avoids the
                // provider lookup in CalculatePrintableSize.
                if (provider == null) childSize = child.Size;
                else childSize = child.CalculatePrintableSize(g, unitConverter, provider);

                float childX = child.Left + childSize.Width;
                float childY = child.Top + childSize.Height;

                right = Math.Max(right, childX);
                bottom = Math.Max(bottom, childY);
                }

            return new SizeF(right, bottom);
            }

        /// <summary>
        /// Moves relative to the current bounds. A drag should call MoveFrom with the bounds saved
        /// at its start, so the total distance is applied once instead of accumulating.
        /// </summary>
        public void Move(SizeF distance)
            {
            this.MoveFrom(this.Bounds, distance);
            }

        public void MoveFrom(RectangleF originalBounds, SizeF distance)
            {
            // The new position is applied first and then clamped, so a move beyond the parent
            // stops at the parent's edge.
            this.Top = originalBounds.Top + distance.Height;
            this.Left = originalBounds.Left + distance.Width;
            this.verifyWithinParent();
            this.onMoved();
            }

        public void Resize(HitPosition hitPosition, SizeF distance)
            {
            this.ResizeFrom(this.Bounds, hitPosition, distance);
            }

        /// <summary>
        /// Top handles move Top and shrink Height by the same amount, so the bottom edge stays put;
        /// for example, Top 10, Height 20 and a drag of -5 give Top 5, Height 25. Bottom handles
        /// change only Height. Middle and center handles leave one axis untouched, and ClientArea
        /// or None change nothing before clamping.
        /// </summary>
        public void ResizeFrom(RectangleF originalBounds, HitPosition hitPosition, SizeF distance)
            {
            if (hitPosition == HitPosition.TopLeft || hitPosition == HitPosition.TopCenter || hitPosition == HitPosition.TopRight)
                {
                this.Top = originalBounds.Top + distance.Height;
                this.Height = originalBounds.Height - distance.Height;
                }
            else if (hitPosition == HitPosition.BottomLeft || hitPosition == HitPosition.BottomCenter || hitPosition == HitPosition.BottomRight)
                {
                this.Height = originalBounds.Height + distance.Height;
                }

            if (hitPosition == HitPosition.TopLeft || hitPosition == HitPosition.MiddleLeft || hitPosition == HitPosition.BottomLeft)
                {
                this.Left = originalBounds.Left + distance.Width;
                this.Width = originalBounds.Width - distance.Width;
                }
            else if (hitPosition == HitPosition.TopRight || hitPosition == HitPosition.MiddleRight || hitPosition == HitPosition.BottomRight)
                {
                this.Width = originalBounds.Width + distance.Width;
                }

            // The minimum of 1 is applied after Top or Left has moved. A top drag past the bottom
            // edge, such as Top 10, Height 20 and a drag of +25, ends at Top 35 with Height 1.
            this.Width = Math.Max(1, this.Width);
            this.Height = Math.Max(1, this.Height);

            // Clamping runs before onResized, so the hook sees the final bounds.
            this.verifyWithinParent();
            this.onResized();
            }

        private void verifyWithinParent()
            {
            if (this.parent != null)
                {
                // Size is clamped first so the position fix below can always fit the element. For
                // example, in a parent 100 wide, a child 30 wide at Left 80 moves to Left 70, and
                // a negative Left then becomes 0.
                if (this.Width > this.parent.Width) this.Width = this.parent.Width;
                if (this.Height > this.parent.Height) this.Height = this.parent.Height;

                if (this.Left + this.Width > this.parent.Width) this.Left = (this.parent.Width - this.Width);
                if (this.Top + this.Height > this.parent.Height) this.Top = (this.parent.Height - this.Height);

                if (this.Left < 0) this.Left = 0;
                if (this.Top < 0) this.Top = 0;
                }
            }

        /// <summary>
        /// Adds this element's Location and then every ancestor's, the root included. For example,
        /// a root at (5, 5), a child at (10, 0) and a point (1, 1) in that child give (16, 6).
        /// </summary>
        public PointF LocationToRoot(PointF location)
            {
            PointF localToRoot = new PointF(location.X + this.Location.X, location.Y + this.Location.Y);
            if (this.parent != null) localToRoot = this.parent.LocationToRoot(localToRoot);
            return localToRoot;
            }

        /// <summary>
        /// Inverse of LocationToRoot. It subtracts this element's Location and then each
        /// ancestor's, so (16, 6) from the example returns to (1, 1).
        /// </summary>
        public PointF LocationToLocal(PointF location)
            {
            PointF rootToLocal = new PointF(location.X - this.Location.X, location.Y - this.Location.Y);
            if (this.parent != null) rootToLocal = this.parent.LocationToLocal(rootToLocal);
            return rootToLocal;
            }

        /// <summary>
        /// The bounds are this element's own Bounds, so the mouse point must be in the same
        /// parent-relative drawing units. Handles are tested in a fixed order and the first match
        /// wins, which matters when a tiny element's handles overlap. Each handle square reaches 4
        /// pixels outside the bounds.
        /// </summary>
        public HitPosition GetHitPosition(UnitConverter converter, Point mouseLocationInPoints, bool checkHandlesToo)
            {
            Rectangle rectBounds = converter.FloatToInt(converter.MillimetersToDots(this.Bounds));

            if (checkHandlesToo)
                {
                if (this.inHandleRect(mouseLocationInPoints, rectBounds.Left, rectBounds.Top)) return HitPosition.TopLeft;
                else if (this.inHandleRect(mouseLocationInPoints, rectBounds.Left + rectBounds.Width / 2, rectBounds.Top)) return HitPosition.TopCenter;
                else if (this.inHandleRect(mouseLocationInPoints, rectBounds.Right, rectBounds.Top)) return HitPosition.TopRight;
                else if (this.inHandleRect(mouseLocationInPoints, rectBounds.Left, rectBounds.Top + rectBounds.Height / 2)) return HitPosition.MiddleLeft;
                else if (this.inHandleRect(mouseLocationInPoints, rectBounds.Right, rectBounds.Top + rectBounds.Height / 2)) return HitPosition.MiddleRight;
                else if (this.inHandleRect(mouseLocationInPoints, rectBounds.Left, rectBounds.Bottom)) return HitPosition.BottomLeft;
                else if (this.inHandleRect(mouseLocationInPoints, rectBounds.Left + rectBounds.Width / 2, rectBounds.Bottom)) return HitPosition.BottomCenter;
                else if (this.inHandleRect(mouseLocationInPoints, rectBounds.Right, rectBounds.Bottom)) return HitPosition.BottomRight;
                }

            // Rectangle.Contains excludes the right and bottom edges, so a point exactly on them
            // returns None unless a handle caught it.
            if (rectBounds.Contains(mouseLocationInPoints)) return HitPosition.ClientArea;
            else return HitPosition.None;
            }

        /// <summary>
        /// Uses the same 8-pixel square centred on the point as paintHandle, so the clickable area
        /// matches the drawn handle.
        /// </summary>
        private bool inHandleRect(Point mousePointInPixels, int squareXInPixels, int squareYInPixels)
            {
            int radius = handlerSquareSizeInPixels / 2;
            Rectangle rect = new Rectangle(squareXInPixels - radius, squareYInPixels - radius, handlerSquareSizeInPixels, handlerSquareSizeInPixels);
            return rect.Contains(mousePointInPixels);
            }

        /// <summary>
        /// Combines this element with at most two ancestors. The name is the first non-empty one,
        /// size adjustments are summed, and style flags are ORed, so a child cannot turn off bold
        /// set by an ancestor. For example, own 0 and parent 10 give 10, and with ScalePercent 150
        /// this becomes 15.
        /// </summary>
        protected Font generateFont(UnitConverter converter)
            {
            string name = this.FontName;
            float relsize = this.FontSizeAdjust;
            FontStyle fs = FontStyle.Regular;

            if (this.FontBold) fs |= FontStyle.Bold;
            if (this.FontItalic) fs |= FontStyle.Italic;
            if (this.FontUnderline) fs |= FontStyle.Underline;
            if (this.FontStrikeout) fs |= FontStyle.Strikeout;

            if (this.Parent != null)
                {
                Printable tmp = this.Parent;
                if (String.IsNullOrEmpty(name)) name = tmp.FontName;
                relsize += tmp.FontSizeAdjust;
                if (tmp.FontBold) fs |= FontStyle.Bold;
                if (tmp.FontItalic) fs |= FontStyle.Italic;
                if (tmp.FontUnderline) fs |= FontStyle.Underline;
                if (tmp.FontStrikeout) fs |= FontStyle.Strikeout;

                if (tmp.Parent != null)
                    {
                    Printable tmp2 = tmp.Parent;
                    if (String.IsNullOrEmpty(name)) name = tmp2.FontName;
                    relsize += tmp2.FontSizeAdjust;
                    if (tmp2.FontBold) fs |= FontStyle.Bold;
                    if (tmp2.FontItalic) fs |= FontStyle.Italic;
                    if (tmp2.FontUnderline) fs |= FontStyle.Underline;
                    if (tmp2.FontStrikeout) fs |= FontStyle.Strikeout;
                    }
                }

            // A total of exactly 0 means "no adjustment" and becomes 9, even when it comes from
            // opposing values such as 3 and -3. Any negative total becomes 1.
            if (String.IsNullOrEmpty(name)) name = "Arial";
            if (relsize < 0) relsize = 1;
            else if (relsize == 0) relsize = 9;

            // The size argument of this Font constructor is in points.
            relsize *= (float)((double)converter.ScalePercent / 100d);

            return new Font(name, relsize, fs);
            }

        /// <summary>
        /// Empty hex gives black for text and border, or Transparent for fill. Otherwise alpha is
        /// this element's opacity times its parent's and grandparent's; for example, 80 and 50 give
        /// 0.4 × 255 = 102. OpacityPercent values outside 0..100 give an alpha outside 0..255,
        /// which Color.FromArgb rejects with an ArgumentException.
        /// </summary>
        protected Color generateColor(string hex, bool defaultToBlack)
            {
            if (hex == null || hex.Length == 0)
                {
                if (defaultToBlack) return Color.Black;
                else return Color.Transparent;
                }

            double alphaPercent = ((double)this.OpacityPercent / 100d);
            if (this.Parent != null)
                {
                alphaPercent *= (double)this.Parent.OpacityPercent / 100d;
                if (this.Parent.Parent != null) alphaPercent *= (double)this.Parent.Parent.OpacityPercent / 100d;
                }
            int alphaByte = (int)(alphaPercent * (double)255.0);

            // Short values are padded on the right, so "FF" becomes "FF0000". Only the first three
            // bytes of the QuarofenStr.HexToBin result are read, as red, green and blue.
            hex = hex.PadRight(6, '0');
            byte[] rgb = QuarofenStr.HexToBin(hex);
            return Color.FromArgb(alphaByte, rgb[0], rgb[1], rgb[2]);
            }

        //===================================
        // Files
        //===================================
        public virtual void ToFastText(FastText ft)
            {
            // Writes each persisted property under its own name: positions as decimal, enums by
            // name and the image as hex. This method writes no Children, Parent or Selected state.
            ft.Set("Top", (decimal)this.Top);
            ft.Set("Left", (decimal)this.Left);
            ft.Set("Width", (decimal)this.Width);
            ft.Set("Height", (decimal)this.Height);
            ft.Set("Alignment", this.Alignment.ToString());
            ft.Set("WordWrap", this.WordWrap);
            ft.Set("AutoHeight", this.AutoHeight);
            ft.Set("Text", this.Text);
            ft.Set("ImageInHex", this.ImageInHex);
            ft.Set("FontName", FontName);
            ft.Set("FontSizeAdjust", FontSizeAdjust);
            ft.Set("FontBold", FontBold);
            ft.Set("FontItalic", FontItalic);
            ft.Set("FontUnderline", FontUnderline);
            ft.Set("FontStrikeout", FontStrikeout);
            ft.Set("TextColorHex", this.TextColorHex);
            ft.Set("BorderWidth", this.BorderWidth);
            ft.Set("BorderRadius", this.BorderRadius);
            ft.Set("BorderColorHex", this.BorderColorHex);
            ft.Set("BorderStyle", this.BorderStyle.ToString());
            ft.Set("FillColorHex", this.FillColorHex);
            ft.Set("OpacityPercent", this.OpacityPercent);
            ft.Set("LastPageOnly", this.LastPageOnly);
            }

        public virtual void FromFastText(FastText ft)
            {
            // Each value falls back to an older key and then to a default; for example, a missing
            // "Top" reads "TopMM", and if that is also missing the value is 0.
            this.Top = (float)ft.Get("Top", ft.Get("TopMM", (decimal)0));
            this.Left = (float)ft.Get("Left", ft.Get("LeftMM", (decimal)0));
            this.Width = (float)ft.Get("Width", ft.Get("WidthMM", (decimal)0));
            this.Height = (float)ft.Get("Height", ft.Get("HeightMM", (decimal)0));

            string align = ft.Get("Alignment", string.Empty);
            // Missing, "Left", "Right" and "Center" values are mapped to the middle row. Anything
            // else is tried as a ContentAlignment name, then as a HorizontalAlignment name, and
            // finally falls back to MiddleLeft.
            if (align == "Left" || align == "") this.Alignment = ContentAlignment.MiddleLeft;
            else if (align == "Right") this.Alignment = ContentAlignment.MiddleRight;
            else if (align == "Center") this.Alignment = ContentAlignment.MiddleCenter;
            else
                {
                try
                    {
                    this.Alignment = (ContentAlignment)Enum.Parse(typeof(ContentAlignment), align);
                    }
                catch
                    {
                    try
                        {
                        System.Windows.Forms.HorizontalAlignment align2 = (System.Windows.Forms.HorizontalAlignment)Enum.Parse(typeof(System.Windows.Forms.HorizontalAlignment), align);
                        if (align2 == System.Windows.Forms.HorizontalAlignment.Left) this.Alignment = ContentAlignment.MiddleLeft;
                        else if(align2 == System.Windows.Forms.HorizontalAlignment.Right) this.Alignment = ContentAlignment.MiddleRight;
                        else this.Alignment = ContentAlignment.MiddleCenter;
                        }
                    catch
                        {
                        this.Alignment = ContentAlignment.MiddleLeft;
                        }
                    }
                }
            this.Text = ft.Get("Text", string.Empty);
            // The image is loaded before the legacy "Content" check below, because that check
            // looks at whether Image is still null.
            this.ImageInHex = ft.Get("ImageInHex", string.Empty);
            this.WordWrap = ft.Get("WordWrap", ft.Get("WrapText", false));
            this.AutoHeight = ft.Get("AutoHeight", false);
            this.FontName = ft.Get("FontName", string.Empty);

            // A legacy RelativeFontSize is truncated to int and used only when FontSizeAdjust is
            // missing; for example, 2.7 becomes 2.
            decimal relsize = ft.Get("RelativeFontSize", (decimal)0);
            this.FontSizeAdjust = ft.Get("FontSizeAdjust", (int)relsize);
            this.FontBold = ft.Get("FontBold", ft.Get("Bold", false));
            this.FontItalic = ft.Get("FontItalic", false);
            this.FontUnderline = ft.Get("FontUnderline", false);
            this.FontStrikeout = ft.Get("FontStrikeout", false);
            this.TextColorHex = ft.Get("TextColorHex", ft.Get("ColorInHex", "000000"));
            bool useless_border = ft.Get("Border", false);
            // The legacy boolean "Border" becomes width 1 when true and 0 when false, and is used
            // only when "BorderWidth" is absent.
            this.BorderWidth = ft.Get("BorderWidth", (useless_border ? 1 : 0));
            this.BorderRadius = (int)ft.Get("BorderRadius", (decimal)0);
            this.BorderColorHex = ft.Get("BorderColorHex", "000000");
            this.BorderStyle = (BorderStyleType)ft.Get("BorderStyle", typeof(BorderStyleType), BorderStyleType.Normal);
            bool usess_bgray = ft.Get("GrayBg", false);
            // The legacy "GrayBg" flag selects a fixed fill colour when "FillColorHex" is absent,
            // and an empty fill otherwise.
            this.FillColorHex = ft.Get("FillColorHex", (usess_bgray ? "D3D3D3" : ""));
            this.OpacityPercent = ft.Get("OpacityPercent", 100);
            this.LastPageOnly = ft.Get("LastPageOnly", false);

            string legacy_image_load = ft.Get("Content", string.Empty);
            // "Content" is taken as image hex only if it is longer than 10 characters, starts with
            // "[" but does not end with "]", has odd length so that the hex after "[" has an even
            // count, and no image was loaded. For example, "[" followed by 12 hex characters
            // passes. Otherwise a non-empty Content fills Text only when Text is empty.
            if (legacy_image_load.Length > 10 && legacy_image_load.StartsWith("[") && !legacy_image_load.EndsWith("]") && (legacy_image_load.Length % 2) == 1 && this.Image == null)
                {
                this.ImageInHex = legacy_image_load.Substring(1);
                }
            else
                {
                if (this.Text == null || this.Text.Length == 0)
                    {
                    if (legacy_image_load.Length > 0)
                        {
                        this.Text = legacy_image_load;
                        }
                    }
                }
            }

        //===================================
        // Events
        //===================================
        protected virtual void onResized() 
            { 
            }

        /// <summary>
        /// Called at the end of MoveFrom, after clamping to the parent; onResized is likewise
        /// called at the end of ResizeFrom.
        /// </summary>
        protected virtual void onMoved() 
            { 
            }

        /// <summary>
        /// Empty virtual hooks for subclasses. The Alignment, Text and font setters in this class
        /// raise PropertyChanged and do not call them.
        /// </summary>
        protected virtual void onAlignmentChanged() 
            { 
            }

        protected virtual void onTextChanged() 
            { 
            }

        protected virtual void onFontChanged() 
            { 
            }
        }
    }
