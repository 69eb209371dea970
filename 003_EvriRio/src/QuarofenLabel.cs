/*
 * A label that keeps its own size, is left-aligned and trims text with an ellipsis, and is
 * restyled whenever Bold, Reverse or DebugLayout is set. Reverse and DebugLayout both write
 * BorderStyle, so whichever is set last decides the border.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using EvriRio.Controls2;

namespace EvriRio
{
	public class QuarofenLabel: Label, IDebugLayout
	{
		private bool bold;
		private bool reverse;
		private bool debugLayout;

		public QuarofenLabel() : this(string.Empty, false) 
		{
		}

		public QuarofenLabel(string text, bool bold = false)
		{
			AutoSize = false;
			Text = text;
			TextAlign = ContentAlignment.MiddleLeft;
			AutoEllipsis = true;
			if (bold)
				Bold = true;
		}

		/// <summary>
		/// Builds a new Font from the current one with exactly the chosen style, so setting Bold
		/// also drops any italic or underline.
		/// </summary>
		public bool Bold
		{
			get { return bold; }
			set
			{
				bold = value;
				Font = new Font(Font, bold ? FontStyle.Bold : FontStyle.Regular);
			}
		}

		public bool Reverse
		{
			get { return reverse; }
			set
			{
				reverse = value;
				if (reverse)
				{
					BorderStyle = BorderStyle.Fixed3D;
					BackColor = SystemColors.ControlDark;
					ForeColor = SystemColors.ControlLightLight;
				}
				else
				{
					BorderStyle = BorderStyle.None;
					BackColor = System.Drawing.Color.Transparent;
					ForeColor = SystemColors.ControlText;
				}
			}
		}

		[DefaultValue(false)]
		public override bool AutoSize
		{
			get { return base.AutoSize; }
			set { base.AutoSize = value; }
		}

		public bool DebugLayout
		{
			get { return debugLayout; }
			set
			{
				debugLayout = value;
				// Turning this off sets BorderStyle to None, which removes the Fixed3D border that
				// Reverse had applied.
				BorderStyle = debugLayout ? BorderStyle.FixedSingle : BorderStyle.None;
			}
		}
	}
}
