/*
 * Immutable username and password pair, written under lowercase JSON keys and compared by value.
 */
using System.Collections.Generic;
using MvvmCross;
using Newtonsoft.Json;

namespace ValsaVio.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public class LoginRequestModel
    {
        [JsonProperty("username")]
        public string Username { get; }

        [JsonProperty("password")]
        public string Password { get; }

        public LoginRequestModel(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is LoginRequestModel objAsModel))
                return false;

            // Ordinal string equality on both fields, so usernames that differ only in case make
            // different requests.
            return Username == objAsModel.Username && Password == objAsModel.Password;
        }

        public override int GetHashCode()
        {
            var hashCode = 568732665;
            // EqualityComparer<string>.Default gives 0 for a null field instead of throwing, which
            // matches Equals treating two nulls as equal.
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Username);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Password);
            return hashCode;
        }
    }
}
