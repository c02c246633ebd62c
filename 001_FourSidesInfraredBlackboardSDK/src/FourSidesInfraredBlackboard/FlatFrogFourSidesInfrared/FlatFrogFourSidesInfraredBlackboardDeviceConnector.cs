/*
 * Reads fixed 64-byte reports from a FlatFrog HID device on a background task that starts in the
 * constructor and never stops. Touch reports hold six 10-byte records. Each record is mapped onto
 * the left or right half of the current slide and fed as down, move or up into ModeInputSource on
 * the board's dispatcher. Button reports raise ButtonPress on the reading thread. Touches are
 * dropped until UpdateBlackBoard has supplied the board and created the input source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Cvte.IO;
using Cvte.Mcu;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard.FlatFrogFourSidesInfrared
{
    internal class FlatFrogFourSidesInfraredBlackboardDeviceConnector 
    {
        /// <summary>
        /// Every read must return exactly this many bytes. Shorter reads are thrown away rather
        /// than pieced together.
        /// </summary>
        const int DataSize = 64; 
        private Blackboard? _blackboard;
        /// <summary>
        /// Passed unchanged to BlackboardModeInputSource in UpdateBlackBoard. Nothing in this class
        /// changes them.
        /// </summary>
        private int _maxWidth = 10986;
        private int _maxHeight = 11925;
        /// <summary>
        /// Slide size truncated to int and captured only in UpdateBlackBoard. A later slide resize
        /// is not seen until that method is called again.
        /// </summary>
        private int _boardWidth;
        private int _boardHeight;
        private readonly HidStream? _stream;
        /// <summary>
        /// Ids, already offset by 256, that have had OnDown without OnUp. It is only touched inside
        /// dispatcher callbacks, so every change runs on one thread.
        /// </summary>
        private readonly HashSet<int> _downPoints = new HashSet<int>();
        private const int ButtonCount = 8;

        public event EventHandler<BlackboardButtonEventArgs>? ButtonPress;
        public BlackboardModeInputSource? ModeInputSource { get; private set; }

        public FlatFrogFourSidesInfraredBlackboardDeviceConnector(string? deviceName)
        {
            // With no device name there is no stream and no reading. UpdateBlackBoard still
            // creates an input source, but it never receives anything.
            if (deviceName != null)
            {
                _stream = new HidStream(deviceName);
                ReadData(_stream);
            }
        }
        /// <summary>
        /// 更新黑板。
        /// </summary>
        /// <param name="blackboard"></param>
        public void UpdateBlackBoard(Blackboard blackboard)
        {
            _blackboard = blackboard;
            _boardWidth = (int) blackboard.Board.CurrentSlide.Width;
            _boardHeight = (int) blackboard.Board.CurrentSlide.Height;
            // Each call builds a new input source. Touches after that go only to the newest one,
            // while _downPoints carries over.
            ModeInputSource = new BlackboardModeInputSource(blackboard, _maxWidth, _maxHeight);
        }

        //读取，子线程
        private void ReadData(Stream stream)
        {
            // The loop has no exit. The await on ReadAsync sits outside the try, so a read that
            // throws ends this task.
            Task.Run(async () =>
            {
                while (true)
                {
                    var buffer = new byte[DataSize];
                    var readCount = await stream.ReadAsync(buffer, 0, DataSize);
                    if (readCount != DataSize)
                        continue;
                    try
                    {
                        // Header layout: byte 0 is 0xfa. Byte 1 is the kind: 0 for touch, 1 for
                        // button. Byte 2 is the side (1 left, 2 right) for touch, or short (1) or
                        // long (2) press for buttons. Any other combination is ignored.
                        if (buffer[0] == 0xfa)
                        {
                            if (buffer[1] == 0)
                            {
                                if (buffer[2] == 1)
                                {
                                    OnTouch(buffer, TouchRegion.LeftBoard);
                                }
                                else if (buffer[2] == 2)
                                {
                                    OnTouch(buffer, TouchRegion.RightBoard);
                                }
                            }
                            else if (buffer[1] == 1)
                            {
                                if (buffer[2] == 1)
                                {
                                    OnButton(buffer, false);
                                }

                                if (buffer[2] == 2)
                                {
                                    OnButton(buffer, true);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Catches parsing errors, the NotSupportedException for unknown button
                        // codes and exceptions from ButtonPress handlers, then keeps reading.
                        Program.Logger.Error("[FlatFrogFourSidesInfraredBlackboardDeviceConnector] ReadData error", e);
                    }
                }
            });
        }

        private void OnTouch(byte[] buffer, TouchRegion region)
        {
            if (_blackboard == null)
            {
                return;
            }

            if (ModeInputSource == null)
            {
                return;
            }

            var temp = new List<TouchData>();
            var pinnedArray = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            // Records start at byte 3 and are 10 bytes apart, so six records span bytes 3 to 62.
            // An ID of 0xff marks an empty slot.
            int index = 3;
            //读取6个点
            for (var i = 0; i < 6; i++)
            {
                var packet = (TouchData)Marshal.PtrToStructure(
                    Marshal.UnsafeAddrOfPinnedArrayElement(buffer, index), typeof(TouchData));
                if (packet.ID != 0xff)
                    temp.Add(packet);
                index = index + 10;
            }
            pinnedArray.Free();

            foreach (var touchData in temp)
            {
                // Raw values from 0 to 32767 are scaled so X covers half the board width, one
                // side, and Y covers the full height. With width 1920, X 32767 gives 960.
                var x = (touchData.X / 32767.0) * _boardWidth * 0.5;
                var y = (touchData.Y / 32767.0) * _boardHeight;

                var w = touchData.W;
                var h = touchData.H;
                //因为给数存在缺陷，所以进行坐标修正。
                x = x * 1696 / 1920 + 112 * _boardWidth / 1920;
                y = y * 920 / 1080 + 40 * _boardHeight / 1080;
                // The 256 offset is what sends these touches to the width-and-height eraser branch
                // in the adapter.
                var id = touchData.ID + 256;

                if (region == TouchRegion.RightBoard)
                {
                    // Undoes the left margin and shifts by half the width. With width 1920, raw x
                    // 0 becomes 112 − 112 + 960 = 960.
                    x = x - 112.0 * _boardWidth / 1920 + _boardWidth * 0.5;
                }
                
                // Runs on the board's dispatcher, with each loop iteration capturing its own x, y
                // and id.
                _blackboard.Dispatcher.InvokeAsync(() =>
                {
                    // A MOVE for an id not yet down sends a down first. Since DOWN and UP share
                    // the same byte, any other status toggles the id: the first report is a down
                    // and the next is an up.
                    if (touchData.Status == TouchStatus.MOVE)
                    {
                        if (!_downPoints.Contains(id))
                        {
                            _downPoints.Add(id);
                            ModeInputSource.OnDown(id,x,y,w,h);
                        }

                        ModeInputSource.OnMove(id,x,y,w,h);
                    }
                    else
                    {
                        if (!_downPoints.Contains(id))
                        {
                            _downPoints.Add(id);
                            ModeInputSource.OnDown(id,x,y,w,h);
                        }
                        else
                        {
                            _downPoints.Remove(id);
                            ModeInputSource.OnUp(id,x,y,w,h);
                        }
                    }
                });
            }
        }

        private void OnButton(byte[] buffer, bool isLongPress)
        {
            // Without subscribers, button reports are ignored entirely, including unknown codes.
            if (ButtonPress != null)
            {
                BlackboardButtons button;
                // Codes 1 to 4 and 5 to 8 map to the same four buttons in the same order. Any
                // other code throws, and ReadData logs it.
                switch (buffer[3])
                {
                    case 0x1:
                        button = BlackboardButtons.Save;
                        break;
                    case 0x2:
                        button = BlackboardButtons.CustomButton;
                        break;
                    case 0x3:
                        button = BlackboardButtons.WhitePen;
                        break;
                    case 0x4:
                        button = BlackboardButtons.Record;
                        break;
                    case 0x5:
                        button = BlackboardButtons.Save;
                        break;
                    case 0x6:
                        button = BlackboardButtons.CustomButton;
                        break;
                    case 0x7:
                        button = BlackboardButtons.WhitePen;
                        break;
                    case 0x8:
                        button = BlackboardButtons.Record;
                        break;
                    default:
                        throw new NotSupportedException();
                }

                // Raised on the background reading thread, not the dispatcher.
                ButtonPress(this, new BlackboardButtonEventArgs(button, isLongPress));
            }
        }
    }
}
