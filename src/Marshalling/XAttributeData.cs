namespace libAdaptiveUIWPF.Marshalling
{
	/// <summary>
	/// One named attribute of an element. Its type ("bool", "int", "double" or "UnicodeString")
	/// names the kind of value, which is kept as text.
	/// </summary>
	public class XAttributeData
	{
		public XAttributeData(string type, string name, string value)
		{
			Name = name;
			Value = value;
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
