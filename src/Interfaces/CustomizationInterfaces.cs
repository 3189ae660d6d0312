using System;
using System.Linq;
using System.Collections.Specialized;

using libAdaptiveUIWPF.Controllers;
using libAdaptiveUIWPF.Marshalling;
using System.Runtime.InteropServices;

using libAdaptiveUIWPF.Helpers;
using System.Windows;
using System.Windows.Controls;
using libAdaptiveUIWPF.Controls;

namespace libAdaptiveUIWPF.Interfaces
{
	/// <summary>
	/// Sits between the host and the element tree: updates flow in through QueueUpdate, user
	/// actions flow out through the events.
	/// </summary>
	public interface ICVController
	{
		/////////////////////////////////////////////////////////////////////////////////////////
		//
		// update from data marshalled from the parent application.  Upon receiving this
		// information, update the local data model and refresh the view elements as necessary
		// to match the new state.
		//
		/////////////////////////////////////////////////////////////////////////////////////////
		void QueueUpdate(IAtomicUpdateData data);

		/////////////////////////////////////////////////////////////////////////////////////////
		//
		// The client UI may interact with the AdaptiveUI client.  Upon a user action the
		// client must marshall data representing that state and push it back to the host
		// AIR application.
		//
		/////////////////////////////////////////////////////////////////////////////////////////
		event ActionNotifyDelegate OnAction;
		/// <summary>
		/// Carries a command id and its data back to the host, alongside the general OnAction
		/// event.
		/// </summary>
		event CommandActionNotifyDelegate CommandAction;

		/// <summary>
		/// Elements must be connected so the controller receives their click and select events, and
		/// disconnected before they are dropped so they stop reaching it.
		/// </summary>
		void ConnectElement(ICVElement element);
		void DisconnectElement(ICVElement element);

		/// <summary>
		/// The arguments dictionary holds named values, keyed by the names in CmdArgumentName, that
		/// are passed back to the host.
		/// </summary>
		void OnElementClick(ICVElement sender, HybridDictionary arguments);
		void OnElementSelect(Object sender, EventArgs e);

	}  /// ICVController



	public delegate void ElementClickedHandler(ICVElement sender, HybridDictionary arguments);
	public delegate void ElementVisibilityChangedHandler(ICVElement sender, HybridDictionary arguments);
	public delegate void CustomizeViewHandler(ICVRootElement sender, string data);

	/////////////////////////////////////////////////////////////////////////////////
	//
	// Generic base interface for view builder elements
	//
	/////////////////////////////////////////////////////////////////////////////////

	public interface ICVElement
	{
		/// <summary>
		/// Null for an element that has no parent yet; the parent assigns it when the element is
		/// added.
		/// </summary>
		ICVParent ParentElement
		{
			get;
			set;
		}

		ICVRootElement RootElement
		{
			get;
		}

		/// <summary>
		/// Replaces one attribute in place, using the attribute names in AttributeName.
		/// </summary>
		void ReplaceAttribute(XAttributeData attribute);

		void FinialInitialization();		/// Perform operations that need to happen near initialization (->parent element)

		/// <summary>
		/// Changes layout direction only; no update is sent to the host.
		/// </summary>
		void SetRightToLeft(bool isR2L);	/// Change RightToLeftness without contextual update

		/// <summary>
		/// This is an estimate the layout may ignore, not a guaranteed size.
		/// </summary>
		Size RecommendedSize
		{
			get;
		}                                                                            	                               // Return an estimate of the size that you'd like to be alloted

		string ElementName
		{
			get;
		}

		/////////////////////////////////////////////////////////////////////////////////////////
		//
		// Construct update data suitable to provide state needed to restore this element.
		//
		/////////////////////////////////////////////////////////////////////////////////////////
		XElementData ElementData
		{
			get;
		}

		void InitializeCommonAttributes();

		////////////////////////////////////////////////////////////////////////////////////
		//
		// Enable/Disable this element, changes the item's UI as well as update local
		// modifications
		//
		////////////////////////////////////////////////////////////////////////////////////
		bool EnableElement
		{
			get;
			set;
		}

