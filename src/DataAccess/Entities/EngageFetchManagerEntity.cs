using System;
using Microsoft.Xrm.Sdk.Client;
using Telrevia.CRM.Plugins.DataAccess.Validation;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.DataAccess.Entities
{
    /// <summary>
    /// The Engage Fetch Manager entity.
    /// </summary>
    [EntityLogicalName("sp_engagefetchmanager")]
    public class EngageFetchManagerEntity : Microsoft.Xrm.Sdk.Entity, IValidatableEntity
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EngageFetchManagerEntity"/> class.
        /// </summary>
        public EngageFetchManagerEntity()
            : base("sp_engagefetchmanager")
        {
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the BatchId.
        /// </summary>
        public Guid? BatchId
        {
            get
            {
                // The batch id is stored as text and parsed into a Guid on read.
                var batchId = this.GetAttributeValue<string>("sp_batchid");

                if (string.IsNullOrEmpty(batchId))
                {
                    return null;
                }

                return batchId.ToNullableGuid();
            }

            set
            {
                var batchId = value.HasValue ? value.ToString() : null;
                this.SetAttributeValue("sp_batchid", batchId);
            }
        }

        /// <summary>
        /// Gets or sets the attempts.
        /// </summary>
        public string Attempts
        {
            get { return this.GetAttributeValue<string>("sp_attempts"); }
            set { this.SetAttributeValue("sp_attempts", value); }
        }

        /// <summary>
        /// Gets or sets the continuation token.
        /// </summary>
        public string ContinuationToken
        {
            get { return this.GetAttributeValue<string>("sp_continuationtoken"); }
            set { this.SetAttributeValue("sp_continuationtoken", value); }
        }

        /// <summary>
        /// Gets or sets the request.
        /// </summary>
        public string Request
        {
            get { return this.GetAttributeValue<string>("sp_request"); }
            set { this.SetAttributeValue("sp_request", value); }
        }

        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public string Response
        {
            get { return this.GetAttributeValue<string>("sp_response"); }
            set { this.SetAttributeValue("sp_response", value); }
        }

        /// <summary>
        /// Gets or sets the log.
        /// </summary>
        public string Log
        {
            get { return this.GetAttributeValue<string>("sp_errorlog"); }
            set { this.SetAttributeValue("sp_errorlog", value); }
        }

        /// <summary>
        /// Gets or sets EngageFetchProcessor property.
        /// </summary>
        public EngageFetchProcessorEntity FetchProcessor { get; set; }

        #endregion // Properties

        #region IValidatableEntity Members

        /// <summary>
        /// Validates the entity.
        /// </summary>
        public void Validate()
        {
            // Both a batch id and a non-empty continuation token are needed before the manager is
            // valid.
            if (!this.BatchId.HasValue)
            {
                throw new ArgumentException($"Parameter has to be set for {nameof(EngageFetchManagerEntity)} entity.", nameof(this.BatchId));
            }

            if (string.IsNullOrEmpty(this.ContinuationToken))
            {
                throw new ArgumentException($"Parameter has to be set for {nameof(EngageFetchManagerEntity)} entity.", nameof(this.ContinuationToken));
            }
        }

        #endregion // IValidatableEntity Members
    }
}
