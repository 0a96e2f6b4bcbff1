/*
 * Keeps a service reply in both text and byte form, converting between them with one encoding,
 * UTF-8 by default. Either Accept overload fills both properties and returns the same instance, so
 * calls can be chained. A later Accept replaces the earlier reply.
 */
using System.Text;
using Telrevia.CRM.Plugins.Common;

namespace Telrevia.CRM.Plugins.Communication
{
    public class Response
    {
        private readonly Encoding _encoding;

        public Response() : this(Encoding.UTF8) { }

        public Response(Encoding encoding)
        {
            _encoding = encoding;
        }

        public byte[] ResponseBinary { get; private set; }

        public string ResponseString { get; private set; }

        public Response Accept(string result)
        {
            Check.ForNullReference(result, nameof(result) + " != null");
            ResponseBinary = _encoding.GetBytes(result);
            ResponseString = result;

            return this;
        }

        public Response Accept(byte[] result)
        {
            Check.ForNullReference(result, nameof(result) + " != null");
            ResponseBinary = result;
            ResponseString = _encoding.GetString(result);

            return this;
        }
    }
}
