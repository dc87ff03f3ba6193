/*
 * Immutable lost-password request body: the user name or e-mail, and whether to send by SMS.
 */
using MvvmCross;
using Newtonsoft.Json;

namespace ValsaVio.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public class UserPasswordLostRequestModel
    {
        [JsonProperty("userName_or_email")]
        public string UserNameOrEmail { get; }

        [JsonProperty("send2sms")]
        public bool Send2Sms { get; }

        /// <summary>
        /// sendToSms is stored as Send2Sms and written under "send2sms".
        /// </summary>
        public UserPasswordLostRequestModel(string userNameOrEmail, bool sendToSms)
        {
            UserNameOrEmail = userNameOrEmail;
            Send2Sms = sendToSms;
        }
    }
}
