/*
 * The four compass orientations, in order north, east, south, west.
 */
namespace Assets.Scripts.MapGeneration
{
    public enum SC_EOrientation
    {
        NORTH, //Our coordinates : +Z
        EAST,
        SOUTH,
        WEST
    }
}
