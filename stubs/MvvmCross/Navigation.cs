// Stand-in for MvvmCross 8 (core): MvvmCross.Navigation — the navigation service, which loads the
// view model, then hands a request to the view presenter registered in the container.
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Navigation.EventArguments
{
    public interface IMvxNavigateEventArgs
    {
    }
}

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        /// <summary>
        /// These overloads return a plain Task here, whereas in MvvmCross 8 the navigation methods
        /// without a result return Task&lt;bool&gt;.
        /// </summary>
        Task Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel;
        Task Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter>;
        Task<TResult> Navigate<TViewModel, TResult>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModelResult<TResult>;
        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter, TResult>;
        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);
        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Navigate: view model built by the loader (container + Prepare(param) + Initialize()), then
    /// IMvxViewPresenter.Show(request) with ViewModelType, ViewModelInstance and PresentationValues.
    /// Result navigation then waits on the view model's CloseCompletionSource: the value given to
    /// Close(vm, result), or default (null) when the page is closed without one (cancelled).
    /// Close asks the presenter to close the view model's page.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly IMvxViewModelLoader _viewModelLoader;
        private readonly IMvxIoCProvider _ioCProvider;

        public MvxNavigationService(IMvxViewModelLoader viewModelLoader, IMvxIoCProvider ioCProvider)
        {
            _viewModelLoader = viewModelLoader;
            _ioCProvider = ioCProvider;
        }

        /// <summary>The view dispatcher is not used: presenters are called on the caller's (UI) thread.</summary>
        public MvxNavigationService(IMvxViewModelLoader viewModelLoader, IMvxViewDispatcher viewDispatcher, IMvxIoCProvider ioCProvider)
            : this(viewModelLoader, ioCProvider)
        {
        }

        private IMvxViewPresenter ViewPresenter => (_ioCProvider ?? Mvx.IoCProvider).Resolve<IMvxViewPresenter>();

        public Task Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var request = new MvxViewModelRequest(viewModelType, presentationBundle);
            request.ViewModelInstance = _viewModelLoader.LoadViewModel(request, null);
            return ViewPresenter.Show(request);
        }

        public Task Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel =>
            Navigate(typeof(TViewModel), presentationBundle, cancellationToken);

        public Task Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter>
        {
            var request = new MvxViewModelRequest(typeof(TViewModel), presentationBundle);
            request.ViewModelInstance = _viewModelLoader.LoadViewModel(request, param, null);
            return ViewPresenter.Show(request);
        }

        public Task<TResult> Navigate<TViewModel, TResult>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModelResult<TResult>
        {
            var request = new MvxViewModelRequest(typeof(TViewModel), presentationBundle);
            request.ViewModelInstance = _viewModelLoader.LoadViewModel(request, null);
            return ShowForResultAsync<TResult>(request, cancellationToken);
        }

        public Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var request = new MvxViewModelRequest(typeof(TViewModel), presentationBundle);
            request.ViewModelInstance = _viewModelLoader.LoadViewModel(request, param, null);
            return ShowForResultAsync<TResult>(request, cancellationToken);
        }

        private async Task<TResult> ShowForResultAsync<TResult>(MvxViewModelRequest request, CancellationToken cancellationToken)
        {
            var closeCompletionSource = new TaskCompletionSource<object>();
            ((IMvxViewModelResult<TResult>)request.ViewModelInstance).CloseCompletionSource = closeCompletionSource;
            // Cancelling here only ends the wait with default and leaves the page shown, whereas
            // MvvmCross closes the view model when the token is cancelled.
            using (cancellationToken.Register(() => closeCompletionSource.TrySetCanceled()))
            {
                await ViewPresenter.Show(request);
                try
                {
                    return (TResult)await closeCompletionSource.Task;
                }
                catch (OperationCanceledException)
                {
                    return default;
                }
            }
        }

        public Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default) =>
            ViewPresenter.Close(viewModel);

        /// <summary>The result is handed over before the page closes, so the waiting caller gets it.</summary>
        public Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default)
        {
            viewModel.CloseCompletionSource?.TrySetResult(result);
            return Close(viewModel, cancellationToken);
        }
    }

    /// <summary>Linker shell: only constructed by LinkerPleaseInclude.</summary>
    public class MvxStringDictionaryNavigationSerializer
    {
    }
}
