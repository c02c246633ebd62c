/*
 * Immutable record of one touch sample: position, contact width and height, touch region, point ID
 * and status.
 */
using Cvte.Windows.Input;
using Cvte.Paint.Framework;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard
{
    public class TouchEventArgs
    {
        /// <summary>
        /// Every value is set here and the properties have no setters, so a changed sample needs a
        /// new instance.
        /// </summary>
        public TouchEventArgs(double x, double y, ushort w, ushort h, TouchRegion region, int id, TouchStatus touchStatus)
        {
            X = x;
            Y = y;
            W = w;
            H = h;
            Region = region;
            ID = id;
            TouchStatus = touchStatus;
        }

        public double X { get; }
        public double Y { get; }
        public ushort W { get; }
        public ushort H { get; }
        public int ID { get; }
        public TouchStatus TouchStatus { get; }
        public TouchRegion Region { get; }
    }
}
