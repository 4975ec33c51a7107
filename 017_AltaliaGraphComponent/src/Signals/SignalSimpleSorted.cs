/*
 * Keeps time-stamped samples in a list sorted by time, together with a bounding rectangle whose
 * Left and Right follow the first and last times and whose Top and Bottom follow the value
 * extremes. The public add methods filter out invalid times, then insert samples by binary search
 * or by merging two sorted lists. The internal editing methods (move, update, insert, remove,
 * clear) record undo operations on an optional UndoStack before they change the list. Mutations
 * take a lock on the instance, and most of them call _DataChanged once the lock is released. Every
 * lookup is a binary search with DataSample.TimeCompare, so it depends on the list staying sorted,
 * and GetGraphData reduces the samples to per-pixel GraphSample entries for an axis.
 */
using System;
using System.Collections.Generic;
using Altalia.Common;
using Altalia.Signals;
using Altalia.GraphComponent.Editor.Undo;
namespace Altalia.GraphComponent.Signals {
/* ! signal */
/// <summary>Sorted one-dimentional data signal</summary>
public class SignalSimpleSorted : SignalSimple, IDataSource, IDataSourceGraph, IDataSourceSimple, IDataSourceTable {
    /* public methods */

    /// <summary>Add new sample</summary>
    public override void AddSample(DataSample data) {
        if (_disposed) { return; }
        if (!Check.Valid(data.Time)) { return; }
        lock (this) {
            // The first sample sets the rectangle to a zero-size point. A discontinuity is refused
            // as the first sample, so the list never starts with one.
            if (_data.Count == 0) {
                if (data.IsDiscontinuity) {
                    return;
                }
                _data.Add(data);
                _dataRect.Left = _dataRect.Right = data.Time;
                _dataRect.Top = _dataRect.Bottom = data.Value;
            } else {
                // An exact time match makes BinarySearch return a non-negative index, and the new
                // sample is then dropped while the stored value is kept. Otherwise the bitwise
                // complement is the insertion point: with times [1,3,5] and a new time of 4, the
                // search returns -3 and ~(-3) = 2, so the sample goes in before 5.
                int r = _data.BinarySearch(data, DataSample.TimeCompare);
                if (r >= 0) {
                    return;
                }
                r = ~r;
                if (r == 0 && data.IsDiscontinuity) {
                    // invalid discontinuation sample (before start of data)
                    return;
                }
                _data.Insert(r, data);
                _dataRect.Union(new PointD(data.Time, data.Value));
            }
        }
        // Called only after the lock has been released.
        _DataChanged();
    }

