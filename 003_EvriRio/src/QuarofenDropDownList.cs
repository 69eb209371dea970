/*
 * Binds a drop-down list to a single model property, named by AttributeName, through a
 * ReflectionBinder. The items are captions from listOptions, where each key is the stored value.
 * When the model or that property changes, refreshData maps the value to a caption and selects it.
 * When the user selects an item, PerformValidate runs the Validate hook and then writes the
 * matching key back, parsed into an enum if the property is an enum. Arrow keys, Return and Escape
 * can raise ExitRequested so that a host form or grid can move focus. The background colour
 * follows the enabled, focused and grid-cell state.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using EvriRio.DataBinding;


namespace EvriRio
{
	public class QuarofenDropDownList : ComboBox, IBindingControl, IValidatingModelControl, IExitRequestingModelControl
	{
		/// <summary>
		/// The name of the bound model property that this control reads and writes.
		/// </summary>
		public string AttributeName;

		private ReflectionBinder binder;
		private bool gridCellBehaviour = false;

		/// <summary>
		/// Set while loadCaption changes the selection from code, so that OnSelectedIndexChanged
		/// does not write the value straight back to the model.
		/// </summary>
		private bool loadingValue;
		private QuarofenControlExitMode exitMode;

		/// <summary>
		/// Maps stored keys to displayed captions. The items are added in the order the keys are
		/// enumerated, and onValidateSucceeded relies on item index and key index matching.
		/// </summary>
		protected QuarofenDropDownListOptions listOptions = new QuarofenDropDownListOptions();

		public QuarofenDropDownList()
		{
			initializeComponent();

			// Owner drawing makes every row go through OnDrawItem, and the row height comes from
			// the shared character height minus 7.
			DrawMode = DrawMode.OwnerDrawVariable;
			ItemHeight = (int)(QuarofenControls.CharHeight - 7);

			binder = new ReflectionBinder();
			// These keep the shown selection in step whenever the model is bound, unbound or its
			// property changes.
			binder.PropertyChanged += new PropertyChangedEventHandler(binder_PropertyChanged);
			binder.AfterBind += new EventHandler(binder_AfterBind);
			binder.AfterUnbind += new EventHandler(binder_AfterUnbind);
		}

		private void initializeComponent()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
			MaxDropDownItems = 12;
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();

			// The index can be -1 when there is no item to draw, for example an empty edit area,
			// so only the background and focus are drawn then.
			if (e.Index >= 0 && e.Index < this.Items.Count)
			{
				string text = Cv.ToString(Items[e.Index]);
				Brush brush = (e.State & DrawItemState.Selected) != 0 ? SystemBrushes.HighlightText : SystemBrushes.WindowText;
				e.Graphics.DrawString(text, Font, brush, e.Bounds);
			}

			e.DrawFocusRectangle();
		}


		public object BoundModel { get { return binder.DataSource; } }

		public void Bind(object model)
		{
			binder.Bind(model);
		}

		public void Unbind()
		{
			binder.Unbind();
		}


		private void binder_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Changes to other properties of the same model are ignored.
			if (e.PropertyName == AttributeName) refreshData();
		}

		private void binder_AfterBind(object sender, EventArgs e)
		{
			refreshData();
		}

		private void binder_AfterUnbind(object sender, EventArgs e)
		{
			refreshData();
		}


		public QuarofenDropDownListOptions ListOptions { get { return listOptions; } }
		public bool GridCellBehaviour { get { return gridCellBehaviour; } set { gridCellBehaviour = value;  }}

		
		protected override void OnLayout(LayoutEventArgs levent)
		{
			//Initialize Items as selected in listOptions
			if (Items.Count == 0 && listOptions.Count  > 0 )
			{
				// This runs only while Items is still empty, so the list is filled once, on the
				// first layout after options exist. refreshData follows because the value could
				// not be shown before the items existed.
				foreach (string key in listOptions.Keys)
				{
					Items.Add(listOptions[key]);
				}
				refreshData();
			}

			base.OnLayout(levent);
		}



		/// <summary>
		/// The key lookup tries the exact value, then upper case, then lower case. A value "a" with
		/// key "A" matches on the second try. If nothing matches, caption stays null and the
		/// selection is cleared.
		/// </summary>
		private void refreshData()
		{
			if (BoundModel == null)
			{
				// With no model bound, nothing is selected.
				SelectedIndex = -1;
				return;
			}

			string value = Cv.ToString(binder.GetPropertyValue(AttributeName) );
			string caption = null;

			if (listOptions.ContainsKey(value))
			{
				caption = listOptions[value];
			}
			else if (listOptions.ContainsKey(value.ToUpper()))
			{
				caption = listOptions[value.ToUpper()];
			}
			else if (listOptions.ContainsKey(value.ToLower()))
			{
				caption = listOptions[value.ToLower()];
			}

			loadCaption(caption);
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


		protected override void OnValidating(CancelEventArgs e)
		{
			if (!onValidate())
			{
				// Cancelling Validating keeps the focus in this control until the value passes.
				e.Cancel = true;
			}
			else
			{
				base.OnValidating(e);
			}
		}


		protected override void OnValidated(EventArgs e)
		{
			// Runs only after validation was not cancelled, so the key is written back only for
			// accepted values.
			onValidateSucceeded();
			base.OnValidated(e);
		}


		protected override bool IsInputKey(Keys keyData)
		{
			// Return, Left and Right are always claimed so that OnKeyDown gets them. Up and Down
			// are claimed only while the list is closed, and the open list keeps its own up and
			// down scrolling.
			if (keyData == Keys.Return) return true;
			if (keyData == Keys.Left) return true;
			if (keyData == Keys.Right) return true;

			if (!this.DroppedDown)
			{				
				if (keyData == Keys.Up) return true;
				if (keyData == Keys.Down) return true;
			}

			return base.IsInputKey(keyData);
		}


		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch (e.KeyData)
			{
				case Keys.Space:
					// Space opens or closes the list instead of typing a character.
					DroppedDown = !DroppedDown;
					e.Handled = true;
					e.SuppressKeyPress = true;
					break;					

				case Keys.Up:
					if (!DroppedDown)
					{
						// With the list closed, Up and Down leave the control instead of changing
						// the selection.
						onExitRequested(QuarofenControlExitMode.Up);
						e.Handled = true;
						e.SuppressKeyPress = true;
					}
					else
					{
						base.OnKeyDown(e);
					}
					break;

				case Keys.Down:
					if (!DroppedDown)
					{
						onExitRequested(QuarofenControlExitMode.Down);
						e.Handled = true;
						e.SuppressKeyPress = true;
					}
					else
					{
						base.OnKeyDown(e);
					}
					break;

				case Keys.Left:
					// Left and Right step the selection without wrapping, and they stop at the
					// first and last item.
					onSelectPreviousOption();
					e.Handled = true;
					e.SuppressKeyPress = true;
					break;

				case Keys.Right:
					onSelectNextOption();
					e.Handled = true;
					e.SuppressKeyPress = true;
					break;

				case Keys.Return:
					// The list is closed before the exit is announced.
					DroppedDown = false;
					onExitRequested(QuarofenControlExitMode.Default);
					e.Handled = true;
					e.SuppressKeyPress = true;
					break;
				case Keys.Escape:
					// Escape becomes a cancel request only in grid-cell mode. Otherwise the
					// ComboBox handles it as usual.
					if (gridCellBehaviour)
					{
						onExitRequested(QuarofenControlExitMode.Cancel);
						e.Handled = true;
						e.SuppressKeyPress = true;
					}
					else
					{
						base.OnKeyDown(e);
					}
					break;
				default:
					base.OnKeyDown(e);
					break;
			}
		}


		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// The digits 1 to 9 select items 0 to 8, so '3' selects the third item. '0' falls
			// through to normal handling.
			if ( e.KeyChar >= '1' && e.KeyChar <= '9')
			{
				onSelectNthOption(e.KeyChar);
				e.Handled = true;
				return;
			}
			
			base.OnKeyPress(e);
		}
		

		private void onSelectPreviousOption()
		{
			int index = SelectedIndex;
			if (index  > 0)
			{
				SelectedIndex = index -1;
			}
		}

		private void onSelectNextOption()
		{
			int index = SelectedIndex;
			if (index < Items.Count - 1)
			{
				SelectedIndex = index + 1;
			}
		}

		private void onSelectNthOption(char numericKey)
		{
			int index = numericKey - '1';
			// A digit beyond the item count does nothing.
			if (index >= 0 && index < Items.Count)
			{
				SelectedIndex = index;
			}
		}




		/// <summary>
		/// Finds the first item whose text equals the caption. If none matches, SelectedIndex
		/// becomes -1. The flag is cleared in finally, so a failing set cannot leave write-back
		/// switched off.
		/// </summary>
		private void loadCaption(string caption)
		{
			loadingValue = true;
			try
			{
				int foundIndex = -1;
				for (int i = 0; i < Items.Count; i++)
				{
					if (Cv.ToString(Items[i]) == caption)
					{
						foundIndex = i;
						break;
					}
				}

				SelectedIndex = foundIndex;
			}
			finally
			{
				loadingValue = false;
			}
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			// A selection made by the user takes effect at once, without waiting for focus to
			// leave.
			if (!loadingValue) PerformValidate();
		}


		public event QuarofenDropDownListValidateHandler Validate;

		
		/// <summary>
		/// An attached Validate handler can reject the value or rewrite the text through the ref
		/// parameter. With no handler attached, validation passes. The text, which may have been
		/// rewritten, is then put back.
		/// </summary>
		protected virtual bool onValidate()
		{
			Form form = FindForm();
			string value = Text;
			if (Validate != null && !Validate(this, BoundModel, ref value, form)) return false;
			Text = value;
			return true;
		
		}

		protected virtual void onValidateSucceeded()
		{
			// Nothing is written when no model is bound or nothing is selected.
			if (BoundModel == null || SelectedIndex < 0) return;

			Type propType = binder.GetPropertyType(AttributeName);

			// The key at the selected position in the option order is what gets stored, not the
			// caption.
			string key = listOptions.GetKeyByIndex(SelectedIndex);		
			if (propType != null && propType.IsEnum)
			{
				Enum enumValue = null;
				try
				{
					// Enum properties get the key parsed case-insensitively as a member name or
					// number. If parsing throws, enumValue stays null and null is passed to the
					// binder.
					enumValue = (Enum)Enum.Parse(propType, key,true);
				}
				catch { }
				binder.SetPropertyValue(AttributeName, enumValue);
			}
			else
			{
				binder.SetPropertyValue(AttributeName, listOptions.GetKeyByIndex(SelectedIndex));
			}
		}


	
		/// <summary>
		/// Runs the same two steps as the Validating and Validated path, for use outside focus
		/// changes.
		/// </summary>
		public bool PerformValidate()
		{
			if (!onValidate()) return false;
			onValidateSucceeded(); 
			return true;
		}


		private void onExitRequested(QuarofenControlExitMode exitMode)
		{
			// The mode is stored before the event is raised, so handlers can read ExitMode.
			this.exitMode = exitMode;
			if (ExitRequested != null) ExitRequested(this, exitMode);
		}

		public event ModelExitRequestingHandler ExitRequested;
		public QuarofenControlExitMode ExitMode { get { return exitMode; } }



		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			changeColor();
		}


		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			changeColor();
		}

		/// <summary>
		/// A disabled control takes 95% of each channel of the parent's colour, so 200,200,200
		/// becomes 190,190,190. With no parent it uses ControlLight. A focused control uses light
		/// yellow, or plain Window in grid mode. Otherwise it uses Window.
		/// </summary>
		private void changeColor()
		{						
			Color color;

			if ( ! Enabled)
			{
				if (Parent == null)
				{
					color = Color.FromKnownColor(KnownColor.ControlLight);					
				}
				else
				{
					const float factor = 0.95F;
					color = Color.FromArgb((int)(Parent.BackColor.R * factor), (int)(Parent.BackColor.G * factor), (int)(Parent.BackColor.B * factor));
				}			
			}
			else if (Focused)
			{
				if (GridCellBehaviour)
				{
					color = Color.FromKnownColor(KnownColor.Window);
				}
				else
				{
					color = Color.FromArgb(255, 255, 192);
				}
			}
			else
			{
				color = SystemColors.Window;
			}
		
			
			BackColor = color;			
			ForeColor = Color.FromKnownColor( KnownColor.WindowText);

		}


	}




	
}
