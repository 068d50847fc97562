namespace Forum.Data.Tests
{
    using Xunit;

    public class SchemaTests
    {
        /// <summary>
        /// Sorted names, skipping SQLite's own tables such as sqlite_sequence, which AUTOINCREMENT
        /// columns create.
        /// </summary>
        private const string Tables = "SELECT group_concat(name, ',') FROM (SELECT name FROM sqlite_master WHERE name NOT LIKE 'sqlite%' ORDER BY name)";

        [Fact]
        public void UpdateSchemaCreatesAMissingDatabaseWithEveryTable()
        {
            string connection = Database.Create();

            Assert.Equal("ForumPost,ForumThread,Spyder,Spyder2", Database.Query(connection, Tables));
        }

        [Fact]
        public void UpdateSchemaAddsJustTheMissingTableAndColumn()
        {
            string connection = Database.Create();
            // A row is kept so that the update can be seen to add the column in place rather than
            // recreate the table.
            Database.Query(connection, "DROP TABLE Spyder2; ALTER TABLE Spyder DROP COLUMN Title; INSERT INTO Spyder (CreatedBy) VALUES ('kept')");

            Database.Create(connection);

            Assert.Equal("ForumPost,ForumThread,Spyder,Spyder2", Database.Query(connection, Tables));
            Assert.Equal("kept", Database.Query(connection, "SELECT CreatedBy FROM Spyder WHERE Title IS NULL"));
        }

        [Fact]
        public void UpdateSchemaOnAMatchingDatabaseExecutesNothing()
        {
            string connection = Database.Create();
            // schema_version rises with every schema change, so an equal value means no DDL ran.
            object version = Database.Query(connection, "PRAGMA schema_version");

            Database.Create(connection);

            Assert.Equal(version, Database.Query(connection, "PRAGMA schema_version"));
        }
    }
}
