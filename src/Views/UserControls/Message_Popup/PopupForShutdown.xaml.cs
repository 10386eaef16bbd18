using IDComponent.Utility;
using LanvaRen.ViewModels.MessageBoxServices;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace LanvaRen.Views.UserControls.Message_Popup
{
    /// <summary>
    /// Interaction logic for PopupForShutdown.xaml
    /// </summary>
    public partial class PopupForShutdown : UserControl
    {
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// The countdown length in seconds; the text starts at 30 and each tick lowers it by one.
        /// </summary>
        private int timerLimit = 30;
        private string seconds = string.Empty;

        public PopupForShutdown()
        {
            InitializeComponent();

            // A 1000 ms interval makes each tick one second of the countdown.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 1000);

            Loaded += delegate {
                secTb.Text = timerLimit.ToString();
                // The handler is attached on Loaded and removed on Unloaded, so reloading the
                // control does not add a second handler. The remaining count is kept across an
                // unload, not reset.
                timer.Tick += timer_Tick;
                timer.Start();
                Keyboard.Focus(this);
            };

            // Unloaded event may get raised due to a lot reasons.
            // Like, if the parent that contains the usercontrol get hidden, it raises Unloaded of child.
            // Hence we will not be assuming that the control is unloaded forever.
            Unloaded += delegate {
                secTb.Text = String.Empty;
                timer.Tick -= timer_Tick;
                timer.Stop();
            };
        }

        void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The count is decremented before the test, so the shutdown runs on the 30th tick,
                // when the count reaches 0.
                if (--timerLimit == 0)
                {
                    secTb.Text = "00";
                    // The timer is stopped before the shutdown call, so a failing shutdown is not
                    // retried on the next tick.
                    timer.Stop();
                    Util util = new Util(Util.GetLocalPath(), System.Windows.Forms.Application.StartupPath);
                    util.ShutdownSystem();
                }
                else
                {
                    seconds = timerLimit.ToString();
                    // Pads single digits with a leading zero, for example 9 becomes "09". The
                    // count stays between 1 and 29 here.
                    secTb.Text = seconds.Length == 2 ? seconds : "0" + seconds;
                }
            }
            catch (Exception)
            {

            }
        }

        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (this.DataContext is MessageBoxViewModelBase)
                {
                    // Key.System is what WPF reports while Alt is held, with the letter in
                    // SystemKey. Alt+S or Return closes with "true"; Alt+C or Escape closes with
                    // "false".
                    if (e.Key == Key.System && e.SystemKey == Key.S || e.Key == Key.Return)
                    {
                        (this.DataContext as MessageBoxViewModelBase).ClosePopUp.Execute("true");
                        Keyboard.ClearFocus();
                    }
                    else if (e.Key == Key.System && e.SystemKey == Key.C || e.Key == Key.Escape)
                    {
                        (this.DataContext as MessageBoxViewModelBase).ClosePopUp.Execute("false");
                        Keyboard.ClearFocus();
                    }
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
