using System.IO;
using Dalrafen.VersionManager;
using OpenMcdf;
using RVTReader.RVT;

namespace Dalrafen.ModelStorage
{
    /// <summary>
    /// Reads a model's BasicFileInfo stream, either from a .rvt file (an OLE structured storage)
    /// or from the latest stream file of a Revit Server model's Data folder.
    /// </summary>
    public class ModelBasicFileInfoStream
    {
        public const string StreamName = "BasicFileInfo";
        private readonly DataFormatVersion _version;

        public ModelBasicFileInfoStream(DataFormatVersion version)
        {
            _version = version;
        }

        public BasicFileInfo ReadFromRVTFile(string rvtFile)
        {
            using (var root = RootStorage.OpenRead(rvtFile))
            using (var stream = root.OpenStream(StreamName))
            using (var data = new MemoryStream())
            {
                stream.CopyTo(data);
                return BasicFileInfo.Read(data.ToArray());
            }
        }

        public BasicFileInfo ReadFromModelDataFolder(string dataFolder)
        {
            var manager = new ModelDataVersionManager(dataFolder, _version);
            string file = manager.GetLatestStreamFile(ModelDataStreamType.mdstBasicFileInfo);
            if (file == null)
                throw new FileNotFoundException("No " + StreamName + " stream in " + dataFolder);
            return BasicFileInfo.Read(File.ReadAllBytes(file));
        }
    }
}
