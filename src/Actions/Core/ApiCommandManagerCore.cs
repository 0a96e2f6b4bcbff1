/*
 * Runs one stored API command against the remote service and writes the outcome back onto the
 * command entity. Execute loads the general, send-mail and proxy settings, using a stub proxy
 * entity in Sandbox isolation, marks the command Processing, then sends a GetToken command to the
 * OAuth refresh flow and every other command to the XML send flow. Both flows keep an Attempts
 * counter stored as a string on the command, so a later run resumes from the saved count. Each
 * network try opens a fresh Communicator, and failure details collect in the shared Log, which is
 * copied to FullLog. Errors inside the retry loops are recorded through Status and FailStatus
 * rather than rethrown.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Common.Enums;
using Telrevia.CRM.Plugins.Communication;
using Telrevia.CRM.Plugins.Communication.Endpoints;
using Telrevia.CRM.Plugins.Communication.Results;
using Telrevia.CRM.Plugins.Cryptography;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;
using Telrevia.CRM.Plugins.Exceptions;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.Actions.Core
{
    public class ApiCommandManagerCore
    {
        /// <summary>
        /// Both the command and the factory must be non-null, or Check throws ArgumentException.
        /// The repositories are resolved here, but no settings are read until Execute.
        /// </summary>
        public ApiCommandManagerCore(EngageApiCommandEntity apiCommand, IsolationMode isolationMode, RepositoryFactory repositoryFactory)
        {
            Check.ForNullReference(apiCommand, "apiCommand != null");
            Check.ForNullReference(repositoryFactory, "repositoryFactory != null");

            GeneralSettingsRepository = repositoryFactory.GetEngageGeneralSettingsRepository();
            SendMailSettingRepository = repositoryFactory.GetEngageSendMailSettingRepository();
            ProxySettingsRepository = repositoryFactory.GetEngageProxySettingsRepository();
            TokenStorageRepository = repositoryFactory.GetEngageTokenStorageRepository();

            ApiCommand = apiCommand;
            IsolationMode = isolationMode;
            // One Log instance lives for the whole object and is cleared at the start of each
            // Execute, so running the same instance again does not carry over earlier entries.
            Log = new StringBuilder();
        }

        IEngageGeneralSettingsRepository GeneralSettingsRepository { get; }

        IEngageSendMailSettingRepository SendMailSettingRepository { get; }

        IEngageProxySettingsRepository ProxySettingsRepository { get; }

        IEngageTokenStorageRepository TokenStorageRepository { get; }

        EngageApiCommandEntity ApiCommand { get; }

        EngageTokenStorageEntity TokenStorage { get; set; }

        EngageGeneralSettingsEntity GeneralSettings { get; set; }

        EngageSendMailSettingsEntity SendMailSettings { get; set; }

        EngageProxyEntity ProxySettings { get; set; }

        IsolationMode IsolationMode { get; }

        StringBuilder Log { get; }

        public void Execute()
        {
            // Only the general and send-mail settings are checked for null. The proxy settings are
            // passed to Communicator as they come back.
            GeneralSettings = GeneralSettingsRepository.GetTopEngageGeneralSettings();

            if (GeneralSettings == null)
            {
                throw new InvalidPluginExecutionException("Acoustic Campaign General Settings was not found in MS CRM.");
            }

            SendMailSettings = SendMailSettingRepository.GetTopEngageSendMailSettings();

            if (SendMailSettings == null)
            {
                throw new InvalidPluginExecutionException("Acoustic Campaign Send Mail Settings was not found in MS CRM.");
            }

            // In Sandbox isolation the proxy repository is not queried at all.
            ProxySettings = IsolationMode == IsolationMode.Sandbox ? EngageProxyEntity.GetStubEntity() : ProxySettingsRepository.GetTopEngageProxySettings();

            Log.Clear();

            // Processing is a provisional status. Every path through the try/catch of either
            // branch overwrites it with Succeeded or Failed before returning.
            ApiCommand.Status = SendStatus.Processing;

            if (ApiCommand.Name == CommandName.GetToken)
            {
                ExecuteAuthenticate();
            }
            else
            {
                ExecuteSend();
            }
        }

        private void ExecuteAuthenticate()
        {
            // A saved counter string is restored so retries continue across runs. Otherwise a new
            // Attempts(3) is used for token requests, while sends start from Attempts(5).
            var attempts = !string.IsNullOrEmpty(ApiCommand.Attempts) ? Attempts.Load(ApiCommand.Attempts) : new Attempts(3);

            try
            {
                // A refresh token that passes IsBase64 is treated as encrypted and decrypted
                // first. Any other value is used as stored.
                var data = InitAuthData(GeneralSettings.RefreshToken.IsBase64() ? Decryptor.Decrypt(GeneralSettings.RefreshToken) : GeneralSettings.RefreshToken);
                var authRequest = GetTokenRequestData(data);

                ApiCommand.ServiceUri = GeneralSettings.Endpoint.OAuthApiUrl;
                // The stored request is the masked listing from GetTokenRequestData, so the real
                // form values never land on the command.
                ApiCommand.Request = authRequest;

                // Authenticate loops until it gets a successful TokenResult. The only exception it
                // lets out is AttemptsLimitException.
                var response = Authenticate(GeneralSettings.Endpoint, data, attempts);

                ApiCommand.Status = SendStatus.Succeeded;
                ApiCommand.Response = response.ResponseString;
            }
            catch (AttemptsLimitException)
            {
                ApiCommand.Status = SendStatus.Failed;
                ApiCommand.FailStatus = FailStatus.AttemptsLimit;
            }
            catch (FatalErrorException)
            {
                ApiCommand.Status = SendStatus.Failed;
                ApiCommand.FailStatus = FailStatus.FatalError;
            }
            catch (Exception exception)
            {
                ApiCommand.Status = SendStatus.Failed;
                ApiCommand.FailStatus = FailStatus.Exception;

                // Only unexpected exceptions are appended here. The attempts-limit message has
                // already been put at the head of the log by Authenticate.
                Log.AppendLine(exception.PrepairException());
            }
            finally
            {
                // The counter and log are written back on success and on every failure, so the
                // next run sees the attempts already used.
                ApiCommand.Attempts = attempts.ToString();
                ApiCommand.FullLog = Log.ToString();
            }
        }

        private void ExecuteSend()
        {
            var attempts = !string.IsNullOrEmpty(ApiCommand.Attempts) ? Attempts.Load(ApiCommand.Attempts) : new Attempts(5);

            // Only a TokenExpiredException restarts the loop, and every other outcome breaks. Send
            // calls attempts.Next before rethrowing an expiry, so repeated expiries use up
            // attempts until Validate stops the loop.
            while (true)
            {
                try
                {
                    attempts.Validate();

                    // The token is re-read on every pass, so a pass after an expiry uses whatever
                    // token storage holds at that moment rather than the one that just failed.
                    TokenStorage = TokenStorageRepository.GetTopEngageTokenStorage();

                    ApiCommand.ServiceUri = SendMailSettings.Host.XmlApiUrl;
                    ApiCommand.AccessToken = TokenStorage.AccessToken;

                    var response = Send(SendMailSettings.Host, TokenStorage.AccessToken, ApiCommand.Request, attempts);

                    ApiCommand.Status = SendStatus.Succeeded;
                    ApiCommand.Response = response.ResponseString;

                    break;
                }
                catch (AttemptsLimitException)
                {
                    // When the limit follows a token expiry, Response keeps the expiry message set
                    // on the previous pass. Otherwise it is cleared.
                    if (ApiCommand.FailStatus != FailStatus.TokenExpired)
                    {
                        ApiCommand.Response = string.Empty;
                    }

                    ApiCommand.Status = SendStatus.Failed;
                    ApiCommand.FailStatus = FailStatus.AttemptsLimit;

                    break;
                }
                catch (FatalErrorException fatalErrorException)
                {
                    ApiCommand.Response = fatalErrorException.Message;
                    ApiCommand.Status = SendStatus.Failed;
                    ApiCommand.FailStatus = FailStatus.FatalError;

                    break;
                }
                catch (TokenExpiredException tokenExpiredException)
                {
                    // FailStatus is set while Status stays Processing. The loop continues, and a
                    // later pass ends with Succeeded or Failed.
                    ApiCommand.Response = tokenExpiredException.Message.Trim();
                    ApiCommand.FailStatus = FailStatus.TokenExpired;

                    continue;
                }
                catch (Exception exception)
                {
                    ApiCommand.Response = string.Empty;
                    ApiCommand.Status = SendStatus.Failed;
                    ApiCommand.FailStatus = FailStatus.Exception;

                    Log.AppendLine(exception.PrepairException());

                    break;
                }
                finally
                {
                    // This finally also runs before each continue, so the counter and log are
                    // saved after every pass.
                    ApiCommand.Attempts = attempts.ToString();
                    ApiCommand.FullLog = Log.ToString();
                }
            }
        }

        /// <summary>
        /// Builds the form fields for an OAuth refresh_token grant. Authenticate turns them into
        /// the request body through ToStringParams.
        /// </summary>
        static NameValueCollection InitAuthData(string refreshToken)
        {
            var collections = new NameValueCollection
            {
                { "grant_type", "refresh_token" },
                { "client_id", "<CLIENT_ID>" },
                { "client_secret", "<CLIENT_SECRET>" },
                { "refresh_token", refreshToken }
            };

            return collections;
        }

        /// <summary>
        /// Lists only the key names with masked values. For the four fields from InitAuthData, the
        /// result is "Method: POST" followed by four lines such as "grant_type: *** HIDDEN ***".
        /// </summary>
        static string GetTokenRequestData(NameValueCollection data)
        {
            var request = new StringBuilder();

            request.AppendLine("Method: POST");

            foreach (var key in data.AllKeys)
            {
                request.AppendLine(key + ": *** HIDDEN ***");
            }

            return request.ToString();
        }

        /// <summary>
        /// Each pass creates a new Communicator and calls Validate before any network call, so an
        /// exhausted counter throws before another request goes out. A non-successful TokenResult
        /// or any exception other than AttemptsLimitException is logged through GetFailedAttempt
        /// and followed by attempts.Next, and the loop then retries.
        /// </summary>
        Response Authenticate(TelreviaEndpoint endpoint, NameValueCollection data, Attempts attempts)
        {
            Check.ForNullReference(data, "data != null");

            while (true)
            {
                using (var communicator = new Communicator(ProxySettings))
                {
                    // The response is decoded with the same encoding that is used to encode the
                    // payload.
                    var response = new Response(communicator.Encoding);

                    try
                    {
                        attempts.Validate();

                        var payload = communicator.Encoding.GetBytes(data.ToStringParams());
                        var bytes = communicator.Authenticate(endpoint.OAuthApiUri, payload);

                        response.Accept(bytes);

                        var result = new TokenResult(response.ResponseString);

                        if (result.IsSuccess)
                        {
                            return response;
                        }

                        var errorMessage = GetFailedAttempt(communicator, result.Fault.ToString(), response.ResponseString, endpoint.OAuthApiUrl, attempts);

                        Log.AppendLine(errorMessage);

                        attempts.Next();
                    }
                    catch (AttemptsLimitException exception)
                    {
                        // The limit message is inserted at position 0, so it heads FullLog above
                        // the per-attempt details.
                        Log.Insert(0, exception.Message.Trim() + Utilities.GetNewLine());

                        throw;
                    }
                    catch (Exception exception)
                    {
                        var errorMessage = GetFailedAttempt(communicator, string.Empty, exception.PrepairException(), endpoint.OAuthApiUrl, attempts);

                        Log.AppendLine(errorMessage);

                        attempts.Next();
                    }
                }
            }
        }

        /// <summary>
        /// This has the same retry shape as Authenticate but checks an XmlResult. Listed faults end
        /// the send at once as FatalErrorException, a token expiry consumes an attempt and surfaces
        /// as TokenExpiredException, and all other faults and exceptions are logged and retried.
        /// </summary>
        Response Send(TelreviaEndpoint endpoint, string accessToken, string request, Attempts attempts)
        {
            Check.ForNullReference(accessToken, "accessToken != null");
            Check.ForNullReference(request, "request != null");

            while (true)
            {
                using (var communicator = new Communicator(ProxySettings))
                {
                    var response = new Response(communicator.Encoding);

                    try
                    {
                        attempts.Validate();

                        var payload = communicator.Encoding.GetBytes(request);
                        var bytes = communicator.Send(endpoint.XmlApiUri, accessToken, payload);

                        response.Accept(bytes);

                        var result = new XmlResult(response.ResponseString);

                        if (result.IsSuccess)
                        {
                            return response;
                        }

                        var errorMessage = GetFailedAttempt(communicator, result.Fault.ToString(), response.ResponseString, endpoint.XmlApiUrl, attempts);

                        Log.AppendLine(errorMessage);

                        // These faults end the send immediately instead of consuming further
                        // attempts. The raw response becomes the exception message, which
                        // ExecuteSend stores as the command Response.
                        if (result.Fault.XmlParameterMissing()
                            || result.Fault.ListDoesNotExist()
                            || result.Fault.IpAddressNotPermitted()
                            || result.Fault.TemplateDoesNotExist()
                            || result.Fault.MailingNameAlreadyExists()
                            || result.Fault.ValidatingErrorsFound()
                            || result.Fault.ListPermissionsDenied()
                            || result.Fault.TemplatePermissionsDenied()
                            || result.Fault.BatchSizeExceeded()
                            || result.Fault.RecordsLimitExceeded())
                        {
                            throw new FatalErrorException(response.ResponseString);
                        }

                        if (result.Fault.TokenExpired())
                        {
                            throw new TokenExpiredException(response.ResponseString);
                        }

                        attempts.Next();
                    }
                    catch (AttemptsLimitException exception)
                    {
                        Log.Insert(0, exception.Message.Trim() + Utilities.GetNewLine());

                        throw;
                    }
                    catch (FatalErrorException exception)
                    {
                        Log.Insert(0, exception.Message.Trim() + Utilities.GetNewLine());

                        throw;
                    }
                    catch (TokenExpiredException)
                    {
                        attempts.Next();

                        throw;
                    }
                    catch (Exception exception)
                    {
                        var errorMessage = GetFailedAttempt(communicator, string.Empty, exception.PrepairException(), endpoint.XmlApiUrl, attempts);

                        Log.AppendLine(errorMessage);

                        attempts.Next();
                    }
                }
            }
        }

        /// <summary>
        /// Without tracing it returns one generic line. With tracing it adds a header with the
        /// endpoint only when attempts.IsFirst, then the attempt number, request headers, proxy
        /// info, the trimmed fault and the trimmed response. Callers invoke it before
        /// attempts.Next, so Used shows the attempt that just failed.
        /// </summary>
        string GetFailedAttempt(Communicator communicator, string fault, string response, string endpoint, Attempts attempts)
        {
            var error = new StringBuilder();

            if (!GeneralSettings.Tracing)
            {
                error.AppendLine("Unable to send the request. If the error persists enable trace and try again to see more details.");
            }
            else
            {
                if (attempts.IsFirst)
                {
                    error.AppendLine("An error occurred while sending request to " + endpoint);
                    error.AppendLine();
                    error.AppendLine("--- Attempts ---");
                    error.AppendLine();
                }

                error.AppendLine("Connection attempt: " + attempts.Used);
                error.AppendLine(communicator.GetRequestHeaders());
                error.AppendLine(communicator.GetProxyInfo());
                error.AppendLine("Fault: " + fault.Trim());
                error.AppendLine();
                error.AppendLine("Response:");
                error.AppendLine(response.Trim());
            }

            return error.ToString();
        }
    }
}
