// Stand-in for the framework's database session: it hands on to Microsoft.Data.Sqlite, with the
// connection string of the component configuration BrariVan.Core.DataAccess.
using System;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using Microsoft.Data.Sqlite;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// A session on the database; the data access objects run their commands on its connection.
    /// </summary>
    public class DBSession : IDisposable
    {
        private SqliteConnection _connection;

        private DBSession(SqliteConnection connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// The session's connection; open once the session is connected.
        /// </summary>
        public SqliteConnection Connection
        {
            get { return _connection; }
            set { _connection = value; }
        }

        /// <summary>
        /// Creates a session on the configured database; it is not yet connected.
        /// </summary>
        public static DBSession OpenNew(SecurityCredentials credentials)
        {
            ConfigurationSection configuration = RampComponentConfiguration.GetComponentConfiguration("BrariVan.Core.DataAccess");
            return new DBSession(new SqliteConnection(configuration.GetStringParameterValue("connectionString")));
        }

        /// <summary>
        /// Opens the connection and returns the connected session.
        /// </summary>
        public DBSession Connect()
        {
            _connection.Open();
            return this;
        }

        /// <summary>
        /// Closes the connection; closing a closed session does nothing.
        /// </summary>
        public void Close()
        {
            _connection.Close();
        }

        /// <summary>
        /// Closes the connection and lets its resources go.
        /// </summary>
        public void Dispose()
        {
            _connection.Dispose();
        }
    }
}
