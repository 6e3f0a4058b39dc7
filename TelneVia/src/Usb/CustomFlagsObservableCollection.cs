using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace TelneVia.Usb
{
    public partial class AS6031 : Chip
    {
        /// <summary>
        /// A UI-bindable list of facades; removing or replacing an entry disposes it and releases
        /// its shared references.
        /// </summary>
        public class CustomFlagsObservableCollection : ObservableCollection<CustomFlagFacade>
        {
            private Memory.MemoryGroup memoryGroup;

            /// <summary>
            /// Creates a new empty collection with a memory group.
            /// </summary>
            /// <param name="memoryGroup">The memory Group where the CustomFlagRegisters live in. Usually the action group of chip.</param>
            public CustomFlagsObservableCollection(Memory.MemoryGroup memoryGroup) : base()
            {
                this.memoryGroup = memoryGroup;
                CollectionChanged += (object s, NotifyCollectionChangedEventArgs e) => {
                    if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
                    {
                        // Disposing releases the facade's register and flag counts, which can
                        // remove them from the memory group.
                        foreach (CustomFlagFacade o in e.OldItems)
                            o.Dispose();
                    }
                };
            }

            /// <summary>
            /// Clearing raises a Reset without the old items, so they are disposed here first.
            /// </summary>
            protected override void ClearItems()
            {
                foreach (CustomFlagFacade o in this)
                    o.Dispose();
                base.ClearItems();
            }

            /// <summary>
            /// Fills the collection with all items found in the memory group given.
            /// </summary>
            /// <param name="memoryGroup">The memory group where the custom flags live in (usually the action group of the chip).</param>
            internal static CustomFlagsObservableCollection Scan(Memory.MemoryGroup memoryGroup)
            {
                CustomFlagsObservableCollection collection = new CustomFlagsObservableCollection(memoryGroup);
                // Builds one facade per existing flag; items that are not CustomFlagsRegister
                // throw on the null access and are skipped.
                foreach (var m in memoryGroup.items)
                {
                    try
                    {
                        var r = m as CustomFlagsRegister;
                        foreach (var f in r.Flags)
                        {
                            collection.Create(r.Address, f.Number);
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
                return collection;
            }

            /// <summary>
            /// Create a new flag reference and connect it to a new CustomFlagsRegister (Address: 0x27, Flag: 0x0) (if they do not exist, else use the exising one!).
            /// </summary>
            public CustomFlagFacade Create()
            {
                CustomFlagFacade flag = new CustomFlagFacade(memoryGroup);
                Add(flag);
                return flag;
            }

            /// <summary>
            /// Counters are not incremented, so scanning adds no references beyond the ones the
            /// registers already hold.
            /// </summary>
            private void Create(UInt16 addr, UInt16 number)
            {
                Add(new CustomFlagFacade(memoryGroup, addr, number));
            }

            public void Reload()
            {
                memoryGroup.Reload();
            }
        }
    }
}
