/*
 * Chooses the image for a multi-binding from an integer converter parameter and the static flag
 * GarviNix.Utility.Util.IsCoBrandProduct; the bound values are never read. For choices 1 and 2
 * with the flag set, it loads an icon or a PNG from the images folder beside the executable as a
 * BitmapImage. Otherwise, and for any other choice, it loads a XAML resource dictionary from a
 * pack URI and returns a DrawingImage by key, or null when the key is absent. An exception in that
 * path falls back to the common icon drawing, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace LanvaRen.Views.Converters
{
    public class CobrandImageConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object imageResult = null;

            string ResourcesPath = null;
            try
            {
                #region Paths
                // Path.Combine later joins the relative images path onto this application folder.
                var base_folder = AppDomain.CurrentDomain.BaseDirectory + "\\";
                bool CobrandImages = GarviNix.Utility.Util.IsCoBrandProduct;
                int choice = 0;
                // Unboxing only succeeds for a boxed int, so a parameter given as the string "1"
                // in XAML throws here, and the catch returns the common icon drawing.
                if (parameter != null)
                    choice = (int)parameter;
                #endregion

                // Choice 1 is the form icon and choice 2 the preference logo; 0, a null parameter
                // or any other int takes the final else.
                if (choice == 1)
                {
                    if (CobrandImages == true)
                    {
                        ResourcesPath = "images\\form_icon.ico";
                        // With the flag set, the file is read from disk at the base folder rather
                        // than from embedded resources.
                        imageResult = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(base_folder, ResourcesPath)));
                    }
                    else
                    {
                        // A new dictionary is built and its XAML parsed on every call, and nothing
                        // is cached between conversions.
                        ResourceDictionary resourceDictionary = new ResourceDictionary();
                        resourceDictionary.Source = new Uri("pack://application:,,,/LanvaRen;component/Views/Styles/Drawing Styles/CommonDrawingStyles.xaml");
                        var name = "BrivedorIconDrawingImage";
                        // When the key is missing, Contains routes to the null branch, so the
                        // image target simply shows nothing.
                        if (resourceDictionary.Contains(name))
                        {
                            imageResult = (DrawingImage)resourceDictionary[name];
                        }
                        else
                        {
                            imageResult = null;
                        }
                    }
                }
                else if (choice == 2)
                {
                    if (CobrandImages == true)
                    {
                        ResourcesPath = "images\\preference_logo.png";
                        imageResult = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(base_folder, ResourcesPath)));
                    }
                    else
                    {
                        ResourceDictionary resourceDictionary = new ResourceDictionary();
                        // Unlike the other branches, this dictionary comes from a different
                        // assembly's component path.
                        resourceDictionary.Source = new Uri("pack://application:,,,/zallania;component/Views/Resources/DrawingStyles/TrayDrawingStyles.xaml");
                        var name = "BriveDor_Logo_notificationDrawingImage";
                        if (resourceDictionary.Contains(name))
                        {
                            imageResult = (DrawingImage)resourceDictionary[name];
                        }
                        else
                        {
                            imageResult = null;
                        }
                    }
                }
                else
                {
                    ResourceDictionary resourceDictionary = new ResourceDictionary();
                    resourceDictionary.Source = new Uri("pack://application:,,,/LanvaRen;component/Views/Styles/Drawing Styles/CommonDrawingStyles.xaml");
                    var name = "BrivedorIconDrawingImage";
                    if (resourceDictionary.Contains(name))
                    {
                        imageResult = (DrawingImage)resourceDictionary[name];
                    }
                    else
                    {
                        imageResult = null;
                    }
                }
            }
            catch (Exception)
            {
                // The same common-icon lookup as the default branch runs here, but a failure
                // inside this block is no longer caught.
                ResourceDictionary resourceDictionary = new ResourceDictionary();
                resourceDictionary.Source = new Uri("pack://application:,,,/LanvaRen;component/Views/Styles/Drawing Styles/CommonDrawingStyles.xaml");
                var name = "BrivedorIconDrawingImage";
                if (resourceDictionary.Contains(name))
                {
                    imageResult = (DrawingImage)resourceDictionary[name];
                }
                else
                {
                    imageResult = null;
                }

            }
            // The result is either a BitmapImage, a DrawingImage or null, depending on the branch
            // taken.
            return imageResult;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
