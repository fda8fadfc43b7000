/*
 * Numbers the streams of a model file, 0 to 12. The members from mdstFirstNonElementStream down
 * repeat earlier values and mark range ends, not separate streams.
 */
namespace Dalrafen.ModelStorage
{
    public enum ModelDataStreamType
    {
        mdstGlobalData = 0,
        mdstHistoryTable = 1,
        mdstElementTable = 2,
        mdstWorksetTable = 3,
        mdstIncrementTable = 4,
        mdstFormats = 5,
        mdstContents = 6,
        mdstPreview = 7,
        mdstBasicFileInfo = 8,
        mdstContentDocuments = 9,
        mdstTransmissionData = 10,
        mdstProjectInformation = 11,
        mdstElementStream = 12,
        /// <summary>
        /// These aliases share values with the members above them, for example
        /// mdstLastNonElementStream and mdstProjectInformation are both 11. Converting such a value
        /// to a string may give either name.
        /// </summary>
        mdstFirstNonElementStream = 0,
        mdstLastNonElementStream2011 = 8,
        mdstLastNonElementStream2012 = 10,
        mdstLastNonElementStream2013 = 11,
        mdstLastNonElementStream = 11,
    }
}
