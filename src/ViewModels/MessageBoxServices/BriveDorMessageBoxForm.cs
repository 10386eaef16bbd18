/*
 * Opens modal message dialogs. Each public method builds a MessageBoxViewModelBase for one dialog
 * kind, finds an owner window with GetWindow, and passes both to a new MessageBoxService, whose
 * OpenDialog blocks until the window closes and returns a PopupResult. The methods then return
 * that result as is or reduce it to a bool. All methods except Show and ShowWithHyperLink show
 * nothing when the PopupType argument is not the one they expect. ShowServiceStopmessage also
 * takes a named system mutex and checks the open windows, so that a second service-stop dialog
 * does not open.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;


namespace LanvaRen.ViewModels.MessageBoxServices
{
    public static class BriveDorMessageBoxForm
    {
        /// <summary>
        /// The Global\\ prefix puts the name in the namespace shared by all sessions, so the lock
        /// spans every running instance of the app.
        /// </summary>
        private const string MutexName = "Global\\BriveDorMessageBoxFormMutex";
        /// <summary>
        /// Returns true only when the dialog closes with OK. OkCancel, NoInternet and UpgradeClose
        /// each show their own kind with the tooltip flag set. Every other PopupType gets the
        /// OK-button dialog, which is the only branch that passes showToolTip on.
        /// </summary>
        public static bool Show(string Text, PopupType popupType, WindowType windowType, bool showToolTip = false)
        {
            var vm = new MessageBoxService();
            Window owner = null;
            owner = GetWindow(windowType);
            PopupResult popupResultType = PopupResult.CANCEL;

            if (popupType.Equals(PopupType.PopUpWithOkCancel))
            {
                popupResultType = vm.OpenDialog
                   (new MessageBoxViewModelBase(Text, PopupType.PopUpWithOkCancel.ToString(), string.Empty, string.Empty, true), owner);
            }

            else if (popupType.Equals(PopupType.PopupForNoInternet))
            {
                popupResultType = vm.OpenDialog
                    (new MessageBoxViewModelBase(Text, PopupType.PopupForNoInternet.ToString(), string.Empty, string.Empty, true), owner);
                // Any result other than Continue counts as OK here. For example, CANCEL becomes OK
                // and Show returns true, so only Continue gives false.
                if (popupResultType != PopupResult.Continue)
                {
                    popupResultType = PopupResult.OK;
                }
            }

            else if (popupType.Equals(PopupType.PopupforUpgradeClose))
            {
                popupResultType = vm.OpenDialog
                   (new MessageBoxViewModelBase(Text, PopupType.PopupforUpgradeClose.ToString(), string.Empty, string.Empty, true), owner);
            }
            else
            {
                popupResultType = vm.OpenDialog
                (new MessageBoxViewModelBase(Text, PopupType.PopUpWithOkButton.ToString(), string.Empty, string.Empty, showToolTip), owner);
            }
            if (popupResultType.Equals(PopupResult.OK))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// popupType is not read. The dialog is always the OK-button kind, carrying the link label
        /// and target, and the method returns true only on OK.
        /// </summary>
        public static bool ShowWithHyperLink(string Text, PopupType popupType, WindowType windowType, string HyperLinkText, string HyperLink)
        {
            var vm = new MessageBoxService();
            Window owner = null;
            owner = GetWindow(windowType);
            PopupResult popupResultType = PopupResult.CANCEL;
            popupResultType = vm.OpenDialog(new MessageBoxViewModelBase(Text, PopupType.PopUpWithOkButton.ToString(), HyperLinkText, HyperLink, true), owner);
            if (popupResultType.Equals(PopupResult.OK))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the owner by comparing each open window's ToString() with a fixed name, and Shell
        /// and SelectiveSync each return the first match. WindowType.Null, any other value, no
        /// match, or an exception (such as Application.Current being null) all give null, and
        /// OpenDialog then centres the dialog on the screen.
        /// </summary>
        private static Window GetWindow(WindowType windowType)
        {
            try
            {
                if (windowType != WindowType.Null)
                {
                    foreach (Window w in Application.Current.Windows)
                    {
                        if (windowType.Equals(WindowType.Shell))
                        {
                            if (!w.ToString().Equals("BriveDor.Shell"))
                                continue;
                            return w;
                        }
                        else if (windowType.Equals(WindowType.SelectiveSync))
                        {
                            if (w.ToString().Equals("BriveDorViews.UserControls.SyncViews.SelectiveSyncWindow"))
                            {
                                return w;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return null;
        }

        /// <summary>
        /// WaitOne(0) tries the mutex without waiting, so while another thread or process holds it,
        /// this call returns without a dialog. A Mutex is reentrant for its owning thread, so a
        /// nested call on the same UI thread while the dialog is open still gets it; the window
        /// check below covers that case. Any exception, including an AbandonedMutexException from
        /// WaitOne, is swallowed.
        /// </summary>
        public static void ShowServiceStopmessage(PopupType popupType, WindowType windowType)
        {
            try
            {
                using (var mutex = new Mutex(false, MutexName))
                {
                    if (!mutex.WaitOne(0))
                    {
                        mutex.Dispose();
                        return;
                    }
                    // An open message window whose view model already has the service-stop type
                    // means such a dialog is showing. In that case the mutex is released and
                    // nothing more is opened.
                    if (Application.Current.Windows.OfType<LanvaRen.Views.Windows.BriveDorMessageWindow>().FirstOrDefault(w =>
                    {
                        MessageBoxViewModelBase vm = w.DataContext as MessageBoxViewModelBase;
                        return vm != null && vm.PopUpType == PopupType.PopUpforServiceStop.ToString();
                    }) != null)
                    {
                        mutex.ReleaseMutex();
                        return;
                    }

                    try
                    {
                        var vm = new MessageBoxService();
                        Window owner = null;
                        owner = GetWindow(windowType);

                        // Only PopUpforServiceStop opens a dialog, and it has empty text; other
                        // types just take and release the mutex. The mutex stays held for as long
                        // as the modal dialog is open.
                        if (popupType.Equals(PopupType.PopUpforServiceStop))
                            vm.OpenDialog(new MessageBoxViewModelBase(string.Empty, PopupType.PopUpforServiceStop.ToString(),
                                     string.Empty, string.Empty, true), owner);
                    }

                    finally
                    {
                        mutex.ReleaseMutex();
                        mutex.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
   

        /// <summary>
        /// Only YesNoMessageBox shows a dialog; any other type returns false at once. True means
        /// the dialog closed with OK.
        /// </summary>
        public static bool ShowYesNoDialog(string Text, PopupType popupType, WindowType windowType)
        {
            var vm = new MessageBoxService();
            Window owner = null;
            owner = GetWindow(windowType);
            PopupResult popupResultType = PopupResult.CANCEL;

            if (popupType.Equals(PopupType.YesNoMessageBox))
            {
                popupResultType = vm.OpenDialog
                    (new MessageBoxViewModelBase(Text, PopupType.YesNoMessageBox.ToString(), string.Empty, string.Empty, true), owner);
            }

            if (popupResultType.Equals(PopupResult.OK))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the raw result so that callers can tell the three buttons apart. A type other
        /// than PopupWithYesNoCancelButtons shows nothing and gives CANCEL.
        /// </summary>
        public static PopupResult ShowYesNoCancelDialog(string Text, PopupType popupType, WindowType windowType)
        {
            var vm = new MessageBoxService();
            Window owner = null;
            owner = GetWindow(windowType);
            PopupResult popupResultType = PopupResult.CANCEL;
            if (popupType.Equals(PopupType.PopupWithYesNoCancelButtons))
            {
                popupResultType = vm.OpenDialog
                    (new MessageBoxViewModelBase(Text, PopupType.PopupWithYesNoCancelButtons.ToString(), string.Empty, string.Empty, true), owner);
            }
            return popupResultType;
        }

        /// <summary>
        /// Text is not passed on, so the shutdown dialog gets an empty message. Returns true only
        /// on OK.
        /// </summary>
        public static bool ShowShutdownDialog(string Text, PopupType popupType, WindowType windowType)
        {
            var vm = new MessageBoxService();
            Window owner = null;
            owner = GetWindow(windowType);
            PopupResult popupResultType = PopupResult.CANCEL;

            if (popupType.Equals(PopupType.PopupForShutdown))
            {
                popupResultType = vm.OpenDialog
                    (new MessageBoxViewModelBase(string.Empty, PopupType.PopupForShutdown.ToString(), string.Empty, string.Empty, true), owner);
            }

            if (popupResultType.Equals(PopupResult.OK))
            {
                return true;
            }

            return false;
        }


        public static bool ShowUpgradeContinueDialog(string Text, PopupType popupType, WindowType windowType)
        {
            var vm = new MessageBoxService();
            Window owner = null;
            owner = GetWindow(windowType);
            // Starts at Continue, not CANCEL. Only an Upgrade result gives true, so a mismatched
            // type or any other button gives false.
            PopupResult popupResultType = PopupResult.Continue;
            if (popupType.Equals(PopupType.PopupforUpgradeContinue))
            {
                popupResultType = vm.OpenDialog
                    (new MessageBoxViewModelBase(Text, PopupType.PopupforUpgradeContinue.ToString(), string.Empty, string.Empty, true), owner);
            }
            if (popupResultType.Equals(PopupResult.Upgrade))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Shows the dialog as YesNoMessageBox with the do-not-show check box visible. After it
        /// closes, the box state is written into boolVal as "1" or "0"; for example, a ticked box
        /// gives "1". For a type other than YesNoCheckBox no dialog opens, boolVal keeps its
        /// incoming value and false is returned.
        /// </summary>
        public static bool ShowYesNoCheckBoxDialog(string Text, PopupType popupType, WindowType windowType, ref string boolVal)
        {
            var vm = new MessageBoxService();
            Window owner = null;
            owner = GetWindow(windowType);
            PopupResult popupResultType = PopupResult.CANCEL;

            if (popupType.Equals(PopupType.YesNoCheckBox))
            {
                MessageBoxViewModelBase msgVmBase = new MessageBoxViewModelBase(Text, PopupType.YesNoMessageBox.ToString(), string.Empty, string.Empty, true) { IsDoNotShowVisible = true };
                popupResultType = vm.OpenDialog(msgVmBase, owner);
                boolVal = msgVmBase.IsChecked ? "1" : "0";
            }


            if (popupResultType.Equals(PopupResult.OK))
            {
               
                return true;
            }
            return false;
        }

        public static PopupResult ShowRestoreSummary(string Text, PopupType popupType, WindowType windowType,bool isRestoreChecked)
        {
            var vm = new MessageBoxService();
            // isRestoreChecked sets the locate flag that OpenDialog copies onto the view model,
            // while view-log keeps the service default of true. A type other than
            // PopUpforRestoreSum gives CANCEL without a dialog.
            vm.isLocateVisible = isRestoreChecked;
            Window owner = null;
            owner = GetWindow(windowType);
            PopupResult popupResultType = PopupResult.CANCEL;

            if (popupType.Equals(PopupType.PopUpforRestoreSum))
            {
                popupResultType = vm.OpenDialog
                    (new MessageBoxViewModelBase(Text, PopupType.PopUpforRestoreSum.ToString(), string.Empty, string.Empty, true), owner);
             }
            return popupResultType;
        }

        public static PopupResult ShowRestoreCloseMessageBox(string Text, PopupType popupType, WindowType windowType,bool isViewLogVisible)
        {
            var vm = new MessageBoxService();
            // Shows the same restore-summary dialog, but locate is always shown and
            // isViewLogVisible decides the view-log option.
            vm.isLocateVisible = true;
            vm.isViewLogVisible = isViewLogVisible;
            Window owner = null;
            owner = GetWindow(windowType);
            PopupResult popupResultType = PopupResult.CANCEL;

            if (popupType.Equals(PopupType.PopUpforRestoreSum))
            {
                popupResultType = vm.OpenDialog
                    (new MessageBoxViewModelBase(Text, PopupType.PopUpforRestoreSum.ToString(), string.Empty, string.Empty, true), owner);
            }
            return popupResultType;
        }
    }
}
