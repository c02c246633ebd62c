// Stand-in for the ink engine's modes, filters and initializers (Cvte.Paint, Cvte.Paint.Inks and
// their sub-namespaces), which no registry serves. The modes are plain markers: no ink is drawn.
using Cvte.Paint.Framework;

namespace Cvte.Paint
{
    public class EraserGestureFilter
    {
    }
}

namespace Cvte.Paint.Inks
{
    public class SoftPenMode : Mode
    {
    }

    public class EraserMode : Mode
    {
    }
}

namespace Cvte.Paint.Inks.FourSidesInfraredBlackboard
{
    public class SoftPenInputFromBoardWritingModeForMixMode : Mode
    {
    }

    public class FourSidesInfraredBlackboardMixMode : Mode
    {
        public FourSidesInfraredBlackboardMixMode(SoftPenInputFromBoardWritingModeForMixMode writingMode)
        {
        }
    }
}

namespace Cvte.Paint.Inks.HighPrecision.Erasing
{
    public class Generation6OrCompatibleDeviceEraserSizeBoardInitializer
    {
        /// <summary>
        /// The stand-in board keeps the default eraser size algorithm of its settings.
        /// </summary>
        public void Initialize(Board board)
        {
        }
    }
}
