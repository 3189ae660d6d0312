namespace libAdaptiveUIWPF.Marshalling
{
	/// <summary>
	/// One named attribute of an element, with its value as text; the type names how the value is
	/// to be read ("bool", "int", "double" or "UnicodeString").
	/// </summary>
	public class XAttributeData
	{
		public XAttributeData(string type, string name, string value)
		{
			Type = type;
			Name = name;
			Value = value;
		}

		public string Type
		{
			get;
			private set;
		}

		public string Name
		{
			get;
			private set;
		}

		public string Value
		{
			get;
			private set;
		}
	}
}
