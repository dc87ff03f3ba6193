/*
 * Reads a JSON stream into an object of the caller's type T.
 */
using MvvmCross;
using System.IO;

namespace ValsaVio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public interface IJsonConverterService
    {
        T Deserialize<T>(Stream stream);
    }
}
