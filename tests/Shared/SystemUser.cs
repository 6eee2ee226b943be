// Shared by the tests that write violations (compiled into each of them).
using PSSDB;

namespace Shared.Tests
{
    internal static class SystemUser
    {
        /// <summary>
        /// A violation belongs to a user: adds the administrators' role and the system user, as the server's start
        /// does.
        /// </summary>
        public static void Add(SELRABEXDatabase db)
        {
            var role = db.Roles.CreateEntityRecord();
            role.Code = 1;
            role.Name = "Администратор";
            role.Insert();
            var system = db.Users.CreateEntityRecord();
            system.ID = PSDBUser.SYSTEM_UUID;
            system.Login = system.Name = "Система";
            system.Role.TypedKey = 1;
            system.Insert();
        }
    }
}
