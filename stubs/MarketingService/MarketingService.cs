// Stand-in for the outside e-mail marketing service that ApiCommandManager calls: a small working
// replacement of its OAuth token endpoint (/oauth/token) and XML API (/XMLAPI) on 127.0.0.1,
// holding only what the plug-ins' commands need. Not the real service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;

namespace Telrevia.Stubs.MarketingService
{
    /// <summary>
    /// The marketing service stand-in: issues access tokens for its one refresh token and runs the
    /// mailing commands against in-memory mailings and the HTML templates of its templates folder.
    /// </summary>
    public class MarketingService
    {
        private readonly Dictionary<string, DateTime> _tokens = new Dictionary<string, DateTime>();

        private readonly List<Mailing> _mailings = new List<Mailing>();

        private MarketingService(string[] args)
        {
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                var value = args[i + 1];
                switch (args[i])
                {
                    case "--port": Port = int.Parse(value); break;
                    case "--refresh-token": RefreshToken = value; break;
                    case "--client-id": ClientId = value; break;
                    case "--client-secret": ClientSecret = value; break;
                    case "--expires-in": ExpiresIn = int.Parse(value); break;
                    case "--templates": TemplatesPath = Path.GetFullPath(value); break;
                    default: throw new ArgumentException("Unknown option " + args[i]);
                }
            }
        }

        public int Port { get; } = 5055;

        public string RefreshToken { get; } = "stub-refresh-token";

        public string ClientId { get; } = "<CLIENT_ID>";

        public string ClientSecret { get; } = "<CLIENT_SECRET>";

        /// <summary>Lifetime of an issued access token in seconds.</summary>
        public int ExpiresIn { get; } = 3600;

        public string TemplatesPath { get; } = Path.Combine(AppContext.BaseDirectory, "templates");

        /// <summary>
        /// Builds the web application for the options given (--port, --refresh-token, --client-id,
        /// --client-secret, --expires-in, --templates); port 0 takes a free one.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var service = new MarketingService(args);
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls($"http://127.0.0.1:{service.Port}");

