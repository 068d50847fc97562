// Stand-in for the ORM library's context, which no registry serves: keeps the mapped records in a
// SQLite file through Microsoft.Data.Sqlite and tracks the ones it has read or saved.
namespace Telerik.OpenAccess
{
    using System.Configuration;
    using System.Data;
    using System.Reflection;
    using Microsoft.Data.Sqlite;
    using Telerik.OpenAccess.Data.Common;
    using Telerik.OpenAccess.Metadata;
    using Telerik.OpenAccess.Metadata.Fluent;

    public class OpenAccessContext : IDisposable
    {
        private static readonly MethodInfo GetFieldValue = typeof(SqliteDataReader).GetMethod("GetFieldValue");
        private readonly string connectionString;
        private readonly List<MappingConfiguration> tables;
        private readonly List<object> added = new List<object>(), deleted = new List<object>();

        // The column values of each tracked object as last read or saved.
        private readonly Dictionary<object, object[]> original = new Dictionary<object, object[]>(ReferenceEqualityComparer.Instance);

        private readonly Dictionary<(MappingConfiguration, object), object> loaded = new Dictionary<(MappingConfiguration, object), object>();

        // The connection is a name in the program's connectionStrings, else a connection string.
        public OpenAccessContext(string connection, BackendConfiguration backendConfiguration, MetadataSource metadataSource)
        {
            this.connectionString = ConfigurationManager.ConnectionStrings[connection]?.ConnectionString ?? connection;
            this.tables = metadataSource.Model.Where(m => !m.Type.IsAbstract).ToList();
        }

        public ISchemaHandler GetSchemaHandler()
        {
            return new SchemaHandler(this.connectionString, this.tables);
        }

        public object CreateInstance(string fullTypeName)
        {
            return Activator.CreateInstance(this.MappingFor(fullTypeName).Type);
        }

        // The values are read at SaveChanges, so fields set after Add are saved.
        public void Add(object entity)
        {
            this.added.Add(entity);
        }

        public void Delete(object entity)
        {
            if (!this.added.Remove(entity))
            {
                this.deleted.Add(entity);
            }
        }

        public IQueryable<T> GetAll<T>()
        {
            return this.tables.Where(m => typeof(T).IsAssignableFrom(m.Type)).SelectMany(m => this.Read(m, null)).Cast<T>().AsQueryable();
        }

        public IQueryable GetAll(string fullTypeName)
        {
            return this.Read(this.MappingFor(fullTypeName), null).AsQueryable();
        }

        public T GetObjectByKey<T>(ObjectKey key)
        {
            return (T)(this.Find(this.MappingFor(key.TypeName), key.Value) ?? throw new KeyNotFoundException(key.TypeName + " " + key.Value));
        }

        // Inserts, updates the tracked objects whose values changed and deletes, in one transaction.
        public void SaveChanges()
        {
            List<object> changed = this.original.Keys.Where(item => !this.deleted.Contains(item) && !this.Values(item).SequenceEqual(this.original[item])).ToList();
            using (SqliteConnection connection = Open(this.connectionString))
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                foreach (object item in this.added)
                {
                    MappingConfiguration table = this.MappingFor(item.GetType().FullName);
                    List<PropertyConfiguration> columns = table.Properties.Where(p => p.Generator == null).ToList();
                    SqliteCommand command = connection.CreateCommand();
                    command.CommandText = $"INSERT INTO [{table.Table}] ({string.Join(", ", columns.Select(p => $"[{p.ColumnName}]"))}) VALUES ({string.Join(", ", columns.Select(p => Parameter(command, this.Get(item, p))))}); SELECT last_insert_rowid()";
                    object id = command.ExecuteScalar();
                    if (table.Key.Generator != null)
                    {
                        table.Key.Field.SetValue(item, Convert.ChangeType(id, table.Key.Field.FieldType));
                    }
                }

                foreach (object item in changed.Concat(this.deleted))
                {
                    MappingConfiguration table = this.MappingFor(item.GetType().FullName);
                    SqliteCommand command = connection.CreateCommand();
                    command.CommandText = this.deleted.Contains(item) ? $"DELETE FROM [{table.Table}]" : $"UPDATE [{table.Table}] SET {string.Join(", ", table.Properties.Select(p => $"[{p.ColumnName}] = {Parameter(command, this.Get(item, p))}"))}";
                    command.CommandText += " WHERE " + this.Where(command, table, item);
                    if (command.ExecuteNonQuery() == 0)
                    {
                        throw new DBConcurrencyException(table.FullName + " changed by someone else");
                    }
                }

                transaction.Commit();
            }

