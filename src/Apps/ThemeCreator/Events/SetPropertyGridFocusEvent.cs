/*
 * Declares a Prism event whose payload names a primary object and an optional secondary object,
 * the latter null when the constructor receives only one argument.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zenvatix.Apps.ThemeCreator.Events
{
    public class PropertyGridFocusData
    {
        public object PrimaryFocus { get; set; }
        public object SecondaryFocus { get; set; }

        public PropertyGridFocusData(object prim, object sec = null)
        {
            PrimaryFocus = prim;
            SecondaryFocus = sec;
        }
    }

    public class SetPropertyGridFocusEvent : PubSubEvent<PropertyGridFocusData>
    {
        // intentionally left blank
    }
}
