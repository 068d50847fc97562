/*
 * Holds a forum thread as an id, an application name and a title, each kept in a private field
 * behind a get/set property.
 */
namespace Forum.Data.Model
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Telerik.OpenAccess;

#pragma warning disable 1591


    public class ForumThread
    {
        public ForumThread()
        {
        }
        
        /// <summary>
        /// Sets only the application name and id; Title stays null until assigned.
        /// </summary>
        public ForumThread(string applicationName, System.Guid id)
        {
            this.appName = applicationName;
            this.id = id;
        }
        
        /// <summary>
        /// Gets or sets an instance of System.Guid.
        /// </summary> 
        [ReadOnly(true)]
        [DataMember]
        public System.Guid Id
        {
            // ReadOnly(true) only informs designers and property grids; code can still set Id
            // through this setter.
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }
        
        /// <summary>
        /// Gets or sets an instance of System.String.
        /// </summary> 
        public string ApplicationName
        {
            get
            {
                return this.appName;
            }
            set
            {
                this.appName = value;
            }
        }
        
        /// <summary>
        /// Gets or sets an instance of System.String.
        /// </summary> 
        [DataMember]
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }
        
        /// <summary>
        /// With the parameterless constructor these fields start as Guid.Empty and null.
        /// </summary>
        private System.Guid id;
        private string appName;
        private string title;

    }
}
#pragma warning restore 1591
