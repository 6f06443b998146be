// Stand-in for the Windows directory client (ADSI behind System.DirectoryServices), with only the members
// that src/ calls, handed on to Mono's Novell.Directory.Ldap. A path is LDAP://host[:port]/baseDN. As with
// Active Directory, a Secure bind names the account by its sAMAccountName: its DN is found under the base,
// then bound with the password. As with ADSI, the bind happens when the directory is first asked (FindAll).
using System.Collections;
using Novell.Directory.Ldap;

namespace System.DirectoryServices
{
    public enum AuthenticationTypes
    {
        Secure = 1
    }

    public enum SearchScope
    {
        Subtree = 2
    }

    public class DirectoryEntry : IDisposable
    {
        private readonly string _server;
        private readonly string _host;
        private readonly int _port = LdapConnection.DEFAULT_PORT;
        private readonly string _dn;
        private readonly string _username;
        private readonly string _password;
        private readonly AuthenticationTypes _authenticationType;

        public DirectoryEntry(string path, string username, string password, AuthenticationTypes authenticationType)
        {
            string rest = path.Substring("LDAP://".Length);
            int slash = rest.IndexOf('/');
            _server = slash < 0 ? rest : rest.Substring(0, slash);
            _dn = slash < 0 ? string.Empty : rest.Substring(slash + 1);
            int colon = _server.LastIndexOf(':');
            _host = colon < 0 ? _server : _server.Substring(0, colon);
            if (colon >= 0) _port = int.Parse(_server.Substring(colon + 1));
            _username = username;
            _password = password;
            _authenticationType = authenticationType;
        }

        /// <summary>
        /// Connects and binds as the account: its DN is looked up by sAMAccountName under this entry.
        /// </summary>
        private LdapConnection Bind()
        {
            LdapConnection connection = new LdapConnection();
            connection.Connect(_host, _port);
            try
            {
                LdapSearchResults account = connection.Search(_dn, LdapConnection.SCOPE_SUB,
                    "(sAMAccountName=" + _username + ")", new string[] { "1.1" }, false);
                if (!account.hasMore())
                    throw new LdapException("Invalid credentials", LdapException.INVALID_CREDENTIALS, null);
                connection.Bind(account.next().DN, _password);
                return connection;
            }
            catch
            {
                Unbind(connection);
                throw;
            }
        }

        /// <summary>
        /// Ends the session with an unbind and leaves closing it to the directory. Novell's Disconnect
        /// would abort the connection's reader thread, which now and then crashes Mono 6.8.
        /// </summary>
        private static void Unbind(LdapConnection connection)
        {
            connection.SendRequest(new LdapUnbindRequest(null), null);
        }

        internal SearchResultCollection FindAll(string filter, SearchScope scope)
        {
            LdapConnection connection = Bind();
            try
            {
                SearchResultCollection results = new SearchResultCollection();
                LdapSearchResults found = connection.Search(_dn, (int)scope, filter, new string[] { "1.1" }, false);
                while (found.hasMore())
                {
                    DirectoryEntry entry = new DirectoryEntry("LDAP://" + _server + "/" + found.next().DN,
                        _username, _password, _authenticationType);
                    results.Add(new SearchResult(entry));
                }
                return results;
            }
            finally
            {
                Unbind(connection);
            }
        }

        /// <summary>
        /// ChangePassword(old, new) is one modify that deletes the old userPassword value and adds the new
        /// one, so the directory refuses it when the old value does not match.
        /// </summary>
        public object Invoke(string methodName, params object[] args)
        {
            if (methodName != "ChangePassword")
                throw new NotSupportedException(methodName);

            LdapConnection connection = Bind();
            try
            {
                connection.Modify(_dn, new LdapModification[] {
                    new LdapModification(LdapModification.DELETE, new LdapAttribute("userPassword", (string)args[0])),
                    new LdapModification(LdapModification.ADD, new LdapAttribute("userPassword", (string)args[1])) });
            }
            finally
            {
                Unbind(connection);
            }
            return null;
        }

        /// <summary>
        /// Invoke writes at once, as ADSI's ChangePassword does, so nothing is left to commit.
        /// </summary>
        public void CommitChanges()
        {
        }

        /// <summary>
        /// Every call opens and ends its own session, so no connection is held.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class DirectorySearcher : IDisposable
    {
        private readonly DirectoryEntry _searchRoot;

        public DirectorySearcher(DirectoryEntry searchRoot)
        {
            _searchRoot = searchRoot;
        }

        public string Filter { get; set; }

        public SearchScope SearchScope { get; set; }

        /// <summary>
        /// Results are never cached here: every FindAll asks the directory.
        /// </summary>
        public bool CacheResults { get; set; }

        public SearchResultCollection FindAll()
        {
            return _searchRoot.FindAll(Filter, SearchScope);
        }

        /// <summary>
        /// A searcher holds no connection, and the search root stays its caller's to dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SearchResultCollection : ReadOnlyCollectionBase, IDisposable
    {
        internal void Add(SearchResult result)
        {
            InnerList.Add(result);
        }

        /// <summary>
        /// The results are read in full before the session ends, so nothing is held.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SearchResult
    {
        private readonly DirectoryEntry _entry;

        internal SearchResult(DirectoryEntry entry)
        {
            _entry = entry;
        }

        public DirectoryEntry GetDirectoryEntry()
        {
            return _entry;
        }
    }
}
