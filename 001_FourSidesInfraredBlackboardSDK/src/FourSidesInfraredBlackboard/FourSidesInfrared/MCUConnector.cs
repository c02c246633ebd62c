/*
 * Opens the MCU's HID interface for the chosen version and reads 64-byte packages on a background
 * task, piecing partial reads together. Each package header is decoded into a touch on the left or
 * right side, or a left or right button click. Touches are reported with coordinates normalised to
 * 0..1, width and height divided by 8, and ids offset by 256. All events fire on the reading
 * thread. Start reports false when the device is missing or cannot be opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Cvte.Mcu;
using Cvte.Windows.Native.Win32;
using Microsoft.Win32.SafeHandles;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard.FourSidesInfrared
{
    /// <summary>
    /// 连接 MCU 设备。
    /// </summary>
    public class MCUConnector
    {
        private FileStream _fileStream;
        private const int PackageLength = 64;

        public event EventHandler LeftButtonClick;
        public event EventHandler RightButtonClick;
        public event EventHandler<TouchEventArgs> Touch;

        public bool Start(MCUVersion version)
        {
            const uint GenericRead = 0x80000000;
            const uint GenericWrite = 0x40000000;

            // V2 selects one product id. V1, and any other value, take the other.
            int pid = version == MCUVersion.V2 ? 0xF50 : 0xF26;

            var usbIds = McuHunter.FindAll();
            // SingleOrDefault throws if more than one device matches.
            var usbId = usbIds.SingleOrDefault(x => x.Vid == 0x1FF7 && x.Pid == pid && x.Key.IndexOf("mi_00&col03", StringComparison.OrdinalIgnoreCase) > -1);
            if (usbId == null)
                return false;

            // The SafeFileHandle owns the native handle, and the FileStream built on it takes over
            // that handle.
            var handle = new SafeFileHandle(Kernel32.CreateFile(
                    usbId.DeviceName,
                    GenericRead | GenericWrite,
                    FileShareMode.Read | FileShareMode.Write,
                    IntPtr.Zero,
                    FileCreationDisposition.OpenExisting,
                    0,
                    IntPtr.Zero),
                true);

            if (handle.IsInvalid)
                return false;

            _fileStream = new FileStream(handle, FileAccess.ReadWrite);

            DoWork();

            return true;
        }

        private void DoWork()
        {
            Task.Run(async () =>
            {
                var buffer = new byte[PackageLength];
                // Partial reads accumulate until 64 bytes are in. Each read asks only for the
                // remainder, so the buffer is never overrun.
                int received = 0;
                while (true)
                {
                    var i = await _fileStream.ReadAsync(buffer, received, PackageLength - received);
                    received += i;

                    if (received != PackageLength)
                    {
                        continue;
                    }

                    ProcessPackage(buffer);
                    received = 0;
                }
                // ReSharper disable once FunctionNeverReturns
            });
        }

        private bool ProcessPackage(byte[] package)
        {
            // 校验
            if (package[0] == 0xfa)
            {
                // Reads bytes 1 and 2 as a little-endian Int16, with byte 1 low and byte 2 high.
                // Byte 1 = 0 and byte 2 = 1 give 0x100, a left touch. Bytes 1 and 1 give 0x101,
                // the left button. Anything else returns false.
                switch (BitConverter.ToInt16(package, 1))
                {
                    case 0x100:
                        OnTouch(package, TouchRegion.LeftBoard);
                        return true;
                    case 0x200:
                        OnTouch(package, TouchRegion.RightBoard);
                        return true;
                    case 0x101:
                        OnLeftButton();
                        return true;
                    case 0x201:
                        OnRightButton();
                        return true;
                }
            }

            return false;
        }

        private void OnTouch(byte[] data, TouchRegion region)
        {
            var temp = new List<TouchData>();
            var pinnedArray = GCHandle.Alloc(data, GCHandleType.Pinned);
            // 读取6个点
            for (var i = 3; i < 63; i += 10)
            {
                var packet = (TouchData)Marshal.PtrToStructure(Marshal.UnsafeAddrOfPinnedArrayElement(data, i),
                                                               typeof(TouchData));
                if (packet.ID != 0xff)
                    temp.Add(packet);
            }

            pinnedArray.Free();

            foreach (var item in temp)
            {
                // Normalised to 0..1 rather than board pixels, unlike the FlatFrog connector.
                var x = item.X / 32767.0;
                var y = item.Y / 32767.0;

                // 这里除以8,得到公式：w*(2^c)=实际触摸的宽度寸，其中c为aa 11 12 13 对应宽高数据的最大值，w为aa 11 12 13 协议值。
                // 以当前受测机器汇报的 aa 12 坐标系，计算出来的 w 和 h 是正确的。
                var w = (ushort)(item.W / 8.0);
                var h = (ushort)(item.H / 8.0);

                // Status is passed through unchanged.
                Touch?.Invoke(this, new TouchEventArgs(x, y, w, h, region, item.ID + 256, item.Status));
            }
        }

        private void OnLeftButton()
        {
            // Raised with null event arguments.
            LeftButtonClick?.Invoke(this, null);
        }

        private void OnRightButton()
        {
            RightButtonClick?.Invoke(this, null);
        }
    }
}
