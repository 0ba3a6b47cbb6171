/*
 * Reads and writes add-in settings kept as attributes in an XML app.config, and provides the temp
 * folders the add-in works in. The settings accessors load the document through AppConfigPath,
 * which on first use copies the app.config next to the running assembly into the temp folder, so
 * only that copy is edited. Getters take the first element with a given name and fall back to a
 * default when the element or attribute is absent. Setters change an attribute that is already
 * there, except the auth method, which is added if needed, and then save the whole file.
 * Exceptions are logged and swallowed, so callers see defaults or a silent no-op. GetProxy turns
 * the values from GetProxyInfo into a WebProxy.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml.Linq;
using CynoNo.Domain.Config;
namespace CynoNo.Helpers
{
    public static class ConfigHelper
    {
        public const string CustomXmlNodeName = "FentaVik";

        public static int MemoryBufferMbCount
        {
            // The buffer size is a constant 1, not read from configuration.
            get { return 1; }
        }

        public static string InstalledPath
        {
            get
            {
                FileInfo file = new FileInfo(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                string path = CheckingHelper.IsNotNull(file.Directory) ? file.Directory.FullName : String.Empty;
                // Callers append file names directly, so the result always ends in a backslash.
                if (!path.EndsWith("\\")) return path + "\\";
                return path;
            }
        }

        public static string AppConfigPath
        {
            get
            {
                // Once the temp copy exists it is used as is, so later changes to the installed
                // file are not picked up and edits persist across sessions.
                string path = TempPath + "app.config";
                if (!File.Exists(path))
                {
                    File.Copy(InstalledAppConfigPath, path);
                }
                return path;
            }
        }

        public static string InstalledAppConfigPath
        {
            get { return InstalledPath + "app.config"; }
        }

        public static string TempPath
        {
            get
            {
                // The folder is created on demand, so callers may write into it without checking.
                // The trailing backslash lets file names be appended directly.
                string path = Path.GetTempPath() + @"FentaVik\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        public static string TempDocumentsPath
        {
            get
            {
                // This uses the same root folder as TempPath, with a Documents subfolder that is
                // created on demand.
                string path = Path.GetTempPath() + "FentaVik" + @"\Documents\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        public static string LogsPath
        {
            get
            {
                // This uses the same root folder as TempPath, with a Logs subfolder that is
                // created on demand.
                string path = Path.GetTempPath() + "FentaVik" + @"\Logs\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        public static string ConfigUserId
        {
            get
            {
                string result = string.Empty;
                try
                {
                    // The id comes from the first user element in the document. The result stays
                    // empty when the element or attribute is missing or loading fails.
                    XElement userInfoNode = ApiHelper.GetXDocumentByPath(AppConfigPath).Descendants(XName.Get("user")).FirstOrDefault();
                    if (userInfoNode != null)
                    {
                        XAttribute attribute = userInfoNode.Attribute(XName.Get("id"));
                        if (attribute != null) result = attribute.Value;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.CurrentLog.WriteError(ex);
                }
                return result;
            }
            set
            {
                // The value is written only when the id attribute already exists. Otherwise
                // nothing is created and the file is not saved.
                try
                {
                    XDocument doc = ApiHelper.GetXDocumentByPath(AppConfigPath);
                    var userInfoNode = doc.Descendants(XName.Get("user")).FirstOrDefault();
                    if (userInfoNode != null)
                    {
                        XAttribute attribute = userInfoNode.Attribute(XName.Get("id"));
                        if (attribute != null)
                        {
                            attribute.Value = value;
                            doc.Save(AppConfigPath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.CurrentLog.WriteError(ex);
                }
            }
        }

        public static bool RememberMe
        {
            get
            {
                // The default "false" is kept when the user element or rememberMe attribute is
                // missing. Boolean.Parse ignores case, so "True" and "false" both parse.
                string result = "false";
                try
                {
                    var userInfoNode = ApiHelper.GetXDocumentByPath(AppConfigPath).Descendants(XName.Get("user")).FirstOrDefault();
                    if (userInfoNode != null)
                    {
                        XAttribute attribute = userInfoNode.Attribute(XName.Get("rememberMe"));
                        if (attribute != null) result = attribute.Value;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.CurrentLog.WriteError(ex);
                }
                return Boolean.Parse(result);
            }
            set
            {
                try
                {
                    XDocument doc = ApiHelper.GetXDocumentByPath(AppConfigPath);
                    var userInfoNode = doc.Descendants(XName.Get("user")).FirstOrDefault();
                    if (userInfoNode != null)
                    {
                        // bool.ToString writes "True" or "False", which the getter's Boolean.Parse
                        // reads back.
                        userInfoNode.Attribute(XName.Get("rememberMe")).Value = value.ToString();
                        doc.Save(AppConfigPath);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.CurrentLog.WriteError(ex);
                }
            }
        }

        public static void SaveProxyInfo(string proxyAddress, string userName, string password)
        {
            try
            {
                XDocument doc = ApiHelper.GetXDocumentByPath(AppConfigPath);
                // Only the first proxy element nested under defaultProxy is edited.
                var proxyNode = doc.Descendants(XName.Get("defaultProxy")).Descendants(XName.Get("proxy")).FirstOrDefault();
                if (proxyNode != null)
                {
                    // Each of the three attributes is updated only if present. The file is still
                    // saved when the proxy element exists, even if no attribute was changed.
                    XAttribute attribute = proxyNode.Attribute(XName.Get("proxyAddress"));
                    if (attribute != null) attribute.SetValue(proxyAddress);
                    attribute = proxyNode.Attribute(XName.Get("userName"));
                    if (attribute != null) attribute.SetValue(userName);
                    attribute = proxyNode.Attribute(XName.Get("password"));
                    if (attribute != null) attribute.SetValue(password);
                    doc.Save(AppConfigPath);
                }
            }
            catch (Exception ex)
            {
                LogHelper.CurrentLog.WriteError(ex);
            }
        }

        public static bool IsUseProxy()
        {
            bool result = false;
            try
            {
                var proxyNode = ApiHelper.GetXDocumentByPath(AppConfigPath).Descendants(XName.Get("defaultProxy")).FirstOrDefault();
                if (proxyNode != null)
                {
                    XAttribute attribute = proxyNode.Attribute(XName.Get("enabled"));
                    // The comparison is made after lowercasing, so the "True" written by
                    // SetUseProxy reads back as true. Any value other than "true", or no
                    // attribute, gives false.
                    result = attribute != null && attribute.Value.ToLower().Equals("true");
                }
            }
            catch (Exception ex)
            {
                LogHelper.CurrentLog.WriteError(ex);
            }
            return result;
        }

        public static void SetUseProxy(bool useProxy)
        {
            try
            {
                XDocument doc = ApiHelper.GetXDocumentByPath(AppConfigPath);
                var proxyNode = doc.Descendants(XName.Get("defaultProxy")).FirstOrDefault();
                if (proxyNode != null)
                {
                    XAttribute attribute = proxyNode.Attribute(XName.Get("enabled"));
                    if (attribute != null)
                    {
                        attribute.SetValue(useProxy.ToString());
                        doc.Save(AppConfigPath);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.CurrentLog.WriteError(ex);
            }
        }

        public static ProxyInfo GetProxyInfo()
        {
            ProxyInfo result = new ProxyInfo();
            try
            {
                var proxyNode = ApiHelper.GetXDocumentByPath(AppConfigPath).Descendants(XName.Get("defaultProxy")).Descendants(XName.Get("proxy")).FirstOrDefault();
                if (proxyNode != null)
                {
                    XAttribute attribute = proxyNode.Attribute(XName.Get("proxyAddress"));
                    if (attribute != null) result.ProxyAddress = attribute.Value;
                    XAttribute userNameAttr = proxyNode.Attribute(XName.Get("userName"));
                    XAttribute passAttr = proxyNode.Attribute(XName.Get("password"));
                    // User name and password are copied only as a pair. If either attribute is
                    // missing, both keep their ProxyInfo defaults, while ProxyAddress is read on
                    // its own.
                    if (userNameAttr != null && passAttr != null)
                    {
                        result.UserName = userNameAttr.Value;
                        result.Password = passAttr.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.CurrentLog.WriteError(ex);
            }
            return result;
        }

        public static IWebProxy GetProxy()
        {
            WebProxy proxy = new WebProxy();
            try
            {
                ProxyInfo info = GetProxyInfo();
                // If the stored address cannot be parsed as a Uri, the exception is logged. The
                // proxy is then returned without an address or credentials, because the
                // credentials line is skipped.
                proxy.Address = new Uri(info.ProxyAddress);
                proxy.Credentials = new NetworkCredential(info.UserName, info.Password);
            }
            catch (Exception ex)
            {
                LogHelper.CurrentLog.WriteError(ex);
            }
            return proxy;
        }

        public static void SetServer(string serverTxt)
        {
            // All trailing slashes are removed before storing, so "abc//" is saved as "abc".
            serverTxt = serverTxt.TrimEnd('/');
            try
            {
                XDocument doc = ApiHelper.GetXDocumentByPath(AppConfigPath);
                var serverNode = doc.Descendants(XName.Get("server")).FirstOrDefault();
                if (serverNode != null)
                {
                    XAttribute attribute = serverNode.Attribute(XName.Get("url"));
                    if (attribute != null)
                    {
                        attribute.SetValue(serverTxt);
                        doc.Save(AppConfigPath);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.CurrentLog.WriteError(ex);
            }
        }

        public static string GetServer()
        {
            string result = "https://notebook.example";
            try
            {
                var serverNode = ApiHelper.GetXDocumentByPath(AppConfigPath).Descendants(XName.Get("server")).FirstOrDefault();
                if (serverNode != null)
                {
                    XAttribute attribute = serverNode.Attribute(XName.Get("url"));
                    if (attribute != null) result = attribute.Value;
                }
            }
            catch (Exception ex)
            {
                LogHelper.CurrentLog.WriteError(ex);
            }
            return result;
        }

        public static bool CheckServer(string server)
        {
            bool result = false;
            try
            {
                // The server counts as reachable only if the download succeeds and the body has
                // non-whitespace text. An invalid URL, network failure or HTTP error status
                // throws, is logged, and gives false.
                using (WebClient client = new WebClient())
                {
                    result = !String.IsNullOrWhiteSpace(client.DownloadString(server));
                } 
            }
            catch (Exception ex)
            {
                LogHelper.CurrentLog.WriteError(ex);
            }
            return result;
        }

        public static AuthenticationMethods AuthenticationMethod
        {
            get
            {
                // Direct is the default. Only the exact, case-sensitive value "PasswordToken"
                // selects the token method.
                AuthenticationMethods result = AuthenticationMethods.AuthenticationMethodDirect;
                try
                {
                    var serverNode = ApiHelper.GetXDocumentByPath(AppConfigPath).Descendants(XName.Get("server")).FirstOrDefault();
                    if (serverNode != null)
                    {
                        XAttribute attribute = serverNode.Attribute(XName.Get("auth-method"));
                        if (attribute != null && attribute.Value == "PasswordToken")
                        {
                            result = AuthenticationMethods.AuthenticationMethodPasswordToken;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.CurrentLog.WriteError(ex);
                }
                return result;
            }
            set
            {
                try
                {
                    XDocument doc = ApiHelper.GetXDocumentByPath(AppConfigPath);
                    var serverNode = doc.Descendants(XName.Get("server")).FirstOrDefault();
                    if (serverNode != null)
                    {
                        // Unlike the other setters, SetAttributeValue adds the attribute when it
                        // is missing, so the choice is stored whenever a server element exists.
                        serverNode.SetAttributeValue("auth-method", value == AuthenticationMethods.AuthenticationMethodPasswordToken ? "PasswordToken" : "Direct");
                        doc.Save(AppConfigPath);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.CurrentLog.WriteError(ex);
                }
            }
        }
    }
}
