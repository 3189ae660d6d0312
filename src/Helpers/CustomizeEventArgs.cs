using System;

namespace libAdaptiveUIWPF.Helpers
{
	/// <summary>
	/// Raised with CustomizeMode when the root enters or leaves customize mode.
	/// </summary>
	public class CustomizeEventArgs : EventArgs
	{
		public CustomizeEventArgs(bool isCustomizing)
		{
			IsCustomizing = isCustomizing;
		}

		public bool IsCustomizing
		{
			get;
			private set;
		}
	}

	/// <summary>
	/// Raised with DragStarted before a widget's drag (true) and after it (false).
	/// </summary>
	public class DragStartEventArgs : EventArgs
	{
		public DragStartEventArgs(bool isStarting)
		{
			IsStarting = isStarting;
		}

		public bool IsStarting
		{
			get;
			private set;
		}
	}
}
