using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Threading;
using libAdaptiveUIWPF.Interfaces;
using libAdaptiveUIWPF.Marshalling;
using libAdaptiveUIWPF.Widgets;

namespace libAdaptiveUIWPF.Controllers
{
    /// <summary>
    /// Sits between the host and the element tree: it applies the host's updates to the tree on
    /// the view's dispatcher, and raises OnAction and CommandAction for what the user does.
    /// </summary>
    public class CVController : ICVController
    {
        Dispatcher _dispatcher;
        Queue<XUpdateData> _pendingUpdates = new Queue<XUpdateData>();
        ICVRootElement _rootElement;

        /// <summary>
        /// Updates are applied on the dispatcher of the thread that shows the view.
        /// </summary>
        public CVController(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Raised when an insert with no parent makes a new root element.
        /// </summary>
        public event EventHandler RootElementChanged;

        /// <summary>
        /// The element the view shows; null until the host inserts one with no parent.
        /// </summary>
        public ICVRootElement RootElement
        {
            get { return _rootElement; }
        }

        #region ICVController

        public event ActionNotifyDelegate OnAction;
        public event CommandActionNotifyDelegate CommandAction;

        /// <summary>
        /// The host object is read (and disposed) at once; the update is applied on the
        /// dispatcher, or earlier by ApplyPendingUpdates.
        /// </summary>
        public void QueueUpdate(IAtomicUpdateData data)
        {
            XUpdateData update = new XUpdateData(data);
            lock (_pendingUpdates)
            {
                _pendingUpdates.Enqueue(update);
            }
            _dispatcher.BeginInvoke(new Action(ApplyPendingUpdates));
        }

        /// <summary>
        /// Applies every queued update, each unless the root refuses it, then lays out the tree
        /// and runs the animations that the batch registered.
        /// </summary>
        public void ApplyPendingUpdates()
        {
            List<XUpdateData> batch;
            lock (_pendingUpdates)
            {
                if (_pendingUpdates.Count == 0)
                    return;
                batch = new List<XUpdateData>(_pendingUpdates);
                _pendingUpdates.Clear();
            }

            foreach (XUpdateData update in batch)
            {
                if (_rootElement != null && !_rootElement.ValidateUpdateData(update))
                    continue;

                switch (update.Operation)
                {
                    case UpdateOperation.Insert:
                        InsertElement(update);
                        break;
                    case UpdateOperation.Remove:
                        RemoveElement(update);
                        break;
                    case UpdateOperation.UpdateAttributes:
                        ICVElement element = FindElement(update.Target);
                        foreach (DictionaryEntry attribute in update.ElementData.Attributes)
                            element.ReplaceAttribute((XAttributeData)attribute.Value);
                        break;
                }
            }

            LayoutController.Instance.RefreshLayout();
            AnimationController.Instance.DoAnimation();
        }

        public void ConnectElement(ICVElement element)
        {
            element.ElementClicked += OnElementClick;
            element.ElementSelected += OnElementSelect;
            _rootElement.CustomizeMode += element.OnCustomizeMode;
            if (element is IPopupContentProvider)
                (element as IPopupContentProvider).Controller = this;
            if (element == _rootElement)
                _rootElement.CustomizeView += OnCustomizeView;
        }

        public void DisconnectElement(ICVElement element)
        {
            element.ElementClicked -= OnElementClick;
            element.ElementSelected -= OnElementSelect;
            _rootElement.CustomizeMode -= element.OnCustomizeMode;
            if (element is IPopupContentProvider)
                (element as IPopupContentProvider).Controller = null;
            if (element == _rootElement)
                _rootElement.CustomizeView -= OnCustomizeView;
        }

        /// <summary>
        /// Arguments holding a "command_id" go out as that command with the arguments' text;
        /// all others as an action.
        /// </summary>
        public void OnElementClick(ICVElement sender, HybridDictionary arguments)
        {
            XActionData action = new XActionData(sender.ElementName, arguments);
            if (arguments.Contains(AttributeName.COMMAND_ID_NAME))
            {
                if (CommandAction != null)
                    CommandAction(((XAttributeData)arguments[AttributeName.COMMAND_ID_NAME]).Value, action.Parameter);
                return;
            }

            if (OnAction != null)
                OnAction(action);
        }

        public void OnElementSelect(object sender, EventArgs e)
        {
            if (OnAction != null)
                OnAction(new XActionData(((ICVElement)sender).ElementName, new HybridDictionary()));
        }

        #endregion

        /// <summary>
        /// A customize change (a widget moved while customizing) goes to the host as the
        /// "control_position" command.
        /// </summary>
        void OnCustomizeView(ICVRootElement sender, string changeset)
        {
            if (CommandAction != null)
                CommandAction(CmdArgumentName.CTRL_POSITION_ARG_NAME, changeset);
        }

        /// <summary>
        /// Creates the widget kind that the target names; with no parent it becomes the root.
        /// </summary>
        void InsertElement(XUpdateData update)
        {
            ICVElement element = CreateElement(update.Target, update.ElementData);
            if (update.Parent.Length == 0)
            {
                _rootElement = (ICVRootElement)element;
                ConnectElement(element);
                element.FinialInitialization();
                if (RootElementChanged != null)
                    RootElementChanged(this, new EventArgs());
                return;
            }

            ICVParent parent = (ICVParent)FindElement(update.Parent);
            ICVElement sibling = update.Sibling.Length > 0 ? parent.FindElementByName(update.Sibling, true) : null;
            parent.AddChildElement(element, sibling, update.RelativePosition);
            ConnectElement(element);
            element.FinialInitialization();
        }

        void RemoveElement(XUpdateData update)
        {
            ICVParent parent = (ICVParent)FindElement(update.Parent);
            ICVElement removed = parent.RemoveChildElement(update.Target);
            if (removed == null)
                throw new AdaptiveHierarchyException(update.Target, "The element is not a child of " + update.Parent);
            DisconnectElement(removed);
        }

        /// <summary>
        /// Finds the element from the root, and among the toolbar's widget groups.
        /// </summary>
        ICVElement FindElement(string name)
        {
            ICVElement element = _rootElement == null ? null : _rootElement.FindElementByName(name, false);
            if (element == null && _rootElement is CVToolBar)
                element = (_rootElement as CVToolBar).FindElementInGroupByName(name);
            if (element == null)
                throw new AdaptiveHierarchyException(name, "No element of that name in the view");
            return element;
        }

        static ICVElement CreateElement(string kind, XElementData data)
        {
            switch (kind)
            {
                case "toolbar":
                    return new CVToolBar(data);
                case "panel":
                    return new CVPanel(data);
                case "button":
                    return new CVButton(data);
                case "slider":
                    return new CVSlider(data);
                case "colorpicker":
                    return new CVColorPicker(data);
                case "popup":
                    return new CVPopup(data);
                case "group":
                    return new CVWidgetsGroup(data);
                case "customize":
                    return new CVCustomizeDialog(data);
            }
            throw new AdaptiveHierarchyException(data.GetElementValue(AttributeName.NAME_ATTRIBUTE_NAME), "Unknown widget kind " + kind);
        }
    }
}
