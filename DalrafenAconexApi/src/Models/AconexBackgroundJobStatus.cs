/*
 * Receives the XML status of a background job. XML serialization maps a root BackgroundJobStatus
 * element with no namespace onto this class, and binds each public property to a child element of
 * the same name. The values are only stored and returned; nothing here checks them.
 */
using System.Xml.Serialization;

namespace DalrafenAconexApi.Models {
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("BackgroundJobStatus", Namespace="", IsNullable=false)]
    public class AconexBackgroundJobStatus {
        
        /// <summary>
        /// Unsigned 64-bit, so a negative or non-numeric value in the XML makes deserialization
        /// throw rather than wrap.
        /// </summary>
        private ulong entityIdField;
        
        private ulong jobIdField;
        
        private string statusField;
        
        private string errorDetails;

        public ulong EntityId {
            get {
                return this.entityIdField;
            }
            set {
                this.entityIdField = value;
            }
        }
        
        public ulong JobId {
            get {
                return this.jobIdField;
            }
            set {
                this.jobIdField = value;
            }
        }
        
        public string Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        public string ErrorDetails {
            get {
                return this.errorDetails;
            }
            set {
                this.errorDetails = value;
            }
        }
    }
}
