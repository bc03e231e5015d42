using System;

namespace AlnoVik.Configuration
{
    /// <summary>
    /// The web API addresses. All of them come from the environment variable ALNOVIK_API_URL
    /// (default http://127.0.0.1:5080/); the gateway answers on any path, so each environment
    /// is a path of its own and the settings page can tell them apart.
    /// </summary>
    public static class Server
    {
        static readonly string ApiUrl = Environment.GetEnvironmentVariable("ALNOVIK_API_URL") is string url && url != "" ? url.TrimEnd('/') + "/" : "http://127.0.0.1:5080/";

        public static readonly string Production = ApiUrl;
        public static readonly string Prod_API = ApiUrl + "api/";
        public static readonly string PreProd = ApiUrl + "preprod/";
        public static readonly string QA_Preprod = ApiUrl + "qa/";
        public static readonly string Demo = ApiUrl + "demo/";
    }
}