    /// <summary>Add new samples</summary>
    /// <param name="data"> will be sorted (if necessary) and destroyed</param>
    public override void AddSamples(List<DataSample> data) {
        if (_disposed) { return; }

        // filter input data (and check unsorted)
        bool unsorted = false;
        // The scan runs backwards so that RemoveAt never shifts entries that are still to be
        // visited. It compares each kept sample with data[i + 1], which is then the next kept
        // sample; hasPrevious guarantees that index exists. For times [1, invalid, 0.5], index 2
        // is kept and index 1 is removed, so at index 0 the entry data[1] is 0.5 and 1 > 0.5 marks
        // the list unsorted.
        bool hasPrevious = false;
        int i = data.Count;
        while (i-- > 0) {
            if (!Check.Valid(data[i].Time)) {
                data.RemoveAt(i);
            } else {
                if (hasPrevious && !unsorted && data[i].Time > data[i + 1].Time) {
                    unsorted = true;
                }
                hasPrevious = true;
            }
        }

        if (unsorted) {
            // Sorting happens only when an out-of-order pair was found, and it reorders the
            // caller's list in place.
            data.Sort(DataSample.TimeCompare);
        }
        // If filtering removed every sample, the method returns without any change or
        // notification.
        if (data.Count == 0) {
            return;
        }

        lock (this) {
            if (_data.Count == 0) {
                // The list is passed by ref, so the helper can replace it; a false result ends the
                // call without adding anything.
                if (!_CheckInvalidLeadingSamples(ref data)) {
                    return;
                }
                _data.AddRange(data);
                _dataRect.Left = _data[0].Time;
                _dataRect.Right = _data[_data.Count - 1].Time;
                // Top and Bottom start from the first new value and are widened by the loop after
                // the branches.
                _dataRect.Top = _dataRect.Bottom = data[0].Value;
            } else if (data[data.Count - 1].Time < _data[0].Time) {
                // quickly insert in the leading
                if (!_CheckInvalidLeadingSamples(ref data)) {
                    return;
                }
                // The whole batch ends strictly before the existing first time, so it can be put
                // in front as one block.
                _data.InsertRange(0, data);
                _dataRect.Left = data[0].Time;
            } else if (_data[_data.Count - 1].Time < data[0].Time) {
                // quickly insert in the ending
                _data.AddRange(data);
                _dataRect.Right = data[data.Count - 1].Time;
            } else {
                // slow insert (complex)
                if (data[0].Time < _data[0].Time) {
                    // remove incorrect leading points
                    int cut = data.BinarySearch(_data[0], DataSample.TimeCompare);
                    if (cut < 0) {
                        cut = ~cut;
                    }
                    if (cut > data.Count) {
                        cut = data.Count;
                    }

                    int i2 = 0;
                    while (i2 < cut && data[i2].IsDiscontinuity) {
                        i2++;
                    }
                    // Reached only when every new sample was such a leading discontinuity, so
                    // nothing is added.
                    if (i2 == data.Count) {
                        return;
                    }

                    if (i2 > 0) {
                        data.RemoveRange(0, i2);
                    }
                }

                // Standard two-pointer merge of two sorted lists. On equal times the existing
                // sample goes first and both are kept, unlike AddSample, which drops duplicates:
                // old [1,3] with new [2,3] gives [1,2,3 old,3 new].
                int oldIndex = 0, newIndex = 0;
                List<DataSample> newData = new List<DataSample>(_data.Count + data.Count);
                while (true) {
                    if (oldIndex >= _data.Count) {
                        while (newIndex < data.Count) {
                            newData.Add(data[newIndex++]);
                        }
                        break;
                    } else if (newIndex >= data.Count) {
                        while (oldIndex < _data.Count) {
                            newData.Add(_data[oldIndex++]);
                        }
                        break;
                    } else if (_data[oldIndex].Time <= data[newIndex].Time) {
                        newData.Add(_data[oldIndex++]);
                    } else {
                        newData.Add(data[newIndex++]);
                    }
                }
                // The contents are replaced in place, so the _data list object stays the same.
                _data.Clear();
                _data.AddRange(newData);
            }

            // correct bounding rect on adding
            foreach (DataSample pt in data) {
                // Top and Bottom are widened only from the new batch, and discontinuities are
                // skipped.
                if (!pt.IsDiscontinuity) {
                    if (_dataRect.Bottom > pt.Value) {
                        _dataRect.Bottom = pt.Value;
                    } else if (_dataRect.Top < pt.Value) {
                        _dataRect.Top = pt.Value;
                    }
                }
            }
            // After any branch, Left and Right are taken again from the two ends of the list.
            _dataRect.Left = _data[0].Time;
            _dataRect.Right = _data[_data.Count - 1].Time;
        }
        _DataChanged();
    }

