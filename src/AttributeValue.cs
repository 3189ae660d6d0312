/*
 * Holds one string constant, "none", spelled like CUSTOMIZATION_VISIBILITY_NONE.
 */
namespace libAdaptiveUIWPF
{
	public static class AttributeValue
	{
		public const string NO_FILL_COLOR = "none";
	}
}
