namespace Forum.Data.Tests
{
    using Microsoft.Data.Sqlite;

    internal static class Database
    {
        // Runs UpdateSchema, by default on a new temporary database file.
        internal static string Create(string connection = null)
        {
            // Mode=ReadWrite stops SQLite from creating the file on open, so the file exists only
            // if UpdateSchema creates it.
            connection = connection ?? "Data Source=" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db") + ";Mode=ReadWrite";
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
