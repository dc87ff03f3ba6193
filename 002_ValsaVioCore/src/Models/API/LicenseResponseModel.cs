/*
 * JSON shape of the license response: a data block holding a flag to ignore app licenses and a
 * list of app ids. Each app id is paired with an expiry date read as day.month.four-digit-year.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using Newtonsoft.Json;
using ValsaVio.Core.Helpers;

namespace ValsaVio.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public class LicenseResponseModel
    {
        [JsonProperty("data")]
        public DataModel Data { get; set; }

        [Preserve(AllMembers = true)]
        public class AppIdModel
        {
            [JsonProperty("appID")]
            public string AppId { get; set; }
            [JsonProperty("expiredDate")]
            [JsonConverter(typeof(DateFormatConverter), "dd.MM.yyyy")]
            public DateTime ExpiredDate { get; set; }
        }

        [Preserve(AllMembers = true)]
        public class DataModel
        {
            [JsonProperty("ignoreAppLicenses")]
            public bool IgnoreAppLicenses { get; set; }

            /// <summary>
            /// Null when the JSON has no "appIDs" key.
            /// </summary>
            [JsonProperty("appIDs")]
            public List<AppIdModel> AppIds { get; set; }
        }
    }
}
