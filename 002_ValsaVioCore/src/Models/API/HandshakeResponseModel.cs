using System;
using MvvmCross;
using Newtonsoft.Json;

namespace ValsaVio.Core.Models.API
{
    /// <summary>
    /// The wire names mix PascalCase with "isSuccess". The JsonProperty names are what the server
    /// sends, so keep them as written.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class HandshakeResponseModel
    {
        /// <summary>
        /// Statuscode
        /// </summary>
        [JsonProperty("ReturnCode")]
        public int ReturnCode { get; set; }

        /// <summary>
        /// Statusmessage
        /// </summary>
        [JsonProperty("Message")]
        public string Message { get; set; }

        /// <summary>
        /// Aktuelle Version des Backends
        /// </summary>
        [JsonProperty("ServerVersion")]
        public Version ServerVersion { get; set; }

        [JsonProperty("SeldenorMobileDataVersion")]
        public int SeldenorMobileDataVersion { get; set; }

        /// <summary>
        /// ob der Handshake erfolgreich ist
        /// </summary>
        [JsonProperty("isSuccess")]
        public bool IsSuccess { get; set; }

        /// <summary>
        /// IsSuccess, ReturnCode and Result are separate fields. Nothing here derives one from
        /// another.
        /// </summary>
        [JsonProperty("Result")]
        public string Result { get; set; }
    }
}
