/*
 * A StackPanel that works as a single-choice group of ContentItemButtons and accepts no other
 * child. It hooks each button's Click; a checked click selects that button through SelectedItem,
 * which unchecks the previous one. SelectedItemChanged is raised only for click-driven changes, or
 * with identical arguments when the already-selected button is clicked again. Assigning
 * SelectedItemKey from code selects the matching button without raising the event.
 */
using libAdaptiveUIWPF.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace libAdaptiveUIWPF.Controls
{
    /// <summary>
    /// Interaction logic for OptionsListPanel.xaml
    /// </summary>
    public partial class OptionsListPanel : StackPanel
    {
        public OptionsListPanel()
        {
            InitializeComponent();
        }

        public event SelectedItemChangedEventHandler SelectedItemChanged;

        /// <summary>
        /// Registered as attached but read and written as an ordinary property here, with an empty
        /// default. Bindings and styles write it without calling the CLR setter, so button matching
        /// happens only when SelectedItemKey is assigned in code.
        /// </summary>
        static public DependencyProperty SelectedItemKeyProperty = DependencyProperty.RegisterAttached("SelectedItemKey",
            typeof(String), 
            typeof(OptionsListPanel),
            new FrameworkPropertyMetadata("",FrameworkPropertyMetadataOptions.AffectsRender ));

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            
            // Any child other than a ContentItemButton is taken out again before the exception, so
            // the panel never keeps it. A removal alone passes a null visualAdded.
            if (visualAdded != null && !(visualAdded is ContentItemButton))
            {
                this.Children.Remove(visualAdded as UIElement);
                throw new Exception("Can only add items of type ContentItemButton");
            }

            if (visualAdded is ContentItemButton)
            {
                (visualAdded as ContentItemButton).Click += ContentItemClicked;
            }

            if (visualRemoved is ContentItemButton)
            {
                (visualRemoved as ContentItemButton).Click -= ContentItemClicked;
            }
        }

        /// <summary>
        /// True only while ContentItemClicked assigns SelectedItem, so that assignment is the only
        /// one that raises SelectedItemChanged.
        /// </summary>
        private bool _buttonChecked;
        private void ContentItemClicked(object sender, RoutedEventArgs e)
        {
            ContentItemButton clickedButton = sender as ContentItemButton;
            if (clickedButton == null)
            {
                return;
            }

            // Clicks that leave the button unchecked are ignored.
            if (clickedButton.IsChecked.Value)
            {
                if (_selectedItem != clickedButton)
                {
                    _buttonChecked = true;
                    SelectedItem = sender as ContentItemButton;
                    _buttonChecked = false;
                }
                else if (SelectedItemChanged != null)
                {
                    // Re-clicking the current selection still notifies listeners, with the same
                    // button as both Selected and Unselected.
                    SelectedItemChanged(this, new SelectedItemChangedEventArgs(_selectedItem, _selectedItem)); 
                }
            }   
        }

        public string SelectedItemKey
        {
            get { return (string)GetValue(SelectedItemKeyProperty); }
            set {
                SetValue(SelectedItemKeyProperty, value);
                // Every child is checked, so if several buttons share the key each is selected in
                // turn and the last one wins.
                foreach (var child in Children)
                {
                    if (child is ContentItemButton)
                    {
                        ContentItemButton button = child as ContentItemButton;
                        if (button.ItemKey == value && _selectedItem != button)
                        {
                            SelectedItem = button;
                        }
                    }
                }
            }
        }

        public string AttributeKey { get; set; }

        ContentItemButton _selectedItem;
        public ContentItemButton SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // Captured before the swap so the event can report what was unselected.
                ContentItemButton previous = _selectedItem;
                // Design surface has issue with DependencyProperty values and how they update
                // doing updates by strings. So we exclude this during design time
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    if (_selectedItem != null)
                    {
                        _selectedItem.IsChecked = false;
                    };
                }

                _selectedItem = value;
                // The new button is checked even in design mode, while the old one is unchecked
                // only outside it.
                _selectedItem.IsChecked = true;

                if ((SelectedItemChanged != null) && (previous != _selectedItem) && _buttonChecked)
                {
                    SelectedItemChanged(this, new SelectedItemChangedEventArgs(_selectedItem, previous));
                }
            }
        }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {    
        public ContentItemButton Selected { get; private set; }
        public ContentItemButton Unselected { get; private set; }
        public SelectedItemChangedEventArgs(ContentItemButton selected, ContentItemButton unselected)
        {
            Selected = selected;
            Unselected = unselected;
        }
    }
}
