/*
 * Data contract for the JSON body of a token response. The member names map the snake_case fields.
 * A non-empty error_code or error_description marks the response as failed in TokenResult.
 */
using System.Runtime.Serialization;

namespace Telrevia.CRM.Plugins.Communication.JsonObjects.Responses
{
    [DataContract]
    public class TokenObject
    {
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        [DataMember(Name = "token_type")]
        public string TokenType { get; set; }

        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }

        [DataMember(Name = "expires_in")]
        public int ExpiresIn { get; set; }

        [DataMember(Name = "error_code")]
        public string ErrorCode { get; set; }

        [DataMember(Name = "error_description")]
        public string ErrorDescription { get; set; }
    }
}
