namespace CynoNo.Authentication
{
    /// <summary>
    /// Where the sign-in window starts, and the address whose navigation ends it.
    /// </summary>
    public class OAuthOptions
    {
        public string authenticationURL;

        public string redirectURL;
    }
}
