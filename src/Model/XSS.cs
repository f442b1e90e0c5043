/*
 * Wraps one HtmlSanitizer that is also set to keep class attributes, and returns the sanitized
 * HTML for a given string.
 */
using Ganss.Xss;

namespace GARMENIA.BasicAuth.Core.Model
{
    public class XSS
    {


        HtmlSanitizer sanitizer;
        public XSS()
        {
            sanitizer = new HtmlSanitizer();
            sanitizer.AllowedAttributes.Add("class");
           
        }

        public string Filter(string html)
        {
            var sanitized = sanitizer.Sanitize(html);

            return sanitized;
        }


    }
}
