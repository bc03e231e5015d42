/*
 * Carries the login exchange. The first group of properties is filled by the app for the request,
 * and the second group, from Token onwards, is what the server's login reply fills.
 */
namespace AlnoVik.DTO
{
    /// <summary>
    /// Login request (sent inside the signed "assertion" token) and the server's login reply.
    /// </summary>
    public class TokenDTO
    {
        public string ApplicationId { get; set; }
        public string DomainUrl { get; set; }
        public string DeviceSerial { get; set; }
        public string DeviceMAC { get; set; }
        public string Mail { get; set; }
        public string Password { get; set; }
        public string DeviceInfo { get; set; }

        public string Token { get; set; }
        public string ErrorMessage { get; set; }
        public string LoginId { get; set; }
        public string BranchId { get; set; }
        public string CountryId { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string CompanyContactId { get; set; }
    }
}