		///////////////////////////////////////////////////////////////////////////////////
		//
		// Enable/Disable selection state of this element.
		//
		///////////////////////////////////////////////////////////////////////////////////
		bool? SelectElement
		{
			get;
			set;
		}

		/// <summary>
		/// Changing visibility should reach the parent through ChildVisibilityChanged so it can
		/// recompute HasVisibleContent.
		/// </summary>
		bool ShowElement
		{
			get;
			set;
		}

		void OnCustomizeMode(object sender, CustomizeEventArgs args);

		////////////////////////////////////////////////////////////////////////////
		//
		// event fired when the element receives user input.  Sent to controller
		// for forwarding to mediaCore.
		//
		/////////////////////////////////////////////////////////////////////////////
		event EventHandler ElementSelected;
		event ElementClickedHandler ElementClicked;

		/////////////////////////////////////////////////////////////////////////////////
		//
		// Get/Set panel's widget style
		// In QG, we wanted all the header panel menu buttons to have a different style
		// without ending up code duplication of CVToolBarMenu UI.xaml (instead of
		// adding this property to CVToolBarMenu and using it's panel in the header).
		// Widget style will be applied to MenuButton in CVToolBarMenu.cs.
		//
		////////////////////////////////////////////////////////////////////////////////
		string WidgetStyle
		{
			get;
			set;
		}
	}

	public interface ICVParent : ICVElement
	{
		/////////////////////////////////////////////////////////////////////////////
		//
		// Make some of the child/parent relationships more convenient and efficient
		//
		/////////////////////////////////////////////////////////////////////////////
		bool AddChildElement(ICVElement element, ICVElement sibling, int location);
		/// <summary>
		/// Returns the removed element, so the caller takes it over.
		/// </summary>
		ICVElement RemoveChildElement(string elementName);
		ICVElement ReplaceChildElement(string elementName, ICVElement element);
		/// <summary>
		/// When the flag is true only direct children are searched, so elements inside nested
		/// groups are not found.
		/// </summary>
		ICVElement FindElementByName(string name, bool bImmediateDescendent); // bImmediateDescendent also limits... for e.g.: invisible Popup tool group

		ICVElement FindElementById(string id, bool bImmediateDescendent);
		bool HasChildren();

		/// <summary>
		/// Can be false even when children exist, if none of them are shown.
		/// </summary>
		bool HasVisibleContent
		{
			get;
		}

		/// <summary>
		/// Valid indexes for GetChild run from 0 to the count minus 1.
		/// </summary>
		int GetChildCount();
		ICVElement GetChild(int index);
		void ChildVisibilityChanged(ICVElement child);
	}

	/// <summary>
	/// Top of an element tree; it holds direction, customization state and drag support for every
	/// element below it.
	/// </summary>
	public interface ICVRootElement : ICVParent, ICVElement
	{
		/*** R2L ***/
		bool IsFlowR2L
		{
			get;
		}

		/*** CUSTOMIZATION START ***/
		bool IsCustomizing
		{
			get;
		}

		DragDropHelper DragDropHelper
		{
			get;
		}

		/*** CUSTOMIZATION END ***/

		bool ValidateUpdateData(XUpdateData updateData);
		void OnSizeChanged(object sender, SizeChangedEventArgs e);

		/*** CUSTOMIZATION START ***/
		void DoCustomizeView(object sender, string changeset);
		/*** CUSTOMIZATION END ***/

		/*** CUSTOMIZATION START ***/
		void DoDragStarted(DragStartEventArgs e);
		/*** CUSTOMIZATION END ***/

		/*** CUSTOMIZATION START ***/
		event CustomizeViewHandler CustomizeView;
		/*** CUSTOMIZATION END ***/

		/*** CUSTOMIZATION START ***/
		event EventHandler<CustomizeEventArgs> CustomizeMode;
		/*** CUSTOMIZATION END ***/

		/*** CUSTOMIZATION START ***/
		event EventHandler<DragStartEventArgs> DragStarted;
		/*** CUSTOMIZATION END ***/

		event ElementVisibilityChangedHandler ElementVisibilityChanged;
	}
}