    /// <summary>Modify time of point with changing of sorting</summary>
    internal bool MovePoint(double oldTime, double newTime, UndoStack undoCollector) {
        lock (this) {
            // Moving a sample to its own time succeeds without any change.
            if (oldTime == newTime) { return true; }
            // A sample must exist exactly at oldTime, otherwise the move fails.
            long pos1 = FindPointByX(oldTime);
            if (pos1 < 0 || pos1 >= _data.Count) { return false; }
            if (_data[(int)pos1].Time != oldTime) { return false; }
            long pos2 = FindPointByX(newTime);
            // When newTime is already taken, the moved value overwrites that sample and the source
            // sample is removed. Top and Bottom are rescanned only if the overwritten value was
            // one of the extremes.
            if (pos2 >= 0 && pos2 < _data.Count && _data[(int)pos2].Time == newTime) {
                bool reevaluate = _data[(int)pos2].Value == _dataRect.Top
                    || _data[(int)pos2].Value == _dataRect.Bottom;
                float tmpVal = _data[(int)pos1].Value;

                // Two undo entries are recorded: the target changes from its old value to the
                // moved one, and the source changes from its value to NaN.
                undoCollector?.Add(new UndoOperation_ValueChange(this, newTime, _data[(int)pos2].Value, tmpVal));
                undoCollector?.Add(new UndoOperation_ValueChange(this, oldTime, tmpVal, float.NaN));

                // The target is written before RemoveAt. Since the two times differ, pos1 and pos2
                // differ, so index pos2 still points at the target when it is written.
                _data[(int)pos2] = new DataSample(newTime, tmpVal);
                _data.RemoveAt((int)pos1);

                _dataRect.Left = _data[0].Time;
                _dataRect.Right = _data[_data.Count - 1].Time;
                if (reevaluate) {
                    // The rescan starts from the first sample and passes over every value.
                    _dataRect.Top = _dataRect.Bottom = _data[0].Value;
                    foreach (DataSample pt in _data) {
                        if (pt.Value > _dataRect.Top) {
                            _dataRect.Top = pt.Value;
                        } else if (pt.Value < _dataRect.Bottom) {
                            _dataRect.Bottom = pt.Value;
                        }
                    }
                }
                _DataChanged();
                return true;
            }
            float value = _data[(int)pos1].Value;

            // The undo entries describe a removal at oldTime (new value NaN) and an addition at
            // newTime (old value NaN).
            undoCollector?.Add(new UndoOperation_ValueChange(this, oldTime, value, float.NaN));
            undoCollector?.Add(new UndoOperation_ValueChange(this, newTime, float.NaN, value));

            // pos2 is the insertion point for newTime. If it equals pos1 or pos1 + 1, the new time
            // still falls between the same neighbours, so the sample is rewritten in place. With
            // times [1,3,5], moving 3 to 4 gives pos2 = 2 = pos1 + 1, and the result is [1,4,5].
            if (pos2 == pos1 || pos2 == (pos1 + 1)) {
                _data[(int)pos1] = new DataSample(newTime, value);
                if (pos1 == 0) {
                    _dataRect.Left = newTime;
                }
                if (pos1 == _data.Count - 1) {
                    _dataRect.Right = newTime;
                }
                _DataChanged();
                return true;
            }
            // Otherwise the sample is removed and inserted again. The removal shifts later indices
            // down by one, so pos2 is decreased when it lies after pos1: in [1,3,5,7], moving 3 to
            // 6 gives pos2 = 3, the list becomes [1,5,7], pos2 becomes 2, and the result is
            // [1,5,6,7].
            _data.RemoveAt((int)pos1);
            if (pos2 > pos1) {
                pos2--;
            }
            _data.Insert((int)pos2, new DataSample(newTime, value));
            _dataRect.Left = _data[0].Time;
            _dataRect.Right = _data[_data.Count - 1].Time;

            _DataChanged();
            return true;
        }
    }

