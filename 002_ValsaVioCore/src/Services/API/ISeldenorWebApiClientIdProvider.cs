/*
 * Provides the Web API client id and the handshake response data, both fetched asynchronously.
 */
using MvvmCross;
using ValsaVio.Core.Models.API;
using System;
using System.Threading.Tasks;

namespace ValsaVio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public interface ISeldenorWebApiClientIdProvider
    {
        Task<Guid> GetClientIdAsync();
        Task<HandshakeResponseModel> GetHandshakeDataAsync();
    }
}
