using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Configuration;
using Tools.Union.Models;
using Tools.Union.Utitls;
using UnionServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tools.Union.Tests
{
    /// <summary>
    /// The stand-in server on the ports of the tests' App.config, with one logged-in connection
    /// whose token the API tests use.
    /// </summary>
    public class StandIn : IDisposable
    {
        public const string User = "supplier";
        public const string Password = "123456";
        public const string LatestVersion = "4.0.0.1";

        public Server Server { get; }
        public Connection Session { get; }
        public string Token { get; }

        public StandIn()
        {
            Server = new Server(SocketPort, new Uri(ConfigurationManager.AppSettings["ApiBaseUrl"]).Port, User, Password, LatestVersion, 0, "");
            Server.Start();
            Session = new Connection(SocketPort);
            // Login waits up to 5 s in Next for the reply, whose content is the token.
            Token = Session.Login(User, Password).data.content;
        }

        public static int SocketPort
        {
            // Parsed on every read, so a missing or non-numeric setting throws.
            get { return int.Parse(ConfigurationManager.AppSettings["SocketPort"]); }
        }

        public void Dispose()
        {
            Session.Client.Close();
            Server.Stop();
        }
    }

    /// <summary>
    /// A SocketClient as MainWindow joins it, with the messages it raises queued.
    /// </summary>
    public class Connection
    {
        public SocketClient Client { get; }
        public BlockingCollection<string> Messages { get; } = new BlockingCollection<string>();
        /// <summary>
        /// Counts the messages whose text is empty; messages with text are queued instead.
        /// </summary>
        public int EmptyMessages;

        public Connection(int port)
        {
            Client = new SocketClient(ConfigurationManager.AppSettings["SocketHost"], port);
            // The message text arrives as the event's sender, not its args. Empty text is only
            // counted, so Next never returns it.
            Client.OnReciveMessage += (sender, e) =>
            {
                if (string.IsNullOrEmpty(sender.ToString()))
                {
                    EmptyMessages++;
                }
                else
                {
                    Messages.Add(sender.ToString());
                }
            };
        }

        public ResponseResult Login(string user, string password)
        {
            Client.Send(JsonConvert.SerializeObject(new LoginModel { username = user, password = password, userAgent = "tests" }));
            return Next();
        }

        public ResponseResult Next()
        {
            string message;
            // Waits up to 5 s for a queued message and fails the test if none arrives, then parses
            // it as a ResponseResult.
            Assert.True(Messages.TryTake(out message, 5000), "no message within 5 s");
            return JsonConvert.DeserializeObject<ResponseResult>(message);
        }
    }

    /// <summary>
    /// Binds the collection name used by both test classes to one shared StandIn instance.
    /// </summary>
    [CollectionDefinition("stand-in")]
    public class StandInCollection : ICollectionFixture<StandIn>
    {
    }
}
