using System.Collections.Generic;

namespace AlnoVik.DTO
{
    /// <summary>
    /// The mail notifications a user follows or stops following.
    /// </summary>
    public class ReceiveProcessMailDTO
    {
        public string LoginId { get; set; }
        public string Email { get; set; }
        public List<int> ProcessMailsIDs { get; set; }
    }

    /// <summary>
    /// The server's reply to a follow or not-follow request; the app reads none of it.
    /// </summary>
    public class SendProcessMailDTO
    {
    }
}
