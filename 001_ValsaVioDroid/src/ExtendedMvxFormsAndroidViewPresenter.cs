/*
 * Supplies MvvmCross with a Forms page presenter of the app's own type. It is created on first
 * read and that same instance is registered as an IoC singleton, so later resolutions share it.
 */
using System.Collections.Generic;
using System.Reflection;
using MvvmCross;
using MvvmCross.Forms.Platforms.Android.Presenters;
using MvvmCross.Forms.Presenters;
using Xamarin.Forms;

namespace ValsaVio.Droid
{
    [Preserve(AllMembers = true)]
    public class ExtendedMvxFormsAndroidViewPresenter : MvxFormsAndroidViewPresenter
    {
        private IMvxFormsPagePresenter _formsPagePresenter;

        public ExtendedMvxFormsAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies, Application formsApplication) : base(androidViewAssemblies, formsApplication)
        {
        }
        
        /// <summary>
        /// A value assigned through the setter replaces the cached presenter but is not registered
        /// with IoC. Only the lazily created instance is registered.
        /// </summary>
        public override IMvxFormsPagePresenter FormsPagePresenter
        {
            get
            {
                if (_formsPagePresenter == null)
                {
                    _formsPagePresenter = new UI.ExtendedMvxFormsPagePresenter(this);
                    Mvx.IoCProvider.RegisterSingleton(_formsPagePresenter);
                }
                return _formsPagePresenter;
            }
            set => _formsPagePresenter = value;
        }
    }
}
