/*
 * Attached properties let XAML watch a PasswordBox without binding its Password. Turning
 * IsMonitoring on adds one shared static handler to the box's PasswordChanged event, and that
 * handler writes the current password length into PasswordLength on the same box. Turning it off
 * removes the handler. IsFocused moves keyboard focus to a control when it becomes true.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanvaRen.Views.Behaviors
{
    public class PasswordBoxBehavior : DependencyObject
    {
        public static readonly DependencyProperty IsMonitoringProperty =
            DependencyProperty.RegisterAttached("IsMonitoring", typeof(bool), typeof(PasswordBoxBehavior),
            new UIPropertyMetadata(false, OnIsMonitoringChanged));

        public static readonly DependencyProperty PasswordLengthProperty =
            DependencyProperty.RegisterAttached("PasswordLength", typeof(int), typeof(PasswordBoxBehavior),
            new UIPropertyMetadata(0));

        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(PasswordBoxBehavior),
            new FrameworkPropertyMetadata(default(bool), OnIsFocusedPropertyChanged));

        public static bool GetIsMonitoring(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsMonitoringProperty);
        }

        public static void SetIsMonitoring(DependencyObject obj, bool value)
        {
            obj.SetValue(IsMonitoringProperty, value);
        }

        public static int GetPasswordLength(DependencyObject obj)
        {
            return (int)obj.GetValue(PasswordLengthProperty);
        }

        public static void SetPasswordLength(DependencyObject obj, int value)
        {
            obj.SetValue(PasswordLengthProperty, value);
        }

        /// <summary>
        /// Only a PasswordBox reacts; on other elements the value is just stored. The callback
        /// fires only when the value changes, so the same static handler is added once and is
        /// removed by the next false.
        /// </summary>
        private static void OnIsMonitoringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not PasswordBox passwordBox)
                return;

            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
                return;
            }

            passwordBox.PasswordChanged -= PasswordChanged;
        }

        private static void PasswordChanged(object? sender, RoutedEventArgs e)
        {
            if (sender is not PasswordBox passwordBox)
                return;

            // Only the length is stored: typing "abc" gives 3, and clearing the box gives 0, the
            // default.
            SetPasswordLength(passwordBox, passwordBox.Password.Length);
        }

        public static bool GetIsFocused(DependencyObject element)
        {
            return (bool)element.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject element, bool value)
        {
            element.SetValue(IsFocusedProperty, value);
        }

        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Setting false does nothing, and because the callback needs a change, the property
            // must go back to false before another true will focus again.
            if (d is Control control && e.NewValue is bool value && value)
            {
                control.Focus();
            }
        }
    }
}
