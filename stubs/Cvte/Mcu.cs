// Small working replacement for the parts of the Cvte.Mcu and Cvte.IO libraries that the programs
// call, which no registry serves. HID enumeration hands on to the HidSharp package.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cvte.Windows.Native.Win32;
using HidSharp;
using Microsoft.Win32.SafeHandles;

namespace Cvte.Mcu
{
    public static class HidDevices
    {
        public static IEnumerable<HidDevice> GetDevices()
        {
            return DeviceList.Local.GetHidDevices();
        }
    }

    /// <summary>
    /// One HID device interface. Its device path serves as both Key and DeviceName.
    /// </summary>
    public class UsbId
    {
        public UsbId(HidDevice device)
        {
            Vid = device.VendorID;
            Pid = device.ProductID;
            Key = device.DevicePath;
            DeviceName = device.DevicePath;
        }

        public int Vid { get; }
        public int Pid { get; }
        public string Key { get; }
        public string DeviceName { get; }
    }

    public static class McuHunter
    {
        private const int McuVendorId = 0x1FF7;
        private static UsbId? _mcu;

        public static IEnumerable<UsbId> FindAll()
        {
            return HidDevices.GetDevices().Select(x => new UsbId(x)).ToList();
        }

        /// <summary>
        /// The board's controller, the first HID device of its vendor; once found it is kept.
        /// </summary>
        public static UsbId? GetOrFindMcu()
        {
            return _mcu ??= FindAll().FirstOrDefault(x => x.Vid == McuVendorId);
        }
    }
}

namespace Cvte.IO
{
    /// <summary>
    /// Reads and writes the HID device at a device path, opened for shared reading and writing.
    /// </summary>
    public class HidStream : FileStream
    {
        private const uint GenericRead = 0x80000000;
        private const uint GenericWrite = 0x40000000;

        public HidStream(string deviceName)
            : base(new SafeFileHandle(Kernel32.CreateFile(deviceName, GenericRead | GenericWrite,
                FileShareMode.Read | FileShareMode.Write, System.IntPtr.Zero,
                FileCreationDisposition.OpenExisting, 0, System.IntPtr.Zero), true), FileAccess.ReadWrite)
        {
        }
    }
}
