/*
 * Result text and success flag read from the lost-password response.
 */
using MvvmCross;
using Newtonsoft.Json;

namespace ValsaVio.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public class UserPasswordLostResponseModel
    {
        [JsonProperty("result")]
        public string Result { get; set; }

        [JsonProperty("isSuccess")]
        public bool IsSuccess { get; set; }
    }
}
