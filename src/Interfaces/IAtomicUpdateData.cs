using System;
using System.Runtime.InteropServices;

namespace libAdaptiveUIWPF.Interfaces
{
	/// <summary>
	/// Update data marshalled from the parent application describing a single operation
	/// on the view tree.
	/// </summary>
	[Guid("39646E9E-ABC7-4796-B095-635DCC99A4A6")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IAtomicUpdateData
	{
		/// <summary>
		/// Methods are called in vtable order over IUnknown, so their declaration order must match
		/// the native interface exactly.
		/// </summary>
		uint getOperation();

		uint getRelativePosition();

		/// <summary>
		/// Strings come back as BSTRs, so the marshaller converts and frees them.
		/// </summary>
		[return: MarshalAs(UnmanagedType.BStr)]
		string getTarget();

		[return: MarshalAs(UnmanagedType.BStr)]
		string getParent();

		[return: MarshalAs(UnmanagedType.BStr)]
		string getSibling();

		uint getAttributeCount();

		/// <summary>
		/// Valid indexes run from 0 to getAttributeCount() minus 1; name and value are written back
		/// through the ref arguments.
		/// </summary>
		void getAttributeAsString(uint index, [MarshalAs(UnmanagedType.BStr)] ref string name, [MarshalAs(UnmanagedType.BStr)] ref string value);

		void Dispose();
	}
}
