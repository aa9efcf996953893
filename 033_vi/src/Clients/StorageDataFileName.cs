namespace Clients
{
    /// <summary>
    /// The path is stored in lowercase, so the index name built from it is lowercase as well.
    /// </summary>
    public sealed class StorageDataFileName
    {
        private string file;

        public StorageDataFileName(string file)
        {
            this.file = file.ToLower();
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
