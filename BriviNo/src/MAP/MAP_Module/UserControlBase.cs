/*
 * Base user control that raises Shown once, the first time the control becomes visible at run
 * time. It also exposes the designer's Language property under a MAP-specific type converter.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;

namespace BriviNo.MAP.MAP_Module
{
	public class UserControlBase : UserControl
	{
		private bool IsShown;
		[TypeConverter(typeof(CultureInfoConverterMAP))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CultureInfo LanguageMAP
		{
			// Goes through TypeDescriptor because Language is not a member of UserControl; the
			// result is null if no such property is registered.
			get => TypeDescriptor.GetProperties(this)["Language"]?.GetValue(this) as CultureInfo;
			set => TypeDescriptor.GetProperties(this)["Language"]?.SetValue(this, value);
		}

		public event EventHandler Shown;

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			if (Visible && !IsShown && !DesignMode)
			{
				// Set before raising the event, so visibility toggles during or after handlers
				// never raise Shown again.
				IsShown = true;
				OnShown(EventArgs.Empty);
			}
		}

		protected virtual void OnShown(EventArgs e)
		{
			Shown?.Invoke(this, e);
		}
	}
}
