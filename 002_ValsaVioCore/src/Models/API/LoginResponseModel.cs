/*
 * Reads the login response: a success flag, a result text and a data block. The data block holds
 * the user's number, names, a list of GUIDs, a service URI, a second username and password pair,
 * and the available domains.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using Newtonsoft.Json;

namespace ValsaVio.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public class LoginResponseModel
    {
        [JsonProperty("data")]
        public DataModel Data { get; set; }

        [JsonProperty("result")]
        public string Result { get; set; }

        [JsonProperty("isSuccess")]
        public bool IsSuccess { get; set; }

        [Preserve(AllMembers = true)]
        public class DataModel
        {
            [JsonProperty("adrNr")]
            public int AdrNr { get; set; }

            /// <summary>
            /// An array despite the singular name; the JSON value must be a list of GUID strings.
            /// </summary>
            [JsonProperty("guid")]
            public Guid[] Guid { get; set; }

            [JsonProperty("dblibWebSrvcURI")]
            public string DblibWebSrvcURI { get; set; }

            [JsonProperty("username")]
            public string Username { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("prename")]
            public string Prename { get; set; }

            [JsonProperty("seldenorUserUsername")]
            public string SeldenorUserUsername { get; set; }

            [JsonProperty("seldenorUserPassword")]
            public string SeldenorUserPassword { get; set; }

            /// <summary>
            /// Each domain carries only a name. The list is null when the JSON has no "domains"
            /// key.
            /// </summary>
            [JsonProperty("domains")]
            public IList<DomainModel> Domains { get; set; }
        }

        [Preserve(AllMembers = true)]
        public class DomainModel
        {
            [JsonProperty("name")]
            public string Name { get; set; }
        }
    }
}
