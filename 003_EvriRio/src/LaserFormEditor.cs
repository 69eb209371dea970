/*
 * Runs a modal Windows Forms editor for a LaserForm page layout made of canvases that hold
 * elements, with all geometry kept in millimetres and turned into screen pixels through the
 * current zoom factor. Mouse and key events from the drawing control are converted to page
 * millimetres and routed to selection, drag, resize, nudge, clipboard and stacking-order routines,
 * which change the canvases and elements and then invalidate the drawing control so it repaints.
 * The selection is held in two collections, and after each select call one of three property
 * panels, all docked into the same area, is left visible. Static EditForm stores static keyword
 * tables, wires the content-assist handlers, assigns the form and shows the dialog, returning true
 * only when the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

namespace EvriRio
{
	/// <summary>
	/// Keeps the editing state in instance fields: the bound LaserForm, the zoom factor, the two
	/// selection collections and the mouse-gesture flags, all read and written by the control and
	/// menu event handlers.
	/// </summary>
	public class LaserFormEditor : Form
	{
		/// <summary>
		/// Scrolling host for the page control; its size minus the scroll margins, one scrollbar
		/// and four 3D borders is the space that doZoomWidth and doZoomHeight fit the page into.
		/// </summary>
		Panel pnlBackground;
		/// <summary>
		/// Drawing surface that refresh sizes to the page in pixels at the current zoom; its paint
		/// requests are served by laserForm.PaintOnScreen and its mouse and key events drive all
		/// editing in this class.
		/// </summary>
		LaserFormDrawingControl pageControl;

#region Designer code

		private System.ComponentModel.IContainer components;

#endregion

		/// <summary>
		/// The three panels share pnlRight with Dock Fill, so only their Visible state decides
		/// which one is seen; F1, F4 and typed characters are routed by checking them in form,
		/// canvas, element order.
		/// </summary>
		LaserFormProperties usrFormProperties;
		LaserFormCanvasProperties usrCanvasProperties;
		LaserFormElementProperties usrElementProperties;

		/// <summary>
		/// Form being edited; the constructor assigns a fresh instance, and the LaserForm property
		/// setter replaces it and rebinds the form panel.
		/// </summary>
		LaserForm laserForm;

#region Constructors...

		/// <summary>
		/// The designer layout must exist before postInit runs, because postInit adds controls into
		/// pnlRight and writes numZoom through setZoomFactor.
		/// </summary>
		public LaserFormEditor
			(
			)
		{
			InitializeComponent();

			postInit();
		}

		/// <summary>
		/// Builds the controls and event wiring the designer code does not create, then toggles
		/// grid and snap once each and sets the zoom to 100%.
		/// </summary>
		private void postInit
			(
			)
		{
			pnlBackground =  new Panel();
			pnlBackground.AutoScroll =  true;
			// The 10-pixel margin on each side is subtracted twice per axis in doZoomWidth and
			// doZoomHeight when they work out the usable client area.
			pnlBackground.AutoScrollMargin =  new Size(10, 10);
			pnlBackground.BackColor =  SystemColors.AppWorkspace;
			pnlBackground.BorderStyle =  BorderStyle.Fixed3D;
			pnlBackground.Dock =  DockStyle.Fill;
			pnlBackground.Location =  new System.Drawing.Point(147, 35);
			pnlBackground.Name =  "pnlBackground";
			pnlBackground.Size =  new System.Drawing.Size(450, 467);
			pnlBackground.TabIndex =  0;
			pnlBackground.Resize +=  new EventHandler(pnlBackground_Resize);
			this.Controls.Add(pnlBackground);
			// With Dock Fill, the control at the front of the z-order is docked last, so bringing
			// this panel forward makes it fill only the space left beside the right-docked panel
			// and splitter.
			pnlBackground.BringToFront();

			usrFormProperties =  new LaserFormProperties();
			usrCanvasProperties =  new LaserFormCanvasProperties();
			usrElementProperties =  new LaserFormElementProperties();

			usrFormProperties.Dock =  DockStyle.Fill;
			usrCanvasProperties.Dock =  DockStyle.Fill;
			usrElementProperties.Dock =  DockStyle.Fill;

			// Form property changes go through refresh because page size and orientation set the
			// page control's size; canvas and element changes only need a repaint.
			usrFormProperties.	Changed +=  new EventHandler(this.usrFormProperties_Changed);
			usrCanvasProperties.Changed +=  new EventHandler(this.usrCanvasProperties_Changed);
			usrElementProperties.Changed +=  new EventHandler(this.usrElementProperties_Changed);

			// Assist requests from the panels are forwarded through this editor's public
			// content-assist events, which add the form and canvas content strings as context.
			usrFormProperties.	ContentAssist +=  new ContentAssistEventHandler(this.usrFormProperties_ContentAssist);
			usrCanvasProperties.ContentAssist +=  new ContentAssistEventHandler(this.usrCanvasProperties_ContentAssist);
			usrElementProperties.ContentAssist +=  new ContentAssistEventHandler(this.usrElementProperties_ContentAssist);

			pnlRight.Controls.Add(usrFormProperties);
			pnlRight.Controls.Add(usrCanvasProperties);
			pnlRight.Controls.Add(usrElementProperties);

			pageControl =  new LaserFormDrawingControl();
			pageControl.PaintRequested +=  new PaintEventHandler(this.pageControl_PaintRequested);
			// Mouse positions arrive in page-control pixels; each handler converts them to
			// millimetres before any hit test.
			pageControl.MouseDown +=  new MouseEventHandler(this.pageControl_MouseDown);
			pageControl.MouseMove +=  new MouseEventHandler(this.pageControl_MouseMove);
			pageControl.MouseUp +=  new MouseEventHandler(this.pageControl_MouseUp);
			pageControl.KeyDowned +=  new KeyEventHandler(this.pageControl_KeyDowned);
			pageControl.KeyPress +=  new KeyPressEventHandler(this.pageControl_KeyPress);
			pageControl.MouseWheel +=  new MouseEventHandler(this.pageControl_MouseWheel);

			// The grid cell size in millimetres depends on the zoom, so its pixel size is set here
			// from the starting zoom of 1.0 (5 mm cells) and recomputed on every setZoomFactor.
			pageControl.GridSizePixels =  LaserFormHelper.mmToScreenPixels(getGridCellSizeMM(), zoomFactor);

			pageControl.MouseLeave +=  new EventHandler(this.pageControl_MouseLeave);

			pnlBackground.Controls.Add(pageControl);

			// showGrid and snapToGrid start false, so these two toggles switch the grid display
			// and snapping on and tick the matching menu items.
			doToggleGrid();
			doToggleSnap();
			// numZoom already holds 100 from the designer, so writing 100 raises no ValueChanged
			// and this call runs only once.
			setZoomFactor(1.0);
			
			// laserForm will be null here
			laserForm =  new LaserForm();
			// selectForm hides the canvas and element panels, which are visible right after being
			// added, and shows the form panel.
			selectForm();
			refresh();
		}


		private void InitializeComponent
			(
			)
		{
			this.components =  new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources =  new System.ComponentModel.ComponentResourceManager(typeof(LaserFormEditor));
			this.numZoom =  new System.Windows.Forms.NumericUpDown();
			this.label1 =  new System.Windows.Forms.Label();
			this.label2 =  new System.Windows.Forms.Label();
			this.pnlTop =  new System.Windows.Forms.Panel();
			this.pnlRight =  new System.Windows.Forms.Panel();
			this.mainMenu1 =  new System.Windows.Forms.MainMenu(this.components);
			this.menuItem1 =  new System.Windows.Forms.MenuItem();
			this.mnuPrint =  new System.Windows.Forms.MenuItem();
			this.menuItem13 =  new System.Windows.Forms.MenuItem();
			this.mnuImport =  new System.Windows.Forms.MenuItem();
			this.mnuExport =  new System.Windows.Forms.MenuItem();
			this.menuItem14 =  new System.Windows.Forms.MenuItem();
			this.mnuCancel =  new System.Windows.Forms.MenuItem();
			this.mnuExit =  new System.Windows.Forms.MenuItem();
			this.menuItem6 =  new System.Windows.Forms.MenuItem();
			this.mnuInsertCanvas =  new System.Windows.Forms.MenuItem();
			this.mnuInsertElement =  new System.Windows.Forms.MenuItem();
			this.menuItem4 =  new System.Windows.Forms.MenuItem();
			this.mnuDelete =  new System.Windows.Forms.MenuItem();
			this.mnuCut =  new System.Windows.Forms.MenuItem();
			this.mnuCopy =  new System.Windows.Forms.MenuItem();
			this.mnuPaste =  new System.Windows.Forms.MenuItem();
			this.menuItem10 =  new System.Windows.Forms.MenuItem();
			this.mnuDuplicate =  new System.Windows.Forms.MenuItem();
			this.menuItem3 =  new System.Windows.Forms.MenuItem();
			this.mnuSendToBack =  new System.Windows.Forms.MenuItem();
			this.mnuBringToFront =  new System.Windows.Forms.MenuItem();
			this.menuItem2 =  new System.Windows.Forms.MenuItem();
			this.mnuZoomIn =  new System.Windows.Forms.MenuItem();
			this.mnuZoomOut =  new System.Windows.Forms.MenuItem();
			this.mnuZoomWidth =  new System.Windows.Forms.MenuItem();
			this.mnuZoomHeight =  new System.Windows.Forms.MenuItem();
			this.menuItem19 =  new System.Windows.Forms.MenuItem();
			this.mnuShowGrid =  new System.Windows.Forms.MenuItem();
			this.mnuSnapToGrid =  new System.Windows.Forms.MenuItem();
			this.panel1 =  new System.Windows.Forms.Panel();
			this.splitter1 =  new System.Windows.Forms.Splitter();
			((System.ComponentModel.ISupportInitialize)(this.numZoom)).BeginInit();
			this.pnlTop.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// numZoom
			// 
			this.numZoom.Increment =  new System.Decimal(new int[] {
			10,
			0,
			0,
			0});
			this.numZoom.Location =  new System.Drawing.Point(49, 8);
			// The box runs from 10 to 500 in steps of 10 starting at 100; divided by 100 that is
			// the same 0.1 to 5.0 range setZoomFactor clamps to.
			this.numZoom.Maximum =  new System.Decimal(new int[] {
			500,
			0,
			0,
			0});
			this.numZoom.Minimum =  new System.Decimal(new int[] {
			10,
			0,
			0,
			0});
			this.numZoom.Name =  "numZoom";
			this.numZoom.Size =  new System.Drawing.Size(111, 20);
			this.numZoom.TabIndex =  1;
			this.numZoom.TextAlign =  System.Windows.Forms.HorizontalAlignment.Right;
			this.numZoom.Value =  new System.Decimal(new int[] {
			100,
			0,
			0,
			0});
			this.numZoom.ValueChanged +=  new System.EventHandler(this.numZoom_ValueChanged);
			// 
			// label1
			// 
			this.label1.Location =  new System.Drawing.Point(3, 8);
			this.label1.Name =  "label1";
			this.label1.Size =  new System.Drawing.Size(40, 20);
			this.label1.TabIndex =  3;
			this.label1.Text =  "Zoom";
			this.label1.TextAlign =  System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Location =  new System.Drawing.Point(161, 8);
			this.label2.Name =  "label2";
			this.label2.Size =  new System.Drawing.Size(16, 20);
			this.label2.TabIndex =  3;
			this.label2.Text =  "%";
			this.label2.TextAlign =  System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pnlTop
			// 
			this.pnlTop.Anchor =  ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlTop.Controls.Add(this.label1);
			this.pnlTop.Controls.Add(this.label2);
			this.pnlTop.Controls.Add(this.numZoom);
			this.pnlTop.Location =  new System.Drawing.Point(8, 12);
			this.pnlTop.Name =  "pnlTop";
			this.pnlTop.Size =  new System.Drawing.Size(222, 37);
			this.pnlTop.TabIndex =  6;
			// 
			// pnlRight
			// 
			this.pnlRight.Anchor =  ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlRight.Location =  new System.Drawing.Point(8, 55);
			this.pnlRight.Name =  "pnlRight";
			this.pnlRight.Size =  new System.Drawing.Size(222, 402);
			this.pnlRight.TabIndex =  10;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItem1,
			this.menuItem6,
			this.menuItem2});
			// 
			// menuItem1
			// 
			this.menuItem1.Index =  0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.mnuPrint,
			this.menuItem13,
			this.mnuImport,
			this.mnuExport,
			this.menuItem14,
			this.mnuCancel,
			this.mnuExit});
			this.menuItem1.Text =  "Αρχείο";
			// 
			// mnuPrint
			// 
			this.mnuPrint.Index =  0;
			this.mnuPrint.Shortcut =  System.Windows.Forms.Shortcut.CtrlP;
			this.mnuPrint.Text =  "Δοκιμαστική εκτύπωση";
			this.mnuPrint.Click +=  new System.EventHandler(this.mnuPrint_Click);
			// 
			// menuItem13
			// 
			this.menuItem13.Index =  1;
			this.menuItem13.Text =  "-";
			// 
			// mnuImport
			// 
			this.mnuImport.Index =  2;
			this.mnuImport.Shortcut =  System.Windows.Forms.Shortcut.CtrlI;
			this.mnuImport.Text =  "PerformImport";
			this.mnuImport.Click +=  new System.EventHandler(this.mnuImport_Click);
			// 
			// mnuExport
			// 
			this.mnuExport.Index =  3;
			this.mnuExport.Shortcut =  System.Windows.Forms.Shortcut.CtrlE;
			this.mnuExport.Text =  "PerformExport";
			this.mnuExport.Click +=  new System.EventHandler(this.mnuExport_Click);
			// 
			// menuItem14
			// 
			this.menuItem14.Index =  4;
			this.menuItem14.Text =  "-";
			// 
			// mnuCancel
			// 
			this.mnuCancel.Index =  5;
			this.mnuCancel.Text =  "Ακύρωση";
			this.mnuCancel.Click +=  new System.EventHandler(this.mnuCancel_Click);
			// 
			// mnuExit
			// 
			this.mnuExit.Index =  6;
			this.mnuExit.Shortcut =  System.Windows.Forms.Shortcut.F10;
			this.mnuExit.Text =  "Αποθήκευση και έξοδος";
			this.mnuExit.Click +=  new System.EventHandler(this.mnuExit_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index =  1;
			this.menuItem6.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.mnuInsertCanvas,
			this.mnuInsertElement,
			this.menuItem4,
			this.mnuDelete,
			this.mnuCut,
			this.mnuCopy,
			this.mnuPaste,
			this.menuItem10,
			this.mnuDuplicate,
			this.menuItem3,
			this.mnuSendToBack,
			this.mnuBringToFront});
			this.menuItem6.Text =  "Διόρθωση";
			// 
			// mnuInsertCanvas
			// 
			this.mnuInsertCanvas.Index =  0;
			// The text after the tab only displays a shortcut; Ctrl+K, Ins and Del have no
			// Shortcut set and are acted on by pageKeyPressed when the page control has focus.
			this.mnuInsertCanvas.Text =  "Εισαγωγή καμβά\tCtrl+K";
			this.mnuInsertCanvas.Click +=  new System.EventHandler(this.mnuInsertCanvas_Click);
			// 
			// mnuInsertElement
			// 
			this.mnuInsertElement.Index =  1;
			this.mnuInsertElement.Text =  "Εισαγωγή στοιχείου\tIns";
			this.mnuInsertElement.Click +=  new System.EventHandler(this.mnuInsertElement_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index =  2;
			this.menuItem4.Text =  "-";
			// 
			// mnuDelete
			// 
			this.mnuDelete.Index =  3;
			this.mnuDelete.Text =  "Διαγραφή\tDel";
			this.mnuDelete.Click +=  new System.EventHandler(this.mnuDelete_Click);
			// 
			// mnuCut
			// 
			this.mnuCut.Index =  4;
			this.mnuCut.Shortcut =  System.Windows.Forms.Shortcut.CtrlX;
			this.mnuCut.Text =  "Αποκοπή";
			this.mnuCut.Click +=  new System.EventHandler(this.mnuCut_Click);
			// 
			// mnuCopy
			// 
			this.mnuCopy.Index =  5;
			this.mnuCopy.Shortcut =  System.Windows.Forms.Shortcut.CtrlC;
			this.mnuCopy.Text =  "Αντιγραφή";
			this.mnuCopy.Click +=  new System.EventHandler(this.mnuCopy_Click);
			// 
			// mnuPaste
			// 
			this.mnuPaste.Index =  6;
			this.mnuPaste.Shortcut =  System.Windows.Forms.Shortcut.CtrlV;
			this.mnuPaste.Text =  "Επικόλληση";
			this.mnuPaste.Click +=  new System.EventHandler(this.mnuPaste_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Index =  7;
			this.menuItem10.Text =  "-";
			// 
			// mnuDuplicate
			// 
			this.mnuDuplicate.Index =  8;
			this.mnuDuplicate.Shortcut =  System.Windows.Forms.Shortcut.CtrlD;
			this.mnuDuplicate.Text =  "Αντίγραφο";
			this.mnuDuplicate.Click +=  new System.EventHandler(this.mnuDuplicate_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index =  9;
			this.menuItem3.Text =  "-";
			// 
			// mnuSendToBack
			// 
			this.mnuSendToBack.Index =  10;
			this.mnuSendToBack.Shortcut =  System.Windows.Forms.Shortcut.CtrlShiftB;
			this.mnuSendToBack.Text =  "Στο παρασκήνιο";
			this.mnuSendToBack.Click +=  new System.EventHandler(this.mnuSendToBack_Click);
			// 
			// mnuBringToFront
			// 
			this.mnuBringToFront.Index =  11;
			this.mnuBringToFront.Shortcut =  System.Windows.Forms.Shortcut.CtrlShiftF;
			this.mnuBringToFront.Text =  "Στο προσκήνιο";
			this.mnuBringToFront.Click +=  new System.EventHandler(this.mnuBringToFront_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index =  2;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.mnuZoomIn,
			this.mnuZoomOut,
			this.mnuZoomWidth,
			this.mnuZoomHeight,
			this.menuItem19,
			this.mnuShowGrid,
			this.mnuSnapToGrid});
			this.menuItem2.Text =  "Εμφάνιση";
			// 
			// mnuZoomIn
			// 
			this.mnuZoomIn.Index =  0;
			// Likewise, Ctrl with the numeric keypad plus and minus keys is matched in
			// pageKeyPressed as Keys.Add and Keys.Subtract.
			this.mnuZoomIn.Text =  "Zoom In\tCtrl++";
			this.mnuZoomIn.Click +=  new System.EventHandler(this.mnuZoomIn_Click);
			// 
			// mnuZoomOut
			// 
			this.mnuZoomOut.Index =  1;
			this.mnuZoomOut.Text =  "Zoom Out\tCtrl+-";
			this.mnuZoomOut.Click +=  new System.EventHandler(this.mnuZoomOut_Click);
			// 
			// mnuZoomWidth
			// 
			this.mnuZoomWidth.Index =  2;
			this.mnuZoomWidth.Text =  "Zoom σε πλάτος";
			this.mnuZoomWidth.Click +=  new System.EventHandler(this.mnuZoomWidth_Click);
			// 
			// mnuZoomHeight
			// 
			this.mnuZoomHeight.Index =  3;
			this.mnuZoomHeight.Text =  "Zoom σε ύψος";
			this.mnuZoomHeight.Click +=  new System.EventHandler(this.mnuZoomHeight_Click);
			// 
			// menuItem19
			// 
			this.menuItem19.Index =  4;
			this.menuItem19.Text =  "-";
			// 
			// mnuShowGrid
			// 
			this.mnuShowGrid.Index =  5;
			this.mnuShowGrid.Text =  "Εμφάνιση πλέγματος";
			this.mnuShowGrid.Click +=  new System.EventHandler(this.mnuShowGrid_Click);
			// 
			// mnuSnapToGrid
			// 
			this.mnuSnapToGrid.Index =  6;
			this.mnuSnapToGrid.Text =  "Συγκράτηση στο πλέγμα";
			this.mnuSnapToGrid.Click +=  new System.EventHandler(this.mnuSnapToGrid_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.pnlTop);
			this.panel1.Controls.Add(this.pnlRight);
			this.panel1.Dock =  System.Windows.Forms.DockStyle.Right;
			this.panel1.Location =  new System.Drawing.Point(635, 0);
			this.panel1.Name =  "panel1";
			this.panel1.Size =  new System.Drawing.Size(240, 465);
			this.panel1.TabIndex =  12;
			// 
			// splitter1
			// 
			this.splitter1.Dock =  System.Windows.Forms.DockStyle.Right;
			this.splitter1.Location =  new System.Drawing.Point(632, 0);
			this.splitter1.Name =  "splitter1";
			this.splitter1.Size =  new System.Drawing.Size(3, 465);
			this.splitter1.TabIndex =  13;
			this.splitter1.TabStop =  false;
			// 
			// LaserFormEditor
			// 
			this.AutoScaleBaseSize =  new System.Drawing.Size(5, 13);
			this.ClientSize =  new System.Drawing.Size(875, 465);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.Icon =  ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			// KeyPreview lets OnKeyDown and OnKeyPress see keys before the focused child, so
			// Enter, Escape, the close keys and the snapshot key also work while a property panel
			// has focus.
			this.KeyPreview =  true;
			this.Menu =  this.mainMenu1;
			this.Name =  "LaserFormEditor";
			this.ShowInTaskbar =  false;
			this.StartPosition =  System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text =  "Laser Form Editor";
			this.WindowState =  System.Windows.Forms.FormWindowState.Maximized;
			((System.ComponentModel.ISupportInitialize)(this.numZoom)).EndInit();
			this.pnlTop.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
#endregion


		/// <summary>
		/// Assigning a form rebinds the form panel through scatter; assigning null unbinds it, and
		/// refresh then does nothing.
		/// </summary>
		public LaserForm LaserForm
		{
			get { return laserForm; }
			set 
			{ 
				laserForm =  value;
				scatter();
			}
		}

		/// <summary>
		/// Pushes the current form into the form panel, or unbinds the panel when the form is null,
		/// then resizes and repaints the page.
		/// </summary>
		void scatter
			(
			)
		{
			if (laserForm == null)
			{
				usrFormProperties.Unbind();
			}
			else
			{
				usrFormProperties.Bind(laserForm);
			}

			refresh();
		}

		private void numZoom_ValueChanged
			(
			object sender, 
			EventArgs e
			)
		{
			// Converts the percentage to a factor, for example 150 to 1.5; setZoomFactor writes
			// the rounded percentage back, which raises this event again only if the box value
			// changes.
			setZoomFactor((double)numZoom.Value / 100.0);
		}

		private void txtPageWidth_Leave
			(
			object sender, 
			EventArgs e
			)
		{
			refresh();
		}

		private void txtPageHeight_Leave
			(
			object sender, 
			EventArgs e
			)
		{
			refresh();
		}

		private void pnlBackground_Resize
			(
			object sender, 
			EventArgs e
			)
		{
			// Refreshes when the host panel resizes, so the page control is sized again at the
			// current zoom.
			refresh();
		}

		private void chkLandscape_CheckedChanged
			(
			object sender, 
			EventArgs e
			)
		{
			refresh();
		}

		private void btnZoomWidth_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doZoomWidth();
		}

		private void btnZoomHeight_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doZoomHeight();
		}

		private void usrFormProperties_Changed
			(
			object sender, 
			EventArgs e
			)
		{
			// Form-level edits can change page size or orientation, hence a full refresh rather
			// than a repaint.
			refresh();
		}

		private void usrCanvasProperties_Changed
			(
			object sender, 
			EventArgs e
			)
		{
			pageControl.Invalidate();
		}

		private void usrElementProperties_Changed
			(
			object sender, 
			EventArgs e
			)
		{
			pageControl.Invalidate();
		}

		private void pageControl_PaintRequested
			(
			object sender, 
			PaintEventArgs e
			)
		{
			// Nothing is painted when no form is bound; otherwise drawing is delegated with the
			// current zoom so the form scales its own output.
			if (laserForm != null)
			{
				laserForm.PaintOnScreen(e.Graphics, pageControl, zoomFactor);
			}
		}

		/// <summary>
		/// The possible_ flags come from the last hover in mouseMoved, before any button press;
		/// mouseDowned promotes them to dragging or resizing, and mouseUpped clears all four.
		/// </summary>
		bool possible_dragging =  false;
		bool possible_resizing =  false;
		bool dragging =  false;
		bool resizing =  false;
		/// <summary>
		/// Hover area code: 0 outside any canvas, 9 means move, 1 to 8 are resize handles mapped to
		/// edges in mouseResized.
		/// </summary>
		int mouse_hovering_area;

		private void pageControl_MouseDown
			(
			object sender, 
			MouseEventArgs e
			)
		{
			if (laserForm == null)
			{
				return;
			}


			// Pixel position becomes millimetres at the current zoom, minus the form's left and
			// top offsets, before the canvas and element hit tests in mouseDowned.
			double x_mm =  LaserFormHelper.screenPixelsToMM(e.X, zoomFactor) - laserForm.OffsetLeftMM;
			double y_mm =  LaserFormHelper.screenPixelsToMM(e.Y, zoomFactor) - laserForm.OffsetTopMM;

			mouseDowned(x_mm, y_mm);
		}

		/// <summary>
		/// Pointer position from the last hover; mouseMoved records it only while not dragging or
		/// resizing, so during a gesture it stays fixed and each delta covers the whole gesture so
		/// far.
		/// </summary>
		double mouse_original_x_mm =  0.0;
		double mouse_original_y_mm =  0.0;

		/// <summary>
		/// Snapshot of the hovered item's geometry taken together with the pointer position; drag
		/// and resize set new geometry from this snapshot plus the total delta on each move, not by
		/// adding small steps.
		/// </summary>
		double moused_item_top =  0.0;
		double moused_item_left =  0.0;
		double moused_item_width =  0.0;
		double moused_item_height =  0.0;

		private void pageControl_MouseMove
			(
			object sender, 
			MouseEventArgs e
			)
		{
			if (laserForm == null)
			{
				return;
			}

			double x_mm =  LaserFormHelper.screenPixelsToMM(e.X, zoomFactor) - laserForm.OffsetLeftMM;
			double y_mm =  LaserFormHelper.screenPixelsToMM(e.Y, zoomFactor) - laserForm.OffsetTopMM;

			mouseMoved(x_mm, y_mm);
		}

		private void pageControl_MouseUp
			(
			object sender, 
			MouseEventArgs e
			)
		{
			if (laserForm == null)
			{
				return;
			}

			double x_mm =  LaserFormHelper.screenPixelsToMM(e.X, zoomFactor) - laserForm.OffsetLeftMM;
			double y_mm =  LaserFormHelper.screenPixelsToMM(e.Y, zoomFactor) - laserForm.OffsetTopMM;

			mouseUpped(x_mm, y_mm);
		}


		private void pageControl_MouseLeave
			(
			object sender, 
			EventArgs e
			)
		{
			// mouseMoved sets the form cursor to a move or resize cursor, so it is reset when the
			// pointer leaves the page.
			this.Cursor = Cursors.Default;
		}

		private void pageControl_KeyDowned
			(
			object sender, 
			KeyEventArgs e
			)
		{
			// Every key is marked handled after pageKeyPressed, including keys that method
			// ignores.
			pageKeyPressed(e);
			e.Handled =  true;
		}

		private void pageControl_MouseWheel
			(
			object sender, 
			MouseEventArgs e
			)
		{
			// Ctrl plus wheel zooms by one 0.1 step per event whatever the size of Delta; the
			// wheel without Ctrl does nothing here.
			if ((Control.ModifierKeys & Keys.Control) != 0)
			{
				if (e.Delta > 0)
				{
					setZoomFactor(zoomFactor + 0.1);
				}
				else if (e.Delta < 0)
				{
          setZoomFactor(zoomFactor - 0.1);
				}
			}
		}

		protected override void OnKeyDown
			(
			KeyEventArgs e
			)
		{
			if (e.KeyData == Keys.Enter || e.KeyData == Keys.Escape)
			{
				// Enter and Escape return focus to the page control, so arrow, Tab and Delete keys
				// reach pageKeyPressed again after editing in a panel.
				pageControl.Focus();
				pageControl.Select();
				e.Handled =  true;
				return;
			}

			if (e.KeyData == (Keys.F4 | Keys.Alt) || e.KeyData == (Keys.W | Keys.Control))
			{
				this.Close();
				return;
			}

			if (e.KeyData == (Keys.F11 | Keys.Control| Keys.Shift))
			{
				// Ctrl+Shift+F11 passes this window to ScreenGrabber.TakeSnapshotOf and consumes
				// the key.
				ScreenGrabber.TakeSnapshotOf(this);
				e.Handled =  true;
				return;
			}

			base.OnKeyDown (e);
		}
		
		/// <summary>
		/// Multiplier from millimetres to screen pixels used in every conversion here; 1.0
		/// corresponds to 100 in numZoom.
		/// </summary>
		double zoomFactor =  1.0;

		/// <summary>
		/// Sizes the page control to the page in pixels at the current zoom, swapping width and
		/// height for landscape; for a page stored as 210 by 297 mm in landscape, the control width
		/// comes from 297 mm.
		/// </summary>
		private void refresh
			(
			)
		{
			if (laserForm == null)
			{
				return;
			}

			double pageWidth_mm =  laserForm.PageWidthMM;
			double pageHeight_mm =  laserForm.PageHeightMM;

			double pageWidth_screen =  LaserFormHelper.mmToScreenPixels(pageWidth_mm, zoomFactor);
			double pageHeight_screen =  LaserFormHelper.mmToScreenPixels(pageHeight_mm, zoomFactor);

			if (laserForm.Landscape)
			{
				double d =  pageWidth_screen;
				pageWidth_screen =  pageHeight_screen;
				pageHeight_screen =  d;
			}

			pageControl.Width =  (int)pageWidth_screen;
			pageControl.Height =  (int)pageHeight_screen;

			int w =  pnlBackground.Width - pnlBackground.AutoScrollMargin.Width * 2 - SystemInformation.VerticalScrollBarWidth - SystemInformation.Border3DSize.Width * 4;
			int h =  pnlBackground.Height - pnlBackground.AutoScrollMargin.Height * 2 - SystemInformation.HorizontalScrollBarHeight - SystemInformation.Border3DSize.Height * 4;

			pageControl.Invalidate();
		}

		/// <summary>
		/// Each select call clears the other collection, so at most one of these two is non-empty;
		/// commands test elements first and fall back to canvases, and Runtime_Selected on each
		/// item mirrors membership.
		/// </summary>
		LaserFormCanvasCollection selectedCanvases =  new LaserFormCanvasCollection();
		LaserFormElementCollection selectedElements =  new LaserFormElementCollection();
		Hashtable fieldsCollectionsCache =  new Hashtable();

		/// <summary>
		/// Without additive (Ctrl not held) the old canvas selection is cleared first; element
		/// selection is always cleared.
		/// </summary>
		private void selectCanvas
			(
			LaserFormCanvas canvas, 
			bool additive
			)
		{
			deselectAll(!additive, true);

			// An already selected canvas is removed only when others stay selected, so a lone
			// selected canvas cannot be toggled off by a Ctrl-click.
			if (selectedCanvases.Contains(canvas))
			{
				if (selectedCanvases.Count > 1)
				{
					selectedCanvases.Remove(canvas);
					canvas.Runtime_Selected =  false;
				}
			}
			else
			{
				selectedCanvases.Add(canvas);
				selectedCanvases.SetRuntimeSelected(true);
			}

			foreach (LaserFormCanvas c in selectedCanvases)
			{
				// Keeps every selected canvas at non-negative position and at least 1 mm in size,
				// for example a width of 0.4 becomes 1.0.
				c.LeftMM =  Math.Max(c.LeftMM , 0.0);
				c.TopMM =  Math.Max(c.TopMM , 0.0);
				c.WidthMM =  Math.Max(c.WidthMM , 1.0);
				c.HeightMM =  Math.Max(c.HeightMM , 1.0);
			}

			usrCanvasProperties.Bind(selectedCanvases);
			usrCanvasProperties.Show();
			pageControl.Invalidate();
		}

		/// <summary>
		/// Without additive the old element selection is cleared first; canvas selection is always
		/// cleared.
		/// </summary>
		private void selectElement
			(
			LaserFormElement element, 
			bool additive
			)
		{
			deselectAll(true, !additive);

			if (selectedElements.Contains(element))
			{
				if (selectedElements.Count > 1)
				{
					selectedElements.Remove(element);
					element.Runtime_Selected =  false;
				}
			}
			else
			{
				selectedElements.Add(element);
				selectedElements.SetRuntimeSelected(true);
			}

			// Every selected element is kept inside the width and height of this element's canvas,
			// including elements selected earlier.
			LaserFormCanvas canvas =  getCanvasOfElement(element);

			foreach (LaserFormElement e in selectedElements)
			{
				// Shifts an element that runs past the canvas's right edge back inside, for
				// example canvas width 100, left 80 and width 30 give left 70; an element wider
				// than the canvas ends up at 0 after the clamps below.
				if (e.LeftMM + e.WidthMM > canvas.WidthMM)
				{
					e.LeftMM =  canvas.WidthMM - e.WidthMM;
				}

				if (e.TopMM + e.HeightMM > canvas.HeightMM)
				{
					e.TopMM =  canvas.HeightMM - e.HeightMM;
				}

				e.LeftMM =  Math.Max(e.LeftMM , 0.0);
				e.TopMM =  Math.Max(e.TopMM , 0.0);
				e.WidthMM =  Math.Max(e.WidthMM , 1.0);
				e.HeightMM =  Math.Max(e.HeightMM , 1.0);
			}

			usrElementProperties.Bind(selectedElements);
			usrElementProperties.Show();
			pageControl.Invalidate();
		}

		/// <summary>
		/// Clears both selections and shows the form panel; deselectAll hides the form panel, so
		/// Show must come after it.
		/// </summary>
		private void selectForm
			(
			)
		{
			deselectAll(true, true);
			usrFormProperties.Show();
			pageControl.Invalidate();
		}

		/// <summary>
		/// Each flag clears that selection, unbinding its panel and resetting item flags, and hides
		/// the panel even when nothing was selected; the form panel is always hidden so the caller
		/// can show whichever panel it wants.
		/// </summary>
		private void deselectAll
			(
			bool canvases, 
			bool elements
			)
		{
			if (canvases)
			{
				if (selectedCanvases.Count > 0)
				{
					usrCanvasProperties.Unbind();
					selectedCanvases.SetRuntimeSelected(false);
					selectedCanvases.Clear();
				}

				usrCanvasProperties.Hide();
				pageControl.Invalidate();
			}

			if (elements)
			{
				if (selectedElements.Count > 0)
				{
					usrElementProperties.Unbind();
					selectedElements.SetRuntimeSelected(false);
					selectedElements.Clear();
				}

				usrElementProperties.Hide();
				pageControl.Invalidate();
			}

			usrFormProperties.Hide();
		}
	
		private void mouseDowned
			(
			double x_mm, 
			double y_mm
			)
		{
			// Canvas hit test with a tolerance argument of 1.0, then an element hit test inside
			// the found canvas; a miss on both selects the form.
			LaserFormCanvas canvas =  laserForm.Canvases.FindByLocation(x_mm, y_mm, 1.0);

			QuarofenLog.Debug("mouseDowned, canvas " + (canvas == null ? "not " : "") + "found", null);

			if (canvas == null)
			{
				selectForm();
			}
			else
			{
				// Holding Ctrl makes the click add to or toggle within the selection instead of
				// replacing it.
				bool multiSelectPressed =  (Control.ModifierKeys & Keys.Control) != 0;

				LaserFormElement element =  canvas.GetElementByLocation(x_mm, y_mm);

				if (element == null)
				{
					selectCanvas(canvas, multiSelectPressed);
				}
				else
				{
					selectElement(element, multiSelectPressed);
				}
			}

			// Dragging or resizing starts from the hover state of the last mouse move, after the
			// click has updated the selection.
			if (possible_dragging)
			{
				dragging =  true;
				return;
			}

			if (possible_resizing)
			{
				resizing =  true;
				return;
			}
		}

		private void mouseMoved
			(
			double x_mm, 
			double y_mm
			)
		{
			// A move to the exact recorded hover position returns at once, without hit testing or
			// applying a drag or resize.
			if (mouse_original_x_mm == x_mm && mouse_original_y_mm == y_mm)
			{
				QuarofenLog.Debug("Aha!", null);
				return;
			}

			// During a gesture no hit testing is done, so the cursor and hover area stay fixed
			// until mouse up, even if the pointer leaves the item.
			if (dragging)
			{
				mouseDragged(x_mm, y_mm);
				return;
			}

			if (resizing)
			{
				mouseResized(x_mm, y_mm);
				return;
			}

			LaserFormCanvas canvas =  laserForm.Canvases.FindByLocation(x_mm, y_mm, 1.0);

			if (canvas == null)
			{
				// Outside every canvas the hover state is reset, so a press there neither drags
				// nor resizes.
				mouse_hovering_area =  0;
				this.Cursor =  Cursors.Default;
				possible_dragging =  false;
				possible_resizing =  false;
				QuarofenLog.Debug("mouseMoved, outside canvas", null);
				return;
			}

			LaserFormElement element =  canvas.GetElementByLocation(x_mm, y_mm);

			if (element == null)
			{
				// Over canvas space with no element, the area code comes from the canvas's own
				// handles, and the canvas geometry is snapshotted for a gesture that may follow.
				mouse_hovering_area =  canvas.GetMouseResizingPosition(x_mm, y_mm, zoomFactor);
				possible_dragging =  mouse_hovering_area == 9;

				possible_resizing =  mouse_hovering_area >= 1 && mouse_hovering_area <= 8;
				Cursor pmc =  LaserFormHelper.getPropertMouseCursor(mouse_hovering_area);
				this.Cursor =  pmc;

				mouse_original_x_mm =  x_mm;
				mouse_original_y_mm =  y_mm;
				moused_item_top =  canvas.TopMM;
				moused_item_left =  canvas.LeftMM;
				moused_item_width =  canvas.WidthMM;
				moused_item_height =  canvas.HeightMM;
				return;
			}

			// Over an element, the area code and snapshot come from the element instead.
			mouse_hovering_area =  canvas.GetElementResizingPosition(element, x_mm, y_mm, zoomFactor);
			possible_dragging =  mouse_hovering_area == 9;
			possible_resizing =  mouse_hovering_area >= 1 && mouse_hovering_area <= 8;
			Cursor pmc2 =  LaserFormHelper.getPropertMouseCursor(mouse_hovering_area);
			this.Cursor =  pmc2;

			mouse_original_x_mm =  x_mm;
			mouse_original_y_mm =  y_mm;
			moused_item_top =  element.TopMM;
			moused_item_left =  element.LeftMM;
			moused_item_width =  element.WidthMM;
			moused_item_height =  element.HeightMM;
		}

		private void mouseUpped
			(
			double x_mm, 
			double y_mm
			)
		{
			QuarofenLog.Debug("mouseUpped", null);
			// Ends any gesture; the next mouseMoved recomputes hover state and a fresh snapshot.
			dragging =  false;
			resizing =  false;
			possible_dragging =  false;
			possible_resizing =  false;
			this.Cursor =  Cursors.Default;
		}

		private void mouseResized
			(
			double x_mm, 
			double y_mm
			)
		{
			// Corner codes combine two edges: 1 top, 2 top-right, 3 right, 4 bottom-right, 5
			// bottom, 6 bottom-left, 7 left, 8 top-left, so area 2 runs both the top and right
			// routines.
			if (mouse_hovering_area == 8 || mouse_hovering_area == 1 || mouse_hovering_area == 2)
			{
				mouseResizedTop(x_mm, y_mm);
			}

			if (mouse_hovering_area == 2 || mouse_hovering_area == 3 || mouse_hovering_area == 4)
			{
				mouseResizedRight(x_mm, y_mm);
			}

			if (mouse_hovering_area == 4 || mouse_hovering_area == 5 || mouse_hovering_area == 6)
			{
				mouseResizedBottom(x_mm, y_mm);
			}

			if (mouse_hovering_area == 6 || mouse_hovering_area == 7 || mouse_hovering_area == 8)
			{
				mouseResizedLeft(x_mm, y_mm);
			}
		}

		private void mouseResizedTop
			(
			double x_mm, 
			double y_mm
			)
		{
			// Dragging the top edge keeps the bottom edge fixed: with top 10 and height 30, moving
			// up by 4 mm gives height 34 and top 10 + 30 - 34 = 6.
			double deltaY =  y_mm - mouse_original_y_mm;

			double height =  moused_item_height - deltaY;

			if (snapToGrid)
			{
				height =  snap(height);
			}

			double top =  moused_item_top + moused_item_height - height;

			// The new geometry goes to the TopMost selected element if any element is selected,
			// else to the TopMost selected canvas.
			if (selectedElements.Count > 0)
			{
				selectedElements.TopMost.TopMM =  top;
				selectedElements.TopMost.HeightMM =  height;
			}
			else if (selectedCanvases.Count > 0)
			{
				selectedCanvases.TopMost.TopMM =  top;
				selectedCanvases.TopMost.HeightMM =  height;
			}

			pageControl.Invalidate();
		}

		private void mouseResizedBottom
			(
			double x_mm, 
			double y_mm
			)
		{
			double deltaY =  y_mm - mouse_original_y_mm;

			// Bottom edge moves freely; only height changes, e.g. height 30 dragged down 6.2 mm is
			// 36.2, or 35 with 5 mm snapping.
			double height =  moused_item_height + deltaY;

			if (snapToGrid)
			{
				height =  snap(height);
			}


			if (selectedElements.Count > 0)
			{
				selectedElements.TopMost.HeightMM =  height;
			}
			else if (selectedCanvases.Count > 0)
			{
				selectedCanvases.TopMost.HeightMM =  height;
			}

			pageControl.Invalidate();
		}

		private void mouseResizedLeft
			(
			double x_mm, 
			double y_mm
			)
		{
			double deltaX =  x_mm - mouse_original_x_mm;

			// Mirror of the top edge on the x axis: the right edge stays put, so left 20 and width
			// 40 dragged left by 5 mm give width 45 and left 15.
			double width =  moused_item_width - deltaX;

			if (snapToGrid)
			{
				width =  snap(width);
			}

			double left =  moused_item_left + moused_item_width - width;

			if (selectedElements.Count > 0)
			{
				selectedElements.TopMost.LeftMM =  left;
				selectedElements.TopMost.WidthMM =  width;
			}
			else if (selectedCanvases.Count > 0)
			{
				selectedCanvases.TopMost.LeftMM =  left;
				selectedCanvases.TopMost.WidthMM =  width;
			}

			pageControl.Invalidate();
		}

		private void mouseResizedRight
			(
			double x_mm, 
			double y_mm
			)
		{
			double deltaX =  x_mm - mouse_original_x_mm;

			// Right edge moves freely; only width changes.
			double width =  moused_item_width + deltaX;

			if (snapToGrid)
			{
				width =  snap(width);
			}

			if (selectedElements.Count > 0)
			{
				selectedElements.TopMost.WidthMM =  width;
			}
			else if (selectedCanvases.Count > 0)
			{
				selectedCanvases.TopMost.WidthMM =  width;
			}

			pageControl.Invalidate();
		}

		private void mouseDragged
			(
			double x_mm, 
			double y_mm
			)
		{
			double deltaX =  x_mm - mouse_original_x_mm;
			double deltaY =  y_mm - mouse_original_y_mm;

			// Both coordinates come from the snapshot plus the total delta, each snapped on its
			// own: left 20 moved by 7.3 mm gives 27.3, which snaps to 25 with 5 mm cells.
			double left =  moused_item_left + deltaX;
			double top =  moused_item_top + deltaY;

			if (snapToGrid)
			{
				left =  snap(left);
				top =  snap(top);
			}

			if (selectedElements.Count > 0)
			{
				selectedElements.TopMost.LeftMM =  left;
				selectedElements.TopMost.TopMM =  top;
			}
			else if (selectedCanvases.Count > 0)
			{
				selectedCanvases.TopMost.LeftMM =  left;
				selectedCanvases.TopMost.TopMM =  top;
			}

			pageControl.Invalidate();
		}

		/// <summary>
		/// Coarser cells at low zoom: below 0.5 gives 50 mm, below 0.8 gives 10 mm, below 1.4 gives
		/// 5 mm, otherwise 1 mm; so zoom 1.0 uses 5 mm and zoom 2.0 uses 1 mm.
		/// </summary>
		private double getGridCellSizeMM
			(
			)
		{
			if (zoomFactor < 0.5)
			{
				return 50.0;
			}

			if (zoomFactor < 0.8)
			{
				return 10.0;
			}

			if (zoomFactor < 1.4)
			{
				return 5.0;
			}

			return 1.0;
		}

		/// <summary>
		/// Rounds to the nearest grid multiple, halves going up: with 5 mm cells, 12.3 becomes 10,
		/// 12.5 becomes 15, and -2.4 becomes 0.
		/// </summary>
		private double snap
			(
			double value_mm
			)
		{
			double snapWidth_mm =  getGridCellSizeMM();

			value_mm =  value_mm / snapWidth_mm;
			value_mm =  value_mm + 0.5;
			value_mm =  Math.Floor(value_mm);
			value_mm =  value_mm * snapWidth_mm;

			return value_mm;
		}

		private void setZoomFactor
			(
			double newFactor
			)
		{
			// Clamps to 10% through 500%, the same range numZoom accepts.
			newFactor =  Math.Max(0.1 , newFactor);
			newFactor =  Math.Min(5.0 , newFactor);

			zoomFactor =  newFactor;

			// If the rounded percentage differs from the box, ValueChanged runs setZoomFactor
			// again with that percentage over 100, so 1.234 ends as 1.23; the inner write stores
			// the same value and raises no further event.
			numZoom.Value =  (decimal)Math.Round(zoomFactor * 100.0, 0);

			// Grid pixel size is recomputed because the cell size in millimetres changes at the
			// zoom thresholds in getGridCellSizeMM.
			pageControl.GridSizePixels =  LaserFormHelper.mmToScreenPixels(getGridCellSizeMM(), zoomFactor);

			refresh();
		}

		private void pageKeyPressed
			(
			KeyEventArgs kea
			)
		{
			// Nudge and resize steps equal the current grid cell, e.g. 5 mm at 100% zoom.
			double kvm =  getGridCellSizeMM();

			// Each test below compares the full KeyData, so a modifier combination matches only
			// its own branch and never the plain key.
			Keys k =  kea.KeyData;

			if (k == Keys.Home)
			{
				move_home();
				return;
			}

			// Move right
			if (k == Keys.Right)
			{
				move_or_size(kvm, 0.0, 0.0, 0.0);
				return;
			}

			// Widen
			if (k == (Keys.Right | Keys.Shift))
			{
				move_or_size(0.0, 0.0, kvm, 0.0);
				return;
			}

			// Move left
			if (k == Keys.Left)
			{
				move_or_size(-kvm, 0.0, 0.0, 0.0);
				return;
			}

			// Narrow
			if (k == (Keys.Left | Keys.Shift))
			{
				move_or_size(0.0, 0.0, -kvm, 0.0);
				return;
			}

			// Move down
			if (k == Keys.Down)
			{
				move_or_size(0.0, kvm, 0.0, 0.0);
				return;
			}

			// Make taller
			if (k == (Keys.Down | Keys.Shift))
			{
				move_or_size(0.0, 0.0, 0.0, kvm);
				return;
			}

			// Move up
			if (k == Keys.Up)
			{
				move_or_size(0.0, -kvm, 0.0, 0.0);
				return;
			}

			// Make shorter
			if (k == (Keys.Up | Keys.Shift))
			{
				move_or_size(0.0, 0.0, 0.0, -kvm);
				return;
			}

			if (k == (Keys.Add | Keys.Control))
			{
				doZoomIn();
				return;
			}

			if (k == (Keys.Subtract | Keys.Control))
			{
				doZoomOut();
				return;
			}

			if (k == Keys.Delete)
			{
				doDelete();
				return;
			}

			// F4 moves focus to whichever property panel is visible; F1 asks that panel to start
			// its content assist.
			if (k == Keys.F4)
			{
				if (usrFormProperties.Visible)
				{
					usrFormProperties.Focus();
					return;
				}

				if (usrCanvasProperties.Visible)
				{
					usrCanvasProperties.Focus();
					return;
				}

				if (usrElementProperties.Visible)
				{
					usrElementProperties.Focus();
					return;
				}
			}

			if (k == Keys.F1)
			{
				if (usrFormProperties.Visible)
				{
					usrFormProperties.PerformAssist();
					return;
				}

				if (usrCanvasProperties.Visible)
				{
					usrCanvasProperties.PerformAssist();
					return;
				}

				if (usrElementProperties.Visible)
				{
					usrElementProperties.PerformAssist();
					return;
				}
			}

			// Tab and Shift+Tab walk canvases and their elements in collection order.
			if (k == Keys.Tab)
			{
				doSelectNextItem(true);
				return;
			}

			if (k == (Keys.Tab | Keys.Shift))
			{
				doSelectNextItem(false);
				return;
			}

			if (k == (Keys.K | Keys.Control))
			{
				doInsertCanvas();
				return;
			}

			if (k == Keys.Insert)
			{
				doInsertElement();
				return;
			}

			// Ctrl+Insert, Shift+Insert and Shift+Delete are the alternate copy, paste and cut
			// keys beside the Ctrl+C, V and X menu shortcuts.
			if (k == (Keys.Control | Keys.Insert))
			{
				doCopy();
				return;
			}

			if (k == (Keys.Shift | Keys.Insert))
			{
				doPaste();
				return;
			}

			if (k == (Keys.Shift | Keys.Delete))
			{
				doCut();
				return;
			}

			if (k == (Keys.B | Keys.Control))
			{
				doToggleBold();
				return;
			}
		}


		/// <summary>
		/// Puts every selected element, or if none every selected canvas, at position 0,0 without
		/// snapping.
		/// </summary>
		private void move_home
			(
			)
		{
			if (selectedElements.Count > 0)
			{
				foreach (LaserFormElement e in selectedElements)
				{
					e.LeftMM =  0.0;
					e.TopMM =  0.0;
				}
			}
			else if (selectedCanvases.Count > 0)
			{
				foreach (LaserFormCanvas c in selectedCanvases)
				{
					c.TopMM =  0.0;
					c.LeftMM =  0.0;
				}
			}

			pageControl.Invalidate();
		}

		/// <summary>
		/// Adds the offsets to each selected element, or if none each selected canvas, then snaps
		/// and clamps: left 12 moved by 5 gives 17, which snaps to 15 with 5 mm cells, and a width
		/// reduced below 1 ends at 1.
		/// </summary>
		private void move_or_size
			(
			double x, 
			double y, 
			double w, 
			double h
			)
		{
			if (selectedElements.Count > 0)
			{
				foreach (LaserFormElement e in selectedElements)
				{
					e.LeftMM =  e.LeftMM + x;
					e.TopMM =  e.TopMM + y;
					e.WidthMM =  e.WidthMM + w;
					e.HeightMM =  e.HeightMM + h;

					if (snapToGrid)
					{
						e.LeftMM =  snap(e.LeftMM);
						e.TopMM =  snap(e.TopMM);
						e.WidthMM =  snap(e.WidthMM);
						e.HeightMM =  snap(e.HeightMM);
					}

					e.LeftMM =  Math.Max(e.LeftMM , 0.0);
					e.TopMM =  Math.Max(e.TopMM , 0.0);
					e.WidthMM =  Math.Max(e.WidthMM , 1.0);
					e.HeightMM =  Math.Max(e.HeightMM , 1.0);
				}
			}
			else if (selectedCanvases.Count > 0)
			{
				foreach (LaserFormCanvas c in selectedCanvases)
				{
					c.LeftMM =  c.LeftMM + x;
					c.TopMM =  c.TopMM + y;
					c.WidthMM =  c.WidthMM + w;
					c.HeightMM =  c.HeightMM + h;

					if (snapToGrid)
					{
						c.LeftMM =  snap(c.LeftMM);
						c.TopMM =  snap(c.TopMM);
						c.WidthMM =  snap(c.WidthMM);
						c.HeightMM =  snap(c.HeightMM);
					}

					c.LeftMM =  Math.Max(c.LeftMM , 0.0);
					c.TopMM =  Math.Max(c.TopMM , 0.0);
					c.WidthMM =  Math.Max(c.WidthMM , 1.0);
					c.HeightMM =  Math.Max(c.HeightMM , 1.0);
				}
			}

			pageControl.Invalidate();
		}

		private void pageControl_KeyPress
			(
			object sender, 
			KeyPressEventArgs e
			)
		{
			// Accepts printable ASCII from space to closing brace and the Greek capital and small
			// letter ranges; other characters stay unhandled.
			if ((e.KeyChar >= 32 && e.KeyChar <= 125) || (e.KeyChar >= 945 && e.KeyChar <= 969) || (e.KeyChar >= 913 && e.KeyChar <= 937))
			{
				e.Handled =  pageControlCharacterPressed(e.KeyChar);
			}
		}

		/// <summary>
		/// Gives the typed character to the visible panel and returns whether it used it; with no
		/// panel visible it returns false.
		/// </summary>
		private bool pageControlCharacterPressed
			(
			char keyChar
			)
		{
			if (usrFormProperties.Visible)
			{
				return usrFormProperties.CharacterPressedOnPage(keyChar);
			}

			if (usrCanvasProperties.Visible)
			{
				return usrCanvasProperties.CharacterPressedOnPage(keyChar);
			}

			if (usrElementProperties.Visible)
			{
				return usrElementProperties.CharacterPressedOnPage(keyChar);
			}

			return false;
		}

#region Έλεγχος Εντολών

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem mnuCancel;
		private System.Windows.Forms.MenuItem menuItem19;
		private System.Windows.Forms.MenuItem mnuShowGrid;
		private System.Windows.Forms.MenuItem mnuSnapToGrid;
		private System.Windows.Forms.MenuItem mnuImport;
		private System.Windows.Forms.MenuItem mnuExport;
		private System.Windows.Forms.MenuItem mnuExit;
		private System.Windows.Forms.MenuItem mnuCut;
		private System.Windows.Forms.MenuItem mnuCopy;
		private System.Windows.Forms.MenuItem mnuPaste;
		private System.Windows.Forms.MenuItem mnuDuplicate;
		private System.Windows.Forms.MenuItem mnuPrint;
		private System.Windows.Forms.MenuItem mnuZoomIn;
		private System.Windows.Forms.MenuItem mnuZoomOut;
		private System.Windows.Forms.MenuItem mnuZoomWidth;
		private System.Windows.Forms.MenuItem mnuZoomHeight;
		private System.Windows.Forms.NumericUpDown numZoom;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel pnlTop;
		private System.Windows.Forms.Panel pnlRight;
		private System.Windows.Forms.MenuItem mnuDelete;
		private System.Windows.Forms.MenuItem mnuSendToBack;
		private System.Windows.Forms.MenuItem mnuBringToFront;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem mnuInsertCanvas;
		private System.Windows.Forms.MenuItem mnuInsertElement;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter1;
		
		// Run time
		bool showGrid =  false;
		/// <summary>
		/// Read by drag, resize and keyboard nudges; showGrid only drives the page control's grid
		/// display.
		/// </summary>
		bool snapToGrid =  false;

		private void mnuPrint_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doTestPrint();
		}

		private void mnuImport_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doImport();
		}

		private void mnuExport_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doExport();
		}

		private void mnuDelete_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doDelete();
		}

		private void mnuCut_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doCut();
		}

		private void mnuCopy_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doCopy();
		}

		private void mnuPaste_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doPaste();
		}

		private void mnuDuplicate_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doDuplicate();
		}

		private void mnuZoomIn_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doZoomIn();
		}

		private void mnuZoomOut_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doZoomOut();
		}

		private void mnuZoomWidth_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doZoomWidth();
		}

		private void mnuZoomHeight_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doZoomHeight();
		}

		private void mnuShowGrid_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doToggleGrid();
		}

		private void mnuSnapToGrid_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doToggleSnap();
		}

		private void mnuSendToBack_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doSendToBack();
		}

		private void mnuBringToFront_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doBringToFront();
		}

		private void mnuInsertCanvas_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doInsertCanvas();
		}

		private void mnuInsertElement_Click
			(
			object sender, 
			EventArgs e
			)
		{
			doInsertElement();
		}

		private void mnuCancel_Click
			(
			object sender, 
			EventArgs e
			)
		{
			// Cancel result, so EditForm returns false.
			this.DialogResult =  System.Windows.Forms.DialogResult.Cancel;
			this.Close();
		}

		private void mnuExit_Click
			(
			object sender, 
			EventArgs e
			)
		{
			// OK result is the only way EditForm returns true.
			this.DialogResult =  System.Windows.Forms.DialogResult.OK;
			this.Close();
		}

		private void doTestPrint
			(
			)
		{
			if (laserForm == null)
			{
				return;
			}

			// An empty or cancelled printer choice ends the test print without printing.
			string pname =  PrinterManager.LetUserSelectPrinter(this, string.Empty, "Επιλογή εκτυπωτή");

			if (pname == null || pname.Length == 0)
			{
				return;
			}

			laserForm.Print1(null, null, pname , 0, "Δοκιμαστική εκτύπωση", false, true, 1, 0);
		}

		/// <summary>
		/// Loads a file into the existing laserForm instance instead of replacing the field, so the
		/// form passed to EditForm is the one updated; then rebinds and clears any prior selection.
		/// </summary>
		private void doImport
			(
			)
		{
			if (laserForm == null)
			{
				return;
			}

			OpenFileDialog ofd =  new OpenFileDialog();
			ofd.Filter =  "Φόρμες (*.frm)|*.frm|Ολα τα αρχέια|*.*";

			if (ofd.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}

			// Reads the whole file into one string before parsing it.
			System.IO.StreamReader sr =  new System.IO.StreamReader(ofd.FileName);
			string data =  sr.ReadToEnd();
			sr.Close();

			FastText ft =  new FastText();
			ft.Unserialize(data);

			laserForm.FromFastText(ft);

			usrFormProperties.Bind(laserForm);

			selectForm();
			refresh();
		}

		private void doExport
			(
			)
		{
			if (laserForm == null)
			{
				return;
			}

			// Serialized before the dialog opens; cancelling the dialog discards the text.
			string data =  laserForm.ToFastText().Serialize();

			SaveFileDialog sfd =  new SaveFileDialog();
			sfd.Filter =  "Φόρμες (*.frm)|*.frm|Ολα τα αρχέια|*.*";
			if (sfd.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}

			System.IO.StreamWriter sw =  new System.IO.StreamWriter(sfd.FileName);
			sw.Write(data);
			sw.Close();
		}

		private void doDelete
			(
			)
		{
			if (laserForm == null)
			{
				return;
			}

			// Elements win over canvases; each selected element is removed from the canvas that
			// holds it, and selectForm then empties both selection collections.
			if (selectedElements.Count > 0)
			{
				foreach (LaserFormElement e in selectedElements)
				{
					LaserFormCanvas c =  getCanvasOfElement(e);

					if (c != null)
					{
						c.Elements.Remove(e);
					}
				}

				selectForm();
				return;
			}

			if (selectedCanvases.Count > 0)
			{
				foreach (LaserFormCanvas c in selectedCanvases)
				{
					// A removed canvas takes its Elements collection with it.
					if (laserForm.Canvases.Contains(c))
					{
						laserForm.Canvases.Remove(c);
					}
				}

				selectForm();
				return;
			}
		}

		/// <summary>
		/// Copy must run before delete, because delete clears the selection that copy serializes.
		/// </summary>
		private void doCut
			(
			)
		{
			if (laserForm == null)
			{
				return;
			}

			doCopy();
			doDelete();
		}

		private void doCopy
			(
			)
		{
			if (laserForm == null)
			{
				return;
			}

			// Clipboard text is a type tag followed by the serialized collection, so doPaste can
			// tell elements from canvases.
			if (selectedElements.Count > 0)
			{
				System.Windows.Forms.Clipboard.SetDataObject(
					"LaserFormElements:" + selectedElements.ToFastTextCollection().Serialize());  
				return;
			}

			if (selectedCanvases.Count > 0)
			{
				System.Windows.Forms.Clipboard.SetDataObject(
					"LaserFormCanvases:" + selectedCanvases.ToFastTextCollection().Serialize());  
				return;
			}
		}

		private void doPaste
			(
			)
		{
			if (laserForm == null)
			{
				return;
			}

			IDataObject iData =  Clipboard.GetDataObject();

			if (iData == null)
			{
				return;
			}

			// Determine if text data is available in Unicode,
			// if not no data can be pasted to this application
			if (!iData.GetDataPresent(typeof(string)))
			{
				return;
			}

			// Get the data from the clipboard,
			// stored as Unicode text
			string paste_data =  (string)iData.GetData(typeof(string));
			if (paste_data == null || paste_data.Length == 0)
			{
				return;
			}

			if (paste_data.StartsWith("LaserFormElements:"))
			{
				FastTextCollection ftc =  new FastTextCollection();
				// Both tags, "LaserFormElements:" and "LaserFormCanvases:", are 18 characters
				// long, so Substring(18) strips either.
				ftc.Unserialize(paste_data.Substring(18));

				LaserFormElementCollection clip =  new LaserFormElementCollection();
				clip.FromFastTextCollection(ftc);

				// Pasted elements go to the TopMost selected canvas, else to the canvas of the
				// TopMost selected element; with neither the user is told to select a target
				// canvas first.
				LaserFormCanvas target =  null;

				if (selectedCanvases.Count > 0)
				{
					target =  selectedCanvases.TopMost;
				}
				else if (selectedElements.Count > 0)
				{
					target =  getCanvasOfElement(selectedElements.TopMost);
				}

				if (target == null)
				{
					System.Windows.Forms.MessageBox.Show(this, "Επιλέξτε πρώτα ένα καμβά προορισμού");
				}
				else
				{
					// The target is found from the selection before it is cleared, because
					// clearing empties the collections it is read from.
					deselectAll(true, true);

					foreach (LaserFormElement element in clip)
					{
						// Each pasted item is shifted 5 mm right and down and added to the
						// selection, so the whole paste ends selected.
						element.TopMM += 5.0;
						element.LeftMM += 5.0;

						target.Elements.Add(element);
						selectElement(element, true);
					}
				}
			}
			else if (paste_data.StartsWith("LaserFormCanvases:"))
			{
				FastTextCollection ftc =  new FastTextCollection();
				ftc.Unserialize(paste_data.Substring(18));

				LaserFormCanvasCollection clip =  new LaserFormCanvasCollection();
				clip.FromFastTextCollection(ftc);

				deselectAll(true, true);

				foreach (LaserFormCanvas canvas in clip)
				{
					canvas.TopMM += 5.0;
					canvas.LeftMM += 5.0;

					laserForm.Canvases.Add(canvas);
					selectCanvas(canvas, true);
				}
			}

			pageControl.Invalidate();
		}

		/// <summary>
		/// Duplicating goes through the clipboard, so it replaces the clipboard text and places the
		/// copy 5 mm right and down from the original.
		/// </summary>
		private void doDuplicate
			(
			)
		{
			if (laserForm == null)
			{
				return;
			}

			doCopy();
			doPaste();
		}

		private void doZoomIn
			(
			)
		{	
			// One 10% step; setZoomFactor clamps, so 4.95 goes to 5.0 rather than 5.05.
			setZoomFactor(zoomFactor + 0.1);
		}

		private void doZoomOut
			(
			)
		{	
			// One 10% step down; 0.15 would give 0.05, which setZoomFactor raises to 0.1.
			setZoomFactor(zoomFactor - 0.1);
		}

		private void doZoomWidth
			(
			)
		{	
			if (laserForm == null)
			{
				return;
			}

			// Landscape swaps the stored dimensions, so the on-screen width is the stored height.
			double page_width =  laserForm.Landscape ? laserForm.PageHeightMM : laserForm.PageWidthMM;
			int client_width =  pnlBackground.Width - pnlBackground.AutoScrollMargin.Width * 2 - SystemInformation.VerticalScrollBarWidth - SystemInformation.Border3DSize.Width * 4;

			// The client width excludes both scroll margins, the vertical scrollbar and four 3D
			// borders, matching the page control's placement inside the scrolling panel.
			double newFactor =  LaserFormHelper.getZoomMultiplier(page_width, client_width);

			setZoomFactor(newFactor);
		}

		private void doZoomHeight
			(
			)
		{
			if (laserForm == null)
			{
				return;
			}

			// Same as doZoomWidth on the vertical axis; the extra clamp keeps the result in the
			// setZoomFactor range.
			double page_height =  laserForm.Landscape ? laserForm.PageWidthMM : laserForm.PageHeightMM;
			int client_height =  pnlBackground.Height - pnlBackground.AutoScrollMargin.Height * 2 - SystemInformation.HorizontalScrollBarHeight - SystemInformation.Border3DSize.Height * 4;

			double newFactor =  LaserFormHelper.getZoomMultiplier(page_height, client_height);
			newFactor =  Math.Max(0.1f , newFactor);
			newFactor =  Math.Min(5.0 , newFactor);

			setZoomFactor(newFactor);
		}

		private void doToggleGrid
			(
			)
		{	
			// Flips the flag and mirrors it into the menu check mark and the page control's grid
			// visibility.
			showGrid =  !showGrid;
			mnuShowGrid.Checked =  showGrid;
			pageControl.GridVisible =  showGrid;
		}

		private void doToggleSnap
			(
			)
		{	
			snapToGrid =  !snapToGrid;
			mnuSnapToGrid.Checked =  snapToGrid;
		}

		private void doToggleBold
			(
			)
		{
			if (laserForm == null)
			{
				return;
			}

			if (selectedElements.Count > 0)
			{
				// The TopMost element's state decides for all: if it is bold, every selected
				// element becomes non-bold, so a mixed selection ends uniform.
				bool bold =  selectedElements.TopMost.Bold;

				foreach (LaserFormElement e in selectedElements)
				{
					e.Bold =  !bold;
				}

				pageControl.Invalidate();
				return;
			}
		}

		private void doSendToBack
			(
			)
		{
			if (laserForm == null)
			{
				return;
			}

			if (selectedElements.Count > 0)
			{
				LaserFormCanvas c =  getCanvasOfElement(selectedElements.TopMost);

				foreach (LaserFormElement e in selectedElements)
				{
					// Each selected element is moved to index 0 in turn, so the selection ends up
					// in reverse of its earlier order at the back. Each one is moved within
					// its own canvas.
					c =  getCanvasOfElement(e);
					c.Elements.Remove(e);
					c.Elements.Insert(0, e);
				}
			}
			else if (selectedCanvases.Count > 0)
			{
				// Each canvas is moved to index 0 in turn, like the element case above.
				foreach (LaserFormCanvas c in selectedCanvases)
				{
					laserForm.Canvases.Remove(c);
					laserForm.Canvases.Insert(0, c);
				}
			}

			pageControl.Invalidate();
		}


		private void doBringToFront
			(
			)
		{
			if (laserForm == null)
			{
				return;
			}

			if (selectedElements.Count > 0)
			{
				LaserFormCanvas c =  getCanvasOfElement(selectedElements.TopMost);

				// Each selected element is moved to the end of its own canvas's collection in
				// turn, so the selection ends there in its earlier order.
				foreach (LaserFormElement e in selectedElements)
				{
					c =  getCanvasOfElement(e);
					c.Elements.Remove(e);
					c.Elements.Add(e);
				}
			}
			else if (selectedCanvases.Count > 0)
			{
				foreach 
					(
					LaserFormCanvas c in selectedCanvases)
				{
					laserForm.Canvases.Remove(c);
					laserForm.Canvases.Add(c);
				}
			}

			pageControl.Invalidate();
		}

		private void doInsertCanvas
			(
			)
		{
			if (laserForm == null)
			{
				return;
			}

			LaserFormCanvas c =  new LaserFormCanvas();

			double pw =  laserForm.PageWidthMM;
			double ph =  laserForm.PageHeightMM;

			// Landscape swaps width and height, so the size below uses the on-screen width.
			if (laserForm.Landscape)
			{
				double d =  pw;
				pw =  ph;
				ph =  d;
			}

			// New canvases are square at one eighth of the page width, 26.25 mm for a 210 mm
			// width, and staggered 3 mm per existing canvas, so the third one starts at 6,6.
			c.HeightMM =  pw * 0.125;
			c.WidthMM =  pw * 0.125;
			c.TopMM =  3 * laserForm.Canvases.Count;
			c.LeftMM =  3 * laserForm.Canvases.Count;

			laserForm.Canvases.Add(c);

			selectCanvas(c, false);

			pageControl.Invalidate();
		}


		private void doInsertElement
			(
			)
		{
			if (laserForm == null)
			{
				return;
			}

			// Target canvas order: TopMost selected canvas, then the canvas of the TopMost
			// selected element, then the last canvas in the form; a form with no canvases shows a
			// message and adds nothing.
			LaserFormCanvas c =  null;

			if (selectedCanvases.Count > 0)
			{
				c =  selectedCanvases.TopMost;
			}
			else if (selectedElements.Count > 0)
			{
				c =  getCanvasOfElement(selectedElements.TopMost);
			}
			else if (laserForm.Canvases.Count > 0)
			{
				c =  laserForm.Canvases[laserForm.Canvases.Count - 1];
			}
			else
			{
				System.Windows.Forms.MessageBox.Show(this, "Πρέπει να εισάγετε πρώτα ένα καμβά");
				return;
			}

			LaserFormElement e =  new LaserFormElement();
			e.WidthMM =  50.0;
			e.HeightMM =  20.0;
			e.TopMM =  5.0;
			e.LeftMM =  5.0;

			// AutoScrollPosition.X is zero or negative when scrolled, so this is the margin plus
			// the scrolled distance; with a 10-pixel margin scrolled 200 pixels, 210 pixels become
			// millimetres at the current zoom.
			e.LeftMM =  LaserFormHelper.screenPixelsToMM(this.pnlBackground.AutoScrollMargin.Width - this.pnlBackground.AutoScrollPosition.X, zoomFactor);

			c.Elements.Add(e);

			selectElement(e, false);
			pageControl.Invalidate();
		}

		/// <summary>
		/// Moves the selection one step through the canvas, then element order, wrapping at the
		/// ends of each collection.
		/// </summary>
		private void doSelectNextItem
			(
			bool forwards
			)
		{
			if (laserForm == null)
			{
				return;
			}

			// With nothing selected, Tab picks the first canvas and Shift+Tab the last.
			if (selectedCanvases.Count == 0 && selectedElements.Count == 0)
			{
				if (laserForm.Canvases.Count > 0)
				{
					int i =  forwards ? 0 : laserForm.Canvases.Count - 1;
					selectCanvas(laserForm.Canvases[i], false);
				}
				return;
			}
				
			if (selectedElements.Count > 0)
			{
				LaserFormCanvas c =  getCanvasOfElement(selectedElements.TopMost);

				// From the last element in the direction of travel, going backwards selects the
				// element's canvas and going forwards selects the next canvas.
				if (isLastElement(c, selectedElements.TopMost, forwards))
				{
					if (!forwards)
					{
						selectCanvas(c, false);
						return;
					}
					selectCanvas(getNextCanvas(c, forwards), false);
				}
				else
				{
					selectElement(getNextElement(c, selectedElements.TopMost, forwards), false);
				}
				return;
			}

			if (selectedCanvases.Count > 0)
			{
				// From a canvas, Tab enters its first element and Shift+Tab its last; a canvas
				// with no elements passes on to the neighbouring canvas.
				if (selectedCanvases.TopMost.Elements.Count > 0)
				{
					int i =  forwards ? 0 : selectedCanvases.TopMost.Elements.Count - 1;
					selectElement(selectedCanvases.TopMost.Elements[i], false);
				}
				else
				{
					selectCanvas(getNextCanvas(selectedCanvases.TopMost, forwards), false);
				}
				return;
			}

		}

		/// <summary>
		/// Linear search for the canvas whose Elements holds the element; returns null when no form
		/// is bound or no canvas holds it.
		/// </summary>
		private LaserFormCanvas getCanvasOfElement
			(
			LaserFormElement e
			)
		{
			if (laserForm == null) return null;

			foreach (LaserFormCanvas c in laserForm.Canvases)
			{
				if (c.Elements.Contains(e))
				{
					return c;
				}
			}

			return null;
		}

		/// <summary>
		/// Forwards checks for index 0, backwards for the last index; an empty canvas gives false.
		/// </summary>
		private bool isFirstElement
			(
			LaserFormCanvas c,
			LaserFormElement e,
			bool forwards
			)
		{
			if (c.Elements.Count == 0)
			{
				return false;
			}

			if (forwards)
			{
				return c.Elements[0] == e;
			}

			return c.Elements[c.Elements.Count - 1] == e;
		}

		/// <summary>
		/// The last element in one direction is the first in the opposite one, so forwards this
		/// checks the final index.
		/// </summary>
		private bool isLastElement
			(
			LaserFormCanvas c,
			LaserFormElement e,
			bool forwards
			)
		{
			return isFirstElement(c, e, !forwards);
		}

		/// <summary>
		/// Steps one index and wraps: with three canvases, forwards from index 2 returns index 0
		/// and backwards from 0 returns index 2.
		/// </summary>
		private LaserFormCanvas getNextCanvas
			(
			LaserFormCanvas c,
			bool forwards
			)
		{
			if (laserForm == null || laserForm.Canvases.Count == 0)
			{
				return null;
			}

			int i =  laserForm.Canvases.IndexOf(c);

			if (forwards)
			{
				i++;

				if (i > laserForm.Canvases.Count - 1)
				{
					i  = 0;
				}
			}
			else
			{
				i--;

				if (i < 0)
				{
					i = laserForm.Canvases.Count - 1;
				}
			}

			return laserForm.Canvases[i];
		}

		/// <summary>
		/// Same wrapping step over the canvas's elements; returns null for an empty canvas.
		/// </summary>
		private LaserFormElement getNextElement
			(
			LaserFormCanvas c,
			LaserFormElement e,
			bool forwards
			)
		{
			if (c.Elements.Count == 0)
			{
				return null;
			}

			int i =  c.Elements.IndexOf(e);

			if (forwards)
			{
				i++;

				if (i > c.Elements.Count - 1)
				{
					i  = 0;
				}
			}
			else
			{
				i--;

				if (i < 0)
				{
					i = c.Elements.Count - 1;
				}
			}

			return c.Elements[i];
		}


#endregion

#region Ponder mode: prompt for field names / field captions

		/// <summary>
		/// Raised on behalf of the property panels; each handler gets the content string by
		/// reference and returns whether it changed it.
		/// </summary>
		public event FormContentAssistEventHandler FormContentAssist;
		public event CanvasContentAssistEventHandler CanvasContentAssist;
		public event ElementContentAssistEventHandler ElementContentAssist;

		private bool usrFormProperties_ContentAssist
			(
			ref string content
			)
		{
			if (laserForm == null)
			{
				return false;
			}

			// With no subscriber the request is declined and the content stays unchanged.
			if (FormContentAssist == null)
			{
				return false;
			}

			return FormContentAssist(this, ref content);
		}

		private bool usrCanvasProperties_ContentAssist
			(
			ref string content
			)
		{
			// Needs a bound form and a selected canvas; the form's Content is passed along as
			// context.
			if (laserForm == null || selectedCanvases.Count == 0)
			{
				return false;
			}

			if (CanvasContentAssist == null)
			{
				return false;
			}

			string formContent =  laserForm.Content;

			return CanvasContentAssist(this, ref content, formContent);
		}

		private bool usrElementProperties_ContentAssist
			(
			ref string content
			)
		{
			if (laserForm == null || selectedElements.Count == 0)
			{
				return false;
			}

			if (ElementContentAssist == null)
			{
				return false;
			}

			string formContent =  laserForm.Content;
			// Context is the form's content and the content of the canvas that holds the TopMost
			// selected element.
			string canvasContent =  getCanvasOfElement(selectedElements.TopMost).Content;

			return ElementContentAssist(this, ref content, formContent, canvasContent);
		}

		static LaserForm laserFormUnderEdit =  null;

		/// <summary>
		/// Static so the static assist handlers can read them; each EditForm call overwrites them,
		/// so they always describe the most recent editor opened.
		/// </summary>
		static string[] mainAreaKeywords =  null;
		static string[] mainAreaCaptions =  null;
		static string[] linesAreaKeywords =  null;
		static string[] linesAreaCaptions =  null;

		/// <summary>
		/// Keyword and caption arrays must be set before ShowDialog, because the assist handlers
		/// read the static copies.
		/// </summary>
		public static bool EditForm
			(
			Form ownerForm,
			LaserForm laserForm,
			string[] mainAreaKeywords,
			string[] mainAreaCaptions,
			string[] linesAreaKeywords,
			string[] linesAreaCaptions
			)
		{
			LaserFormEditor ed =  new LaserFormEditor();
			ed.FormContentAssist +=  new FormContentAssistEventHandler(ed_FormContentAssist);
			ed.CanvasContentAssist +=  new CanvasContentAssistEventHandler(ed_CanvasContentAssist);
			ed.ElementContentAssist +=  new ElementContentAssistEventHandler(ed_ElementContentAssist);
			LaserFormEditor.laserFormUnderEdit =  laserForm;
			LaserFormEditor.mainAreaKeywords =  mainAreaKeywords;
			LaserFormEditor.mainAreaCaptions =  mainAreaCaptions;
			LaserFormEditor.linesAreaKeywords =  linesAreaKeywords;
			LaserFormEditor.linesAreaCaptions =  linesAreaCaptions;
			// Assigning through the property binds the form panel and sizes the page before the
			// dialog is shown.
			ed.LaserForm =  laserForm;
			return ed.ShowDialog(ownerForm) == DialogResult.OK;
		}

		static bool ed_FormContentAssist
			(
			Form ownerForm,
			ref string content
			)
		{
			// Always accepts and leaves the content unchanged.
			return true;
		}

		static bool ed_CanvasContentAssist
			(
			Form ownerForm,
			ref string content,
			string formContent
			)
		{
			// Without lines-area keywords there is nothing to choose, so the canvas content stays
			// as it is.
			if (linesAreaKeywords == null || linesAreaKeywords.Length == 0)
			{
				return false;
			}

			int i =  Quest.SelectOne(new string[] { "Κύριος πίνακας", "Γραμμές παραστατικού"}, "Επιλογή", 0, ownerForm);
			if (i == -1)
			{
				return false;
			}

			// The first choice stores an empty string and the second a fixed word;
			// ed_elementAssistField treats empty canvas content as the main area and anything else
			// as the lines area.
			content =  (i == 0) ? string.Empty : "Γραμμές";
			return true;
		}

		static bool ed_ElementContentAssist
			(
			Form ownerForm,
			ref string content,
			string formContent,
			string canvasContent
			)
		{
			string[] types =  new string[] { "Πεδίο", "Κείμενο", "Μακροεντολή", "Εικόνα" };

			// The starting type comes from the content's first character: @ means field, # macro,
			// [ image, anything else text, so "#page" preselects the macro entry.
			int ct =  1;

			if (content.StartsWith("@"))
			{
				ct =  0;
			}

			if (content.StartsWith("#"))
			{
				ct =  2;
			}

			if (content.StartsWith("["))
			{
				ct =  3;
			}

			// The type prompt repeats until one of the per-type dialogs succeeds; cancelling the
			// type prompt itself, which returns -1, ends with false.
			while (true)
			{
				ct =  Quest.SelectOne(types, "Επιλογή περιεχομένου", ct, ownerForm);

				if (ct == -1)
				{
					return false;
				}

				if (ct == 0 && ed_elementAssistField(ownerForm, formContent, canvasContent, ref content))
				{
					return true;
				}

				if (ct == 1 && ed_elementAssistText(ownerForm, formContent, canvasContent, ref content))
				{
					return true;
				}

				if (ct == 2 && ed_elementAssistMacro(ownerForm, formContent, canvasContent, ref content))
				{
					return true;
				}

				if (ct == 3 && ed_elementAssistImage(ownerForm, formContent, canvasContent, ref content))
				{
					return true;
				}
			}
		}

		static bool ed_elementAssistText
			(
			Form ownerForm,
			string formContent,
			string canvasContent,
			ref string content
			)
		{
			// Edits a copy so that a cancelled input box leaves the content untouched.
			string c =  content;

			if (!Quest.InputBox("Ελεύθερο κείμενο", ref c, 40, ownerForm, false))
			{
				return false;
			}

			content =  c;
			return true;
		}

		static bool ed_elementAssistMacro
			(
			Form ownerForm,
			string formContent,
			string canvasContent,
			ref string content
			)
		{
			// Captions and keywords are parallel arrays of 13 entries each; the index chosen among
			// captions selects the keyword stored.
			string[] macro_captions =  new string[]
				{
					"Αριθμός σελίδας",
					"Πλήθος σελίδων",
					"Πρωτότυπο/Αντίγραφο",
					"Εταιρία - Επωνυμία",
					"Εταιρία - Διεύθυνση",
					"Εταιρία - Περιοχή",
					"Εταιρία - Τ.Κ.-Πόλη",
					"Εταιρία - Τηλ-ΑΦΜ",
					"Εταιρία - Διακριτικός τίτλος",
					"Εταιρία - Επάγγελμα",
					"Εταιρία - Τηλ.Fax.Email",
					"A/A εγγραφής (γραμμές)",
					"A/A αντιγράφου (γραμμές)",
				};

			string[] macro_keywords =  new string[]
				{
					"#page",
					"#pages",
					"#original",
					"#comp.name",
					"#comp.address",
					"#comp.area",
					"#comp.zip_city",
					"#comp.afm",
					"#comp.title",
					"#comp.job",
					"#comp.tel_fax_email",
					"#recNo",
					"#copyNo",
				};

			// Content not in the list gives -1 from IndexOf, which is passed as the preselected
			// index.
			int mi =  System.Array.IndexOf(macro_keywords, content);
			mi =  Quest.SelectOne(macro_captions, "Επιλογή μακροεντολής", mi, ownerForm);
			if (mi == -1)
			{
				return false;
			}

			content =  macro_keywords[mi];
			return true;
		}

		static bool ed_elementAssistField
			(
			Form ownerForm,
			string formContent,
			string canvasContent,
			ref string content
			)
		{
			string[] kw;
			string[] cp;

			// Empty canvas content selects the main-area tables, anything else the lines-area
			// tables; each caption array must run parallel to its keyword array.
			if (canvasContent.Length == 0)
			{
				kw =  mainAreaKeywords;
				cp =  mainAreaCaptions;
			}
			else
			{
				kw =  linesAreaKeywords;
				cp =  linesAreaCaptions;
			}

			// The @ prefix is stripped for the lookup and added back on the stored result, so
			// "@name" and "name" preselect the same entry.
			if (content.StartsWith("@"))
			{
				content =  content.Substring(1);
			}

			int fi =  Array.IndexOf(kw, content);

			fi =  Quest.SelectOne(cp, "Επιλογή πεδίου", fi, ownerForm);

			if (fi == -1)
			{
				return false;
			}

			content =  "@" + kw[fi];
			return true;
		}


		static bool ed_elementAssistImage
			(
			Form ownerForm,
			string formContent,
			string canvasContent,
			ref string content
			)
		{
			OpenFileDialog ofd =  new OpenFileDialog();
			ofd.Filter =  "Image files|*.jpg;*.gif;*.png;*.bmp|All Files|*.*";

			if (ofd.ShowDialog(ownerForm) != DialogResult.OK)
			{
				return false;
			}

			// Reads the whole image file into memory; the stored content is a [ followed by the
			// hex form of the bytes, the prefix ed_ElementContentAssist checks for images.
			System.IO.FileStream fs =  System.IO.File.OpenRead(ofd.FileName);
			long len =  fs.Length;
			byte[] data =  new byte[len];
			fs.Read(data, 0, (int)len);
			fs.Close();

			content =  "[" + Cv.BytesToHexString(data); 
			return true;
		}

#endregion

		protected override void OnKeyPress
			(
			KeyPressEventArgs e
			)
		{
			base.OnKeyPress (e);

			// Character 27 is Escape; the user must confirm before the dialog closes with Cancel,
			// and declining leaves the editor open.
			if (e.KeyChar == 27)
			{
				if (System.Windows.Forms.MessageBox.Show(this, "Ακύρωση - Είστε σίγουρος;", this.Text, MessageBoxButtons.OKCancel) != DialogResult.OK)
				{
					return;
				}
				e.Handled =  true;
				this.DialogResult =  DialogResult.Cancel;
				this.Close();
			}
		}

	}
}
