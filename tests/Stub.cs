using CynoNo.Domain.Xml;
using CynoNo.Helpers;
using System;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CynoNo.Tests
{
    /// <summary>
    /// Points the library at the stub service that tests/run.sh started, and signs in as it.
    /// </summary>
    internal static class Stub
    {
        public static string Server
        {
            get
            {
                string server = Environment.GetEnvironmentVariable("NOTEBOOK_SERVER");
                ConfigHelper.SetServer(server);
                return server;
            }
        }

        public static UserInfo SignIn()
        {
            return ApiHelper.Login(Server, "alice", "alice-secret");
        }
    }
}
