/*
 * Describes an indexed float Y array with XOrigin and XFactor settings, conversion between index
 * and X, clearing, and a synchronization object.
 */
namespace Altalia.GraphComponent.Signals
{
    public interface IYXdx
    {
        float[] Yarray { get; }

        float this[int idx] { get; }

        int Length { get; }

        double XFactor { get; set; }
        double XOrigin { get; set; }
        void Clear();
        double GetX(int idx);
        int IndexOfX(double x);
        object SyncObj { get; }
    }
}
