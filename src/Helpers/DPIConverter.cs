using System.Windows;
using System.Windows.Media;

namespace libAdaptiveUIWPF.Helpers
{
	/// <summary>
	/// Converts lengths between device-independent units (96 DPI) and the device pixels of the
	/// screen that shows a visual.
	/// </summary>
	public static class DPIConverter
	{
		/// <summary>
		/// The value in device pixels; unchanged while the visual has no presentation source.
		/// </summary>
		public static double ValueAtNativeDPI(Visual visual, double value, bool horizontal)
		{
			PresentationSource source = PresentationSource.FromVisual(visual);
			if (source == null || source.CompositionTarget == null)
				return value;

			return value * Scale(source.CompositionTarget.TransformToDevice, horizontal);
		}

		/// <summary>
		/// The device pixel value in device-independent units; unchanged while the visual has no
		/// presentation source.
		/// </summary>
		public static double ValueAt96DPI(Visual visual, double value, bool horizontal)
		{
			PresentationSource source = PresentationSource.FromVisual(visual);
			if (source == null || source.CompositionTarget == null)
				return value;

			return value * Scale(source.CompositionTarget.TransformFromDevice, horizontal);
		}

		/// <summary>
		/// The transform's scale along x when horizontal, else along y.
		/// </summary>
		private static double Scale(Matrix transform, bool horizontal)
		{
			return horizontal ? transform.M11 : transform.M22;
		}
	}
}
