/*
 * An exception that stores an element name next to its message; ElementName starts empty and the
 * constructor sets it.
 */
using libAdaptiveUIWPF.Helpers;
using System;

namespace libAdaptiveUIWPF.Controllers
{
    class AdaptiveHierarchyException : Exception
    {
        public string ElementName = string.Empty;
        public AdaptiveHierarchyException(string elementName, string message)
            :base(message)
        {
            ElementName = elementName;
        }
    }
}