            var app = builder.Build();
            app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(service.TemplatesPath), RequestPath = "/templates" });
            app.MapPost("/oauth/token", service.GetToken);
            app.MapPost("/XMLAPI", service.RunXmlApi);
            app.MapGet("/mailings", () => { lock (service._mailings) { return Results.Json(service._mailings.ToList()); } });

            return app;
        }

        private async Task<IResult> GetToken(HttpRequest request)
        {
            var form = await request.ReadFormAsync();
            if (form["grant_type"] != "refresh_token" || form["client_id"] != ClientId || form["client_secret"] != ClientSecret)
            {
                return Results.Json(new { error_code = "invalid_client", error_description = "Unknown client or grant type." }, statusCode: 401);
            }

            if (form["refresh_token"] != RefreshToken)
            {
                return Results.Json(new { error_code = "invalid_grant", error_description = "Unknown refresh token." }, statusCode: 401);
            }

            var token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            lock (_tokens)
            {
                _tokens[token] = DateTime.UtcNow.AddSeconds(ExpiresIn);
            }

            return Results.Json(new { access_token = token, token_type = "bearer", refresh_token = RefreshToken, expires_in = ExpiresIn });
        }

        private async Task<IResult> RunXmlApi(HttpRequest request)
        {
            var authorization = request.Headers.Authorization.ToString();
            var token = authorization.StartsWith("Bearer ") ? authorization.Substring(7) : string.Empty;
            var body = await new StreamReader(request.Body).ReadToEndAsync();

            XElement[] answer;
            bool isValid;
            lock (_tokens)
            {
                isValid = _tokens.TryGetValue(token, out var expiry) && DateTime.UtcNow < expiry;
            }

            if (!isValid)
            {
                answer = Fault(145, "Session has expired or is invalid.");
            }
            else
            {
                XElement command;
                try
                {
                    command = XDocument.Parse(body).Root?.Element("Body")?.Elements().FirstOrDefault();
                }
                catch (System.Xml.XmlException)
                {
                    command = null;
                }

                lock (_mailings)
                {
                    answer = Run(command);
                }
            }

            var envelope = new XDocument(new XElement("Envelope", new XElement("Body", answer)));
            return Results.Content(envelope.ToString(), "text/xml; charset=utf-8");
        }

        private XElement[] Run(XElement command)
        {
            switch (command?.Name.LocalName)
            {
                case "PreviewMailing":
                    var html = ReadTemplate(Text(command, "MailingId"));
                    return html == null ? Fault(181, "Template does not exist.") : Success(new XElement("HTMLBody", html));

                case "ScheduleMailing":
                    return Schedule(command);

                case "AddRecipientsToScheduledMailing":
                    return AddRecipients(command);

                case "CommitScheduledMailing":
                    var mailing = FindOpenMailing(Text(command, "CONTINUATION_TOKEN"));
                    if (mailing == null)
                    {
                        return Fault(52, "Invalid continuation token.");
                    }

                    mailing.Committed = true;
                    return Success(new XElement("CONTINUATION_TOKEN", mailing.ContinuationToken));

                default:
                    return Fault(52, "Unknown or missing command.");
            }
        }

        private XElement[] Schedule(XElement command)
        {
            var name = Text(command, "MAILING_NAME");
            if (string.IsNullOrEmpty(name))
            {
                return Fault(52, "MAILING_NAME is missing.");
            }

            if (ReadTemplate(Text(command, "TEMPLATE_ID")) == null)
            {
                return Fault(181, "Template does not exist.");
            }

            if (_mailings.Any(x => x.Name == name))
            {
                return Fault(182, "Mailing name already exists.");
            }

            var mailing = new Mailing
            {
                MailingId = (100000 + _mailings.Count + 1).ToString(),
                ContinuationToken = Guid.NewGuid().ToString("N"),
                Name = name,
                Template = Text(command, "TEMPLATE_ID"),
                ListId = Text(command, "LIST_ID"),
                Subject = Text(command, "SUBJECT"),
                FromName = Text(command, "FROM_NAME"),
                FromAddress = Text(command, "FROM_ADDRESS"),
                ReplyTo = Text(command, "REPLY_TO"),
                Scheduled = Text(command, "SCHEDULED"),
                Substitutions = command.Elements("SUBSTITUTIONS").Elements("SUBSTITUTION")
                    .ToDictionary(x => Text(x, "NAME"), x => Text(x, "VALUE"))
            };
            _mailings.Add(mailing);

            return Success(new XElement("MAILING_ID", mailing.MailingId), new XElement("CONTINUATION_TOKEN", mailing.ContinuationToken));
        }

        private XElement[] AddRecipients(XElement command)
        {
            var mailing = FindOpenMailing(Text(command, "CONTINUATION_TOKEN"));
            if (mailing == null)
            {
                return Fault(52, "Invalid continuation token.");
            }

            var notSent = new XElement("NOT_SENT");
            foreach (var recipient in command.Elements("RECIPIENTS").Elements("RECIPIENT"))
            {
                var recipientId = (string)recipient.Attribute("recipient_id") ?? string.Empty;
                if (recipientId.Length == 0)
                {
                    notSent.Add(new XElement("RECIPIENT", recipient.Attributes(), new XAttribute("reason", "No recipient_id given.")));
                    continue;
                }

                mailing.Recipients.Add(new Recipient { CrmSyncId = (string)recipient.Attribute("crm_sync_id"), RecipientId = recipientId });
            }

            return Success(new XElement("CONTINUATION_TOKEN", mailing.ContinuationToken), notSent);
        }

        private Mailing FindOpenMailing(string continuationToken)
        {
            return _mailings.FirstOrDefault(x => x.ContinuationToken == continuationToken && !x.Committed);
        }

        private string ReadTemplate(string templateId)
        {
            var path = Path.Combine(TemplatesPath, templateId + ".html");
            var isPlainName = !string.IsNullOrEmpty(templateId) && templateId.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && !templateId.Contains("..");
            return isPlainName && File.Exists(path) ? File.ReadAllText(path) : null;
        }

        private static string Text(XElement element, string name)
        {
            return element.Element(name)?.Value ?? string.Empty;
        }

        private static XElement[] Success(params XElement[] values)
        {
            return new[] { new XElement("RESULT", new XElement("SUCCESS", "true"), values) };
        }

        private static XElement[] Fault(int errorId, string message)
        {
            return new[]
            {
                new XElement("RESULT", new XElement("SUCCESS", "false")),
                new XElement("Fault",
                    new XElement("Request"),
                    new XElement("FaultCode"),
                    new XElement("FaultString", message),
                    new XElement("detail", new XElement("error", new XElement("errorid", errorId), new XElement("module"), new XElement("class", "SP.API"))))
            };
        }

        /// <summary>A mailing as scheduled through the XML API.</summary>
        public class Mailing
        {
            public string MailingId { get; set; }

            public string ContinuationToken { get; set; }

            public string Name { get; set; }

            public string Template { get; set; }

            public string ListId { get; set; }

            public string Subject { get; set; }

            public string FromName { get; set; }

            public string FromAddress { get; set; }

            public string ReplyTo { get; set; }

            public string Scheduled { get; set; }

            public Dictionary<string, string> Substitutions { get; set; }

            public List<Recipient> Recipients { get; } = new List<Recipient>();

            public bool Committed { get; set; }
        }

        /// <summary>A recipient added to a mailing.</summary>
        public class Recipient
        {
            public string CrmSyncId { get; set; }

            public string RecipientId { get; set; }
        }
    }
}
