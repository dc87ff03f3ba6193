/*
 * Names MvvmCross framework types and their constructors in method bodies so a build-time linker
 * that strips unreferenced code keeps them available. The methods work by being seen at build
 * time; they need not be called, and assigning to the parameter c has no effect for any caller.
 */
using MvvmCross.Commands;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Plugin;
using MvvmCross.Views;

namespace ValsaVio.Core.Linker
{
    /// <summary>
    /// Preserve with AllMembers keeps these Include methods from being stripped themselves.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class LinkerPleaseInclude
    {
        public void Include(MvxSettings c)
        {
            c = new MvxSettings();
        }

        public void Include(MvxStringToTypeParser c)
        {
            c = new MvxStringToTypeParser();
        }

		public void Include(MvxPluginManager c)
        {
            // The null argument only satisfies the constructor signature; the reference to the
            // constructor is what keeps it.
            c = new MvxPluginManager(null);
        }

        public void Include(MvxViewModelLoader c)
        {
            c = new MvxViewModelLoader(null);
        }

        public void Include(MvxNavigationService service, IMvxViewModelLoader loader, IMvxViewDispatcher viewDispatcher, IMvxIoCProvider ioCProvider)
        {
            // The new instance is discarded; the expression only references the three-argument
            // constructor.
            new MvxNavigationService(loader, viewDispatcher, ioCProvider);
        }

        public void Include(MvxViewModelByNameLookup c)
        {
            c = new MvxViewModelByNameLookup();
        }

        public void Include(MvxViewModelViewTypeFinder c)
        {
            c = new MvxViewModelViewTypeFinder(null, null);
        }

        public void Include(MvxViewModelViewLookupBuilder c)
        {
            c = new MvxViewModelViewLookupBuilder();
        }



        public void Include(MvxCommandCollectionBuilder c)
        {
            c = new MvxCommandCollectionBuilder();
        }

        public void Include(MvxStringDictionaryNavigationSerializer c)
        {
            c = new MvxStringDictionaryNavigationSerializer();
        }



        public void Include(MvxChildViewModelCache c)
        {
            c = new MvxChildViewModelCache();
        }
    }
}