    /// <summary>Modify time of points in specified range</summary>
    internal bool MovePoints(double minTime, double maxTime, double shift, UndoStack undoStack) {
        lock (this) {
            // An empty time range or a zero shift is a successful no-op.
            if (minTime == maxTime || shift == 0.0) {
                return true;
            }

            // First of all, remove samples in the shift zone
            if (!TryGetIndexRange(minTime, maxTime, out int indexMin, out int indexMax)) {
                return true;
            }
            // Samples in the destination range are removed first, through RemoveSamples, which
            // records its own undo entry. The Monitor lock is reentrant, so that nested lock does
            // not block.
            if (TryGetIndexRange(minTime + shift, maxTime + shift, out int indexMinShift, out int indexMaxShift)) {
                // remove all points in the new area except the old area (may partly coincide)
                if (indexMin <= indexMinShift && indexMinShift <= indexMax) {
                    // Remove after the source area
                    indexMinShift = System.Math.Min(indexMax + 1, _data.Count - 1);
                }
                // Each end of the destination range that falls inside the source range is pushed
                // out of it. Source indices 2..5 with destination 4..8 leave 6..8 to remove.
                if (indexMin <= indexMaxShift && indexMaxShift <= indexMax) {
                    // Remove before the source area
                    indexMaxShift = System.Math.Max(indexMin - 1, 0);
                }
                if (indexMinShift <= indexMaxShift) {
                    RemoveSamples(indexMinShift, indexMaxShift - indexMinShift + 1, undoStack);
                }
            }

            // As second task, move the points in the old area
            if (!TryGetIndexRange(minTime, maxTime, out indexMin, out indexMax)) {
                return true;
            }

            // Each sample in the range keeps its value and its time is moved by shift, so the
            // block keeps its internal order.
            for (int i = indexMin; i <= indexMax; i++) {
                var pt = _data[i];
                _data[i] = new DataSample(pt.Time + shift, pt.Value);
            }

            // Recorded after any removal entries. Top and Bottom are left alone because no value
            // changed.
            undoStack?.Add(new UndoOperation_MovePoints(this, minTime, maxTime, shift));
            _dataRect.Left = _data[0].Time;
            _dataRect.Right = _data[_data.Count - 1].Time;
            _DataChanged();
            return true;
        }
    }

    /// <summary>Modify value of point</summary>
    internal bool UpdatePoint(double time, float newValue, UndoStack undoCollector) {
        lock (this) {
            // Only an exact time match is updated, through the index overload.
            long idx = FindPointByX(time);
            if (idx < 0 || idx >= _data.Count) { return false; }
            if (_data[(int)idx].Time != time) { return false; }
            return UpdatePoint((int)idx, newValue, undoCollector);
        }
    }

    /// <summary>Modify value of point</summary>
    internal bool UpdatePoint(int index, float newValue, UndoStack undoCollector) {
        // When called from the time overload, this lock is taken again on the same thread, which
        // Monitor allows.
        bool needsReevaluateBound = false;
        lock (this) {
            // Infinite values are stored as NaN.
            if (float.IsInfinity(newValue)) {
                newValue = float.NaN;
            }
            // When the old value sits on an extreme, a new value further out simply moves that
            // bound, while a value further in forces a full rescan. With Top = 10 and an old value
            // of 10, a new value of 12 sets Top to 12, and a new value of 8 triggers the rescan.
            if (!_data[index].IsDiscontinuity) {
                if (_data[index].Value == _dataRect.Top) {
                    if (newValue >= _dataRect.Top) {
                        _dataRect.Top = newValue;
                    } else {
                        needsReevaluateBound = true;
                    }
                }
                if (_data[index].Value == _dataRect.Bottom) {
                    if (newValue <= _dataRect.Bottom) {
                        _dataRect.Bottom = newValue;
                    } else {
                        needsReevaluateBound = true;
                    }
                }
            } else if (!float.IsNaN(newValue)) {
                if (newValue > _dataRect.Top) {
                    _dataRect.Top = newValue;
                } else if (newValue < _dataRect.Bottom) {
                    _dataRect.Bottom = newValue;
                }                
            }

            // The undo entry is recorded before the overwrite so that it holds the old value.
            undoCollector?.Add(new UndoOperation_ValueChange(this, _data[index].Time, _data[index].Value, newValue));

            _data[index] = new DataSample(_data[index].Time, newValue);
            if (needsReevaluateBound) {
                _dataRect.Top = _dataRect.Bottom = _data[0].Value;
                foreach (DataSample pt in _data) {
                    if (pt.Value > _dataRect.Top) {
                        _dataRect.Top = pt.Value;
                    } else if (pt.Value < _dataRect.Bottom) {
                        _dataRect.Bottom = pt.Value;
                    }
                }
            }
        }
        _DataChanged();
        return true;
    }

