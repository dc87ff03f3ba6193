/*
 * Extends the Acr.UserDialogs IUserDialogs interface with confirms configured by
 * ExtendedConfirmConfig. One returns a disposable handle, and the other returns a task that yields
 * a string rather than a bool.
 */
using Acr.UserDialogs;
using MvvmCross;
using ValsaVio.Core.Models.Dialogs;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ValsaVio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IExtendedUserDialogs : IUserDialogs
    {
        IDisposable Confirm(ExtendedConfirmConfig config);
        Task<string> ConfirmAsync(ExtendedConfirmConfig config, CancellationToken? cancelToken = null);
    }
}
