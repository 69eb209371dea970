/*
 * A Windows Forms base form that lays out controls on a grid of character rows and columns, and
 * turns keys and menu buttons into commit, escape and help actions. Control creation goes through
 * a container. A model object is bound through a reflection binder, whose AfterBind event passes
 * the same object to every IBindingControl in the control tree and then focuses the first editable
 * text box or grid. Commit and escape each run a before, do, after sequence that subclasses can
 * override, and the before step can cancel it. If no handler is subscribed, the form closes with
 * OK or Cancel when the matching Close flag is set. Each control added to the form, and its
 * children, is hooked for exit requests so that keys moving out of a control move focus or commit.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio.DataBinding;

namespace EvriRio
{
	/// <summary>
	/// Implements IBindingControl, so the form can be bound like any child; Bind and Unbind forward
	/// to the binder, whose events then pass the call on to the children.
	/// </summary>
	public class QuarofenForm : Form, IBindingControl
	{
		private QuarofenControlContainer container;
		/// <summary>
		/// The constructor replaces this instance before subscribing AfterBind and AfterUnbind, so
		/// those handlers sit on the second instance.
		/// </summary>
		private ReflectionBinder binder = new ReflectionBinder();
		
		private Panel menuPanel;
		private QuarofenButton commitButton;
		private QuarofenButton escapeButton;
		/// <summary>
		/// When true, onBeforeEscape asks the user to confirm, and a refusal drops the escape
		/// entirely.
		/// </summary>
		public bool ValidateEscape;
		
		/// <summary>
		/// When true, leaving the last control with the default exit wraps focus to the first
		/// control instead of committing, so commit needs F10, Ctrl+S or a commit menu button.
		/// </summary>
		public bool RequireF10Commit;
		
		private QuarofenButton popupMenuButton;
		
		private StatusBar statusBar;
		
		/// <summary>
		/// When true, each control added directly to the form widens or heightens the client area
		/// to fit it plus the margin; this path never shrinks the form.
		/// </summary>
		public bool AutoGrow;
		
		/// <summary>
		/// Grid size in character cells, recomputed by growPreservingAnchors from the client size
		/// it sets.
		/// </summary>
		private int rows = 1;
		private int cols = 1;
		
		/// <summary>
		/// Both flags are read only when no Escape or Commit handler is subscribed; a subscriber
		/// replaces the default close.
		/// </summary>
		public bool CloseOnEscape = true;
		public bool CloseOnCommit = true;
		
		public bool HelpOnF1 = true;
		
		public QuarofenForm()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer, false);
			container = new QuarofenControlContainer(this);
			
			InitializeComponent();
			
			BackColor = QuarofenControls.BgColor;
		
			// Default grid of 25 rows by 100 columns; this replaces the ClientSize set in
			// InitializeComponent and also sets rows and cols.
			SetSize(25, 100);
		
			FormBorderStyle = FormBorderStyle.FixedSingle;
			
			binder = new ReflectionBinder();
			binder.AfterBind += new EventHandler(binder_AfterBind);
			binder.AfterUnbind += new EventHandler(binder_AfterUnbind);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuarofenForm));
			this.SuspendLayout();
			// 
			// QuarofenForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(462, 255);
			this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(161)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "QuarofenForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);

		}
		
		public void Bind(object obj) {
			binder.Bind(obj);
		}
		
		public void Unbind() {
			binder.Unbind();
		}
		
		public object BoundModel { get { return binder.DataSource; } }
		
		/// <summary>
		/// Children are bound first, so the focus search runs after every binding control has
		/// received the new data source.
		/// </summary>
		void binder_AfterBind(object sender, EventArgs e) {
			bindControlsRecursively(this, binder.DataSource);
			focusFirstControlRecursively(this);
		}
		void binder_AfterUnbind(object sender, EventArgs e) {
			unbindControlsRecursively(this);
		}
		
		/// <summary>
		/// Depth-first over Controls collection order, not tab order. A candidate must be a
		/// non-read-only, enabled, focusable QuarofenTextBox or QuarofenGrid. A match is tested
		/// before its own children are visited, and the first true result stops the whole search.
		/// </summary>
		bool focusFirstControlRecursively(Control root) {
			foreach(Control ctrl in root.Controls) {
				if (ctrl is QuarofenTextBox && !((QuarofenTextBox)ctrl).ReadOnly && ctrl.Enabled && ctrl.CanFocus ||
					 ctrl is QuarofenGrid && !((QuarofenGrid)ctrl).ReadOnly && ctrl.Enabled && ctrl.CanFocus) {
					ctrl.Focus();
					return true;
				}
				if (focusFirstControlRecursively(ctrl)) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// A control that implements IBindingControl still has its children visited, so every
		/// nested binding control receives the same data source.
		/// </summary>
		void bindControlsRecursively(Control root, object dataSource) {
			foreach(Control ctrl in root.Controls) {
				if (ctrl is IBindingControl) {
					((IBindingControl)ctrl).Bind(dataSource);
				}
				
				bindControlsRecursively(ctrl, dataSource);
			}
		}
		
		void unbindControlsRecursively(Control root) {
			foreach(Control ctrl in root.Controls) {
				if (ctrl is IBindingControl) {
					((IBindingControl)ctrl).Unbind();
				}
				
				unbindControlsRecursively(ctrl);
			}
		}
		
		public void SetSize(int rows, int cols) {
			growToSize(rows, cols);
		}
		
		public int Rows { get { return rows; } }
		public int Cols { get { return cols; } }
		
		/// <summary>
		/// Button width starts at the longest option text and gets padding of 8, 6, 4 or 2 when the
		/// total still fits under Cols, tried widest first. For example, 3 options of at most 6
		/// characters with Cols 100 give 3*(6+16)=66&lt;100, so the width becomes 14.
		/// </summary>
		public void ShowMenu(string[] options, int preselected = -1, int commitButton = -1, int escapeButton = -1) {
			int maxLen = 0;
			foreach(string option in options) {
				maxLen = Math.Max(maxLen, option.Length);
			}
			
			if (options.Length * (maxLen + 16) < Cols) {
				maxLen += 8;
			}
			else if (options.Length * (maxLen + 12) < Cols) {
				maxLen += 6;
			}
			else if (options.Length * (maxLen + 8) < Cols) {
				maxLen += 4;
			}
			else if (options.Length * (maxLen + 4) < Cols) {
				maxLen += 2;
			}
			
			menuPanel = new Panel();
			menuPanel.Bounds = QuarofenControls.GetBounds(Rows- 1, 1, 2, Cols, false);
			menuPanel.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
			
			QuarofenButton preselectedButton = null;
			
			// Start column centres the row of buttons. With the example above, c = 50 - (3*15)/2 +
			// 2 = 50 - 22 + 2 = 30, and the buttons land at columns 30, 45 and 60.
			int c = Cols/2 - options.Length * (maxLen + 1) /   2   + 2;
			
			for(int i=0; i < options.Length; i++) {
				QuarofenButton button = QuarofenControls.CreateButton(1, c, maxLen, options[i], true, new QuarofenButtonClickHandler(menuButton_Click));
				// The index is stored in Tag and read back in menuButton_Click to report which
				// option was chosen.
				button.Tag = i;
				button.Left -= QuarofenControls.FormMargin;
				button.Anchor = AnchorStyles.None;
				
				// The else-if means that when the same index is passed for commit and escape, that
				// button only becomes the commit button.
				if (i == commitButton) {
					// DialogResult None keeps a click from closing the form by itself; closing is
					// left to PerformCommit or PerformEscape through onMenuSelected.
					button.DialogResult = DialogResult.None;
					AcceptButton = button;
					this.commitButton = button;
				}
				else if (i == escapeButton) {
					CancelButton = button;
					button.DialogResult = DialogResult.None;
					this.escapeButton = button;
				}
				
				if (i == preselected) preselectedButton = button;
				
				menuPanel.Controls.Add(button);
				
				c += maxLen + 1;
			}
			
			Controls.Add(menuPanel);
			menuPanel.BringToFront();
			
			if (preselectedButton != null) {
				preselectedButton.Select();
			}
		}
		
		/// <summary>
		/// Returns at once when no menu is shown. Clearing commitButton and escapeButton stops
		/// onMenuSelected from matching old buttons.
		/// </summary>
		public void HideMenu() {
			if (menuPanel == null) {
				return;
			}
			
			menuPanel.Hide();
			
			Controls.Remove(menuPanel);
			menuPanel = null;
			
			commitButton = null;
			escapeButton = null;
		}
		
		void menuButton_Click(QuarofenButton sender, System.Windows.Forms.Form ownerForm) {
			int idx = (int)sender.Tag;
			onMenuSelected(sender, idx);
		}
		
		/// <summary>
		/// Commit or escape runs first. MenuSelected is then raised for every button, including
		/// commit and escape, even when the commit closed the form.
		/// </summary>
		protected virtual void onMenuSelected(QuarofenButton sender, int buttonIndex) {
			if (commitButton != null && sender == commitButton) {
				PerformCommit();
			}
			else if (escapeButton != null && sender == escapeButton) {
				PerformEscape();
			}
			
			if (MenuSelected != null) {
				MenuSelected(this, buttonIndex);
			}
		}
		
		public event ModelFormEventHandler MenuSelected; 
		
		/// <summary>
		/// onBeforeEscape can veto; otherwise onEscape and onAfterEscape always run, in that order.
		/// </summary>
		public void PerformEscape() {
			if (!onBeforeEscape()) return;
			
			onEscape();
			
			onAfterEscape();
		}
		
		protected virtual void onEscape() {
			if (Escape != null) {
				Escape(this, null);
			}
			else {
				if (CloseOnEscape) {
					DialogResult = DialogResult.Cancel;
					Close();
				}
			}
		}
		
		public event ModelFormEventHandler Escape;
		
		protected virtual bool onBeforeEscape() {
			// Confirmation is asked only when ValidateEscape is set. A refusal returns false, and
			// PerformEscape then stops.
			if (ValidateEscape && !Quest.Confirm("Ακύρωση - Είστε σίγουρος;", this)) {
				return false;
			}
			
			return true;
		}
		
		protected virtual void onAfterEscape () {
		}
		
		/// <summary>
		/// Same three-step order as escape; the base onBeforeCommit always allows the commit.
		/// </summary>
		public void PerformCommit() {
			if (!onBeforeCommit()) return;
			
			onCommit();
			
			onAfterCommit();
		}
		
		protected virtual void onCommit() {
			if (Commit != null) {
				Commit(this, null);
			}
			else {
				if (CloseOnCommit) {
					DialogResult = DialogResult.OK;
					Close();
				}
			}
		}
		
		public event ModelFormEventHandler Commit;
		
		protected virtual bool onBeforeCommit() {
			return true;
		}
		
		protected virtual void onAfterCommit () {
		}
		
		protected virtual void onHelp() {
			if (Help != null) {
				Help(this, null);
			}
		}
		
		public event ModelFormEventHandler Help;
		
		public void PerformHelp() {
			onHelp();
		}
		
		/// <summary>
		/// This and the following layout methods only forward to the container, which places the
		/// control by row and column in character cells.
		/// </summary>
		public System.Windows.Forms.Label Say(int row, int col, string what) {
			return container.Say(row, col, what);
		}
		
		public System.Windows.Forms.Label Say(int row, int col, int width, string what, System.Drawing.ContentAlignment alignment) {
			return container.Say(row, col, width, what, alignment);
		}
		
		public System.Windows.Forms.Label Say(int row, int col, int width, string what, bool bold) {
			return container.Say(row, col, width, what, bold);
		}
		
		public QuarofenTextBox Get(int row, int col, int getWidth, string varName, QuarofenTextBoxValidateHandler validator) {
			return container.Get(row, col, getWidth, varName, validator);
		}
		
		public QuarofenTextBox Get(int row, int col, int getWidth, int decimalDigits, string varName, QuarofenTextBoxValidateHandler validator) {
			return container.Get(row, col, getWidth, decimalDigits, varName, validator);
		}
		
		public QuarofenTextBox Get(int row, int col, int len, string attributeName, int decimalDigits = -1, HorizontalAlignment alignment = HorizontalAlignment.Left, QuarofenTextBoxValidateHandler validator = null) {
			return container.Get(row, col, len, attributeName, decimalDigits, alignment, validator);
		}
		
		public QuarofenTextBox Show(int row, int col, int len, string attributeName, int decimalDigits = -1, HorizontalAlignment alignment = HorizontalAlignment.Left) {
			return container.Show(row, col, len, attributeName, decimalDigits, alignment);
		}

		public QuarofenTextBox MemoEdit(int row, int col, int width, int height, string attributeName, QuarofenTextBoxValidateHandler validator = null) {
			return container.MemoEdit(row, col, width, height, attributeName, validator);
		}
		
		public QuarofenDropDownList Select(int row, int col, string attributeName, System.Type enumType, QuarofenDropDownListValidateHandler validator = null) {
			return container.Select(row, col, attributeName, enumType, validator);
		}

		public QuarofenDropDownList Select(int row, int col, string attributeName, QuarofenDropDownListOptions listOptions, QuarofenDropDownListValidateHandler validator = null) {
			return container.Select(row, col, attributeName, listOptions, validator);
		}
		
		public QuarofenListBox ListBox(int row, int col, int height, int width, string attributeName, QuarofenDropDownListOptions listOptions, QuarofenListBoxValidateHandler validator = null) {
			return container.ListBox(row, col, height, width, attributeName, listOptions, validator);
		}
		
		public QuarofenCheckBox CheckBox(int row, int col, string attributeName, string caption, bool yesNo=false, ModelCheckBoxValidateHandler validator=null) {
			return container.CheckBox(row, col, attributeName, caption, yesNo, validator);
		}
		
		public QuarofenButton Button(int row, int col, int len, string caption, bool big, QuarofenButtonClickHandler handler) {
			return container.Button(row, col, len, caption, big, handler);
		}
		
		public QuarofenGroupBox Line(int row, int col, int width) {
			return container.Line(row, col, width);
		}
		
		public QuarofenGroupBox Box(int row, int col, int height, int width, string caption) {
			return container.Box(row, col, height, width, caption);
		}

		public QuarofenGrid Grid(int row, int col, int height, int width, string attributeName, QuarofenGridColumnCollection columns, IObjectFactory listModelFactory) {
			return container.Grid(row, col, height, width, attributeName, columns, listModelFactory);
		}
		
		public QuarofenTabControl Tabs(int row, int col, int height, int width, QuarofenTabPage[] tabPages=null) {
			return container.Tabs(row, col, height, width, tabPages);
		}
		
		/// <summary>
		/// CommandKey subscribers see each command key before the base handling, and a true result
		/// consumes the key. With several subscribers, the delegate returns the last one's result.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			if (onProcessCmdKey(keyData)) {
				return true;
			}
			
			return base.ProcessCmdKey(ref msg, keyData);
		}
		
		protected virtual bool onProcessCmdKey(Keys keyData) {
			return CommandKey != null && CommandKey(this, keyData);
		}
		
		public event ModelFormProcessCommandKeyHandler CommandKey;
		
		/// <summary>
		/// TabStop is false, so tabbing skips the button; ProcessDialogKey opens it with F1, Alt+;
		/// or Alt+E.
		/// </summary>
		public void PopupMenuButton(int row, int col, int len=12, string caption="Επιλογές") {
			popupMenuButton = Button(row, col, len, caption, false, new QuarofenButtonClickHandler(popupMenuButtonClicked));
			popupMenuButton.SetIcon(ButtonIcon.DropDown);
			popupMenuButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			popupMenuButton.TextImageRelation = TextImageRelation.TextBeforeImage;
			popupMenuButton.TabStop = false;
		}
		
		/// <summary>
		/// A new ContextMenu is built on each click and filled by getPopupMenuItems. When no items
		/// are added, nothing is shown; otherwise it opens just below the button's bottom-left
		/// corner.
		/// </summary>
		protected virtual void popupMenuButtonClicked(QuarofenButton sender, System.Windows.Forms.Form ownerForm) {
			//Signals the time to show the popup menu
			
			ContextMenu cm = new ContextMenu();
			
			getPopupMenuItems(cm.MenuItems);

			if (cm == null || cm.MenuItems.Count == 0) return;
			
			cm.Show(sender, new System.Drawing.Point(0, sender.Height));
		}
		
		protected virtual void getPopupMenuItems(Menu.MenuItemCollection items) {
			//Override this to add items to the menu
		}
		
		/// <summary>
		/// Calling this again removes the previous status bar first. Each width in panelWidths adds
		/// one centred panel.
		/// </summary>
		public void StatusBar(int[] panelWidths=null) {
			if (Controls.Contains(statusBar)) {
				Controls.Remove(statusBar);
			}
			
			statusBar = new StatusBar();			
			if (panelWidths!=null) {
				foreach(int w in panelWidths) {
					StatusBarPanel pnl = new StatusBarPanel();
					pnl.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
					pnl.Width = w;
					statusBar.Panels.Add(pnl);
				}
			}
			
			Controls.Add(statusBar);
		}
		
		/// <summary>
		/// Does nothing until StatusBar has been called. A panelNo of -1 sets the bar's own text;
		/// any other value indexes the panels.
		/// </summary>
		public void StatusBarMessage(string message, int panelNo=-1) {
			if (statusBar == null) return;
			if (panelNo == -1) {
				statusBar.Text = message;
			}
			else {
				if (statusBar.Panels[panelNo] != null) {
					statusBar.Panels[panelNo].Text = message;
				}
			}
		}
		
		/// <summary>
		/// Converts character cells to pixels: rows times CharHeight plus FormMargin on both sides,
		/// and the same for width with CharWidth.
		/// </summary>
		void growToSize(int rows, int cols) {
			int requestedClientWidth = (int)(cols * QuarofenControls.CharWidth) + QuarofenControls.FormMargin * 2;
			int requestedClientHeight = (int)(rows * QuarofenControls.CharHeight) + QuarofenControls.FormMargin * 2;
			
			growPreservingAnchors(requestedClientWidth, requestedClientHeight);
		}
		
		/// <summary>
		/// Math.Max keeps the current size on each axis, so the client area only grows, to the
		/// control's right and bottom edges plus one margin.
		/// </summary>
		void growToAllowForControl(Control c) {
			int requestedClientWidth = Math.Max(ClientSize.Width, c.Left + c.Width + QuarofenControls.FormMargin);
			int requestedClientHeight = Math.Max(ClientSize.Height, c.Top + c.Height + QuarofenControls.FormMargin);
			
			growPreservingAnchors(requestedClientWidth, requestedClientHeight);
		}
		
		/// <summary>
		/// Each direct child is anchored Left|Top while the size changes, so anchored controls are
		/// neither moved nor stretched. The saved anchors are then restored by index, which relies
		/// on Controls not changing in between.
		/// </summary>
		void growPreservingAnchors(int clientWidth, int clientHeight) {
			List<AnchorStyles> anchors = new List<AnchorStyles>();
			for (int i=0; i < Controls.Count; i++) {
				anchors.Add(Controls[i].Anchor);
				Controls[i].Anchor = AnchorStyles.Left | AnchorStyles.Top;
			}
			
			ClientSize = new System.Drawing.Size(clientWidth, clientHeight);
			
			for (int i=0; i < Controls.Count; i++) {
				Controls[i].Anchor = anchors[i];
			}
			
			//adjust rows and cols based on the actual client area size
			rows = (int) Math.Round((double)((clientHeight - QuarofenControls.FormMargin*2) / QuarofenControls.CharHeight));
			cols = (int) Math.Round((double)((clientWidth - QuarofenControls.FormMargin*2) / QuarofenControls.CharWidth));
		}
		
		/// <summary>
		/// Order matters. Escape is always consumed. F1 first opens the popup menu when it exists,
		/// is visible and is a direct child of the form, and only otherwise shows help. F10 or
		/// Ctrl+S validates the active control before committing and is consumed even when
		/// validation fails. Ctrl+Shift+F12 is consumed even without an MDI parent.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData) {
			if (keyData == Keys.Escape) {
				PerformEscape();
				return true;
			}
			else if (keyData == Keys.F1 || keyData == (Keys.Alt|Keys.OemSemicolon) || keyData == (Keys.Alt|Keys.E)) {
				if (popupMenuButton != null && popupMenuButton.Visible && Controls.Contains(popupMenuButton)) {
					popupMenuButton.PerformClick();
					return true;
				}
			}
			if (keyData == Keys.F1 && HelpOnF1) {
				PerformHelp();
				return true;
			}
			if ((keyData == Keys.F10 || keyData == (Keys.S | Keys.Control))) {
				if (validateActiveControl()) {
					PerformCommit();
				}
				return true;				
			}
			if ((keyData == (Keys.F11 | Keys.Shift | Keys.Control))) {
				ScreenGrabber.TakeSnapshotOf(this);
				return true;
			}
			
			if ((keyData == (Keys.F12 | Keys.Shift | Keys.Control))) {
				if (MdiParent != null) {
					ScreenGrabber.TakeSnapshotOf(MdiParent);
				}
				return true;
			}
			
			return base.ProcessDialogKey(keyData);
		}
		
		/// <summary>
		/// Hooking covers the new control and its existing children. AutoGrow only reacts to direct
		/// children, because nested additions go through controlControlAdded instead.
		/// </summary>
		protected override void OnControlAdded(ControlEventArgs e) {
			hookControlExitRequest(e.Control);
			if (AutoGrow) {
				growToAllowForControl(e.Control);
			}
			base.OnControlAdded(e);
		}
		
		protected override void OnControlRemoved(ControlEventArgs e) {
			unhookControlExitRequest(e.Control);
			base.OnControlRemoved(e);
		}
		
		/// <summary>
		/// Controls are hooked recursively. A grid's ControlAdded and ControlRemoved events are not
		/// subscribed, so controls added to a grid later are not hooked, though the grid's existing
		/// children are.
		/// </summary>
		void hookControlExitRequest(Control ctrl) {
			if (ctrl is IExitRequestingModelControl) {
				((IExitRequestingModelControl)ctrl).ExitRequested += new ModelExitRequestingHandler(onControlExitRequest);
			}
			
			if (!(ctrl is QuarofenGrid)) {
				ctrl.ControlAdded += new ControlEventHandler(controlControlAdded);
				ctrl.ControlRemoved += new ControlEventHandler(ctrl_ControlRemoved);
			}
			
			foreach(Control child in ctrl.Controls) {
				hookControlExitRequest(child);
			}
		}
		
		/// <summary>
		/// Mirrors hookControlExitRequest. Removing a new delegate with the same target and method
		/// detaches the one added earlier.
		/// </summary>
		void unhookControlExitRequest(Control ctrl) {
			if (ctrl is IExitRequestingModelControl) {
				((IExitRequestingModelControl)ctrl).ExitRequested -= new ModelExitRequestingHandler(onControlExitRequest);
			}
			
			if (!(ctrl is QuarofenGrid)) {
				ctrl.ControlAdded -= new ControlEventHandler(controlControlAdded);
				ctrl.ControlRemoved -= new ControlEventHandler(ctrl_ControlRemoved);
			}
			
			foreach(Control child in ctrl.Controls) {
				unhookControlExitRequest(child);
			}
		}
		
		void controlControlAdded(object sender, ControlEventArgs e) {
			hookControlExitRequest(e.Control);
		}
		
		void ctrl_ControlRemoved(object sender, ControlEventArgs e) {
			unhookControlExitRequest(e.Control);			
		}
		
		/// <summary>
		/// Down and Up move forward or back through tab stops, including nested controls, without
		/// wrapping. Default moves forward. When there is no next control, it wraps to the top if
		/// RequireF10Commit is set, and otherwise validates and commits.
		/// </summary>
		void onControlExitRequest(Control sender, QuarofenControlExitMode exitMode) {
			if (exitMode == QuarofenControlExitMode.Down) {
				SelectNextControl(sender, true, true, true, false);
			}
			else if (exitMode == QuarofenControlExitMode.Up) {
				SelectNextControl(sender, false, true, true, false);
			}
			else if (exitMode == QuarofenControlExitMode.Default) { 
				if (!SelectNextControl(sender, true, true, true, false)) {
				if (RequireF10Commit) {
					//pressing enter and not finding a control after the root simply moves to the
					//top leftmost edit control on top of the form
					SelectNextControl(sender, true, true, true, true);						
				}
				else {
					if (validateActiveControl()) {
						PerformCommit();
					}
				}
				}
			}
		}
		
		/// <summary>
		/// True when the active control does not implement IValidatingModelControl; otherwise it
		/// returns the control's own validation result.
		/// </summary>
		protected bool validateActiveControl() {
			return !(this.ActiveControl is IValidatingModelControl) || ((IValidatingModelControl)this.ActiveControl).PerformValidate();
		}
		
		/// <summary>
		/// Removes only direct children of the listed types and leaves labels, boxes and panels.
		/// The i-- is needed because RemoveAt shifts the following controls down one index.
		/// SuspendLayout in try/finally keeps layout paused during the loop and resumed even if a
		/// removal throws.
		/// </summary>
		public void ClearGets() {
			SuspendLayout();
			try {
				for (int i = 0; i < Controls.Count; i++) {
					Control c = Controls[i];
					if (c is TextBox || c is ComboBox || c is QuarofenGrid || c is CheckBox || c is Button) {
						Controls.RemoveAt(i);
						i--;
					}
				}
			}
			finally {
				ResumeLayout();
			}
		}
	
		/// <summary>
		/// Removes every direct child, including any menu panel and status bar, but the fields that
		/// refer to them keep their values.
		/// </summary>
		public void ClearAll() {
			Controls.Clear();
		}
		
		string statusMessage = string.Empty;
		
		/// <summary>
		/// Kept apart from the status bar. Subscribers to StatusMessageChanged read the new text
		/// through StatusMessage.
		/// </summary>
		protected void SetStatusMessage(string message) {
			statusMessage = message;
	
			if (StatusMessageChanged != null) {
				StatusMessageChanged(this, EventArgs.Empty);
			}
		}
		
		public event EventHandler StatusMessageChanged;

		public string StatusMessage
		{
			get {
				return statusMessage;
			}
		}

	}
}
