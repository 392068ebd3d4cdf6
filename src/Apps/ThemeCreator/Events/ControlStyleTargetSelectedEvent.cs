/*
 * Defines a Prism pub/sub event whose payload pairs a theme control with an optional style target
 * name.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using Zenvatix.Apps.ThemeCreator.Model;

namespace Zenvatix.Apps.ThemeCreator.Events
{
    public class ControlStyleTargetData
    {
        public ThemeControl CtrlRef;
        public string StyleTargetName;

        public ControlStyleTargetData(ThemeControl refCtrl, string styleTarget = null)
        {
            CtrlRef = refCtrl;
            // Stays null when the constructor is called with only the control.
            StyleTargetName = styleTarget;
        }
    }

    public class ControlStyleTargetSelectedEvent : PubSubEvent<ControlStyleTargetData>
    {
        // intentionally left blank
    }
}
