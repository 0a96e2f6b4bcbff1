using Telrevia.CRM.Plugins.Communication.Results;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;

namespace Telrevia.CRM.Plugins.Actions.Core
{
    /// <summary>
    /// Fetches a new access token from the service when the stored one is invalid, or always when
    /// testing the connection, and reloads the saved storage record.
    /// </summary>
    public class TokenManagerCore
    {
        #region Properties

        /// <summary>
        /// DataInterface Api Command property
        /// </summary>
        private IEngageApiCommandRepository ApiCommandRepository { get; }

        /// <summary>
        /// DataInterface General Settings property
        /// </summary>
        private IEngageGeneralSettingsRepository GeneralSettingsRepository { get; }

        /// <summary>
        /// DataInterface Token Storage property
        /// </summary>
        private IEngageTokenStorageRepository TokenStorageRepository { get; }

        /// <summary>
        /// General Settings Entity property
        /// </summary>
        private EngageGeneralSettingsEntity GeneralSettings { get; set; }

        /// <summary>
        /// Token Storage Entity property
        /// </summary>
        public EngageTokenStorageEntity TokenStorage { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// TokenManagerCore Constructor
        /// </summary>
        /// <param name="entity">A token storage Entity.</param>
        /// <param name="repositoryFactory">A repository factory.</param>
        public TokenManagerCore(EngageTokenStorageEntity entity, RepositoryFactory repositoryFactory)
        {
            Check.ForNullReference(repositoryFactory, "repositoryFactory != null");
            Check.ForNullReference(entity, "entity != null");

            this.GeneralSettingsRepository = repositoryFactory.GetEngageGeneralSettingsRepository();
            this.ApiCommandRepository = repositoryFactory.GetEngageApiCommandRepository();
            this.TokenStorageRepository = repositoryFactory.GetEngageTokenStorageRepository();
            this.TokenStorage = entity;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Executes the business logic related to the TokenManagerCore class.
        /// </summary>
        /// <param name="isTestConnection">if its value is true will create token regardless the valid value stored in MSCRM</param>
        public void Execute(bool isTestConnection)
        {
            // Settings are required even when the stored token is still valid, so missing settings
            // always throws.
            this.GeneralSettings = this.GeneralSettingsRepository.GetTopEngageGeneralSettings();
            if (this.GeneralSettings == null)
            {
                throw new InvalidPluginExecutionException("Acoustic Campaign General Settings was not found in MS CRM.");
            }

            if (this.TokenStorage.IsValid && !isTestConnection)
            {
                return;
            }

            // Get Token
            var apiCommand = new EngageApiCommandEntity { Name = CommandName.GetToken };
            apiCommand = this.ApiCommandRepository.ExecuteEngageApiCommand(apiCommand);

            if (!this.GeneralSettings.Tracing)
            {
                this.ApiCommandRepository.DeleteEngageApiCommand(apiCommand.Id);
            }

            // Two checks are needed here. The transport can succeed while the token response still
            // carries a fault.
            if (apiCommand.Status != SendStatus.Succeeded)
            {
                throw new InvalidPluginExecutionException($"An error occurred while retrieving token from {apiCommand.ServiceUri}");
            }

            var tokenResult = new TokenResult(apiCommand.Response);
            if (!tokenResult.IsSuccess)
            {
                throw new InvalidPluginExecutionException(tokenResult.Fault.ToString());
            }

            // Save details to plugin storage
            this.TokenStorage.AccessToken = tokenResult.Token.AccessToken;
            this.TokenStorage.Expiration = tokenResult.Token.ExpiresIn;

            // The record is reloaded after saving, so TokenStorage reflects what was stored,
            // including its id and validity.
            var tokenStorageId = this.TokenStorageRepository.SaveEngageTokenStorage(this.TokenStorage);
            this.TokenStorage = this.TokenStorageRepository.GetEngageTokenStorage(tokenStorageId);
        }

        #endregion
    }
}
