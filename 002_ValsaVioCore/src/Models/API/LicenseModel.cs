/*
 * Immutable license flags whose constructor rejects any feature flag set on an invalid license, so
 * an invalid license always has all three flags false. Equality, both operators and hashing
 * compare the three flags.
 */
using System;
using MvvmCross;
using Newtonsoft.Json;

namespace ValsaVio.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public struct LicenseModel : IEquatable<LicenseModel>
    {
        public bool IsValid { get; }
        public bool IsCalendarAllowed { get; }
        public bool IsCatalogAllowed { get; }

        public LicenseModel(bool isValid, bool isCalendarAllowed, bool isCatalogAllowed)
        {
            // A valid license keeps the feature flags as given, e.g. (true, true, false) allows
            // the calendar only.
            if (isValid)
            {
                IsValid = true;
                IsCalendarAllowed = isCalendarAllowed;
                IsCatalogAllowed = isCatalogAllowed;
                return;
            }
            // An invalid license with any feature flag true throws ArgumentException, e.g. (false,
            // true, false).
            if (isCalendarAllowed)
            {
                throw new ArgumentException("");
            }
            if (isCatalogAllowed)
            {
                throw new ArgumentException("");
            }
            IsValid = false;
            IsCalendarAllowed = false;
            IsCatalogAllowed = false;
        }

        /// <summary>
        /// All flags false, so it also equals default(LicenseModel), whose bool fields are false
        /// too.
        /// </summary>
        public static LicenseModel NoLicense = new LicenseModel(false, false, false);

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = 673588154;
                hashCode = hashCode * -1521134295 + IsValid.GetHashCode();
                hashCode = hashCode * -1521134295 + IsCalendarAllowed.GetHashCode();
                hashCode = hashCode * -1521134295 + IsCatalogAllowed.GetHashCode();
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is LicenseModel model)
            {
                return Equals(model);
            }
            return false;
        }

        public static bool operator ==(LicenseModel left, LicenseModel right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(LicenseModel left, LicenseModel right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// Field-by-field comparison that Equals(object) and both operators delegate to.
        /// </summary>
        public bool Equals(LicenseModel other)
        {
            return IsValid == other.IsValid &&
            IsCalendarAllowed == other.IsCalendarAllowed &&
            IsCatalogAllowed == other.IsCatalogAllowed;
        }
    }
}
