/*
 * Builds the window once: a DockPanel with the Done button docked at the bottom and a StackPanel
 * of groups filling the rest. The list follows IsVisible. Each time the dialog becomes visible,
 * the list is rebuilt from the parent toolbar's Groups. Each time it is hidden, the list is
 * emptied. Done and the window's close button both only hide the dialog. Most ICVElement members
 * pass to ContextualViewHelper or do nothing, so the dialog never reports clicks or selections to
 * the controller.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using libAdaptiveUIWPF.Helpers;
using libAdaptiveUIWPF.Interfaces;
using libAdaptiveUIWPF.Marshalling;

namespace libAdaptiveUIWPF.Widgets
{
    /// <summary>
    /// The customize dialog, kept by the toolbar, which shows it while customizing. When shown
    /// it lists the toolbar's widget groups, whose widgets the user drags onto the toolbar; Done
    /// hides it, and the toolbar then leaves customize mode.
    /// </summary>
    public class CVCustomizeDialog : Window, ICVElement
    {
        private XElementData _elementData;
        private StackPanel _groupsPanel = new StackPanel();
        private Button _doneButton = new Button();

        public CVCustomizeDialog(XElementData data)
        {
            _elementData = data;
            // This runs only after _elementData is set, because the helper reads the attributes
            // from that field.
            InitializeCommonAttributes();

            Title = AttributeValueParser.ParseString(data, AttributeName.TITLE_ATTRIBUTE_NAME, string.Empty);
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;

            _doneButton.Content = AttributeValueParser.ParseString(data, AttributeName.DONE_BUTTON_ATTRIBUTE_NAME, "Done");
            _doneButton.HorizontalAlignment = HorizontalAlignment.Right;
            _doneButton.Margin = new Thickness(8);
            _doneButton.Click += DoneButton_Click;

            DockPanel content = new DockPanel();
            // The button is added before _groupsPanel, so _groupsPanel is the DockPanel's last
            // child and fills the space left above the button.
            DockPanel.SetDock(_doneButton, Dock.Bottom);
            content.Children.Add(_doneButton);
            content.Children.Add(_groupsPanel);
            Content = content;

            IsVisibleChanged += CVCustomizeDialog_IsVisibleChanged;
        }

        private void DoneButton_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Closing only hides the dialog, so that the toolbar can show it again.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // A closed WPF window cannot be shown again, so the close is cancelled and the window
            // object stays usable.
            e.Cancel = true;
            Hide();
        }

        private void CVCustomizeDialog_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is the new IsVisible value. Show raises true and fills the list; Hide
            // raises false and empties it, so each showing starts from an empty panel.
            if ((bool)e.NewValue)
                ListGroups();
            else
                ClearGroups();
        }

        /// <summary>
        /// Each group's title, then its widgets, which stay in the dialog while it is shown.
        /// </summary>
        private void ListGroups()
        {
            // This relies on the dialog's parent element being the toolbar, which holds the widget
            // groups.
            foreach (CVWidgetsGroup group in (ParentElement as CVToolBar).Groups)
            {
                TextBlock title = new TextBlock();
                title.Text = group.Title;
                title.Margin = new Thickness(8, 8, 8, 2);
                _groupsPanel.Children.Add(title);

                WrapPanel widgets = new WrapPanel();
                widgets.Margin = new Thickness(8, 0, 8, 0);
                // The group's own widgets are placed in this WrapPanel, so while shown they are
                // part of the dialog's visual tree.
                for (int i = 0; i < group.GetChildCount(); i++)
                    widgets.Children.Add(group.GetChild(i) as UIElement);
                _groupsPanel.Children.Add(widgets);
            }
        }

        /// <summary>
        /// Gives the widgets up, so that they can be listed again next time.
        /// </summary>
        private void ClearGroups()
        {
            // A WPF element can belong to only one panel at a time. The widgets are therefore
            // detached from each WrapPanel, not just left inside panels that are dropped.
            foreach (UIElement child in _groupsPanel.Children)
            {
                if (child is WrapPanel)
                    (child as WrapPanel).Children.Clear();
            }
            // After that, the titles and the now-empty WrapPanels are removed.
            _groupsPanel.Children.Clear();
        }

        #region ICVElement implementation

        public ICVParent ParentElement { get; set; }

        public ICVRootElement RootElement
        {
            get { return ContextualViewHelper.GetRoot(this); }
        }

        public void ReplaceAttribute(XAttributeData attribute)
        {
            ContextualViewHelper.ReplaceAttribute(this, attribute);

            // The helper is called for every attribute. Only the title and the Done label are also
            // copied onto the window here.
            if (attribute.Name == AttributeName.TITLE_ATTRIBUTE_NAME)
                Title = attribute.Value;
            else if (attribute.Name == AttributeName.DONE_BUTTON_ATTRIBUTE_NAME)
                _doneButton.Content = attribute.Value;
        }

        public void FinialInitialization()
        {
        }

        public void SetRightToLeft(bool isR2L)
        {
            FlowDirection = isR2L ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        public Size RecommendedSize
        {
            // This is the rendered size, which is 0 by 0 until the window has been laid out.
            get { return new Size(ActualWidth, ActualHeight); }
        }

        public string ElementName
        {
            get { return _elementData.ElementName.Value; }
        }

        public XElementData ElementData
        {
            get { return _elementData; }
        }

        public void InitializeCommonAttributes()
        {
            ContextualViewHelper.InitializeElementAttributes(_elementData, this);
        }

        public bool EnableElement
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public bool? SelectElement
        {
            // The dialog has no selected state, so this always reads false and ignores any value
            // set.
            get { return false; }
            set { }
        }

        /// <summary>
        /// The toolbar's customize mode shows and hides the dialog, so this setter does nothing.
        /// </summary>
        public bool ShowElement
        {
            get { return IsVisible; }
            set { }
        }

        public void OnCustomizeMode(object sender, CustomizeEventArgs args)
        {
        }

        /// <summary>
        /// These accessors drop the handlers that CVController.ConnectElement attaches, so no
        /// action is sent from the dialog.
        /// </summary>
        event EventHandler ICVElement.ElementSelected
        {
            add { }
            remove { }
        }

        event ElementClickedHandler ICVElement.ElementClicked
        {
            add { }
            remove { }
        }

        public string WidgetStyle { get; set; }

        #endregion
    }
}
