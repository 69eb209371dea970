/*
 * A list box bound through a ReflectionBinder to one model property, named by AttributeName, that
 * shows captions from ListOptions. Binding, unbinding or a change to that property maps the stored
 * value to a caption and selects it. When the user changes the selection, the Validate event runs
 * and the selected option's key is written back, parsed into an enum if the property is an enum
 * type. Return raises ExitRequested instead of reaching the list's own key handling.
 */
using System;
using System.Windows.Forms;
using EvriRio.DataBinding;
using System.ComponentModel;
using System.Drawing;

namespace EvriRio
{
	public class QuarofenListBox : ListBox, IBindingControl, IValidatingModelControl, IExitRequestingModelControl
	{
		public string AttributeName;
		private ReflectionBinder binder;
		protected QuarofenDropDownListOptions listOptions = new QuarofenDropDownListOptions();
		private bool loadingValue;
		private QuarofenControlExitMode exitMode;

		public QuarofenListBox()
		{
			DrawMode = DrawMode.OwnerDrawVariable;
			ItemHeight = (int) (QuarofenControls.CharHeight - 4.0f);

			binder = new ReflectionBinder();
			binder.PropertyChanged += new PropertyChangedEventHandler(binder_PropertyChanged);
			binder.AfterBind += new EventHandler(binder_AfterBind);
			binder.AfterUnbind += new EventHandler(binder_AfterUnbind);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();

			// DrawItem can arrive with Index -1 when the list is empty, so the index is checked
			// before Items is read. Background and focus rectangle are drawn either way.
			if (e.Index >= 0 && e.Index < Items.Count)
			{
				string s = Cv.ToString(Items[e.Index]);
				Brush b = ((e.State & DrawItemState.Selected) != 0) ? System.Drawing.SystemBrushes.HighlightText : System.Drawing.SystemBrushes.WindowText;
				e.Graphics.DrawString(s, this.Font, b, e.Bounds);
			}

			e.DrawFocusRectangle();
		}

		#region IBindingControl implementation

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

		private void binder_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == AttributeName)
			{
				refreshData();
			}
		}

		private void binder_AfterBind(object sender, EventArgs e)
		{
			refreshData();
		}

		private void binder_AfterUnbind(object sender, EventArgs e)
		{
			refreshData();
		}

		public QuarofenDropDownListOptions ListOptions
		{
			get { return listOptions; }
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			// Captions are added in key order only while the list is empty, so options added after
			// the first fill never appear.
			if (Items.Count == 0 && listOptions.Count > 0)
			{
				foreach (var key in listOptions.Keys)
				{
					Items.Add(listOptions[key]);
				}
			}
			
			base.OnLayout(levent);
		}
		#endregion

		private void refreshData()
		{
			// With no model bound, including right after Unbind, the selection is cleared.
			if (BoundModel == null)
			{
				this.SelectedIndex = -1;
				return;
			}

			string value = Cv.ToString(binder.GetPropertyValue(AttributeName));

			string caption = null;
			// Lookup tries the exact value, then upper case, then lower case. A stored "yes"
			// matches key "YES" on the second try, and with no match the caption stays null.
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

		#region Validation

		protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
		{
			if (!onValidate())
			{
				e.Cancel = true;
				return;
			}

			base.OnValidating(e);
		}

		protected override void OnValidated(EventArgs e)
		{
			onValidateSucceeded();
			base.OnValidated(e);
		}

		public event QuarofenListBoxValidateHandler Validate;

		public bool PerformValidate()
		{
			if (!onValidate())
			{
				return false;
			}

			onValidateSucceeded();
			return true;
		}

		#endregion

		#region Exit

		protected override bool IsInputKey(Keys keyData)
		{
			// Claiming Return as an input key makes it reach OnKeyDown instead of being processed
			// as a dialog key by the form.
			if (keyData == Keys.Return)
			{
				return true;
			}

			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			Keys key = e.KeyData;

			if (key == Keys.Return)
			{
				onExitRequested(QuarofenControlExitMode.Default);
				e.Handled = true;
				e.SuppressKeyPress = true;
				return;
			}

			base.OnKeyDown(e);
		}

		private void onExitRequested(QuarofenControlExitMode exitMode)
		{
			// Stored before the event is raised so that handlers can read ExitMode.
			this.exitMode = exitMode;
			if (ExitRequested != null)
			{
				ExitRequested(this, exitMode);
			}
		}

		public event ModelExitRequestingHandler ExitRequested;

		public QuarofenControlExitMode ExitMode
		{
			get { return exitMode; }
		}

		#endregion

		#region Value setting

		private void loadCaption(string caption)
		{
			// Set during programmatic selection so that OnSelectedIndexChanged does not validate
			// and write the value it just read back to the model. The finally block clears it even
			// if selection throws.
			loadingValue = true;
			try
			{
				int selectedIndex = -1;
				for (int i = 0; i < Items.Count; i++)
				{
					if (Cv.ToString(Items[i]) == caption)
					{
						selectedIndex = i;
						break;
					}
				}

				this.SelectedIndex = selectedIndex;
			}
			finally
			{
				loadingValue = false;
			}
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);

			if (!loadingValue)
			{
				PerformValidate();
			}
		}
		
		protected virtual bool onValidate()
		{
			var form = FindForm();
			string text = this.Text;
			// A Validate handler can rewrite the text through ref, or return false to cancel and
			// skip writing to the model.
			if (Validate != null && !Validate(this, BoundModel, ref text, form))
			{
				return false;
			}

			this.Text = text;
			return true;
		}
		
		protected virtual void onValidateSucceeded()
		{
			if (BoundModel == null)
			{
				return;
			}

			Type enumType = binder.GetPropertyType(AttributeName);
			string keyName = listOptions.GetKeyByIndex(this.SelectedIndex);

			if (enumType != null && enumType.IsEnum)
			{
				Enum enumValue = null;
				try
				{
					// The selected key is parsed ignoring case. If parsing fails, null is passed
					// to SetPropertyValue.
					enumValue = (Enum) Enum.Parse(enumType, keyName, true);
				}
				catch
				{
				}

				binder.SetPropertyValue(AttributeName, enumValue);
			}
			else
			{
				binder.SetPropertyValue(AttributeName, listOptions.GetKeyByIndex(this.SelectedIndex));
			}
		}

		#endregion
		
	}
}
