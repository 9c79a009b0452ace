// Stand-in for the SmartyStreets client package (ClientBuilder, SmartyException, US street API):
// the address-validation service cannot be reached from this build, so a lookup reports that
// through the exception its callers already handle.
using SmartyStreets.USStreetApi;

namespace SmartyStreets
{
    /// <summary>
    /// Raised when the address service cannot answer a lookup.
    /// </summary>
    public class SmartyException : Exception
    {
        public SmartyException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Builds a client for the credentials of a SmartyStreets account.
    /// </summary>
    public class ClientBuilder
    {
        private readonly string _authId;
        private readonly string _authToken;

        public ClientBuilder(string authId, string authToken)
        {
            _authId = authId;
            _authToken = authToken;
        }

        public Client BuildUsStreetApiClient() => new(_authId, _authToken);
    }
}

namespace SmartyStreets.USStreetApi
{
    /// <summary>
    /// The US street address client. The service is out of reach here: every lookup ends in a
    /// SmartyException and leaves the lookup's result empty.
    /// </summary>
    public class Client
    {
        internal Client(string authId, string authToken)
        {
            AuthId = authId;
            AuthToken = authToken;
        }

        internal string AuthId { get; }
        internal string AuthToken { get; }

        public Task SendAsync(Lookup lookup)
        {
            lookup.Result = [];
            throw new SmartyException("The address validation service cannot be reached.");
        }
    }

    /// <summary>
    /// One address to verify and, after SendAsync, its matching candidates.
    /// </summary>
    public class Lookup
    {
        public string? Street { get; set; }
        public string? Street2 { get; set; }
        public string? City { get; set; }
        public string? State { get; set; }
        public string? ZipCode { get; set; }
        public List<Candidate> Result { get; set; } = [];
    }

    /// <summary>
    /// A verified address.
    /// </summary>
    public class Candidate
    {
        public string? DeliveryLine1 { get; set; }
        public string? DeliveryLine2 { get; set; }
        public Components? Components { get; set; }
    }

    /// <summary>
    /// The parts of a verified address.
    /// </summary>
    public class Components
    {
        public string? CityName { get; set; }
        public string? State { get; set; }
        public string? ZipCode { get; set; }
        public string? Plus4Code { get; set; }
    }
}
