/*
 * Shows a TextBlock's full text as its tooltip only while that text is wider than the space the
 * block has. Turning ShowTooltipOnTrimmed on for a TextBlock, or for a Label whose content is a
 * TextBlock, hooks that block's size and text changes to UpdateTooltip. UpdateTooltip measures the
 * text through IsTextTrimmed, then sets or clears ToolTip.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanvaRen.Views.Behaviors
{
    public static class TrimmedTextBehavior
    {
        public static readonly DependencyProperty ShowTooltipOnTrimmedProperty =
            DependencyProperty.RegisterAttached(
                "ShowTooltipOnTrimmed",
                typeof(bool),
                typeof(TrimmedTextBehavior),
                new PropertyMetadata(false, OnShowTooltipOnTrimmedChanged));

        public static bool GetShowTooltipOnTrimmed(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShowTooltipOnTrimmedProperty);
        }

        public static void SetShowTooltipOnTrimmed(DependencyObject obj, bool value)
        {
            obj.SetValue(ShowTooltipOnTrimmedProperty, value);
        }

        private static void OnShowTooltipOnTrimmedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBlock tb)
            {
                if ((bool)e.NewValue)
                {
                    // Setting false does not unsubscribe, and each true setting adds another
                    // handler; the tooltip is re-evaluated when the size or the text changes.
                    tb.SizeChanged += (s, ev) => UpdateTooltip(tb);
                    DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock)).AddValueChanged(tb, (s, ev) => UpdateTooltip(tb));
                }
            }
            else if (d is Label label && label.Content is TextBlock contentTb)
            {
                if ((bool)e.NewValue)
                {
                    contentTb.SizeChanged += (s, ev) => UpdateTooltip(contentTb);
                    DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock)).AddValueChanged(contentTb, (s, ev) => UpdateTooltip(contentTb));
                }
            }
            else if (d is Label pendingLabel && (bool)e.NewValue && !pendingLabel.IsLoaded)
            {
                // XAML sets this attribute before the Label's content, so the content is looked at
                // again once the Label has loaded.
                pendingLabel.Loaded += (s, ev) => OnShowTooltipOnTrimmedChanged(pendingLabel, e);
            }
        }

        /// <summary>
        /// ToolTip is overwritten on every call, so any tooltip set elsewhere on this TextBlock is
        /// replaced or cleared.
        /// </summary>
        private static void UpdateTooltip(TextBlock tb)
        {
            if (IsTextTrimmed(tb))
            {
                tb.ToolTip = tb.Text;
            }
            else
            {
                tb.ToolTip = null;
            }
        }

        private static bool IsTextTrimmed(TextBlock textBlock)
        {
            if (textBlock == null) return false;
            string text = textBlock.Text;
            if (string.IsNullOrEmpty(text)) return false;
            // A block not yet laid out has ActualWidth 0 and counts as untrimmed until a later
            // SizeChanged.
            if (textBlock.ActualWidth <= 0) return false;

            // Formatted text for measuring
            var typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
            // The text is measured with no width limit, using the block's font family, style,
            // weight, stretch and size.
            FormattedText formattedText = new FormattedText(
                text,
                CultureInfo.CurrentCulture,
                textBlock.FlowDirection,
                typeface,
                textBlock.FontSize,
                textBlock.Foreground ?? Brushes.Black);

            // The half-pixel margin absorbs rounding: text 120.3 wide in a 120-wide block fits,
            // while 120.6 counts as trimmed.
            return formattedText.WidthIncludingTrailingWhitespace > textBlock.ActualWidth + 0.5;
        }
    }
}
