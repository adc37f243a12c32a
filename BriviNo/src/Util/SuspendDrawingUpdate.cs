using System;
using System.Windows.Forms;

namespace BriviNo.Util
{
	/// <summary>
	/// Holds back the layout of a control while many of its children change; Dispose lays it out
	/// and redraws it once.
	/// </summary>
	public sealed class SuspendDrawingUpdate : IDisposable
	{
		private readonly Control Control;

		public SuspendDrawingUpdate(Control _Control)
		{
			Control = _Control;
			Control.SuspendLayout();
		}

		public void Dispose()
		{
			Control.ResumeLayout(true);
			Control.Invalidate(true);
		}
	}
}