    internal bool InsertPoint(DataSample pt, UndoStack undoStack) {
        lock (this) {
            // FindPointByX gives the exact index or the insertion point. An existing time turns
            // the insert into a value update, and UpdatePoint records its own undo entry.
            long pos = FindPointByX(pt.Time);
            if (pos < _data.Count && _data[(int)pos].Time == pt.Time) {
                return UpdatePoint((int)pos, pt.Value, undoStack);
            }
            // The insert is recorded as a change from NaN to the new value.
            undoStack?.Add(new UndoOperation_ValueChange(this, pt.Time, float.NaN, pt.Value));
            _data.Insert((int)pos, pt);
            // Count above one means earlier data existed, so the bounds are widened. Otherwise the
            // first point sets the whole rectangle.
            if (_data.Count > 1) {
                if (pt.Value > _dataRect.Top) {
                    _dataRect.Top = pt.Value;
                } else if (pt.Value < _dataRect.Bottom) {
                    _dataRect.Bottom = pt.Value;
                }
                if (pt.Time < _dataRect.Left) {
                    _dataRect.Left = pt.Time;
                }
                if (pt.Time > _dataRect.Right) {                    
                    _dataRect.Right = pt.Time;
                }
            } else {
                _dataRect.Top = _dataRect.Bottom = pt.Value;
                _dataRect.Left = _dataRect.Right = pt.Time;
            }
        }
        _DataChanged();
        return true;
    }    

    internal bool InsertSamples(List<DataSample> points, UndoStack undoStack) {
        // Rejects a null or empty list, any NaN time, and any times that are not strictly
        // increasing.
        if (points == null || points.Count == 0) {
            return false;
        }

        if (double.IsNaN(points[0].Time)) {
            return false;
        }

        for (int i = 1; i < points.Count; i++) {
            if (double.IsNaN(points[i].Time)) {
                return false;
            }
            if (points[i - 1].Time >= points[i].Time) {
                return false;
            }
        }

        lock (this) {
            // The batch must fit entirely between two existing neighbours. With existing times
            // [1,5,9], the points [6,7] give pos = 2, and since 5 < 6 and 7 < 9 they are accepted;
            // the points [6,10] are refused because 10 >= 9.
            long pos = FindPointByX(points[0].Time);
            if (pos < _data.Count) {
                if (pos > 0 && _data[(int)pos - 1].Time >= points[0].Time) {
                    return false;
                }
                if (points[points.Count - 1].Time >= _data[(int)pos].Time) {
                    return false;
                }
            }

            // Recorded as a part change at pos with nothing removed and the points added.
            undoStack?.Add(new UndoOperation_PartChange(this, (int)pos, null, points));

            _data.InsertRange((int)pos, points);

            // Left moves only for an insert at the front, and Right only for an insert at the end.
            if (pos == 0) {
                _dataRect.Left = points[0].Time;
            }
            if (pos + points.Count == _data.Count) {
                _dataRect.Right = points[points.Count - 1].Time;
            }
            // The list was empty before, so Top and Bottom start from the first point.
            if (_data.Count == points.Count) {
                _dataRect.Top = points[0].Value;
                _dataRect.Bottom = points[0].Value;
            }
            foreach (DataSample pt in points) {
                if (pt.Value > _dataRect.Top) {
                    _dataRect.Top = pt.Value;
                } else if (pt.Value < _dataRect.Bottom) {
                    _dataRect.Bottom = pt.Value;
                }
            }
        }
        _DataChanged();
        return true;
    }

