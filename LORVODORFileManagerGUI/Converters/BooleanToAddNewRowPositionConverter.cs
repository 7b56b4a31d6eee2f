/*
 * Maps a boolean binding onto the grid's add-new-row position. True shows the add row fixed at the
 * top and false hides it. Converting back gives true only for the fixed-top position.
 */
namespace LORVODOR.FileManager.GUI.Converters;

using System.Windows.Data;
using System;
using System.Globalization;
using Syncfusion.UI.Xaml.Grid;

public class BooleanToAddNewRowPositionConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool boolValue)
        {
            return boolValue ? AddNewRowPosition.FixedTop : AddNewRowPosition.None;
        }
        // Any non-boolean input, null included, throws instead of falling back to a default
        // position.
        throw new ArgumentException("Value must be a boolean.");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is AddNewRowPosition position)
        {
            return position == AddNewRowPosition.FixedTop;
        }
        throw new ArgumentException("Value must be an AddNewRowPosition enum.");
    }
}
