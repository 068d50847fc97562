/*
 * Sets up a Telerik OpenAccess context for SQL Server that exposes forum posts and threads as
 * queryable sets and implements the unit-of-work interface. The connection name, backend settings
 * and mapping metadata are created once in static fields and shared by every instance whose
 * constructor doesn't take its own. UpdateSchema brings the database in line with the mapping, and
 * the explicit interface members forward straight to the context's own methods.
 */
namespace Forum.Data
{
    using System.Linq;

    using Telerik.OpenAccess;
    using Telerik.OpenAccess.Metadata;
    using Telerik.OpenAccess.Data.Common;
    using Telerik.OpenAccess.Metadata.Fluent;
    
    public class ForumFluentModel : OpenAccessContext, IForumFluentModelUnitOfWork
    {
		private static string connectionStringName = @"ForumDbConnection";

        private static BackendConfiguration backend = GetBackendConfiguration();

        private static MetadataSource metadataSource = new ForumFluentModelMetadataSource();

#region Constructors

        public ForumFluentModel()
            : base(connectionStringName, backend, metadataSource)
        {
        }

        public ForumFluentModel(string connection)
            : base(connection, backend, metadataSource)
        {
        }

        public ForumFluentModel(BackendConfiguration backendConfiguration)
            : base(connectionStringName, backendConfiguration, metadataSource)
        {
        }

        /// <summary>
        /// The metadataSource parameter hides the static field of the same name, so the caller's
        /// metadata is used here while the shared backend is kept.
        /// </summary>
        public ForumFluentModel(string connection, MetadataSource metadataSource)
            : base(connection, backend, metadataSource)
        {
        }

        public ForumFluentModel(string connection, BackendConfiguration backendConfiguration, MetadataSource metadataSource)
            : base(connection, backendConfiguration, metadataSource)
        {
        }


        /// <summary>
        /// Builds a new configuration on each call, so a caller can change the result and pass it
        /// to a constructor without touching the shared static instance.
        /// </summary>
        public static BackendConfiguration GetBackendConfiguration()
        {
            BackendConfiguration backend = new BackendConfiguration();
            backend.Backend = "MsSql";
            backend.ProviderName = "System.Data.SqlClient";
			backend.SecondLevelCache.Enabled = false;
			
            return backend;
        }

#endregion
        
        public void UpdateSchema()
        {
            ISchemaHandler handler = this.GetSchemaHandler();
            string script = null;
            
            // First asks for a script that alters the existing schema; if that throws, the
            // database is treated as absent, created, and given a full creation script instead.
            try
            {  
                    script = handler.CreateUpdateDDLScript(null);
            }
            catch
            {
                bool throwException = false;
                try
                {
                    handler.CreateDatabase();
                    
                    script = handler.CreateDDLScript();    
                }
                catch
                {
                    throwException = true;
                }

                if (throwException)
                {
                    // Rethrows the exception from the update-script attempt, not the one from the
                    // creation attempt.
                    throw;
                }
            }

            // When the generator returns no text, the database is left untouched.
            if (!string.IsNullOrEmpty(script))
            {
               handler.ExecuteDDLScript(script);
            }
        }
   
        public IQueryable<Forum.Data.Model.ForumPost> ForumPosts
        {
            get
            {
                return this.GetAll<Forum.Data.Model.ForumPost>();
            }
        }
   
        public IQueryable<Forum.Data.Model.ForumThread> ForumThreads
        {
            get
            {
                return this.GetAll<Forum.Data.Model.ForumThread>();
            }
        }

#region IUnitOfWork implementation

        void IUnitOfWork.Delete(object item)
        {
            this.Delete(item);
        }
		
        void IUnitOfWork.SaveChanges()
        {
            this.SaveChanges();
        }
		
        void IUnitOfWork.ClearChanges()
        {
            this.ClearChanges();
        }

        void IUnitOfWork.Add(object item)
        {
            this.Add(item);
        }

        IQueryable<T> IUnitOfWork.GetAll<T>()
        {
            return this.GetAll<T>();
        }

        T IUnitOfWork.GetObjectByKey<T>(ObjectKey key)
        {
            return this.GetObjectByKey<T>(key);
        }
#endregion
    }
}
