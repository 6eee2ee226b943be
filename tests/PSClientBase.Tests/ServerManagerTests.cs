/*
 * Tests the client's list of remote servers and its poller of diagnostic servers, both of which
 * keep their data in XML files in the current directory. The constructor moves that directory to
 * the test binaries' folder and loads the client config once per process. The first test deletes
 * PSRemoteServers.xml, so the manager starts from the configured server alone. The second writes
 * PSDiagnosticServers.xml with one local server and serves its polls from an HttpListener on port
 * 19996. A gate on that listener's thread lets the test hold replies back while it deletes the
 * server.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using APIResponseParser;
using PSClientBase;
using Xunit;

namespace PSClientBase.Tests
{
    public class ServerManagerTests
    {
        public ServerManagerTests()
        {
            // Relative file names such as PSRemoteServers.xml resolve against this folder.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            if (PSClientConfig.Current == null)
                PSClientConfig.InitConfig();
        }

        [Fact]
        public void RemoteServerPasswordIsStoredEncryptedAndReadBack()
        {
            // File.Delete does not throw when the file is already missing.
            File.Delete("PSRemoteServers.xml");
            var manager = PSClientStatic.ServerManager;
            // The configured server is listed from the start.
            Assert.Equal("127.0.0.1", manager.Servers.Single().IP);

            manager.UpdateServerInfo(new RemoteServer { Name = "Склад", IP = "10.0.0.7", Login = "admin", Password = "секрет" });

            var stored = XDocument.Load("PSRemoteServers.xml").Root.Elements("Server").Single(i => (string)i.Attribute("Host") == "10.0.0.7");
            // The stored attribute must be non-empty and must not hold the plain text, yet reading
            // it back through the manager gives the plain text.
            Assert.NotEqual("", (string)stored.Attribute("Password"));
            Assert.DoesNotContain("секрет", (string)stored.Attribute("Password"));
            var server = PSClientStatic.ServerManager.Servers.Single(i => i.IP == "10.0.0.7");
            Assert.Equal("секрет", server.Password);
            Assert.False(server.IsActive);
        }

        /// <summary>
        /// The diagnostic API of a server on this machine (port 19996, as the server's API host listens) answers the
        /// availability and alarm requests that the manager polls; a server deleted while a poll is out stays deleted.
        /// </summary>
        [Fact]
        public void DiagnosticServersArePolledForAvailabilityAndAlarm()
        {
            File.WriteAllText("PSDiagnosticServers.xml", "<DiagnosticServers><Server Host=\"127.0.0.1\" ID=\"1\" Name=\"Магазин\" Division=\"\" Region=\"\" Address=\"\" /></DiagnosticServers>");
            // Starts set, so replies flow until the test resets it.
            var hold = new ManualResetEventSlim(true);
            using (var api = new HttpListener())
            {
                api.Prefixes.Add("http://127.0.0.1:19996/");
                api.Start();
                var answers = new Thread(() =>
                {
                    while (true)
                    {
                        HttpListenerContext context;
                        // GetContext throws once the listener is disposed at the end of the using
                        // block; that ends the thread.
                        try { context = api.GetContext(); } catch (Exception) { return; }
                        // While the gate is reset, each request waits here with its reply unsent.
                        hold.Wait();
                        var query = context.Request.Url.AbsolutePath.Trim('/');
                        // alarmflag gets a false flag, any other action an empty result. Only
                        // alarmflag and ping get status 200, so e.g. dbsize gets 404.
                        var reply = query == "alarmflag" ? "<result query=\"alarmflag\"><flag>false</flag></result>" : "<result query=\"" + query + "\" />";
                        var bytes = Encoding.UTF8.GetBytes(reply);
                        context.Response.StatusCode = query == "alarmflag" || query == "ping" ? 200 : 404;
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                }) { IsBackground = true };
                answers.Start();

                var manager = new PSDiagnosticSrvManager();
                var answers_got = new System.Collections.Concurrent.ConcurrentQueue<APIResponse>();
                var done = new ManualResetEventSlim();
                // Each poll of the one server brings two responses, availability and alarm, so
                // done is set at counts 2, 4 and so on.
                manager.ReqStatusCompleted += resp =>
                {
                    answers_got.Enqueue(resp);
                    if (answers_got.Count % 2 == 0)
                        done.Set();
                };
                manager.ReloadServers();
                Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
                manager.Stop();
                Assert.All(answers_got, i => Assert.Null(i.Error));

                var server = manager.Servers.Single();
                Assert.Equal("Магазин", server.Name);
                Assert.True(server.IsAPIEnabled);
                Assert.False(server.IsAlarm);
                Assert.Equal("", server.IconState);

                // The synchronous request of the monitoring view; an action the server does not know is an error.
                Assert.Equal((object)false, manager.SendRequest("127.0.0.1", APIActions.alarmflag).Data);
                // dbsize is answered with 404, which must come back as an Error rather than data.
                Assert.NotNull(manager.SendRequest("127.0.0.1", APIActions.dbsize, null, 2).Error);

                // The server is deleted while a poll is out: its late replies don't bring it back.
                hold.Reset();
                done.Reset();
                // Starts a poll whose replies are held at the gate.
                manager.UpdateServersData();
                // Deleted while its two requests are still waiting for an answer.
                manager.DeleteServer("127.0.0.1");
                hold.Set();
                // Waits for both late replies to arrive before checking the list.
                Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
                manager.Stop();
                Assert.Empty(manager.Servers);
            }
        }
    }
}
