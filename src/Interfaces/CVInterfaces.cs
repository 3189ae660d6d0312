using System.Windows;
using System.Windows.Media;
using libAdaptiveUIWPF.Controllers;
using libAdaptiveUIWPF.Widgets;

namespace libAdaptiveUIWPF.Interfaces
{
	/////////////////////////////////////////////////////////////////////////////////
	//
	// Themes:  Provide a mechanism to modify the appearance of Panels
	//
	/////////////////////////////////////////////////////////////////////////////////
	public interface IPanelWidgetTheme
	{
		/// <summary>
		/// All values are read-only; after the theme changes, call UpdateThemeProperties to
		/// recompute them.
		/// </summary>
		Thickness WidgetMargins
		{
			get;
		}

		CornerRadius WidgetCorners
		{
			get;
		}

		Thickness WidgetPanelBorders
		{
			get;
		}

		Brush WidgetPanelBorderBrush
		{
			get;
		}

		Thickness WidgetInteriorBorders
		{
			get;
		}

		Brush WidgetInteriorBorderBrush
		{
			get;
		}

		Brush WidgetInteriorFill
		{
			get;
		}

		void UpdateThemeProperties();
	}

	/////////////////////////////////////////////////////////////////////////////////
	//
	// Support popup tool groups
	//
	/////////////////////////////////////////////////////////////////////////////////
	public enum PopupAction : int
	{
		/// <summary>
		/// Zero value, so an unset action means no popup change.
		/// </summary>
		POPUP_NONE_OP,	// default value of the enum
		POPUP_SHOW,			/// Display popup
		POPUP_DISMISS		/// Dismiss popup
	}

	public interface IPopupContentProvider : ICVElement
	{
		CVController Controller
		{
			get;
			set;
		}

		/// <summary>
		/// Panel shown inside the popup; ReleasePanel gives it up so it can be shown somewhere
		/// else.
		/// </summary>
		CVPanel PopupPanel
		{
			get;
		}

		void ReleasePanel();
	}

	// This interface is applicable to a panel that is needs to notify sub-panel status
	public interface IPopupNotifier
	{
		/// <summary>
		/// The parent popup argument lets nested popups be shown or dismissed in chain order.
		/// </summary>
		void PopupStatusShouldChange(HostPopup popup, PopupAction action, HostPopup parent);
		
		HostPopup ParentPopup
		{
			get;
			set;
		}
	}

	/////////////////////////////////////////////////////////////////////////////////
	//
	// Support UIColorWell
	//
	/////////////////////////////////////////////////////////////////////////////////
	public delegate void ColorChangedHandler(IColorBoxHost sender, Color newColor);

	/// <summary>
	/// Raises ColorChanged when SelectedColor changes so that clients implementing IColorBoxClient
	/// can follow it.
	/// </summary>
	public interface IColorBoxHost
	{
		event ColorChangedHandler ColorChanged;

		Color SelectedColor
		{
			get;
			set;
		}
	}
	public interface IColorBoxClient
	{
		void OnColorChanged(IColorBoxHost sender, Color newColor);
	}
}
