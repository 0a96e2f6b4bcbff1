/*
 * Sends one automated mailing to a single lead or contact through four remote API commands that
 * run in a fixed order: preview, schedule, add recipient, commit. Each command is built as an API
 * command record and run by the repository. Unless tracing is on in the general settings, the
 * record is then deleted. Each command's retry failures are added to one shared counter. The
 * schedule result supplies the continuation token and mailing id that the two later commands and
 * the final update reuse. Any validation failure, failed command or exception marks the mailing
 * Failed and attaches a plain-text log note; success stores status, counts, duration and rendered
 * HTML on the mailing.
 */
using System;
using Telrevia.CRM.Plugins.Communication.Arguments;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Communication.Commands;
using Telrevia.CRM.Plugins.Communication.Requests;
using Telrevia.CRM.Plugins.Communication.Results;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
using Telrevia.CRM.Plugins.Extensions;
using Telrevia.CRM.Plugins.Communication;
using Telrevia.CRM.Plugins.Common.Enums;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;

namespace Telrevia.CRM.Plugins.Actions.Core
{
    /// <summary>
    /// Per-run state lives in GeneralSettings, _startDt and _totalServerRetries. The retry counter
    /// is only ever added to, so a reused instance would carry counts from an earlier Execute call.
    /// </summary>
    public class AutomatedSendMailManagerCore
    {
        #region Properties

        /// <summary>
        /// DataInterface Acoustic General Settings property
        /// </summary>
        private IEngageGeneralSettingsRepository GeneralSettingsRepository { get; }

        /// <summary>
        /// DataInterface Acoustic Mailing Definition property
        /// </summary>
        private IEngageMailingDefinitionRepository MailingDefinitionRepository { get; }


        /// <summary>
        /// DataInterface Acoustic Api Command property
        /// </summary>
        private IEngageApiCommandRepository ApiCommandRepository { get; }

        /// <summary>
        /// DataInterface Acoustic Mailing property
        /// </summary>
        private IEngageMailingRepository MailingRepository { get; }

        /// <summary>
        /// DataInterface Recipient Entity property
        /// </summary>
        private IRecipientRepository RecipientRepository { get; }

        /// <summary>
        /// Acoustic General Settings Entity property
        /// </summary>
        private EngageGeneralSettingsEntity GeneralSettings { get; set; }


        /// <summary>
        /// Engage Mailing Entity property
        /// </summary>
        private EngageMailingEntity Mailing { get; }

        #endregion

        #region Private Members

        /// <summary>
        /// Taken just before the first API command, so ProcessDuration covers the four remote calls
        /// but not the validation lookups before them.
        /// </summary>
        private DateTime _startDt;
        /// <summary>
        /// Sum over all four commands of the failures read from each command's attempts log; e.g.
        /// one failure on preview and two on schedule store 3 in ServerRetries.
        /// </summary>
        private int _totalServerRetries;

        #endregion

        #region Constructors

