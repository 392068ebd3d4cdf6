/*
 * Turns nullable theme font values into the string names WPF uses for font style, font weight and
 * alignment. EditStyleState uses these to show a state's resolved font. A null input gives the
 * same string as the first option of each method: "Normal", "Left" or "Top".
 */
using System;
using Zenvatix.Apps.ThemeCreator.Model;

namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
    /// <summary>
    /// Some basic WPF convertsions
    /// </summary>
    public static class WPFConverters
    {
        /// <summary>
        /// Converter for is italic
        /// </summary>
        /// <param name="isItalic"></param>
        /// <returns></returns>
        public static string WPFConvertIsItalic( bool? isItalic )
        {
            // Both null and false give "Normal"; only true gives "Italic".
            if ( isItalic == null || isItalic == false )
            {
                return "Normal";
            }
            return "Italic";
        }

        public static string WPFConvertIsBold( bool? isBold )
        {
            // Same rule as italic: only true gives "Bold".
            if( isBold == null || isBold == false )
            {
                return "Normal";
            }
            return "Bold";
        }

        public static string WPFConvertHorizontal( ThemeFontStyle.HorzAlign? align )
        {
            if( align == null )
            {
                return "Left";
            }
            switch( align )
            {
                // The default label is stacked with Left, so any value outside the three named
                // members also gives "Left".
                default:
                case ThemeFontStyle.HorzAlign.Left:
                    return "Left";
                case ThemeFontStyle.HorzAlign.Center:
                    return "Center";
                case ThemeFontStyle.HorzAlign.Right:
                    return "Right";
            }
        }

        public static string WPFConvertVertical( ThemeFontStyle.VertAlign? align )
        {
            if( align == null )
            {
                return "Top";
            }
            switch( align )
            {
                // Values outside the named members fall through to "Top", the same as null.
                default:
                case ThemeFontStyle.VertAlign.Top:
                    return "Top";
                case ThemeFontStyle.VertAlign.Middle:
                    // Middle maps to "Center", the name WPF uses for vertical centring.
                    return "Center";
                case ThemeFontStyle.VertAlign.Bottom:
                    return "Bottom";
            }
        }

    }


}
