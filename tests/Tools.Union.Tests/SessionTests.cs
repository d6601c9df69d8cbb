/*
 * Exercises the socket side of the client through Connection wrappers: login replies, the empty
 * messages raised by idle or unconnected clients, pushes the server sends to a logged-in session,
 * and a second login ending the first. The version test reads the local version through Common and
 * the latest through HttpRequestUtils from the server's HTTP port. Most tests use the shared
 * StandIn server, but SecondLogin_EndsTheFirst starts one of its own on ports 19100 and 19101.
 */
using System.Configuration;
using System.Threading;
using Tools.Union.Api;
using Tools.Union.Models;
using Tools.Union.Utitls;
using UnionServer;
using Xunit;

namespace Tools.Union.Tests
{
    /// <summary>
    /// The socket session, pushes and the version check.
    /// </summary>
    [Collection("stand-in")]
    public class SessionTests
    {
        private readonly StandIn standIn;

        public SessionTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        [Fact]
        public void Login_GivesATokenThatTheApiTakes()
        {
            Assert.Equal(32, standIn.Token.Length);
            // A non-null list shows that the HTTP side accepts the token issued over the socket.
            Assert.NotNull(ApiFactory.service.todayConsult(standIn.Token, 1));
        }

        [Fact]
        public void Login_WithAWrongPasswordIsRefusedWithTheServersMessage()
        {
            var connection = new Connection(StandIn.SocketPort);
            // A failed login still returns a reply, with notificationType LOGIN and the server's
            // text in content. Its resultCode differs from 2000, the code that successful replies
            // carry in the other tests.
            ResponseResult reply = connection.Login(StandIn.User, "wrong");
            connection.Client.Close();
            Assert.Equal(new object[] { "LOGIN", "用户名或密码错误" }, new object[] { reply.data.notificationType, reply.data.content });
            Assert.NotEqual(2000, reply.resultCode);
        }

        [Fact]
        public void IdleOrFailedConnection_RaisesEmptyMessagesEachSecond()
        {
            // The test waits 2.6 s and expects at least two empty messages from each connection:
            // one connected but idle, the other pointed at port 1.
            var idle = new Connection(StandIn.SocketPort);
            var failed = new Connection(1);
            Thread.Sleep(2600);
            idle.Client.Close();
            failed.Client.Close();
            Assert.True(idle.Client.Connected == false && failed.EmptyMessages >= 2 && idle.EmptyMessages >= 2,
                string.Format("idle {0}, failed {1}", idle.EmptyMessages, failed.EmptyMessages));
        }

        [Fact]
        public void Pushes_ReachTheLoggedInClient()
        {
            string stale;
            // Drains messages left over from earlier tests, so that Next returns only the pushes
            // this test triggers.
            while (standIn.Session.Messages.TryTake(out stale))
            {
            }
            standIn.Server.Command("consult 新单推送 4");
            ResponseResult consult = standIn.Session.Next();
            Assert.Equal(new object[] { 2000, "CONSULT_CREATE" }, new object[] { consult.resultCode, consult.data.notificationType });
            Assert.Contains("新单推送", consult.data.content);
            standIn.Server.Command("supply 新单推送 4");
            Assert.Equal("SUPPLY_CREATE", standIn.Session.Next().data.notificationType);
            // The number sent with logout becomes the resultCode of the LOGOUT push.
            standIn.Server.Command("logout 500");
            ResponseResult logout = standIn.Session.Next();
            Assert.Equal(new object[] { 500, "LOGOUT" }, new object[] { logout.resultCode, logout.data.notificationType });
        }

        [Fact]
        public void SecondLogin_EndsTheFirst()
        {
            // a server of its own, so that the shared session stays logged in
            var server = new Server(19100, 19101, "other", "pw", "4.0.0.0", 0, "");
            server.Start();
            try
            {
                var first = new Connection(19100);
                Assert.Equal(2000, first.Login("other", "pw").resultCode);
                var second = new Connection(19100);
                Assert.Equal(2000, second.Login("other", "pw").resultCode);
                // Once the second connection logs in, the first receives LOGOUT with a code other
                // than 500, the one the logout command sends.
                ResponseResult logout = first.Next();
                Assert.Equal("LOGOUT", logout.data.notificationType);
                Assert.NotEqual(500, logout.resultCode);
                first.Client.Close();
                second.Client.Close();
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void VersionCheck_ComparesTheSettingsFileWithTheServer()
        {
            // The local version is read from the client's settings file. The server reports
            // StandIn.LatestVersion with upgradeType 0, and an unreachable URL yields null instead
            // of an exception.
            VersionModel local = Common.GetCurrentClientVersion();
            VersionModel latest = HttpRequestUtils.Instance.CheckUpdate(ConfigurationManager.AppSettings["CheckUpdateUrl"]);
            Assert.Equal("4.0.0.0", local.v);
            Assert.Equal(new object[] { StandIn.LatestVersion, 0 }, new object[] { latest.v, latest.upgradeType });
            Assert.Null(HttpRequestUtils.Instance.CheckUpdate("http://127.0.0.1:1/api/app/checkUpdate"));
        }
    }
}
