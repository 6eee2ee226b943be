using System;
using System.IO;
using System.Linq;
using System.Reflection;
using PSSDB;
using PSStandartScenario;
using Xunit;

namespace ViolationTypeEditor.Tests
{
    public class HandlerTests
    {
        /// <summary>
        /// The editor's handler list from PSStandartScenario.dll: every scenario DBCreator registers is found by
        /// the module file and type name it stores, with its default code; a type that is no scenario is refused.
        /// </summary>
        [Fact]
        public void HandlersOfTheScenarioModuleMatchTheRegisteredTypes()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var handlers = ScnProcessorInfo.GetFromAssembly("PSStandartScenario.dll");
            var registered = typeof(PSSCNX5ShelfAlarm).Assembly.GetTypes().Where(t => t.GetCustomAttribute<PSDBAutoCreateAttribute>() != null).ToArray();
            Assert.NotEmpty(registered);
            foreach (var t in registered)
            {
                var info = handlers.Single(i => i.Equals("psstandartscenario.dll", t.ToString()));
                Assert.Equal(((IPSScenarioPresentation)Activator.CreateInstance(t)).DefaultCode, info.DefaultID);
            }
            Assert.Equal(handlers.Select(i => i.ToString()).OrderBy(i => i), handlers.Select(i => i.ToString()));
            Assert.Throws<ArgumentOutOfRangeException>(() => new ScnProcessorInfo("PSStandartScenario.dll", typeof(object)));
        }
    }
}
