/*
 * Directory-backed user for sign-in and group checks, all run over LDAP at the configured
 * LdapPath. Each check first finds the person by e-mail address to get the distinguished name. It
 * then either binds with that name for the password check, or searches groupOfNames entries for
 * membership. Nothing is cached, so every call runs fresh directory searches.
 */
using System.Collections.Generic;
using System.Configuration;
using System.DirectoryServices;

namespace Jalredex.TicketingSystem.API.Models
{
    /// <summary>
    /// A person of the directory, signing in with the e-mail address.
    /// </summary>
    public class User
    {
        /// <summary>
        /// Read once, when the type is first used, and shared by all instances.
        /// </summary>
        private static readonly string _ldapPath = ConfigurationManager.AppSettings["LdapPath"];
        /// <summary>
        /// Set only by the two-argument constructor. Users from the parameterless one or from
        /// GetAllUsers have no password, so ValidateCredentials returns false for them.
        /// </summary>
        private readonly string _password;

        public User()
        {
        }

        /// <summary>
        /// The sign-in name is stored as Email because lookups search the mail attribute; UserName
        /// stays null.
        /// </summary>
        public User(string userName, string password)
        {
            Email = userName;
            _password = password;
        }

        public string UserName { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// True when a bind with the person's entry and the password succeeds.
        /// </summary>
        public bool ValidateCredentials()
        {
            var distinguishedName = FindDistinguishedName();
            // An empty password is refused before binding, because an LDAP simple bind with a name
            // and no password can succeed as an unauthenticated bind.
            if (distinguishedName == null || string.IsNullOrEmpty(_password))
            {
                return false;
            }
            try
            {
                using (var entry = new DirectoryEntry(_ldapPath, distinguishedName, _password))
                {
                    // DirectoryEntry binds lazily; RefreshCache forces the bind, so wrong
                    // credentials throw here.
                    entry.RefreshCache();
                    return true;
                }
            }
            catch (System.Exception)
            {
                // Any failure counts as a rejected sign-in, including an unreachable server.
                return false;
            }
        }

        /// <summary>
        /// True when the person is a member of the ticketing users' group.
        /// </summary>
        public bool QueryGroup()
        {
            return IsMemberOf(ConfigurationManager.AppSettings["TicketingUsersGroup"]);
        }

        /// <summary>
        /// True when the person is a member of the admin group.
        /// </summary>
        public bool IsInAdminGroup()
        {
            return IsMemberOf(ConfigurationManager.AppSettings["AdminGroup"]);
        }

        /// <summary>
        /// The members of the ticketing users' group.
        /// </summary>
        public List<User> GetAllUsers()
        {
            var users = new List<User>();
            // A missing group yields an empty list.
            var group = FindOne("(&(objectClass=groupOfNames)(cn=" + ConfigurationManager.AppSettings["TicketingUsersGroup"] + "))", "member");
            if (group == null)
            {
                return users;
            }
            foreach (string member in group.Properties["member"])
            {
                // One search per member, matching its distinguished name on entryDN; members that
                // are not inetOrgPerson entries are left out.
                var person = FindOne("(&(objectClass=inetOrgPerson)(entryDN=" + member + "))", "uid", "mail");
                if (person != null)
                {
                    users.Add(new User { UserName = Value(person, "uid"), Email = Value(person, "mail") });
                }
            }
            return users;
        }

        private bool IsMemberOf(string groupName)
        {
            var distinguishedName = FindDistinguishedName();
            // Membership means a groupOfNames with that cn lists the person's distinguished name
            // as a member. A person not found is never a member.
            return distinguishedName != null
                && FindOne("(&(objectClass=groupOfNames)(cn=" + groupName + ")(member=" + distinguishedName + "))", "cn") != null;
        }

        private string FindDistinguishedName()
        {
            if (string.IsNullOrEmpty(Email))
            {
                return null;
            }
            var person = FindOne("(&(objectClass=inetOrgPerson)(mail=" + Email + "))", "uid");
            return person == null ? null : person.Path.Substring(person.Path.LastIndexOf('/') + 1);
        }

        /// <summary>
        /// Searches the subtree below the configured root, loading only the listed properties, and
        /// returns the first match or null.
        /// </summary>
        private static SearchResult FindOne(string filter, params string[] properties)
        {
            using (var root = new DirectoryEntry(_ldapPath))
            using (var searcher = new DirectorySearcher(root, filter, properties))
            {
                return searcher.FindOne();
            }
        }

        private static string Value(SearchResult result, string property)
        {
            // Returns the attribute's first value as text, or null when the entry lacks the
            // attribute.
            return result.Properties[property].Count > 0 ? result.Properties[property][0].ToString() : null;
        }
    }
}
