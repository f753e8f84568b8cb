/*
 * Returns true when the bound value is greater than the converter parameter, both read as doubles,
 * so a value of 5 with parameter "0" gives true; converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace InventoryPlus.Converters
{
    public class IsBiggerThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double compareValue = System.Convert.ToDouble(parameter);
            double currValue = System.Convert.ToDouble(value);           
            return (currValue > compareValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
