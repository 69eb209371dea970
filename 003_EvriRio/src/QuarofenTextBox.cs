/*
 * A text box bound to one property of a model object through ReflectionBinder. It reloads its text
 * when it is bound, unbound, or when the bound property changes, and writes the converted text
 * back after validation succeeds. Up, Down, Return, Escape and filling a short MaxLength field
 * raise ExitRequested with an exit mode. Its background color follows read-only and focus state.
 * GridCellBehaviour and MemoEditBehaviour change which keys cause an exit and which color is used.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using EvriRio.DataBinding;
using System.ComponentModel;


namespace EvriRio
{

    public class QuarofenTextBox : TextBox, IBindingControl, IValidatingModelControl, IExitRequestingModelControl
    {
		public string AttributeName = null;
        public int DecimalDigits = -1;
		private ReflectionBinder binder = null;
		private bool gridCellBehaviour = false;
		private bool memoEditBehaviour = false;
		/// <summary>
		/// These record the text length at key-down so that OnTextChanged can tell that one
		/// keystroke added exactly one character. The length is -1 when no key is down.
		/// </summary>
		private bool duringKeyDown = false;
		private int lengthOnKeyDown = -1;
		private QuarofenControlExitMode exitMode = QuarofenControlExitMode.Default;

		public QuarofenTextBox() : this(10, -1, false, string.Empty, null) { }
        public QuarofenTextBox(int width, string propertyName) : this(width, -1, false, propertyName, null) { }
        public QuarofenTextBox(int width, int decimalDigits, bool alignRight, string propertyName, QuarofenTextBoxValidateHandler validator)
        {
            this.Width = width;
            this.DecimalDigits = decimalDigits;
            this.TextAlign = (alignRight ? HorizontalAlignment.Right : HorizontalAlignment.Left);
            this.AttributeName = propertyName;
			if (validator != null) this.Validate += validator;
			// Return is only left to the base handling when MemoEditBehaviour is set; otherwise
			// ProcessCmdKey consumes it.
			this.Multiline = true;
			this.WordWrap = false;
			this.binder = new ReflectionBinder();
			// Every constructor chains here, so the binder handlers are attached exactly once.
			this.binder.PropertyChanged += binder_PropertyChanged;
			this.binder.AfterBind += binder_AfterBind;
			this.binder.AfterUnbind += binder_AfterUnbind;
        }



		public bool AllowEdit
		{
			get { return !this.ReadOnly; }
			// TabStop follows AllowEdit, so read-only boxes are skipped when tabbing.
			set { this.ReadOnly = !value; this.TabStop = value; }
		}



		public object BoundModel
		{
			get { return binder.DataSource; }
		}
		public void Bind(object model)
		{
			binder.Bind(model);
		}
		public void Unbind()
		{
			binder.Unbind();
		}

		void binder_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Changes to other properties of the bound model are ignored.
			if (e.PropertyName == this.AttributeName) refreshData();
		}

		void binder_AfterBind(object sender, EventArgs e)
		{
			refreshData();
		}
		void binder_AfterUnbind(object sender, EventArgs e)
		{
			refreshData();
		}



		public bool GridCellBehaviour
		{
			get { return gridCellBehaviour; }
			set { gridCellBehaviour = value; }
		}
		public bool MemoEditBehaviour
		{
			get { return memoEditBehaviour; }
			set { memoEditBehaviour = value; }
		}



		private void refreshData()
        {
            // An unbound box always shows empty text.
            if (this.BoundModel == null)
            {
                this.Text = string.Empty;
                return;
            }
            // With DecimalDigits of 2, for example, the value is converted to decimal and shown
            // with 2 decimals by Cv.
            if (DecimalDigits >= 0)
            {
                decimal val = Cv.ToDecimal(binder.GetPropertyValue(AttributeName));
                this.Text = Cv.ToString(val, DecimalDigits);
            }
            else
                this.Text = Cv.ToString(binder.GetPropertyValue(AttributeName));
        }


		protected override void OnValidating(CancelEventArgs e)
		{
			// When the validator fails, focus stays in the box, and base.OnValidating is not
			// called, so external Validating handlers do not run.
			if (!onValidate())
			{
				e.Cancel = true;
				return;
			}
			base.OnValidating(e);
		}

		protected override void OnValidated(EventArgs e)
		{
			// The model is written before base raises Validated, so Validated handlers see the
			// updated model.
			onValidateSucceeded();
			base.OnValidated(e);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Returning true swallows the key. Up, Down and Return exit unless MemoEditBehaviour
			// is set, and Escape cancels only in grid cell mode.
			if (keyData == Keys.Up && !MemoEditBehaviour)
			{
				onExitRequested(QuarofenControlExitMode.Up);
				return true;
			}
			if (keyData == Keys.Down && !MemoEditBehaviour)
			{
				onExitRequested(QuarofenControlExitMode.Down);
				return true;
			}
			if (keyData == Keys.Return && !MemoEditBehaviour)
			{
				onExitRequested(QuarofenControlExitMode.Default);
				return true;
			}
			if (keyData == Keys.Escape && GridCellBehaviour)
			{
				onExitRequested(QuarofenControlExitMode.Cancel);
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			this.duringKeyDown = true;
			this.lengthOnKeyDown = this.Text.Length;
			base.OnKeyDown(e);
		}
		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			this.duringKeyDown = false;
			this.lengthOnKeyDown = -1;
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			// Auto-advance: a single keystroke that adds one character and fills a MaxLength of 12
			// or less requests a Default exit. With MaxLength 4, typing into "123" goes from
			// length 3 to 4 and exits. A paste, or the standard large MaxLength, does not trigger
			// it.
			if (this.duringKeyDown && this.Text.Length == this.lengthOnKeyDown + 1
				&& this.MaxLength <= 12 && this.Text.Length == this.MaxLength)
			{
				// Resetting the flags stops a second TextChanged from the same key from exiting
				// again.
				this.duringKeyDown = false;
				this.lengthOnKeyDown = -1;
				onExitRequested(QuarofenControlExitMode.Default);
			}
		}

		protected virtual bool onValidate()
		{
			Form ownerForm = this.FindForm();
			string txt = this.Text;
			// The validator may rewrite the text through ref, and the rewrite is only shown when
			// it accepts. With no validator, the text is accepted as it is.
			if (Validate != null && !Validate(this, this.BoundModel, ref txt, ownerForm)) return false;
			this.Text = txt;
			return true;
		}

		protected virtual void onValidateSucceeded()
		{
			if (this.BoundModel == null) return;
			Type propType = binder.GetPropertyType(this.AttributeName);
			object val = null;
			// Conversion follows the property's type. Int64 tries long.TryParse before
			// Cv.ToInteger. A type not listed here leaves val null, and null is written.
			if (propType == typeof(string))
				val = this.Text;
			else if (propType == typeof(DateTime))
				val = Cv.ToDateTime(this.Text);
			else if (propType == typeof(Int64))
			{
				long v;
				if (!long.TryParse(this.Text, out v)) v = Cv.ToInteger(this.Text);
				val = v;
			}
			else if (propType == typeof(int) || propType == typeof(short))
				val = Cv.ToInteger(this.Text);
			else if (propType == typeof(decimal))
				val = Cv.ToDecimal(this.Text);
			else if (propType == typeof(float))
				val = (float)Cv.ToDecimal(this.Text);
			else if (propType == typeof(double))
				val = (double)Cv.ToDecimal(this.Text);
			else if (propType == typeof(bool))
				val = Cv.ToBool(this.Text);
			else if (propType != null && propType.BaseType == typeof(Enum))
			{
				// Enum.Parse accepts a member name or a number, and any failure stores null.
				try { val = Enum.Parse(propType, this.Text); }
				catch { val = null; }
			}
			else if (propType == null)
				val = this.Text;
			binder.SetPropertyValue(this.AttributeName, val);
		}

		public event QuarofenTextBoxValidateHandler Validate;

		/// <summary>
		/// This runs the same validate-then-write path without any focus change. On failure it
		/// returns false and leaves the model untouched.
		/// </summary>
		public bool PerformValidate()
		{
			if (!onValidate()) return false;
			onValidateSucceeded();
			return true;
		}

		private void onExitRequested(QuarofenControlExitMode exitMode)
		{
			// The mode is stored before the event is raised, so handlers and the later Validated
			// step read the new ExitMode.
			this.exitMode = exitMode;
			if (ExitRequested != null) ExitRequested(this, exitMode);
		}
		public event ModelExitRequestingHandler ExitRequested;

		public QuarofenControlExitMode ExitMode
		{
			get { return exitMode; }
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			changeColor();
		}
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			changeColor();
		}
		protected override void OnReadOnlyChanged(EventArgs e)
		{
			base.OnReadOnlyChanged(e);
			changeColor();
		}
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			changeColor();
		}

		private void changeColor()
		{
			Color c;
			// When read-only, the color is the parent's color dimmed to 95%, for example
			// 200,200,200 becomes 190,190,190; with no parent it is ControlLight. Focused editable
			// boxes use Window in grid or memo mode and pale yellow otherwise.
			if (this.ReadOnly || !AllowEdit)
			{
				if (this.Parent == null) c = Color.FromKnownColor(KnownColor.ControlLight);
				else { float dim = 0.95f; c = Color.FromArgb((int)(this.Parent.BackColor.R * dim), (int)(this.Parent.BackColor.G * dim), (int)(this.Parent.BackColor.B * dim)); }
			}
			else if (this.Focused && AllowEdit)
			{
				if (GridCellBehaviour || MemoEditBehaviour) c = Color.FromKnownColor(KnownColor.Window);
				else c = Color.FromArgb(255, 255, 192);
			}
			else c = SystemColors.Window;
			this.BackColor = c;
		}
	}
}
