// Stand-in for the print server's users and logins (see Server.cs).
using System.Collections.Generic;

namespace KCPSERVERLib
{
    public struct _UserGroupCount
    {
        public uint ulAdminGroup;
        public uint ulOperatorGroup;
        public uint ulGuestGroup;
    }

    public struct _UsrItem
    {
        public string bsUserName;
        public string bsPasswd;
    }

    public class LoginClass
    {
        private class User
        {
            public string Name;
            public string Password;
            public uint Group; // 0 administrators, 1 operators, 2 guests
        }

        private static readonly List<User> users = new List<User>();
        private static uint lastSession;

        private static User Find(string name)
        {
            return users.Find(delegate(User u) { return u.Name == name; });
        }

        public uint AddUser(string name, string password, uint group)
        {
            lock (Server.Lock)
            {
                Server.Check();
                if (string.IsNullOrEmpty(name) || group > 2)
                    return Server.E_BAD_VALUE;
                if (Find(name) != null)
                    return Server.E_EXISTS;
                users.Add(new User { Name = name, Password = password ?? "", Group = group });
                Server.LogSystem("User " + name + " added");
                return Server.OK;
            }
        }

        public uint ModifyUser(string name, string newName, string newPassword, uint newGroup)
        {
            lock (Server.Lock)
            {
                Server.Check();
                User user = Find(name);
                if (user == null)
                    return Server.E_NOT_FOUND;
                if (string.IsNullOrEmpty(newName) || newGroup > 2)
                    return Server.E_BAD_VALUE;
                if (newName != name && Find(newName) != null)
                    return Server.E_EXISTS;
                user.Name = newName;
                user.Password = newPassword ?? "";
                user.Group = newGroup;
                Server.LogSystem("User " + name + " changed");
                return Server.OK;
            }
        }

        public uint DelUser(string name)
        {
            lock (Server.Lock)
            {
                Server.Check();
                User user = Find(name);
                if (user == null)
                    return Server.E_NOT_FOUND;
                users.Remove(user);
                Server.LogSystem("User " + name + " removed");
                return Server.OK;
            }
        }

        public uint LoginUser(string name, string password, out uint id)
        {
            lock (Server.Lock)
            {
                Server.Check();
                id = 0;
                User user = Find(name);
                if (user == null || user.Password != password)
                    return Server.E_REFUSED;
                id = ++lastSession;
                Server.LogSystem("User " + name + " logged in");
                return Server.OK;
            }
        }

        public uint GetUserItemCount(out _UserGroupCount count)
        {
            lock (Server.Lock)
            {
                Server.Check();
                count = new _UserGroupCount();
                foreach (User user in users)
                {
                    if (user.Group == 0)
                        count.ulAdminGroup++;
                    else if (user.Group == 1)
                        count.ulOperatorGroup++;
                    else
                        count.ulGuestGroup++;
                }
                return Server.OK;
            }
        }

        // The i-th user, administrators first, then operators, then guests.
        public uint GetNextUserItem(uint index, out _UsrItem item)
        {
            lock (Server.Lock)
            {
                Server.Check();
                item = new _UsrItem();
                List<User> ordered = new List<User>();
                for (uint group = 0; group <= 2; group++)
                    ordered.AddRange(users.FindAll(delegate(User u) { return u.Group == group; }));
                if (index >= ordered.Count)
                    return Server.E_NOT_FOUND;
                item.bsUserName = ordered[(int)index].Name;
                item.bsPasswd = ordered[(int)index].Password;
                return Server.OK;
            }
        }
    }
}
