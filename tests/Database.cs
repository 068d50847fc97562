namespace Forum.Data.Tests
{
    using Microsoft.Data.Sqlite;

    /// <summary>
    /// Temporary database files for the tests.
    /// </summary>
    internal static class Database
    {
        internal static string NewConnection()
        {
            return "Data Source=" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db") + ";Mode=ReadWrite";
        }

        /// <summary>
        /// A new database made by UpdateSchema.
        /// </summary>
        internal static string Create()
        {
            string connection = NewConnection();
            using (ForumFluentModel context = new ForumFluentModel(connection))
            {
                context.UpdateSchema();
            }

            return connection;
        }

        internal static object Query(string connection, string sql)
        {
            using (SqliteConnection sqlite = new SqliteConnection(connection))
            {
                sqlite.Open();
                SqliteCommand command = sqlite.CreateCommand();
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }
    }
}