    internal long RemoveSample(int index, UndoStack undoStack) {
        // Returns the number of samples removed, either 0 or 1.
        return RemoveSamples(index, 1, undoStack);
    }

    internal long RemoveSample(double time, UndoStack undoStack) {
        lock (this) {
            // Only an exact time match is removed; otherwise the method returns 0.
            long index = FindPointByX(time);
            if (index < 0 || index >= _data.Count) {
                return 0;
            }
            if (_data[(int)index].Time != time) {
                return 0;
            }
            return RemoveSamples((int)index, 1, undoStack);
        }
    }

    internal long RemoveSamples(double minTime, double maxTime, UndoStack undoStack) {
        lock (this) {
            // index1 is the first sample at or after minTime, and index2 becomes the first sample
            // after maxTime, so both ends are inclusive. In [1,2,3,4], the range 2..3 gives index1
            // = 1 and index2 = 3, so 2 samples are removed; the range 2.5..2.7 gives a count of 0.
            long index1 = FindPointByX(minTime);
            long index2 = FindPointByX(maxTime);
            if (index2 < _data.Count && _data[(int)index2].Time == maxTime) {
                index2++;
            }
            long count = index2 - index1;
            if (count <= 0) {
                return 0;
            }
            return RemoveSamples((int)index1, (int)count, undoStack);
        }
    }

    internal long RemoveSamples(int index, int count, UndoStack undoStack) {
        // A negative start is clipped to 0 and shortens count by the same amount: index -2 with
        // count 5 becomes index 0 with count 3.
        if (index < 0) {
            count += index;
            index = 0;
        }
        if (count <= 0) {
            return 0;
        }

        int changes;
        lock (this) {
            // Count is clamped so that the range stops at the end of the list.
            if (index + count > _data.Count) {
                count = _data.Count - index;
                if (count <= 0) {
                    return 0;
                }
            }

            // Removing everything is recorded as an entire change and resets the rectangle to
            // zeros.
            if (_data.Count == count) {
                undoStack?.Add(new UndoOperation_EntireChange(this, _data, null));

                changes = _data.Count;
                _data.Clear();
                _dataRect = new RectD(0, 0, 0, 0);
            } else {
                // все условия ниже не исчерпывающие (например, при наличии двух максимумов для графика,
                // а удаление одного из них, новый экстремум на графике не будет найден)
                if (index == 0) {
                    // Left and Right change only when the removal touches the front or the end of
                    // the list. A removal in the middle leaves them as they are.
                    _dataRect.Left = _data[count].Time;
                } else if (index + count == _data.Count) {
                    // This index is the last sample that is kept: with Count 10, index 7 and count
                    // 3, it is _data[6].
                    _dataRect.Right = _data[_data.Count - 1 - count].Time;
                }

                bool reevaluate = false;
                // A rescan is also needed when a removed value equals Top or Bottom.
                if (count * 2 >= _data.Count) {
                    // слишком много будет удалено - точно будет утрачен как минимум один из экстремумов
                    reevaluate = true;
                } else {
                    for (long i = index; i < index + count; i++) {
                        if (_data[(int)i].Value == _dataRect.Top || _data[(int)i].Value == _dataRect.Bottom) {
                            reevaluate = true;
                            break;
                        }
                    }
                }

                // GetRange copies the removed samples before RemoveRange deletes them.
                undoStack?.Add(new UndoOperation_PartChange(this, index, _data.GetRange(index, count), null));

                _data.RemoveRange(index, count);
                changes = count;

                if (reevaluate) {
                    _dataRect.Top = _dataRect.Bottom = _data[0].Value;
                    foreach (DataSample pt in _data) {
                        if (pt.Value > _dataRect.Top) {
                            _dataRect.Top = pt.Value;
                        } else if (pt.Value < _dataRect.Bottom) {
                            _dataRect.Bottom = pt.Value;
                        }
                    }
                }
            }
        }
        if (changes > 0) {
            _DataChanged();
        }
        // Returns how many samples were removed.
        return changes;
    }

