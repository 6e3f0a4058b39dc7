using System;
using System.Collections.Generic;
using System.Linq;
using TelviTia.Data;

namespace TelneVia.Usb
{
    public partial class AS6031 : Chip
    {

        /// <summary>
        /// This class is a container for a combined customflagregister and flag object.
        /// Every instance, has its own Register (CustomFlagRegister) and its own flag (CustomFlag).
        /// The references that are shared with other Facades are managed internaly in the register and the flag objects:
        /// The register and flag object will be merged with other facades, if the register has the same address or the flag has the same number.
        /// Note that if you want to change the values of the register or the flag, then you get only updated in every facade.
        /// </summary>
        public class CustomFlagFacade : ConnectableBindableBase, IDisposable
        {
            /// <summary>
            /// The register that is used by this facade.
            /// </summary>
            private CustomFlagsRegister register;
            /// <summary>
            /// The flag that is used by this facade.
            /// </summary>
            private CustomFlag flag;
            /// <summary>
            /// Owns the register items; facades add and remove their registers here.
            /// </summary>
            private Memory.MemoryGroup memoryGroup;

            /// <summary>
            /// This is the Name of the register used by this facade.
            /// </summary>
            public string RegisterName
            {
                get { return register?.Name; }
                set { if (register != null) register.Name = value; }
            }
            /// <summary>
            /// This is the DisplayName of the register used by this facade.
            /// </summary>
            public string RegisterDisplayName
            {
                get { return register?.DisplayName; }
                set { if (register != null) register.DisplayName = value; }
            }
            /// <summary>
            /// This is the Address of the register used by this facade. 
            /// </summary>
            public ushort RegisterAddress
            {
                // 0 means no register is connected; connectRegister treats address 0 as disconnect
                // only.
                get { return register == null ? (ushort) 0 : register.Address; }
                set { lock (memoryGroup.items) connectRegister(value); }
            }

            /// <summary>
            /// This is the Number of the flag used by this facade. If an invalid number (>31) is been set, then the flag is disconnected.
            /// </summary>
            public ushort Number
            {
                // Returns 0 when no flag is connected, which cannot be told apart from a real bit
                // 0.
                get { return flag == null ? (ushort) 0 : flag.Number; }
                set { lock (memoryGroup.items) connectFlag(value); }
            }
            /// <summary>
            /// This is the Name of the flag used by this facade.
            /// </summary>
            public string Name
            {
                get { return flag?.Name; }
                set { if (flag != null) flag.Name = value; }
            }
            /// <summary>
            /// This is the DisplayName of the flag used by this facade.
            /// </summary>
            public string DisplayName
            {
                get { return flag?.DisplayName; }
                set { if (flag != null) flag.DisplayName = value; }
            }
            /// <summary>
            /// This is used to invert the value of the flag. That way you do not have to change the GUI.
            /// </summary>
            public bool InterpretAs
            {
                get { return flag == null ? true : flag.InterpretAs; }
                set { if (flag != null) flag.InterpretAs = value; }
            }
            /// <summary>
            /// This is the value of the flag, interpreted through the member InterpretAs.
            /// </summary>
            public bool Value
            {
                get { return flag == null ? false : flag.Value; }
            }

            public bool IsRegisterValid
            {
                get { return register != null; }
            }

            public bool IsFlagValid
            {
                get { return flag != null; }
            }

            /// <summary>
            /// Create a new CustomFlagReference and assign it a register (address: 0x27, flag number: 0x0) within the given memory Item or memory group
            /// </summary>
            /// <param name="memoryGroup">The memeory Item, that is used to register events and manage the memory in this facade</param>
            public CustomFlagFacade(Memory.MemoryGroup memoryGroup) : base()
            {
                // Connects to register 0x27 and bit 0, sharing them if they already exist.
                if (memoryGroup == null)
                    throw new ArgumentNullException();
                this.memoryGroup = memoryGroup;
                init();
                RegisterAddress = 0x27;
                Number = 0;
            }

            /// <summary>
            /// Create a new CustomFlagReference and assign it to a register at the given address and a flag with the given number.
            /// </summary>
            /// <param name="memoryGroup">The memory item or group, that is used to manage the memory and to register events</param>
            /// <param name="addr">The address of the register</param>
            /// <param name="n">The number of the flag</param>
            internal CustomFlagFacade(Memory.MemoryGroup memoryGroup, ushort addr, ushort n, bool incrementReferenceCounters = false)
            {
                if (memoryGroup == null)
                    throw new ArgumentNullException();
                this.memoryGroup = memoryGroup;
                init();
                // Both connect calls add to the shared counters; unless incrementing is asked for,
                // the counts are undone so this facade is not counted as an owner.
                init(addr, n, incrementReferenceCounters);
            }


            private void init()
            {
                Connect("RegisterName", "register");
                Connect("RegisterDisplayName", "register");

                Connect("Name", "flag");
                Connect("DisplayName", "flag");
                Connect("InterpretAs", "flag");
                Connect("Value", "flag");
            }

