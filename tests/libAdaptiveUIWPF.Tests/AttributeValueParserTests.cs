/*
 * Checks AttributeValueParser's typed readers against XElementData built from name and value
 * pairs. Each test reads attributes that are present, missing, and malformed or empty, and expects
 * either the parsed value or the given default.
 */
using System.Globalization;
using libAdaptiveUIWPF.Helpers;
using libAdaptiveUIWPF.Marshalling;
using Xunit;

namespace libAdaptiveUIWPF.Tests
{
    /// <summary>
    /// Each kind: a value is parsed, a missing or bad one gives the default.
    /// </summary>
    public class AttributeValueParserTests
    {
        /// <summary>
        /// Arguments alternate name then value, so i steps by two.
        /// </summary>
        static XElementData Data(params string[] namesAndValues)
        {
            var data = new XElementData();
            for (int i = 0; i < namesAndValues.Length; i += 2)
                data.Attributes[namesAndValues[i]] = new XAttributeData("UnicodeString", namesAndValues[i], namesAndValues[i + 1]);
            return data;
        }

        [Fact]
        public void ParseDouble()
        {
            var data = Data("value_max", "250", "value_min", "low");

            Assert.Equal(250.0, AttributeValueParser.ParseDouble(data, "value_max", 100));
            Assert.Equal(7.0, AttributeValueParser.ParseDouble(data, "value", 7));
            // "low" is not a number, so the default 0 comes back.
            Assert.Equal(0.0, AttributeValueParser.ParseDouble(data, "value_min", 0));
        }

        [Fact]
        public void ParseDoubleReadsTheMarkupDecimalPointInAnyCulture()
        {
            // This culture uses a comma as the decimal separator and a dot as the group separator,
            // so "1.5" read in it would mean 15 rather than 1.5.
            var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.NumberFormat.NumberDecimalSeparator = ",";
            culture.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo previous = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = culture;
            try
            {
                Assert.Equal(1.5, AttributeValueParser.ParseDouble(Data("value", "1.5"), "value", 0));
            }
            finally
            {
                // The culture is restored in finally so that a failing assertion does not leave it
                // altered for later tests.
                CultureInfo.CurrentCulture = previous;
            }
        }

        [Fact]
        public void ParseInt()
        {
            var data = Data("size", "2", "bound", "2.5");

            Assert.Equal(2, AttributeValueParser.ParseInt(data, "size", 3));
            Assert.Equal(-1, AttributeValueParser.ParseInt(data, "h_bound", -1));
            // "2.5" is not an integer, so the default 1 is returned rather than a rounded value.
            Assert.Equal(1, AttributeValueParser.ParseInt(data, "bound", 1));
        }

        [Fact]
        public void ParseBool()
        {
            var data = Data("resizable", "True", "separated", "yes");

            // The capitalised "True" counts as true, while "yes" below is not a boolean and gives
            // the default false.
            Assert.True(AttributeValueParser.ParseBool(data, "resizable", false));
            Assert.True(AttributeValueParser.ParseBool(data, "right_align", true));
            Assert.False(AttributeValueParser.ParseBool(data, "separated", false));
        }

        [Fact]
        public void ParseStringTakesAnEmptyValueAsMissing()
        {
            var data = Data("title", "Shapes", "tooltip", "");

            Assert.Equal("Shapes", AttributeValueParser.ParseString(data, "title", "none"));
            Assert.Equal("none", AttributeValueParser.ParseString(data, "target_panel", "none"));
            // An empty value counts as missing, so the default comes back rather than an empty
            // string.
            Assert.Equal("none", AttributeValueParser.ParseString(data, "tooltip", "none"));
        }
    }
}
