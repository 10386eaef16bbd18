/*
 * Gives view models change notification plus a shared set of paths and settings. CommonProperties
 * fills these from Util and the resource dictionary when it is constructed. BaseViewModel adds
 * SetProperty, which assigns a backing field and raises PropertyChanged only when the value
 * differs.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using IDComponent.AppResource;
using IDComponent.Utility;

namespace LanvaRen.ViewModels.BaseViewModels
{   
    /// <summary>
    /// Base class for view models
    /// </summary>
    public class BaseViewModel : CommonProperties, INotifyPropertyChanged
    {
        bool isDedupUser = false;
        public  event PropertyChangedEventHandler PropertyChanged;
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // PropertyChanged is null while nobody has subscribed, and this check keeps the call
            // from throwing then.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns true only when the value changed, and CallerMemberName fills propertyName with
        /// the calling property's name. For example, setting "a" over "a" returns false and raises
        /// nothing.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // EqualityComparer<T>.Default uses T's own Equals, so two distinct strings with the
            // same text count as equal and raise nothing.
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                RaisePropertyChanged(propertyName);
                return true;
            }
            return false;
        }
    }


    public class CommonProperties
    {
        public string AppPath { get; set; }
        public string ExePath { get; set; }
        public string ProfileName { get; set; }
        public string IBWINSERVERINI { get; set; }
        public string IBWINIDRIVEINI { get; set; }
        public string ELMERAIDRIVE { get; set; }
        public string IBCOMMON { get; set; }
        public string IDREGPATH { get; set; }
        public Util ObjUtil { get; set; }


        /// <summary>
        /// Runs before any derived constructor body, so subclasses can already use these values in
        /// their own constructors.
        /// </summary>
        public CommonProperties()
        {
            AppPath = Util.GetAppDataPath();
            ExePath = System.AppDomain.CurrentDomain.BaseDirectory;
            ProfileName = Util.GetCurrentProfilename();
            IBWINSERVERINI = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            IBWINIDRIVEINI = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            ELMERAIDRIVE = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
            // Unlike the neighbouring values, this folder name is a fixed literal rather than a
            // resource lookup.
            IBCOMMON = "IBCOMMON";
            IDREGPATH = ResourceDictionary.Resources.GetResource("IDREGPATH");
            // Calls GetCurrentProfilename a second time and passes the result through
            // StripSpecialChars, whereas ProfileName keeps the unstripped value.
            ObjUtil = new Util(AppPath, ExePath, Util.StripSpecialChars(Util.GetCurrentProfilename()));

        }

    }
}
