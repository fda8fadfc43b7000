/*
 * Wraps a Guid so it can travel both as a data contract and as raw bytes, and builds model
 * identities and version numbers on top of it. GUIDValue is the base value: Guid.Empty means
 * invalid, and it orders values by the bytes from Guid.ToByteArray. ModelIdentity holds one
 * GUIDValue and hands validity, equality, hashing and ordering to it. VersionNumber pairs Major
 * and Minor, with -1 marking an unset part. The binary path is symmetric: serialize writes exactly
 * GUIDBufferLength bytes, and deserialize reads the same count back in the same byte order.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model
{
    /// <summary>
    /// Being a struct, default(GUIDValue) wraps Guid.Empty and so equals Invalid and reports
    /// isValid() as false.
    /// </summary>
    [DataContract(Name = "GUIDValue", Namespace = "http://Autodesk.RevitServer.Enterprise.DataContract.Model")]
    public struct GUIDValue : IComparable<GUIDValue>
    {
        /// <summary>
        /// This is the byte length of a Guid as produced by ToByteArray and accepted by the
        /// Guid(byte[]) constructor.
        /// </summary>
        public const int GUIDBufferLength = 16;

        /// <summary>
        /// Only this Guid crosses the data contract, under the member name "Guid".
        /// </summary>
        [DataMember(Name = "Guid")]
        private Guid mGuid;
        /// <summary>
        /// Invalid hands out a copy of this value, because GUIDValue is a struct.
        /// </summary>
        private static GUIDValue sInvalid = new GUIDValue(Guid.Empty);

        public static GUIDValue Invalid { get { return sInvalid; } }
        public Guid GUID { get { return mGuid; } }

        public GUIDValue(Guid GUID)
        {
            mGuid = GUID;
        }
        public bool isValid()
        {
            return this.mGuid != Guid.Empty;
        }
        public static GUIDValue NewGUIDValue()
        {
            return new GUIDValue(Guid.NewGuid());
        }

        /// <summary>
        /// The "GUID" prefix is joined straight to the hyphenated 36-character form of the Guid,
        /// with no separator.
        /// </summary>
        public override string ToString()
        {
            return "GUID" + mGuid.ToString();
        }

        public void serialize(BinaryWriter writer)
        {
            // ToByteArray stores the first three Guid fields little-endian, and the Guid(byte[])
            // constructor in deserialize reads that same layout, so a written value reads back
            // unchanged.
            byte[] buffer = mGuid.ToByteArray();
            writer.Write(buffer);
        }
        public void deserialize(BinaryReader reader)
        {
            // ReadBytes returns a shorter array at end of stream rather than throwing, so the
            // length has to be checked here.
            byte[] buffer = reader.ReadBytes(GUIDBufferLength);
            if (buffer == null || buffer.Length < GUIDBufferLength) // if guid buffer is broken, stop deserializing
            {
                // mGuid is left as it was when the exception is thrown.
                throw new EndOfStreamException();
            }
            // This mutates the struct in place, so it must be called on a variable and not on a
            // copy, such as one returned by a property.
            mGuid = new Guid(buffer);
        }

        /// <summary>
        /// Only a boxed GUIDValue can match, and it matches when the wrapped Guids are equal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj is GUIDValue)
            {
                GUIDValue otherGUID = (GUIDValue)obj;

                return ((object)otherGUID != null) && (mGuid.Equals(otherGUID.mGuid));
            }
            return false;
        }

        //
        // Summary:
        //     Returns the hash code for this instance.
        //
        // Returns:
        //     A hash code for this instance, suitable for use in hashing algorithms and data
        //     structures like a hash table.
        public override int GetHashCode()
        {
            return mGuid.GetHashCode();
        }

        /// <summary>
        /// Bytes are compared from index 0 in ToByteArray order, not in string order, and the
        /// result is the difference of the first unequal pair. For example, first bytes 0x10 and
        /// 0x02 give 14.
        /// </summary>
        public int CompareTo(GUIDValue other)
        {
            if ((object)other == null) return 1;
            byte[] thisByteArray = this.mGuid.ToByteArray();
            byte[] otherByteArray = other.GUID.ToByteArray();
            for (int i = 0; i < GUIDBufferLength; ++i)
            {
                if (thisByteArray[i] != otherByteArray[i])
                    return thisByteArray[i] - otherByteArray[i];
            }
            return 0;
        }

        /// <summary>
        /// Comes down to Equals, so two values are equal exactly when their Guids match.
        /// </summary>
        public static bool operator ==(GUIDValue guidValue1, GUIDValue guidValue2)
        {
            return ((object)guidValue1 == null && (object)guidValue2 == null) ||
                   (((object)guidValue1 != null) && ((object)guidValue2 != null) && guidValue1.Equals(guidValue2));

        }

        public static bool operator !=(GUIDValue guidValue1, GUIDValue guidValue2)
        {
            return !(guidValue1 == guidValue2);
        }
    }

    /// <summary>
    /// Reference type whose equality, hash and order come from the wrapped GUIDValue, so two
    /// separate instances with the same GUID compare equal.
    /// </summary>
    [DataContract(Name = "ModelIdentity", Namespace = "http://Autodesk.RevitServer.Enterprise.DataContract.Model")]
    public class ModelIdentity : IComparable<ModelIdentity>
    {
        [DataMember(Name = "IdentityGUID")]
        private GUIDValue mIdentityGUID;

        public GUIDValue IdentityGUID { get { return mIdentityGUID; } }

        /// <summary>
        /// Each read builds a new instance with the same constant GUID, so callers must compare it
        /// with == or Equals rather than by reference.
        /// </summary>
        public static ModelIdentity IdentityForModelsPre2013 { get { return new ModelIdentity(new GUIDValue(new Guid("FACE1111-2012-2012-2012-201220122012"))); } }
        /// <summary>
        /// Each read yields a new random identity.
        /// </summary>
        public static ModelIdentity NewModelIdentity { get { return new ModelIdentity(GUIDValue.NewGUIDValue()); } }

        /// <summary>
        /// Unlike the other static properties, this returns one shared instance each time.
        /// </summary>
        public static ModelIdentity InvalidModelIdentity { get { return sInvalidModelIdentity; } }
        static private readonly ModelIdentity sInvalidModelIdentity = new ModelIdentity(GUIDValue.Invalid);
        /// <summary>
        /// A parameterless instance is invalid until another GUID is supplied.
        /// </summary>
        public ModelIdentity()
        {
            mIdentityGUID = GUIDValue.Invalid;
        }

        public ModelIdentity(GUIDValue identityGUID)
        {
            this.mIdentityGUID = identityGUID;
        }

        /// <summary>
        /// Dereferences otherIdentity directly, so passing null throws NullReferenceException.
        /// </summary>
        public ModelIdentity(ModelIdentity otherIdentity)
        {
            this.mIdentityGUID = otherIdentity.mIdentityGUID;
        }

        public bool isValid()
        {
            return this.mIdentityGUID.isValid();
        }

        #region IComparable<ModelIdentity> Members
        /// <summary>
        /// A null argument returns 1, so null sorts before every instance.
        /// </summary>
        public int CompareTo(ModelIdentity otherModelIdentity)
        {
            if (otherModelIdentity == null)
            {
                return 1;
            }
            return this.mIdentityGUID.CompareTo(otherModelIdentity.mIdentityGUID);
        }

        /// <summary>
        /// The object casts keep the null tests from calling this operator again recursively.
        /// </summary>
        public static bool operator ==(ModelIdentity modelIdentity1, ModelIdentity modelIdentity2)
        {
            return ((object)modelIdentity1 == null && (object)modelIdentity2 == null) ||
                   (((object)modelIdentity1 != null) && ((object)modelIdentity2 != null) && modelIdentity1.mIdentityGUID.Equals(modelIdentity2.mIdentityGUID));
        }

        public static bool operator !=(ModelIdentity modelIdentity1, ModelIdentity modelIdentity2)
        {
            return !(modelIdentity1 == modelIdentity2);
        }

        public override bool Equals(Object obj)
        {
            ModelIdentity otherMI = obj as ModelIdentity;

            return otherMI != null && this.mIdentityGUID.Equals(otherMI.mIdentityGUID);
        }

        //
        // Summary:
        //     Returns the hash code for this instance.
        //
        // Returns:
        //     A hash code for this instance, suitable for use in hashing algorithms and data
        //     structures like a hash table.
        public override int GetHashCode()
        {
            return mIdentityGUID.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("ModelIdentity({0})", mIdentityGUID.ToString());
        }


        #endregion

    }

    /// <summary>
    /// Data-contract pair of Major and Minor, where -1 in both marks an unset version.
    /// </summary>
    [DataContract(Name = "VersionNumber", Namespace = "http://Autodesk.RevitServer.Enterprise.DataContract.Model")]
    public class VersionNumber : IComparable<VersionNumber>
    {
        [DataMember(Name = "Major")]
        public int Major { get; set; } // version num like "2013"

        [DataMember(Name = "Minor")]
        public int Minor { get; set; } // build num (changelist)

        /// <summary>
        /// Version is only another name for Minor.
        /// </summary>
        public int Version { get { return this.Minor; } }

        /// <summary>
        /// Only Minor is set here, and Major stays at -1.
        /// </summary>
        public VersionNumber(int version)
            : this(-1, version)
        { }

        public VersionNumber(int major, int minor)
        {
            this.Major = major;
            this.Minor = minor;
        }

        public VersionNumber() : this(-1, -1) { }

        public bool isValid()
        {
            // Only one part has to be set for the version to count as valid, so (-1, 5) is valid.
            return this.Major != -1 || this.Minor != -1;
        }

        public override string ToString()
        {
            return string.Format("Major:{0}, Minor:{1}", Major, Minor);
        }

        public override bool Equals(Object obj)
        {
            VersionNumber otherVN = obj as VersionNumber;

            // if both are invalid, consider them same
            return otherVN != null &&
                this.Major == otherVN.Major && this.Minor == otherVN.Minor;
        }

        public override int GetHashCode()
        {
            // For example, (2, 10) hashes to 2 * 33 + 10 = 76.
            return Major * 33 + Minor;
        }

        /// <summary>
        /// Orders by Major first and by Minor only when the Majors tie. (2013, 5) against (2013, 9)
        /// gives -4, and (2014, 1) against (2013, 9) gives 1.
        /// </summary>
        public int CompareTo(VersionNumber other)
        {
            if (other == null) return 1;
            if (this.Major == other.Major)
                return this.Minor - other.Minor;
            else
                return this.Major - other.Major;
        }
    }
}
