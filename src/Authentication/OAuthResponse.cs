using System.Collections.Specialized;

namespace CynoNo.Authentication
{
    /// <summary>
    /// The query parameters of the redirect address that ended the sign-in.
    /// </summary>
    public class OAuthResponse
    {
        public NameValueCollection redirectParams = new NameValueCollection();
    }
}
