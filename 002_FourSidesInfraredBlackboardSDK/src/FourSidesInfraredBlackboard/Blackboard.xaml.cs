/*
 * Sets up the ink board with a fixed background and white ink at half scale. It then asks the
 * device adapter for an input source, and when one is returned, registers it with the board's
 * controller so device touches drive the ink. The Start/End pairs switch the board into pen or
 * eraser mode and hold it there. While either lock is set, both Start methods return without
 * changing anything, so the first caller keeps its mode until its own End call clears its flag.
 */
using Cvte.Paint.Framework;
using Cvte.Paint.Framework.Settings;
using Cvte.Paint.Inks;
using Cvte.Paint.Settings;
using Cvte.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard
{
    public partial class Blackboard : UserControl
    {
        public IModeInputSourceWithNotify InputDataSource { get; }

        SoftPenMode _penMode = new SoftPenMode();
        EraserMode _eraserMode = new EraserMode();
        bool _lockPenMode = false;
        bool _lockEraserMode = false;

        public Blackboard(IBlackboardDeviceAdapter deviceAdapter)
        {
            InitializeComponent();
            Board.Name = "FourSidesInfraredBlackboard";
            Board.Background = BrushCreator.GetOrCreate("#173028");
            Board.GetSettings<InkBoardSettings>().InkColor = InkBoardSettings.DefaultWhiteColor;
            Board.GetSettings<InkBoardSettings>().InkScale = 0.5;
            Board.CurrentSlide.Background = Board.Background;
            // The adapter receives this control itself; a null result leaves the board without
            // device input.
            InputDataSource = deviceAdapter.InitBoardAndGetModeInputSource(this);
            if(InputDataSource != null)
            {                
                Board.Controller.AddDataSource(InputDataSource);
            }
        }

        public bool LockMode => _lockPenMode || _lockEraserMode;

        public void StartEnsurePenMode()
        {
            if (LockMode)
            {
                return;
            }

            _lockPenMode = true;
            if (Board.Mode != _penMode)
            {
                Board.Mode = _penMode;
            }
        }

        public void EndEnsurePenMode()
        {
            _lockPenMode = false;
        }

        public void StartEnsureEraserMode()
        {
            if (LockMode)
            {
                return;
            }

            _lockEraserMode = true;
            if (Board.Mode != _eraserMode)
            {
                Board.Mode = _eraserMode;
            }
        }

        public void EndEnsureEraserMode()
        {
            _lockEraserMode = false;
        }
    }
}
