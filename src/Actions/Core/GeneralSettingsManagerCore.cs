using Telrevia.CRM.Plugins.Cryptography;
using Telrevia.CRM.Plugins.Extensions;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.Common;

namespace Telrevia.CRM.Plugins.Actions.Core
{
    /// <summary>
    /// Encrypts a plain-text refresh token in place on the settings entity before it is stored.
    /// </summary>
    public class GeneralSettingsManagerCore
    {
        #region Properties

        /// <summary>
        /// Gets a Acoustic General Settings entity
        /// </summary>
        private EngageGeneralSettingsEntity EngageGeneralSettings { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// GeneralSettingsManagerCore constructor
        /// </summary> 
        /// <param name="engageGeneralSettings">An engage general settings entity.</param> 
        public GeneralSettingsManagerCore(EngageGeneralSettingsEntity engageGeneralSettings)
        {
            Check.ForNullReference(engageGeneralSettings, "engageGeneralSettings != null");
            this.EngageGeneralSettings = engageGeneralSettings;
        }

        #endregion

        #region Methods


        /// <summary>
        /// Executes the business logic related to the GeneralSettingsManagerCore class.
        /// </summary>
        public void Execute()
        {
            // A token that is already Encryptor output is left as it is, so saving the record again
            // does not encrypt it twice. An empty token is left as it is.
            if (string.IsNullOrEmpty(this.EngageGeneralSettings.RefreshToken) || this.EngageGeneralSettings.RefreshToken.IsBase64())
            {
                return;
            }

            // Encrypt refresh token.
            var encryptedRefreshToken = Encryptor.Encrypt(this.EngageGeneralSettings.RefreshToken);
            this.EngageGeneralSettings.RefreshToken = encryptedRefreshToken;
        }

        #endregion
    }
}
