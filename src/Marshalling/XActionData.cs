using System.Collections;
using System.Collections.Specialized;
using System.Xml.Linq;

namespace libAdaptiveUIWPF.Marshalling
{
	/// <summary>
	/// A user action sent back to the host: the action's name and its parameters. The parameter is
	/// one XML element, &lt;arguments&gt;, holding an &lt;argument name="..." value="..."/&gt; for
	/// every argument, so that any name and value pass unchanged.
	/// </summary>
	public class XActionData
	{
		private const string NAME_OVERRIDE_ARGUMENT = "name_override";
		private const string FEATURE_ID_ARGUMENT = "feature_id";

		/// <summary>
		/// The action is the "name_override" argument's value when present, else the
		/// "feature_id" argument's value, else the element's name.
		/// </summary>
		public XActionData(string elementName, HybridDictionary arguments)
		{
			XElement parameter = new XElement("arguments");
			Action = elementName;
			foreach (DictionaryEntry entry in arguments)
			{
				string value = ((XAttributeData)entry.Value).Value;
				parameter.Add(new XElement("argument", new XAttribute("name", entry.Key), new XAttribute("value", value)));
			}

			if (arguments.Contains(NAME_OVERRIDE_ARGUMENT))
				Action = ((XAttributeData)arguments[NAME_OVERRIDE_ARGUMENT]).Value;
			else if (arguments.Contains(FEATURE_ID_ARGUMENT))
				Action = ((XAttributeData)arguments[FEATURE_ID_ARGUMENT]).Value;

			Parameter = parameter.ToString(SaveOptions.DisableFormatting);
		}

		public string Action
		{
			get;
			private set;
		}

		public string Parameter
		{
			get;
			private set;
		}
	}
}
