/*
 * A lookless control whose static constructor points its default style at a theme style keyed by
 * its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zenvatix.Apps.ThemeCreator.UI
{
	public class NineSliceChrome : Control
	{
		static NineSliceChrome()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(NineSliceChrome), new FrameworkPropertyMetadata(typeof(NineSliceChrome)));
		}
	}
}
