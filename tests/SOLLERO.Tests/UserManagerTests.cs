using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using SOLLERO;
using Xunit;

namespace SOLLERO.Tests
{
    public class UserManagerTests
    {
        [Fact]
        public void StdRolesAndUsers_LoginChecksHash()
        {
            var roles = new PSACRoleManager();
            roles.CreateStdRoles();
            Assert.Equal(3, roles.Count);
            var users = new PSACUserManager();
            users.CreateStdUsers(roles);
            Assert.Equal(3, users.Count);
            var name = users.GetNames().First();
            var hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("111"));
            var user = users.Login(name, hash);
            Assert.False(user.IsWritable);
            Assert.Throws<SecurityException>(() => users.Login(name, new byte[16]));
        }

        [Fact]
        public void RoleIDChange_MovesTheRoleToItsNewKey()
        {
            var roles = new PSACRoleManager();
            roles.CreateStdRoles();
            var role = new PSACRole(4, "Кассир");
            roles.Add(role);
            role.ID = 5;
            Assert.Same(role, roles[5]);
            Assert.False(roles.Contains(4));
            Assert.True(roles.Remove(5));
        }
    }
}
