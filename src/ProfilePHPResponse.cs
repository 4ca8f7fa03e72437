/*
 * Holds a reply's result, url and status text, and rewrites a path-style profile URL into a
 * query-string form.
 */
using MyUtilities;
using System.Text.RegularExpressions;

namespace UserTracker
{
	public class ProfilePHPResponse
	{
		public string result { get; set; }
		public string url { get; set; }
		public string status { get; set; }

        public bool IsSuccessful()
        {
            // The comparison is exact and case-sensitive, and a null result throws instead of
            // returning false.
            return result.Equals ("OK");
        }

        public bool UserExists()
        {
            // Only the literal text false counts as no user.
            return !url.Equals ("false");
        }

        public string GetUrlFormatted()
        {
            // The lazy groups split at the first hyphen after /p/, so a url ending /p/abc-123/
            // yields profile abc and profileCheck 123.
            Match match = Regex.Match (url, "(.*?)://(.*?)[.]darkorbit[.]com/p/(.*?)-(.*?)/");

            if (match.Success)
            {
                string protocol = match.Groups [1].Value;
                string subdomain = match.Groups [2].Value;
                string profile = match.Groups [3].Value;
                string profileCheck = match.Groups [4].Value;
                return protocol + "://" + subdomain + ".darkorbit.com/index.es?profile=" + profile + "&profileCheck=" + profileCheck;
            } else
            {
                // A url that does not match is logged and null is returned, so callers must handle
                // null.
                ErrorLoggingUtils.writeToLogFile ("Could not convert profile url to valid url!");
                return null;
            }
        }
	}
}
