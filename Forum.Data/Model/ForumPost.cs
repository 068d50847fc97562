namespace Forum.Data.Model
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Telerik.OpenAccess;

#pragma warning disable 1591


    /// <summary>
    /// A board post identified by a Guid and tagged with the application it belongs to.
    /// </summary>
    public class ForumPost
    {
        public ForumPost()
        {
        }
        
        /// <summary>
        /// Both the key and the application name are supplied by the caller; no value is generated
        /// here.
        /// </summary>
        public ForumPost(string applicationName, System.Guid id)
        {
            this.appName = applicationName;
            this.id = id;
        }
        
        /// <summary>
        /// Gets or sets an instance of System.Guid.
        /// </summary> 
        [DataMember]
        [System.ComponentModel.ReadOnly(true)]
        public System.Guid Id
        {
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
        /// Gets or sets an instance of System.DateTime.
        /// </summary> 
        [DataMember]
        public System.DateTime DateCreated
        {
            get
            {
                return this.dateCreated;
            }
            set
            {
                this.dateCreated = value;
            }
        }
        
        /// <summary>
        /// Gets or sets an instance of Forum.Data.Model.ForumThread.
        /// </summary> 
        public ForumThread Thread
        {
            get
            {
                return this.thread;
            }
            set
            {
                this.thread = value;
            }
        }
        
        /// <summary>
        /// Gets or sets an instance of System.Boolean.
        /// </summary> 
        [DataMember]
        public bool IsPublished
        {
            get
            {
                return this.isPublished;
            }
            set
            {
                this.isPublished = value;
            }
        }
        
        private System.Guid id;
        private string appName;
        private System.DateTime dateCreated;
        private ForumThread thread;
        private bool isPublished;

    }
}
#pragma warning restore 1591
