namespace Clients
{
    /// <summary>
    /// The path is stored as given, so the index name built from it keeps the same case.
    /// </summary>
    public sealed class StorageDataFileName
    {
        private string file;

        public StorageDataFileName(string file)
        {
            this.file = file;
        }

        public override string ToString()
        {
            return file;
        }

        public StorageIndexFileName GetIndexFileName()
        {
            // The inverse of GetDataFileName: adds a trailing '_'.
            return new StorageIndexFileName(file + "_");
        }
    }
}
