/*
 * Detects which blackboard hardware is attached and caches the answer in a static nullable field,
 * so probing happens once per process, even when the result is None. A HID device with the listed
 * vendor and either listed product ID is checked first and wins. Otherwise the MCU that McuHunter
 * reports decides, and an unknown or missing MCU gives None.
 */
using System.Linq;
using Cvte.Mcu;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard
{
    public static class FourSidesInfraredBlackboardDeviceHelper
    {
        private static BlackboardDeviceType? CurrentDeviceType;

        public static BlackboardDeviceType GetDeviceType()
        {
            if (CurrentDeviceType.HasValue)
            {
                return CurrentDeviceType.Value;
            }

            if (HidDevices.GetDevices().Select(x => new UsbId(x)).Any(x => x.Vid == 0x1FF7 && x.Pid is 0xF5B or 0xF5C))
            {
                CurrentDeviceType = BlackboardDeviceType.PushAndPullBlackboard;
            }
            else
            {
                UsbId? mcuId = McuHunter.GetOrFindMcu();
                if (mcuId != null)
                {
                    if (mcuId.Pid == 0xF50 && mcuId.Vid == 0x1FF7)
                    {
                        CurrentDeviceType = BlackboardDeviceType.FourSidesInfraredV2;
                    }
                    else if (mcuId.Pid == 0xF33 && mcuId.Vid == 0x1FF7 || mcuId.Pid == 0xF26 && mcuId.Vid == 0x1FF7)
                    {
                        CurrentDeviceType = BlackboardDeviceType.FlatFrogFourSidesInfraredV1;
                    }
                    else
                    {
                        CurrentDeviceType = BlackboardDeviceType.None;
                    }
                }
                else
                {
                    CurrentDeviceType = BlackboardDeviceType.None;
                }
            }
            return CurrentDeviceType.Value;
        }
    }
}
