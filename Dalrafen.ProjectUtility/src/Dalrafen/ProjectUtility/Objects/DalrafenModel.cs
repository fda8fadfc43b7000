namespace Dalrafen.ProjectUtility.Objects
{
    /// <summary>
    /// One model of a project, identified by FullName and kind. FullName starts null until set.
    /// </summary>
    internal class DalrafenModel
    {

        /// <summary>
        /// Full name of the model.
        /// For templates, this is just the name of the template. 
        /// </summary>
        internal string FullName { get; set; }

        /// <summary>
        /// Specifies the type of model
        /// </summary>
        internal ModelTypeEnum ModelType { get; set; }

        /// <summary>
        /// Standard is the first member, so a new DalrafenModel reads as Standard until ModelType is
        /// set.
        /// </summary>
        internal enum ModelTypeEnum
        {
            /// <summary>
            /// A standard Revit Model (or template)
            /// </summary>
            Standard,

            /// <summary>
            /// A model that resides outside of the parent structure. Standard IT setup doesn't have
            /// access to these
            /// </summary>
            External,

            /// <summary>
            /// A model that has the /I option set. These will not contain most filemode attributes on write actions
            /// since other users can't access them.
            /// </summary>
            Filtered
        }
    }
}