            internal void init(ushort addr, ushort n, bool incrementReferenceCounters = false)
            {
                lock (memoryGroup.items)
                {
                    connectRegister(addr);
                    connectFlag(n);
                    if (incrementReferenceCounters == false)
                    {
                        if (register != null)
                            register.referenceCount--;
                        if (flag != null)
                            flag.referenceCount--;
                    }
                }
            }

            /// <summary>
            /// Destructor: call dispose to remove itself from its CustomFlagsRegister (automatically by garbage collection).
            /// This removes automatically the reference to the register and the flag in the facade. A flag or register is
            /// only then deleted, if the reference counter comes to 0.
            /// </summary>
            ~CustomFlagFacade()
            {
                // The finalizer runs on the finalizer thread; Dispose takes the memory group's lock.
                Dispose();
            }

            /// <summary>
            /// Clean up (removes itself within referenced register). If a register is been created new with this facade, then the 
            /// created register is stored withing the memory item. New merges with an existing register are NOT deleted with the dispose function.
            /// This is done by the memory group destructor or manually.
            /// NOTICE: a memory group is cleared, when loading a new configuration register from the chip! So the memory group MUST be managed by
            /// the programmer!
            /// The CustomFlagFacade only holds the references to the data structures inside the memory group, but does not manage the references
            /// itself!
            /// </summary>
            public void Dispose()
            {
                if (register == null)
                    return;
                // The shared counts and the memory group change only under the group's lock.
                lock (memoryGroup.items)
                    disconnectRegister();
            }

            private void disconnectRegister()
            {
                if (register == null)
                    return;
                // The flag is released first because disconnecting it needs the register to remove
                // itself from.
                disconnectFlag();
                Disconnect("RegisterName", register, "Name");
                Disconnect("RegisterDisplayName", register, "DisplayName");
                Disconnect("RegisterAddress", register, "Address");
                register.referenceCount--;
                // The last user takes the register out of the memory group, so it is no longer
                // read or written.
                if (register.referenceCount <= 0)
                {
                    memoryGroup.Remove(register);
                }
                SetProperty(ref register, null, nameof(register));
            }

            private void connectRegister(ushort address)
            {
                // Reconnecting to the same address is a no-op, which keeps the reference count
                // from rising.
                if (register != null && RegisterAddress == address)
                    return;
                disconnectRegister();
                if (address != 0)
                {
                    CustomFlagsRegister reg = null;
                    foreach (var m in memoryGroup.items)
                    {
                        try
                        {
                            // A non-register item gives null here; the null access throws and the
                            // catch skips that item.
                            var r = m as CustomFlagsRegister;
                            if (r.Address == address)
                            {
                                reg = r;
                                r.referenceCount++;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                    if (reg == null)
                    {// memory item nor found, create new one!
                        // A new register starts with a count of 1 for this facade.
                        reg = new CustomFlagsRegister(memoryGroup.device, address);
                        memoryGroup.Add(reg);
                    }
                    Connect("RegisterName", reg, "Name");
                    Connect("RegisterDisplayName", reg, "DisplayName");
                    Connect("RegisterAddress", reg, "Address");
                    SetProperty(ref register, reg, nameof(register));
                }
            }

            private void disconnectFlag()
            {
                if (flag == null)
                    return;
                Disconnect("Number", flag, "Number");
                Disconnect("Name", flag, "Name");
                Disconnect("DisplayName", flag, "DisplayName");
                Disconnect("InterpretAs", flag, "InterpretAs");
                Disconnect("Value", flag, "Value");
                flag.referenceCount--;
                // The flag is removed from the register only when no facade still uses it.
                if (flag.referenceCount <= 0)
                {
                    register.RemoveFlag(flag);
                }
                SetProperty(ref flag, null, nameof(flag));
            }

            private void connectFlag(ushort number)
            {
                // A flag needs a register, so setting Number does nothing while no register is
                // connected.
                if (register == null)
                    return;
                if (flag != null && Number == number)
                    return;
                disconnectFlag();
                CustomFlag newFlag = null;
                foreach (var f in register.Flags)
                {
                    if (f.Number == number)
                    {
                        newFlag = f;
                        f.referenceCount++;
                        break;
                    }
                }
                if (newFlag == null)
                {// no flag found, create new one!
                    newFlag = new CustomFlag();
                    newFlag.Number = number;
                    // AddFlag refuses numbers above 31, so such a flag is connected to this facade
                    // but never read from the register.
                    register.AddFlag(newFlag);
                }
                Connect("Number", newFlag, "Number");
                Connect("Name", newFlag, "Name");
                Connect("DisplayName", newFlag, "DisplayName");
                Connect("InterpretAs", newFlag, "InterpretAs");
                Connect("Value", newFlag, "Value");
                SetProperty(ref flag, newFlag, nameof(flag));
            }
        }

    }
}
