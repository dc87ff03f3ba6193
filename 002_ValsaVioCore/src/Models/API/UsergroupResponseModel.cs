/*
 * User group response: a success flag, an error message, and data that offers the value both as
 * one text and as a string array.
 */
using MvvmCross;
using Newtonsoft.Json;

namespace ValsaVio.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public class UsergroupResponseModel
    {
        [JsonProperty("data")]
        public DataModel Data { get; set; }

        [JsonProperty("isSuccess")]
        public bool IsSuccess { get; set; }

        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; set; }

        [Preserve(AllMembers = true)]
        public class DataModel
        {
            [JsonProperty("valueText")]
            public string ValueText { get; set; }

            [JsonProperty("valueArray")]
            public string[] ValueArray { get; set; }
        }
    }
}
