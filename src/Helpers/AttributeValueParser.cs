/*
 * Reads a named value from markup element data and returns it as a double, int or bool, or as a
 * string, using the caller's default whenever the value is empty or fails to parse.
 */
using System;
using System.Globalization;
using libAdaptiveUIWPF.Marshalling;


namespace libAdaptiveUIWPF.Helpers
{
	class AttributeValueParser
	{
		public static double ParseDouble(XElementData data, string elementName, double defaultValue)
		{
			// An empty value is treated as absent, so the default is returned without trying to
			// parse.
			if (data.GetElementValue(elementName).Length > 0)
			{
				try
				{
					// The markup always writes a decimal point, whatever the thread's culture.
					return double.Parse(data.GetElementValue(elementName), CultureInfo.InvariantCulture);
				}
				catch (Exception) { }
			}
			return defaultValue;
		}

		public static int ParseInt(XElementData data, string elementName, int defaultValue)
		{
			if (data.GetElementValue(elementName).Length > 0)
			{
				try
				{
					// This parse uses the current thread culture, and a failure such as the
					// overflowing "3000000000" is swallowed so the default is returned.
					return int.Parse(data.GetElementValue(elementName));
				}
				catch (Exception) { }
			}
			return defaultValue;
		}

		public static bool ParseBool(XElementData data, string elementName, bool defaultValue)
		{
			if (data.GetElementValue(elementName).Length > 0)
			{
				try
				{
					return bool.Parse(data.GetElementValue(elementName));
				}
				catch (Exception) { }
			}
			return defaultValue;
		}

		public static string ParseString(XElementData data, string elementName, string defaultValue)
		{
			if (data.GetElementValue(elementName).Length > 0)
			{
				return data.GetElementValue(elementName);
			}
			return defaultValue;
		}
	}
}
