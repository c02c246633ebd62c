/*
 * Finds one FlatFrog infrared HID interface and wraps it in a connector that reads its reports,
 * then reconfigures a board for that device. InitDevice must run before
 * InitBoardAndGetModeInputSource and before any ButtonPress subscription, because both only reach
 * the connector once it exists. Binding the board removes the eraser gesture filter and installs
 * the mixed writing mode. It then swaps in an eraser-size function: ids of 256 and above, which
 * the connector gives its touches, are sized from contact width and height, and lower ids fall
 * back to the algorithm captured just before the swap.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Cvte.Mcu;
using Cvte.Paint.Framework;
using Cvte.Paint.Framework.Settings;
using Cvte.Paint.Inks;
using Cvte.Paint.Inks.FourSidesInfraredBlackboard;
using Cvte.Paint.Inks.HighPrecision.Erasing;
using Cvte.Paint.Settings;
using Cvte.Windows.Input;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard.FlatFrogFourSidesInfrared
{
    /// <summary>
    /// 此平板要求全新的红外交互逻辑：平板任何时间下触摸点按下都响应书写，无论是双侧屏幕哪一面，也无论是否认为有手在靠近屏幕。
    /// 此红外交互适配器 <see cref="FlatFrogFourSidesInfraredBlackboardDeviceConnector"/> 使用独立的协议，需要完全的兼容。
    /// </summary>
    public class FlatFrogFourSidesInfraredBlackboardDeviceAdapter : IBlackboardDeviceAdapter
    {
        /// <summary>
        /// Null until InitDevice. When no device matches, it holds a connector built with a null
        /// name, which opens no stream and never reads.
        /// </summary>
        FlatFrogFourSidesInfraredBlackboardDeviceConnector? _deviceConnector;
        
        /// <inheritdoc />
        public event EventHandler<BlackboardButtonEventArgs>? ButtonPress
        {
            // Forwards straight to the connector. A handler added while _deviceConnector is null
            // is not stored anywhere, so it will never fire even after InitDevice.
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
            var usbIds = McuHunter.FindAll();
            // Takes the first device with this vendor and product id whose key contains the given
            // interface fragment, compared case-insensitively. If none matches, usbId is null and
            // the connector gets a null name.
            var usbId = usbIds.FirstOrDefault(x => x.Pid == 0xF33
                                                && x.Vid == 0x1FF7
                                                && x.Key.IndexOf("mi_00&col02", StringComparison.OrdinalIgnoreCase) > -1);
            _deviceConnector = new FlatFrogFourSidesInfraredBlackboardDeviceConnector(usbId?.DeviceName);
        }
        
        /// <inheritdoc />
        public IModeInputSourceWithNotify? InitBoardAndGetModeInputSource(Blackboard blackboard)
        {
            // The board's eraser gesture filter is removed before the mode and eraser settings are
            // replaced.
            Cvte.Paint.Framework.BoardFilterProvider.RemoveFilter<Cvte.Paint.EraserGestureFilter>(blackboard.Board);
            
            blackboard.Board.Mode = new FourSidesInfraredBlackboardMixMode(new SoftPenInputFromBoardWritingModeForMixMode());
            
            new Generation6OrCompatibleDeviceEraserSizeBoardInitializer().Initialize(blackboard.Board);
            // Captured before the assignment below. If it were read afterwards, the new function
            // would call itself for ids below 256.
            var primaryScreenGetEraserSizeAlgorithm = blackboard.Board.GetSettings<EraserGestureSettings>().GetEraserSizeAlgorithm;
            
            // Only ids of 256 and above reach the width and height branch. The connector adds 256
            // to every device touch id, so all of its touches are sized here.
            var func = new Func<DeviceInputEventArgs, Mode?, Size?>((arg, mode) =>
            {
                // 触摸点和笔，使用主屏的橡皮大小计算方式
                if (arg.Id < 256)
                {
                    return primaryScreenGetEraserSizeAlgorithm(arg, mode);
                }
                
                // 白笔橡皮大小计算方式
                var stylusPoint = arg.GetStylusPoints().First();
                if (stylusPoint.HasProperty(StylusPointProperties.Width) && stylusPoint.HasProperty(StylusPointProperties.Height))
                {
                    var propertyInfo = stylusPoint.Description.GetPropertyInfo(StylusPointProperties.Width);
                    // Converts device width units to board units and halves the result, matching
                    // the connector, which maps X onto half the board width. Example: value 100,
                    // Maximum 1000, ActualWidth 1920 and scale 1 give 100*1920/1000/1/2 = 96.
                    var performanceComputeValueX = stylusPoint.GetPropertyValue(StylusPointProperties.Width)
                                                 * blackboard.Board.ActualWidth
                                                 / propertyInfo.Maximum
                                                 / blackboard.Board.ContentScaleX / 2;
                    
                    var propertyInfo2 = stylusPoint.Description.GetPropertyInfo(StylusPointProperties.Height);
                    var performanceComputeValueY = stylusPoint.GetPropertyValue(StylusPointProperties.Height)
                                                 * blackboard.Board.ActualHeight
                                                 / propertyInfo2.Maximum
                                                 / blackboard.Board.ContentScaleY;

                    var desiredWidth = performanceComputeValueX;
                    var desiredHeight = performanceComputeValueY;
                    // Forces height = 1.5 × width by enlarging whichever side is short. Width 96
                    // with height 100 gives height 144. Width 96 with height 200 gives width
                    // 133.3.
                    if (desiredHeight < 1.5 * desiredWidth)
                    {
                        desiredHeight = 1.5 * desiredWidth;
                    }
                    else
                    {
                        desiredWidth = desiredHeight / 1.5;
                    }

                    // The floor is the default eraser size converted into content units. Only the
                    // width is compared, and when it falls short the whole minimum replaces both
                    // sides.
                    var minimumEraserSize = new Size(
                                                EraserSettings.DefaultEraserSize.Width / blackboard.Board.ContentScaleX,
                                                EraserSettings.DefaultEraserSize.Height / blackboard.Board.ContentScaleY);
                    if (desiredWidth < minimumEraserSize.Width)
                        return minimumEraserSize;

                    return new Size(desiredWidth, desiredHeight);
                }

                // Points without width and height get the default size unscaled, unlike the
                // content-scaled minimum above.
                return EraserSettings.DefaultEraserSize;
            });
            // The function is replaced for the whole board, so it covers every input source on it,
            // not only this device.
            blackboard.Board.GetSettings<EraserGestureSettings>().GetEraserSizeAlgorithm = func;
            
            // The board setup above is applied even when InitDevice was not called. In that case
            // this returns null.
            _deviceConnector?.UpdateBlackBoard(blackboard);
            return _deviceConnector?.ModeInputSource;
        }
    }
}
