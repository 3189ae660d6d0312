using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace libAdaptiveUIWPF.Controllers.COMWrapper
{
	/// <summary>
	/// This interface is implemented by the managed container (AIRT client) WPFViewHost, to
	/// provide the following functionality:
	/// 1. Getting hwnd of WPFViewHostContainer (which in turn will be used to draw on)
	/// 2. Passing the WPFViewInstance to the container
	/// The lifecycle of the managed container.
	/// </summary>
	[Guid("DB49DC00-61C3-4587-986D-2556e7D46276")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IWPFViewHost
	{
		/// <summary>
		/// The host writes the window handle into the ref argument; the caller must pass a variable
		/// it can read back after the call.
		/// </summary>
		void GetHostHwnd(ref IntPtr hwndHost);

		/// <summary>
		/// Hands over the view instance so the container can later drive Resize, PerformUpdate,
		/// Refresh and finally Terminate on it.
		/// </summary>
		void SetWPFViewInstance(IWPFViewInstance viewInstance);
	}

	/// <summary>
	/// The major purpose of this interface is to provide resize, terminate, and to perform
	/// update functionality to the WPFViewInstance.
	/// The lifecycle of the VM_ViewInstance is supposed to be managed by the container via the
	/// Terminate method.
	/// Refresh method is meant for now to be called from AIR to cause the view to draw on demand. This allows for the AIRT IWPFView abstraction to work for C++/CLI/C# both sides.
	/// </summary>
	[Guid("F5E463B1-EA33-4F93-B655-8A295BE91213")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IWPFViewInstance
	{
		/// <summary>
		/// Called by the container whenever the host area changes size; the values are the new
		/// extent to lay the view out in.
		/// </summary>
		void Resize(int x, int y);

		/// <summary>
		/// Ends the instance's life; the container owns this call, so no other member should be
		/// used on the instance afterwards.
		/// </summary>
		void Terminate();

		/// <summary>
		/// Applies one operation from the host; the data object carries its own Dispose, so release
		/// it once it has been read.
		/// </summary>
		void PerformUpdate(Interfaces.IAtomicUpdateData data);

		void Refresh();
	}
}