    internal void Clear(bool raiseDataChanged, UndoStack undoStack) {
        // Does nothing on a disposed signal. On an empty list it returns without an undo entry or
        // a notification.
        if (_disposed) { return; }
        lock (this) {
            if (_data.Count == 0) { return; }
            undoStack?.Add(new UndoOperation_EntireChange(this, _data, null));

            _data.Clear();
            _dataRect = new RectD(0, 0, 0, 0);
        }
        // raiseDataChanged lets the caller skip the notification.
        if (raiseDataChanged) {
            _DataChanged();
        }
    }

    /// <summary>Find point by specified position</summary>
    /// <returns>
    /// point index - exact match found<br/>
    /// index of the next point - no exact match
    /// </returns>
    public override long FindPointByX(double x) {
        lock (this) {
            // The probe sample compares by time only, so its value of 0 plays no part. The result
            // lies in 0..Count, where Count means after the last sample.
            var data = new DataSample(x, 0);
            int i = _data.BinarySearch(data, DataSample.TimeCompare);
            return i < 0 ? ~i : i;
        }
    }

    /// <summary>Return true if point exist with specified time</summary>
    public bool IsPointExist(double x) {
        lock (this) {
            var data = new DataSample(x, 0);
            // True only for an exact time match.
            return _data.BinarySearch(data, DataSample.TimeCompare) >= 0;
        }
    }

    /// <summary>Try get value with specified time</summary>
    public bool TryGetPointValue(double x, out float fVal) { // fVal - is float for possible use with DataSample[]
        lock (this) {
            var data = new DataSample(x, 0);
            int i = _data.BinarySearch(data, DataSample.TimeCompare);
            // Without an exact match, fVal is NaN and the result is false.
            if (i < 0) {
                fVal = float.NaN;
                return false;
            }
            fVal = _data[i].Value;
            return true;
        }
    }

