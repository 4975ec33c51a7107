/*
 * Records replacing a run of samples at an index in a sorted signal. The constructor copies the
 * removed and inserted lists, storing empty ones as null, and derives the expected point counts
 * before and after the edit. Redo and Undo each check the count they start from, remove the run at
 * the edit position, insert the other list and check the count they end with, returning false on
 * any mismatch.
 */
using System.Collections.Generic;
using Altalia.GraphComponent.Signals;
using Altalia.Signals;

namespace Altalia.GraphComponent.Editor.Undo
{
    internal class UndoOperation_PartChange : UndoOperation
    {
        private readonly List<DataSample> _valueBefore;
        private readonly List<DataSample> _valueAfter;
        private readonly long _pointsCntBefore;
        private readonly long _pointsCntAfter;
        private readonly int _editPosition;
        private readonly SignalSimpleSorted _baseSignal;

        public UndoOperation_PartChange(SignalSimpleSorted baseSignal, int editPosition, List<DataSample> oldValue, List<DataSample> newValue)
        {
            _baseSignal = baseSignal;
            _editPosition = editPosition;
            // The signal's current size is taken as the before count. For example, 100 points with
            // 3 removed and 2 inserted gives 100 before and 99 after.
            _pointsCntBefore = _baseSignal.PointsCnt;
            _pointsCntAfter = _baseSignal.PointsCnt;
            if (oldValue == null || oldValue.Count == 0)
            { _valueBefore = null; }
            else 
            { 
                _valueBefore = oldValue.GetRange(0, oldValue.Count);
                _pointsCntAfter -= oldValue.Count;
            }
            if (newValue == null || newValue.Count == 0)
            { _valueAfter = null; }
            else 
            { 
                _valueAfter = newValue.GetRange(0, newValue.Count);
                _pointsCntAfter += newValue.Count;
            }
        }

        public override bool Redo()
        {
            if (_pointsCntBefore != _baseSignal.PointsCnt)
            { return false; }

            if (_valueBefore != null)
            {
                _baseSignal.RemoveSamples(_editPosition, _valueBefore.Count, null);
            }
            if (_valueAfter != null)
            {
                // InsertSamples gets no index, so placement is left to the signal, while removal
                // uses _editPosition. The final count check catches an edit whose size change
                // differs from the expected one.
                _baseSignal.InsertSamples(_valueAfter, null);
            }
            if (_pointsCntAfter != _baseSignal.PointsCnt)
            { return false; }

            return true;
        }

        public override bool Undo()
        {
            if (_pointsCntAfter != _baseSignal.PointsCnt)
            { return false; }

            if (_valueAfter != null)
            {
                _baseSignal.RemoveSamples(_editPosition, _valueAfter.Count, null);
            }
            if (_valueBefore != null)
            {
                _baseSignal.InsertSamples(_valueBefore, null);
            }
            if (_pointsCntBefore != _baseSignal.PointsCnt)
            { return false; }
            
            return true;
        }
    }
}
