/*
 * Names the screen side a touch came from and a touch record's status byte.
 */
namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard
{
    public enum TouchRegion
    {
        /// <summary>
        /// 左侧屏幕
        /// </summary>
        LeftBoard,
        /// <summary>
        /// 右侧屏幕
        /// </summary>
        RightBoard,
    }
    
    public enum TouchStatus : byte
    {
        DOWN = 0x4,
        MOVE = 0x7,
        /// <summary>
        /// DOWN and UP share 0x4, so code cannot tell them apart.
        /// </summary>
        UP = 0x4
    }
}
