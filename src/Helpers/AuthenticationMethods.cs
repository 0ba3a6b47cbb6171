/*
 * Two ways of authenticating: directly, or through a password token.
 */
namespace CynoNo.Helpers
{
    public enum AuthenticationMethods
    {
        AuthenticationMethodDirect,
        AuthenticationMethodPasswordToken
    }
}
