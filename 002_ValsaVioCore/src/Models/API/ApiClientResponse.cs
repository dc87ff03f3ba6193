/*
 * Holds data, an error, or both. Each state is worked out by comparing the value with its type's
 * default, so no separate flag is stored.
 */
using System;
using System.Collections.Generic;
using MvvmCross;

namespace ValsaVio.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public class ApiClientResponse<TData, TError>
    {
        private readonly TData _data;
        private readonly TError _error;

        public TData Data => _data;
        public TError Error => _error;

        public ApiClientResponse(TData data, TError error)
        {
            _data = data;
            _error = error;
        }

        public ApiClientResponse(TData data)
        {
            _data = data;
            _error = default(TError);
        }

        public ApiClientResponse(TError error)
        {
            _data = default(TData);
            _error = error;
        }

        /// <summary>
        /// Default means null for reference types and zero or false for value types, so with TError
        /// bool, an error of false counts as no error.
        /// </summary>
        public bool HasError => !EqualityComparer<TError>.Default.Equals(Error, default(TError));

        public bool HasData => !EqualityComparer<TData>.Default.Equals(Data, default(TData));

        /// <summary>
        /// Needs data and no error. With TData int, a result of 0 is not Ok even without an error.
        /// </summary>
        public bool IsOk => HasData && !HasError;
    }
}
