using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LORSAVIO;
using SOLLERO;
using Xunit;

namespace LORSAVIO.Tests
{
    public class SerializationTests
    {
        private sealed class Scenario
        {
            [PSBinaryConfigField] public int MaxCount { get; set; }
            [PSBinaryConfigField] public TimeSpan MinTimeout { get; set; }
            [PSBinaryConfigField] public decimal MinSum { get; set; }
            [PSBinaryConfigField] public bool UseList { get; set; }
            [PSBinaryConfigField] public string SoundFile { get; set; }
            public int Unmarked { get; set; }
        }

        [Fact]
        public void UsersDat_RoundTrip_KeepsUsersAndPasswords()
        {
            var roles = new PSACRoleManager();
            roles.CreateStdRoles();
            var users = new PSACUserManager();
            users.CreateStdUsers(roles);
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "users.dat");
            try
            {
                PSBinary.Serialize(file, users);
                var loaded = (PSACUserManager)PSBinary.Deserialize(file);
                Assert.Equal(users.GetNames(), loaded.GetNames());
                foreach (var user in loaded)
                    user.RoleManager = roles;
                var name = users.GetNames()[1];
                var hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("222"));
                Assert.Equal(users.Single(i => i.Name == name).ID, loaded.Login(name, hash).ID);
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void BinaryConfig_SaveLoad_KeepsMarkedProperties()
        {
            var saved = new Scenario { MaxCount = 7, MinTimeout = TimeSpan.FromSeconds(90), MinSum = 12.5m, UseList = true, SoundFile = "alarm.wav", Unmarked = 3 };
            var loaded = new Scenario();
            PSBinaryConfig.Load(PSBinaryConfig.Save(saved), loaded);
            Assert.Equal(7, loaded.MaxCount);
            Assert.Equal(TimeSpan.FromSeconds(90), loaded.MinTimeout);
            Assert.Equal(12.5m, loaded.MinSum);
            Assert.True(loaded.UseList);
            Assert.Equal("alarm.wav", loaded.SoundFile);
            Assert.Equal(0, loaded.Unmarked);
        }

        [Fact]
        public void Range_RejectsFromAboveTill()
        {
            Assert.Throws<InvalidOperationException>(() => new PSRange<int>(5, 3));
            var range = new PSRange<int>(1, 3);
            Assert.Throws<InvalidOperationException>(() => range.From = 4);
        }
    }
}
