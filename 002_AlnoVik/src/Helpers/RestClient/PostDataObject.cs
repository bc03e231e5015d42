namespace AlnoVik.Helpers.RestClient
{
    /// <summary>
    /// The body of every API request: the server method, the verb it relays with, the query
    /// string and the payload.
    /// </summary>
    public class PostDataObject
    {
        public string callBackMethod { get; set; }
        public string methodType { get; set; }
        public string @params { get; set; }
        public object @object { get; set; }
    }
}
