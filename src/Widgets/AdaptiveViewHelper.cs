/*
 * Holds a static test applied to view elements.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using libAdaptiveUIWPF.Helpers;
using libAdaptiveUIWPF.Interfaces;

using libAdaptiveUIWPF.Widgets;


namespace libAdaptiveUIWPF.Widgets
{
	class AdaptiveViewHelper
    {
        /// <summary>
        /// True only for a CVButton whose element data lacks a feature_id attribute; any other
        /// element type, or null, yields false.
        /// </summary>
        internal static bool IsBlankButton(ICVElement element)
        {
           if((element as CVButton) == null)
            { 
                return false; 
            }

            if((element as CVButton).ElementData.Attributes.Contains("feature_id"))
            {
                return false;
            }

            return true;
        }
 
	} // class
} // namespace
