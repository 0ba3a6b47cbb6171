/*
 * Holds a proxy address and the credentials used with it.
 */
namespace CynoNo.Domain.Config
{
    public class ProxyInfo
    {
        public string ProxyAddress { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
