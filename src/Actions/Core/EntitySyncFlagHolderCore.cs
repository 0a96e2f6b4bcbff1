/*
 * Keeps a recipient's EngageSync flag switched on across an update. The constructor takes the
 * prior and current recipient states, and Execute copies a true flag from the prior state onto the
 * current one.
 */
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Common.Enums;

namespace Telrevia.CRM.Plugins.Actions.Core
{
    /// <summary>
    /// The entity sync flag holder core class.
    /// </summary>
    public class EntitySyncFlagHolderCore
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntitySyncFlagHolderCore"/> class.
        /// </summary>
        /// <param name="preRecipient">The recipient's state prior to update</param>
        /// <param name="currentRecipient">The recipient's current state</param>
        public EntitySyncFlagHolderCore(
            RecipientEntity preRecipient,
            RecipientEntity currentRecipient)
        {
            // Only the current state is required. The prior state may be null, and Execute then
            // has nothing to carry over.
            Check.ForNullReference(currentRecipient, $"{nameof(currentRecipient)} != null");

            this.PreRecipient = preRecipient;
            this.CurrentRecipient = currentRecipient;
        }

        /// <summary>
        /// Gets the recipient's current state.
        /// </summary>
        private RecipientEntity CurrentRecipient { get; }

        /// <summary>
        /// Gets the recipient's prior state.
        /// </summary>
        private RecipientEntity PreRecipient { get; }

        /// <summary>
        /// Execute services.
        /// </summary>
        public void Execute()
        {
            // The flag is only ever raised here, never cleared. A true prior value forces the
            // current value to true, while a false or missing prior state leaves the current value
            // as it was.
            if (this.PreRecipient != null && this.PreRecipient.EngageSync)
            {
                this.CurrentRecipient.EngageSync = true;
            }
        }
    }
}
