namespace Dalrafen.ProjectUtility.Objects {
    using System;
    using System.Collections.Generic;
    
    
    /// <summary>
    /// Local record of one project and its models. DbId and Status together show whether it has
    /// reached the database yet.
    /// </summary>
    internal class DalrafenProject
    {
        
        /// <summary>
        /// Defaults not set here come from the types. DbId 0 marks an unsaved project, and Status
        /// starts as ToAdd because it is that enum's first member.
        /// </summary>
        public DalrafenProject()
        {
            // Starts true, and IT set projects must set it to false themselves.
            this.IncludesAllModels = true;
            // Models has a private setter, so this list is the only instance the project ever
            // holds. Callers add to it and cannot replace it.
            this.Models = new System.Collections.Generic.List<DalrafenModel>();
            // A placeholder instead of null, so reading Office on a new project needs no null
            // check.
            this.Office = "(not set)";
        }
        
        /// <summary>
        /// Project id. This corresponds to both external and Dalrafen ID.
        /// 
        /// Corresponds to @Id attribute and Id element
        /// </summary>
        internal string Id { get; set; }
        
        /// <summary>
        /// Project Database Id. Zero when the project hasn't been saved
        /// 
        /// Corresponds to DbId element
        /// </summary>
        internal int DbId { get; set; }
        
        /// <summary>
        /// Working folder. NOT TO BE CONFUSED with data folder.
        /// 
        /// Corresponds to WorkingFolder element
        /// </summary>
        internal string WorkingFolder { get; set; }
        
        /// <summary>
        /// NAME element
        /// 
        /// Corresponds to NAME element
        /// </summary>
        internal string Name { get; set; }
        
        /// <summary>
        /// Project Type. For File type projects set Data folder and Data folder overwrite.
        /// </summary>
        internal ProjectTypeEnum ProjectType { get; set; }
        
        /// <summary>
        /// Corresponds to the Status element
        /// </summary>
        internal StatusEnum Status { get; set; }
        
        /// <summary>
        /// Version used to create the external server.
        /// </summary>
        internal string ExternalRevitVersion { get; set; }
        
        /// <summary>
        /// Corresponds to the Id element of  the ExternalServer type.
        /// </summary>
        internal string ExternalProjectId { get; set; }
        
        /// <summary>
        /// Corresponds to the Value element of an ExternalServer type
        /// </summary>
        internal string ExternalProjectFolder { get; set; }
        
        /// <summary>
        /// Project office. This field only exists for backwards compatibility. Whenever
        /// data is serialized, it will read and write to the Keywords directory as part of
        /// the project info
        /// </summary>
        internal string Office { get; set; }
        
        /// <summary>
        /// SECURE element
        /// 
        /// Corresponds to SECURE element
        /// </summary>
        internal bool Secure { get; set; }
        
        /// <summary>
        /// Specifies if the project includes all models. This is false for IT set projects.
        /// </summary>
        internal bool IncludesAllModels { get; set; }
        
        /// <summary>
        /// Models element
        /// 
        /// Corresponds to Models element
        /// </summary>
        internal IList<DalrafenModel> Models { get; private set; }
        
        /// <summary>
        /// Determines if a project is a Revit Server project.
        /// </summary>
        /// <returns>True if the project type refers to a Revit server, false if it is a file based project</returns>
        internal bool IsRevitServer()
        {
            // Only the listed types return true. RemoteRevitServer counts as a Revit Server
            // alongside the versioned ones, while C4R and ProjectWise fall through as file based.
            switch (this.ProjectType)
            {
                case ProjectTypeEnum.RS2015:
                case ProjectTypeEnum.RS2016:
                case ProjectTypeEnum.RS2017:
                case ProjectTypeEnum.RS2018:
                case ProjectTypeEnum.RS2019:
                case ProjectTypeEnum.RS2020:
                case ProjectTypeEnum.RS2021:
                case ProjectTypeEnum.RS2022:
                case ProjectTypeEnum.RS2023:
                case ProjectTypeEnum.RS2024:
                case ProjectTypeEnum.RS2025:
                case ProjectTypeEnum.RemoteRevitServer:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Members take their values from declaration order, so File is 0 and is the default for a
        /// new project. Inserting or reordering members shifts the number behind every later type.
        /// </summary>
        internal enum ProjectTypeEnum
        {
            /// <summary>
            /// File based project.
            /// </summary>
            File,


            /// <summary>
            /// A Revit Server 2015 project
            /// </summary>
            RS2015,


            /// <summary>
            /// A Revit Server 2016 project
            /// </summary>
            RS2016,

            /// <summary>
            /// A Revit Server 2017 project
            /// </summary>
            RS2017,

            /// <summary>
            /// A Revit Server 2018 project
            /// </summary>
            RS2018,

            /// <summary>
            /// A Revit Server 2019 project
            /// </summary>
            RS2019,

            /// <summary>
            /// A Revit Server 2020 project
            /// </summary>
            RS2020,

            /// <summary>
            /// A Revit Server 2021 project
            /// </summary>
            RS2021,

            /// <summary>
            /// A Revit Server 2022 Project
            /// </summary>
            RS2022,

            /// <summary>
            /// A Revit Server 2023 Project
            /// </summary>
            RS2023,

            /// <summary>
            /// A Revit Server 2024 Project
            /// </summary>
            RS2024,

            /// <summary>
            /// A Revit Server 2025 Project
            /// </summary>
            RS2025,

            /// <summary>
            /// Cloud Works project. This doesn't exist yet, so for now it's just treated
            /// as a file project.
            /// </summary>
            C4R,

            /// <summary>
            /// Bentley Project. This does not exist yet, so for now it's just treated
            /// like a file project.
            /// </summary>
            ProjectWise,

            /// <summary>
            /// A remote revit server project. Not intended for end users
            /// </summary>
            RemoteRevitServer,

            /// <summary>
            /// Unknown project type
            /// </summary>
            Other,

            /// <summary>
            /// A BIM360 based project. 
            /// </summary>
            BIM360
        }


        /// <summary>
        /// Status element.
        /// </summary>
        internal enum StatusEnum
        {

            /// <summary>
            /// The project is to be added on next save. These pending action projects cannot be edited
            /// until the database has been updated.
            /// </summary>
            ToAdd,

            /// <summary>
            /// Status element = 1
            /// </summary>
            Existing
        }
    }
}
