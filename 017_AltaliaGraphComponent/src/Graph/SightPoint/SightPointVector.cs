/*
 * Names a direction for a sight point: none, left or right.
 */
namespace Altalia.GraphComponent.Graph.SightPoint
{
    public enum SightPointVector
    {
        None,
        Left,
        Right
    }
}
