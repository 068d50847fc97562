// Stand-in for the ORM library's metadata and fluent mapping API, which no registry serves: the
// members that this project's mappings call, holding what they declare for OpenAccessContext.
namespace Telerik.OpenAccess.Metadata
{
    using Telerik.OpenAccess.Metadata.Fluent;

    public abstract class MetadataSource
    {
        internal abstract List<MappingConfiguration> Model { get; }
    }

    public class MetadataContainer
    {
        public string Name { get; set; }

        public string DefaultNamespace { get; set; }

        public NameGenerator NameGenerator { get; } = new NameGenerator();
    }

    // Names are taken from the properties as written; no other naming is done here.
    public class NameGenerator
    {
        public bool RemoveCamelCase { get; set; }

        public NamingSourceStrategy SourceStrategy { get; set; }
    }

    public enum NamingSourceStrategy
    {
        Property
    }

    public enum KeyGenerator
    {
        Identity
    }
}

namespace Telerik.OpenAccess.Metadata.Fluent
{
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Reflection.Emit;
    using Telerik.OpenAccess.Metadata.Fluent.Advanced;

    public enum DataAccessKind
    {
        ReadWrite
    }

    public enum OptimisticConcurrencyControlStrategy
    {
        All
    }

    // An abstract class gets no table of its own.
    public enum InheritanceStrategy
    {
        TablePerConcreteType
    }

    public abstract class FluentMetadataSource : MetadataSource
    {
        private List<MappingConfiguration> model;

        internal override List<MappingConfiguration> Model
        {
            get
            {
                lock (this)
                {
                    if (this.model == null)
                    {
                        this.SetContainerSettings(new MetadataContainer());
                        List<MappingConfiguration> mappings = this.PrepareMapping().ToList();
                        mappings.ForEach(m => m.Resolve(mappings));
                        this.model = mappings;
                    }

                    return this.model;
                }
            }
        }

        protected abstract IList<MappingConfiguration> PrepareMapping();

        protected virtual void SetContainerSettings(MetadataContainer container)
        {
        }
    }

    public class MappingConfiguration
    {
        private static readonly ModuleBuilder ArtificialModule = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("ArtificialTypes"), AssemblyBuilderAccess.Run).DefineDynamicModule("ArtificialTypes");
        private static readonly Dictionary<string, Type> ArtificialTypes = new Dictionary<string, Type>();

        internal readonly List<PropertyConfiguration> Properties = new List<PropertyConfiguration>();
        internal readonly string FullName;
        internal Type Type, BaseType;
        internal string Table;
        internal OptimisticConcurrencyControlStrategy? Concurrency;

        public MappingConfiguration(string name, string namespaceName)
        {
            this.FullName = namespaceName + "." + name;
        }

        internal MappingConfiguration(Type type)
        {
            this.Type = type;
            this.FullName = type.FullName;
        }

        public FieldNamingRules FieldNamingRules { get; } = new FieldNamingRules();

        internal PropertyConfiguration Key
        {
            get
            {
                return this.Properties.First(p => p.IsKey);
            }
        }

        public MappingConfiguration HasBaseType(Type baseType)
        {
            this.BaseType = baseType;
            return this;
        }

        public MappingConfiguration MapType()
        {
            return this;
        }

        public MappingConfiguration ToTable(string table)
        {
            this.Table = table;
            return this;
        }

        public MappingConfiguration WithConcurencyControl(OptimisticConcurrencyControlStrategy strategy)
        {
            this.Concurrency = strategy;
            return this;
        }

        public MappingConfiguration Inheritance(InheritanceStrategy strategy)
        {
            return this;
        }

        internal PropertyConfiguration Add(string name, Type type)
        {
            PropertyConfiguration property = new PropertyConfiguration(name, type);
            this.Properties.Add(property);
            return property;
        }

