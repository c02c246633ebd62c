/*
 * Adds an InputNotify event to the framework's mode input source.
 */
using System;
using Cvte.Paint.Framework;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard
{
    public interface IModeInputSourceWithNotify : IModeInputSource
    {
        event EventHandler<InputNotifyDataEventArgs>? InputNotify;
    }
}
