/*
 * Finds the board's HID controller by vendor and product ID, wraps it in the FlatFrog connector,
 * and passes on that connector's button events and mode input source. InitDevice has to run first.
 * Handlers added before it are dropped, not queued. Until then InitBoardAndGetModeInputSource
 * gives null.
 */
using System;
using System.Linq;
using Cvte.Mcu;
using FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard.FlatFrogFourSidesInfrared;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard.PushAndPullBlackboard
{
    /// <summary>
    /// 推拉黑板的适配器：设备发送与 <see cref="FlatFrogFourSidesInfraredBlackboardDeviceConnector"/> 相同的 64 字节 0xFA 报文。
    /// </summary>
    public class PushAndPullBlackboardDeviceAdapter : IBlackboardDeviceAdapter
    {
        /// <summary>
        /// Null until InitDevice runs; until then ButtonPress subscriptions are dropped.
        /// </summary>
        FlatFrogFourSidesInfraredBlackboardDeviceConnector? _deviceConnector;

        /// <inheritdoc />
        public event EventHandler<BlackboardButtonEventArgs>? ButtonPress
        {
            add
            {
                if (_deviceConnector != null)
                {
                    _deviceConnector.ButtonPress += value;
                }
            }
            remove
            {
                if (_deviceConnector != null)
                {
                    _deviceConnector.ButtonPress -= value;
                }
            }
        }

        /// <inheritdoc />
        public void InitDevice()
        {
            // The same device that FourSidesInfraredBlackboardDeviceHelper recognises as this board.
            var usbId = McuHunter.FindAll().FirstOrDefault(x => x.Vid == 0x1FF7 && (x.Pid == 0xF5B || x.Pid == 0xF5C));
            // If no HID device matches, usbId is null and the connector gets a null device name.
            // Each call builds a new connector, so handlers added earlier stay on the previous
            // one.
            _deviceConnector = new FlatFrogFourSidesInfraredBlackboardDeviceConnector(usbId?.DeviceName);
        }

        /// <inheritdoc />
        public IModeInputSourceWithNotify? InitBoardAndGetModeInputSource(Blackboard blackboard)
        {
            // The board is handed over before the input source is read. Both steps do nothing
            // while the connector is null.
            _deviceConnector?.UpdateBlackBoard(blackboard);
            return _deviceConnector?.ModeInputSource;
        }
    }
}