        // Takes the base mapping's properties and concurrency, builds an artificial type once per
        // process with a public field for each member its base lacks, and finds each field.
        internal void Resolve(List<MappingConfiguration> mappings)
        {
            if (this.BaseType != null)
            {
                MappingConfiguration baseMapping = mappings.First(m => m.Type == this.BaseType);
                this.Properties.InsertRange(0, baseMapping.Properties);
                this.Concurrency = baseMapping.Concurrency;
            }

            lock (ArtificialTypes)
            {
                if (this.Type == null && !ArtificialTypes.TryGetValue(this.FullName, out this.Type))
                {
                    TypeBuilder builder = ArtificialModule.DefineType(this.FullName, TypeAttributes.Public, this.BaseType);
                    builder.DefineDefaultConstructor(MethodAttributes.Public);
                    foreach (PropertyConfiguration property in this.Properties.Where(p => FieldExtensions.FindField(this.BaseType, p.FieldName) == null))
                    {
                        builder.DefineField(property.FieldName, property.Type, FieldAttributes.Public);
                    }

                    this.Type = ArtificialTypes[this.FullName] = builder.CreateType();
                }
            }

            this.Properties.ForEach(p => p.Field = FieldExtensions.FindField(this.Type, p.FieldName));
        }
    }

    public class MappingConfiguration<T> : MappingConfiguration
    {
        public MappingConfiguration()
            : base(typeof(T))
        {
        }

        // Only the properties given to HasProperty and HasAssociation are mapped.
        public MappingConfiguration MapType(Func<T, object> mapping)
        {
            return this;
        }

        public PropertyConfiguration HasProperty(Expression<Func<T, object>> property)
        {
            Expression body = property.Body is UnaryExpression convert ? convert.Operand : property.Body;
            return this.Add(((MemberExpression)body).Member.Name, null);
        }

        // A reference to another mapped class, stored as that object's key.
        public PropertyConfiguration HasAssociation(Expression<Func<T, object>> property)
        {
            PropertyConfiguration association = this.HasProperty(property);
            association.Association = true;
            return association;
        }
    }

    public class PropertyConfiguration
    {
        internal readonly Type Type;
        internal string FieldName, ColumnName, ColumnType;
        internal int Length;
        internal bool Nullable, IsKey, Association;
        internal KeyGenerator? Generator;
        internal FieldInfo Field;

        internal PropertyConfiguration(string name, Type type)
        {
            this.FieldName = this.ColumnName = name;
            this.Type = type;
        }

        /// <summary>
        /// The access kind is ignored in this stub, so every property is read and written; the
        /// library can map a property as read-only.
        /// </summary>
        public PropertyConfiguration WithDataAccessKind(DataAccessKind kind)
        {
            return this;
        }

        public PropertyConfiguration IsIdentity()
        {
            this.IsKey = true;
            return this;
        }

        public PropertyConfiguration HasFieldName(string fieldName)
        {
            this.FieldName = fieldName;
            return this;
        }

        public PropertyConfiguration ToColumn(string columnName)
        {
            this.ColumnName = columnName;
            return this;
        }

        public PropertyConfiguration HasColumnType(string columnType)
        {
            this.ColumnType = columnType;
            return this;
        }

        public PropertyConfiguration HasLength(int length)
        {
            this.Length = length;
            return this;
        }

        /// <summary>
        /// Precision and scale are ignored in this stub, unlike the library, which applies them to
        /// the column's type.
        /// </summary>
        public PropertyConfiguration HasPrecision(int precision)
        {
            return this;
        }

        public PropertyConfiguration HasScale(int scale)
        {
            return this;
        }

        public PropertyConfiguration IsNullable()
        {
            this.Nullable = true;
            return this;
        }

        public PropertyConfiguration IsNotNullable()
        {
            this.Nullable = false;
            return this;
        }
    }
}

namespace Telerik.OpenAccess.Metadata.Fluent.Advanced
{
    // Field names are used as given.
    public class FieldNamingRules
    {
        public CaseChangeModes CaseMode { get; set; }
    }

    public enum CaseChangeModes
    {
        DoNotChange
    }
}

namespace Telerik.OpenAccess.Metadata.Fluent.Artificial
{
    public static class ArtificialMappingExtensions
    {
        public static PropertyConfiguration HasArtificialIdentity<T>(this MappingConfiguration mapping, KeyGenerator generator)
        {
            PropertyConfiguration identity = mapping.Add("Id", typeof(T)).IsIdentity();
            identity.Generator = generator;
            return identity;
        }

        public static PropertyConfiguration HasArtificialStringProperty(this MappingConfiguration mapping, string name)
        {
            return mapping.Add(name, typeof(string));
        }
    }
}
