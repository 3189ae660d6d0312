using libAdaptiveUIWPF.Interfaces;

namespace libAdaptiveUIWPF.Marshalling
{
	/// <summary>
	/// Operation codes of IAtomicUpdateData.getOperation.
	/// </summary>
	public enum UpdateOperation : uint
	{
		/// <summary>
		/// Create the widget kind named by the target, with the update's attributes.
		/// </summary>
		Insert = 0,
		/// <summary>
		/// Remove the element named by the target from the parent.
		/// </summary>
		Remove = 1,
		/// <summary>
		/// Replace the attributes of the element named by the target.
		/// </summary>
		UpdateAttributes = 2
	}

	/// <summary>
	/// One host update, read out of the host's IAtomicUpdateData. Relative positions are the
	/// codes ContextualViewHelper.AddChildElement reads: 0 first, 1 last, 2 before the sibling,
	/// 3 after it.
	/// </summary>
	public class XUpdateData
	{
		/// <summary>
		/// Reads every value of the host object, then disposes it. A null string from the host is
		/// an empty one.
		/// </summary>
		public XUpdateData(IAtomicUpdateData data)
		{
			Operation = (UpdateOperation)data.getOperation();
			RelativePosition = (int)data.getRelativePosition();
			Target = data.getTarget() ?? string.Empty;
			Parent = data.getParent() ?? string.Empty;
			Sibling = data.getSibling() ?? string.Empty;

			ElementData = new XElementData();
			uint count = data.getAttributeCount();
			for (uint i = 0; i < count; i++)
			{
				string name = string.Empty;
				string value = string.Empty;
				data.getAttributeAsString(i, ref name, ref value);
				ElementData.Attributes[name] = new XAttributeData("UnicodeString", name, value ?? string.Empty);
			}

			data.Dispose();
		}

		public UpdateOperation Operation
		{
			get;
			private set;
		}

		public int RelativePosition
		{
			get;
			private set;
		}

		/// <summary>
		/// For an insert the widget kind to create; for remove and update the element's name.
		/// </summary>
		public string Target
		{
			get;
			private set;
		}

		public string Parent
		{
			get;
			private set;
		}

		public string Sibling
		{
			get;
			private set;
		}

		public XElementData ElementData
		{
			get;
			private set;
		}
	}
}
