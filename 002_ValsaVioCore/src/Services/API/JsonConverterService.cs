/*
 * Deserializes JSON from a stream with one Newtonsoft JsonSerializer shared across calls. For
 * target types in the eligibility set, the reader also gets a shared property-name table and char
 * array pool, so strings and buffers are reused between reads. Every other type is read with a
 * plain reader.
 */
using MvvmCross;
using Newtonsoft.Json;
using ValsaVio.Core.Helpers;
using System;
using System.Collections.Generic;
using System.IO;

namespace ValsaVio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public class JsonConverterService : IJsonConverterService
    {
        /// ~ .ctor
        public JsonConverterService()
        {
            _serializer = new JsonSerializer();
            _jsonArrayPool = new JsonArrayPool();
            _jsonNameTable = new AutomaticJsonNameTable(100);
            _eligibleForJsonNameTable = new HashSet<Type>();
        }

        private readonly JsonSerializer _serializer;
        private readonly IArrayPool<char> _jsonArrayPool;
        private readonly DefaultJsonNameTable _jsonNameTable;
        private readonly HashSet<Type> _eligibleForJsonNameTable;
        /// - .ctor

        public T Deserialize<T>(Stream stream)
        {
            // Disposing the StreamReader also disposes the stream passed in, so the caller cannot
            // read it again after this call.
            using (var sr = new StreamReader(stream))
            using (var jsonTextReader = new JsonTextReader(sr))
            {
                if (ShouldUseJsonNameTable<T>())
                {
                    jsonTextReader.PropertyNameTable = _jsonNameTable;
                    jsonTextReader.ArrayPool = _jsonArrayPool;
                }

                return _serializer.Deserialize<T>(jsonTextReader);
            }
        }

        private bool ShouldUseJsonNameTable<T>()
        {
            return _eligibleForJsonNameTable.Contains(typeof(T));
        }
    }
}
