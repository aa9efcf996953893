/*
 * Builds a segment descriptor and turns it into a file name. The tests check that
 * Clients.StorageIndexFileName parses that name and that StorageSegmentDescriptor.Parse recovers
 * every time and mask field. They also check the conversion between index and data file names.
 */
using Xunit;

namespace Tests
{
    /// <summary>
    /// A segment's description written into its file name and read back, as the archive's index files are found
    /// (vi.StorageSegmentDescriptor over storage_x64.dll's stand-in, mapped in VideoClient.dll.config).
    /// </summary>
    public class CodecStorageNameTests
    {
        [Fact]
        public void SegmentNameCarriesItsDescription()
        {
            var segment = new vi.StorageSegmentDescriptor
            {
                Index = 123456, Timeoffset = 86400 * 40 + 300, Duration = 3600,
                Recordmask = 0x80000005, Alarmmask = 4, Miscmask = 9, Audiomask = 3
            };
            var name = segment.ToFileName();
            // The index file's name is the segment name followed by "_"; its data file has the
            // same name without the underscore.
            var indexFile = new Clients.StorageIndexFileName("/archive/" + name + "_");
            Assert.Equal(2, indexFile.Version);
            // TimeIndex is read back from the name as the descriptor's Index.
            Assert.Equal(123456u, indexFile.TimeIndex);

            var back = vi.StorageSegmentDescriptor.Parse(indexFile.FileName);
            Assert.Equal(segment.Timeoffset, back.Timeoffset);
            Assert.Equal(segment.Duration, back.Duration);
            Assert.Equal(segment.Recordmask, back.Recordmask);
            Assert.Equal(segment.Alarmmask, back.Alarmmask);
            Assert.Equal(segment.Miscmask, back.Miscmask);
            Assert.Equal(segment.Audiomask, back.Audiomask);
        }

        [Fact]
        public void DataFileOfASegmentKeepsTheIndexFilesCase()
        {
            var segment = new vi.StorageSegmentDescriptor
            {
                Index = 123456, Timeoffset = 86400 * 40 + 300, Duration = 3600,
                Recordmask = 0x80000005, Alarmmask = 4, Miscmask = 9, Audiomask = 3
            };
            // The folder is mixed case so the test sees that the conversion keeps the path's case.
            var indexFile = new Clients.StorageIndexFileName("/Archive/" + segment.ToFileName() + "_");
            var dataFile = indexFile.GetDataFileName();
            Assert.Equal("/Archive/" + segment.ToFileName(), dataFile.ToString());
            // Turning the data name back into an index name must give back the first index name.
            Assert.Equal(indexFile, dataFile.GetIndexFileName());
            Assert.Equal(123456u, dataFile.GetIndexFileName().TimeIndex);
        }
    }
}
