/*
 * Builds a request Uri for one of three backend path layouts from a base address, a service
 * version, an optional domain and a query dictionary. ToUri uses EncodeMode to pick a per-pair
 * formatter and a Uri assembler, formats every query pair, then lets the assembler add the path
 * for ServiceVersion and join the pairs with '&'. The formatters never escape keys; values are
 * escaped only in the three encoded modes. A null Query, or an unsupported mode or version, makes
 * ToUri throw.
 */
using MvvmCross;
using ValsaVio.Core.Models.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace ValsaVio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public class RestApiUriBuilder
    {
        public string WebServiceURI { get; set; }

        public SeldenorWebServiceVersion ServiceVersion { get; set; }

        public Dictionary<string, string> Query { get; set; }

        public UrlEncodeMode EncodeMode { get; set; }

        public string Domain { get; set; }

        public Uri ToUri()
        {
            Func<KeyValuePair<string, string>, string> paramFormatter;
            Func<IList<string>, Uri> createUri;

            switch (this.EncodeMode)
            {
                case UrlEncodeMode.UrlEncoded:
                    paramFormatter = CreateEncodedParameterFromPair;
                    createUri = CreateEncodedUri;
                    break;

                case UrlEncodeMode.EscapedUriString:
                    paramFormatter = CreateEscapedParameterFromPair;
                    createUri = CreateEncodedUri;
                    break;

                case UrlEncodeMode.EscapedDataString:
                    paramFormatter = CreateEscapedDataParameterFromPair;
                    createUri = CreateEncodedUri;
                    break;

                case UrlEncodeMode.None:
                    paramFormatter = CreateUnencodedParameterFromPair;
                    createUri = CreateUnencodedUri;
                    break;

                default:
                    throw new NotSupportedException($"UrlEncodeMode {EncodeMode} is not supported");
            }
            // The formatted pairs keep the dictionary's enumeration order.
            var queryParams = this.Query.Select(paramFormatter).ToList();

            return createUri(queryParams);
        }

        public override string ToString()
        {
            // The Uri is rebuilt on every call, so property changes show up in the next string.
            return this.ToUri().ToString();
        }

        string CreateEncodedParameterFromPair(KeyValuePair<string, string> pair)
        {
            // HttpUtility.UrlEncode turns a space into '+' and reserved characters into percent
            // escapes.
            return string.Format("{0}={1}", pair.Key, HttpUtility.UrlEncode(pair.Value));
        }

        string CreateEscapedParameterFromPair(KeyValuePair<string, string> pair)
        {
            // EscapeUriString leaves reserved characters such as '&', '=' and '?' as they are.
            return string.Format("{0}={1}", pair.Key, Uri.EscapeUriString(pair.Value));
        }

        string CreateEscapedDataParameterFromPair(KeyValuePair<string, string> pair)
        {
            // EscapeDataString also percent-encodes reserved characters, so a value "a&b" becomes
            // "a%26b" and stays a single parameter.
            return string.Format("{0}={1}", pair.Key, Uri.EscapeDataString(pair.Value));
        }

        Uri CreateEncodedUri(IList<string> queryParams)
        {
            string url;
            switch (this.ServiceVersion)
            {
                case SeldenorWebServiceVersion.RestAPI:
                    url = this.WebServiceURI + "/RestAPI";
                    break;

                case SeldenorWebServiceVersion.WebAPIv1:

                    // Only the WebAPIv1 layout puts the domain into the path, so only this branch
                    // requires it.
                    if (String.IsNullOrEmpty(this.Domain))
                    {
                        throw new InvalidOperationException("Domain must be non-empty string");
                    }
                    // A base of "B" and a domain of "D" give "B/webapi/D/". A base that ends in
                    // '/' would produce a double slash, because nothing trims it.
                    url = this.WebServiceURI + "/webapi/" + this.Domain + '/';
                    break;

                case SeldenorWebServiceVersion.WebAPIv2:
                    url = this.WebServiceURI + "/webapi/v2/default";
                    break;

                default:
                    throw new NotSupportedException($"Service {ServiceVersion} is not supported");
            }

            // UriBuilder parses the path and takes the '&'-joined pairs as its query; an empty
            // list gives an empty query.
            var uriBuilder = new UriBuilder(url)
            {
                Query = string.Join("&", queryParams)
            };

            return uriBuilder.Uri;
        }

        string CreateUnencodedParameterFromPair(KeyValuePair<string, string> pair)
        {
            // Key and value are joined with no escaping at all.
            return pair.Key + "=" + pair.Value;
        }

        Uri CreateUnencodedUri(IList<string> queryParams)
        {
            var buffer = new StringBuilder();

            switch (this.ServiceVersion)
            {
                case SeldenorWebServiceVersion.RestAPI:
                    buffer.Append(this.WebServiceURI);
                    buffer.Append("/RestAPI");
                    break;

                case SeldenorWebServiceVersion.WebAPIv1:
                    if (String.IsNullOrEmpty(Domain))
                    {
                        throw new InvalidOperationException("Domain must be non-empty string");
                    }

                    buffer.Append(this.WebServiceURI);
                    buffer.Append("/webapi/");
                    buffer.Append(Domain);
                    buffer.Append('/');
                    break;

                case SeldenorWebServiceVersion.WebAPIv2:
                    buffer.Append(this.WebServiceURI);
                    buffer.Append("/webapi/v2/default");
                    break;

                default:
                    throw new NotSupportedException($"Service {ServiceVersion} is not supported");
            }

            // The '?' is written only when at least one pair exists, so an empty Query leaves no
            // trailing '?'.
            if (queryParams.Any())
            {
                buffer.Append('?');
                // The loop has no condition of its own. The Any check guarantees index 0 exists,
                // and the break after the last element ends it. For ["a=1","b=2"] it writes "a=1",
                // then "&b=2", then stops at i=1.
                for (int i = 0; ; ++i)
                {
                    if (i > 0)
                    {
                        buffer.Append('&');
                    }
                    buffer.Append(queryParams[i]);
                    if (i == queryParams.Count - 1) break;
                }
            }

            // The Uri constructor throws UriFormatException unless the text is an absolute URI; a
            // null WebServiceURI, for example, leaves only "/webapi/…".
            return new Uri(buffer.ToString());
        }
    }
}
