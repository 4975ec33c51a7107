/*
 * Records shifting the points within a time window of a sorted signal by a fixed amount; Redo
 * repeats the same shift.
 */
using Altalia.GraphComponent.Signals;

namespace Altalia.GraphComponent.Editor.Undo
{
    internal class UndoOperation_MovePoints: UndoOperation
    {
        private readonly double _minTime;
        private readonly double _maxTime;
        private readonly double _timeShift;
        private readonly SignalSimpleSorted _signal;

        public UndoOperation_MovePoints(SignalSimpleSorted signal, double minTime, double maxTime, double timeShift)
        {
            _signal = signal;
            _minTime = minTime;
            _maxTime = maxTime;
            _timeShift = timeShift;
        }

        public override bool Redo()
        {
            return _signal.MovePoints(_minTime, _maxTime, _timeShift, null);
        }

        public override bool Undo()
        {
            // Undo targets the window where the points landed and shifts them back. With window 10
            // to 20 and shift 5, it moves the points in 15 to 25 by -5.
            return _signal.MovePoints(_minTime + _timeShift, _maxTime + _timeShift, -_timeShift, null);
        }
    }
}
