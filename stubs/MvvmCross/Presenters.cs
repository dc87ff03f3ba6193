// Stand-in for MvvmCross 8 (core): the view presenter contract (MvvmCross.Presenters), the
// attribute-driven presenter base, and the view model → view lookup (MvvmCross.Views).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Presenters
{
    /// <summary>Resolved from the container by the navigation service for every Show and Close.</summary>
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> Close(IMvxViewModel viewModel);
    }

    /// <summary>
    /// Finds the view of the request's view model in IMvxViewsContainer, takes its presentation
    /// attribute (or CreatePresentationAttribute's default) and runs the action registered for
    /// that attribute's type (or the nearest registered base type).
    /// </summary>
    public abstract class MvxAttributeViewPresenter : IMvxViewPresenter
    {
        private IDictionary<Type, MvxPresentationAttributeAction> _attributeTypesToActionsDictionary;

        /// <summary>Filled by RegisterAttributeTypes on first access.</summary>
        public virtual IDictionary<Type, MvxPresentationAttributeAction> AttributeTypesToActionsDictionary
        {
            get
            {
                if (_attributeTypesToActionsDictionary == null)
                {
                    _attributeTypesToActionsDictionary = new Dictionary<Type, MvxPresentationAttributeAction>();
                    RegisterAttributeTypes();
                }
                return _attributeTypesToActionsDictionary;
            }
        }

        public abstract void RegisterAttributeTypes();

        /// <summary>The attribute used for a view that carries none.</summary>
        public abstract MvxBasePresentationAttribute CreatePresentationAttribute(Type viewModelType, Type viewType);

        public virtual Type GetViewType(Type viewModelType) =>
            Mvx.IoCProvider.Resolve<IMvxViewsContainer>().GetViewType(viewModelType);

        public virtual MvxBasePresentationAttribute GetPresentationAttribute(MvxViewModelRequest request)
        {
            var viewType = GetViewType(request.ViewModelType);
            var attribute = viewType.GetCustomAttributes(typeof(MvxBasePresentationAttribute), true)
                .OfType<MvxBasePresentationAttribute>().FirstOrDefault();
            if (attribute == null)
            {
                return CreatePresentationAttribute(request.ViewModelType, viewType);
            }
            attribute.ViewType ??= viewType;
            attribute.ViewModelType ??= request.ViewModelType;
            return attribute;
        }

        protected MvxPresentationAttributeAction GetPresentationAttributeAction(MvxBasePresentationAttribute attribute)
        {
            for (var type = attribute.GetType(); type != null; type = type.BaseType)
            {
                if (AttributeTypesToActionsDictionary.TryGetValue(type, out var action))
                {
                    return action;
                }
            }
            throw new KeyNotFoundException($"No presentation action registered for {attribute.GetType().Name}");
        }

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            var attribute = GetPresentationAttribute(request);
            return GetPresentationAttributeAction(attribute).ShowAction(attribute.ViewType, attribute, request);
        }

        public virtual Task<bool> Close(IMvxViewModel viewModel)
        {
            var attribute = GetPresentationAttribute(new MvxViewModelRequest(viewModel.GetType()) { ViewModelInstance = viewModel });
            return GetPresentationAttributeAction(attribute).CloseAction(viewModel, attribute);
        }
    }
}

namespace MvvmCross.Presenters.Attributes
{
    /// <summary>Base of the attributes that say how a view is presented.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public abstract class MvxBasePresentationAttribute : Attribute
    {
        public Type ViewType { get; set; }

        public Type ViewModelType { get; set; }
    }

    public class MvxPresentationAttributeAction
    {
        /// <summary>(view type, attribute, request) → shown.</summary>
        public Func<Type, MvxBasePresentationAttribute, MvxViewModelRequest, Task<bool>> ShowAction { get; set; }

        /// <summary>(view model, attribute) → closed.</summary>
        public Func<IMvxViewModel, MvxBasePresentationAttribute, Task<bool>> CloseAction { get; set; }
    }
}

namespace MvvmCross.Views
{
    public interface IMvxViewDispatcher
    {
    }

    public interface IMvxViewsContainer
    {
        void Add(Type viewModelType, Type viewType);
        void AddAll(IDictionary<Type, Type> viewModelsToViews);
        /// <summary>Throws KeyNotFoundException for a view model without a view.</summary>
        Type GetViewType(Type viewModelType);
    }

    public class MvxViewsContainer : IMvxViewsContainer
    {
        private readonly Dictionary<Type, Type> _viewModelsToViews = new Dictionary<Type, Type>();

        public void Add(Type viewModelType, Type viewType) => _viewModelsToViews[viewModelType] = viewType;

        public void AddAll(IDictionary<Type, Type> viewModelsToViews)
        {
            foreach (var pair in viewModelsToViews)
            {
                Add(pair.Key, pair.Value);
            }
        }

        public Type GetViewType(Type viewModelType) =>
            _viewModelsToViews.TryGetValue(viewModelType, out var viewType)
                ? viewType
                : throw new KeyNotFoundException($"No view registered for {viewModelType.FullName}");
    }

    /// <summary>Linker shell: only constructed by LinkerPleaseInclude.</summary>
    public class MvxViewModelViewTypeFinder
    {
        public MvxViewModelViewTypeFinder(object viewModelByNameLookup, object viewModelTypeFinder)
        {
        }
    }

    /// <summary>Linker shell: only constructed by LinkerPleaseInclude.</summary>
    public class MvxViewModelViewLookupBuilder
    {
    }
}
