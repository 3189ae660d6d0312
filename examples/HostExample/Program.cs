/*
 * Runs a WPF window that hosts the adaptive view. Once the window has a handle, it creates the
 * view and writes the user's actions and commands to the console. It then builds a toolbar by
 * passing HostUpdate objects to the view instance, and each HostUpdate pairs its flat attribute
 * array into names and values as it is read. Whenever the window size changes, the view is resized
 * to the window's width at a fixed height, and it is terminated when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using libAdaptiveUIWPF.Controllers.COMWrapper;
using libAdaptiveUIWPF.Interfaces;
using libAdaptiveUIWPF.Marshalling;

namespace HostExample
{
    /// <summary>
    /// One update of the host: an operation on the view tree with its attributes.
    /// </summary>
    class HostUpdate : IAtomicUpdateData
    {
        /// <summary>
        /// Relative position code 1 places each new widget last among its parent's children, so
        /// widgets appear in the order they are inserted.
        /// </summary>
        const uint LAST = 1;
        readonly UpdateOperation _operation;
        readonly string _target;
        readonly string _parent;
        readonly string[] _attributes;

        /// <param name="attributes">Attribute names and values, one after the other.</param>
        public HostUpdate(UpdateOperation operation, string target, string parent, params string[] attributes)
        {
            _operation = operation;
            _target = target;
            _parent = parent;
            _attributes = attributes;
        }

        public uint getOperation() { return (uint)_operation; }
        public uint getRelativePosition() { return LAST; }
        public string getTarget() { return _target; }
        public string getParent() { return _parent; }
        public string getSibling() { return string.Empty; }
        /// <summary>
        /// Integer division pairs up the array, so an odd trailing entry is dropped: three strings
        /// give one attribute.
        /// </summary>
        public uint getAttributeCount() { return (uint)_attributes.Length / 2; }

        public void getAttributeAsString(uint index, ref string name, ref string value)
        {
            // Index 1 reads entries 2 and 3, which are the second name and its value.
            name = _attributes[2 * index];
            value = _attributes[2 * index + 1];
        }

        /// <summary>
        /// There is nothing to release, and the reader disposes the update once it has copied every
        /// value.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>
    /// The host's window: it gives the view its window handle, builds a toolbar through updates
    /// and writes what the user does to the console.
    /// </summary>
    class HostWindow : Window, IWPFViewHost
    {
        const int TOOLBAR_HEIGHT = 48;
        /// <summary>
        /// This stays null until SetWPFViewInstance is called, which is why the SizeChanged handler
        /// checks it.
        /// </summary>
        IWPFViewInstance _view;

        public HostWindow()
        {
            Title = "libAdaptiveUIWPF host example";
            Width = 640;
            Height = 200;
            SourceInitialized += HostWindow_SourceInitialized;
            SizeChanged += HostWindow_SizeChanged;
            Closed += HostWindow_Closed;
        }

        public void GetHostHwnd(ref IntPtr hwndHost)
        {
            hwndHost = new WindowInteropHelper(this).Handle;
        }

        public void SetWPFViewInstance(IWPFViewInstance viewInstance)
        {
            _view = viewInstance;
        }

        /// <summary>
        /// This runs once the window's handle exists, which GetHostHwnd needs to hand a valid
        /// handle to the view.
        /// </summary>
        void HostWindow_SourceInitialized(object sender, EventArgs e)
        {
            WPFView view = new WPFView(this);
            view.Controller.OnAction += data => Console.WriteLine("action {0} {1}", data.Action, data.Parameter);
            view.Controller.CommandAction += (command, data) => Console.WriteLine("command {0} {1}", command, data);

            // The toolbar has an empty parent, which is the case where an insert makes the element
            // the root. Each later update names its parent by a name attribute given earlier:
            // toolbar1, then panel1.
            _view.PerformUpdate(new HostUpdate(UpdateOperation.Insert, "toolbar", "", "name", "toolbar1"));
            _view.PerformUpdate(new HostUpdate(UpdateOperation.Insert, "panel", "toolbar1", "name", "panel1", "separated", "true"));
            _view.PerformUpdate(new HostUpdate(UpdateOperation.Insert, "button", "panel1",
                "name", "bold", "feature_id", "com.example.feature.bold", "tooltip", "Bold"));
            _view.PerformUpdate(new HostUpdate(UpdateOperation.Insert, "button", "panel1",
                "name", "italic", "feature_id", "com.example.feature.italic", "tooltip", "Italic"));
            _view.PerformUpdate(new HostUpdate(UpdateOperation.Insert, "button", "panel1",
                "name", "clear", "feature_id", "com.example.feature.clear", "tooltip", "Clear", "style", "label:basic", "title", "Clear all"));
            _view.PerformUpdate(new HostUpdate(UpdateOperation.Insert, "slider", "panel1",
                "name", "size", "feature_id", "com.example.feature.size", "tooltip", "Size",
                "value_min", "0", "value_max", "100", "value_num_increments", "11", "value", "50"));
            // The height stays fixed at TOOLBAR_HEIGHT while the width follows the window.
            _view.Refresh();
            _view.Resize((int)ActualWidth, TOOLBAR_HEIGHT);
        }

        void HostWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_view != null)
                _view.Resize((int)ActualWidth, TOOLBAR_HEIGHT);
        }

        void HostWindow_Closed(object sender, EventArgs e)
        {
            _view.Terminate();
        }
    }

    static class Program
    {
        /// <summary>
        /// WPF needs its UI thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            new Application().Run(new HostWindow());
        }
    }
}
