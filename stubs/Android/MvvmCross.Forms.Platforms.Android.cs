// Stands in for MvvmCross.Forms 8's Android part (MvvmCross.Forms.Platforms.Android: the setup that
// starts an MvvmCross Forms app, its activity and its view presenter) and for MvvmCross's Android
// presenter contract (MvvmCross.Platforms.Android.Presenters).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Core;
using MvvmCross.Forms.Platforms.Android.Core;
using MvvmCross.Forms.Platforms.Android.Presenters;
using MvvmCross.Forms.Presenters;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Xamarin.Forms.Platform.Android;
using FormsApplication = Xamarin.Forms.Application;

namespace MvvmCross.Platforms.Android.Presenters
{
    /// <summary>The view presenter of an Android app (the one the navigation service calls).</summary>
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }
}

namespace MvvmCross.Forms.Platforms.Android.Presenters
{
    /// <summary>
    /// The Android view presenter of a Forms app: every view is a Forms page, so each request goes
    /// to the Forms page presenter. (The view assemblies would hold native Android views; a Forms
    /// app shows none.)
    /// </summary>
    public class MvxFormsAndroidViewPresenter : IMvxAndroidViewPresenter, IMvxFormsViewPresenter
    {
        private IMvxFormsPagePresenter _formsPagePresenter;

        public MvxFormsAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies, FormsApplication formsApplication)
        {
            FormsApplication = formsApplication;
        }

        public FormsApplication FormsApplication { get; set; }

        public virtual IMvxFormsPagePresenter FormsPagePresenter
        {
            get => _formsPagePresenter ??= new MvxFormsPagePresenter(this);
            set => _formsPagePresenter = value;
        }

        public virtual Task<bool> Show(MvxViewModelRequest request) => FormsPagePresenter.Show(request);

        public virtual Task<bool> Close(IMvxViewModel viewModel) => FormsPagePresenter.Close(viewModel);
    }
}

namespace MvvmCross.Forms.Platforms.Android.Core
{
    /// <summary>
    /// The setup the activity runs (MvxSetup.Initialize, in its order): Forms.Init and the Forms
    /// application in InitializeFirstChance, then the Android view presenter, registered also as
    /// IMvxFormsViewPresenter.
    /// </summary>
    public abstract class MvxFormsAndroidSetup : MvxSetup
    {
        private Activity _activity;
        private Bundle _bundle;

        protected Context ApplicationContext { get; private set; }

        public FormsApplication FormsApplication { get; private set; }

        /// <summary>Runs the whole setup for the activity that starts the app.</summary>
        public virtual void PlatformInitialize(Activity activity, Bundle bundle)
        {
            _activity = activity;
            _bundle = bundle;
            ApplicationContext = activity.ApplicationContext;
            Initialize();
        }

        protected abstract FormsApplication CreateFormsApplication();

        protected override void InitializeFirstChance(IMvxIoCProvider ioCProvider)
        {
            global::Xamarin.Forms.Forms.Init(_activity, _bundle);
            FormsApplication = CreateFormsApplication();
            base.InitializeFirstChance(ioCProvider);
        }

        /// <summary>The app's own assemblies: the setup's and the Forms application's.</summary>
        protected virtual IEnumerable<Assembly> GetViewAssemblies() =>
            new[] { GetType().Assembly, FormsApplication.GetType().Assembly }.Distinct();

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var presenter = new MvxFormsAndroidViewPresenter(GetViewAssemblies(), FormsApplication);
            Mvx.IoCProvider.RegisterSingleton<IMvxFormsViewPresenter>(presenter);
            return presenter;
        }
    }

    /// <summary>TApplication (the core app) is built through the container, TFormsApplication with new().</summary>
    public class MvxFormsAndroidSetup<TApplication, TFormsApplication> : MvxFormsAndroidSetup
        where TApplication : class, IMvxApplication
        where TFormsApplication : FormsApplication, new()
    {
        protected override IMvxApplication CreateApp(IMvxIoCProvider ioCProvider) => ioCProvider.IoCConstruct<TApplication>();

        protected override FormsApplication CreateFormsApplication() => new TFormsApplication();
    }
}

namespace MvvmCross.Forms.Platforms.Android.Views
{
    /// <summary>
    /// The activity of an MvvmCross Forms app. OnCreate runs the type named Setup from the activity's
    /// assembly, loads the Forms application and starts the app (navigation to its first view model).
    /// </summary>
    public class MvxFormsAppCompatActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var setupType = GetType().Assembly.GetTypes().Single(type => type.Name == "Setup");
            var setup = (MvxFormsAndroidSetup)Activator.CreateInstance(setupType);
            setup.PlatformInitialize(this, bundle);

            LoadApplication(setup.FormsApplication);
            StartApp();
        }

        /// <summary>Awaited here, so a failing start surfaces on the UI thread as it would crash the app.</summary>
        private async void StartApp()
        {
            await Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync();
        }
    }
}
