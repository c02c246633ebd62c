namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard.FourSidesInfrared
{
    /// <summary>
    /// The version selects the USB product id used in MCUConnector.Start.
    /// </summary>
    public enum MCUVersion
    {
        /// <summary>
        /// SN--2017
        /// </summary>
        V1 = 1,

        /// <summary>
        /// SM--2790
        /// </summary>
        V2 = 2,
    }
}
