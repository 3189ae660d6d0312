namespace libAdaptiveUIWPF
{
	/// <summary>
	/// Contains all argumentName that are being set in the AIR Command action arguments.
	/// </summary>
	public static class CmdArgumentName
	{
		/// <summary>
		/// Keys in the argument dictionaries sent with command actions, so they must match what the
		/// host reads.
		/// </summary>
		public const string R2L_ARG_NAME = "R2L";
		public const string NAME_OVERRIDE_ARG_NAME = "name_override";

		public const string DISMISS_POPUP = "dismiss_popup";
		public const string POPUP_DISMISS_ARG_NAME = "popupdismiss";
		public const string SHOW_POPUP_ARG_NAME = "show_popup";

		/** Customization **/
		public const string START_CUSTOMIZE_ARG_NAME = "customize";
		/// <summary>
		/// Differs from the start key by one letter: "customize" begins customization and
		/// "customized" ends it.
		/// </summary>
		public const string END_CUSTOMIZE_ARG_NAME = "customized";
		public const string CTRL_POSITION_ARG_NAME = "control_position";
		/** End Customization **/

		public const string REDRAW_ARG_NAME = "redraw";
	}
}
