/*
 * Caches recently encoded camera frames in a bounded pool of ImageInfo nodes so they can be
 * fetched again by key. BitmapBuffer keeps two doubly linked lists of nodes: the active list from
 * first (oldest) to last (newest), and a free list whose nodes keep their streams for reuse. Add
 * encodes each frame into a node's MemoryStream, taking a free node, creating a new one while the
 * summed stream capacities stay under 16 MiB, or else recycling the oldest active node. The
 * indexer decodes a stored frame by key; both it and Add run under the same lock, and Dispose
 * closes every stream in both lists.
 */
using Alrelin.AppFramework.Core.Lock;
using Alrelin.BL.BD;
using Alrelin.DominationWrapper;
using Alrelin.Extentions.Loging;
using Domination;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Alrelin.Auto.Core.Images
{
    public class ImageInfo
    {
        /// <summary>
        /// Age after which IsOutdated reports the node: 2 minutes from its construction or last
        /// Refresh.
        /// </summary>
        public static readonly TimeSpan _s_criticalTime = new TimeSpan(0, 0, 2, 0, 0);

        public static readonly TimeSpan _s_silentTime = new TimeSpan(0, 0, 0, 2, 0);

        public uint key;

        /// <summary>
        /// Links within whichever BitmapBuffer list holds the node; null at either end.
        /// </summary>
        public ImageInfo prev, next;

        /// <summary>
        /// Encoded frame; Add creates it for new nodes and writes into it again after a Refresh.
        /// </summary>
        public MemoryStream stream;

        public DateTime time;

        public string carNo;

        public uint weight;
        public int direction;
        public Library.RECT position;

        public ImageInfo(uint key, string carNo, Library.TZoneResult result)
        {
            this.key = key;
            this.carNo = carNo;
            this.weight = result.Weight;
            this.direction = result.Direction;
            time = DateTime.Now;
            prev = next = null;
            stream = null;
            this.position = result.Position;
        }

        /// <summary>
        /// Reuses a node for a new frame: it resets the data, clears the links for the caller to
        /// relink, and rewinds the stream so the next save writes from its start. The stream must
        /// already exist.
        /// </summary>
        public void Refresh(uint imgKey, string resCarNo, Library.TZoneResult result)
        {
            this.key = imgKey;
            this.carNo = resCarNo;
            this.weight = result.Weight;
            this.direction = result.Direction;
            time = DateTime.Now;
            prev = next = null;
            stream.Position = 0;
            this.position = result.Position;
        }

        public bool IsOutdated()
        {
            return ((DateTime.Now - time) > _s_criticalTime);
        }
    }

    public class BitmapBuffer:IDisposable
    {
        NamedObject syncLockObject = new NamedObject("синхронизация буфера изображений");
        private int initStreamSize;

        /// <summary>
        /// Cap on the summed stream capacities, 0x1000000 bytes (16 MiB); it is checked only when
        /// deciding whether to create a new node.
        /// </summary>
        private const long maxSize = 0x1000000;
        private ImageInfo first, last, emptyPagesFirst, emptyPagesLast;

        /// <summary>
        /// Running total of the stream capacities of the nodes that Add has filled.
        /// </summary>
        private long currentBufferSize;

        private int id;

        public BitmapBuffer(int id)
        {
            this.id = id;
            this.first = null;
            this.last = null;
            this.emptyPagesFirst = null;
            this.emptyPagesLast = null;
        }

        /// <summary>
        /// Unlinks a node from the active list, repairing first or last when the node sat at an
        /// end, then appends it to the tail of the free list.
        /// </summary>
        private void MoveToEmptyPages(ImageInfo info)
        {
            if (info.prev != null)
            {
                info.prev.next = info.next;
            }
            else
            {
                first = info.next;
            }

            if (info.next != null)
            {
                info.next.prev = info.prev;
            }
            else
            {
                last = info.prev;
            }

            if (emptyPagesLast == null)
            {
                // Если список пустой
                info.next = null;
                info.prev = null;
                emptyPagesFirst = emptyPagesLast = info;
            }
            else
            {
                emptyPagesLast.next = info;
                info.prev = emptyPagesLast;
                info.next = null;
                emptyPagesLast = info;
            }
        }

        private string _oldCarNo;
        private uint _oldWeight;
        /// <summary>
        /// Returns false for status 0, and true for direction 0 without touching the remembered
        /// values. Otherwise it returns true when the number differs from the remembered one or the
        /// weight exceeds the remembered weight, and then remembers both: "A" weight 5 gives true,
        /// "A" 5 again false, "A" 7 true, "B" 3 true.
        /// </summary>
        public bool IsNeedSave(uint weight, int direction, string carNo, uint status)
        {
            if (status == 0)
            {
                return false;
            }
            if (direction == 0)
            {
                return true;
            }
            if (_oldCarNo != carNo || weight > _oldWeight)
            {
                _oldWeight = weight;
                _oldCarNo = carNo;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Needs at least one active node. When the oldest and newest nodes share a timestamp, the
        /// given direction is returned; otherwise a top that grew from oldest to newest gives -1,
        /// an equal top 0 and a smaller top 1.
        /// </summary>
        public int GetDirection(int direction)
        {
            if (first.time == last.time)
            {
                return direction;
            }
            if (first.position.top < last.position.top)
            {
                return -1;
            }
            if (first.position.top == last.position.top)
            {
                return 0;
            }
            return 1;
        }

        public Bitmap Add(uint key, Library.TZoneResult result, string carNo, ref ImageInfo2 value)
        {
            try
            {
                lock (syncLockObject)
                {
                    // At most one node, the oldest active one, is retired per call, and only once
                    // it is older than two minutes.
                    if (first != null)
                    {
                        if (first.IsOutdated())
                        {
                            MoveToEmptyPages(first);
                        }
                    }

                    ImageInfo newInfo;
                    // Free nodes are used first. After the head is taken, the free list's tail is
                    // cleared when the list empties; otherwise the new head loses its back link.
                    if (emptyPagesFirst != null)
                    {
                        newInfo = emptyPagesFirst;
                        emptyPagesFirst = emptyPagesFirst.next;

                        if (emptyPagesFirst == null)
                        {
                            emptyPagesLast = null;
                        }
                        else
                        {
                            emptyPagesFirst.prev = null;
                        }

                        newInfo.Refresh(key, carNo, result);

                        if (last == null)
                        {
                            // Буфер пустой
                            newInfo.prev = newInfo.next = null;
                            first = last = newInfo;
                        }
                        else
                        {
                            last.next = newInfo;
                            newInfo.prev = last;
                            newInfo.next = null;

                            last = newInfo;
                        }
                    }
                    else
                    {
                        // Below the cap, a fresh node with a new stream is appended; at or above
                        // it, the oldest active node is moved to the tail and reused, and with no
                        // active node the frame is not stored and null is returned.
                        if (currentBufferSize < maxSize)
                        {
                            newInfo = new ImageInfo(key, carNo, result);

                            if (last == null)
                            {
                                // Буфер пустой
                                first = last = newInfo;
                            }
                            else
                            {
                                last.next = newInfo;
                                newInfo.prev = last;
                                last = newInfo;
                            }
                            newInfo.stream = new MemoryStream(initStreamSize);
                        }
                        else
                        {
                            if (first == null)
                            {
                                return null;
                            }

                            newInfo = first;
                            first = first.next;
                            first.prev = null;
                            newInfo.Refresh(key, carNo, result);

                            last.next = newInfo;
                            newInfo.prev = last;
                            newInfo.next = null;

                            last = newInfo;
                        }
                    }
                    // Capacity is subtracted before encoding and added back after it, so the total
                    // changes only by how much this node's stream grew: a reused 65,536-byte
                    // stream that keeps that size leaves the total unchanged.
                    currentBufferSize -= newInfo.stream.Capacity;

                    Bitmap cloneBtm;
                    // Builds a bitmap from the raw frame and encodes it into the node's stream
                    // with the dispatcher's codec and parameters. It then decodes the stream
                    // again, so the returned clone shows the frame as stored and does not depend
                    // on the stream.
                    using (Bitmap bmp = BL.DominationUtils.BitmapCreator.CreateBitmapUncompressed(ref value))
                    {
                        bmp.Save(newInfo.stream, StoreImagesDispatcher.ParamCarCodec,
                                     StoreImagesDispatcher.ParamCarEncoder);
                        newInfo.stream.Position = 0;
                        using (var newBitmap = (Bitmap)Image.FromStream(newInfo.stream))
                        {
                            cloneBtm = (Bitmap)newBitmap.Clone();
                        }
                    }
                    currentBufferSize += newInfo.stream.Capacity;

                    return cloneBtm;
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and reported as null; the lock statement releases the lock
                // on the way out.
                Log.AddString("Неуловимое NullReferenceExeption");
                Log.Add(e);
                return null;
            }
        }

        /// <summary>
        /// Linear search of the active list from oldest to newest; free nodes are not searched.
        /// Returns a decoded copy of the frame, or null when no active node has the key.
        /// </summary>
        public Bitmap this[uint key]
        {
            get
            {
                ImageInfo current = first;
                lock (syncLockObject)
                    while (current != null)
                    {
                        if (current.key == key)
                        {
                            current.stream.Position = 0;
                            using (Bitmap temp = new Bitmap(current.stream))
                            {
                                return (Bitmap)temp.Clone();
                            }
                        }
                        current = current.next;
                    }
                return null;
            }
        }
        /// <summary>
        /// Closes the stream of every node in both lists and empties both lists; each node must
        /// have a stream.
        /// </summary>
        public void Dispose()
        {
            ImageInfo current = first;
            while (current != null)
            {
                current.stream.Close();
                current = current.next;
            }
            first = null;
            last = null;

            current = emptyPagesFirst;
            while (current != null)
            {
                current.stream.Close();
                current = current.next;
            }
            emptyPagesFirst = null;
            emptyPagesLast = null;

            currentBufferSize = 0;
        }
    }
}
