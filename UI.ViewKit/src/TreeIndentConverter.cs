/*
 * Converts a tree level into a left margin of 16 units per level; for example, level 3 gives 48.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace UI.ViewKit
{
    public sealed class TreeIndentConverter : IValueConverter
    {
        private const double Step = 16;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int level = 0;
            if (value is int) level = (int)value;
            else if (value != null) int.TryParse(value.ToString(), out level);

            if (level < 0) level = 0;
            return new Thickness(level * Step, 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
