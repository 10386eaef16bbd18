/*
 * Maps an integer image index coming from a binding onto a smaller set of operation image numbers,
 * so several indexes share one picture. For example, 16, 21, 23, 25, 26 and 31 all give 1, and 28
 * gives 8. Null, a non-int value and any unlisted index all give 0. ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LanvaRen.Views.Converters
{
    class ImageIndexToOperationImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
        object parameter, CultureInfo culture)
        {
            if (value != null && value is int)
            {
                int imageIndex = 0;

                // The outer condition already guarantees an int, so this test always passes here.
                if (value is int)
                {
                    imageIndex = (int)value;
                }

                switch (imageIndex)
                {

                    // Indexes 0 to 9 and 12 to 15 map to themselves, apart from the groupings that
                    // follow.
                    case 0: return 0;
                    case 1: return 1;
                    case 16:
                    case 21:
                    case 23:
                    case 25:
                    case 26:
                    case 31:
                        return 1;
                    case 2: return 2;
                    case 10:
                    case 11:
                    case 17:
                    case 32:
                        return 2;

                    case 3: return 3;
                    case 4: return 4;
                    case 18:
                    case 19:
                    case 22:
                    case 24:
                    case 27:
                    case 33:
                        return 3;

                    case 5:
                    case 20:
                    // 20 and 41 share picture 5 with index 5 itself.
                    case 41: return 5;
                    case 6: return 6;
                    case 7: return 7;
                    case 28:
                        return 8;
                    case 8: return 8;
                    case 9: return 9;
                    case 12: return 12;
                    case 13: return 13;
                    case 14: return 14;
                    case 15: return 15;
                    // Unlisted indexes such as 29, 30 or 40 fall back to picture 0.
                    default: return 0;
                }
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
