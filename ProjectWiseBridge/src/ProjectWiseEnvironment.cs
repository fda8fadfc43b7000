/*
 * Represents one ProjectWise environment by its name, description, table, attribute and view ids,
 * and flags. The id constructor selects the environment in the API and reads each property from
 * row 0 of that selection. The copy constructor duplicates an existing instance. The explicit
 * IComparable implementation orders environments by Name, so lists of them sort by name.
 */
using System;

namespace ProjectWiseBridge
{
    public class ProjectWiseEnvironment : ProjectWiseBase, IComparable
    {
        private Int32 _lEnvironmentID;
        private Int32 _lTableID;
        private uint _ulFlags;
        private Int32 _lAttributeID;
        private string _sName;
        private Int32 _lViewID;
        private string _sDesc;

        public ProjectWiseEnvironment(ProjectWise oLORRATIX) : base(oLORRATIX)
        {
            _lEnvironmentID = ProjectWise.UndefinedNumeric;
            _sName = ProjectWise.UndefinedString;
            _lTableID = ProjectWise.UndefinedNumeric;
            _lAttributeID = ProjectWise.UndefinedNumeric;
            _lViewID = ProjectWise.UndefinedNumeric;
            _sDesc = ProjectWise.UndefinedString;
            _ulFlags = 0;
        }

        /// <summary>
        /// aaApi_SelectEnv has to run before the getters because they read index 0 of the API's
        /// current environment selection; EnvironmentID comes from the argument, not from the API.
        /// </summary>
        public ProjectWiseEnvironment(ProjectWise oLORRATIX, int lEnvID) : this(oLORRATIX)
        {
            ProjectWiseAPI.aaApi_SelectEnv(lEnvID);
            EnvironmentID = lEnvID;
            Name = ProjectWiseAPI.aaApi_GetEnvStringProperty((int)ENV_PROP.NAME, 0);
            Desc = ProjectWiseAPI.aaApi_GetEnvStringProperty((int)ENV_PROP.DESC, 0);
            TableID = ProjectWiseAPI.aaApi_GetEnvNumericProperty((int)ENV_PROP.TABLEID, 0);
            AttributeID = ProjectWiseAPI.aaApi_GetEnvNumericProperty(/*Env_NumericAttributeID*/4, 0);
            ViewID = ProjectWiseAPI.aaApi_GetEnvNumericProperty((int)ENV_PROP.VIEWID, 0);
            // In the default unchecked context the signed value is cast to uint with its bits
            // kept, so -1 becomes 4294967295.
            Flags = (uint)ProjectWiseAPI.aaApi_GetEnvNumericProperty((int)ENV_PROP.FLAGS, 0);
        }

        /// <summary>
        /// Copies every field and shares the same LORRATIX through the base constructor.
        /// </summary>
        public ProjectWiseEnvironment(ProjectWiseEnvironment oEnvironment) : this(oEnvironment.LORRATIX)
        {
            _lEnvironmentID = oEnvironment._lEnvironmentID;
            _sName = oEnvironment._sName;
            _sDesc = oEnvironment._sDesc;
            _ulFlags = oEnvironment._ulFlags;
            _lViewID = oEnvironment._lViewID;
            _lTableID = oEnvironment._lTableID;
            _lAttributeID = oEnvironment._lAttributeID;
        }
        ~ProjectWiseEnvironment()
        { }

        public Int32 EnvironmentID { get => _lEnvironmentID; set => _lEnvironmentID = value; }

        public Int32 TableID { get => _lTableID; set => _lTableID = value; }

        public uint Flags { get => _ulFlags; set => _ulFlags = value; }

        public Int32 AttributeID { get => _lAttributeID; set => _lAttributeID = value; }
        
        public string Name { get => _sName; set => _sName = value; }

        public Int32 ViewID { get => _lViewID; set => _lViewID = value; }

        public string Desc { get => _sDesc; set => _sDesc = value; }

        /// <summary>
        /// Uses culture-sensitive String.Compare on Name, where a null name sorts before any other;
        /// the argument is cast directly, so anything other than a ProjectWiseEnvironment throws
        /// InvalidCastException.
        /// </summary>
        int IComparable.CompareTo(object oEnvironment)
        {
            return String.Compare(this.Name, ((ProjectWiseEnvironment)oEnvironment).Name);
        }
    }
}