        /// <summary>
        /// AutomatedSendMailManagerCore Constructor
        /// </summary>
        /// <param name="mailing">EngageMailings Entity</param>
        /// <param name="repositoryFactory">A repository factory.</param>
        public AutomatedSendMailManagerCore(EngageMailingEntity mailing, RepositoryFactory repositoryFactory)
        {
            Check.ForNullReference(mailing, "mailing != null");
            Check.ForNullReference(repositoryFactory, "repositoryFactory != null");
            // Every repository is fetched once from the same factory and kept for the life of the
            // instance.
            this.GeneralSettingsRepository = repositoryFactory.GetEngageGeneralSettingsRepository();
            this.MailingDefinitionRepository = repositoryFactory.GetEngageMailingDefinitionRepository();
            this.ApiCommandRepository = repositoryFactory.GetEngageApiCommandRepository();
            this.MailingRepository = repositoryFactory.GetEngageMailingRepository();
            this.RecipientRepository = repositoryFactory.GetRecipientRepository();

            this.Mailing = mailing;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Executes the business logic related to the AutomatedSendMailManagerCore class.
        /// </summary>
        public void Execute()
        {
            // With no definition reference the mailing is left as it is: no status change and no
            // note.
            if (this.Mailing.DefinitionRef == null)
            {
                return;
            }

            // Lookups and API calls are inside the try, so an exception from any of them ends as a
            // Failed mailing with the exception text as its log note instead of propagating.
            try
            {
                #region Validation

                // The definition must be loaded first, because SetFromDefinition copies from it
                // and the preview command later reads its TemplateId.
                this.Mailing.Definition = this.MailingDefinitionRepository.GetEngageMailingDefinition(this.Mailing.DefinitionRef.Id);
                this.Mailing.SetFromDefinition();

                // IsValid is read after copying from the definition, and the entity's Log becomes
                // the failure note text.
                if (!this.Mailing.IsValid)
                {
                    this.FailEngageMailing(this.Mailing.Log);

                    return;
                }

                // The settings are needed later for the Tracing flag and for the ListId passed to
                // the schedule command.
                this.GeneralSettings = this.GeneralSettingsRepository.GetTopEngageGeneralSettings();
                if (this.GeneralSettings == null)
                {
                    this.FailEngageMailing("Acoustic Campaign General Settings was not found in MS CRM.");

                    return;
                }

                // The lead wins when both are set; the contact is used only when there is no lead.
                var recipientReference = this.Mailing.SourceLead ?? this.Mailing.SourceContact;
                if (recipientReference == null)
                {
                    var errorMessageParameterRequired = $"Parameter has to be set for {nameof(EngageMailingEntity)} entity.";
                    var errorMessageOptional = $@"{nameof(this.Mailing.SourceLead)} or {nameof(this.Mailing.SourceContact)}";
                    // The two parts are joined by a text line break, so the note reads as two
                    // lines.
                    var errorMessage = errorMessageParameterRequired + Utilities.GetNewLine(LineDelimeter.Text) + errorMessageOptional;
                    this.FailEngageMailing(errorMessage);

                    return;
                }

                // Loaded by logical name and id; this single recipient is what the add-recipients
                // command sends.
                this.Mailing.Recipient = this.RecipientRepository.GetRecipientById(recipientReference.LogicalName, recipientReference.Id);

                #endregion

                #region Preview Mailing API

                this._startDt = DateTime.UtcNow;
                var apiCommandPreviewMailing = this.BuildPreviewMailingApiCommand();
                // The returned entity replaces the local one, because Status, Response, Attempts,
                // FullLog and Id are read from the executed result.
                apiCommandPreviewMailing = this.ApiCommandRepository.ExecuteEngageApiCommand(apiCommandPreviewMailing);

                var previewMailingAttempts = Attempts.Load(apiCommandPreviewMailing.Attempts);
                // The attempts log is told whether a non-empty response came back when it counts
                // failures.
                this._totalServerRetries += previewMailingAttempts.GetNumberOfFailures(!string.IsNullOrEmpty(apiCommandPreviewMailing.Response));

                // Deletion comes before the status check, so with tracing off even a failed
                // command's record is removed; with tracing on it stays for inspection.
                if (!this.GeneralSettings.Tracing)
                {
                    this.ApiCommandRepository.DeleteEngageApiCommand(apiCommandPreviewMailing.Id);
                }

                if (apiCommandPreviewMailing.Status == SendStatus.Failed)
                {
                    this.FailEngageMailing(apiCommandPreviewMailing.FullLog);

                    return;
                }

                // Parsed now but used only at the end, where its HtmlBody becomes the stored
                // contents.
                var previewMailingResult = new PreviewMailingResult(apiCommandPreviewMailing.Response);

                #endregion

                #region Schedule Mailing API

                // Built from the settings' ListId and the mailing itself, so both must be loaded
                // by this point.
                var apiCommandScheduleMailing = this.BuildScheduleMailingApiCommand();
                apiCommandScheduleMailing = this.ApiCommandRepository.ExecuteEngageApiCommand(apiCommandScheduleMailing);

                var scheduleMailingAttempts = Attempts.Load(apiCommandScheduleMailing.Attempts);
                this._totalServerRetries += scheduleMailingAttempts.GetNumberOfFailures(!string.IsNullOrEmpty(apiCommandScheduleMailing.Response));

                if (!this.GeneralSettings.Tracing)
                {
                    this.ApiCommandRepository.DeleteEngageApiCommand(apiCommandScheduleMailing.Id);
                }

                if (apiCommandScheduleMailing.Status == SendStatus.Failed)
                {
                    this.FailEngageMailing(apiCommandScheduleMailing.FullLog);

                    return;
                }

                // Its ContinuationToken links the next two commands to this scheduled mailing, and
                // its MailingId is stored on success.
                var scheduleMailingResult = new ScheduleMailingResult(apiCommandScheduleMailing.Response);

                #endregion

                #region AddRecipients API

                // The continuation token from the schedule step ties the recipient to the
                // scheduled mailing; without a successful schedule there is no token.
                var apiCommandAddMailingRecipients = this.BuildAddMailingRecipientsApiCommand(scheduleMailingResult.ContinuationToken, this.Mailing.Recipient);
                apiCommandAddMailingRecipients = this.ApiCommandRepository.ExecuteEngageApiCommand(apiCommandAddMailingRecipients);

                var addMailingRecipientsAttempts = Attempts.Load(apiCommandAddMailingRecipients.Attempts);
                this._totalServerRetries += addMailingRecipientsAttempts.GetNumberOfFailures(!string.IsNullOrEmpty(apiCommandAddMailingRecipients.Response));

                if (!this.GeneralSettings.Tracing)
                {
                    this.ApiCommandRepository.DeleteEngageApiCommand(apiCommandAddMailingRecipients.Id);
                }

                if (apiCommandAddMailingRecipients.Status == SendStatus.Failed)
                {
                    this.FailEngageMailing(apiCommandAddMailingRecipients.FullLog);

                    return;
                }

                // Kept for its FailedRecipients list, whose count is stored on the mailing.
                var addMailingRecipientsResult = new AddMailingRecipientsResult(apiCommandAddMailingRecipients.Response);

                #endregion

                #region CommitMailing API

                // Commit reuses the same token and runs only after the recipient was added
                // successfully.
                var apiCommandCommitMailing = this.BuildCommitMailing(scheduleMailingResult.ContinuationToken);
                apiCommandCommitMailing = this.ApiCommandRepository.ExecuteEngageApiCommand(apiCommandCommitMailing);

                var commitMailingAttempts = Attempts.Load(apiCommandCommitMailing.Attempts);
                this._totalServerRetries += commitMailingAttempts.GetNumberOfFailures(!string.IsNullOrEmpty(apiCommandCommitMailing.Response));

                if (!this.GeneralSettings.Tracing)
                {
                    this.ApiCommandRepository.DeleteEngageApiCommand(apiCommandCommitMailing.Id);
                }

                if (apiCommandCommitMailing.Status == SendStatus.Failed)
                {
                    this.FailEngageMailing(apiCommandCommitMailing.FullLog);

                    return;
                }

                #endregion

                // These fields are set only when all four commands succeeded; every failure path
                // returns before reaching here.
                this.Mailing.MailingStatus = MailingStatus.Sent;
                this.Mailing.EngageMailingId = scheduleMailingResult.MailingId;
                // Always "1", because exactly one recipient is sent in the add-recipients command.
                this.Mailing.TotalRecipients = "1";
                this.Mailing.ServerRetries = this._totalServerRetries;
                // Elapsed time from _startDt to now, both in UTC.
                this.Mailing.ProcessDuration = this._startDt.Diff(DateTime.UtcNow);
                this.Mailing.FailedRecipients = addMailingRecipientsResult.FailedRecipients.Count.ToString();
                // The placeholder in the preview HTML is replaced with the mailing's
                // personalization text; e.g. "<p>%SP_CRM_BLOCK%</p>" with "Hi" becomes
                // "<p>Hi</p>".
                this.Mailing.HtmlContents = previewMailingResult.HtmlBody.Replace("%SP_CRM_BLOCK%", this.Mailing.Personalization);

                // One update persists the status and every result field above together.
                this.MailingRepository.UpdateEngageMailing(this.Mailing);
            }
            catch (Exception ex)
            {
                this.FailEngageMailing(ex.PrepairException(false));
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the log note with the log as a base64 plain-text attachment. The file name
        /// carries a UTC timestamp whose parts are not zero-padded, so 9:05:04 and 12 ms give
        /// "9-5-4.12".
        /// </summary>
        private static AnnotationEntity GetMailingProcessLogNote(string log)
        {
            var now = DateTime.UtcNow;
            var dateTxt = $@"{now.Year}-{now.Month}-{now.Day}";
            var timeTxt = $@"{now.Hour}-{now.Minute}-{now.Second}.{now.Millisecond}";

            var name = $@"Mailing_Process_Log - {dateTxt} {timeTxt}";

            // The note's document body holds base64 content, which is why the log text is encoded
            // instead of going in NoteText.
            var mailingProcessLog = new AnnotationEntity
            {
                NoteText = string.Empty,
                MimeType = "text/plain",
                Subject = "Mailing Process Log",
                FileName = $@"{name}.txt",
                DocumentBody = log.ToBase64()
            };

            return mailingProcessLog;
        }

        /// <summary>
        /// The Failed status is saved before the note is attached to the mailing's entity
        /// reference.
        /// </summary>
        private void FailEngageMailing(string log)
        {
            this.Mailing.MailingStatus = MailingStatus.Failed;
            var annotation = GetMailingProcessLogNote(log);

            this.MailingRepository.UpdateEngageMailing(this.Mailing);
            this.MailingRepository.AttachNote(this.Mailing.ToEntityReference(), annotation);
        }

        /// <summary>
        /// Each builder only wraps a command in an XmlRequest and stores its serialized text with
        /// the command name; nothing is sent until the repository executes the record.
        /// </summary>
        private EngageApiCommandEntity BuildPreviewMailingApiCommand()
        {
            // The preview request needs only the definition's template id.
            var xmlRequest = new XmlRequest(new PreviewMailingCommand(this.Mailing.Definition.TemplateId));

            var apiCommand = new EngageApiCommandEntity
            {
                Name = CommandName.PreviewMailing,
                Request = xmlRequest.ToString()
            };

            return apiCommand;
        }

        private EngageApiCommandEntity BuildScheduleMailingApiCommand()
        {
            // The schedule arguments combine the list id from general settings with the mailing.
            var xmlRequest = new XmlRequest(new ScheduleMailingCommand(new ScheduleMailingArgs(this.GeneralSettings.ListId, this.Mailing)));

            var apiCommand = new EngageApiCommandEntity
            {
                Name = CommandName.InitScheduledMailing,
                Request = xmlRequest.ToString()
            };

            return apiCommand;
        }

        /// <summary>
        /// The recipient list holds exactly the one recipient passed in.
        /// </summary>
        private EngageApiCommandEntity BuildAddMailingRecipientsApiCommand(string continuationToken, RecipientEntity recipient)
        {
            var xmlRequest = new XmlRequest(new AddMailingRecipientsCommand(new AddMailingRecipientsArgs
            {
                ContinuationToken = continuationToken,
                Recipients = { recipient }
            }));

            var apiCommand = new EngageApiCommandEntity
            {
                Name = CommandName.AddRecipientsToScheduledMailing,
                Request = xmlRequest.ToString()
            };

            return apiCommand;
        }

        private EngageApiCommandEntity BuildCommitMailing(string continuationToken)
        {
            // Commit sends only the continuation token.
            var xmlRequest = new XmlRequest(new CommitMailingCommand(new CommitMailingArgs { ContinuationToken = continuationToken }));

            var apiCommand = new EngageApiCommandEntity
            {
                Name = CommandName.CommitScheduledMailing,
                Request = xmlRequest.ToString()
            };

            return apiCommand;
        }

        #endregion
    }
}
