namespace libAdaptiveUIWPF
{
	public static class Constants
	{
		/// <summary>
		/// Sizes in device-independent pixels; a standard button is 34 wide with an image of at
		/// most 24, leaving 5 on each side.
		/// </summary>
		public const int ToolBarButtonWidth = 34;
		public const int ToolBarButtonMaxImageSize = 24;
		public const int ToolBarLargeButtonWidth = 48;
		public const int ToolBarTextHeight = 20;


		/////////////////////////////////////////////////////////////////////
		// Important:
		/////////////////////////////////////////////////////////////////////
		// These combo data types must correspond to AIR enum COMBO_DATA_TYPE
		public static class ComboBoxDataTypes
		{
			/// <summary>
			/// Must match the host combo data type names exactly as spelled.
			/// </summary>
			public const string StringType = "string";
			public const string IntegerType = "integer";
			public const string FloatType = "float";
		}

		public static class UserStreams
		{
			/// <summary>
			/// Negative so it cannot collide with a real user stream index.
			/// </summary>
			public const int DefaultUser = -1;
		}

		// Popup constants
		public const double PopupShadowMargins = 10;
		public const double PopupConvexHeight = 20;
		public const double PopupConvexHalfWidth = 10;
		public const double PopupWidgetMargin = 5;
		/// <summary>
		/// A 1-unit stroke moves the arrow tip by 1 in x and y, so offsets are reduced by that
		/// amount.
		/// </summary>
		public const double  PopupPolygonStroke = 1.0; // reduce convex offset calculations by 1 in x/y
		public const  double PopupBtnExtraHeightForText = 20; // extra height to place text below button for horizontal popup bar.

		// distance between the triangle to the button excluding engagement margin
		public const  double PopupDistanceToConvex = 10;

        // position of arrow wrto popup panel.
        public enum popupArrowConvexAt
        {
            /// <summary>
            /// Numbered explicitly because these values are exchanged as integers; zero means the
            /// popup has no arrow.
            /// </summary>
            arrow_none = 0,
            arrow_top_left = 1,
            arrow_top = 2,
            arrow_top_right = 3,
            arrow_bottom_right = 4,
            arrow_bottom = 5,
            arrow_bottom_left = 6,
            arrow_pos7 = 7,
            arrow_pos8 = 8,
            arrow_pos9 = 9,
            arrow_pos10 = 10,
        }
    }
}
