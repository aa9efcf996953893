/*
 * Keeps a tree of year, month and day directory nodes under a storage path, with each
 * recording-segment kept in its day node. Every node below the root is the root of its own
 * StorageIndex for its directory, so each level can save its own "index" file. That file lists
 * every segment at or below the level. Read rebuilds a tree from such a file and Build scans the
 * folder instead. Add and Remove change a day node and then rewrite the index files from that day
 * up to the root. Node reads and writes of a segment list go through that node's own reader/writer
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Domination.Net;
using Domination.Utils;
using commonUtils;
using NLog;

namespace vi.Storage
{
    public class StorageIndex
    {
        /// <summary>
        /// Payload of one tree node: its directory, the segments filed directly in it, and the
        /// index that saves it. The constructor copies the given segments into a new linked list.
        /// </summary>
        public class DirectoryInfo
        {
            public PathString Path;
            public LinkedList<StorageSegmentFilesInfo> Segments;
            public StorageIndex StorageIndex;

            public DirectoryInfo(PathString path, IEnumerable<StorageSegmentFilesInfo> segments, StorageIndex index)
            {
                Path = path;
                Segments = new LinkedList<StorageSegmentFilesInfo>(segments);
                this.StorageIndex = index;
            }
        }
        public class Node : TreeNode<DirectoryInfo>
        {
            public Node(PathString path, IEnumerable<StorageSegmentFilesInfo> segments, StorageIndex index)
                : base(new DirectoryInfo(path, segments, index))
            {
            }

            public void AddChild(Node child)
            {
                base.AddDirect(child);
            }

            /// <summary>
            /// Makes this node the root of a new index over its own path. The empty root made by
            /// the constructor is replaced by the initializer, and the node is pointed back at the
            /// new index.
            /// </summary>
            public StorageIndex CreateIndex()
            {
                var index = new StorageIndex(Path) { Root = this };
                StorageIndex = index;
                return index;
            }

            /// <summary>
            /// Keeps the list sorted by ascending TimeIndex. It walks back from the tail past every
            /// later entry and inserts after the first one that is not later, so equal times keep
            /// arrival order. With 10, 20, 30 a new 25 stops at 20, giving 10, 20, 25, 30; a new 5
            /// passes all and goes first. A segment equal to one present by index file is ignored.
            /// </summary>
            public void AddSegment(StorageSegmentFilesInfo segment)
            {
                using(WriteLock.Lock(segmentsSyncRoot))
                {
                    if(Data.Segments.Contains(segment))
                        return;

                    var node = Data.Segments.Last;
                    while(node != null && node.Value.IndexFile.TimeIndex > segment.IndexFile.TimeIndex)
                        node = node.Previous;

                    if(node != null)
                        Data.Segments.AddAfter(node, segment);
                    else
                        Data.Segments.AddFirst(segment);
                }
            }

            /// <summary>
            /// Only this node's own list is searched; child nodes are left as they are.
            /// </summary>
            public void RemoveSegment(StorageSegmentFilesInfo segment)
            {
                using(WriteLock.Lock(segmentsSyncRoot))
                {
                    if(!Data.Segments.Contains(segment))
                        return;
                    Data.Segments.Remove(segment);
                }
            }

            public PathString Path { get { return Data.Path; } }

            /// <summary>
            /// Yields this node's own segments, then each child's, recursively in child order. Only
            /// the own list is copied under the read lock. Children are read lazily during
            /// enumeration, each under its own lock.
            /// </summary>
            public IEnumerable<StorageSegmentFilesInfo> Segments
            {
                get
                {
                    StorageSegmentFilesInfo[] segs;
                    using(ReadLock.Lock(segmentsSyncRoot))
                        segs = Data.Segments.ToArray();

                    return segs.Concat(Children.Cast<Node>().SelectMany(item => item.Segments));
                }
            }

            public StorageIndex StorageIndex { get { return Data.StorageIndex; } private set { Data.StorageIndex = value; } }

            private readonly NamedReaderWriterLock segmentsSyncRoot = new NamedReaderWriterLock("Node.SegmentsSyncRoot", false);
        }

        public StorageIndex(PathString path)
        {
            Path = path;
            Root = new Node(path, Enumerable.Empty<StorageSegmentFilesInfo>(), this);
        }

        public Node Root { get; private set; }
        public PathString Path { get; private set; }

        /// <summary>
        /// Returns null if the index file is absent or cancellation is seen between lines. Each
        /// line is parsed relative to path and filed under its year, month and day nodes. Timings
        /// go to debug output.
        /// </summary>
        public static StorageIndex Read(PathString path, IFileSystemService fileSystem, CancellationToken cancellationToken)
        {
            var indexFilePath = System.IO.Path.Combine(path.ToString(), IndexFileName);
            if(!fileSystem.Exists(indexFilePath))
                return null;
            var w = Stopwatch.StartNew();
            var lines = fileSystem.ReadLines(indexFilePath);
            w.Stop();
            Debug.WriteLine(path + " ReadLines: " + w.Elapsed);
            w.Restart();
            var index = new StorageIndex(path);
            foreach(var line in lines)
            {
                if(cancellationToken.IsCancellationRequested)
                    return null;

                var segment = StorageSegmentFilesInfo.Parse(path, line);
                AddSegment(path, segment, index.Root);
            }
            w.Stop();
            Debug.WriteLine(path + " " + index.Root.AsBreadthFirst().Cast<Node>().SelectMany(item => item.Segments).Count() + " records read by " + w.Elapsed);
            return index;
        }

        /// <summary>
        /// When version is 0 and the walker's pass left the root with no child directories, the
        /// same folder is processed again as a single folder into the same index.
        /// </summary>
        public static StorageIndex Build(PathString path, uint version, IFileSystemService fileSystem, ILogSystem logSystem, CancellationToken cancellationToken)
        {
            StorageIndex index = null;
            var walker = new StorageFolderWalkthroughLogic(logSystem, new DateChecker(DateTime.MinValue), fileSystem, cancellationToken);
            walker.ProcessStorageFolder(path, ref index);
            LogStatic("processedAsStorageFolder " + path);
            if(version == 0 && index != null && !index.Root.HasChildren)
            {
                LogStatic("processedAsSingleFolder version == 0 && index != null && !index.Root.HasChildren " + path);
                walker.ProcessSingleFolder(path, ref index);
            }
            return index;
        }

        /// <summary>
        /// The root's Segments already covers the whole tree, so this is the first one in that
        /// order: root list, then children depth-first, each day list sorted by TimeIndex. It is
        /// null when the tree holds no segments.
        /// </summary>
        public StorageSegmentFilesInfo FindTheEarliestSegment()
        {
            return Root.AsDepthFirst().Cast<Node>().SelectMany(item => item.Segments).FirstOrDefault();
        }

        /// <summary>
        /// Lookups create nothing; a missing level makes the levels below it null. The index files
        /// of the levels that were found, and of the root, are rewritten even when the segment was
        /// not present.
        /// </summary>
        public void Remove(StorageSegmentFilesInfo segment, IFileSystemService fileSystem)
        {
            var fileDir = segment.IndexFile.DirectoryName;
            PathString year, month, day;
            ParseDirName(Path, fileDir, out year, out month, out day);

            var yearNode = Find(Root, year);
            var monthNode = Find(yearNode, month);
            var dayNode = Find(monthNode, day);

            if(dayNode != null)
                dayNode.RemoveSegment(segment);

            if(dayNode != null)
                dayNode.StorageIndex.Save(fileSystem);
            if(monthNode != null)
                monthNode.StorageIndex.Save(fileSystem);
            if(yearNode != null)
                yearNode.StorageIndex.Save(fileSystem);
            Save(fileSystem);
        }

        /// <summary>
        /// Every level lists all segments below it, so after the insert each index file from day up
        /// to root is rewritten.
        /// </summary>
        public void Add(StorageSegmentFilesInfo segment, IFileSystemService fileSystem)
        {
            var fileDir = segment.IndexFile.DirectoryName;
            PathString year, month, day;
            ParseDirName(Path, fileDir, out year, out month, out day);

            var yearNode = FindOrCreate(Root, year);
            var monthNode = FindOrCreate(yearNode, month);
            var dayNode = FindOrCreate(monthNode, day);

            dayNode.AddSegment(segment);
            dayNode.StorageIndex.Save(fileSystem);
            monthNode.StorageIndex.Save(fileSystem);
            yearNode.StorageIndex.Save(fileSystem);
            Save(fileSystem);
        }

        private static void AddSegment(PathString path, StorageSegmentFilesInfo segment, Node node)
        {
            var fileDir = segment.IndexFile.DirectoryName;
            PathString year, month, day;
            ParseDirName(path, fileDir, out year, out month, out day);

            var yearNode = FindOrCreate(node, year);
            var monthNode = FindOrCreate(yearNode, month);
            var dayNode = FindOrCreate(monthNode, day);
            dayNode.AddSegment(segment);
        }

        /// <summary>
        /// A new child is the root of a fresh StorageIndex for childPath, so saving through it
        /// writes into that child directory.
        /// </summary>
        private static Node FindOrCreate(Node node, PathString childPath)
        {
            var result = Find(node, childPath);
            if(result != null)
                return result;
            result = new StorageIndex(childPath).Root;
            node.AddChild(result);
            return result;
        }

        private static Node Find(Node node, PathString childPath)
        {
            return (Node)(node == null ? null : node.Children.FirstOrDefault(c => c.Data.Path.Equals(childPath)));
        }

        /// <summary>
        /// Takes the first three path parts below storagePath as cumulative full paths. For D:\s
        /// and D:\s\a\b\c the year is D:\s\a, the month D:\s\a\b and the day D:\s\a\b\c.
        /// </summary>
        private static void ParseDirName(PathString storagePath, PathString segmentPath, out PathString year, out PathString month, out PathString day)
        {
            var tok = new StringTokenizer(segmentPath.ToString().Substring(storagePath.ToString().Length).TrimStart(new[] {System.IO.Path.DirectorySeparatorChar}));
            year = new PathString(System.IO.Path.Combine(storagePath.ToString(), tok.GetTokenOrReminder(new[] {System.IO.Path.DirectorySeparatorChar})));
            month = new PathString(System.IO.Path.Combine(year.ToString(), tok.GetTokenOrReminder(new[] {System.IO.Path.DirectorySeparatorChar})));
            day = new PathString(System.IO.Path.Combine(month.ToString(), tok.GetTokenOrReminder(new[] {System.IO.Path.DirectorySeparatorChar})));
        }

        public void Save(IFileSystemService fileSystem)
        {
            Save(Root, fileSystem);
        }

        /// <summary>
        /// Writes one line per segment under node with this index's path and the following
        /// separator cut off, so Parse can rejoin them. Size suffixes stay on each line. With no
        /// segments the file is deleted instead.
        /// </summary>
        private void Save(Node node, IFileSystemService fileSystem)
        {
            var indexFilePath = System.IO.Path.Combine(Path.ToString(), IndexFileName);
            var value = node.Segments.Select(seg => seg.ToString().Substring(Path.ToString().Length + 1)).ToArray();
            if(value.Any())
                fileSystem.WriteAllLines(indexFilePath, value);
            else
                fileSystem.TryDeleteFile(indexFilePath);
        }

        /// <summary>
        /// Calls to both loggers, arguments included, are compiled only when STORAGEINDEXLOG is
        /// defined.
        /// </summary>
        [Conditional("STORAGEINDEXLOG")]
        private void Log(string msg)
        {
            nlog.Debug("[" + Path + "] " + msg);
        }

        [Conditional("STORAGEINDEXLOG")]
        private static void LogStatic(string msg)
        {
            nlog.Debug(msg);
        }

        private const string IndexFileName = "index";
        private static readonly Logger nlog = LogManager.GetCurrentClassLogger();
    }
}
