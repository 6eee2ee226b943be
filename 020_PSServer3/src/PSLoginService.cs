/*
 * Exposes the server's login and user-administration operations and keeps the in-memory user list,
 * the database user and role tables, and the users.dat file in step. All user and role operations
 * lock on the shared PSServerStatic.UserManager, so they run one at a time. The administrative
 * calls first check the caller's credentials and role. Separate static members track a tri-state
 * key-connection flag under their own lock, and push changes to clients and the activity log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PSServerBase;
using SOLLERO;
using LORSAVIO;
using PSSDB;
using PSServerIntrf;
using PSBase;
using System.ServiceModel;
using TORDENO.DataModel;
using System.Reflection;
using System.Security;

namespace PSServer3
{
    public class PSLoginService : IPSLoginService
    {
        private static object f_klock = new object();
        /// <summary>
        /// Null means the key state has not been set yet. While it is null, the first KConnected or
        /// KDisconnected call always counts as a change.
        /// </summary>
        private static bool? f_kconnected = null;      

        public string[] GetUserNames()
        {
            lock (PSServerStatic.UserManager)
                return PSServerStatic.UserManager.GetNames();
        }

        public PSACUser Login(string user_name, byte[] pwd_hash)
        {
            lock (PSServerStatic.UserManager)
                return PSServerStatic.UserManager.Login(user_name, pwd_hash);
        }

        public byte[] GetRoleManager(string user_name, byte[] pwd_hash)
        {
            lock (PSServerStatic.UserManager)
            {
                // The returned user is not used here. The role manager is serialized only after
                // this call returns.
                PSServerStatic.UserManager.Login(user_name, pwd_hash);
                return PSBinary.Serialize(PSServerStatic.RoleManager);
            }
        }

        public byte[] GetUserManager(string user_name, byte[] pwd_hash)
        {
            lock (PSServerStatic.UserManager)
            {
                LoginAdministrator(user_name, pwd_hash);
                return PSBinary.Serialize(PSServerStatic.UserManager);
            }
        }

        public void SetUser(string user_name, byte[] pwd_hash, byte[] modify_user)
        {   
            lock (PSServerStatic.UserManager)
            {
                LoginAdministrator(user_name, pwd_hash);
                PSACUser mod_usr = (PSACUser)(PSBinary.Deserialize(modify_user));
                // The role manager is attached before MakeWritableCopy, so the copy is made with
                // it in place.
                mod_usr.RoleManager = PSServerStatic.RoleManager;
                mod_usr = mod_usr.MakeWritableCopy();
                // A null hash keeps the stored password of an existing user. A user with no stored
                // entry gets an empty password instead.
                if (null == mod_usr.Hash)
                {
                    if (PSServerStatic.UserManager.Contains(mod_usr.ID))
                        mod_usr.Hash = PSServerStatic.UserManager[mod_usr.ID].Hash;
                    else
                        mod_usr.SetPassword("");
                }                
                mod_usr.MakeReadOnly();

                SELRABEXDatabase db = PSStatic.GetDatabase(false);
                
                // Remove then Add replaces any earlier entry with the same ID. The database row
                // and users.dat are then rewritten from the new state.
                PSServerStatic.UserManager.Remove(mod_usr.ID);
                PSServerStatic.UserManager.Add(mod_usr);
                CreateDBUser(db, mod_usr).InsertOrUpdate();

                PSBinary.Serialize("users.dat", PSServerStatic.UserManager);
            }
        }

        public void DeleteUser(string user_name, byte[] pwd_hash, Guid id)
        {
            lock (PSServerStatic.UserManager)
            {
                LoginAdministrator(user_name, pwd_hash);
                // The database row and the file are touched only when the ID was in the list. An
                // unknown ID changes nothing.
                if (PSServerStatic.UserManager.Remove(id))
                {
                    PSStatic.GetDatabase(false).Users.Delete(i => i.ID == id);
                    PSBinary.Serialize("users.dat", PSServerStatic.UserManager);
                }
            }
        }

        /// <summary>
        /// Вход пользователя, чья роль показывает вкладку "Администрирование" клиента, где правятся пользователи.
        /// </summary>
        private static void LoginAdministrator(string user_name, byte[] pwd_hash)
        {
            // Resolves the caller's role and needs the Show right on the administration tab.
            // Otherwise it throws a SecurityException.
            if (!PSServerStatic.RoleManager[PSServerStatic.UserManager.Login(user_name, pwd_hash).RoleID].ShowAdministrationTab.Check(PSACRightTypes.Show))
                throw new SecurityException("Недостаточно прав для администрирования пользователей.");
        }

        public static void UpdateDBRoles()
        {
            // The lock is re-entrant, so this also works when called from UpdateDBUsers, which
            // already holds it.
            lock (PSServerStatic.UserManager)
            {
                SELRABEXDatabase db = PSStatic.GetDatabase(false);
                foreach (PSDBRole role in PSServerStatic.RoleManager.Select(i => CreateDBRole(db, i)))
                    role.InsertOrUpdate();
            }
        }

        private static PSDBRole CreateDBRole(SELRABEXDatabase db, PSACRole role)
        {
            PSDBRole res = db.Roles.CreateEntityRecord();
            res.Code = role.ID;
            res.Name = role.Name;
            return res;
        }

        public static void UpdateDBUsers()
        {
            lock (PSServerStatic.UserManager)
            {
                // Roles are written before users.
                UpdateDBRoles();
                SELRABEXDatabase db = PSStatic.GetDatabase(false);
                foreach (PSDBUser db_user in PSServerStatic.UserManager.Select(i => CreateDBUser(db, i)))
                    db_user.InsertOrUpdate();

                // ToArray gathers the stale rows before any Delete runs. The system user is
                // excluded here and rewritten below.
                foreach (PSDBUser db_user in db.Users.Select().Where(i => i.ID != PSDBUser.SYSTEM_UUID && !PSServerStatic.UserManager.Contains(i.ID)).ToArray())
                    db_user.Delete();

                UpdateSystemUser(db);
            }
        }

        public static void UpdateSystemUser(SELRABEXDatabase db)
        {
            PSDBUser db_userSS = db.Users.CreateEntityRecord();
            db_userSS.ID = PSDBUser.SYSTEM_UUID;
            db_userSS.Login = "Система";
            db_userSS.Name = db_userSS.Login;
            // The role key is fixed at 1 whatever roles the role manager holds.
            db_userSS.Role.TypedKey = 1;
            db_userSS.InsertOrUpdate();
        }

        private static PSDBUser CreateDBUser(SELRABEXDatabase db, PSACUser user)
        {
            PSDBUser res = db.Users.CreateEntityRecord();
            res.ID = user.ID;
            res.Role.TypedKey = user.RoleID;
            res.Login = user.Name;
            res.Name = user.FullName;
            // An empty full name falls back to the login. A user "ivan" with no full name is
            // stored with Name "ivan".
            if (string.IsNullOrEmpty(res.Name))
                res.Name = res.Login;
            res.AutoLogin = user.AutoLogin;
            return res;
        }

        public string CreateClientDataProvider(string server_host)
        {
            return PSStatic.DataProvider.CreateClientProvider(server_host).SaveConfig().ToString();
        }

        public static void KInit(bool value)
        {
            // Sets the flag without notifying clients or logging. A following KConnected or
            // KDisconnected call only reacts if it differs from this value.
            lock (f_klock)
            {
                f_kconnected = value;
            }
        }
        public static void KConnected()
        {
            lock (f_klock)
            {
                // Fires only on a change. For example, false or null to true notifies clients and
                // logs once, while a repeated true does nothing.
                if (f_kconnected != true)
                {
                    f_kconnected = true;
                    PSServer3Host.SendKeyConnected(true);
                    KLog(PSDBActivityActionType.Ключ_защиты_вставлен);
                }
            }            
        }
        public static void KDisconnected()
        {
            lock (f_klock)
            {
                // Mirrors KConnected: only a change from true or null to false notifies clients
                // and logs.
                if (f_kconnected != false)
                {
                    f_kconnected = false;
                    PSServer3Host.SendKeyConnected(false);
                    KLog(PSDBActivityActionType.Ключ_защиты_извлечен);
                }
            }   
        }

        private static void KLog(PSDBActivityActionType type)
        {
            // Any failure while writing the log entry is ignored. By this point the flag has
            // already changed and clients have been notified.
            try
            {
                PSDBActivityLog log = PSStatic.GetDatabase(false).ActivityLog.CreateEntityRecord();
                log.Action = type;
                log.Source = "Сервер";
                log.User.Key = PSDBUser.SYSTEM_UUID;
                log.Insert();
            }
            catch { }
        }

        public PSDBInfo.Storage GetCurrentDbInfo()
        {
            return PSFilterGraph.GetCurrentDbInfo();
        }

        public Version GetServerVersion()
        {
            // Reports the version of the process's entry assembly, not of this class's assembly.
            return Assembly.GetEntryAssembly().GetName().Version;
        }
    }
}
