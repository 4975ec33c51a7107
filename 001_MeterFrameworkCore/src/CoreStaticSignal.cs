/*
 * CoreStaticSignal is a unit with one output whose data is set from outside rather than acquired.
 * SetData builds samples from paired time and value arrays. LoadData copies the signal, units and
 * Y range from another unit's output. Both methods write under _DataLocker and first wait until
 * the _Lock counter drops to zero, checking again every 300 ms. Loading from XML reopens the
 * stored output signal ids, and the number of ids must match the number of outputs.
 */
namespace MeterFramework.Core
{
    using System;
    using System.Runtime.InteropServices;
    using System.Xml;
    using ValreNor.Xml;
    using Altalia.Signals;

    [Guid("C9228548-CA0D-437C-940C-7E63A3E8DB96")]
    public class CoreStaticSignal : CoreUnit
    {
        public CoreStaticSignal(CoreScheme scheme)
            : base(scheme)
        {
            DefaultInit();
        }

        private void DefaultInit()
        {
            SetOutputsCount(1);
        }

        public override void LoadFromXml(XmlNode sourceNode)
        {
            base.LoadFromXml(sourceNode);
            var nodes = sourceNode.SelectNodes("Outputs/Output/ID");
            var list = new System.Collections.Generic.List<Guid>(nodes.Count);
            foreach (XmlNode node in nodes)
            {
                list.Add(node.NodeToGuid());
            }
            if (list.Count != Outputs.Count)
                throw new Exception("Число сигналов не соответствует количеству выходов");
            Outputs.OpenSignals(list);
        }

        public void SetData(double[] times, float[] values)
        {
            var sgn = Outputs[0].Signal;
            // Extra entries in the longer array are dropped. Example: 5 times and 3 values give 3
            // samples.
            var count = Math.Min(times.Length, values.Length);
            var samples = new System.Collections.Generic.List<DataSample>(count);
            for (int i = 0; i < count; i++)
            {
                samples.Add(new DataSample(times[i], values[i]));
            }
            lock (_DataLocker)
            {
                // Waits while another holder has the unit locked; the 300 ms timeout means the
                // count is checked again even if no pulse arrives.
                while (_Lock > 0)
                    System.Threading.Monitor.Wait(_DataLocker, 300);
                sgn.Signal(0).Clear();
                sgn.Signal(0).AddSamples(samples);
                // Replacing the data is flagged as NewData while the lock is still held.
                ProcessCoreMessage(EnumCoreMessage.NewData);
            }
        }

        public void LoadData(CoreOutput source)
        {
            var dest = Outputs[0].Signal;
            if (source == null)
                return;
            // The source owner is locked for the whole copy so its signal does not change while it
            // is copied; a null source returns before any lock is taken.
            source.Owner.Lock();
            lock (_DataLocker)
            {
                while (_Lock > 0)
                    System.Threading.Monitor.Wait(_DataLocker, 300);
                var srcSgn = source.Signal;
                MeterFramework.Core.Signal.BaseSignal.CopySignal(srcSgn, dest.Signal(0));
                // Units and the Y range are copied as well as the samples.
                dest.Units = srcSgn.Units;
                dest.SetMinMax(srcSgn.MinY, srcSgn.MaxY);
            }
            source.Owner.UnLock();
        }
    }}
