namespace RVTReader.RVT
{
    /// <summary>
    /// The model data layout a Revit release writes: 2011 ends at the BasicFileInfo stream, 2012
    /// adds the transmission data stream, 2013 and later the project information stream.
    /// </summary>
    public enum DataFormatVersion
    {
        First = 0,
        HaveTransmissionDataStream = 1,
        HaveProjectInformationStream = 2,
    }
}
