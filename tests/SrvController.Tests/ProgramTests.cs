using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace SrvController.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void Restart_OfMissingService_ReportsRestartError()
        {
            var main = Assembly.Load("SrvController").GetType("SrvController.Program")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            var output = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(output);
            try
            {
                main.Invoke(null, new object[] { new[] { "restart", "NoSuchService_" + Guid.NewGuid().ToString("N") } });
            }
            finally { Console.SetOut(stdout); }
            Assert.StartsWith("Ошибка перезапуска службы!", output.ToString());
        }
    }
}
