/*
 * Static helpers for the tree of contextual-view elements. They walk up through ParentElement
 * links, search children by their "id" or "name" attribute, and insert, replace or remove children
 * in a caller's IList while keeping each child's ParentElement in step. They also apply the
 * enabled, disabled, visible, hidden and selected attributes. Replace and remove find their target
 * with an immediate-descendant FindElementByName, so they act only on direct children. Deeper
 * searches go through each nested ICVParent's own FindElementById or FindElementByName.
 */
using libAdaptiveUIWPF.Interfaces;
using libAdaptiveUIWPF.Marshalling;
using libAdaptiveUIWPF.Widgets;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace libAdaptiveUIWPF.Helpers
{
	public class ContextualViewHelper
	{

		#region findelements

		/// <summary>
		/// Follows ParentElement links to the topmost element, and returns it only if that element
		/// implements ICVRootElement; otherwise the result is null.
		/// </summary>
		public static ICVRootElement GetRoot(ICVElement element)
		{
			if (element == null)
				return null;

			var parent = element;
			while (parent.ParentElement != null)
			{
				parent = parent.ParentElement;
			}

			return parent as ICVRootElement;
		}

		/// <summary>
		/// Starts at the parent, so the element itself never matches; returns null when no ancestor
		/// is a T.
		/// </summary>
		public static ICVParent FindParentOfType<T>(ICVElement element)
		{
			var parent = element.ParentElement;
			while (parent != null && !(parent is T))
				parent = parent.ParentElement;

			return parent;

		}

		/// <summary>
		/// Checks the source element itself, then each ICVElement in collection, then, unless
		/// bImmediateDescendent is set, each ICVParent child's subtree in collection order. The
		/// first match wins, so a direct child beats a deeper element. "*" never matches. Lookup
		/// failures such as a missing attribute are caught, so a malformed element is skipped
		/// instead of ending the search.
		/// </summary>
		public static ICVElement FindElementById(IEnumerable collection, ICVElement source, string elementName, bool bImmediateDescendent)
		{
			if (elementName == "*")
				return null;
			try
			{
				var attribute = (XAttributeData)source.ElementData.Attributes["id"];
				if (attribute != null && source != null && elementName == attribute.Value)
					return source;
			}
			catch (Exception)
			{
				//Hide the Error
			}

			var items = new List<ICVElement>();
			foreach (var item in collection)
				if (item is ICVElement)
					items.Add(item as ICVElement);

			foreach (var item in items)
			{
				try
				{
					if (item.ElementData.Attributes.Contains("id"))
						if ((item.ElementData.Attributes["id"] as XAttributeData).Value == elementName)
							return item;
				}
				catch (Exception)
				{
					//Hide the Error
				}
			}

			if (!bImmediateDescendent)
			{
				foreach (var item in items)
				{
					var panel = item as ICVParent;
					if (panel != null)
					{
						var element = panel.FindElementById(elementName, bImmediateDescendent);
						if (element != null)
							return element;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Same three-stage search as FindElementById, keyed on the "name" attribute.
		/// </summary>
		public static ICVElement FindElementByName(IEnumerable collection, ICVElement source, string elementName, bool bImmediateDescendent)
		{
			if (elementName == "*")
				return null;
			try
			{
				var attribute = (XAttributeData)source.ElementData.Attributes["name"];
				if (attribute != null && source != null && elementName == attribute.Value)
					return source;
			}
			catch (Exception)
			{
				//Hide the Error
			}

			var items = new List<ICVElement>();
			foreach (var item in collection)
				if (item is ICVElement)
					items.Add(item as ICVElement);

			foreach (var item in items)
			{
				try
				{
					if (item.ElementData.Attributes.Contains("name"))
						if ((item.ElementData.Attributes["name"] as XAttributeData).Value == elementName)
							return item;
				}
				catch (Exception)
				{
					//Hide the Error
				}
			}

			if (!bImmediateDescendent)
			{
				foreach (var item in items)
				{
					var panel = item as ICVParent;
					if (panel != null)
					{
						var element = panel.FindElementByName(elementName, bImmediateDescendent);
						if (element != null)
							return element;
					}
				}
			}

			return null;
		}


		#endregion findelements

		#region childrenElementMethods

		/// <summary>
		/// An index of -1 appends; any other index is clamped into 0..Count, so 7 in a 3-item list
		/// becomes 3 (append) and -2 becomes 0. Returns false when Add reports -1 or when
		/// InvalidOperationException is thrown; an out-of-range insert falls back to Add.
		/// </summary>
		public static bool InsertElement<T>(IEnumerable items, ICVElement element, int index) where T : ICollection, IList
		{
			var collection = (T)items;
			try
			{
				if (index == -1)
				{
					return collection.Add(element) != -1 ? true : false;
				}
				else
				{
					index = Math.Max(0, Math.Min(index, (items as ICollection).Count));
					collection.Insert(index, element);

				}

				return true;
			}
			catch (InvalidOperationException)
			{
				return false;
			}
			catch (ArgumentOutOfRangeException)
			{
				return (items as IList).Add(element) != -1 ? true : false;
			}
		}

		/// <summary>
		/// A child whose ElementName is already present replaces the existing one instead of being
		/// added twice. Otherwise location places it relative to sibling: 0 first, 1 or -1 last, 2
		/// before sibling (or first if sibling is absent), 3 after sibling (or last if absent). Any
		/// other value inserts at sibling's index, or appends when sibling is absent. For example,
		/// a sibling at index 2 with location 3 inserts at index 3.
		/// </summary>
		public static bool AddChildElement<T>(T items, ICVParent parent, ICVElement element, ICVElement sibling, int location) where T : ICollection, IList
		{
			ICVElement existing = FindElementByName(items, parent, element.ElementName, true);
			if (existing != null)
				return ReplaceChildElement<T>(items, parent, element.ElementName, element) != null;

			var index = items.IndexOf(sibling);

			switch (location)
			{
				case 0:
					index = 0;
					break;

				case -1:
				case 1:
					index = -1;
					break;

				case 2:
					if (index == -1)
						index = 0;
					break;

				case 3:
					if (index != -1)
						++index;
					break;
			}

			if (InsertElement<T>(items, element, index))
			{
				element.ParentElement = parent;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Only a direct child whose ParentElement is parent is replaced; otherwise null is
		/// returned and nothing changes. The index is read before removal so the new element takes
		/// the same slot: replacing index 1 of three removes it and inserts the new element back at
		/// 1. Returns the detached child.
		/// </summary>
		public static ICVElement ReplaceChildElement<T>(T items, ICVParent parent, string elementName, ICVElement element) where T : ICollection, IList
		{
			var sibling = FindElementByName(items, parent, elementName, true);
			if (sibling == null)
				return null;

			if (sibling.ParentElement != parent)
				return null;

			int index = items.IndexOf(sibling);
			var removedChild = RemoveChildElement<T>(items, parent, sibling.ElementName);
			if (InsertElement<T>(items, element, index))
				element.ParentElement = parent;

			return removedChild;
		}

		public static int GetChildrenCount<T>(T items) where T : ICollection, IList
		{
			return items.Count;
		}

		#endregion

		/// <summary>
		/// Names are matched case-insensitively. A visibility change is reported to the parent only
		/// when ShowElement actually flips. A non-boolean value for enabled, disabled, hidden or
		/// visible is skipped by the catch, while a bad selected value sets SelectElement to null.
		/// Either way, the attribute is then stored under its original name.
		/// </summary>
		public static void ReplaceAttribute(ICVElement element, XAttributeData attribute)
		{
			try
			{
				var name = attribute.Name.ToLowerInvariant();
				switch (name)
				{
					case "enabled":
						element.EnableElement = bool.Parse(attribute.Value);
						break;

					case "disabled":
						element.EnableElement = !bool.Parse(attribute.Value);
						break;

					case "hidden":
						bool visible = !bool.Parse(attribute.Value);
						if (element.ShowElement != visible)
						{
							element.ShowElement = visible;
							if (element.ParentElement != null)
								element.ParentElement.ChildVisibilityChanged(element);
						}
						break;

					case "visible":
						bool isVisible = bool.Parse(attribute.Value);
						if (element.ShowElement != isVisible)
						{
							element.ShowElement = isVisible;
							if (element.ParentElement != null)
								element.ParentElement.ChildVisibilityChanged(element);
						}
						break;

					case "selected":
						bool select;
						if (bool.TryParse(attribute.Value, out select))
							element.SelectElement = select;
						else
							element.SelectElement = null;
						break;
				}
			}
			catch (FormatException)
			{
				//Hide the Error
			}

			element.ElementData.Attributes[attribute.Name] = attribute;
		}

		/// <summary>
		/// Removes only a direct child that names parent as its ParentElement, then clears that
		/// link; returns null when there is none.
		/// </summary>
		public static ICVElement RemoveChildElement<T>(T items, ICVElement parent, string elementName) where T : ICollection, IList
		{
			var toRemove = FindElementByName(items, parent, elementName, true);
			if (toRemove == null)
				return null;

			if (toRemove.ParentElement != parent)
				return null;

			var collection = items;
			collection.Remove(toRemove);
			toRemove.ParentElement = null;
			return toRemove;
		}


		public static bool IsContainedInGrid(ICVElement element)
		{
			if (element == null)
				return false;
			else if (element is CVPanel && element.ElementData.Attributes.Contains("bound") && element.ElementData.GetElementValue("bound") == "2")
				return true;

			return IsContainedInGrid(element.ParentElement);
		}

		public static bool IsContainedInPopup(ICVElement element)
		{
			if (element == null)
				return false;
			else if (element is CVPopup)
				return true;

			return IsContainedInPopup(element.ParentElement);
		}

		/// <summary>
		/// A CVPanel with editable "true" is returned. A CVWidgetsGroup ends the upward walk by
		/// resolving its "target_panel" name through a full search from the root, which may yield
		/// null.
		/// </summary>
		public static ICVElement FindEditablePanel(ICVElement element)
		{
			if (element == null)
				return null;
			else if (element is CVPanel)
			{
				if (element.ElementData.Attributes.Contains("editable") && element.ElementData.GetElementValue("editable") == "true")
					return element;
			}
			else if (element is CVWidgetsGroup)
			{
				var panelName = element.ElementData.GetElementValue("target_panel");
				return element.RootElement.FindElementByName(panelName, false);
			}

			return FindEditablePanel(element.ParentElement);
		}

		/// <summary>
		/// Empty values are skipped and unparsable ones count as false. Visible is applied after
		/// hidden and enabled after disabled, so the later one wins: hidden="true" with
		/// visible="true" leaves the element shown.
		/// </summary>
		internal static void InitializeElementAttributes(XElementData data, ICVElement element)
		{
			if (data == null)
				return;

			string hidden = data.GetElementValue("hidden");
			string visible = data.GetElementValue("visible");
			string disabled = data.GetElementValue("disabled");
			string enabled = data.GetElementValue("enabled");
			string selected = data.GetElementValue("selected");

			if (hidden.Length > 0)
			{
				bool bVal = false;
				try { bVal = bool.Parse(hidden); }
				catch (Exception) { }
				element.ShowElement = !bVal;
			}

			if (visible.Length > 0)
			{
				bool bVal = false;
				try { bVal = bool.Parse(visible); }
				catch (Exception) { }
				element.ShowElement = bVal;
			}

			if (disabled.Length > 0)
			{
				bool bVal = false;
				try { bVal = bool.Parse(disabled); }
				catch (Exception) { }
				element.EnableElement = !bVal;
			}

			if (enabled.Length > 0)
			{
				bool bVal = false;
				try { bVal = bool.Parse(enabled); }
				catch (Exception) { }
				element.EnableElement = bVal;
			}

			if (selected.Length > 0)
			{
				bool bVal = false;
				try { bVal = bool.Parse(selected); }
				catch (Exception) { }
				element.SelectElement = bVal;
			}
		}

		/// <summary>
		/// Sets the property on the element if it is a T, then recurses into every ICVElement child
		/// whether or not the parent matched. Unknown names change nothing, and known ones need a
		/// bool value.
		/// </summary>
		internal static void ChangeControlProperty<T>(string PropertyName, ICVElement element, object value) where T : UIElement
		{
			if (element is T)
			{
				switch (PropertyName)
				{
					case "AllowDrop":
						(element as T).AllowDrop = (bool)value;
						break;
					case "Enabled":
						(element as T).IsEnabled = (bool)value;
						break;
				}
			}

			if (element is ICVParent)
			{
				ICVParent parent = element as ICVParent;
				for (var i = 0; i < parent.GetChildCount(); i++)
				{
					UIElement UIChild = parent.GetChild(i) as UIElement;
					if (UIChild is ICVElement)
						ChangeControlProperty<T>(PropertyName, UIChild as ICVElement, value);
				}
			}
		}

		public ContextualViewHelper() : base()
		{
		}
	}
} // namespace libAdaptiveUIWPF.Helpers
