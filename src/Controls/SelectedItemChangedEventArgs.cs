/*
 * Declares the sender-plus-arguments delegate for SelectedItemChangedEventArgs events.
 */
namespace libAdaptiveUIWPF.Controls
{
	public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);
}
