/*
 * Declares two callback delegate types and two internal interfaces: one starts and stops
 * animation, the other registers layout refreshes.
 */
using libAdaptiveUIWPF.Controls;
using libAdaptiveUIWPF.Marshalling;

namespace libAdaptiveUIWPF.Controllers
{
	public delegate void ActionSentHandler(object sender, ActionSentArgs e);

	public delegate void ContextualUpdateDelegate(XUpdateData data);

	interface ICVAnimatable
	{
		void Animate();
		void StopAnimation();
	}

	interface ILayoutOwner
	{
		void RegisterForLayoutRefresh(UniformGridPanel widget);
	}
}
