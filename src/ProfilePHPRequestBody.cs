/*
 * Builds the address and form fields of the profile search request, with the server code as the
 * host's first label and the username as the only varying field.
 */
using System.Collections.Generic;

namespace UserTracker
{
    public class ProfilePHPRequestBody
    {
        public static string GetPHPUrl(string serverCode)
        {
            return "https://" + serverCode + ".darkorbit.com/ajax/pilotprofil.php";
        }

        public static Dictionary<string, string> GetRequestDict(string username)
        {
            return new Dictionary<string, string> {
                { "command", "searchProfileFromExternalPPP" },
                { "type", "searchProfileFromExternalPPP" },
                { "profileUsername", username }
            };
        }
    }
}
