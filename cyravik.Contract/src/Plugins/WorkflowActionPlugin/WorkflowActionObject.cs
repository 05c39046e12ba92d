/*
 * Immutable pairing of an object id and version id with a property list. Its equality depends only
 * on ObjectId and VersionId, so it can serve as a key in hash-based collections.
 */
using cyravik.Contract.Common;
using System.Collections.Generic;

namespace cyravik.Contract.Plugins.WorkflowActionPlugin {
    public class WorkflowActionObject {
        public WorkflowActionObject(int objectId, int versionId, IList<dvObjectProperty> propertyList) {
            this.ObjectId = objectId;
            this.VersionId = versionId;
            this.ObjectProperties = propertyList;
        }

        public int ObjectId {
            get;
            private set;
        }
        public int VersionId {
            get;
            private set;
        }
        public IList<dvObjectProperty> ObjectProperties {
            get;
            private set;
        }
	
        /// <summary>
        /// compare all by ObjectId, VersionId
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj) {
            // A null or differently typed argument fails the is test and yields false;
            // ObjectProperties are never compared.
            if (obj is WorkflowActionObject) {
                WorkflowActionObject compareObject = (WorkflowActionObject) obj;
                return compareObject.ObjectId == this.ObjectId && compareObject.VersionId == this.VersionId; 
            } else
                return false;
        }

        /// <summary>
        /// Hash code depending on ObjectId
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode() {
	        // Yields 27 * 57 * ObjectId, that is 1539 * ObjectId, because int.GetHashCode returns
	        // the value itself. ObjectId 2 gives 3078 and 0 gives 0. Leaving out VersionId stays
	        // consistent with Equals.
	        int hash = 57;
            hash = 27 * hash * ObjectId.GetHashCode();
            return hash;
        }
    }
}
