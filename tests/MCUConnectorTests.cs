/*
 * Calls MCUConnector's private ProcessPackage through reflection on a hand-built 64-byte report
 * and checks the Touch events it raises. One filled slot must give one event whose fields follow
 * from the raw bytes. The same report with a zeroed header must be refused without raising an
 * event.
 */
extern alias SDK;

using System;
using System.Collections.Generic;
using System.Reflection;
using SDK::FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard;
using SDK::FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard.FourSidesInfrared;
using Xunit;

namespace FourSidesInfraredBlackboardSDK.Tests;

/// <summary>
/// The 64-byte reports that MCUConnector reads from the board become its Touch events.
/// </summary>
public class MCUConnectorTests
{
    [Fact]
    public void ReportBecomesOneTouchPerFilledSlotAndOtherHeadersAreDropped()
    {
        var connector = new MCUConnector();
        var touches = new List<TouchEventArgs>();
        connector.Touch += (_, e) => touches.Add(e);
        MethodInfo processPackage = typeof(MCUConnector).GetMethod("ProcessPackage", BindingFlags.NonPublic | BindingFlags.Instance)!;

        // Header 0xFA, code 0x100: a touch on the left board, with six 10-byte slots from byte 3.
        var package = new byte[64];
        package[0] = 0xfa;
        package[2] = 0x01;
        // Each slot's ID byte gets 0xFF. The single-event assertion shows that such slots raise
        // nothing. The first slot's ID is then set to 5.
        for (int i = 3; i < 63; i += 10)
        {
            package[i + 1] = 0xff;
        }

        package[3] = (byte)TouchStatus.MOVE;
        package[4] = 5;
        BitConverter.TryWriteBytes(package.AsSpan(5), (ushort)16384);
        BitConverter.TryWriteBytes(package.AsSpan(7), (ushort)32767);
        BitConverter.TryWriteBytes(package.AsSpan(9), (ushort)800);
        BitConverter.TryWriteBytes(package.AsSpan(11), (ushort)4000);

        Assert.True((bool)processPackage.Invoke(connector, new object[] { package })!);
        TouchEventArgs touch = Assert.Single(touches);
        // Byte 2 adds 256 to the ID, so 5 + 256 = 261. X and Y are divided by 32767, so 32767
        // gives 1.0. W and H are divided by 8, so 800 gives 100 and 4000 gives 500.
        Assert.Equal((TouchRegion.LeftBoard, TouchStatus.MOVE, 5 + 256, 16384 / 32767.0, 1.0, 100, 500),
            (touch.Region, touch.TouchStatus, touch.ID, touch.X, touch.Y, (int)touch.W, (int)touch.H));

        package[0] = 0;
        Assert.False((bool)processPackage.Invoke(connector, new object[] { package })!);
        Assert.Single(touches);
    }
}
