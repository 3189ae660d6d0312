/*
 * Tests the marshalling types that turn host update records and action arguments into managed
 * data. HostUpdate stands in for the host's update object: it holds attributes as a flat
 * name/value string array and throws once disposed, so the tests can see that XUpdateData copies
 * what it needs. The other tests build XActionData and XElementData from HybridDictionaries of
 * XAttributeData keyed by attribute name. They then check the chosen action name, the XML
 * parameter text and lookups of missing attributes.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;
using libAdaptiveUIWPF.Interfaces;
using libAdaptiveUIWPF.Marshalling;
using Xunit;

namespace libAdaptiveUIWPF.Tests
{
    /// <summary>
    /// A host update as the host hands it over; it refuses to be read once disposed.
    /// </summary>
    class HostUpdate : IAtomicUpdateData
    {
        readonly uint _operation;
        readonly uint _position;
        readonly string _target;
        readonly string _parent;
        readonly string _sibling;
        /// <summary>
        /// Alternating strings: index 2i holds an attribute name and 2i+1 its value.
        /// </summary>
        readonly string[] _attributes;

        public HostUpdate(uint operation, uint position, string target, string parent, string sibling, params string[] attributes)
        {
            _operation = operation;
            _position = position;
            _target = target;
            _parent = parent;
            _sibling = sibling;
            _attributes = attributes;
        }

        public bool Disposed { get; private set; }

        /// <summary>
        /// The getters pass their results through here, so a read after Dispose throws
        /// ObjectDisposedException.
        /// </summary>
        T Read<T>(T value)
        {
            if (Disposed)
                throw new ObjectDisposedException(nameof(HostUpdate));
            return value;
        }

        public uint getOperation() { return Read(_operation); }
        public uint getRelativePosition() { return Read(_position); }
        public string getTarget() { return Read(_target); }
        public string getParent() { return Read(_parent); }
        public string getSibling() { return Read(_sibling); }
        /// <summary>
        /// Integer division drops an unpaired trailing string; six strings give three attributes.
        /// </summary>
        public uint getAttributeCount() { return Read((uint)_attributes.Length / 2); }

        public void getAttributeAsString(uint index, ref string name, ref string value)
        {
            // The name goes through Read, which makes the whole call throw after disposal.
            name = Read(_attributes[2 * index]);
            value = _attributes[2 * index + 1];
        }

        public void Dispose() { Disposed = true; }
    }

    public class XUpdateDataTests
    {
        [Fact]
        public void HostUpdateIsReadWholeThenDisposed()
        {
            // Operation 0 is expected to map to UpdateOperation.Insert, and the six trailing
            // strings form three attributes.
            var host = new HostUpdate(0, 3, "button", "panel1", "button1",
                "name", "button2", "feature_id", "com.example.bold", "tooltip", "Bold");

            // Every assertion below reads from update, and the final host.Disposed check shows the
            // constructor disposed the host while the copied values stay readable.
            var update = new XUpdateData(host);

            Assert.Equal(UpdateOperation.Insert, update.Operation);
            Assert.Equal(3, update.RelativePosition);
            Assert.Equal("button", update.Target);
            Assert.Equal("panel1", update.Parent);
            Assert.Equal("button1", update.Sibling);
            Assert.Equal(3, update.ElementData.Attributes.Count);
            // ElementName is the attribute called "name", here button2.
            Assert.Equal("button2", update.ElementData.ElementName.Value);
            Assert.Equal("com.example.bold", update.ElementData.GetElementValue("feature_id"));
            Assert.Equal("Bold", update.ElementData.GetElementValue("tooltip"));
            Assert.True(host.Disposed);
        }

        [Fact]
        public void NullStringsFromTheHostAreEmpty()
        {
            // Operation 2 maps to UpdateOperation.UpdateAttributes; parent, sibling and the
            // tooltip value are all null here.
            var update = new XUpdateData(new HostUpdate(2, 0, "button2", null, null, "tooltip", null));

            Assert.Equal(UpdateOperation.UpdateAttributes, update.Operation);
            Assert.Equal(string.Empty, update.Parent);
            Assert.Equal(string.Empty, update.Sibling);
            Assert.Equal(string.Empty, update.ElementData.GetElementValue("tooltip"));
            // The attribute entry is still created although its value was null.
            Assert.NotNull(update.ElementData.Attributes["tooltip"]);
        }
    }

    public class XActionDataTests
    {
        /// <summary>
        /// Builds action arguments keyed by name from alternating name/value strings, each wrapped
        /// as a UnicodeString XAttributeData.
        /// </summary>
        static HybridDictionary Arguments(params string[] namesAndValues)
        {
            var arguments = new HybridDictionary();
            for (int i = 0; i < namesAndValues.Length; i += 2)
                arguments.Add(namesAndValues[i], new XAttributeData("UnicodeString", namesAndValues[i], namesAndValues[i + 1]));
            return arguments;
        }

        [Fact]
        public void ActionIsNameOverrideElseFeatureIdElseElementName()
        {
            // name_override wins over feature_id, and feature_id wins over the element name; other
            // arguments such as selection play no part in choosing the action.
            var overridden = new XActionData("button1", Arguments("feature_id", "com.example.bold", "name_override", "com.example.popup.dismiss"));
            var featured = new XActionData("button1", Arguments("feature_id", "com.example.bold", "selection", "true"));
            var plain = new XActionData("button1", Arguments("selection", "true"));

            Assert.Equal("com.example.popup.dismiss", overridden.Action);
            Assert.Equal("com.example.bold", featured.Action);
            Assert.Equal("button1", plain.Action);
        }

        [Fact]
        public void ParameterHoldsEveryArgumentUnchanged()
        {
            // Quotes, angle brackets, an ampersand and an empty value check that Parameter escapes
            // values so they parse back exactly.
            var action = new XActionData("slider1", Arguments(
                "value", "37.5", "tooltip", "Size <\"big\" & 'small'>", "color-value", "#3366CC", "empty", ""));

            // Parameter is parsed as XML, and the name and value attributes of each argument
            // element are collected by name.
            var arguments = XElement.Parse(action.Parameter).Elements("argument")
                .ToDictionary(a => (string)a.Attribute("name"), a => (string)a.Attribute("value"));

            Assert.Equal(4, arguments.Count);
            Assert.Equal("37.5", arguments["value"]);
            Assert.Equal("Size <\"big\" & 'small'>", arguments["tooltip"]);
            Assert.Equal("#3366CC", arguments["color-value"]);
            Assert.Equal("", arguments["empty"]);
        }
    }

    public class XElementDataTests
    {
        [Fact]
        public void LookupsOfAMissingAttributeGiveEmptyOrNull()
        {
            var data = new XElementData();
            data.Attributes["title"] = new XAttributeData("UnicodeString", "title", "Colors");

            Assert.Equal("Colors", data.GetElementValue("title"));
            Assert.Same(data.Attributes["title"], XElementData.GetAttribute("title", data.Attributes));
            // A missing attribute gives an empty string from GetElementValue but null from
            // GetAttribute.
            Assert.Equal(string.Empty, data.GetElementValue("tooltip"));
            Assert.Null(XElementData.GetAttribute("tooltip", data.Attributes));
            // ElementName stays null until an attribute called "name" is present.
            Assert.Null(data.ElementName);

            data.Attributes["name"] = new XAttributeData("UnicodeString", "name", "picker1");
            Assert.Equal("picker1", data.ElementName.Value);
        }
    }
}
