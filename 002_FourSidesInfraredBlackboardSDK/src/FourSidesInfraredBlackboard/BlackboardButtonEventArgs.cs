/*
 * Immutable event data naming which blackboard button fired and whether IsExtendedPress was set
 * for that press.
 */
using System;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard
{
    public class BlackboardButtonEventArgs : EventArgs
    {
        public BlackboardButtonEventArgs(BlackboardButtons button, bool isExtendedPress)
        {
            Button = button;
            IsExtendedPress = isExtendedPress;
        }

        public BlackboardButtons Button { get; }
        public bool IsExtendedPress { get; }
    }
}
