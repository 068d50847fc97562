// Stand-in for the ORM library's schema handler, which no registry serves: scripts and runs the
// SQLite tables of the mapped concrete types.
namespace Telerik.OpenAccess.Data.Common
{
    using System.Text;
    using Microsoft.Data.Sqlite;
    using Telerik.OpenAccess.Metadata;
    using Telerik.OpenAccess.Metadata.Fluent;

    public interface ISchemaHandler
    {
        string CreateUpdateDDLScript(object parameters);

        void CreateDatabase();

        string CreateDDLScript();

        void ExecuteDDLScript(string script);
    }

    internal class SchemaHandler : ISchemaHandler
    {
        private readonly string connectionString;
        private readonly IEnumerable<MappingConfiguration> tables;

        internal SchemaHandler(string connectionString, IEnumerable<MappingConfiguration> tables)
        {
            this.connectionString = connectionString;
            this.tables = tables;
        }

        // Scripts only the tables and columns that the database lacks; opening a missing database fails.
        public string CreateUpdateDDLScript(object parameters)
        {
            // The parameters argument is ignored in this stub; the library's schema handler uses
            // it to shape the update script.
            StringBuilder script = new StringBuilder();
            using (SqliteConnection connection = OpenAccessContext.Open(this.connectionString))
            {
                foreach (MappingConfiguration table in this.tables)
                {
                    SqliteCommand command = connection.CreateCommand();
                    command.CommandText = "SELECT group_concat(name, '|') FROM pragma_table_info(@table)";
                    command.Parameters.AddWithValue("@table", table.Table);
                    string[] columns = (command.ExecuteScalar() as string)?.Split('|');
                    if (columns == null)
                    {
                        script.Append(CreateTable(table));
                    }
                    else
                    {
                        foreach (PropertyConfiguration property in table.Properties.Where(p => !columns.Contains(p.ColumnName)))
                        {
                            script.AppendLine($"ALTER TABLE [{table.Table}] ADD {Column(property)};");
                        }
                    }
                }
            }

            return script.ToString();
        }

        public void CreateDatabase()
        {
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder(this.connectionString);
            builder.Mode = SqliteOpenMode.ReadWriteCreate;
            OpenAccessContext.Open(builder.ToString()).Dispose();
        }

        public string CreateDDLScript()
        {
            return string.Concat(this.tables.Select(CreateTable));
        }

        public void ExecuteDDLScript(string script)
        {
            using (SqliteConnection connection = OpenAccessContext.Open(this.connectionString))
            {
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = script;
                command.ExecuteNonQuery();
            }
        }

        private static string CreateTable(MappingConfiguration table)
        {
            return $"CREATE TABLE [{table.Table}] (\n    {string.Join(",\n    ", table.Properties.Select(Column))}\n);\n";
        }

        private static string Column(PropertyConfiguration property)
        {
            if (property.Generator == KeyGenerator.Identity)
            {
                return $"[{property.ColumnName}] INTEGER PRIMARY KEY AUTOINCREMENT";
            }

            string length = property.Length > 0 ? $"({property.Length})" : "";
            return $"[{property.ColumnName}] {property.ColumnType}{length} {(property.Nullable ? "NULL" : "NOT NULL")}{(property.IsKey ? " PRIMARY KEY" : "")}";
        }
    }
}
