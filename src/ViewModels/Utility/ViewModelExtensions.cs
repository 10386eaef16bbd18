/*
 * Provides small extension helpers for view models: typed reads from DataRow cells, resetting
 * observable collections, enum descriptions, and turning digit and letter keys into text.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Windows.Input;

namespace LanvaRen.ViewModels.Utility {
    public static class ViewModelExtensions {
        /// <summary>
        /// Returns default(T) for null or DBNull, converts via TypeDescriptor when the stored type
        /// differs, and returns default(T) when that conversion fails, e.g. on FormatException.
        /// </summary>
        public static T ValueOrDefault<T>(this DataRow row, string columnName) {
            // A column name that the row does not have makes the indexer throw, and the general
            // catch turns that into default(T) as well.
            try {
                if (row[columnName] != null && row[columnName] != DBNull.Value) {
                    if (row[columnName] is T)
                        return row.Field<T>(columnName);

                    return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(row[columnName]);
                } else {
                    return default(T);
                }
            } catch (FormatException) {
                // The value was already found not to be a T, so a direct cast cannot succeed.
                return default(T);
            }
            catch (Exception ex) {
                return default(T);
            }
        }

        /// <summary>
        /// Empties the given collection, which notifies its bindings, and returns a separate new
        /// empty collection. Callers must assign the result to use it.
        /// </summary>
        public static ObservableCollection<T> ClearAllItems<T>(this ObservableCollection<T> collection) {
            collection.Clear();

            return new ObservableCollection<T>();
        }

        public static string GetDescription(this System.Enum value) {
            FieldInfo fieldInfo = value.GetType().GetField(value.ToString());

            // When the value has no field of its own, such as a combined flags value or a number
            // outside the enum, the LocalBackup field is tried instead. If that is missing too or
            // has no DescriptionAttribute, the value's ToString is returned.
            if (fieldInfo == null)
                fieldInfo = value.GetType().GetField("LocalBackup");

            if (fieldInfo != null) {
                DescriptionAttribute attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(fieldInfo, typeof(DescriptionAttribute));

                if (attribute != null) {
                    return attribute.Description;
                }
            }

            return value.ToString();
        }

        /// <summary>
        /// Maps D0-D9 and NumPad0-NumPad9 to their digit by offset; for example, NumPad7 minus
        /// NumPad0 is 7, giving "7". A-Z return the enum name, such as "Q", and any other key gives
        /// an empty string.
        /// </summary>
        public static string ToCharString(this Key key) {
            if (key >= Key.D0 && key <= Key.D9)
                return ((char)((int)'0' + key - Key.D0)).ToString();
            else if (key >= Key.NumPad0 && key <= Key.NumPad9)
                return ((char)((int)'0' + key - Key.NumPad0)).ToString();
            else if ((key >= Key.A && key <= Key.Z) || (key >= Key.NumPad0 && key <= Key.NumPad9))
                return key.ToString();

            return string.Empty;
        }
    }
}
