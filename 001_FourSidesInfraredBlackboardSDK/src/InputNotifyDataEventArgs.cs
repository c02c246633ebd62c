/*
 * Carries one input notification to subscribers; the raiser sets Data.
 */
using System;

namespace FourSidesInfraredBlackboardSDK;

public class InputNotifyDataEventArgs : EventArgs
{
    public InputNotifyData? Data { get; set; }
}
