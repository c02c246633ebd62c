/*
 * Detects which board is connected and caches the answer for the life of the process, None
 * included. A HID device with vendor id 8183 and product id 3931 or 3932 wins. Otherwise the id
 * from McuHunter is matched against known product ids.
 */
using System.Linq;
using Cvte.Mcu;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard;

public static class FourSidesInfraredBlackboardDeviceHelper
{
    private static BlackboardDeviceType? _deviceType;

    public static BlackboardDeviceType GetDeviceType()
    {
        if (_deviceType != null)
        {
            return _deviceType.Value;
        }

        var list = HidDevices.GetDevices()
            .Select(x => new UsbId(x));

        if (list.Any(x => x.Vid == 8183 && (x.Pid == 3931 || x.Pid == 3932)))
        {
            _deviceType = BlackboardDeviceType.PushAndPullBlackboard;
        }
        else
        {
            var id = McuHunter.GetOrFindMcu();
            if (id != null)
            {
                // Product ids 3891 and 3878 map to the same type. Any other id, or no id at all,
                // gives None.
                if (id.Pid == 3920 && id.Vid == 8183)
                {
                    _deviceType = BlackboardDeviceType.FourSidesInfraredV2;
                }
                else if (id.Pid == 3891 && id.Vid == 8183)
                {
                    _deviceType = BlackboardDeviceType.FlatFrogFourSidesInfraredV1;
                }
                else if (id.Pid == 3878 && id.Vid == 8183)
                {
                    _deviceType = BlackboardDeviceType.FlatFrogFourSidesInfraredV1;
                }
                else
                {
                    _deviceType = BlackboardDeviceType.None;
                }
            }
            else
            {
                _deviceType = BlackboardDeviceType.None;
            }
        }

        return _deviceType.Value;
    }
}
