using System;
using System.IO;
using System.Runtime.Serialization;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model
{
    /// <summary>
    /// This structure serves as an enhanced GUID
    /// We can do something with this object instead of just a plain GUID
    /// </summary>
    [DataContract(Name = "GUIDValue", Namespace = "http://Autodesk.RevitServer.Enterprise.DataContract.Model")]
    public struct GUIDValue : IComparable<GUIDValue>
    {
        /// <summary>
        /// Both serialize and deserialize depend on this length. Guid.ToByteArray always yields 16
        /// bytes, and deserialize reads exactly this many.
        /// </summary>
        public const int GUIDBufferLength = 16;

        /// <summary>
        /// Invalid GUID value
        /// </summary>
        public static GUIDValue Invalid
        {
            get
            {
                // This is a shared instance wrapping Guid.Empty. default(GUIDValue) compares equal
                // to it, since both hold an empty Guid.
                return sInvalid;
            }
        }

        /// <summary>
        /// GUID associated to this instance
        /// </summary>
        public Guid GUID
        {
            get
            {
                return mGuid;
            }
        }

        /// <summary>
        /// Create an instance with a GUID value
        /// </summary>
        /// <param name="GUID">value to initiate this instance</param>
        public GUIDValue(Guid GUID)
        {
            mGuid = GUID;
        }

        /// <summary>
        /// Indicates if the instance is a valid instance or not
        /// </summary>
        /// <returns>true if it is a valid instance, otherwise return false</returns>
        public bool isValid()
        {
            // Only Guid.Empty counts as invalid, so a default or parameterless-constructed value
            // is invalid.
            return (mGuid != Guid.Empty);
        }

        /// <summary>
        /// Create a new non-empty GUIDValue instance
        /// </summary>
        /// <returns>a new non-empty GUIDValue instance</returns>
        public static GUIDValue NewGUIDValue()
        {
            return new GUIDValue(Guid.NewGuid());
        }

        /// <summary>
        /// Get object hash code
        /// It will return the hash code of the GUID associated
        /// </summary>
        /// <returns>hash code</returns>
        public override int GetHashCode()
        {
            // The hash follows the wrapped Guid, so it agrees with Equals.
            return mGuid.GetHashCode();
        }

        /// <summary>
        /// Get a string that is the string of the GUID associatd with this instance
        /// </summary>
        /// <returns>string for this instance</returns>
        public override string ToString()
        {
            // The prefix is joined directly to the Guid's hyphenated form, with no separator.
            return "GUID" + mGuid;
        }

        /// <summary>
        /// Compare with another object instance
        /// </summary>
        /// <param name="other">another object</param>
        /// <returns>return the object order equivalent as the GUID's order</returns>
        public int CompareTo(GUIDValue other)
        {
            if (other == null)
            {
                return 1;
            }

            // Ordering follows the ToByteArray byte layout, not Guid.CompareTo, so it can differ
            // from sorting raw Guids. The first differing byte decides: 0x10 against 0x0A gives 6.
            byte[] byteArray1 = mGuid.ToByteArray();
            byte[] byteArray2 = other.GUID.ToByteArray();
            for (int i = 0; i < GUIDBufferLength; i++)
            {
                if (byteArray1[i] != byteArray2[i])
                {
                    return byteArray1[i] - byteArray2[i];
                }
            }

            return 0;
        }

        /// <summary>
        /// Equality operator
        /// </summary>
        /// <param name="guidValue1">GUID Value 1</param>
        /// <param name="guidValue2">GUID Value 2</param>
        /// <returns>Return true if equal, otherwise return false</returns>
        public static bool operator ==(GUIDValue guidValue1, GUIDValue guidValue2)
        {
            // For a struct the null checks box the value and are never true, so this reduces to
            // Equals on the wrapped Guids.
            bool bothNull = Object.Equals(guidValue1, null) && Object.Equals(guidValue2, null);
            return bothNull || (!(Object.Equals(guidValue1, null) || Object.Equals(guidValue2, null)) && guidValue1.Equals(guidValue2));
        }

        /// <summary>
        /// Not equal operator
        /// </summary>
        /// <param name="guidValue1">GUID Value 1</param>
        /// <param name="guidValue2">GUID Value 2</param>
        /// <returns>Return true if not equal, otherwise return false</returns>
        public static bool operator !=(GUIDValue guidValue1, GUIDValue guidValue2)
        {
            return !(guidValue1 == guidValue2);
        }

        /// <summary>
        /// Inherits Object.Equals
        /// </summary>
        /// <param name="obj">object to test</param>
        /// <returns>Return true if is euqal, otherwise return false</returns>
        public override bool Equals(Object obj)
        {
            // Null or any boxed value of another type returns false.
            if (!(obj is GUIDValue))
            {
                return false;
            }

            GUIDValue o = (GUIDValue)obj;
            return (o != null) && mGuid.Equals(o.mGuid);

        }

        /// <summary>
        /// write instance to binary stream
        /// </summary>
        /// <param name="writer">binary writer</param>
        public void serialize(BinaryWriter writer)
        {
            byte[] guidBytes = mGuid.ToByteArray();
            // This writes the 16 bytes in ToByteArray layout, which is what deserialize reads
            // back.
            writer.Write(guidBytes);
        }

        /// <summary>
        /// read instance from binary stream
        /// </summary>
        /// <param name="reader">binary reader</param>
        public void deserialize(BinaryReader reader)
        {
            // read a byte array the same size as does GUID object
            byte[] guidBytes = reader.ReadBytes(GUIDBufferLength);

            // the byte array read if returned is null then it is end of stream
            if (guidBytes == null || guidBytes.Length < GUIDBufferLength)
            {
                // ReadBytes returns fewer bytes near end of stream, so a short read ends here with
                // mGuid left unchanged. When called on a copy of the struct, only that copy is
                // filled.
                throw new EndOfStreamException();
            }

            // take the byte array read from the input stream and convert it into a GUID
            mGuid = new Guid(guidBytes);
        }

        /// <summary>
        /// the GUID value of the Instance
        /// </summary>
        [DataMember(Name="Guid")]
        private Guid mGuid;

        /// <summary>
        /// Invalid GUIDValue instance
        /// </summary>
        private static GUIDValue sInvalid = new GUIDValue(Guid.Empty);
    }
} // end of Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model
