/*
 * Holds one raw touch report: status, byte id, unsigned position and contact size. ToString prints
 * them separated by spaces.
 */
namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard;

struct TouchData
{
    public TouchStatus Status;
    public byte ID;
    public ushort X;
    public ushort Y;
    public ushort W;
    public ushort H;

    public override string ToString()
    {
        return $"{Status} {ID} {X} {Y} {W} {H}";
    }
}
