using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVia.Usb
{
    public partial class AS6031 : Chip
    {

        public partial class Memory
        {
            /// <summary>
            /// Combines memory elements of type Memory for reading and writing via the USB in the most efficient way.<br/>
            /// The data is extracted from the memory elements by read/write from/to cluster, while having the advantage that we do not have to
            /// read/write a large block if only single bytes actually are used.
            /// </summary>
            public partial class MemoryGroup
            {
                private class Chunk
                {
                    /// <summary>
                    /// Byte offsets into device memory, end exclusive; device addresses are in
                    /// 4-byte words, so a chunk spanning words 0x10..0x13 has start 64, end 80 and
                    /// len 16.
                    /// </summary>
                    public uint start, end;
                    public ushort len { get { return (ushort)(end - start); } }
                    public byte[] data;
                }

                public void Clear()
                {
                    lock (items)
                    {
                        items.Clear();
                        isDirty = true;
                    }
                }

                /// <summary>
                /// <para>
                /// Load data from device and stores it in cluster, than gets values from cluster and apply it to all memory items saved in items.<br/>
                /// Overwrites all values in the items collection.<br/>
                /// This call blocks until all data is loaded.
                /// </para>
                /// </summary>
                /// <remarks>
                /// Reading large memory regions might take some time.
                /// </remarks>
                public void Reload()
                {
                    lock (items)
                    {
                        if (isDirty)
                        {
                            // save all memory items into managable clusters of dense values
                            CreateCluster();
                        }

                        // read all data from the device into the cluster data
                        foreach (Chunk c in cluster)
                        {
                            // Chunk start is a byte offset, so it is divided by 4 to give the word
                            // address the device expects.
                            c.data = device.Read((ushort)(c.start / 4), c.len);
                        }

                        // apply all data from the cluster data to the memory items
                        foreach (Memory m in items)
                        {
                            // find matching chunk for this memory item
                            foreach (Chunk c in cluster)
                            {
                                // The first chunk that covers the item wins; an item outside every
                                // chunk keeps its old value.
                                if (IsMemoryInChunk(m, c))
                                {
                                    // chunk has all required data for this memory item
                                    int startOfData = (int)(m.address * 4 - c.start);
                                    // Item addresses are in words and chunk offsets in bytes: an
                                    // item at word 0x12 in a chunk starting at byte 64 begins 8
                                    // bytes into the chunk data.
                                    byte[] data = c.data.Skip(startOfData).Take(m.length).ToArray();
                                    // apply data from the chunk to the memory item
                                    m.Read(data);
                                    break;
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Get all values from the items collection and store it in the cluster
                /// than writes all memory sections from the cluster to the device.<br/>
                /// This call blocks until all data is send.
                /// </summary>
                public void Commit()
                {
                    lock (items)
                    {
                        if (isDirty)
                        {
                            // save all memory items into managable clusters of dense values
                            CreateCluster();
                        }
                        // Checking only the first chunk assumes all chunks got data together,
                        // either from an earlier Reload or from this allocation.
                        if (cluster.Count() > 0 && cluster[0].data == null)
                        {
                            foreach (Chunk c in cluster)
                            {
                                // Fresh buffers are zeroed, so any bytes in a chunk that no item
                                // covers are written to the device as zero.
                                c.data = new byte[c.len];
                            }
                        }

                        // get the data from all memory items
                        foreach (Memory m in items)
                        {
                            // find matching cluster for this memory item
                            foreach (Chunk c in cluster)
                            {
                                if (IsMemoryInChunk(m, c))
                                {
                                    // cluster has all required data for this memory item
                                    int startOfData = (int)(m.address * 4 - c.start);
                                    byte[] data = m.GenData();
                                    // apply data from the memory item to the cluster
                                    c.data.InsertBytes(data, startOfData);
                                    break;
                                }
                            }
                        }

                        // write all data from the cluster data to the device
                        foreach (Chunk c in cluster)
                        {
                            // Each chunk goes out as one block write, so only one transfer per
                            // chunk is needed and bytes between chunks are not touched.
                            device.Write((ushort)(c.start / 4), c.data, 0xFFFF);
                        }
                        // The pending-change marks are cleared only once every write has run.
                        foreach (Memory m in items)
                            if (m is ConfigurationRegisterMemory)
                                (m as ConfigurationRegisterMemory).IsDirty = false;
                    }
                }

                [Obsolete]
                public DWord[] GetItems()
                {
                    return GenData<DWord>();
                }

                /// <summary>
                /// Returns a snapshot taken under the lock; later changes to the group do not show
                /// up in the returned array.
                /// </summary>
                internal T[] GenData<T>() where T : Memory
                {
                    List<T> r = new List<T>();
                    lock (items)
                    {
                        foreach (Memory m in items)
                        {
                            if (m is T)
                                r.Add((T)m);
                        }
                    }
                    return r.ToArray();
                }

                /// <summary>
                /// Replaces the whole content with the given items; Clear takes the same lock
                /// first, so another thread could slip in between the two steps.
                /// </summary>
                internal void Read<T>(T[] data) where T : Memory
                {
                    Clear();
                    lock (items)
                    {
                        foreach (T m in data)
                        {
                            items.Add(m);
                        }
                        isDirty = true;
                    }
                }

                private void DWord_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
                {
                    var dword = (DWord)sender;
                    // Only an address change alters the chunk layout, so only that forces a
                    // rebuild on the next Reload or Commit.
                    if (dword != null && e.PropertyName == "Address")
                    {
                        lock (items)
                        {
                            isDirty = true;
                        }
                    }
                    return;
                }
            }
        }
    }
}
