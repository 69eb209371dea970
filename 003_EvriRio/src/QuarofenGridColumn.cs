/*
 * Describes one grid column: its caption, bound attribute, width, decimal digits and alignment.
 * Each setter except Name's raises Changed. FormatValue reads a row model's value through
 * ReflectionBinder for display. StartEditing places a QuarofenTextBox bound to the row model over
 * the cell. The box's exit and validation events lead to its removal and a DoneEditing event that
 * reports whether the edit was canceled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using EvriRio.DataBinding;

namespace EvriRio
{
	public class QuarofenGridColumn
	{
		private string name = "noe";
		private string caption = string.Empty;
		private bool visible = true;
		private string attributeName = string.Empty;
		private int width = 1;
		/// <summary>
		/// A value below zero means FormatValue picks the format from the property type. Zero or
		/// more forces a decimal format with that many digits.
		/// </summary>
		private int decimalDigits = -1;
		private HorizontalAlignment alignment = HorizontalAlignment.Left;
		public QuarofenTextBoxValidateHandler Validate = null;
        public int RunTime_WidthPixels = 0;
        public int RunTime_OffsetPixels = 0;

		public QuarofenGridColumn()  {   }

		public QuarofenGridColumn(string attributeName, string caption, int width, QuarofenTextBoxValidateHandler validate)
		{
			this.Caption = caption;
			this.AttributeName = attributeName;
			this.Width = width;
			this.Validate = validate;
		}
		/// <summary>
		/// These setters raise Changed, but nothing can be subscribed yet during construction.
		/// </summary>
		public QuarofenGridColumn(string attributeName, string caption, int width, int decimalDigits = -1, HorizontalAlignment alignment = HorizontalAlignment.Left, QuarofenTextBoxValidateHandler validate = null)
		{
			this.Caption = caption;
			this.AttributeName = attributeName;
			this.Width = width;
			this.DecimalDigits = decimalDigits;
			this.Alignment = alignment;
			this.Validate = validate;
		}

		[ParenthesizePropertyName(true)]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Caption
		{
			get { return caption; }
			set { caption = value; onChanged(); }
		}

		public bool Visible
		{
			get { return visible; }
			set { visible = value; onChanged(); }
		}

		public string AttributeName
		{
			get { return attributeName; }
			set { attributeName = value; onChanged(); }
		}

		public int Width
		{
			get { return width; }
			set { width = value; onChanged(); }
		}

		public int DecimalDigits
		{
			get { return decimalDigits; }
			set { decimalDigits = value; onChanged(); }
		}

		public HorizontalAlignment Alignment
		{
			get { return alignment; }
			set { alignment = value; onChanged(); }
		}



		public event EventHandler Changed;
		private void onChanged()
		{
			if (Changed != null) Changed(this, EventArgs.Empty);
		}



		public string FormatValue(object rowModel)
		{
			object val = ReflectionBinder.GetPropertyValue(rowModel, this.AttributeName);
			if (this.DecimalDigits < 0)
			{
				Type valType = ReflectionBinder.GetPropertyType(rowModel, this.AttributeName);
				if (valType == typeof(decimal) || valType == typeof(Decimal))
					return Cv.ToString(Cv.ToDecimal(val), this.DecimalDigits);
				if (valType == typeof(bool) || valType == typeof(Boolean))
				{
					// A false value shows blank and a true value shows the fixed Greek word.
					if (!Cv.ToBool(val)) return "";
					return "Ναι";
				}
				return Cv.ToString(val);
			}
			// Any DecimalDigits of zero or more converts the value to decimal, whatever the
			// property type; for example, with 2 digits the value is formatted by Cv with 2
			// decimals.
			return Cv.ToString(Cv.ToDecimal(val), DecimalDigits);
		}

		public StringAlignment GetStringAlignment()
		{
			if (this.Alignment == HorizontalAlignment.Left) return StringAlignment.Near;
			if (this.Alignment == HorizontalAlignment.Right) return StringAlignment.Far;
			if (this.Alignment == HorizontalAlignment.Center) return StringAlignment.Center;
			// Any other alignment value falls back to Near.
			return StringAlignment.Near;
		}

		public void StartEditing(QuarofenGrid grid, Rectangle bounds, object rowModel, bool usingLetter, char specificLetter)
		{
			// A new text box is created for every edit, and its handlers point back at this
			// column.
			QuarofenTextBox textBox = new QuarofenTextBox();
			textBox.GridCellBehaviour = true;
			textBox.AttributeName = AttributeName;
			textBox.DecimalDigits = DecimalDigits;
			textBox.TextAlign = Alignment;
			textBox.Bounds = bounds;
			textBox.BorderStyle = BorderStyle.None;
			textBox.Font = grid.Font;
			textBox.ExitRequested += textBox_ExitRequested;
			textBox.Validate += textBox_Validate;
			textBox.Validated += textBox_Validated;
			textBox.Bind(rowModel);
			// This runs after Bind, because binding refreshes the text from the model and would
			// overwrite the typed letter. The caret is placed at the end so further typing
			// appends.
			if (usingLetter)
			{
				textBox.Text = specificLetter.ToString();
				textBox.SelectionStart = textBox.Text.Length;
				textBox.SelectionLength = 0;
			}
			// The box needs focus so that moving focus away later triggers its validation.
			grid.Controls.Add(textBox);
			textBox.Focus();
		}

		void textBox_ExitRequested(Control sender, QuarofenControlExitMode exitMode)
		{
			// On cancel, validation is switched off before the box is removed, so losing focus
			// never writes to the model. Any other exit moves focus to the grid, which runs
			// Validating and then Validated. A failed validator keeps focus in the box.
			if (exitMode == QuarofenControlExitMode.Cancel)
			{
				sender.CausesValidation = false;
				sender.Parent.Controls.Remove(sender);
				object boundModel = (sender is IBindingControl) ? ((IBindingControl)sender).BoundModel : null;
				onDoneEditing(true, boundModel, exitMode);
			}
			else
			{
				sender.CausesValidation = true;
				sender.Parent.Focus();
			}
		}

		bool textBox_Validate(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
		{
			// A column-level Validate replaces the default validator completely.
			if (Validate == null) return textBox_DefaultValidator(sender, boundObj, ref text, ownerForm);
			return Validate(sender, boundObj, ref text, ownerForm);
		}

		bool textBox_DefaultValidator(QuarofenTextBox sender, object rowModel, ref string text, Form ownerForm)
		{
			// Normalizes the text by converting it through the property type and back, and always
			// accepts it. For example, for an int property the text goes through Cv.ToInteger and
			// is formatted again. For Int64, long.TryParse is tried before falling back to
			// Cv.ToInteger. Other types leave the text unchanged.
			Type valType = ReflectionBinder.GetPropertyType(rowModel, sender.AttributeName);
			if (valType == typeof(decimal) || valType == typeof(Decimal))
			{
				decimal v = Cv.ToDecimal(text);
				text = Cv.ToString(v);
			}
			else if (valType == typeof(Int64))
			{
				long v;
				if (!long.TryParse(text, out v)) v = Cv.ToInteger(text);
				text = Cv.ToString((object)v);
			}
			else if (valType == typeof(int) || valType == typeof(Int32) || valType == typeof(short))
			{
				int v = Cv.ToInteger(text);
				text = Cv.ToString(v);
			}
			else if (valType == typeof(DateTime))
			{
				DateTime d = Cv.ToDateTime(text);
				text = Cv.ToString((object)d);
			}
			else if (valType == typeof(bool) || valType == typeof(Boolean))
			{
				bool b = Cv.ToBool(text);
				text = Cv.ToString(b);
			}
			return true;
		}

		void textBox_Validated(object sender, EventArgs e)
		{
			QuarofenTextBox textBox = (QuarofenTextBox)sender;
			// By this point the model has already been written. ExitMode still holds the
			// key-driven direction that the grid receives.
			textBox.Parent.Controls.Remove(textBox);
			onDoneEditing(false, textBox.BoundModel, textBox.ExitMode);
		}

		private void onDoneEditing(bool canceled, object rowModel, QuarofenControlExitMode exitMode)
		{
			if (DoneEditing != null) DoneEditing(this, canceled, exitMode, rowModel);
		}
		public event QuarofenGridDoneEditingHandler DoneEditing;
	}
}
