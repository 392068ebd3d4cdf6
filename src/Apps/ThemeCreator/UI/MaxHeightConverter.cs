/*
 * Folds several bound sizes into one height: the second value sets the running maximum, each value
 * after it is subtracted, and the result is floored at 50.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Zenvatix.Apps.ThemeCreator.UI
{
	public class MaxHeightConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			double max = 0;
			for (int i=0;i<values.Length;i++)
			{
				double val = 0;
				// Entries that are not boxed doubles count as zero.
				if (values[i].GetType() == typeof(double))
				{
					val = (double)values[i];
				}

				if (i == 1)
				{
					// Second element is the max value
					max = val;
				}
				else
				{
					// At index 0 the result is replaced at index 1, so the first value has no
					// effect; for {10, 400, 120} the steps are 50, 400, then max(400 - 120, 50) =
					// 280.
					max = Math.Max(max - val, 50);
				}
			}

			return max;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
