/*
 * Abstract base that gives derived types an integer key plus nullable creation and modification
 * times and user strings. Each property reads and writes its matching field directly, with no
 * checks, so values stay at 0 or null until a caller sets them.
 */
using System;
using Telerik.OpenAccess;
using Telerik.OpenAccess.Metadata;
using Telerik.OpenAccess.Data.Common;
using Telerik.OpenAccess.Metadata.Fluent;
using Telerik.OpenAccess.Metadata.Fluent.Advanced;

namespace Forum.Data.Model {
    public abstract class DataItem {
        /// <summary>
        /// The fields are public, so code can set them without going through the properties; both
        /// paths share the same storage.
        /// </summary>
        public int id;
        /// <summary>
        /// Nullable, so an unset time reads as null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? createdAt;
        public string createdBy;
        public DateTime? modifiedAt;
        public string modifiedBy;

        /// <summary>
        /// Protected, so only subclasses can construct an instance.
        /// </summary>
        protected DataItem() {
        }
    
        public int Id { 
            get {
                return this.id;
            }
            set {
                this.id = value;
            }
        }

        public DateTime? CreatedAt {
            get {
                return this.createdAt;
            }
            set {
                this.createdAt = value;
            }
        }

        public string CreatedBy {
            get {
                return this.createdBy;
            }
            set {
                this.createdBy = value;
            }
        }

        public DateTime? ModifiedAt {
            get {
                return this.modifiedAt;
            }
            set {
                this.modifiedAt = value;
            }
        }

        public string ModifiedBy {
            get {
                return this.modifiedBy;
            }
            set {
                this.modifiedBy = value;
            }
        }
    }
}
