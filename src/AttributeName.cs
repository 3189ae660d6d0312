/*
 * Gathers attribute names and customization-state values as public string constants, so code that
 * reads or writes attributes can share one spelling. Because they are const, their text is
 * compiled into every assembly that uses them, and changing a value means rebuilding those callers
 * too. The values mix camelCase, snake_case and hyphenated forms, so each must be copied exactly
 * rather than inferred from its constant's name.
 */
namespace libAdaptiveUIWPF
{
	public static class AttributeName
	{
		/// <summary>
		/// Values are not uniformly styled: this one is camelCase, most below are snake_case, and
		/// COLOR_ATTRIBUTE_NAME uses a hyphen.
		/// </summary>
		public const string CAN_DISPLAY_POPUP_ATTRIBUTE_NAME = "canDisplayPopup";
		public const string EDITABLE_ATTRIBUTE_NAME = "editable";
		public const string ICON_ATTRIBUTE_NAME = "icon";
		public const string ICON_SCALE_FACTOR_ATTRIBUTE_NAME = "icon_scale_factor";
		public const string NAME_ATTRIBUTE_NAME = "name";
		public const string SELECTION_ATTRIBUTE_NAME = "selection";
		public const string FOCUS_ATTRIBUTE_NAME = "focus";
		public const string SIZE_ATTRIBUTE_NAME = "size";
		public const string STYLE_ATTRIBUTE_NAME = "style";
		public const string TITLE_ATTRIBUTE_NAME = "title";
		public const string TOOLTIP_ATTRIBUTE_NAME = "tooltip";
		public const string FINGER_BADGE_ATTRIBUTE_NAME = "fingerBadge";
		public const string PEN_BADGE_ATTRIBUTE_NAME = "penBadge";
		public const string VALUE_ATTRIBUTE_NAME = "value";
		public const string VALUE_TYPE_ATTRIBUTE_NAME = "value_type";
		public const string VALUE_MIN_ATTRIBUTE_NAME = "value_min";
		public const string VALUE_MAX_ATTRIBUTE_NAME = "value_max";
		public const string VALUE_REVERSE_DIRECTION = "value_reverse_dir";
		public const string VALUE_NUM_INCREMENTS_ATTRIBUTE_NAME = "value_num_increments";
		public const string VALUE_ATTRIBUTE_ATTRIBUTE_NAME = "value_attribute";
		public const string FEATURE_ID_NAME = "feature_id";
		public const string COMMAND_ID_NAME = "command_id";
		public const string ID_ATTRIBUTE_NAME = "id";
		public const string INPUT_ID_ATTRIBUTE_NAME = "input_id";
		public const string POINTER_ID_ATTRIBUTE_NAME = "pointer_id";

		public const string PANEL_TO_HIDE_TITLE = "panel_to_hide_title";
		public const string BOUND_ATTRIBUTE_NAME = "bound";
		public const string HBOUND_ATTRIBUTE_NAME = "h_bound";
		public const string ORIENTATION_ATTRIBUTE_NAME = "orientation";
		public const string SEPERATED_ATTRIBUTE_NAME = "separated";
		public const string RESIZABLE_ATTRIBUTE_NAME = "resizable";
		/// <summary>
		/// The constant name says ALIGNED, but the value is "right_align".
		/// </summary>
		public const string RIGHT_ALIGNED_ATTRIBUTE_NAME = "right_align";
		/** Customization **/
		public const string CUSTOMIZATION_VISIBILITY = "customization_visibility";
		// none, visible, hidden
		/** End customization **/
		public const string COLOR_ATTRIBUTE_NAME = "color-value";
		/// <summary>
		/// Values with the string_ prefix are separate keys from similar unprefixed ones:
		/// "string_custom_table" and "custom_table" below are two different attributes.
		/// </summary>
		public const string MORE_STRING_ATTRIBUTE_NAME = "string_more";
		public const string RECENT_STRING_ATTRIBUTE_NAME = "string_recentcolors";
		/// <summary>
		/// Differs from COLOR_ATTRIBUTE_NAME ("color-value") in both its suffix and its separator.
		/// </summary>
		public const string CUSTOM_COLOR_ATTRIBUTE_NAME = "custom_color_value";
		public const string REVERSE_IMG_R2L_ATTRIBUTE_NAME = "reverse_image_r2l";
		public const string DONE_BUTTON_ATTRIBUTE_NAME = "string_doneButton";
		public const string RESTORE_DEFAULTS_BUTTON_ATTRIBUTE_NAME = "string_restoreDefaultsButton";
		public const string RESTORE_PRESETS_BUTTON_ATTRIBUTE_NAME = "string_restorePresetsButton";
		public const string TARGET_PANEL_ATTRIBUTE_NAME = "target_panel";
		public const string CANCEL_STRING_ATTRIBUTE_NAME = "string_cancel";
		/// <summary>
		/// The value "string_selecttable" does not contain the TABLE_SIZE words from the constant
		/// name.
		/// </summary>
		public const string TABLE_SIZE_STRING_ATTRIBUTE_NAME = "string_selecttable";
		public const string CUSTOM_TABLE_STRING_ATTRIBUTE_NAME = "string_custom_table";
		public const string CUSTOM_TABLE_ATTRIBUTE_NAME = "custom_table";
		public const string NEED_TIME_SENSITIVE_LAST_MOUSE_EVENT_INFO_ATTRIBUTE_NAME = "need_time_sensitive_last_mouse_event_info";
		public const string LINESTYLE_WEIGHT_STRING_ATTRIBUTE_NAME = "string_linestyle_lineweight";
		public const string LINESTYLE_STYLE_STRING_ATTRIBUTE_NAME = "string_linestyle_linestyle";
		public const string LINESTYLE_START_STRING_ATTRIBUTE_NAME = "string_linestyle_linestart";
		public const string LINESTYLE_END_STRING_ATTRIBUTE_NAME = "string_linestyle_lineend";


		// customization states
		public const string CUSTOMIZATION_VISIBILITY_NONE = "none";
		public const string CUSTOMIZATION_VISIBILITY_VISIBLE = "visible";
		/// <summary>
		/// These three are attribute values rather than names; "none" has the same text as
		/// AttributeValue.NO_FILL_COLOR, so the text alone does not show which meaning is meant.
		/// </summary>
		public const string CUSTOMIZATION_VISIBILITY_HIDDEN = "hidden";
	}
}
