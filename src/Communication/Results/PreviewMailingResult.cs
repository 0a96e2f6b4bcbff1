/*
 * Reads the reply to a preview call. On success it takes the HTML, text and AOL bodies and the
 * spam score, each empty when its element is missing. All of them stay null when the call failed.
 */
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.Communication.Results
{
    public class PreviewMailingResult : XmlResult
    {
        public string HtmlBody { get; }
        private string SpamScore { get; }
        private string AolBody { get; }
        private string TextBody { get; }

        public PreviewMailingResult(string response) : base(response)
        {
            if (!IsSuccess) return;

            HtmlBody = XResult.With(x => x.Element("HTMLBody"))
                              .Return(x => x.Value, string.Empty);

            SpamScore = XResult.With(x => x.Element("SpamScore"))
                               .Return(x => x.Value, string.Empty);

            AolBody = XResult.With(x => x.Element("AOLBody"))
                             .Return(x => x.Value, string.Empty);

            TextBody = XResult.With(x => x.Element("TextBody"))
                              .Return(x => x.Value, string.Empty);
        }
    }
}
