using System.Buffers;
using MvvmCross;
using Newtonsoft.Json;

namespace ValsaVio.Core.Helpers
{
    /// <summary>
    /// Lends Json.NET its character buffers from the shared array pool, so reading large replies
    /// does not allocate a new buffer each time.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class JsonArrayPool : IArrayPool<char>
    {
        public char[] Rent(int minimumLength)
        {
            return ArrayPool<char>.Shared.Rent(minimumLength);
        }

        public void Return(char[] array)
        {
            ArrayPool<char>.Shared.Return(array);
        }
    }
}
