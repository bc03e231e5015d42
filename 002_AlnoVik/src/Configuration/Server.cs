using System;

namespace AlnoVik.Configuration
{
    /// <summary>
    /// The web API addresses. All of them come from the environment variable ALNOVIK_API_URL
    /// (default http://127.0.0.1:5080/).
    /// </summary>
    public static class Server
    {
        static readonly string ApiUrl = Environment.GetEnvironmentVariable("ALNOVIK_API_URL") is string url && url != "" ? url : "http://127.0.0.1:5080/";

        public static readonly string Production = ApiUrl;
        public static readonly string Prod_API = ApiUrl;
        public static readonly string PreProd = ApiUrl;
        public static readonly string QA_Preprod = ApiUrl;
        public static readonly string Demo = ApiUrl;
    }
}
