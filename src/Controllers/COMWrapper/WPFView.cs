using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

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

	/// <summary>
	/// The view instance that the host drives: it shows the controller's root element in a child
	/// window of the host's window, and hands the host's updates to the controller. The host's
	/// container subscribes to Controller.OnAction and Controller.CommandAction.
	/// </summary>
	public class WPFView : IWPFViewInstance
	{
		private const int WS_CHILD = 0x40000000;
		private const int WS_VISIBLE = 0x10000000;
		private const int WS_CLIPCHILDREN = 0x02000000;
		private const uint SWP_NOZORDER = 0x0004;
		private const uint SWP_NOACTIVATE = 0x0010;

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

		private HwndSource _hwndSource;
		private CVController _controller;

		/// <summary>
		/// Made on the thread that shows the view, an STA thread: the updates are applied on its
		/// dispatcher.
		/// </summary>
		public WPFView(IWPFViewHost host)
		{
			ExceptionHandlers.RegisterExceptionHandlers();

			IntPtr hwndHost = IntPtr.Zero;
			host.GetHostHwnd(ref hwndHost);
			HwndSourceParameters parameters = new HwndSourceParameters("libAdaptiveUIWPF");
			parameters.ParentWindow = hwndHost;
			parameters.WindowStyle = WS_CHILD | WS_VISIBLE | WS_CLIPCHILDREN;
			_hwndSource = new HwndSource(parameters);

			_controller = new CVController(_hwndSource.Dispatcher);
			_controller.RootElementChanged += Controller_RootElementChanged;

			host.SetWPFViewInstance(this);
		}

		public CVController Controller
		{
			get { return _controller; }
		}

		private void Controller_RootElementChanged(object sender, EventArgs e)
		{
			_hwndSource.RootVisual = (Visual)_controller.RootElement;
		}

		public void Resize(int x, int y)
		{
			SetWindowPos(_hwndSource.Handle, IntPtr.Zero, 0, 0, x, y, SWP_NOZORDER | SWP_NOACTIVATE);
			FrameworkElement root = _hwndSource.RootVisual as FrameworkElement;
			if (root != null)
			{
				root.Width = x;
				root.Height = y;
			}
		}

		public void Terminate()
		{
			_controller.RootElementChanged -= Controller_RootElementChanged;
			_hwndSource.Dispose();
		}

		public void PerformUpdate(Interfaces.IAtomicUpdateData data)
		{
			_controller.QueueUpdate(data);
		}

		/// <summary>
		/// Applies the pending updates now, on the view's thread.
		/// </summary>
		public void Refresh()
		{
			_hwndSource.Dispatcher.Invoke(new Action(_controller.ApplyPendingUpdates));
		}
	}
}
