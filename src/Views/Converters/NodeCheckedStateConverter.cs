using System;
using System.Globalization;
using System.Windows.Data;
using LanvaRen.ViewModels.FolderSelection;

namespace LanvaRen.Views.Converters
{
    /// <summary>
    /// Shows a tree node's check box in three states: values[0] is the node's IsChecked and
    /// values[1] its NodeCheckedState; an Indeterminate node gives null (partly checked).
    /// A click hands the new bool back to IsChecked only, so the node spreads the change itself.
    /// </summary>
    public class NodeCheckedStateConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length > 1 && values[1] is CheckedState state && state == CheckedState.Indeterminate)
            {
                return null;
            }
            return values[0] is bool isChecked && isChecked;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { value is bool isChecked && isChecked, Binding.DoNothing };
        }
    }
}
