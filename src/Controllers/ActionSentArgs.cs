using System;

namespace libAdaptiveUIWPF.Controllers
{
    /// <summary>
    /// Arguments of ActionSentHandler, raised when a control sends an action.
    /// </summary>
    public class ActionSentArgs : EventArgs
    {
    }
}
