using System;
using System.Windows.Forms;
using System.Drawing;

namespace EvriRio
{
	/// <summary>
	/// Expand the standard button. Just for starters change the background color.
	/// </summary>
	
	public class QuarofenButton : Button
	{
		/// <summary>
		/// Constructor.
		/// </summary>

		public QuarofenButton()
		{
			this.BackColor = Color.FromKnownColor(KnownColor.Control);
		}

		/// <summary>
		/// Got enter focus. Change the background color.
		/// </summary>

		protected override void OnGotFocus(EventArgs e)
		{
			// OnLostFocus restores the control colour, so only the focused button is highlighted.
			this.BackColor = Color.FromArgb(255, 255, 192);
			base.OnGotFocus(e);
		}

		/// <summary>
		/// Lost enter focus. Change the background color.
		/// </summary>

		protected override void OnLostFocus(EventArgs e)
		{
			this.BackColor = Color.FromKnownColor(KnownColor.Control);
			base.OnLostFocus(e);
		}

		/// <summary>
		/// Add a click event handler that includes the Form as parameter.
		/// </summary>

		public new event QuarofenButtonClickHandler Click;

		/// <summary>
		/// base.OnClick is not called, so handlers attached through the base Control.Click never
		/// run. The form passed is null when the button is not on a form.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			if (Click != null)
				Click(this, this.FindForm());
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Claiming Up and Down as input keys routes them to OnKeyDown instead of the default
			// dialog navigation.
			if (keyData == Keys.Up || keyData == Keys.Down)
				return true;

			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Listen for arrow keys in order to go to next focus control.
		/// </summary>

		protected override void OnKeyDown(KeyEventArgs kevent)
		{
			// KeyData includes modifiers, so Shift+Up and similar combinations fall through to the
			// base handler.
			if (kevent.KeyData == Keys.Up)
			{
				Form form = this.FindForm();
				if (form != null)
					form.SelectNextControl(this, false, true, true, true);

				kevent.Handled = true;
				kevent.SuppressKeyPress = true;
			}
			else if (kevent.KeyData == Keys.Down)
			{
				Form form = this.FindForm();
				if (form != null)
					form.SelectNextControl(this, true, true, true, true);

				kevent.Handled = true;
				kevent.SuppressKeyPress = true;
			}
			else
				base.OnKeyDown(kevent);
		}
		
		/// <summary>
		/// Set button icon.
		/// </summary>

		public void SetIcon(ButtonIcon icon)
		{
			// An icon value not listed here leaves the current image unchanged.
			if (icon == ButtonIcon.None)
				this.Image = null;
			else if (icon == ButtonIcon.DropDown)
				this.Image = Properties.Resources.down_arrow;
			else if (icon == ButtonIcon.Pencil)
				this.Image = Properties.Resources.pencil;
			else if (icon == ButtonIcon.PencilWithText)
				this.Image = Properties.Resources.pencil_text;
			else if (icon == ButtonIcon.Popup)
				this.Image = Properties.Resources.popup;
		}
	}
}
