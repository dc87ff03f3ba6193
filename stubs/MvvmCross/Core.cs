// Stand-in for MvvmCross 8 (core): the platform-neutral setup sequence (MvvmCross.Core) and the
// linker shells of MvvmCross.Core and MvvmCross.Plugin.
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Core
{
    /// <summary>
    /// Initialize() runs, in order: a fresh container (Mvx.IoCProvider); CreateLogProvider and
    /// CreateLogFactory (registered as ILoggerProvider / ILoggerFactory); IMvxViewModelLoader and
    /// IMvxNavigationService; CreateApp (registered as IMvxApplication); InitializeFirstChance;
    /// CreateViewPresenter (registered as IMvxViewPresenter); the app's Initialize();
    /// InitializeLookupDictionary (registered as IMvxViewsContainer); InitializeLastChance.
    /// Starting the app is left to the platform: resolve IMvxAppStart and StartAsync() it.
    /// </summary>
    public abstract class MvxSetup
    {
        public IMvxIoCProvider IoCProvider { get; private set; }

        public IMvxApplication App { get; private set; }

        public virtual void Initialize()
        {
            var ioCProvider = IoCProvider = MvxIoCProvider.Initialize();

            var logProvider = CreateLogProvider();
            if (logProvider != null)
            {
                ioCProvider.RegisterSingleton(logProvider);
            }
            ioCProvider.RegisterSingleton(CreateLogFactory() ?? NullLoggerFactory.Instance);

            ioCProvider.LazyConstructAndRegisterSingleton<IMvxViewModelLoader, MvxViewModelLoader>();
            ioCProvider.LazyConstructAndRegisterSingleton<IMvxNavigationService, MvxNavigationService>();

            App = CreateApp(ioCProvider);
            ioCProvider.RegisterSingleton(App);

            InitializeFirstChance(ioCProvider);

            ioCProvider.RegisterSingleton(CreateViewPresenter());

            App.Initialize();

            var viewsContainer = new MvxViewsContainer();
            viewsContainer.AddAll(InitializeLookupDictionary(ioCProvider));
            ioCProvider.RegisterSingleton<IMvxViewsContainer>(viewsContainer);

            InitializeLastChance(ioCProvider);
        }

        protected virtual ILoggerProvider CreateLogProvider() => null;

        /// <summary>Null: NullLoggerFactory.</summary>
        protected virtual ILoggerFactory CreateLogFactory() => null;

        protected abstract IMvxApplication CreateApp(IMvxIoCProvider ioCProvider);

        protected virtual void InitializeFirstChance(IMvxIoCProvider ioCProvider)
        {
        }

        protected abstract IMvxViewPresenter CreateViewPresenter();

        protected virtual IDictionary<Type, Type> InitializeLookupDictionary(IMvxIoCProvider ioCProvider) =>
            new Dictionary<Type, Type>();

        protected virtual void InitializeLastChance(IMvxIoCProvider ioCProvider)
        {
        }
    }

    /// <summary>Builds the app (TApplication) through the container.</summary>
    public abstract class MvxSetup<TApplication> : MvxSetup where TApplication : class, IMvxApplication
    {
        protected override IMvxApplication CreateApp(IMvxIoCProvider ioCProvider) => ioCProvider.IoCConstruct<TApplication>();
    }

    /// <summary>Linker shell: only constructed by LinkerPleaseInclude.</summary>
    public class MvxSettings
    {
    }
}

namespace MvvmCross.Plugin
{
    /// <summary>Linker shell: only constructed by LinkerPleaseInclude.</summary>
    public class MvxPluginManager
    {
        public MvxPluginManager(Func<Type, object> pluginConfiguration)
        {
        }
    }
}
