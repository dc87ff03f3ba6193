/*
 * Reports exceptions with string tags. SetUserInfo and RemoveUserInfo set and clear a user id and
 * full name.
 */
using MvvmCross;
using System;
using System.Collections.Generic;

namespace ValsaVio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IExceptionReporterAdapter
    {
        void SetUserInfo(string userId, string userFullName);
        void RemoveUserInfo();

        void Log(Exception e, IList<string> tags);
        void Log(Exception e, params string[] tags);
    }
}
