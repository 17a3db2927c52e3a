// Stand-in for the maker's Zoho form library (Torlafen.Zoho): checks a record and posts it as JSON to its form's address.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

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
        /// A record with missing required fields is not sent; its faults come back in StatusList.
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
                // An HTTP success is a success; the status line and the reply's body are kept as its statuses.
                return new ZohoRecordResult(response.IsSuccessStatusCode, new[] { $"{(int)response.StatusCode} {response.ReasonPhrase}", body });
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
    }
}
