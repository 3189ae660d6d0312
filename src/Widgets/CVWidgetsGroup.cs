/*
 * Represents a grouping node in the view tree that keeps its child elements in a list. It exposes
 * group attributes parsed from its element data: a title, a tooltip, a target panel and a panel
 * whose title is hidden. It meets ICVParent by appending children and setting their ParentElement
 * to itself, and it delegates name lookup, id lookup and root discovery to ContextualViewHelper.
 * Its ICVElement members are inert: enable, select and show always read false, setters and event
 * subscriptions are discarded, and the lifecycle callbacks do nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using System.Xml.Linq;

using libAdaptiveUIWPF;
using libAdaptiveUIWPF.Helpers;
using libAdaptiveUIWPF.Interfaces;
using libAdaptiveUIWPF.Marshalling;


namespace libAdaptiveUIWPF.Widgets
{
    public class CVWidgetsGroup : ICVElement, ICVParent
    {
        #region Variables

        private List<ICVElement> children = new List<ICVElement>();

        #endregion

        #region Construction

        public CVWidgetsGroup()
        {
        }
        
        /// <summary>
        /// Each attribute defaults to an empty string when it is absent.
        /// </summary>
        public CVWidgetsGroup(XElementData data)
        {
            _elementData = data;

            Title = AttributeValueParser.ParseString(data, "title", string.Empty);
            Tooltip = AttributeValueParser.ParseString(data, "tooltip", string.Empty);
            TargetPanel = AttributeValueParser.ParseString(data, "target_panel", string.Empty);
            PanelToHideTitle = AttributeValueParser.ParseString(data, "panel_to_hide_title", string.Empty);
        }

        #endregion

        #region Properties

        public string Title { get; private set; }
        public string Tooltip { get; private set; }
        public string TargetPanel { get; private set; }
        public string PanelToHideTitle { get; private set; }

        #endregion

        #region ICVParent
        
        
        
        public ICVParent ParentElement { get; set; } 
        public ICVRootElement RootElement
        {
            get
            {
                return ContextualViewHelper.GetRoot(this);
            }
        }

        
        public System.Windows.Size RecommendedSize { get { return new System.Windows.Size(0.00, 0.00); } }
        
        /// <summary>
        /// Ignores sibling and location; the child is always appended at the end, and true is
        /// always returned.
        /// </summary>
        public bool AddChildElement(ICVElement element, ICVElement sibling, int location)
        {
            children.Add(element);
            element.ParentElement = this;

            return true;
        }

        public ICVElement RemoveChildElement(string elementName)
        {
            // A match is taken out of this group's own list only; with no match nothing changes
            // and null is returned.
            ICVElement found = ContextualViewHelper.FindElementByName(children, this, elementName, true);

            if (found != null)
            {
                children.Remove(found);
            }

            return found;

        }
        public ICVElement ReplaceChildElement(string elementName, ICVElement element)
        {
            // Always returns null and leaves the children unchanged.
            return null;
        }

        
        public bool HasChildren()
        {
            return children.Count == 0 ? false : true;
        }

        /// <summary>
        /// True as soon as a shown child is not a parent, or is a parent that itself has visible
        /// content; a nested group reports ShowElement as false, so it never counts here.
        /// </summary>
        public bool HasVisibleContent
        {
            get
            {
                foreach (var child in children)
                {
                    if (child.ShowElement == true)
                    {
                        if (child is ICVParent)
                        {
                            if ((child as ICVParent).HasVisibleContent == true)
                                return true;
                        }

                        else
                            return true;
                    }
                }

                return false;
            }
        }

        public int GetChildCount() { return children.Count; } 

        public ICVElement GetChild(int index)
        {
            // An index at or past the end yields null.
            if (index >= GetChildCount())
            {
                return null;
            }

            return children[index];
        }

        /// <summary>
        /// Updates only the matching property; unknown names are ignored, and the stored element
        /// data is not changed.
        /// </summary>
        public void ReplaceAttribute(XAttributeData attribute)
        {
            if (attribute.Name == "title")
            {
                Title = attribute.Value;
                return;
            }
            if (attribute.Name == "tooltip")
            {
                Tooltip = attribute.Value;
                return;
            }
            if (attribute.Name == "target_panel")
            {
                TargetPanel = attribute.Value;
                return;
            }
            if (attribute.Name == "panel_to_hide_title")
            {
                PanelToHideTitle = attribute.Value;
                return;
            }
        }

        public ICVElement FindElementByName(string elementName, bool bImmediateDescendent)
        {
            return ContextualViewHelper.FindElementByName(children, this, elementName, bImmediateDescendent);
        }
        
        public ICVElement FindElementById(string id, bool bImmediateDescendent)
        {
            return ContextualViewHelper.FindElementById(children, this, id, bImmediateDescendent);
        }
#endregion

#region ICVElement members

        /// <summary>
        /// Reads from the element data, so it needs an instance built with the XElementData
        /// constructor; the parameterless constructor leaves that data null.
        /// </summary>
        public string ElementName
        {
            get
            {
                return _elementData.ElementName.Value;
            }
        }

        public XElementData ElementData
        {
            get { return _elementData; }
        }
        XElementData _elementData;

        public void InitializeCommonAttributes()
        {
        }

        public bool EnableElement
        {
            get { return false; }
            set { }
        }

        public bool? SelectElement
        {
            get { return false;  }
            set { }
        }

        /// <summary>
        /// Always false, which is why a parent's HasVisibleContent check skips this group.
        /// </summary>
        public bool ShowElement
        {
            get { return false; }
            set { }
        }

        void UpdateWidgetStyle(string newStyle)
        {
        }
        public string WidgetStyle
        {
            get { return ""; }
            set { }
        }

        /// <summary>
        /// Empty accessors discard any handler, so this group never raises click or selection
        /// events.
        /// </summary>
        event ElementClickedHandler ICVElement.ElementClicked
        {
            add { }
            remove { }
        }

        event System.EventHandler ICVElement.ElementSelected
        {
            add { }
            remove { }
        }

        public void FinialInitialization()
        {
        }
        public void SetRightToLeft(bool isR2L)
        {
        }

        public void OnCustomizeMode(object sender, CustomizeEventArgs args)
        {
        }

        public void ChildVisibilityChanged(ICVElement child)
        {
        }
        #endregion
    }
}
