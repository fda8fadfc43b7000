using System;
using System.Runtime.Serialization;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model
{
    /// <summary>
    /// Data contract object to be used as a "version number" of
    /// a model
    /// </summary>
    [DataContract(Name = "VersionNumber", Namespace = "http://Autodesk.RevitServer.Enterprise.DataContract.Model")]
    public class VersionNumber : IComparable<VersionNumber>
    {
        /// <summary>
        /// Major component of the version number
        /// </summary>
        [DataMember(Name = "Major")]
        public int Major { get; set; }

        /// <summary>
        /// Minor component of the version number
        /// </summary>
        [DataMember(Name = "Minor")]
        public int Minor { get; set; }

        /// <summary>
        /// Public accessor for the minor version, which is
        /// currently what makes up the version number
        /// </summary>
        public int Version
        {
            get
            {
                // Major is ignored here, so (2, 7) and (-1, 7) both give 7.
                return this.Minor;
            }
        }

        /// <summary>
        /// Constructor that accepts the minor version number
        /// and uses it to construct the fully qualified
        /// version number, which also sets the major version
        /// to -1
        /// </summary>
        /// <param name="version">value of the minor version</param>
        public VersionNumber(int version)
            : this(-1, version)
        {}
        
        /// <summary>
        /// Constructor that accepts both a major and a minor
        /// version
        /// </summary>
        /// <param name="major">major version</param>
        /// <param name="minor">minor version</param>
        public VersionNumber(int major, int minor)
        {
            this.Major = major;
            // There is no range check. Any int is stored, including -1, which marks an unset part.
            this.Minor = minor;
        }

        /// <summary>
        /// General constructor that initializes both version numbers
        /// to invalid values.
        /// </summary>
        public VersionNumber() : this(-1, -1)
        {}

        /// <summary>
        /// Convenience method to return whether or not the 
        /// VersionNumber is valid or not
        /// </summary>
        /// <returns>if the number is valid or not</returns>
        public bool isValid()
        { 
            // Only (-1, -1) is invalid. (-1, 5) from the single-argument constructor counts as
            // valid.
            return (this.Major != -1 || this.Minor != -1);    
        }

        /// <summary>
        /// Override ToString
        /// Returns a string that represents the VersionNumber instance
        /// </summary>
        public override string ToString()
        {
            return string.Format("Major:{0}, Minor:{1}", this.Major, this.Minor);
        }

        /// <summary>
        /// Object equality
        /// </summary>
        /// <param name="obj">object to compare this one to</param>
        /// <returns>True if both objects are the same</returns>
        public override bool Equals(object obj)
        {
            VersionNumber other = obj as VersionNumber;
            // Both parts must match, so (-1, 3) differs from (2, 3).
            return (other != null &&
                this.Major == other.Major &&
                this.Minor == other.Minor);
        }

        /// <summary>
        /// Hash code, need to override it since we override Equals
        /// </summary>
        /// <returns>Hashcode</returns>
        public override int GetHashCode()
        {
            // For (1, 2) this gives 35, and for the unset (-1, -1) it gives -34. Equal versions
            // always hash alike.
            return Major * 33 + Minor;
        }

        /// <summary>
        /// Compare this object with another for sorting purposes
        /// </summary>
        /// <param name="other">The other object of VersionNumber to compare to</param>
        public int CompareTo(VersionNumber other)
        {
            if (other == null) return 1;
            // Major dominates and Minor decides only on a tie, so (1, 9) sorts before (2, 0),
            // giving -1. Null sorts before any instance.
            if (this.Major == other.Major)
            {
                return (this.Minor - other.Minor);
            }
            return (this.Major - other.Major);
        }
    }
} // end of namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model
