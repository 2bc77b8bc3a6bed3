// Stand-in for the host SDK's Rhino.FileIO.FileReadOptions and FileWriteOptions: what the host tells a
// plug-in about a document read (opening a file, or importing one into the open document) or write.
namespace Rhino.FileIO
{
    public class FileReadOptions
    {
        /// <summary>True when the file is being opened as the document.</summary>
        public bool OpenMode { get; set; }

        /// <summary>True when the file is being imported into the open document.</summary>
        public bool ImportMode { get; set; }
    }

    public class FileWriteOptions
    {
    }
}