    /// <summary>Get signal data related to specified time axis</summary>
    public bool GetGraphData(IAxis xAxis, ref GraphSample[]? data, AbortFlag? asyncAbort) {
        System.Diagnostics.Debug.Assert(xAxis != null, "xAxis must be declared");
        // An axis of zero length yields an empty array.
        if (xAxis.Length == 0) {
            Array.Resize(ref data, 0);
            return true;
        }
        List<GraphSample> result = new List<GraphSample>(xAxis.Length * 2);
        lock (this) {
            // Starts from the first sample at or after the axis minimum. An earlier sample that is
            // not a discontinuity is added first, at its saturated screen position, so the line
            // enters from off-screen.
            int dataIndex = (int)FindPointByX(xAxis.MinValue);
            int joinedCount = 0; // samples joined at the current pixel
            bool hasPrevious = false;
            int previousXFloor = -1; // screen position of previous added point in result
            if (dataIndex > 0 && !_data[dataIndex - 1].IsDiscontinuity) {
                previousXFloor = (int)System.Math.Floor(xAxis.ValueToScreenSaturated(_data[dataIndex - 1].Time));
                hasPrevious = true;
                joinedCount = 1;
                result.Add(new GraphSample(previousXFloor,
                    new PointD(_data[dataIndex - 1].Time, _data[dataIndex - 1].Value)));
            }
            int screenIndex = 0;
            while (screenIndex < xAxis.Length && dataIndex < _data.Count) {
                var pt = _data[dataIndex];
                // A discontinuity emits a marker at the current pixel and cuts the line from the
                // previous point.
                if (pt.IsDiscontinuity) {
                    hasPrevious = false;
                    dataIndex++;
                    result.Add(GraphSample.Discontinuity(screenIndex));
                    continue;
                }
                // bound is the axis value at the right edge of the current pixel. Samples below it
                // are merged into one DataRange for that pixel.
                double bound = xAxis.ScreenToValue(screenIndex + 1); // next pixel bound
                var jointSample = DataRange.CreateNaN();
                // The next sample lies beyond this pixel. If the previous pixel merged more than
                // one sample, its last sample is emitted as an exact point, and the scan then
                // jumps straight to the pixel of the next sample.
                if (_data[dataIndex].Time >= bound) {
                    // no samples data at the specified pixel range
                    if (hasPrevious && joinedCount > 1) {
                        result.Add(new GraphSample(previousXFloor, new PointD(_data[dataIndex - 1].Time,
                            _data[dataIndex - 1].Value)));
                    }
                    jointSample = new DataRange(_data[dataIndex]);
                    screenIndex = (int)System.Math.Floor(xAxis.ValueToScreen(_data[dataIndex].Time));
                    bound = xAxis.ScreenToValue(screenIndex + 1);
                    joinedCount = 1;
                } else {
                    joinedCount = 0;
                }
                while (dataIndex < _data.Count && _data[dataIndex].Time < bound) {
                    // After a gap of more than one pixel, the first sample of the pixel is emitted
                    // on its own before more are merged, so the connecting line meets that sample
                    // rather than the merged range.
                    if (joinedCount == 1 && hasPrevious && (screenIndex - previousXFloor) > 1) {
                        result.Add(jointSample.CreateGraphSample(screenIndex));
                    }
                    joinedCount++;
                    var s = _data[dataIndex];
                    jointSample.Union(ref s);
                    dataIndex++;
                }
                result.Add(jointSample.CreateGraphSample(screenIndex));

                hasPrevious = joinedCount > 0;
                previousXFloor = screenIndex;
                screenIndex++;
            }
            // When the loop stopped at the right edge with data left, the next sample beyond the
            // view is added so the line runs to the edge, after the last merged sample if needed.
            if (hasPrevious && dataIndex > 0 && dataIndex < _data.Count) {
                var pt = _data[dataIndex - 1];
                if (!pt.IsDiscontinuity) {
                    screenIndex = (int)System.Math.Floor(xAxis.ValueToScreen(_data[dataIndex].Time));
                    if (joinedCount > 1 && (screenIndex - previousXFloor) > 1) {
                        result.Add(new GraphSample(previousXFloor, new PointD(_data[dataIndex - 1].Time,
                            _data[dataIndex - 1].Value)));
                    }
                    result.Add(new GraphSample(screenIndex,
                        new PointD(_data[dataIndex].Time, _data[dataIndex].Value)));
                }
            }
            Array.Resize(ref data, result.Count);
            result.CopyTo(data);
            // The filled array is passed to Transform.ListTransform before returning.
            Transform.ListTransform(data);
        }
        return true;
    }

    /// <summary>Get index by time</summary>
    /// <param name="maxIndex">Actual index (maybe is out of range)</param>
    /// <returns>
    /// true - range is OK<br/>
    /// false - Range is out of limits or invalid range</returns>
    private bool TryGetIndexRange(double minTime, double maxTime, out int minIndex, out int maxIndex) {
        var data = new DataSample(minTime, 0);
        // minIndex is the first sample at or after minTime. The method returns false when that
        // index is past the end.
        minIndex = _data.BinarySearch(data, DataSample.TimeCompare);
        if (minIndex < 0) {
            minIndex = ~minIndex;
        }
        if (minIndex >= _data.Count) {
            maxIndex = minIndex;
            return false;
        }

        data = new DataSample(maxTime, 0);
        // maxIndex is the last sample at or before maxTime. With times [1,3,5], the range 2..4
        // gives minIndex = 1 and maxIndex = 1, while the range 3.5..4 gives 2 and 1, which returns
        // false.
        maxIndex = _data.BinarySearch(data, DataSample.TimeCompare);
        if (maxIndex < 0) {
            maxIndex = ~maxIndex - 1;
        }
        if (maxIndex < minIndex) {
            return false;
        }
        return true;
    }
    /* ~public methods */

    /// <summary>default constructors</summary>
    public SignalSimpleSorted() : base() { }
    // ~constructors
}
}
