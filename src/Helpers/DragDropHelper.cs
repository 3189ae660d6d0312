using System.Windows;
using System.Xml.Linq;
using libAdaptiveUIWPF.Interfaces;
using libAdaptiveUIWPF.Widgets;

namespace libAdaptiveUIWPF.Helpers
{
	/// <summary>
	/// What takes the drops while customizing: the toolbar, which reports each move as a
	/// customize change.
	/// </summary>
	public interface IDragDropContext
	{
		void DoCustomizeView(object sender, string changeset);
	}

	/// <summary>
	/// Drags a widget onto another one while customizing. A drop is taken only while a context is
	/// registered, and only on a widget in the editable panel that the dragged widget targets; the
	/// move goes to the context as a changeset, and the host answers it with updates.
	/// </summary>
	public class DragDropHelper
	{
		/// <summary>
		/// Data format under which the dragged element travels.
		/// </summary>
		private static readonly string DRAGGED_ELEMENT_FORMAT = typeof(ICVElement).FullName;

		public IDragDropContext DropContext
		{
			get;
			private set;
		}

		public bool IsDragActive
		{
			get;
			private set;
		}

		/// <summary>
		/// Turns drops on for every button below the context.
		/// </summary>
		public void RegiseterDropContext(IDragDropContext context)
		{
			DropContext = context;
			ContextualViewHelper.ChangeControlProperty<CVButton>("AllowDrop", context as ICVElement, true);
		}

		public void UnregisterDropContext()
		{
			if (DropContext != null)
				ContextualViewHelper.ChangeControlProperty<CVButton>("AllowDrop", DropContext as ICVElement, false);
			DropContext = null;
		}

		/// <summary>
		/// Runs the drag of the element; it returns once the element is dropped or the drag is
		/// given up.
		/// </summary>
		public void InitializeDragDropOperation(ICVElement element, ICVRootElement root, DragDropEffects effects)
		{
			IsDragActive = true;
			try
			{
				DataObject data = new DataObject(DRAGGED_ELEMENT_FORMAT, element);
				DragDrop.DoDragDrop((DependencyObject)element, data, effects);
			}
			finally
			{
				IsDragActive = false;
			}
		}

		public void DragEnterHandler(object sender, DragEventArgs e)
		{
			DragOverHandler(sender, e);
		}

		public void DragOverHandler(object sender, DragEventArgs e)
		{
			e.Effects = DropPanel(sender, e) != null ? DragDropEffects.Move : DragDropEffects.None;
			e.Handled = true;
		}

		public void DragLeaveHandler(object sender, DragEventArgs e)
		{
			e.Effects = DragDropEffects.None;
			e.Handled = true;
		}

		/// <summary>
		/// Reports the move as &lt;control_position widget="..." panel="..." target="..."/&gt;:
		/// the dragged widget, the panel it goes into and the widget it was dropped on.
		/// </summary>
		public void DropHandler(object sender, DragEventArgs e)
		{
			ICVElement panel = DropPanel(sender, e);
			if (panel != null)
			{
				ICVElement dragged = DraggedElement(e);
				XElement changeset = new XElement(CmdArgumentName.CTRL_POSITION_ARG_NAME,
					new XAttribute("widget", dragged.ElementName),
					new XAttribute("panel", panel.ElementName),
					new XAttribute("target", ((ICVElement)sender).ElementName));
				DropContext.DoCustomizeView(dragged, changeset.ToString(SaveOptions.DisableFormatting));
			}
			e.Handled = true;
		}

		public void GiveFeedbackHandler(object sender, GiveFeedbackEventArgs e)
		{
			e.UseDefaultCursors = true;
			e.Handled = true;
		}

		private static ICVElement DraggedElement(DragEventArgs e)
		{
			return e.Data.GetData(DRAGGED_ELEMENT_FORMAT) as ICVElement;
		}

		/// <summary>
		/// The editable panel that takes the dragged element at the widget under the pointer, or
		/// null when the drop is not allowed there.
		/// </summary>
		private ICVElement DropPanel(object sender, DragEventArgs e)
		{
			ICVElement dragged = DraggedElement(e);
			ICVElement target = sender as ICVElement;
			if (DropContext == null || dragged == null || target == null)
				return null;

			ICVElement panel = ContextualViewHelper.FindEditablePanel(dragged);
			if (panel == null || panel != ContextualViewHelper.FindEditablePanel(target))
				return null;

			return panel;
		}
	}
}
