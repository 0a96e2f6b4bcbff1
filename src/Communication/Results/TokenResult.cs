/*
 * Reads a token reply as a TokenObject. The call succeeds only when the reply deserializes and
 * carries neither an error code nor an error description.
 */
using Telrevia.CRM.Plugins.Communication.JsonObjects.Responses;

namespace Telrevia.CRM.Plugins.Communication.Results
{
    public class TokenResult : JsonResult
    {
        public TokenObject Token { get; }

        public TokenResult(string response) : base(response, typeof(TokenObject))
        {
            if (!IsValid) return;

            Token = (TokenObject)JsonObject;
            IsSuccess = string.IsNullOrEmpty(Token.ErrorCode) &&
                        string.IsNullOrEmpty(Token.ErrorDescription);
            
            if (IsSuccess) return;

            Fault.Accept(null, Token.ErrorDescription, Token.ErrorCode);
        }
    }
}
