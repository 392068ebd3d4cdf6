/*
 * Registers the control's own type as its default style key, so WPF looks up a theme style keyed
 * to this class.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zenvatix.Apps.ThemeCreator.UI
{
    public class StateImageSizeChrome : Control
    {
        static StateImageSizeChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StateImageSizeChrome), new FrameworkPropertyMetadata(typeof(StateImageSizeChrome)));
        }
    }
}
