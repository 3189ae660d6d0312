/*
 * Searches the WPF visual tree through VisualTreeHelper, and counts the items of a given type in
 * any sequence.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace libAdaptiveUIWPF.Helpers
{
	public static class DependencyObjectHelper
	{
	
		/// <summary>
		/// Starts from the visual parent, so obj never matches itself; returns null at the top of
		/// the tree.
		/// </summary>
		public static DependencyObject FindParentOfType<T>(DependencyObject obj)
		{
			var parent = VisualTreeHelper.GetParent(obj);
			while (parent != null && !(parent is T))
				parent = VisualTreeHelper.GetParent(parent);

			return parent;
		}

		public static int CountChildrenOfType<T>(System.Collections.IEnumerable col)
		{
			var ctr = 0;
			foreach (var item in col)
			{
				if (item is T)
					ctr++;
			}
			return ctr;
		}

		/// <summary>
		/// Checks every direct child before recursing into each child in order, so a matching child
		/// wins over a deeper match.
		/// </summary>
		public static DependencyObject FindDescendentOfType<T>(DependencyObject o) where T : DependencyObject
		{
			if (o == null)
				return null;
			if (o is T)
				return o;

			int children = VisualTreeHelper.GetChildrenCount(o);
			if (children == 0)
				return null;

			for (int i = 0; i < children; ++i)
			{
				DependencyObject child = VisualTreeHelper.GetChild(o, i);
				if (child is T)
					return child;
			}

			for (int i = 0; i < children; ++i)
			{
				DependencyObject child = FindDescendentOfType<T>(VisualTreeHelper.GetChild(o, i));
				if (child != null)
					return child;
			}
			return null;
		}
	}
}
