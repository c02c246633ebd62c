/*
 * Declares the supported device kinds, the four button codes and the adapter contract. An adapter
 * first opens its device, then binds it to a board and hands back that board's input source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Cvte.Paint;
using Cvte.Paint.Framework;
using Cvte.Paint.Inks;
using Cvte.Paint.Settings;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard
{
    public enum BlackboardDeviceType
    {
        None,
        FourSidesInfraredV1,
        FourSidesInfraredV2,
        PushAndPullBlackboard,
        FlatFrogFourSidesInfraredV1,
    }

    public enum BlackboardButtons : byte
    {
        Record,
        Save,
        WhitePen,
        CustomButton
    }

    public interface IBlackboardDeviceAdapter
    {
        event EventHandler<BlackboardButtonEventArgs>? ButtonPress;
        void InitDevice();
        /// <summary>
        /// May return null. The FlatFrog adapter does so when InitDevice was never called.
        /// </summary>
        IModeInputSourceWithNotify? InitBoardAndGetModeInputSource(Blackboard blackboard);
    }
}
