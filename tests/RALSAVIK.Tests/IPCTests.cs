/*
 * Runs the test assembly itself as a child process and checks calls made through IPCClient. The
 * child's Main serves requests, and the private static methods are the delegates the parent sends.
 * Each test starts a child, calls it, then closes the client and waits up to ten seconds for the
 * child to exit, killing it otherwise. The tests cover a normal result and an exception that comes
 * back as its own type with its data. They also cover an unserializable exception that arrives as
 * a plain Exception carrying its message, and Close cutting short a call still running.
 */
using System;
using System.Threading;
using RALSAVIK;
using Xunit;

namespace RALSAVIK.Tests
{
    public class IPCTests
    {
        /// <summary>
        /// The child side: serves the parent's requests over its standard input and output.
        /// </summary>
        private static void Main()
        {
            new IPCServer().Run();
        }

        /// <summary>
        /// Appends the running process's id, so the caller can tell the call ran in the child and
        /// not in the test process.
        /// </summary>
        private static string Echo(string text) { return text + " @" + System.Diagnostics.Process.GetCurrentProcess().Id; }
        /// <summary>
        /// Puts the argument into ActualValue, which the first test reads back to show the
        /// exception's data crossed over intact.
        /// </summary>
        private static int Fail(int code) { throw new ArgumentOutOfRangeException("code", code, "bad code"); }
        private static int FailUnserializable() { throw new UnserializableError(); }
        private static string Slow(string text) { Thread.Sleep(5000); return text; }

        /// <summary>An exception type without [Serializable]: it can't cross the pipe as it is.</summary>
        private sealed class UnserializableError : Exception
        {
            public UnserializableError() : base("not serializable") { }
        }

        private static IPCClient StartChild()
        {
            var exe = new Uri(typeof(IPCTests).Assembly.CodeBase).LocalPath;
            // Under Mono the assembly is run through the mono executable, with its path quoted so
            // a path containing spaces stays one argument.
            return Type.GetType("Mono.Runtime") != null ? new IPCClient("mono", "\"" + exe + "\"") : new IPCClient(exe);
        }

        private static void StopChild(IPCClient client)
        {
            client.Close();
            // Close alone is not relied on to end the child; after ten seconds it is killed so no
            // process outlives the test.
            if (!client.Process.WaitForExit(10000))
                client.Process.Kill();
        }

        [Fact]
        public void Client_InvokesInChildProcess_AndGetsResponse()
        {
            var exe = new Uri(typeof(IPCTests).Assembly.CodeBase).LocalPath;
            var client = Type.GetType("Mono.Runtime") != null ? new IPCClient("mono", "\"" + exe + "\"") : new IPCClient(exe);
            try
            {
                var result = (string)client.Invoke(new Func<string, string>(Echo), "ping");
                Assert.Equal("ping @" + client.Process.Id, result);
                var error = Assert.Throws<ArgumentOutOfRangeException>(() => client.Invoke(new Func<int, int>(Fail), 7));
                Assert.Equal(7, error.ActualValue);
            }
            finally
            {
                client.Close();
                if (!client.Process.WaitForExit(10000))
                    client.Process.Kill();
            }
        }

        [Fact]
        public void Client_GetsAnUnserializableErrorAsItsMessage()
        {
            var client = StartChild();
            try
            {
                // Assert.Throws needs exactly Exception here, so the unserializable type must not
                // come back as itself.
                var error = Assert.Throws<Exception>(() => client.Invoke(new Func<int>(FailUnserializable)));
                Assert.Contains("not serializable", error.Message);
            }
            finally
            {
                StopChild(client);
            }
        }

        [Fact]
        public void Close_EndsAPendingCallAtOnce()
        {
            var client = StartChild();
            try
            {
                // A first call that returns shows the child is up, so the later Close meets the
                // slow call itself.
                client.Invoke(new Func<string, string>(Echo), "ping");
                Exception error = null;
                var call = new Thread(() =>
                {
                    try { client.Invoke(new Func<string, string>(Slow), "slow"); }
                    catch (Exception e) { error = e; }
                });
                call.IsBackground = true;
                call.Start();
                // Half a second lets the slow call reach the child before Close; Join's three
                // seconds stay well under Slow's five, so the test passes only if Close ends the
                // wait rather than the reply.
                Thread.Sleep(500);
                client.Close();
                Assert.True(call.Join(3000));
                Assert.IsType<ObjectDisposedException>(error);
            }
            finally
            {
                StopChild(client);
            }
        }
    }
}
