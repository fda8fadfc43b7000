using System;
using System.Runtime.Serialization;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model
{
    /// <summary>
    /// Data contract object to be used as information "identity" of
    /// a model
    /// </summary>
    [DataContract(Name = "ModelIdentity", Namespace = "http://Autodesk.RevitServer.Enterprise.DataContract.Model")]
    public class ModelIdentity : IComparable<ModelIdentity>
    {
        /// <summary>
        /// Return the associated GUID
        /// </summary>
        public GUIDValue IdentityGUID
        {
            get
            {
                // GUIDValue is a struct, so callers get a copy. Calling deserialize on it does not
                // alter this identity.
                return mIdentityGUID;
            }
        }

        /// <summary>
        /// Return a pre-fix 2013 ModelIdentity
        /// </summary>
        public static ModelIdentity IdentityForModelsPre2013
        {
            get
            {
                // This is a fixed constant, so every call yields an identity equal to the others,
                // though each call allocates a new instance.
                Guid legacyGUID = new Guid("FACE1111-2012-2012-2012-201220122012");
                return new ModelIdentity(new GUIDValue(legacyGUID));
            }
        }

        /// <summary>
        /// Return a ModelIdentity instance that has GUID that is brand new
        /// </summary>
        public static ModelIdentity NewModelIdentity
        {
            // Although this is a property, each read returns a different identity.
            get
            {
                // get a new identity
                return new ModelIdentity(new GUIDValue(Guid.NewGuid()));
            }
        }

        /// <summary>
        /// Invalid ModelIdentity instance
        /// </summary>
        public static ModelIdentity InvalidModelIdentity
        {
            get
            {
                // Every caller receives the same shared instance. Only constructors assign its
                // GUID field.
                return sInvalidModelIdentity;
            }
        }

        /// <summary>
        /// Constructor
        /// Creates a ModelIdentity object with an invalid IdentityGUID
        /// </summary>
        public ModelIdentity()
        {
            // The identity stays invalid until a GUID is supplied, so isValid returns false.
            mIdentityGUID = GUIDValue.Invalid;
        }

        /// <summary>
        /// Constructor
        /// Creates a ModelIdentity object with the IdentityGUID supplied
        /// </summary>
        /// <param name="identityGUID">GUID to associated with this object</param>
        public ModelIdentity(GUIDValue identityGUID)
        {
            mIdentityGUID = identityGUID;
        }

        /// <summary>
        /// Constructor
        /// Copy construct a ModelIdentity object
        /// </summary>
        /// <param name="otherIdentity">instance to copy information from</param>
        public ModelIdentity(ModelIdentity otherIdentity)
        {
            // A null argument throws NullReferenceException here.
            mIdentityGUID = otherIdentity.mIdentityGUID;
        }

        /// <summary>
        /// Indicates if this is a valid ModelIdentity object or not
        /// </summary>
        /// <returns>true if it is a valid object, otherwise false</returns>
        public bool isValid()
        {
            // The identity is valid exactly when the wrapped GUID is not Guid.Empty.
            return mIdentityGUID.isValid();
        }
        
        /// <summary>
        /// Inherits IComparable.CompareTo
        /// </summary>
        /// <param name="otherModelIdentity">object to compare this one with</param>
        /// <returns>1 if otherModelIdentity is null, 
        /// otherwise the order of the associated GUIDs</returns>
        public int CompareTo(ModelIdentity otherModelIdentity)
        {
            if (otherModelIdentity == null)
            {
                // Null sorts before any instance, including an invalid one.
                return 1;
            }

            // The order matches GUIDValue.CompareTo, which follows the ToByteArray byte layout.
            return mIdentityGUID.CompareTo(otherModelIdentity.mIdentityGUID);
        }

        /// <summary>
        /// Equality operator
        /// </summary>
        /// <param name="modelIdentity1">object to compare left hand side</param>
        /// <param name="modelIdentity2">object to compare right hand side</param>
        /// <returns>true if both object are equal, otherwise return false</returns>
        public static bool operator ==(ModelIdentity modelIdentity1, ModelIdentity modelIdentity2)
        {
            // Two nulls are equal and one null is unequal. Otherwise only the GUIDs are compared,
            // so distinct instances with the same GUID are equal.
            bool bothNull = Object.Equals(modelIdentity1, null) && Object.Equals(modelIdentity2, null);
            return bothNull || (!(Object.Equals(modelIdentity1, null) || Object.Equals(modelIdentity2, null)) && modelIdentity1.mIdentityGUID.Equals(modelIdentity2.mIdentityGUID));
        }

        /// <summary>
        /// Non-Equality operator
        /// </summary>
        /// <param name="modelIdentity1">object to compare left hand side</param>
        /// <param name="modelIdentity2">object to compare right hand side</param>
        /// <returns>return true if both object are of differernt values, otherwise return false</returns>
        public static bool operator !=(ModelIdentity modelIdentity1, ModelIdentity modelIdentity2)
        {
            return !(modelIdentity1 == modelIdentity2);
        }

        /// <summary>
        /// Inherits Object.Equals
        /// </summary>
        /// <param name="obj">object to compare to this instance</param>
        /// <returns>return true if both instances are the rsame, otherwise return false</returns>
        public override bool Equals(Object obj)
        {
            ModelIdentity other = obj as ModelIdentity;
            // Null or a non-ModelIdentity gives false. A derived type with the same GUID compares
            // equal.
            return (other != null) && mIdentityGUID.Equals(other.mIdentityGUID);
        }

        /// <summary>
        /// Inherits from Object.GetHashCode
        /// </summary>
        /// <returns>the GUID instance's hash code</returns>
        public override int GetHashCode()
        {
            // Equal identities share a GUID and therefore a hash.
            return mIdentityGUID.GetHashCode();
        }

        /// <summary>
        /// Override ToString
        /// Returns a string represents the ModelIdentity
        /// </summary>
        /// <returns>string represents this instance</returns>
        public override string ToString()
        {
            return string.Format("ModelIdentity({0})", mIdentityGUID.ToString());
        }

        /// <summary>
        /// Contains GUID associate to the identity
        /// </summary>
        [DataMember(Name = "IdentityGUID")]
        private GUIDValue mIdentityGUID;

        // empty ModelIdentity instance that is static 
        private static ModelIdentity sInvalidModelIdentity = new ModelIdentity(GUIDValue.Invalid);
    } // end of ModelIdentity
}
