// Stand-in for the maker's Zoho form library (Torlafen.Zoho): checks a record and posts it as JSON to its form's address.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Torlafen.Zoho
{
    public class ZohoCreatorApi
    {
        private readonly HttpClient _client;

        public ZohoCreatorApi(HttpClient client)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
        }

        /// <summary>
        /// A record with missing or malformed fields is not sent; its faults come back in StatusList.
        /// </summary>
        public async Task<ZohoRecordResult> AddRecord(RegistrationRecordBuilder record)
        {
            var faults = record.Validate();
            if (faults.Count > 0)
            {
                return new ZohoRecordResult(false, faults);
            }

            var content = new StringContent(record.Build().ToString(Formatting.None), Encoding.UTF8, "application/json");
            using (var response = await _client.PostAsync(record.Form.Address, content).ConfigureAwait(false))
            {
                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return ZohoRecordResult.FromResponse(response.IsSuccessStatusCode, $"{(int)response.StatusCode} {response.ReasonPhrase}", body);
            }
        }
    }

    public class ZohoRecordResult
    {
        internal ZohoRecordResult(bool success, IEnumerable<string> statusList)
        {
            Success = success;
            StatusList = statusList.ToList();
        }

        public bool Success { get; }

        public IEnumerable<string> StatusList { get; }

        /// <summary>
        /// Reads a reply such as {"message": "Record added"} or {"error": {"Email": "Invalid"}}; "error" may also be
        /// a text or a list. A reply holding an error, or an HTTP failure, is no success.
        /// </summary>
        internal static ZohoRecordResult FromResponse(bool httpSuccess, string httpStatus, string body)
        {
            var statuses = new List<string>();
            JToken error = null;
            try
            {
                if (JToken.Parse(body ?? "") is JObject reply)
                {
                    if (reply["message"] is JValue message)
                    {
                        statuses.Add(message.ToString());
                    }

                    error = reply["error"];
                }
            }
            catch (JsonException)
            {
            }

            switch (error)
            {
                case JObject fields:
                    statuses.AddRange(fields.Properties().Select(p => $"{p.Name}: {p.Value}"));
                    break;
                case JArray list:
                    statuses.AddRange(list.Select(e => e.ToString()));
                    break;
                case JValue text:
                    statuses.Add(text.ToString());
                    break;
            }

            var success = httpSuccess && error == null;
            if (!success && statuses.Count == 0)
            {
                statuses.Add(httpStatus);
            }

            return new ZohoRecordResult(success, statuses);
        }
    }
}
