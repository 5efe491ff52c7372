// Replacement for the registry query web-service reference (SkaiTopas.VrRegistrQueryService).
using System;
using System.Net.Http;

namespace SkaiTopas.VrRegistrQueryService
{
    /// <summary>
    /// Small HTTP client standing in for the generated service reference, which is not part of
    /// the sources. The card dialog imports this namespace but calls nothing in it yet. The
    /// service address comes from the environment variable SKAITOPAS_VRREGISTR_URL, so the
    /// client can be pointed at a local service; without it the local default is used.
    /// </summary>
    public partial class VrRegistrQueryServiceClient
    {
        public const string AddressSetting = "SKAITOPAS_VRREGISTR_URL";
        public const string DefaultAddress = "http://localhost:8080/VrRegistrQueryService/";

        public Uri Address { get; private set; }

        public VrRegistrQueryServiceClient()
            : this(Environment.GetEnvironmentVariable(AddressSetting))
        {
        }

        public VrRegistrQueryServiceClient(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
                address = DefaultAddress;
            // A trailing slash keeps the last path segment when queries are appended.
            if (!address.EndsWith("/"))
                address = address + "/";
            Address = new Uri(address);
        }

        /// <summary>
        /// Sends a GET request for the relative query (e.g. "objektas?unikalusNr=4400-0000-0000")
        /// through the add-in's shared HttpClient and returns the response text. A failed status
        /// throws HttpRequestException.
        /// </summary>
        public string Query(string relativeQuery)
        {
            Uri uri = new Uri(Address, relativeQuery);
            HttpResponseMessage response = MyCommands.SkaiTopasHttpClient.GetAsync(uri).Result;
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsStringAsync().Result;
        }
    }
}
