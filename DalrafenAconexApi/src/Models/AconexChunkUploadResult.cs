/*
 * Receives the reply to the asynchronous register uploads. AconexClient's InChunks methods
 * deserialize a RegisterDocumentResult root with no namespace into it, binding JobId and Success
 * by element name.
 */
using System.Xml.Serialization;

namespace DalrafenAconexApi.Models {
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("RegisterDocumentResult", Namespace="", IsNullable=false)]
    public class AconexChunkUploadResult {
        
        private ulong jobIdField;
        
        /// <summary>
        /// Stays false when the reply has no Success element.
        /// </summary>
        private bool successField;

        public ulong JobId {
            get {
                return this.jobIdField;
            }
            set {
                this.jobIdField = value;
            }
        }
        
        public bool Success {
            get {
                return this.successField;
            }
            set {
                this.successField = value;
            }
        }
    }
}
