/*
 * Caches a handshake response and answers feature questions from the backend's mobile data
 * version. GetHandshakeDataAsync fills the cache on first use and FlushAsync clears it. Both run
 * under a single-slot semaphore, so only one handshake runs at a time and callers that were
 * waiting reuse its result. Each feature check compares the cached version against its own
 * threshold.
 */
using Microsoft.Extensions.Logging;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ValsaVio.Core.Services.API
{
    [MvvmCross.PreserveAttribute(AllMembers = true)]
    public class SeldenorDomainService : ISeldenorDomainService
    {
        /// ~ .ctor
        public SeldenorDomainService(IApiService apiService, ISeldenorWebApiClientIdProvider clientIdProvider, ISettingsAdapter settingsAdapter, ILogger<SeldenorDomainService> logger)
        {
            this._settingsAdapter = settingsAdapter;
            this._apiService = apiService;
            this._clientIdProvider = clientIdProvider;
            this._logger = logger;
            // An initial count of 1 makes the semaphore an async mutex around the cache.
            _semaphore = new SemaphoreSlim(1);
        }
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly ISeldenorWebApiClientIdProvider _clientIdProvider;
        private readonly IApiService _apiService;
        private readonly SemaphoreSlim _semaphore;
        private readonly ILogger<SeldenorDomainService> _logger;
        private HandshakeResponseModel _cache;
        /// - .ctor

        public async Task RefreshAsync()
        {
            // Flush and refetch each take the semaphore separately, so another caller can run
            // between the two steps.
            await FlushAsync();
            await GetHandshakeDataAsync();
        }

        public async Task FlushAsync()
        {
            await _semaphore.WaitAsync();

            try
            {
                this._cache = null;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<bool> IsExtendedInventoryInfoAvailableAsync()
        {
            bool hasHandshake = await GetHandshakeDataAsync();

            // A failed handshake short-circuits the && to false. A null cache also yields false,
            // because the lifted comparison on null is false.
            return hasHandshake && this._cache?.SeldenorMobileDataVersion >= 20190702;
        }

        private async Task<bool> GetHandshakeDataAsync()
        {
            await _semaphore.WaitAsync();

            try
            {
                // Only a successful handshake is cached; failures leave the cache empty, so the
                // next call tries again.
                if (this._cache != null)
                {
                    return true;
                }
                HandshakeResponseModel handshake = await this._clientIdProvider.GetHandshakeDataAsync();
                // A null handshake throws NullReferenceException here, which the catch below logs
                // and turns into false.
                if (handshake.IsSuccess)
                {
                    this._cache = handshake;

                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Cannot perform a handshake");

                return false;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<bool> IsAppointmentGroupsFeatureAvailableAsync()
        {
            bool hasHandshake = await GetHandshakeDataAsync();

            // This threshold is higher than the one in IsExtendedInventoryInfoAvailableAsync, so
            // any version that passes here also passes there.
            return hasHandshake && this._cache?.SeldenorMobileDataVersion >= 20191010;
        }
    }
}
