/*
 * Typed wrapper over the platform's note (annotation) record. Each property reads or writes one
 * attribute by logical name, and a missing attribute reads as null.
 */
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    [EntityLogicalNameAttribute("annotation")]
    public class AnnotationEntity : Entity
    {
        public AnnotationEntity()
            : base("annotation")
        {
        }

        /// <summary>
        /// Reference to the record this note is attached to.
        /// </summary>
        public EntityReference ObjectId
        {
            get { return GetAttributeValue<EntityReference>("objectid"); }
            set { SetAttributeValue("objectid", value); }
        }

        public string Subject
        {
            get { return GetAttributeValue<string>("subject"); }
            set { SetAttributeValue("subject", value); }
        }

        public string NoteText
        {
            get { return GetAttributeValue<string>("notetext"); }
            set { SetAttributeValue("notetext", value); }
        }

        public string MimeType
        {
            get { return GetAttributeValue<string>("mimetype"); }
            set { SetAttributeValue("mimetype", value); }
        }

        public string FileName
        {
            get { return GetAttributeValue<string>("filename"); }
            set { SetAttributeValue("filename", value); }
        }

        /// <summary>
        /// File content of an attachment note, which the platform stores as Base64 text; FileName
        /// and MimeType describe it.
        /// </summary>
        public string DocumentBody
        {
            get { return GetAttributeValue<string>("documentbody"); }
            set { SetAttributeValue("documentbody", value); }
        }
    }
}
