/*
 * Hosts an editor window for one laser print form. It binds a PrintForm, sizes a white page panel
 * to the form's page size at the current zoom, and paints the current page through the form's
 * pagination with a placeholder content provider. Mouse, drag-and-drop and keyboard input on that
 * panel hit-test plates, canvases and elements, and update a selection list whose changes set each
 * item's Selected flag. Edits run through the command manager, apart from the label wizard's
 * rebuild. Zoom drives the shared unit converter, the page size and the grid used for snapping.
 * Each paint refreshes the page and plate numbers that hit-testing, navigation and page commands
 * read.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using System.ComponentModel;
using EvriRio;
using EvriRio.DataBinding;
using EvriRio.PrintForms;
using EvriRio.PrintForms.Laser;

namespace PrintForms.Editor
{
	/// <summary>
	/// Raises PropertyChanged for PrintForm, SelectedPrintables, PageNo and PagesCount, and raises
	/// SelectionChanged on every change to the selection list.
	/// </summary>
	public class LaserChildForm : Form, IBindable, INotifyPropertyChanged, IEditorChild
	{
		// form properties
		private string formFilename;
		/// <summary>
		/// Used only as the prefix of the window caption that FormTitle builds.
		/// </summary>
		private string formCode;
		private string formTitle;
		/// <summary>
		/// Percent of 1:1 size at ScreenDpi, so 100 shows the page at its 96-dpi size.
		/// </summary>
		private double zoomPercent = 100.0;
		private PrintForm printForm;
		private BindingList<Printable> selectedPrintables;
		private bool showGrid = true;
		private bool snapToGrid = true;
		/// <summary>
		/// Overwritten from the pagination on every paint of the page panel.
		/// </summary>
		private int pagesCount = 1;

		// private objects
		private const int ScreenDpi = 96;
		/// <summary>
		/// Pixel gap kept on each side of the page panel inside the background panel; it appears
		/// twice in every scroll range and fit-to-zoom sum.
		/// </summary>
		private const int PageMargin = 8;
		/// <summary>
		/// Shared by hit-testing and mouse-to-millimetre conversion; its scale follows ZoomPercent.
		/// </summary>
		protected UnitConverter unitConverter;
		private DummyContentProvider contentProvider;
		/// <summary>
		/// Editing operations are executed here so that Undo and Redo can replay them.
		/// </summary>
		private EditorCommandManager commander;
		private FormPaperPanel pnlPage;
		/// <summary>
		/// Kept for the window's lifetime, so the wizard dialog reopens bound to the same settings
		/// object.
		/// </summary>
		private LabelWizard labelWizard = new LabelWizard();
		
		// mouse state
		private bool mouseIsDown;
		/// <summary>
		/// Set only when a press lands on an item; a move with the button up uses it to switch to
		/// cursor feedback only.
		/// </summary>
		private bool mouseMovedWhileDown;
		private bool mouseDraggedWhileDown;
		private Point mouseOriginalLocation;
		private Printable mouseOriginalPrintable;
		private Printable.HitPosition mouseOriginalHitPos;
		/// <summary>
		/// Bounds of the selected items at press time, in selection order, so index i matches
		/// selectedPrintables[i].
		/// </summary>
		private List<RectangleF> mouseOriginalBounds;

		// pagination
		private int pageNo;
		/// <summary>
		/// Plate that the shown page comes from; hit-testing, SelectAll, drop zones and DelPage all
		/// work on this plate.
		/// </summary>
		private int plateNo;

		/// <summary>
		/// postInit must follow InitializeComponent because it repositions the scrollbars and
		/// background panel that the designer code creates.
		/// </summary>
		public LaserChildForm()
		{
			this.InitializeComponent();

			this.postInit();
		}

		public string FormFilename
		{
			get { return formFilename; }
			set
			{
				formFilename = value;
				// The caption becomes the bare file name; for example, a path ending in "A1.frm"
				// shows "A1".
				this.Text = Path.GetFileNameWithoutExtension(formFilename);
			}
		}

		public string FormCode
		{
			get { return formCode; }
			set { formCode = value; }
		}

		public string FormTitle
		{
			get { return formTitle; }
			set
			{
				formTitle = value;
				// Text is built when the title is set, so FormCode must already hold its value.
				// Code "A1" and title "Invoice" give "A1 - Invoice"; an empty code gives just
				// "Invoice".
				this.Text = (string.IsNullOrEmpty(this.FormCode) ? string.Empty : this.FormCode + " - ")
				          + formTitle;
			}
		}

		public string FormContent
		{
			get
			{
				// Returns an empty string while no form is bound, rather than serializing nothing.
				if (this.printForm == null)
					return string.Empty;

				FastText ft = new FastText();
				this.printForm.ToFastText(ft);
				return ft.Serialize();
			}
			set
			{
				// A null input is loaded as an empty string.
				if (value == null)
					value = string.Empty;

				FastText ft = new FastText();
				ft.Unserialize(value);
				// An already bound form object is reused and reloaded in place; Bind then throws
				// if the loaded form has no plates.
				if (this.printForm == null)
					this.printForm = new PrintForm();
				this.printForm.FromFastText(ft);
				this.Bind(this.printForm);
			}
		}

		public PrintForm PrintForm
		{
			get { return this.printForm; }
			set
			{
				// The old form is detached before the new one is attached, so only one form's
				// PropertyChanged reaches this window.
				if (this.printForm != null) this.Unbind();
				this.Bind(value);
			}
		}

		public BindingList<Printable> SelectedPrintables
		{
			get { return this.selectedPrintables; }
		}

		public double ZoomPercent
		{
			get { return this.zoomPercent; }
			set
			{
				// The shared converter's scale must change before layout, because OnLayout and
				// hit-testing read it.
				this.zoomPercent = value;
				this.UnitConverter.ScalePercent = this.zoomPercent;
				this.PerformLayout();
			}
		}

		public UnitConverter UnitConverter
		{
			get { return this.unitConverter; }
		}

		public IContentProvider ContentProvider
		{
			get { return this.contentProvider; }
		}

		// designer

		private System.ComponentModel.IContainer components;
		private HScrollBar hScrollBar;
		private VScrollBar vScrollBar;
		private System.Windows.Forms.Panel pnlBackground;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer positions are replaced by postInit, which docks the scrollbars to the client
		/// edges.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LaserChildForm));
			this.hScrollBar = new System.Windows.Forms.HScrollBar();
			this.vScrollBar = new System.Windows.Forms.VScrollBar();
			this.pnlBackground = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// hScrollBar
			// 
			this.hScrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.hScrollBar.Location = new System.Drawing.Point(29, 422);
			this.hScrollBar.Name = "hScrollBar";
			this.hScrollBar.Size = new System.Drawing.Size(285, 17);
			this.hScrollBar.TabIndex = 0;
			this.hScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar_Scroll);
			// 
			// vScrollBar
			// 
			this.vScrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.vScrollBar.Location = new System.Drawing.Point(758, 18);
			this.vScrollBar.Name = "vScrollBar";
			this.vScrollBar.Size = new System.Drawing.Size(20, 192);
			this.vScrollBar.TabIndex = 1;
			this.vScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar_Scroll);
			// 
			// pnlBackground
			// 
			this.pnlBackground.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlBackground.BackColor = System.Drawing.SystemColors.ButtonShadow;
			this.pnlBackground.Location = new System.Drawing.Point(12, 18);
			this.pnlBackground.Name = "pnlBackground";
			this.pnlBackground.Size = new System.Drawing.Size(690, 382);
			this.pnlBackground.TabIndex = 2;
			// 
			// ChildForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(797, 466);
			this.Controls.Add(this.pnlBackground);
			this.Controls.Add(this.vScrollBar);
			this.Controls.Add(this.hScrollBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ChildForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.ResumeLayout(false);
		}

		// binding

		public void Bind(PrintForm printForm)
		{
			// At least one plate is required, since paint, hit-testing and navigation all index
			// Plates.
			if (printForm.Plates.Count == 0)
				throw new Exception("Cannot edit a form without pages!");

			// The form is stored before the selection is cleared, so the resulting Reset in
			// selectedPrintables_ListChanged clears the Selected flags on this new form's items.
			this.printForm = printForm;
			this.printForm.PropertyChanged += this.printForm_PropertyChanged;
			if (this.selectedPrintables != null)
				this.selectedPrintables.Clear();

			this.PerformLayout();
		}

		public void Unbind()
		{
			// The field is nulled before SelectNone, so the ListChanged handler skips flag
			// resetting and only raises its events.
			printForm.PropertyChanged -= this.printForm_PropertyChanged;
			this.printForm = null;
			this.SelectNone();
			this.PerformLayout();
		}

		private void printForm_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Any change to the form, such as page size or orientation, re-sizes and repaints the
			// page, and observers see it as a PrintForm change.
			this.PerformLayout();
			this.onPropertyChanged("PrintForm");
		}

		/// <summary>
		/// Builds the non-designer state: the selection list, command manager, converter, content
		/// provider and the page panel nested inside the background panel.
		/// </summary>
		private void postInit()
		{
			this.Text = "Χωρίς όνομα";

			this.selectedPrintables = new BindingList<Printable>();
			this.selectedPrintables.ListChanged += this.selectedPrintables_ListChanged;

			this.commander = new EditorCommandManager();
			// Starts at 96 dpi and 100 percent, matching the initial zoomPercent field.
			this.unitConverter = new UnitConverter(ScreenDpi, 100.0, false, 0);
			this.contentProvider = new DummyContentProvider();

			// The horizontal bar runs along the bottom and the vertical bar along the right edge,
			// each stopping short of the other's thickness. The background fills the remaining
			// rectangle, and the designer anchors keep this arrangement on resize.
			this.hScrollBar.Left = 0;
			this.hScrollBar.Top = this.ClientSize.Height - this.hScrollBar.Height;
			this.hScrollBar.Width = this.ClientSize.Width - this.vScrollBar.Width;

			this.vScrollBar.Top = 0;
			this.vScrollBar.Left = this.ClientSize.Width - this.vScrollBar.Width;
			this.vScrollBar.Height = this.ClientSize.Height - this.hScrollBar.Height;

			this.pnlBackground.Top = 0;
			this.pnlBackground.Left = 0;
			this.pnlBackground.Width = this.ClientSize.Width - this.vScrollBar.Width;
			this.pnlBackground.Height = this.ClientSize.Height - this.hScrollBar.Height;

			this.pnlPage = new FormPaperPanel();
			this.pnlPage.BorderStyle = BorderStyle.FixedSingle;
			this.pnlPage.BackColor = Color.FromKnownColor(KnownColor.White);
			this.pnlPage.Paint += this.pnlPage_Paint;
			this.pnlPage.MouseMove += this.pnlPage_MouseMove;
			this.pnlPage.MouseDown += this.pnlPage_MouseDown;
			this.pnlPage.MouseUp += this.pnlPage_MouseUp;
			// Starts one margin in from the background's corner; the scroll handlers shift it from
			// here.
			this.pnlPage.Location = new Point(PageMargin, PageMargin);
			// Enables drops of Insertable data onto the page through the DragOver and DragDrop
			// handlers.
			this.pnlPage.AllowDrop = true;
			this.pnlPage.DragOver += this.pnlPage_DragOver;
			this.pnlPage.DragDrop += this.pnlPage_DragDrop;
			this.pnlBackground.Controls.Add(this.pnlPage);
		}

		/// <summary>
		/// Sizes the page panel from the form's page size in millimetres, using a fresh converter
		/// at the current zoom. Landscape swaps width and height. At 100 percent a 210 mm edge
		/// becomes about 794 dots.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			// Layout can run before postInit has created the panel, or while no form is bound.
			if (this.printForm == null || this.pnlPage == null)
				return;

			UnitConverter tempUnitConverter = new UnitConverter(ScreenDpi, this.zoomPercent, false, 0);
			Size pageSize = tempUnitConverter.MillimetersToDots(this.printForm.PageSize);
			if (this.printForm.Landscape) pageSize = new Size(pageSize.Height, pageSize.Width);
			this.pnlPage.Size = pageSize;
			this.pnlPage.Invalidate();

			this.recalculateScrollbars();
		}

		/// <summary>
		/// When the page and both margins fit, the bar is disabled and the page is pinned at the
		/// margin. Otherwise the range is 0 to page+2×margin, with LargeChange set to the visible
		/// size. A 1000-wide page in a 690 background gives Maximum 1016 and a top Value of 326.
		/// That places the page at 8−326 = −318, so its right edge ends at 682, one margin short of
		/// 690.
		/// </summary>
		private void recalculateScrollbars()
		{
			// H Scrollbar
			if (this.pnlPage.Width + PageMargin * 2 <= this.pnlBackground.Width)
			{
				this.hScrollBar.Enabled = false;
				this.pnlPage.Left = PageMargin;
			}
			else
			{
				this.hScrollBar.Minimum = 0;
				this.hScrollBar.Maximum = this.pnlPage.Width + PageMargin * 2;
				this.hScrollBar.LargeChange = this.pnlBackground.Width;
				this.hScrollBar.Enabled = true;
			}

			// V Scrollbar
			if (this.pnlPage.Height + PageMargin * 2 <= this.pnlBackground.Height)
			{
				this.vScrollBar.Enabled = false;
				this.pnlPage.Top = PageMargin;
			}
			else
			{
				this.vScrollBar.Minimum = 0;
				this.vScrollBar.Maximum = this.pnlPage.Height + PageMargin * 2;
				this.vScrollBar.LargeChange = this.pnlBackground.Height;
				this.vScrollBar.Enabled = true;
			}
		}

		private void hScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			// The page is offset from its margin by the scrolled amount.
			this.pnlPage.Left = PageMargin - this.hScrollBar.Value;
		}

		private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			this.pnlPage.Top = PageMargin - this.vScrollBar.Value;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			this.PerformLayout();
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			this.PerformLayout();
		}

		/// <summary>
		/// Ctrl with the wheel zooms, Shift scrolls horizontally, and the plain wheel scrolls
		/// vertically.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if ((Control.ModifierKeys & Keys.Control) != 0) 
			{
				if (e.Delta > 0) this.ZoomIn();
				else if (e.Delta < 0) this.ZoomOut();
			}
			else if ((Control.ModifierKeys & Keys.Shift) != 0)
			{
				// Each notch scrolls a tenth of the visible size; for example, a LargeChange of
				// 690 gives 69. A positive Delta (wheel up) scrolls toward the start.
				int move = this.hScrollBar.LargeChange / 10;
				if (e.Delta > 0) move *= -1;
				// The clamp's upper bound is Maximum − LargeChange, the highest value the
				// scrollbar itself can reach.
				this.hScrollBar.Value = QuarofenMath.InRange(this.hScrollBar.Value + move, this.hScrollBar.Minimum, this.hScrollBar.Maximum - this.hScrollBar.LargeChange);
				this.pnlPage.Left = PageMargin - this.hScrollBar.Value;
			}
			else 
			{
				int move = this.vScrollBar.LargeChange / 10;
				if (e.Delta > 0) move *= -1;
				this.vScrollBar.Value = QuarofenMath.InRange(this.vScrollBar.Value + move, this.vScrollBar.Minimum, this.vScrollBar.Maximum - this.vScrollBar.LargeChange);
				this.pnlPage.Top = PageMargin - this.vScrollBar.Value;
			}
		}

		/// <summary>
		/// Pagination is recomputed on every paint, which refreshes the page count, the clamped
		/// page index and the plate it maps to. With 3 pages and pageNo 5, the index clamps to 2
		/// and the provider receives page 3 of 3.
		/// </summary>
		private void pnlPage_Paint(object sender, PaintEventArgs e)
		{
			Pagination pagination = this.printForm.PreparePagination(e.Graphics, ScreenDpi, this.zoomPercent, this.contentProvider);
			this.PagesCount = pagination.Pages.Count;
			this.PageNo = QuarofenMath.InRange(this.pageNo, 0, this.pagesCount - 1);
			this.plateNo = pagination.Pages[this.pageNo].PlateNo;
			// The content provider uses one-based page numbers, unlike pageNo.
			this.contentProvider.PageNo = this.pageNo + 1;
			this.contentProvider.PagesCount = this.PagesCount;
			this.contentProvider.Original = "ΠΡΩΤΟΤΥΠΟ";
			this.printForm.PaintPage(pagination, this.pageNo, e.Graphics, ScreenDpi, this.ZoomPercent, true, this.ShowGrid, this.GridSize, this.contentProvider);
		}

		private void pnlPage_DragOver(object sender, DragEventArgs e)
		{
			this.dragOver(e);
		}

		private void pnlPage_DragDrop(object sender, DragEventArgs e)
		{
			this.dragDrop(e);
		}

		private void pnlPage_MouseDown(object sender, MouseEventArgs e)
		{
			// Moves focus to the page panel before hit-testing the press.
			this.pnlPage.Select();
			this.mouseDown(e);
		}

		private void pnlPage_MouseMove(object sender, MouseEventArgs e)
		{
			this.mouseMove(e);
		}

		private void pnlPage_MouseUp(object sender, MouseEventArgs e)
		{
			this.mouseUp(e);
		}

		/// <summary>
		/// A miss clears the selection and leaves mouseIsDown false, so later moves only update the
		/// cursor. A hit records the press point, the hit part and a bounds snapshot of the current
		/// selection.
		/// </summary>
		private void mouseDown(MouseEventArgs e)
		{
			QuarofenLog.Verbose("mouseDown(), X=" + e.X + ", Y=" + e.Y + ", Button=" + e.Button.ToString() + ", Clicks=" + e.Clicks + ", Delta=" + e.Delta, null);

			Printable.HitPosition pos = Printable.HitPosition.None;
			Printable hit = this.itemAtPoint(e.Location, false, ref pos);
			if (hit == null)
			{
				this.SelectNone();
				this.mouseOriginalHitPos = Printable.HitPosition.None;
				this.mouseOriginalPrintable = null;
				this.mouseMovedWhileDown = false;
				this.mouseDraggedWhileDown = false;
			}
			else
			{
				this.mouseOriginalLocation = e.Location;
				this.mouseOriginalPrintable = hit;
				this.mouseOriginalHitPos = pos;
				this.mouseOriginalBounds = new List<RectangleF>(this.selectedPrintables.Count);
				foreach (Printable p in this.selectedPrintables) this.mouseOriginalBounds.Add(p.Bounds);

				this.mouseIsDown = true;
				this.mouseMovedWhileDown = false;
				this.mouseDraggedWhileDown = false;
			}
		}

		/// <summary>
		/// With the button up, only the cursor changes to show which handle, if any, is under the
		/// pointer.
		/// </summary>
		private void mouseMove(MouseEventArgs e)
		{
			QuarofenLog.Verbose("mouseMove(), X=" + e.X + ", Y=" + e.Y + ", Button=" + e.Button.ToString() + ", Clicks=" + e.Clicks + ", Delta=" + e.Delta, null);

			if (!this.mouseIsDown)
			{
				Printable.HitPosition pos = Printable.HitPosition.None;
				Printable hit = this.itemAtPoint(e.Location, false, ref pos);
				if (hit == null) this.pnlPage.Cursor = Cursors.Default;
				else this.pnlPage.Cursor = this.getCursor(pos);
				return;
			}

			this.mouseMovedWhileDown = true;

			// have to select the printable we just moved over before handling movement!
			if (this.mouseOriginalPrintable != null && !this.selectedPrintables.Contains(this.mouseOriginalPrintable))
			{
				this.SelectOne(this.mouseOriginalPrintable);
				this.mouseOriginalBounds = new List<RectangleF>();
				this.mouseOriginalBounds.Add(this.mouseOriginalPrintable.Bounds);
			}

			// The pixel offset from the press point is converted to millimetres, and snapped
			// unless Shift is held. With GridSize 5, an offset of 7.3 mm snaps to 5 and 7.6 mm
			// snaps to 10.
			Size change = new Size(e.Location.X - this.mouseOriginalLocation.X, e.Location.Y - this.mouseOriginalLocation.Y);
			SizeF realchange = this.unitConverter.DotsToMillimeters(change);
			if (this.snapToGrid && ((Control.ModifierKeys & Keys.Shift) == 0)) realchange = this.snapValue(realchange, this.GridSize);
			// A drag starting in the client area moves the items; a drag starting on any edge or
			// corner handle resizes them from that handle.
			bool isMoving = this.mouseOriginalHitPos == Printable.HitPosition.ClientArea;

			// Each item is recomputed from its press-time bounds plus the total offset, not moved
			// step by step, so repeated moves do not add up rounding. Movement is applied only
			// when the snapshot and the selection have the same count.
			if (this.selectedPrintables.Count == this.mouseOriginalBounds.Count)
			{
				for (int i = 0; i < this.selectedPrintables.Count; i++)
				{
					if (isMoving) this.selectedPrintables[i].MoveFrom(this.mouseOriginalBounds[i], realchange);
					else this.selectedPrintables[i].ResizeFrom(this.mouseOriginalBounds[i], this.mouseOriginalHitPos, realchange);
				}
				this.mouseDraggedWhileDown = true;
			}
		}

		/// <summary>
		/// A release without movement is a click that changes the selection; a release after a drag
		/// records the drag as one command.
		/// </summary>
		private void mouseUp(MouseEventArgs e)
		{
			QuarofenLog.Verbose("mouseUp(), X=" + e.X + ", Y=" + e.Y + ", Button=" + e.Button.ToString() + ", Clicks=" + e.Clicks + ", Delta=" + e.Delta, null);

			if (!this.mouseMovedWhileDown)
			{
				Printable.HitPosition pos = Printable.HitPosition.None;
				Printable hit = this.itemAtPoint(e.Location, false, ref pos);
				if (hit != null)
				{
					// Ctrl-click toggles the hit item. Adding an item of the other kind, canvas
					// versus element, replaces the selection, so a selection never mixes canvases
					// and elements.
					if ((Control.ModifierKeys & Keys.Control) != 0)
					{
						if (this.selectedPrintables.Contains(hit))
						{
							this.selectedPrintables.Remove(hit);
						}
						else
						{
							bool hitIsCanvas = hit is Canvas;
							bool hitIsElement = hit is Element;
							// An empty selection counts as both kinds, so any hit can be added to
							// it.
							bool selectedIsCanvas = this.selectedPrintables.Count == 0 || this.selectedPrintables[0] is Canvas;
							bool selectedIsElement = this.selectedPrintables.Count == 0 || this.selectedPrintables[0] is Element;

							if (!((hitIsCanvas && selectedIsCanvas) || (hitIsElement && selectedIsElement)))
							{
								this.selectedPrintables.Clear();
							}

							this.selectedPrintables.Add(hit);
						}
					}
					else
					{
						this.selectedPrintables.Clear();
						this.selectedPrintables.Add(hit);
					}
				}
			}
			else if (this.mouseDraggedWhileDown)
			{
				// The command receives the bounds snapshot taken at press time along with the
				// already moved selection.
				EditorAnchorBoundsCommand command = new EditorAnchorBoundsCommand(this, this.selectedPrintables, this.mouseOriginalBounds);
				this.commander.Execute(command);
			}

			// Cleared after either path, so the next move is treated as hover.
			this.mouseIsDown = false;
		}

		// mouse $ keyboard helpers

		private Printable itemAtPoint(Point locationInPixelsOnPanel, bool canvasOnly, ref Printable.HitPosition position)
		{
			bool selected;

			Plate plate = (Plate)this.printForm.Plates[this.plateNo];
			Point pointOnPlate = locationInPixelsOnPanel;
			pointOnPlate.Offset(
				-this.unitConverter.MillimetersToDots(plate.Left),
				-this.unitConverter.MillimetersToDots(plate.Top));

			// All canvases on plate
			for (int i = plate.Children.Count - 1; i >= 0; i--)
			{
				// Find all elements within this canvas
				Canvas canvas = (Canvas)plate.Children[i];
				if (!canvasOnly)
				{
					Point pointOnCanvas = pointOnPlate;
					pointOnCanvas.Offset(
						-this.unitConverter.MillimetersToDots(canvas.Left),
						-this.unitConverter.MillimetersToDots(canvas.Top));

					// Each test is told whether the element is selected.
					for (int j = canvas.Children.Count - 1; j >= 0; j--)
					{
						Element element = (Element)canvas.Children[j];
						selected = this.selectedPrintables.Contains(element);
						position = element.GetHitPosition(this.unitConverter, pointOnCanvas, selected);
						if (position != Printable.HitPosition.None) return element;
					}
				}

				selected = this.selectedPrintables.Contains(canvas);
				position = canvas.GetHitPosition(this.unitConverter, pointOnPlate, selected);
				if (position != Printable.HitPosition.None) return canvas;
			}

			return null;
		}

		/// <summary>
		/// Vertical edges map to a north-south cursor, horizontal edges to west-east, and diagonal
		/// corner pairs to the matching diagonal cursors. The client area and any other value keep
		/// the default arrow.
		/// </summary>
		private Cursor getCursor(Printable.HitPosition pos)
		{
			switch (pos)
			{
			case Printable.HitPosition.TopCenter:
			case Printable.HitPosition.BottomCenter:
				return Cursors.SizeNS;
			case Printable.HitPosition.MiddleLeft:
			case Printable.HitPosition.MiddleRight:
				return Cursors.SizeWE;
			case Printable.HitPosition.TopLeft:
			case Printable.HitPosition.BottomRight:
				return Cursors.SizeNWSE;
			case Printable.HitPosition.TopRight:
			case Printable.HitPosition.BottomLeft:
				return Cursors.SizeNESW;
			case Printable.HitPosition.ClientArea:
			default:
				return Cursors.Default;
			}
		}

		/// <summary>
		/// Keyboard nudge. The arrow keys pass 1 in the same units that the mouse path gives
		/// MoveFrom after DotsToMillimeters, without snapping. Bounds are captured before moving so
		/// the command gets the pre-move state.
		/// </summary>
		private void moveSelected(Size distance)
		{
			if (this.selectedPrintables.Count == 0) 
				return;

			List<RectangleF> orig = new List<RectangleF>(this.selectedPrintables.Count);
			foreach (Printable p in this.selectedPrintables)
				orig.Add(p.Bounds);
			foreach (Printable p in this.selectedPrintables)
				p.MoveFrom(p.Bounds, distance);
			EditorAnchorBoundsCommand command = new EditorAnchorBoundsCommand(this, this.selectedPrintables, orig);
			this.commander.Execute(command);
		}

		/// <summary>
		/// Same capture-then-apply order as moveSelected. ProcessCmdKey always passes the
		/// BottomRight handle, so only the right and bottom edges move.
		/// </summary>
		private void resizeSelected(SizeF distance, Printable.HitPosition hitPosition)
		{
			if (this.selectedPrintables.Count == 0) 
				return;

			List<RectangleF> orig = new List<RectangleF>(this.selectedPrintables.Count);
			foreach (Printable p in this.selectedPrintables)
				orig.Add(p.Bounds);
			foreach (Printable p in this.selectedPrintables)
				p.ResizeFrom(p.Bounds, hitPosition, distance);
			EditorAnchorBoundsCommand command = new EditorAnchorBoundsCommand(this, this.selectedPrintables, orig);
			this.commander.Execute(command);
		}

		/// <summary>
		/// Shows Copy only when Insertable data is present and findDropZone accepts the point.
		/// While dragging, it selects the target canvas to highlight it, or clears the selection
		/// otherwise.
		/// </summary>
		private void dragOver(DragEventArgs e)
		{
			Point pointInPanel = this.pnlPage.PointToClient(new Point(e.X, e.Y));
			QuarofenLog.Verbose("dragOver(), X=" + pointInPanel.X + ", Y=" + pointInPanel.Y + 
				", Data.Formats=(" + string.Join(", ", e.Data.GetFormats()) + ")", null);

			if (!e.Data.GetDataPresent(typeof(Insertable)))
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			Insertable insertable = (Insertable)e.Data.GetData(typeof(Insertable));
			if (insertable == null)
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			Printable dropZone = null;
			PointF locationInDropZone
				= new PointF();
			bool canDrop = this.findDropZone(pointInPanel, insertable, ref dropZone, ref locationInDropZone);
			e.Effect = canDrop ? DragDropEffects.Copy : DragDropEffects.None;

			if (canDrop && dropZone != null && dropZone is Canvas)
				this.SelectOne(dropZone);
			else
				this.SelectNone();
		}

		/// <summary>
		/// Repeats the DragOver checks at the drop point, then builds the new item at the snapped
		/// local location and inserts it into the drop zone through the command manager.
		/// </summary>
		private void dragDrop(DragEventArgs e)
		{
			Point pointInPanel = this.pnlPage.PointToClient(new Point(e.X, e.Y));
			QuarofenLog.Verbose("dragDrop(), X=" + e.X + ", Y=" + e.Y +
				", Data.Formats=(" + string.Join(", ", e.Data.GetFormats()) + ")", null);

			if (!e.Data.GetDataPresent(typeof(Insertable)))
				return;

			Insertable insertable = (Insertable)e.Data.GetData(typeof(Insertable));
			if (insertable == null)
				return;

			Printable dropZone = null;
			PointF locationInDropZone = new PointF();
			bool canDrop = this.findDropZone(pointInPanel, insertable, ref dropZone, ref locationInDropZone);
			if (!canDrop)
				return;

			Printable newPrintable = this.createDroppedPrintable(insertable, dropZone, locationInDropZone);
			EditorCommand command = new EditorInsertItemCommand(this, newPrintable, dropZone);
			this.commander.Execute(command);

			this.pnlPage.Select();
			this.pnlPage.Focus(); // needed only if we drop to it! select doesnt work otherwise!!! focus may interrupt anyway!!!
		}

		/// <summary>
		/// An insertable that needs a canvas must land in a canvas's client area, and the relation
		/// must match. An empty relation requires a canvas with empty Text; otherwise the canvas
		/// Text must equal the relation name. Other insertables must land in the current plate's
		/// client area. The point is converted to millimetres, made local to the drop zone, and
		/// snapped when SnapToGrid is on.
		/// </summary>
		private bool findDropZone(Point mousePixelsInPanel, Insertable insertable, ref Printable dropZone, ref PointF locationInDropZone)
		{
			Printable plate = this.printForm.Plates[this.plateNo];
			Printable.HitPosition hitPos = Printable.HitPosition.None;

			// drop relations only on canvases
			if (insertable.NeedsCanvas)
			{
				dropZone = this.itemAtPoint(mousePixelsInPanel, true, ref hitPos);
				if (dropZone == null || hitPos != Printable.HitPosition.ClientArea)
					return false;

				bool match = false;
				if (string.IsNullOrEmpty(insertable.GetRelationName()))
					match = string.IsNullOrEmpty(dropZone.Text);
				else
					match = (dropZone.Text == insertable.GetRelationName());
				if (!match)
					return false;

				PointF mousePointOnForm = this.unitConverter.DotsToMillimeters(mousePixelsInPanel);
				locationInDropZone = dropZone.LocationToLocal(mousePointOnForm);
				if (this.SnapToGrid)
					locationInDropZone = this.snapValue(locationInDropZone, this.GridSize);
			}
			else
			{
				dropZone = plate;
				Point mousePointOnPlate = mousePixelsInPanel;
				mousePointOnPlate.Offset(
					-this.unitConverter.MillimetersToDots(plate.Left),
					-this.unitConverter.MillimetersToDots(plate.Top));
				hitPos = plate.GetHitPosition(this.unitConverter, mousePointOnPlate, false);
				if (hitPos != Printable.HitPosition.ClientArea)
					return false;

				PointF mousePointOnForm = this.unitConverter.DotsToMillimeters(mousePixelsInPanel);
				locationInDropZone = plate.LocationToLocal(mousePointOnForm);
				if (this.SnapToGrid)
					locationInDropZone = this.snapValue(locationInDropZone, this.GridSize);
			}

			return true;
		}

		/// <summary>
		/// Sizes are counted in grid cells, so they depend on the zoom. At 100 percent (GridSize 5)
		/// a canvas is 100×50, while at 50 percent (GridSize 20) it is 400×200. The "[canvas]" and
		/// "[element]" macros make blank items. Any other non-empty macro becomes an element's
		/// text. Otherwise a variable becomes an element.
		/// </summary>
		private Printable createDroppedPrintable(Insertable insertable, Printable parent, PointF locationInParent)
		{
			Printable newPrintable = null;

			if (insertable.Macro != null && insertable.Macro == "[canvas]")
			{
				newPrintable = new Canvas();
				newPrintable.Size = new SizeF(this.GridSize * 20, this.GridSize * 10);
			}
			else if (insertable.Macro != null && insertable.Macro == "[element]")
			{
				newPrintable = new Element();
				newPrintable.Size = new SizeF(this.GridSize * 10, this.GridSize);
			}
			else if (insertable.Macro != null && insertable.Macro.Length > 0)
			{
				newPrintable = new Element();
				newPrintable.Text = insertable.Macro;				
				newPrintable.Size = new SizeF(this.GridSize * 10, this.GridSize);
			}
			else if (insertable.Variable != null && insertable.VariableGroup != null)
			{
				newPrintable = new Element();
				// If no parent or if parent relation is the same as the inserted one the keyword is used
				if (parent != null && parent.Text == insertable.VariableGroup.RelationName)
					newPrintable.Text = insertable.Variable.Keyword;
				else if (insertable.VariableGroup.RelationName.Length == 0)
					newPrintable.Text = insertable.Variable.Keyword;
				// A zero length hint defaults to 10 cells, and any hint is clamped to 1–20. With
				// GridSize 5, a hint of 0 gives a width of 50 and a hint of 30 gives 100.
				int hintLength = insertable.Variable.HintLength == 0 ? 10 : insertable.Variable.HintLength;
				hintLength = QuarofenMath.InRange(hintLength, 1, 20);
				newPrintable.Size = new SizeF(this.GridSize * hintLength, this.GridSize);
				// Numeric variables are right-aligned and take their decimal count from the hint;
				// all other types are left-aligned.
				if (insertable.Variable.HintType == FieldType.Numeric)
				{
					newPrintable.Alignment = ContentAlignment.MiddleRight;
					((Element)newPrintable).Decimals = insertable.Variable.HintDecimals;
				}
				else
				{
					newPrintable.Alignment = ContentAlignment.MiddleLeft;
				}
			}

			if (newPrintable != null)
				newPrintable.Location = locationInParent;

			return newPrintable;
		}

		/// <summary>
		/// Arrow keys are consumed only when something is selected; otherwise they reach the base
		/// handler. Shift with an arrow resizes instead of moving. Tab and Shift+Tab are always
		/// consumed for selection cycling. Shift+Delete, Ctrl+Insert and Shift+Insert act as
		/// alternates for cut, copy and paste. Ctrl with PageUp or PageDown changes the page.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.Down)
			{
				if (this.selectedPrintables.Count > 0)
				{
					this.moveSelected(new Size(0, 1));
					return true;
				}
			}
			else if (keyData == Keys.Up)
			{
				if (this.selectedPrintables.Count > 0)
				{
					this.moveSelected(new Size(0, -1));
					return true;
				}
			}
			else if (keyData == Keys.Left)
			{
				if (this.selectedPrintables.Count > 0)
				{
					this.moveSelected(new Size(-1, 0));
					return true;
				}
			}
			else if (keyData == Keys.Right)
			{
				if (this.selectedPrintables.Count > 0)
				{
					this.moveSelected(new Size(1, 0));
					return true;
				}
			}
			else if (keyData == (Keys.Down | Keys.Shift))
			{
				if (this.selectedPrintables.Count > 0)
				{
					this.resizeSelected(new Size(0, 1), Printable.HitPosition.BottomRight);
					return true;
				}
			}
			else if (keyData == (Keys.Up | Keys.Shift))
			{
				if (this.selectedPrintables.Count > 0)
				{
					this.resizeSelected(new Size(0, -1), Printable.HitPosition.BottomRight);
					return true;
				}
			}
			else if (keyData == (Keys.Left | Keys.Shift))
			{
				if (this.selectedPrintables.Count > 0)
				{
					this.resizeSelected(new Size(-1, 0), Printable.HitPosition.BottomRight);
					return true;
				}
			}
			else if (keyData == (Keys.Right | Keys.Shift))
			{
				if (this.selectedPrintables.Count > 0)
				{
					this.resizeSelected(new Size(1, 0), Printable.HitPosition.BottomRight);
					return true;
				}
			}
			else if (keyData == Keys.Tab)
			{
				this.SelectNext();
				return true;
			}
			else if (keyData == (Keys.Tab | Keys.Shift))
			{
				this.SelectPrevious();
				return true;
			}
			else if (keyData == (Keys.X | Keys.Control) || keyData == (Keys.Delete | Keys.Shift))
			{
				this.Cut();
				return true;
			}
			else if (keyData == (Keys.C | Keys.Control) || keyData == (Keys.Insert | Keys.Control))
			{
				this.Copy();
				return true;
			}
			else if (keyData == (Keys.V | Keys.Control) || keyData == (Keys.Insert | Keys.Shift))
			{
				this.Paste();
				return true;
			}
			else if (keyData == Keys.Delete)
			{
				this.Delete();
				return true;
			}
			else if (keyData == (Keys.PageUp | Keys.Control))
			{
				this.PrevPage();
				return true;
			}
			else if (keyData == (Keys.PageDown | Keys.Control))
			{
				this.NextPage();
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		// selection

		public event PropertyChangedEventHandler PropertyChanged;
		private void onPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Widens the selection one level. With nothing selected, it takes every canvas on the
		/// current plate. With canvases selected, it takes all their elements. With elements
		/// selected, it takes all siblings of each. One element in a canvas of four yields all
		/// four.
		/// </summary>
		public void SelectAll()
		{
			Printable plate = this.printForm.Plates[this.plateNo];
			
			if (this.selectedPrintables.Count == 0)
			{
				foreach (Canvas canvas in plate.Children)
					this.selectedPrintables.Add(canvas);
			}
			else
			{
				bool canvases = this.selectedPrintables[0] is Canvas;
				bool elements = this.selectedPrintables[0] is Element;

				List<Printable> tempSelection = new List<Printable>();
				// The selection is copied before clearing, because the loops read the old items
				// while the list refills.
				tempSelection.AddRange(this.selectedPrintables);
				this.selectedPrintables.Clear();

				if (canvases)
				{
					foreach (Printable c in tempSelection)
					foreach (Printable e in c.Children)
					if (!this.selectedPrintables.Contains(e))
						this.selectedPrintables.Add(e);
				}
				else if (elements)
				{
					foreach (Printable e in tempSelection)
					foreach (Printable ee in e.Parent.Children)
					if (!this.selectedPrintables.Contains(ee))
						this.selectedPrintables.Add(ee);
				}
			}
		}

		public void SelectOne(Printable element)
		{
			// Skips re-selecting an item that is already the only selection, avoiding a Reset and
			// an Add event on every drag-over.
			if (this.selectedPrintables.Count == 1 && this.selectedPrintables[0] == element)
				return;

			this.selectedPrintables.Clear();
			this.selectedPrintables.Add(element);
		}

		public void SelectNone()
		{
			this.selectedPrintables.Clear();
		}

		public void SelectNext()
		{
			this.selectNextPrev(true);
		}

		public void SelectPrevious()
		{
			this.selectNextPrev(false);
		}

		/// <summary>
		/// Steps from the last selected item through the current plate in depth-first order.
		/// Forwards, a canvas goes to its first element, or to the next canvas when it is empty,
		/// and an element goes to its next sibling, or to the next canvas after its last sibling.
		/// Backwards, an element goes to its previous sibling, or to its canvas from the first
		/// element. A canvas goes to the previous canvas's last element, or to that canvas if it is
		/// empty. The selection is cleared first, so a null result leaves nothing selected.
		/// </summary>
		private void selectNextPrev(bool forwards)
		{
			Printable plate = this.printForm.Plates[this.plateNo];
			if (plate.Children.Count == 0)
				return;

			Printable selected = (this.selectedPrintables.Count > 0) ? this.selectedPrintables[this.selectedPrintables.Count - 1] : null;
			Printable nextOne = null;

			this.selectedPrintables.Clear();
			// With no selection or a plate selected, forwards starts at the first canvas and
			// backwards starts at the last canvas's last element.
			if (selected == null || selected is Plate)
			{
				if (forwards)
				{
					nextOne = plate.Children[0];
				}
				else 
				{
					nextOne = plate.Children[plate.Children.Count - 1];
					if (nextOne.Children.Count > 0)
						nextOne = nextOne.Children[nextOne.Children.Count - 1];
				}
				this.selectedPrintables.Add(nextOne);
				return;
			}

			if (forwards)
			{
				if (selected is Canvas)
				{
					if (selected.Children.Count > 0)
					{
						nextOne = selected.Children[0];
					}
					else
					{
						nextOne = selected.Parent.Children.GetNext(selected, true);
					}
				}
				else if (selected is Element)
				{
					Printable parent = selected.Parent;
					int i = parent.Children.IndexOf(selected);
					if (i == parent.Children.Count - 1)
					{
						nextOne = parent.Parent.Children.GetNext(parent, true);
					}
					else if (i < parent.Children.Count - 1)
					{
						nextOne = parent.Children[i + 1];
					}
				}
			}
			else // not forwards 
			{
				if (selected is Canvas)
				{
					nextOne = selected.Parent.Children.GetPrev(selected, true);
					if (nextOne.Children.Count > 0)
						nextOne = nextOne.Children[nextOne.Children.Count - 1];
				}
				else if (selected is Element)
				{
					Printable parent = selected.Parent;
					int i = parent.Children.IndexOf(selected);
					if (i == 0)
					{
						nextOne = parent;
					}
					else if (i > 0)
					{
						nextOne = parent.Children[i - 1];
					}
				}
			}

			if (nextOne != null)
				this.selectedPrintables.Add(nextOne);
		}

		/// <summary>
		/// Keeps each item's Selected flag equal to its membership in the list. A Reset or a
		/// deletion clears the flags on every plate, canvas and element and sets them again from
		/// the list. An addition sets only the new item.
		/// </summary>
		private void selectedPrintables_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (this.printForm != null)
			{
				switch (e.ListChangedType)
				{
				case ListChangedType.Reset:
				case ListChangedType.ItemDeleted:
					foreach (Plate p in this.printForm.Plates)
					{
						p.Selected = false;
						foreach (Canvas c in p.Children)
						{
							c.Selected = false;
							foreach (Element el in c.Children)
								el.Selected = false;
						}
					}
					foreach (Printable ii in this.selectedPrintables)
						ii.Selected = true;
					break;

				case ListChangedType.ItemAdded:
					this.selectedPrintables[e.NewIndex].Selected = true;
					break;

				case ListChangedType.ItemChanged:
					break;

				case ListChangedType.ItemMoved:
				case ListChangedType.PropertyDescriptorAdded:
				case ListChangedType.PropertyDescriptorChanged:
				case ListChangedType.PropertyDescriptorDeleted:
				default:
					break;
				}
			}

			// Runs even with no form bound, so listeners and the repaint follow every selection
			// change.
			this.onSelectionChanged();
			this.pnlPage.Invalidate();
			this.onPropertyChanged("SelectedPrintables");
		}

		protected void onSelectionChanged()
		{
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}
		public event EventHandler SelectionChanged;

		// editor commands

		public void Cut()
		{
			// Copy runs first, while the items to cut are still selected.
			this.commander.Execute(new EditorCopyCommand(this));
			this.commander.Execute(new EditorDeleteSelectionsCommand(this));
			this.SelectNone();
		}

		public void Copy()
		{
			this.commander.Execute(new EditorCopyCommand(this));
		}

		public void Paste()
		{
			// Pasted items go to the plate of the page currently shown.
			this.commander.Execute(new EditorPasteCommand(this, this.PlateNo));
		}

		public void Delete()
		{
			this.commander.Execute(new EditorDeleteSelectionsCommand(this));
			this.SelectNone();
		}

		public void Undo()
		{
			this.commander.Undo();
		}

		public void Redo()
		{
			this.commander.Redo();
		}

		public void Duplicate()
		{
			this.commander.Execute(new EditorDuplicateCommand(this));
		}

		public void SendToBack()
		{
			this.commander.Execute(new EditorSendToCommand(this, false));
		}

		public void BringToFront()
		{
			this.commander.Execute(new EditorSendToCommand(this, true));
		}

		// zoom commands

		public void ZoomIn()
		{
			// Steps by a factor of 1.1 while zoom is below 2000, so 100 becomes 110, then 121; the
			// last step can pass 2000 by up to 10 percent.
			if (this.ZoomPercent < 2000.0)
				this.ZoomPercent *= 1.1;
		}

		public void ZoomOut()
		{
			// Divides by 1.1 while zoom is above 5, so the last step can drop slightly below 5.
			if (this.ZoomPercent > 5.0)
				this.ZoomPercent /= 1.1;
		}

		public void ZoomReset()
		{
			this.ZoomPercent = 100.0;
		}

		public void ZoomWidth()
		{
			UnitConverter simpleConverter = new UnitConverter(ScreenDpi, 100.0, false, 0);
			Size pageInDots = simpleConverter.MillimetersToDots(this.printForm.PageSize);
			if (this.printForm.Landscape) pageInDots = new Size(pageInDots.Height, pageInDots.Width);
			// Zoom is chosen so the page plus both margins fits the panel width. Example: a page
			// 794 dots wide in a 690-dot panel gives 690 / 811, about 85%. Landscape swaps width
			// and height as in layout.
			double horzPercent = (double)this.pnlBackground.Width / (double)(pageInDots.Width + PageMargin * 2 + 1); // +1 to account for BorderStyle.FixedSingle
		    this.ZoomPercent = horzPercent * 100.0;
		}

		/// <summary>
		/// Vertical counterpart of ZoomWidth: the page height plus both margins fits the background
		/// height, with landscape swapping the axes.
		/// </summary>
		public void ZoomHeight()
		{
			UnitConverter simpleConverter = new UnitConverter(ScreenDpi, 100.0, false, 0);
			Size pageInDots = simpleConverter.MillimetersToDots(this.printForm.PageSize);
			if (this.printForm.Landscape) pageInDots = new Size(pageInDots.Height, pageInDots.Width);
			double vertPercent = (double)this.pnlBackground.Height / (double)(pageInDots.Height + PageMargin * 2 + 1); // +1 to account for BorderStyle.FixedSingle
			this.ZoomPercent = vertPercent * 100.0;
		}

		// grid

		public bool ShowGrid
		{
			get { return this.showGrid; }
			set { this.showGrid = value; }
		}

		public bool SnapToGrid
		{
			get { return this.snapToGrid; }
			set { this.snapToGrid = value; }
		}

		/// <summary>
		/// Grid size in millimetres, coarser when zoomed out. At 100 percent it is 5, at 150
		/// percent 2, and at 10 percent 50. It sets the snap step, the grid drawn at paint time and
		/// the default sizes of dropped items.
		/// </summary>
		public int GridSize
		{
			get
			{
				if (this.ZoomPercent < 20.0)
					return 50;
				else if (this.ZoomPercent < 60.0)
					return 20;
				else if (this.ZoomPercent < 80.0)
					return 10;
				else if (this.ZoomPercent < 120.0)
					return 5;
				else if (this.ZoomPercent < 160.0)
					return 2;
				else
					return 1;
			}
		}

		private Point snapValue(Point value, double granule)
		{
			return new Point((int)this.snapValue(value.X, granule), (int)this.snapValue(value.Y, granule));
		}

		private PointF snapValue(PointF value, double granule)
		{
			return new PointF((float)this.snapValue(value.X, granule), (float)this.snapValue(value.Y, granule));
		}

		private Size snapValue(Size value, double granule)
		{
			return new Size((int)this.snapValue(value.Width, granule), (int)this.snapValue(value.Height, granule));
		}

		private SizeF snapValue(SizeF value, double granule)
		{
			return new SizeF((float)this.snapValue(value.Width, granule), (float)this.snapValue(value.Height, granule));
		}

		private Rectangle snapValue(Rectangle value, double granule)
		{
			return new Rectangle((int)this.snapValue(value.X, granule), (int)this.snapValue(value.Y, granule),
				(int)this.snapValue(value.Width, granule), (int)this.snapValue(value.Height, granule));
		}

		private RectangleF snapValue(RectangleF value, double granule)
		{
			return new RectangleF((float)this.snapValue(value.X, granule), (float)this.snapValue(value.Y, granule),
				(float)this.snapValue(value.Width, granule), (float)this.snapValue(value.Height, granule));
		}

		/// <summary>
		/// Rounds to the nearest multiple of granule, with halves rounded away from zero. With
		/// granule 5, 7.5 becomes 1.5, then 2, then 10, and −7.5 becomes −10.
		/// </summary>
		private double snapValue(double value, double granule)
		{
			value /= granule;
			value = Math.Round(value, 0, MidpointRounding.AwayFromZero);
			value *= granule;
			return value;
		}

		// variations form on change

		public void CommitChanges(BindingList<Printable> printables, List<FastText> fastTextBeforeChanges)
		{
			// Records the changed items with their serialized state from before the change, so the
			// edit can be undone through the manager.
			EditorCommitChangesCommand command = new EditorCommitChangesCommand(this, printables, fastTextBeforeChanges);
			this.commander.Execute(command);
		}

		// pages

		public int PageNo
		{
			get { return this.pageNo; }
			set
			{
				// Not clamped here; the next paint clamps the value to the pagination's page count
				// and derives plateNo from it.
				this.pageNo = value;
				this.onPropertyChanged("PageNo");
			}
		}

		public int PlateNo
		{
			get { return this.plateNo; }
		}

		public int PagesCount
		{
			get { return this.pagesCount; }
			set
			{
				this.pagesCount = value;
				this.onPropertyChanged("PagesCount");
			}
		}

		public void NextPage()
		{
			// Invalidation triggers the paint that recomputes plateNo for the new page.
			if (this.PageNo < this.PagesCount - 1)
			{
				this.PageNo++;
				this.pnlPage.Invalidate();
			}
		}

		public void PrevPage()
		{
			if (this.PageNo > 0)
			{
				this.PageNo--;
				this.pnlPage.Invalidate();
			}
		}

		public void AddPage()
		{
			// Copies the last plate's settings through a serialize-and-load round trip, then
			// empties its children, so the new plate has the same geometry but no content.
			FastText ft = new FastText();
			this.printForm.Plates[this.printForm.Plates.Count - 1].ToFastText(ft);

			Plate newPlate = new Plate();
			newPlate.FromFastText(ft);
			newPlate.Children.Clear();

			var edit = new EditorAddDelPlateCommand(this, true, newPlate);
			this.commander.Execute(edit);

			// Uses the plate count as a page index; the next paint clamps it if the pagination has
			// fewer pages.
			this.PageNo = this.printForm.Plates.Count - 1;
			this.SelectNone();
		}

		public void DelPage()
		{
			// The only plate is never deleted, because Bind and painting need at least one.
			if (this.printForm.Plates.Count == 1)
				return;

			// The confirmation text shows the one-based plate number.
			if (!Quest.Confirm("Επιβεβαίωση διαγραφής της σελίδας " + (plateNo + 1).ToString() + ";", this))
				return;

			var edit = new EditorAddDelPlateCommand(this, false, (Plate)this.printForm.Plates[this.plateNo]);
			this.commander.Execute(edit);

			// Clamped so that deleting the last plate moves to the new last one. The page resets
			// to the first, and PagesCount stays 1 until the next paint recounts.
			this.plateNo = QuarofenMath.InRange(this.plateNo, 0, this.printForm.Plates.Count - 1);
			this.pageNo = 0;
			this.PagesCount = 1;
			this.SelectNone();
		}

		/// <summary>
		/// Runs the label wizard and, on OK, rebuilds the bound form directly, not through the
		/// command manager. The form becomes one plate holding one canvas, whose single cell
		/// contains a bordered label plus gap elements.
		/// </summary>
		public void ShowLabelWizardIfApplicable()
		{
			PrintForm pform = this.PrintForm;
			if (pform == null)
				return;

			LabelWizard.Form wiz = new LabelWizard.Form();
			wiz.Bind(this.labelWizard);
			if (wiz.ShowDialog(this) != DialogResult.OK)
				return;

			pform.PageHeight = this.labelWizard.PageHeight;
			pform.PageWidth = this.labelWizard.PageWidth;

			// Drops every plate after the first, so the label layout lives on plate 0.
			while (pform.Plates.Count > 1)
				pform.Plates.RemoveAt(pform.Plates.Count - 1);

			// plate
			Plate plate = (Plate)pform.Plates[0];
			plate.Children.Clear();
			plate.Left = this.labelWizard.LeftMargin;
			plate.Top = this.labelWizard.TopMargin;
			// Plate width is labels per row × (label width + gap) + 1; for example, 3 labels 70
			// wide with a gap of 2 give 217. The height is built the same way from the column
			// count.
			plate.Width = this.labelWizard.LabelsOnRow * (this.labelWizard.LabelWidth + this.labelWizard.HorizontalGap) + 1;
			plate.Height = this.labelWizard.LabelsOnColumn * (this.labelWizard.LabelHeight + this.labelWizard.VerticalGap) + 1;

			// canvas
			Canvas canvas = new Canvas();
			// The canvas holds a single label cell, which RightThenDown replication repeats across the
			// plate.
			canvas.Replication = Canvas.ReplicationType.RightThenDown;
			canvas.Text = "Labels";
			canvas.Top = 0;
			canvas.Left = 0;
			canvas.Width = plate.Width;
			canvas.Height = plate.Height;
			plate.Children.Add(canvas);

			// labels
			Element label = new Element();
			label.BorderStyle = Printable.BorderStyleType.Normal;
			label.BorderWidth = 1;
			label.BorderRadius = 4;
			label.Top = 0;
			label.Left = 0;
			label.Width = this.labelWizard.LabelWidth;
			label.Height = this.labelWizard.LabelHeight;
			canvas.Children.Add(label);

			// gap
			if (this.labelWizard.HorizontalGap > 0)
			{
				// This filler element occupies the gap to the right of the label, so the
				// replicated cell is label width plus gap wide.
				Element gap = new Element();
				gap.Top = 0;
				gap.Left = this.labelWizard.LabelWidth;
				gap.Width = this.labelWizard.HorizontalGap;
				gap.Height = this.labelWizard.LabelHeight;
				canvas.Children.Add(gap);
			}

			if (this.labelWizard.VerticalGap > 0)
			{
				// This filler element occupies the gap below the label, so the replicated cell is
				// label height plus gap high.
				Element gap = new Element();
				gap.Top = this.labelWizard.LabelHeight;
				gap.Left = 0;
				gap.Width = this.labelWizard.LabelWidth;
				gap.Height = this.labelWizard.VerticalGap;
				canvas.Children.Add(gap);
			}
		}
	}
}
