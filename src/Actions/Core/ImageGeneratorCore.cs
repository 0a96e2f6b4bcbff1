/*
 * Builds a self-contained snapshot of a mailing's HTML and attaches it, together with a processing
 * log, as notes on the mailing record. Execute parses the HTML and then runs four passes in a
 * fixed order: remove scripts, inline linked stylesheets into style elements, replace img sources
 * with base64 data URIs, and replace url(...) references inside style elements the same way. Every
 * download goes through a Communicator built from the proxy chosen at the start of Execute. All
 * passes write to one shared StringBuilder log, which is attached as a second note even when
 * processing fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;
using Telrevia.CRM.Plugins.Extensions;
using Telrevia.CRM.Plugins.Communication;
using System.Net;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Common.Enums;

namespace Telrevia.CRM.Plugins.Actions.Core
{
    /// <summary>
    /// The image generator core class.
    /// </summary>
    public class ImageGeneratorCore
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImageGeneratorCore"/> class.
        /// </summary>
        /// <param name="engageMailing">The EngageMailing</param>
        /// <param name="isolationMode">The isolation mode</param>
        /// <param name="repositoryFactory">The repository factory</param>
        public ImageGeneratorCore(EngageMailingEntity engageMailing, IsolationMode isolationMode, RepositoryFactory repositoryFactory)
        {
            // The mailing and the repository factory must be non-null. The isolation mode is a
            // value type and is stored as given.
            Check.ForNullReference(engageMailing, $"{nameof(engageMailing)} != null");
            Check.ForNullReference(repositoryFactory, $"{nameof(repositoryFactory)} != null");

            this.EngageProxySettingsRepository = repositoryFactory.GetEngageProxySettingsRepository();
            this.EngageMailingRepository = repositoryFactory.GetEngageMailingRepository();

            this.EngageMailing = engageMailing;
            this.IsolationMode = isolationMode;

            // One log buffer lives for the whole instance, and Execute clears it at the start of
            // each run.
            this.Log = new StringBuilder();
        }

        /// <summary>
        /// Gets the proxy settings repository.
        /// </summary>
        private IEngageProxySettingsRepository EngageProxySettingsRepository { get; }

        /// <summary>
        /// Gets the EngageMailing repository.
        /// </summary>
        private IEngageMailingRepository EngageMailingRepository { get; }

        /// <summary>
        /// Gets the EngageMailing.
        /// </summary>
        private EngageMailingEntity EngageMailing { get; }

        /// <summary>
        /// Gets or sets the proxy entity.
        /// </summary>
        private EngageProxyEntity Proxy { get; set; }

        /// <summary>
        /// Gets the isolation mode.
        /// </summary>
        private IsolationMode IsolationMode { get; }

        /// <summary>
        /// Gets the log.
        /// </summary>
        private StringBuilder Log { get; }

        /// <summary>
        /// Executes services.
        /// </summary>
        public void Execute()
        {
            // Do nothing if HTML contents is empty
            if (string.IsNullOrEmpty(this.EngageMailing.HtmlContents))
            {
                // This exit comes before the try block, so a mailing with empty contents gets
                // neither a snapshot note nor a log note.
                return;
            }

            // In sandbox isolation a stub proxy entity is used instead of reading proxy settings
            // from the repository. The chosen proxy is shared by every download in the passes
            // below.
            this.Proxy = this.IsolationMode == IsolationMode.Sandbox
                             ? EngageProxyEntity.GetStubEntity()
                             : this.EngageProxySettingsRepository.GetTopEngageProxySettings();

            // Clearing here stops a second Execute on the same instance from appending to the
            // previous run's log.
            this.Log.Clear();

            try
            {
                // Load HTML document with mailing contents
                var htmlDoc = new HtmlDocument();
                using (var sr = new StringReader(this.EngageMailing.HtmlContents))
                {
                    htmlDoc.Load(sr);
                }

                // Parse errors are only logged, and processing carries on with whatever tree the
                // parser produced.
                if (htmlDoc.ParseErrors != null && htmlDoc.ParseErrors.Any())
                {
                    this.LogMessage("Errors found during parsing html document:");
                    foreach (var error in htmlDoc.ParseErrors)
                    {
                        this.LogMessage($"Reason: {error.Reason}");
                        this.LogMessage($"Code: {error.Code}");
                        this.LogMessage($"Line: {error.Line}");
                        this.LogMessage($"Line Position: {error.LinePosition}");
                        this.LogMessage($"Source Text: {error.SourceText}");
                        this.LogMessage();
                    }
                }

                if (htmlDoc.DocumentNode == null)
                {
                    this.LogMessage("Document node is null.");
                    this.LogMessage("Exiting...");

                    // Returning from inside the try block still runs the finally block, so the log
                    // note is attached here while no snapshot note is.
                    return;
                }

                // The order matters. ProcessStyles first turns linked stylesheets into style
                // elements, so ProcessImagesInStyles then also inlines url(...) images found in
                // the downloaded CSS.
                htmlDoc = this.ProcessScripts(htmlDoc);
                htmlDoc = this.ProcessStyles(htmlDoc);
                htmlDoc = this.ProcessImages(htmlDoc);
                htmlDoc = this.ProcessImagesInStyles(htmlDoc);

                // The snapshot is attached only if all passes finish. An exception in any pass
                // jumps to the catch block and leaves only the log note.
                var mailingSnapshotNote = GetMailingSnapshotNote(GetHtmlContents(htmlDoc));

                this.EngageMailingRepository.AttachNote(this.EngageMailing.ToEntityReference(), mailingSnapshotNote);
            }
            catch (Exception ex)
            {
                // Failures are written to the log instead of being thrown, so processing errors
                // never reach Execute's caller as exceptions.
                this.LogMessage($"Something bad happened: {ex.PrepairException(false)}");
            }
            finally
            {
                this.LogMessage("Exiting...");

                var logSnapshotNote = GetMailingSnapshotLogNote(this.Log.ToString());
                // This runs on every path through the try block, so each Execute that gets past
                // the empty-content check attaches one log note.
                this.EngageMailingRepository.AttachNote(this.EngageMailing.ToEntityReference(), logSnapshotNote);
            }
        }

        /// <summary>
        /// Processes scripts in document.
        /// </summary>
        /// <param name="doc">The HTML document</param>
        /// <returns>The HTML document</returns>
        private HtmlDocument ProcessScripts(HtmlDocument doc)
        {
            this.LogStartOperation("Scripts");

            // Script elements are matched by tag name without regard to case. They are copied to
            // an array before removal, so removing nodes does not disturb the enumeration.
            var scripts = doc.DocumentNode.Descendants().Where(x => x.Name.ToLower() == "script").ToArray();
            if (scripts.Any())
            {
                // delete scripts
                for (int i = 0; i < scripts.Length; i++)
                {
                    scripts[i].Remove();
                }

                // delete onload attribute (e.g. in body tag - simple img onerror workaround)
                var body = doc.DocumentNode.SelectSingleNode("//body");
                if (body != null)
                {
                    // The attribute name is lowered before comparing, so onLoad or ONLOAD is
                    // removed as well.
                    var onloadAttribute = body.Attributes.FirstOrDefault(x => string.Equals(x.Name.ToLower(), "onload"));
                    if (onloadAttribute != null)
                    {
                        body.Attributes.Remove(onloadAttribute);
                    }
                }
                else
                {
                    this.LogMessage("Head node was not found.");
                }

                this.LogMessage("Operation completed.");
            }
            else
            {
                this.LogMessage("Skipped: No scripts were found.");
            }

            this.LogEndOperation("Scripts");

            return doc;
        }

        /// <summary>
        /// Processes style links in document.
        /// </summary>
        /// <param name="doc">The HTML document</param>
        /// <returns>The HTML document</returns>
        private HtmlDocument ProcessStyles(HtmlDocument doc)
        {
            this.LogStartOperation("Styles");

            // Links are collected into an array first, because matching ones are removed from the
            // tree inside the loop.
            var links = doc.DocumentNode.Descendants().Where(x => x.Name == "link").ToArray();
            if (links.Any())
            {
                // Inlined styles are appended to /html/head. Without a head element no link is
                // processed, and every link stays as it is.
                var head = doc.DocumentNode.SelectSingleNode("/html/head");
                if (head != null)
                {
                    for (int i = 0; i < links.Length; i++)
                    {
                        var link = links[i];

                        // Skip not style links
                        var relAttribute = link.Attributes.FirstOrDefault(x => x.Name.ToLower() == "rel" && x.Value.ToLower() == "stylesheet");
                        // Only links whose rel is stylesheet are inlined, with name and value both
                        // compared in lower case. Other links, such as icons, are left untouched.
                        if (relAttribute == null)
                        {
                            continue;
                        }

                        // Retrieve URI from href attribute
                        var hrefAttribute = link.Attributes.FirstOrDefault(x => x.Name == "href");
                        // A stylesheet link with no href value is skipped without a log entry.
                        if (string.IsNullOrEmpty(hrefAttribute?.Value))
                        {
                            continue;
                        }

                        var uriString = hrefAttribute.Value;
                        // Relative, protocol-relative and non-HTTP hrefs are only logged and left
                        // in place, because there is no base address to download them from.
                        if (!IsAbsoluteUrl(uriString))
                        {
                            this.LogMessage($"Uri: {uriString}");
                            this.LogMessage("Skipped: URL is not in absolute format.");
                            this.LogMessage();
                            continue;
                        }

                        try
                        {
                            // A new Communicator is created and disposed for each link, so a
                            // failure affects only that one link.
                            using (var client = new Communicator(this.Proxy))
                            {
                                var uri = new Uri(uriString);

                                // Download style
                                var style = client.DownloadString(uri);
                                // An empty response keeps the original link instead of adding an
                                // empty style element.
                                if (style.Length == 0)
                                {
                                    this.LogMessage($"Uri: {uriString}");
                                    this.LogMessage("Skipped: nothing recieved from server.");
                                    this.LogMessage();
                                    continue;
                                }

                                // Create new node to display style
                                var styleNode = doc.CreateElement("style");
                                // Each new style element goes at the end of head, so inlined
                                // sheets follow any existing style elements, in link order.
                                head.AppendChild(styleNode);
                                styleNode.SetAttributeValue("type", "text/css");
                                styleNode.AppendChild(doc.CreateTextNode(style));

                                // Remove style link node
                                link.Remove();
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed download is logged and the loop moves on, leaving that link
                            // in the document.
                            this.LogMessage($"Something bad happened while retrieving data from {uriString}");
                            this.LogMessage($"Details: {ex.PrepairException(false)}");
                            this.LogMessage();
                        }
                    }
                }
                else
                {
                    this.LogMessage("Head node was not found.");
                }

                this.LogMessage("Operation completed.");
            }
            else
            {
                this.LogMessage("Skipped: No styles were found.");
            }

            this.LogEndOperation("Styles");

            return doc;
        }

        /// <summary>
        /// Processes img tags in document.
        /// </summary>
        /// <param name="doc">The HTML document</param>
        /// <returns>The HTML document</returns>
        private HtmlDocument ProcessImages(HtmlDocument doc)
        {
            this.LogStartOperation("Images");

            // Images are matched by tag name without regard to case and collected into an array
            // before their src values are rewritten.
            var images = doc.DocumentNode.Descendants().Where(x => x.Name.ToLower() == "img").ToArray();
            if (!images.Any())
            {
                this.LogMessage("Skipped: No images were found.");
                this.LogEndOperation("Images");

                return doc;
            }

            foreach (var image in images)
            {
                // Get value from img src attribute
                var attribute = image.Attributes.FirstOrDefault(x => x.Name == "src");
                // An img with a missing or empty src is skipped without a log entry.
                if (string.IsNullOrEmpty(attribute?.Value))
                {
                    continue;
                }

                var url = attribute.Value;
                // The same http/https rule applies as for stylesheets. Relative sources and
                // sources that are already data: URIs are left unchanged.
                if (!IsAbsoluteUrl(url))
                {
                    this.LogMessage($"Url: {url}");
                    this.LogMessage("Skipped: URL is not in absolute format.");
                    this.LogMessage();
                    continue;
                }

                try
                {
                    using (var client = new Communicator(this.Proxy))
                    {
                        // Download image
                        var imageData = client.DownloadData(new Uri(url));
                        // An empty body keeps the original src instead of writing an empty data
                        // URI.
                        if (imageData.Length == 0)
                        {
                            this.LogMessage($"Url: {url}");
                            this.LogMessage("Skipped: nothing recieved from server.");
                            this.LogMessage();
                            continue;
                        }

                        // The MIME type in the data URI is the response's Content-Type as sent.
                        // For example, bytes 1, 2, 3 with image/png become
                        // data:image/png;base64,AQID.
                        var contentType = client.ResponseHeaders[HttpResponseHeader.ContentType];

                        // Convert bytes of image to Base64 string
                        var base64String = Convert.ToBase64String(imageData);

                        // Substitute image link to img src attribute
                        attribute.Value = $"data:{contentType};base64,{base64String}";
                    }
                }
                catch (Exception ex)
                {
                    this.LogMessage($"Something bad happened while retrieving data from {url}");
                    this.LogMessage($"Details: {ex.PrepairException(false)}");
                    this.LogMessage();
                }
            }

            this.LogMessage("Operation completed.");
            this.LogEndOperation("Images");

            return doc;
        }

        /// <summary>
        /// Processes url statements in style tags in document.
        /// </summary>
        /// <param name="doc">The HTML document</param>
        /// <returns>The HTML document</returns>
        private HtmlDocument ProcessImagesInStyles(HtmlDocument doc)
        {
            this.LogStartOperation("Images in Styles");

            // This also picks up the style elements that ProcessStyles added from downloaded
            // stylesheets.
            var styles = doc.DocumentNode.Descendants().Where(x => x.Name.ToLower() == "style").ToArray();
            if (styles.Any())
            {
                // Match evaluator used to substitute urls with base64 image data during parsing.
                const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline;
                // The pattern captures six named groups in this order: main, open, openQuote, url,
                // closeQuote, close. ReplaceUrlOnly relies on that order to swap only the address.
                // The url group is lazy and excludes quotes, so it captures a.png from both
                // url('a.png') and url(a.png).
                var urlRegex = new Regex(@"(?<main>url)(?<open>\()(?<openQuote>['""]?)(?<url>[^'""]+?)(?<closeQuote>['""]?)(?<close>\))", Options);
                var matchEvaluator = new MatchEvaluator(this.UrlMatchEvaluator);
                foreach (var styleNode in styles)
                {
                    // Reads InnerText and writes InnerHtml, so the rewritten CSS replaces the
                    // element's whole content. The evaluator runs once for each url(...) match and
                    // downloads each address separately.
                    var replaced = urlRegex.Replace(styleNode.InnerText, matchEvaluator);
                    styleNode.InnerHtml = replaced;
                }

                this.LogMessage("Operation completed.");
            }
            else
            {
                this.LogMessage("Skipped: No styles were found.");
            }

            this.LogEndOperation("Images in Styles");

            return doc;
        }

        /// <summary>
        /// Replacer for images in style tags.
        /// </summary>
        /// <param name="match">The found regex match</param>
        /// <returns>Replacement for found regex match</returns>
        private string UrlMatchEvaluator(Match match)
        {
            // Every match gets a replacement. On a skip or a failure the match is rebuilt with the
            // original address, so the CSS changes only where inlining succeeded.
            var url = match.Groups["url"].Value;
            if (!IsAbsoluteUrl(url))
            {
                this.LogMessage($"Url: {url}");
                this.LogMessage("Skipped: URL is not in absolute format.");
                this.LogMessage();

                // Keep the original image link
                return ReplaceUrlOnly(match, url);
            }

            string replacement;
            try
            {
                using (var client = new Communicator(this.Proxy))
                {
                    // Download Url
                    var imageData = client.DownloadData(new Uri(url));
                    // An empty body keeps the original address instead of writing an empty data
                    // URI.
                    if (imageData.Length == 0)
                    {
                        this.LogMessage($"Url: {url}");
                        this.LogMessage("Skipped: nothing recieved from server.");
                        this.LogMessage();

                        // Keep the original image link
                        return ReplaceUrlOnly(match, url);
                    }

                    // Retrieve response header Content-Type
                    var contentType = client.ResponseHeaders[HttpResponseHeader.ContentType];

                    // Convert bytes of image to Base64 string
                    var base64String = Convert.ToBase64String(imageData);

                    // Replace image link with Base64 string in Url
                    replacement = ReplaceUrlOnly(match, $"data:{contentType};base64,{base64String}");
                }
            }
            catch (Exception ex)
            {
                // Keep the original image link
                replacement = ReplaceUrlOnly(match, url);

                this.LogMessage($"Something bad happened while retrieving data from {url}");
                this.LogMessage($"Details: {ex.PrepairException(false)}");
                this.LogMessage();
            }

            return replacement;
        }

        /// <summary>
        /// Replaces only url in url statement of style tag.
        /// </summary>
        /// <param name="match">The regex match</param>
        /// <param name="replacement">The url replacement</param>
        /// <returns>The replacement for url statement</returns>
        private static string ReplaceUrlOnly(Match match, string replacement)
        {
            // Groups come in index order: 0 is the whole match, and 1 to 6 are main, open,
            // openQuote, url, closeQuote and close. So index 4 is swapped, and Skip(1) drops the
            // whole-match copy. For url("x.png") with replacement y, this yields url("y").
            return string.Join(string.Empty, match.Groups
                .OfType<Group>()
                .Select((g, i) => i == 4 ? replacement : g.Value)
                .Skip(1)
                .ToArray());
        }

        /// <summary>
        /// Yields HTML document as string.
        /// </summary>
        /// <param name="doc">The HTML document.</param>
        /// <returns>HTML document as string</returns>
        private static string GetHtmlContents(HtmlDocument doc)
        {
            // Save writes the whole tree, including every change made by the passes, into the
            // returned string.
            using (var sw = new StringWriter())
            {
                doc.Save(sw);

                return sw.ToString();
            }
        }

        /// <summary>
        /// Determines whether the URI is absolute.
        /// </summary>
        /// <param name="uriString">The URI</param>
        /// <returns>True if the URI is absolute, false otherwise</returns>
        private static bool IsAbsoluteUrl(string uriString)
        {
            Uri result;
            return Uri.TryCreate(uriString, UriKind.Absolute, out result)
                   && (result.Scheme == Uri.UriSchemeHttp || result.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Gets the note.
        /// </summary>
        /// <returns>Not initialized note with <see cref="AnnotationEntity.NoteText"/> set to empty string and <see cref="AnnotationEntity.MimeType"/> set to text/plain.</returns>
        private static AnnotationEntity GetNote()
        {
            // This is the shared base for both notes; callers then set the subject, file name and
            // body.
            return new AnnotationEntity
            {
                NoteText = string.Empty,
                MimeType = "text/plain"
            };
        }

        /// <summary>
        /// Gets the mailing snapshot note.
        /// </summary>
        /// <param name="content">The note body</param>
        /// <returns>Initialized note</returns>
        private static AnnotationEntity GetMailingSnapshotNote(string content)
        {
            var note = GetNote();
            note.Subject = "EngageMailing Snapshot";
            note.FileName = "Mailing_Snapshot.txt";
            // The snapshot uses a fixed file name, so every run adds another note with the same
            // name, while the log note's name carries a timestamp.
            note.DocumentBody = content.ToBase64();

            return note;
        }

        /// <summary>
        /// Gets the mailing snapshot log note.
        /// </summary>
        /// <param name="content">The note body</param>
        /// <returns>Initialized note</returns>
        private static AnnotationEntity GetMailingSnapshotLogNote(string content)
        {
            var note = GetNote();
            var time = DateTime.UtcNow;
            // The UTC parts are not zero-padded, so a time of 9 h 5 min 3 s 7 ms appears as
            // 9-5-3.7 in the file name.
            var date = $"{time.Year}-{time.Month}-{time.Day}";
            var formatTime = $"{time.Hour}-{time.Minute}-{time.Second}.{time.Millisecond}";
            var fileName = $"Mailing_Snapshot_Log - {date} {formatTime}";

            note.Subject = "EngageMailing Snapshot Log";
            note.FileName = $"{fileName}.txt";
            note.DocumentBody = content.ToBase64();

            return note;
        }

        /// <summary>
        /// Logs start operation message.
        /// </summary>
        /// <param name="moduleName">The module name</param>
        private void LogStartOperation(string moduleName)
        {
            this.LogMessage($"Start Processing: {moduleName}");
        }

        /// <summary>
        /// Logs end operation message.
        /// </summary>
        /// <param name="moduleName">The module name</param>
        private void LogEndOperation(string moduleName)
        {
            // Two blank lines after each end marker separate the passes in the log.
            this.LogMessage($"End Processing: {moduleName}");
            this.LogMessage();
            this.LogMessage();
        }

        /// <summary>
        /// Logs the message.
        /// </summary>
        /// <param name="message">The message</param>
        private void LogMessage(string message = "")
        {
            // Calling with no argument appends an empty line, which is used as a separator between
            // log entries.
            this.Log.AppendLine(message);
        }
    }
}