            foreach (object item in this.added.Concat(changed))
            {
                this.original[item] = this.Values(item);
                this.loaded[this.KeyOf(item)] = item;
            }

            foreach (object item in this.deleted)
            {
                this.original.Remove(item);
                this.loaded.Remove(this.KeyOf(item));
            }

            this.added.Clear();
            this.deleted.Clear();
        }

        // Forgets pending adds and deletes and puts tracked objects back to their last read or saved values.
        public void ClearChanges()
        {
            this.added.Clear();
            this.deleted.Clear();
            foreach (KeyValuePair<object, object[]> entry in this.original.ToList())
            {
                this.Restore(entry.Key, entry.Value);
            }
        }

        /// <summary>
        /// Does nothing in this stub, since each call opens and closes its own connection; the
        /// library's context releases its resources here.
        /// </summary>
        public void Dispose()
        {
        }

        internal static SqliteConnection Open(string connectionString)
        {
            SqliteConnection connection = new SqliteConnection(connectionString);
            connection.Open();
            return connection;
        }

        private static string Parameter(SqliteCommand command, object value)
        {
            string name = "@p" + command.Parameters.Count;
            command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            return name;
        }

        // Matches the row by its key, or by every value last read where concurrency is "All".
        private string Where(SqliteCommand command, MappingConfiguration table, object item)
        {
            object[] values = this.original[item];
            return string.Join(" AND ", table.Properties.Where(p => p.IsKey || table.Concurrency != null).Select(p => $"[{p.ColumnName}] IS {Parameter(command, values[table.Properties.IndexOf(p)])}"));
        }

        private MappingConfiguration MappingFor(string fullTypeName)
        {
            return this.tables.First(m => m.FullName == fullTypeName);
        }

        private MappingConfiguration Target(PropertyConfiguration association)
        {
            return this.MappingFor(association.Field.FieldType.FullName);
        }

        private (MappingConfiguration, object) KeyOf(object item)
        {
            MappingConfiguration table = this.MappingFor(item.GetType().FullName);
            return (table, this.Get(item, table.Key));
        }

        // A column's value: the field's, or the key of the object that an association holds.
        private object Get(object item, PropertyConfiguration property)
        {
            object value = property.Field.GetValue(item);
            return property.Association && value != null ? this.Get(value, this.Target(property).Key) : value;
        }

        private object[] Values(object item)
        {
            return this.MappingFor(item.GetType().FullName).Properties.Select(p => this.Get(item, p)).ToArray();
        }

        private void Restore(object item, object[] values)
        {
            List<PropertyConfiguration> properties = this.MappingFor(item.GetType().FullName).Properties;
            for (int i = 0; i < values.Length; i++)
            {
                PropertyConfiguration property = properties[i];
                property.Field.SetValue(item, property.Association && values[i] != null ? this.Find(this.Target(property), values[i]) : values[i]);
            }

            this.original[item] = values;
        }

        private object Find(MappingConfiguration table, object key)
        {
            return this.loaded.TryGetValue((table, key), out object item) ? item : this.Read(table, key).FirstOrDefault();
        }

        // Reads the table's rows, or the one with the key; a row already read gives the same object.
        private List<object> Read(MappingConfiguration table, object key)
        {
            List<object[]> rows = new List<object[]>();
            using (SqliteConnection connection = Open(this.connectionString))
            {
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = $"SELECT {string.Join(", ", table.Properties.Select(p => $"[{p.ColumnName}]"))} FROM [{table.Table}]";
                if (key != null)
                {
                    command.CommandText += $" WHERE [{table.Key.ColumnName}] = {Parameter(command, key)}";
                }

                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(table.Properties.Select((p, i) => reader.IsDBNull(i) ? null : GetFieldValue.MakeGenericMethod(this.StoredType(p)).Invoke(reader, new object[] { i })).ToArray());
                    }
                }
            }

            List<object> items = new List<object>();
            foreach (object[] values in rows)
            {
                object rowKey = values[table.Properties.IndexOf(table.Key)];
                if (!this.loaded.TryGetValue((table, rowKey), out object item))
                {
                    item = this.loaded[(table, rowKey)] = Activator.CreateInstance(table.Type, true);
                    this.Restore(item, values);
                }

                items.Add(item);
            }

            return items;
        }

        private Type StoredType(PropertyConfiguration property)
        {
            Type type = property.Association ? this.Target(property).Key.Field.FieldType : property.Field.FieldType;
            return Nullable.GetUnderlyingType(type) ?? type;
        }
    }
}
