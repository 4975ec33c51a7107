/*
 * Stores a signal sampled at a fixed step, where point n sits at _startTime + n * _dT, in a stack
 * of layers. Layer 0 holds raw samples. Each higher layer holds min/max/average ranges over groups
 * of the layer below. AddSamples runs under the write lock: it fixes start time and step on the
 * first data, grows the bounding rectangle and hands a packet, with the layer list, to layer 0.
 * Graph reads pick a layer by pixel width and table reads use layer 0. Start time and step travel
 * in the file header and are restored by ApplyStoredConfig. AppendFromFile replays a stored file's
 * points through AddSamples.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Altalia.Common;

namespace Altalia.Signals
{
    public class SignalFixedFreq : Signal<SignalLayerFixedFreq>, IDataSourceWithProb, IDataSourceGraphWithProb, IDataSourceSimple, IDataSourceTable
    {
        /// <summary>
        /// Caches layer 0 cast to its concrete type. The factories set it, and _GetMyLowIndexer
        /// fills it lazily if it is still null.
        /// </summary>
        SignalLayerFixedFreqLow _MyLowIndexer = null;

        /// <summary>
        /// Both stay NaN until AddSamples receives a valid time and step, or ApplyStoredConfig
        /// reads them from a header. Code that maps indexes to times checks them with Check.Valid
        /// first.
        /// </summary>
        private double _startTime = double.NaN;
        private double _dT = double.NaN;

        protected SignalFixedFreq(string name, string group, string fileNameMask)
            : base(name, group, fileNameMask)
        {
        }

        /// <summary>
        /// The first layer, with no previous one, stores raw samples. Each later layer is built
        /// over the previous one.
        /// </summary>
        protected override SignalLayerFixedFreq CreateLayer(string fileNameMask, SignalLayerFixedFreq previousIndexer, LoadReason reason, int pointsCntBeforeFirstStore, out bool somePointsWasAutoRestored)
        {
            SignalLayerFixedFreq to;
            if (previousIndexer == null)
            {
                to = new SignalLayerFixedFreqLow(fileNameMask, reason, true, pointsCntBeforeFirstStore, this, out somePointsWasAutoRestored);
            }
            else
            {
                to = new SignalLayerFixedFreqProbValIndexer(fileNameMask, previousIndexer, reason, false, pointsCntBeforeFirstStore, this, out somePointsWasAutoRestored);
            }
            return to;
        }

        /// <summary>
        /// The in-place restore flag is set on layer 0's storage before the rebuild.
        /// VerifyThatAutoRestoreModeEnded later clears it on every layer.
        /// </summary>
        protected override void RestoreIndexersRecursive()
        {
            _indexers[0].Storage.InplaceRestoreModeActivated = true;
            _indexers[0].RestoreIndexersRecursive(_indexers);
        }

        protected override void VerifyThatAutoRestoreModeEnded()
        {
            foreach (SignalLayerFixedFreq l in _indexers)
            {
                if (l.Storage.InplaceRestoreModeActivated)
                    l.Storage.InplaceRestoreModeActivated = false;
            }
        }

        /// <summary>
        /// Without a valid start time and step the signal can't map indexes to times, so opening
        /// fails with FileLoadException. Any exception disposes the partly built object before it
        /// is rethrown.
        /// </summary>
        public static SignalFixedFreq OpenSignal(string name, string group, string FileNameMask, bool AllowTestResume, int pointsCntForFirstStore, out bool signalAutomaticallyRestored)
        {
            SignalFixedFreq to = null;
            try
            {
                to = new SignalFixedFreq(name, group, FileNameMask);

                to.InitOpenSignal(AllowTestResume, pointsCntForFirstStore, out signalAutomaticallyRestored);

                if (!Altalia.Common.Check.Valid(to._startTime) ||
                    !Altalia.Common.Check.Valid(to._dT))
                    throw new FileLoadException(string.Format(FileMapperCache.localiz_Err_LoadSignalFail.GetTranslation(), to.Name));

                to._MyLowIndexer = to._indexers[0] as SignalLayerFixedFreqLow;
                
                return to;
            }
            catch
            {
                if (to != null)
                    to.Dispose();
                throw;
            }
        }

        /// <summary>
        /// No start time or step is set here. Until an AddSamples call supplies valid ones, every
        /// AddSamples call returns 0.
        /// </summary>
        public static SignalFixedFreq CreateNewSignal(string name, string group, string FileNameMask, double sensorMin, double sensorMax, int pointsCntForFirstStore)
        {
            SignalFixedFreq to = new SignalFixedFreq(name, group, FileNameMask);
            to.InitNewSignal(sensorMin, sensorMax, pointsCntForFirstStore);

            to._MyLowIndexer = to._indexers[0] as SignalLayerFixedFreqLow;

            return to;
        }

        public static SignalFixedFreq CreateNewSignalMemoryBased(string name, string group, double sensorMin, double sensorMax)
        {
            // An empty file mask and 0 points for the first store are passed for the memory-based
            // variant.
            SignalFixedFreq to = new SignalFixedFreq(name, group, "");
            to.InitNewSignal(sensorMin, sensorMax, 0);


            to._MyLowIndexer = to._indexers[0] as SignalLayerFixedFreqLow;

            return to;
        }

        public static SignalFixedFreq CreateNewSignal(string name, string group, string FileNameMask, int pointsCntForFirstStore)
        {
            // NaN sensor limits are passed when the caller gives none.
            return CreateNewSignal(name, group, FileNameMask, double.NaN, double.NaN, pointsCntForFirstStore);
        }

        public static SignalFixedFreq CreateNewSignalMemoryBased(string name, string group)
        {
            return CreateNewSignalMemoryBased(name, group, double.NaN, double.NaN);
        }

        public override SignalType Type
        {
            get 
            {
                // The Memory flag is OR-ed onto the base type, so callers must test flags rather
                // than compare for equality.
                SignalType to = SignalType.FixedFreqSingleValueWithProbRanges;
                if (IsMemoryBased)
                    to |= SignalType.Memory;
                return to;
            }
        }

        public double StartTime
        {
            get { return _startTime; }
        }

        public double dT
        {
            get { return _dT; }
        }

        /// <summary>
        /// The value passed in is a point index, turned into a time here before the base handles
        /// it. For example, start 100, step 0.1 and index 50 give 105.
        /// </summary>
        protected override void _OnFileStorageStorePage(double lastPointTime)
        {
            lastPointTime = _startTime + _dT * lastPointTime;
            base._OnFileStorageStorePage(lastPointTime);
        }
        
        /// <summary>
        /// The vertical bounds come from the top layer, which covers the whole signal with the
        /// fewest entries. The horizontal span runs from the start time to the last point's time;
        /// for example, 100 points at step 0.5 from 10 give Right = 59.5. The page-unload lock
        /// keeps mapped pages loaded during the read. Only the first read fault raises the event,
        /// and it is raised after the write lock is released.
        /// </summary>
        protected override bool UpdateBoundsInfo()
        {
            bool isFirstErr = false;
            bool to = true;

            using (new SetLockRW(_locker, SetLockRW.Access.Write))
            {
                if (PointsCnt == 0)
                {
                    // An empty signal gets a zero rectangle and still reports success.
                    _dataRect = new RectD(0, 0, 0, 0);
                    return true;
                }

                try
                {
                    FileMapperCache.Inst.LockPageUnload();

                    float mostLeftSignalLevel, mostRightSignalLevel;
                    _indexers[_indexers.Count - 1].GetDataRange(out mostLeftSignalLevel, out mostRightSignalLevel);

                    _dataRect.Bottom = mostLeftSignalLevel;
                    _dataRect.Top = mostRightSignalLevel;
                    _dataRect.Left = _startTime;
                    _dataRect.Right = _startTime + _dT * (PointsCnt - 1);
                }
                catch
                {
                    isFirstErr = !_fileReadFault;
                    _fileReadFault = true;
                    to = false;
                }
                finally
                {
                    FileMapperCache.Inst.UnlockPageUnload();
                }
            }

            if (isFirstErr)
                _RaiseFileReadFault();

            return to;
        }

        /// <summary>
        /// Writes a flag byte followed by the start time and the step: 17 bytes after the base's
        /// part. ApplyStoredConfig reads them back in the same order.
        /// </summary>
        protected override void lowLayer_OnNeedAdditionalInfoForHeader(List<byte> exInfo)
        {
            base.lowLayer_OnNeedAdditionalInfoForHeader(exInfo);
            exInfo.Add(0x01); //types of extra info
            exInfo.AddRange(BitConverter.GetBytes(_startTime));
            exInfo.AddRange(BitConverter.GetBytes(_dT));
        }

        /// <summary>
        /// The fields are read after the base's part, advancing readPtr. Only flag value 0x01 is
        /// accepted, and a non-finite or non-positive step is rejected. When the base fails but
        /// this part succeeds, the layers are still updated and the base's false is returned at the
        /// end.
        /// </summary>
        protected override bool ApplyStoredConfig(byte[] storedExData, ref int readPtr)
        {
            bool to = base.ApplyStoredConfig(storedExData, ref readPtr);

            if (storedExData.Length < readPtr + 1 + sizeof(double) + sizeof(double))
                return false;

            byte ConfigTypes = storedExData[readPtr];
            readPtr++;
            if (ConfigTypes == 0 || ConfigTypes > 0x01)
                return false;

            if ((ConfigTypes & 0x01) == 0x01)
            {
                if (storedExData.Length < readPtr +  + sizeof(double) + sizeof(double))
                    return false;

                _startTime = BitConverter.ToDouble(storedExData, readPtr);
                readPtr += sizeof(double);
                _dT = BitConverter.ToDouble(storedExData, readPtr);
                readPtr += sizeof(double);

                if (!Altalia.Common.Check.Valid(_startTime) ||
                    !Altalia.Common.Check.Valid(_dT) ||
                    _dT <= 0)
                    return false;
            }


            // Each layer gets the step of its own points. With _dT 0.01 and a compression of 16
            // per layer, the layers get 0.01, 0.16 and 2.56.
            double step = _dT;
            foreach (SignalLayerFixedFreq l in _indexers)
            {
                l.StartTime = _startTime;
                l.dT = step;
                step *= l.GetIndexCompression();
            }

            return to;
        }

        /// <summary>
        /// Reduces the min/max samples of the other overload to plain samples. On failure the
        /// output is emptied and false is returned.
        /// </summary>
        public override bool GetGraphData(IAxis xAxis, ref GraphSample[] data, AbortFlag asyncAbort)
        {
            GraphSampleProb[] gs = new GraphSampleProb[0];

            if (!GetGraphData(xAxis, ref gs, asyncAbort))
            {
                Array.Resize(ref data, 0);
                return false;
            }

            if (data == null || data.Length != gs.Length)
                Array.Resize(ref data, gs.Length);

            for (int i = 0; i < gs.Length; i++)
            {
                data[i] = new GraphSample(gs[i].ScreenPosX, gs[i].MinPoint, gs[i].MaxPoint);
            }

            return true;
        }

        /// <summary>
        /// Early exits inside the lock return true, but `to` is still false, so the finally block
        /// empties data. A disposed signal or an unusable axis therefore yields an empty result
        /// that is not an error.
        /// </summary>
        public bool GetGraphData(IAxis xAxis, ref GraphSampleProb[] data, AbortFlag asyncAbort)
        {
            bool isFirstErr = false;
            bool to = false;
            try
            {
                using (new SetLockRW(_locker, SetLockRW.Access.Read))
                {
                    if(_disposed)
                        return true;

                    if (xAxis.Disposed ||
                        xAxis.MaxValue == xAxis.MinValue)
                        return true;

                    int len = xAxis.Length;
                    if (len == 0)
                        return true;

                    if (_indexers.Count <= 0)
                        return true;

                    List<GraphSampleProb> gslist = new List<GraphSampleProb>(len);
                    
                    FileMapperCache.Inst.LockPageUnload();

                    try
                    {
                        double weight = xAxis.GetPixelWeight(0);

                        if (xAxis.GetPixelWeight(xAxis.Length - 1) != weight)  //unlikely to be: non linear scale
                        {
                            to = false;
                            // The return skips the unlock after the catch, so the lock is released
                            // here to keep the lock and unlock calls paired.
                            FileMapperCache.Inst.UnlockPageUnload();
                            return true;
                        }

                        // This starts as raw points per pixel. Dividing by each layer's
                        // compression gives the points per pixel in the next layer. The loop stops
                        // at the coarsest layer that still has at least one point per pixel. For
                        // example, 1 s per pixel, _dT 0.01 and compression 16 give 100, then 6.25,
                        // then 0.39, so layer 1 is used.
                        double approxIndexCompession = (weight / _dT);
                        int sourceIndexerNum = 0;

                        for (; sourceIndexerNum < _indexers.Count - 1; sourceIndexerNum++)
                        {
                            approxIndexCompession /= _indexers[sourceIndexerNum].GetIndexCompression();

                            if (approxIndexCompession < 1)
                                break;
                        }

                        _indexers[sourceIndexerNum].GetGraphData(xAxis, XAxisAdditionalOffset, asyncAbort, ref gslist);

                        to = true;
                    }
                    catch
                    {
                        isFirstErr = !_fileReadFault;
                        _fileReadFault = true;
                        to = false;
                    }
                    FileMapperCache.Inst.UnlockPageUnload();

                    // An abort requested during the read turns a successful read into failure, so
                    // partial data is never published.
                    to &= !asyncAbort.Aborted;
                    if (to)
                    {
                        Array.Resize(ref data, gslist.Count);
                        gslist.CopyTo(data, 0);
                        // The transform is applied to the copy handed to the caller, not to the
                        // stored layer data.
                        Transform.ListTransform(data);
                    }
                }
            }
            finally
            {
                if(!to)
                    Array.Resize(ref data, 0);

                if (isFirstErr)
                    _RaiseFileReadFault();
            }

            return to;
        }

        /// <summary>
        /// An index past the end yields an empty array and true. index == PointsCnt passes and
        /// clips count to 0. Otherwise count is clipped to the points left; for example, PointsCnt
        /// 100, index 90 and count 20 read 10 points.
        /// </summary>
        public override bool GetTableData(long index, int count, ref DataSample[] data)
        {
            bool to = true;
            bool isFirstErr = false;
            using (new SetLockRW(_locker, SetLockRW.Access.Read))
            {
                data = null;
                if (index < 0 || index > PointsCnt)
                {
                    if (data == null)
                        data = new DataSample[0];
                    else if (data.Length != 0)
                        Array.Resize(ref data, 0);

                    return true;
                }
                if (index + count > PointsCnt)
                    count = (int)(PointsCnt - index);  

                FileMapperCache.Inst.LockPageUnload();
                try
                {
                    to &= _GetMyLowIndexer().GetTableData(index, count, XAxisAdditionalOffset, ref data);
                }
                catch
                {
                    isFirstErr = !_fileReadFault;
                    _fileReadFault = true;

                    to = false;
                }
                FileMapperCache.Inst.UnlockPageUnload();

                // The transform is skipped on failure and when it is empty.
                if (to && !Transform.IsEmpty())
                    Transform.ListTransform(data);
            }

            if (isFirstErr)
                _RaiseFileReadFault();

            return to;
        }

        /// <summary>
        /// Indexes past the end are clamped to the last point. Negative indexes are not clamped.
        /// For example, start 5, offset 0, step 0.2 and index 10 give 7.
        /// </summary>
        public override double GetPointTime(long nIndex, bool assumeOptimizedLockCall)
        {
            if (nIndex >= PointsCnt)
                nIndex = PointsCnt - 1;

            return _startTime + XAxisAdditionalOffset + nIndex * _dT;
        }

        /// <summary>
        /// Returns the first index whose time is at least x, limited to 0..PointsCnt, where
        /// PointsCnt means past the end. The two checks after the clamps correct floating-point
        /// error in Ceiling. For example, start 0, step 0.5 and x 1.2 give Ceiling(2.4) = 3. Time
        /// 1.5 is not below x and time 1.0 is below it, so the result is 3.
        /// </summary>
        public override long FindPointByX(double x)
        {
            long to = (long)Math.Ceiling((x - (XAxisAdditionalOffset + _startTime)) / _dT);

            if (to <= 0)
                return 0;
            else if (to >= PointsCnt)
                return PointsCnt;
            else if (_startTime + XAxisAdditionalOffset + (to) * _dT < x)
                return to + 1;
            else if (_startTime + XAxisAdditionalOffset + (to - 1) * _dT >= x)
                return to - 1;
            else
                return to;
        }

        /// <summary>
        /// lock(this) serializes the lazy fill. Callers that already hold the signal's
        /// reader-writer lock still pass through it.
        /// </summary>
        private SignalLayerFixedFreqLow _GetMyLowIndexer()
        {
            lock (this)
            {
                if (_MyLowIndexer == null)
                    _MyLowIndexer = _indexers[0] as SignalLayerFixedFreqLow;
            }

            return _MyLowIndexer;
        }

        /// <summary>
        /// These overloads wrap single samples in a list. Overloads without a time pass NaN, which
        /// keeps the stored start time and step.
        /// </summary>
        public uint AddSamples(double startTime, double dT, DataSampleFix sample)
        {
            List<DataSampleFix> sl = new List<DataSampleFix>(1);
            sl.Add(sample);
            return AddSamples(startTime, dT, sl);
        }

        public uint AddSamples(DataSampleFix sample)
        {
            List<DataSampleFix> sl = new List<DataSampleFix>(1);
            sl.Add(sample);
            return AddSamples(double.NaN, double.NaN, sl);
        }

        public uint AddSamples(List<DataSampleFix> samples)
        {
            return AddSamples(double.NaN, double.NaN, samples);
        }

        /// <summary>
        /// Returns the number of samples handed to layer 0, or 0 in three cases: the signal is
        /// disposed, no valid timing is known, or the list is empty. A supplied time and step
        /// replace the stored ones only while none are valid or the signal has no points. Otherwise
        /// they are ignored, so later batches can't shift the time base.
        /// </summary>
        public uint AddSamples(double startTime, double dT, List<DataSampleFix> samples)
        {
            uint to = 0;
            bool isFileWriteFault = false;
            bool isFileWriteRestored = false;
            bool isFileReadFault = false;

            using (new SetLockRW(_locker, SetLockRW.Access.Write))
            {
                if (_disposed)
                    return 0;

                // This count before the write becomes the absolute index of the packet's first
                // point.
                long pointsCnt = _indexers[0].FullPointsCnt;
                
                bool _validStartTimeAndStep = Altalia.Common.Check.Valid(_startTime) && Altalia.Common.Check.Valid(_dT);
                if (Altalia.Common.Check.Valid(startTime) && Altalia.Common.Check.Valid(dT))
                {
                    if ((!_validStartTimeAndStep) ||
                        pointsCnt == 0)
                    {
                        _startTime = startTime;
                        _dT = dT;
                    }
                }
                else if (!_validStartTimeAndStep)
                {
                    return 0;
                }

                if (samples.Count == 0)
                    return 0;

                // The vertical bounds are reset to NaN on the first batch, so the first valid
                // sample sets both Top and Bottom.
                if (pointsCnt == 0)
                {
                    _dataRect.Top = _dataRect.Bottom = double.NaN;
                    _dataRect.Left = _startTime;
                }
                for (int i = 0; i < samples.Count; i++)
                {
                    // Gaps are left out of the bounds.
                    if (samples[i].IsDiscontinuity)
                        continue;

                    if (double.IsNaN(_dataRect.Top) || samples[i].Value > _dataRect.Top)
                        _dataRect.Top = samples[i].Value;
                    if (double.IsNaN(_dataRect.Bottom) || samples[i].Value < _dataRect.Bottom)
                        _dataRect.Bottom = samples[i].Value;
                }

                try
                {
                    // The write-fault flag changes only on transitions, so each fault and each
                    // recovery raises one event.
                    if (!_GetMyLowIndexer().AddSamples(new DataPacket_DataSampleFix(_startTime, _dT, pointsCnt, samples), _indexers))
                    {
                        if (!_fileWriteFault)
                        {
                            _fileWriteFault = true;
                            isFileWriteFault = true;
                        }
                    }
                    else if (_fileWriteFault)
                    {
                        _fileWriteFault = false;
                        isFileWriteRestored = true;
                    }
                    _dataRect.Right = _startTime + _dT * (_indexers[0].FullPointsCnt - 1);
                    // The whole batch, gaps included, counts as added even when layer 0 reports a
                    // write failure. Only an exception leaves the result at 0.
                    to += (uint)samples.Count;
                }
                catch
                {
                    isFileReadFault = !_fileReadFault;
                    _fileReadFault = true;
                }
            }
            // Events are raised after the lock is released. The early returns above skip all of
            // them. Past them, DataChanged fires even when the write threw.
            _RaiseDataChanged();
            if (isFileReadFault)
                _RaiseFileReadFault();
            if (isFileWriteFault)
                _RaiseFileWriteFault();
            else if (isFileWriteRestored)
                _RaiseFileWriteRestored();

            return to;
        }

        /// <summary>
        /// The argument is the number of raw points checked so far. Returning false stops the
        /// verification.
        /// </summary>
        public delegate bool VerifyIndexerProgressDelegate(long nVerifiedPointsCnt);

        /// <summary>
        /// Walks all raw points, rebuilding each layer's ranges, and throws when a stored range
        /// differs. freezedVerificationVals[k] accumulates the union of layer k's items for the
        /// current group of layer k+1. Slot 0 of indexers stays null because layer 0 is read
        /// through myLowIndexer.
        /// </summary>
        public void VerifyIndexers(VerifyIndexerProgressDelegate progressFunc)
        {
            SignalLayerFixedFreqLow myLowIndexer = _GetMyLowIndexer();
            SignalLayerFixedFreqProbValIndexer[] indexers = new SignalLayerFixedFreqProbValIndexer[_indexers.Count];
            for (int i = 1; i < _indexers.Count; i++)
                indexers[i] = _indexers[i] as SignalLayerFixedFreqProbValIndexer;

            DataRangeFixProb[] freezedVerificationVals = new DataRangeFixProb[_indexers.Count];
            for (int i = 0; i < _indexers.Count; i++)
                freezedVerificationVals[i] = DataRangeFixProb.CreateNaN();

            long nowIndexPtr = 0;

            freezedVerificationVals[0] = DataRangeFixProb.CreateNaN();
            bool isFirstErr = false;
            try
            {
                // Every million points the page-unload lock is released and taken again so the
                // cache can drop pages. progressFunc is then called. A return from here still
                // unlocks in the finally block.
                long nextStepToCallProgressFunc = Math.Min(1000000, myLowIndexer.FullPointsCnt);
                FileMapperCache.Inst.LockPageUnload();
                while (nowIndexPtr < myLowIndexer.FullPointsCnt)
                {
                    if (nowIndexPtr >= nextStepToCallProgressFunc)
                    {
                        FileMapperCache.Inst.UnlockPageUnload();
                        FileMapperCache.Inst.LockPageUnload();
                        nextStepToCallProgressFunc = Math.Min(nextStepToCallProgressFunc + 1000000, myLowIndexer.FullPointsCnt);
                        if (progressFunc != null && !progressFunc(nowIndexPtr))
                            return;
                    }

                    // One group of raw points, or fewer at the end, is merged into slot 0, with
                    // each point's time computed from its index.
                    for (int i = 0; i < myLowIndexer.GetIndexCompression(); i++)
                    {
                        DataSampleFix nextSrcData = myLowIndexer.GetSample(nowIndexPtr, true);
                        freezedVerificationVals[0].Union(_startTime + _dT * nowIndexPtr, ref nextSrcData);
                        nowIndexPtr++;

                        if (nowIndexPtr >= myLowIndexer.FullPointsCnt)
                            break;
                    }

                    // The index of the group just closed within layer 1. For example, with
                    // compression 4, raw points 0..3 give 3 / 4 = 0.
                    long iPointInLayerI = (nowIndexPtr - 1) / myLowIndexer.GetIndexCompression();
                    int layerNum = 0;
                    for (; layerNum + 1 < indexers.Length; layerNum++)
                    {
                        DataRangeFixProb nextIndexedSrcData = indexers[layerNum + 1].GetRangeX(iPointInLayerI);

                        // Times, extremes and average must match exactly, because both sides are
                        // computed from the same stored values.
                        if (nextIndexedSrcData.MaxSample.Time != freezedVerificationVals[layerNum].MaxSample.Time ||
                            nextIndexedSrcData.MaxSample.Value != freezedVerificationVals[layerNum].MaxSample.Value ||
                            nextIndexedSrcData.MinSample.Time != freezedVerificationVals[layerNum].MinSample.Time ||
                            nextIndexedSrcData.MinSample.Value != freezedVerificationVals[layerNum].MinSample.Value ||
                            nextIndexedSrcData.Average != freezedVerificationVals[layerNum].Average)
                            throw new Exception(string.Format(SignalLocalization.localiz_RstrWrn_PartlyDamagedIndexer.GetTranslation(), nowIndexPtr));

                        freezedVerificationVals[layerNum + 1].Union(ref nextIndexedSrcData);
                        // Checking moves up a layer only when this item closes a full group of the
                        // next layer, or when the data has ended. The end case lets partial groups
                        // at every level be checked too.
                        if (nowIndexPtr < myLowIndexer.FullPointsCnt)
                            if ((iPointInLayerI + 1) % indexers[layerNum + 1].GetIndexCompression() != 0)
                                break;

                        iPointInLayerI /= indexers[layerNum + 1].GetIndexCompression();
                    }

                    // Accumulators for the layers whose groups were just checked are cleared.
                    // Higher accumulators keep collecting.
                    for (; layerNum >= 0; layerNum--)
                        freezedVerificationVals[layerNum] = DataRangeFixProb.CreateNaN();
                }
            }
            catch
            {
                // The fault flag is set before the exception is rethrown. The event is raised only
                // for the first fault, in the finally block.
                isFirstErr = !_fileReadFault;
                _fileReadFault = true;
                throw;
            }
            finally
            {
                FileMapperCache.Inst.UnlockPageUnload();

                if (isFirstErr)
                    _RaiseFileReadFault();
            }
        }

        /// <summary>
        /// Import is allowed only into an empty signal. On failure every layer is disposed and the
        /// signal's files are deleted before the exception is rethrown. An import that adds nothing
        /// is rejected unless allowEmptyFile is set.
        /// </summary>
        public override AddSamplesResult ImportFromFile(string sourcePathAndFileMask, bool allowEmptyFile, OnRestoreProgressUpdate restoreProgressUpdate, out string logLine)
        {
            if (PointsCnt > 0)
            {
                logLine = SignalLocalization.localiz_RstrErr_InvalidDestSignal.GetTranslation();
                throw new Exception(logLine);
            }

            AddSamplesResult to;

            try
            {
                to = AppendFromFile(sourcePathAndFileMask, restoreProgressUpdate, out logLine);
            }
            catch
            {
                // The file list is taken before the layers are disposed, because it may depend on
                // them.
                List<string> myFiles = UsedFiles;
                using (new SetLockRW(_locker, SetLockRW.Access.Write))
                {
                    foreach (SignalLayerFixedFreq l in _indexers)
                        l.Dispose();
                    _indexers.Clear();
                }

                foreach (string s in myFiles)
                {
                    try
                    {
                        // Delete errors are ignored so the original exception is the one rethrown.
                        File.Delete(s);
                    }
                    catch { }
                }

                throw;
            }

            if (to.SamplesAdded == 0 && !allowEmptyFile)
                throw new Exception(SignalLocalization.localiz_RstrErr_EmptySignalFile.GetTranslation());

            return to;
        }

        /// <summary>
        /// Reads a stored file's header and points and appends the points through AddSamples. The
        /// start time and step come from the source header. A damaged header is tolerated, with a
        /// log line, if the timing is still usable afterwards. logLine reports the shortfall or
        /// surplus of restored points.
        /// </summary>
        public override AddSamplesResult AppendFromFile(string sourcePathAndFileMask, OnRestoreProgressUpdate restoreProgressUpdate, out string logLine)
        {
            logLine = "";
            bool someValuesWasRestoredCorrupted = false;
            FileMapperStorage_DataSampleFix fmsFixedStorage = null;
            bool cacheLock = false;
            AddSamplesResult to = new AddSamplesResult();
            try
            {
                sourcePathAndFileMask = sourcePathAndFileMask.Replace("{0}", "0{0}");
                byte[] exFileHeader;
                long originalFilePointsWasCollected;
                // The number returned through originalFilePointsWasCollected is subtracted later
                // from the storage's count to get the points expected.
                fmsFixedStorage = FileMapperStorage<DataSampleFix, FileMapperStorage_DataSampleFix>.OpenStorageForRestore(sourcePathAndFileMask, out originalFilePointsWasCollected, out exFileHeader);

                int srcExHeaderReadPtr = 0;
                if (!ApplyStoredConfig(exFileHeader, ref srcExHeaderReadPtr) ||
                    srcExHeaderReadPtr != exFileHeader.Length)
                {
                    logLine = string.Format(SignalLocalization.localiz_RstrErr_HeaderDamaged.GetTranslation(), Name);

                    if(!Common.Check.Valid(_startTime) || !Common.Check.Valid(_dT) || _dT <= 0)
                        throw new Exception(logLine);
                }

                if (originalFilePointsWasCollected != 0)
                    someValuesWasRestoredCorrupted = true;

                long srcPointsCnt = fmsFixedStorage.PointsCnt;
                if (srcPointsCnt > 0)
                {
                    long lastAddedFilePct = 0;
                    long restoredPointsCnt = 0;
                    const long pointsForOnePacket = 100000;
                    // Points are copied in packets of 100000. The page-unload lock covers only the
                    // reading of each packet and is dropped before AddSamples, which takes the
                    // signal's write lock.
                    List<DataSampleFix> packedSamples = new List<DataSampleFix>((int)pointsForOnePacket);

                    FileMapperCache.Inst.LockPageUnload();
                    cacheLock = true;

                    FileMapperStorage<DataSampleFix, FileMapperStorage_DataSampleFix>.PointerInFile srcDataIterator = fmsFixedStorage.GetPointIterator(0);
                    while (restoredPointsCnt < srcPointsCnt)
                    {
                        if (!cacheLock)
                        {
                            FileMapperCache.Inst.LockPageUnload();
                            cacheLock = true;
                            // The iterator's position is refreshed after locking again, because
                            // pages may have moved while the lock was released.
                            srcDataIterator.UpdatePointerAfterCacheOptimize();
                        }

                        long packetSamples = Math.Min(pointsForOnePacket, srcPointsCnt - restoredPointsCnt);
                        packedSamples.Clear();

                        DataSampleFix srcSample = new DataSampleFix();
                        Exception delayedException = null;

                        try
                        {

                            for (long i = 0; i < packetSamples; i++)
                            {
                                if (!srcDataIterator.GetCurPoint(ref srcSample))
                                {
                                    // When the file ends early, srcPointsCnt shrinks to the points
                                    // read so far, which ends the outer loop.
                                    srcPointsCnt = restoredPointsCnt;
                                    break;
                                }
                                packedSamples.Add(srcSample);
                                restoredPointsCnt++;

                                if (!srcDataIterator.MoveNext())
                                {
                                    srcPointsCnt = restoredPointsCnt;
                                    break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // A read error is held until the points read before it are added, so
                            // they are kept, and it is then rethrown.
                            delayedException = e;
                        }

                        FileMapperCache.Inst.UnlockPageUnload();
                        cacheLock = false;

                        long saI = AddSamples(packedSamples);
                        // A short packet counts as corruption. This covers both an early end of
                        // the file and AddSamples adding fewer points than read.
                        if (saI != packetSamples)
                            someValuesWasRestoredCorrupted = true;

                        to.SamplesAdded += saI;

                        // The progress value is the points read times the size that SizeOfStatic
                        // returns. It is reported whenever it has grown by more than 2,000,000
                        // since the last report.
                        long nowFilePct = restoredPointsCnt * DataSampleProb.SizeOfStatic();
                        if (nowFilePct - lastAddedFilePct > 2000000)
                        {
                            lastAddedFilePct = nowFilePct;
                            if (restoreProgressUpdate != null)
                                restoreProgressUpdate(nowFilePct);
                        }

                        if (delayedException != null)
                            throw delayedException;
                    }
                }

                // For example, 1000 points expected and 990 added append a note that 10 points
                // could not be restored.
                long pointsForRestore = fmsFixedStorage.PointsCnt - originalFilePointsWasCollected;
                if (someValuesWasRestoredCorrupted || pointsForRestore != to.SamplesAdded)
                {
                    if (logLine.Length > 0)
                        logLine += "\r\n";

                    logLine += string.Format(SignalLocalization.localiz_RstrInf_SignalRestored.GetTranslation(), Name);

                    if (pointsForRestore != to.SamplesAdded)
                    {
                        if (pointsForRestore > to.SamplesAdded)
                            logLine += "(" + string.Format(SignalLocalization.localiz_RstrInf_NotRestorablePointsInfo.GetTranslation(), pointsForRestore - to.SamplesAdded) + ")";
                        else
                            logLine += "(" + string.Format(SignalLocalization.localiz_RstrInf_AdditionalRestoredPointsInfo.GetTranslation(), to.SamplesAdded - pointsForRestore) + ")";
                    }

                }
            }
            finally
            {
                // The lock is released only if a read loop still holds it, so unlocks stay paired
                // with locks.
                if (cacheLock)
                    FileMapperCache.Inst.UnlockPageUnload();
                cacheLock = false;
                if (fmsFixedStorage != null)
                    fmsFixedStorage.Dispose();
            }

            return to;
        }
    }
}
