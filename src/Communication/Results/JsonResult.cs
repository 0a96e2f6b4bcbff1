/*
 * Base for results whose reply is JSON. The constructor deserializes the reply into the given type
 * and stores it as JsonObject for subclasses to cast. IsValid is set only when deserialization
 * succeeds, and IsSuccess is left for subclasses to decide.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using Telrevia.CRM.Plugins.Common;

namespace Telrevia.CRM.Plugins.Communication.Results
{
    public class JsonResult : Result
    {
        protected object JsonObject { get; private set; }

        protected JsonResult(string response, Type type)
        {
            Check.ForNullReference(response, nameof(response) + " != null");
            Check.ForNullReference(type, nameof(type) + " != null");

            Deserialize(response, type);
        }

        private void Deserialize(string response, Type type)
        {
            try
            {
                JsonObject = DeserializeObject(response, type);
                IsValid = true;
            }
            catch (SerializationException ex)
            {
                Fault.Accept("Json deserialization failure.",
                    $"Error: {ex.Message} Response: {response}");
            }
        }

        public static object DeserializeObject(string response, Type type)
        {
            var jsonSerializer = new DataContractJsonSerializer(type);
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(response)))
            {
                return jsonSerializer.ReadObject(ms);
            }
        }

        public static string SerializeObject(Type type, object obj)
        {
            var jsonSerializer = new DataContractJsonSerializer(type);
            using (var ms = new MemoryStream())
            {
                jsonSerializer.WriteObject(ms, obj);
                // The stream is rewound after writing; otherwise the reader would start at the end
                // and return an empty string.
                ms.Position = 0;
                using (var sr = new StreamReader(ms))
                {
                    return sr.ReadToEnd();
                }
            }
        }
    }
}
