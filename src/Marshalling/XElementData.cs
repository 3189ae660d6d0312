using System.Collections.Specialized;

namespace libAdaptiveUIWPF.Marshalling
{
	/// <summary>
	/// The data of one widget: its XAttributeData keyed by attribute name.
	/// </summary>
	public class XElementData
	{
		/// <summary>
		/// Key of the attribute that names the element.
		/// </summary>
		private const string NAME_ATTRIBUTE = "name";

		private HybridDictionary _attributes = new HybridDictionary();

		public HybridDictionary Attributes
		{
			get { return _attributes; }
		}

		/// <summary>
		/// The "name" attribute, or null when the element has none.
		/// </summary>
		public XAttributeData ElementName
		{
			get { return GetAttribute(NAME_ATTRIBUTE, _attributes); }
		}

		/// <summary>
		/// The attribute's value, or string.Empty when the element has no such attribute.
		/// </summary>
		public string GetElementValue(string name)
		{
			XAttributeData attribute = GetAttribute(name, _attributes);
			return attribute != null ? attribute.Value : string.Empty;
		}

		/// <summary>
		/// The attribute of that name, or null when there is none.
		/// </summary>
		public static XAttributeData GetAttribute(string name, HybridDictionary attributes)
		{
			return attributes[name] as XAttributeData;
		}
	}
}
