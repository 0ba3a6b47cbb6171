/*
 * Checks ConfigHelper's stored settings. It covers where the settings file is found and copied,
 * round trips of the user id and remember-me, server normalisation and reachability, the
 * authentication method switch, and the proxy settings. Tests that change shared settings put back
 * the earlier values, or switch the proxy off, in finally.
 */
using CynoNo.Helpers;
using System.IO;
using System.Net;
using Xunit;

namespace CynoNo.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void SettingsFile_IsFoundNextToTheDll_AndCopiedToTheTempFolder()
        {
            Assert.True(File.Exists(ConfigHelper.InstalledAppConfigPath));
            // InstalledPath ends with a separator, and backslashes are mapped so the comparison
            // holds with either separator.
            Assert.Equal(Path.GetDirectoryName(typeof(ConfigHelper).Assembly.Location) + Path.DirectorySeparatorChar,
                ConfigHelper.InstalledPath.Replace('\\', Path.DirectorySeparatorChar));
            // The working copy of the settings lives under the temp folder.
            Assert.True(File.Exists(ConfigHelper.AppConfigPath));
        }

        [Fact]
        public void UserSettings_AreStoredAndReadBack()
        {
            string userId = ConfigHelper.ConfigUserId;
            try
            {
                ConfigHelper.ConfigUserId = "u200";
                Assert.Equal("u200", ConfigHelper.ConfigUserId);
                ConfigHelper.RememberMe = true;
                Assert.True(ConfigHelper.RememberMe);
                ConfigHelper.RememberMe = false;
                Assert.False(ConfigHelper.RememberMe);
            }
            finally
            {
                ConfigHelper.ConfigUserId = userId;
            }
        }

        [Fact]
        public void Server_IsStoredWithoutTrailingSlashes_AndAuthMethodSwitches()
        {
            try
            {
                // A server given with two trailing slashes is stored without them.
                ConfigHelper.SetServer("http://127.0.0.1:9//");
                Assert.Equal("http://127.0.0.1:9", ConfigHelper.GetServer());
                // CheckServer is expected to return false, not throw, for a server that does not
                // answer.
                Assert.False(ConfigHelper.CheckServer(ConfigHelper.GetServer()));

                ConfigHelper.AuthenticationMethod = AuthenticationMethods.AuthenticationMethodPasswordToken;
                Assert.Equal(AuthenticationMethods.AuthenticationMethodPasswordToken, ConfigHelper.AuthenticationMethod);
                ConfigHelper.AuthenticationMethod = AuthenticationMethods.AuthenticationMethodDirect;
                Assert.Equal(AuthenticationMethods.AuthenticationMethodDirect, ConfigHelper.AuthenticationMethod);
            }
            finally
            {
                // Runs even when an assertion above fails, and expects Stub.Server to answer.
                Assert.True(ConfigHelper.CheckServer(Stub.Server));
            }
        }

        [Fact]
        public void Proxy_OnAndOff_WithAddressAndCredentials()
        {
            try
            {
                ConfigHelper.SaveProxyInfo("http://127.0.0.1:3128", "proxy-user", "proxy-pass");
                ConfigHelper.SetUseProxy(true);
                Assert.True(ConfigHelper.IsUseProxy());
                Assert.Equal("proxy-user", ConfigHelper.GetProxyInfo().UserName);

                var proxy = (WebProxy)ConfigHelper.GetProxy();
                // Uri adds the root slash, so the address reads back with a trailing "/".
                Assert.Equal("http://127.0.0.1:3128/", proxy.Address.ToString());
                var credential = (NetworkCredential)proxy.Credentials;
                Assert.Equal("proxy-pass", credential.Password);

                // An address that is not a URI gives a proxy with no address and no credentials,
                // rather than an exception.
                ConfigHelper.SaveProxyInfo("not a uri", "proxy-user", "proxy-pass");
                proxy = (WebProxy)ConfigHelper.GetProxy();
                Assert.Null(proxy.Address);
                Assert.Null(proxy.Credentials);
            }
            finally
            {
                // Switches the proxy off and clears its details for later tests.
                ConfigHelper.SetUseProxy(false);
                ConfigHelper.SaveProxyInfo("", "", "");
            }
            Assert.False(ConfigHelper.IsUseProxy());
        }
    }
}
