/*
 * Builds processing blocks that are wired into a graph network. Each CoreUnit owns a NetUnit node,
 * an InputCollection and an OutputCollection, and points its inputs at upstream outputs whenever
 * the net reports an input change. Change messages (new data, appended data, units, range) travel
 * downstream through SendCoreMessage and mark units dirty with the _DataReady and _NewPostProcData
 * flags. UpdateData then pulls recomputation upstream-first before PrepareData runs output
 * post-processing. CoreView is the sink: instead of forwarding data messages, it queues Lock,
 * UpdateData, NeedUpdateView and UnLock on the scheme's synchronizer. Each CoreOutput wraps a
 * MultiSignal whose signal 0 feeds post-processing and whose signal 1 receives its result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using ValreNor;
using ValreNor.Xml;
using Altalia.Signals;
using MeterFramework.Core.MathFunctions;
using MeterFramework.Core.Signal;
using MeterFramework.GraphNetwork;

namespace MeterFramework.Core
{
	public class CoreUnit : DisposableClass
	{
		#region Миемберы

		#region Связь с сетью

		/// <summary>
		/// The graph node this unit is bound to; all access to the subscription goes through the
		/// NetUnit setter so the handler is attached at most once.
		/// </summary>
		private NetUnit<CoreUnit> _NetUnit;
		public NetUnit<CoreUnit> NetUnit
		{
			get { return _NetUnit; }
			// Detaches the old node before attaching the new one; assigning the current value
			// returns early, so it does not remove the node from the scheme. Assigning null only
			// detaches, which is how Dispose releases the node.
			set
			{
				if ( _NetUnit == value )
					return;
				DetachFromNetUnit ();
				_NetUnit = value;
				AttachToNetUnit ();
			}
		}
		private void AttachToNetUnit ()
		{
			if ( _NetUnit == null )
				return;
			// The back-reference lets other units reach this CoreUnit through destination.Object
			// and InputObject.
			_NetUnit.Object = this;
			_NetUnit.OnInputChanged += NetUnit_OnInputChanged;
		}

		private void DetachFromNetUnit ()
		{
			if ( _NetUnit == null )
				return;
			_NetUnit.OnInputChanged -= NetUnit_OnInputChanged;
			// Removing the node from the net scheme drops its connections, so replacing NetUnit
			// also disconnects the unit.
			_NetUnit.RemoveFromScheme ();
			_NetUnit.Object = null;
		}

		private void NetUnit_OnInputChanged ( NetUnit<CoreUnit> sender, int inputNo )
		{
			// InputObject reports the upstream unit and its output index; when the input is
			// disconnected the unit is null and the ?. sets SourceOutput to null.
			var select_unit = sender.InputObject ( inputNo, out int select_output );
			Inputs[inputNo].SourceOutput = select_unit?.Outputs[select_output];
			// A rewired input may bring different data, units and range, so all three messages are
			// processed here and forwarded downstream.
			ProcessCoreMessage ( EnumCoreMessage.NewData );
			ProcessCoreMessage ( EnumCoreMessage.UnitsChanged );
			ProcessCoreMessage ( EnumCoreMessage.RangeChanged );
		}

		/// <summary>
		/// Resizes both collections to the net's counts; requires a non-null NetUnit.
		/// </summary>
		protected virtual void SynchWithNet ()
		{
			SetInputsCount ( _NetUnit.InputsCount );
			SetOutputsCount ( _NetUnit.OutputsCount );
		}

		#endregion

		public Guid ID { get; private set; }

		public DelegateOnCoreUnitChanged OnCoreUnitChanged;

		public void EmitOnCoreUnitChangedEvent ( EnumCoreUnitChangeType type )
		{
			OnCoreUnitChanged?.Invoke ( new OnCoreUnitChangedArgs ( this, type ) );
		}

		#region Входы

		public InputCollection Inputs { get; protected set; }

		/// <summary>
		/// The handler is unsubscribed while the net's input count changes, so any OnInputChanged
		/// raised during the resize does not reach NetUnit_OnInputChanged. Shrinking Inputs
		/// disconnects the removed inputs.
		/// </summary>
		public void SetInputsCount ( int inputs )
		{
			_NetUnit.OnInputChanged -= NetUnit_OnInputChanged;
			NetUnit.InputsCount = inputs;
			_NetUnit.OnInputChanged += NetUnit_OnInputChanged;
			Inputs.Count = inputs;
		}

		#endregion

		#region Выходы

		public OutputCollection Outputs { get; protected set; }

		/// <summary>
		/// Shrinking Outputs closes the removed signals and deletes their files, as done in
		/// OutputCollection.Count.
		/// </summary>
		protected void SetOutputsCount ( int outputs )
		{
			NetUnit.OutputsCount = outputs;
			Outputs.Count = outputs;
		}

		#endregion

		#region Рассылка сообщений

		/// <summary>
		/// Visits every destination of every output. The viewed list makes a unit fed by several
		/// outputs receive the message once per call. Example: outputs 0 and 1 both feed unit B, so
		/// B is processed once. Outputs with no net counterpart are skipped.
		/// </summary>
		protected void SendCoreMessage ( EnumCoreMessage msg )
		{
			var viewed = new List<CoreUnit> ();
			for ( int i = 0; i < Outputs.Count; i++ )
			{
				var output_ = NetUnit.OutputAt ( i );
				if ( null == output_ )
					continue;
				foreach ( var destination_ in output_.Destinations )
				{
					var unit_ = destination_.Object;
					if ( null == unit_ || viewed.Contains ( unit_ ) )
						continue;
					unit_.ProcessCoreMessage ( msg, this );
					viewed.Add ( unit_ );
				}
			}
			viewed.Clear ();
		}

		#endregion

		#endregion

		#region Создание и уничтожение

		/// <summary>
		/// DefaultInit runs inside this base constructor, so an override of CreateInputs runs
		/// before a derived constructor's body.
		/// </summary>
		protected CoreUnit ( CoreScheme scheme )
		{
			if ( scheme == null ) throw new ArgumentNullException ( nameof ( scheme ) );
			Scheme = scheme;
			DefaultInit ();
		}

		/// <summary>
		/// Clearing NetUnit detaches the node and removes it from the scheme; the outputs are then
		/// closed with their files deleted.
		/// </summary>
		protected override void Dispose ( bool disposing )
		{
			if ( disposing )
			{
				NetUnit = null;
				Outputs.DeleteAll ( true );
			}
			base.Dispose ( disposing );
		}

		#endregion

		#region Инициализация

		/// <summary>
		/// Scheme must already be set here: NetUnit is built on Scheme.NetScheme, and new outputs
		/// open signals in Scheme.StorageDir. Both collections start empty until SynchWithNet or
		/// the Set*Count methods size them.
		/// </summary>
		private void DefaultInit ()
		{
			CreateOutputs ();
			CreateInputs ();
			ID = Guid.NewGuid ();
			NetUnit = new NetUnit<CoreUnit> ( Scheme.NetScheme );
		}

		protected virtual void CreateInputs ()
		{
			Inputs = new InputCollection ( this );
		}

		private void CreateOutputs ()
		{
			// Each output gets two signals: index 0 is read by post-processing and index 1
			// receives its result.
			Outputs = new OutputCollection ( this, 2 );
		}

		public CoreScheme Scheme { get; private set; }

		#endregion

		#region Сообщения

		/// <summary>
		/// NewData invalidates everything and forces a full post-processing rebuild.
		/// NewPostProcData only sets the rebuild flag and leaves _DataReady alone, but is forwarded
		/// as NewData so downstream units recompute fully. Unknown messages throw.
		/// </summary>
		protected virtual void ProcessCoreMessage ( EnumCoreMessage msg, CoreUnit source )
		{
			switch ( msg )
			{
				case EnumCoreMessage.UnitsChanged:
				case EnumCoreMessage.RangeChanged:
					SendCoreMessage ( msg );
					break;
				case EnumCoreMessage.NewData:
					_DataReady = false;
					_NewData = true;
					_NewPostProcData = true;
					SendCoreMessage ( msg );
					break;
				// AddData leaves a pending NewData or NewPostProcData in place; otherwise both are
				// already clear, so PreparePostProcData continues from the current output position.
				case EnumCoreMessage.AddData:
					_DataReady = false;
					SendCoreMessage ( msg );
					break;
				case EnumCoreMessage.NewPostProcData:
					_NewPostProcData = true;
					SendCoreMessage ( EnumCoreMessage.NewData );
					break;
				default:
					throw new ArgumentOutOfRangeException ( nameof ( msg ), "In ProcessCoreMessage() not implement msg" );
			}
		}

		/// <summary>
		/// Convenience overload that uses this unit as the message source.
		/// </summary>
		public void ProcessCoreMessage ( EnumCoreMessage msg )
		{
			ProcessCoreMessage ( msg, this );
		}

		#endregion

		#region Управление

		// фактически - требование подготовки данных родителю
		public void UpdateData ()
		{
			// Upstream is asked only when data is stale, but PrepareData also runs when only
			// post-processing changed. Example: after PostProcOn toggles, _DataReady is still
			// true, so sources are not asked, yet _NewPostProcData triggers PrepareData.
			if ( !_DataReady )
				RequireUpdateData ();
			if ( !_DataReady || _NewPostProcData )
				PrepareData ();
		}

		/// <summary>
		/// Recursion means a whole upstream chain is prepared source-first before this unit
		/// computes; disconnected inputs are skipped.
		/// </summary>
		private void RequireUpdateData ()
		{
			for ( int i = 0; i < Inputs.Count; i++ )
			{
				var source = Inputs[i].SourceUnit;
				source?.UpdateData ();
			}
		}

		// здесь: собственно подготовка данных (вычисления)
		protected virtual void PrepareData ()
		{
			// Outputs rebuild from scratch only when _NewPostProcData is set; otherwise they
			// continue from their current position. The flags are cleared only after every output
			// is done.
			foreach ( var output in Outputs )
				output.PreparePostProcData ( _NewPostProcData );
			_DataReady = true;
			_NewPostProcData = false;
			_NewData = false;
		}

		#endregion

		#region Переключалка режимов работы

		public virtual EnumWorkingMode WorkingMode => Scheme.WorkingMode;

		#endregion

		#region Сохранение и загрузка настроек в XML

		/// <summary>
		/// CLSID is the type's GUID, taken from the Guid attribute where one is present, as on
		/// CoreView. LoadFromXml below reads back only ID and output settings, not input links.
		/// </summary>
		public virtual void SaveToXml ( XmlNode destNode )
		{
			var type = GetType ();
			destNode.AddXmlAttribute ( "Type", type.FullName );
			destNode.AddXmlAttribute ( "CLSID", type.GUID );
			destNode.AddXmlAttribute ( "ID", ID );
			destNode.AddXmlAttribute ( "NetUnit", NetUnit.ID );
			var inputs = destNode.AddXmlNode ( "Inputs" );
			Inputs.SaveToXml ( inputs );
			var outputs = destNode.AddXmlNode ( "Outputs" );
			Outputs.SaveToXml ( outputs );
		}

		/// <summary>
		/// Without an ID attribute, the Guid generated at construction is kept. Output settings
		/// apply only to outputs that already exist.
		/// </summary>
		public virtual void LoadFromXml ( XmlNode sourceNode )
		{
			var type = GetType ();
			var node_ = sourceNode.GetXmlAttribute ( "ID" );
			if ( node_ != null )
				ID = node_.AttributeToGuid ();
			var outputs_node = sourceNode.GetXmlNode ( "Outputs" );
			if ( outputs_node != null )
				Outputs.LoadFromXml ( outputs_node );
		}

		#endregion

		#region Управление в многопоточном режиме

		/// <summary>
		/// Increments the nesting count and recursively locks every upstream source while holding
		/// this unit's _DataLocker. Locks are therefore taken downstream-to-upstream along the
		/// chain.
		/// </summary>
		public void Lock ()
		{
			lock ( _DataLocker )
			{
				_Lock++;
				for ( int input_no = 0; input_no < Inputs.Count; input_no++ )
				{
					var source_unit = Inputs[input_no].SourceUnit;
					if ( source_unit != null )
					{
						source_unit.Lock ();
					}
				}
			}
		}

		/// <summary>
		/// The count never drops below zero. After the sources are released, PulseAll wakes any
		/// thread waiting on _DataLocker through Monitor.Wait.
		/// </summary>
		public void UnLock ()
		{
			lock ( _DataLocker )
			{
				if ( _Lock > 0 )
					_Lock--;
				for ( int input_no = 0; input_no < Inputs.Count; input_no++ )
				{
					var source_unit = Inputs[input_no].SourceUnit;
					if ( source_unit != null )
						source_unit.UnLock ();
				}
				Monitor.PulseAll ( _DataLocker );
			}
		}

		/// <summary>
		/// Nesting count of Lock calls not yet matched by UnLock.
		/// </summary>
		protected volatile int _Lock;

		/// <summary>
		/// False means sources must be refreshed before PrepareData. The flags are volatile because
		/// messages and the synchronizer's tasks may touch them from different threads.
		/// </summary>
		protected volatile bool _DataReady = true;

		protected volatile bool _NewData = true;

		/// <summary>
		/// True means outputs rebuild signal 1 from the start; its initial true makes the first
		/// PrepareData a full build.
		/// </summary>
		protected volatile bool _NewPostProcData = true;

		protected object _SettingsLocker = new object ();

		protected object _DataLocker = new object ();

		#endregion
	}

	/// <summary>
	/// This GUID is what SaveToXml writes as CLSID for views.
	/// </summary>
	[System.Runtime.InteropServices.Guid ( "6D5B4654-B6D9-483C-B10C-3AD1BAF1F009" )]
	public class
		CoreView : CoreUnit
	{
		public CoreView ( CoreScheme scheme ) : base ( scheme )
		{
			DefaultInit ();
		}

		private void DefaultInit ()
		{
		}

		/// <summary>
		/// Unlike CoreUnit, a view forwards nothing downstream. A range change triggers an update
		/// with synch false, a units change only raises the event, and data messages schedule work
		/// on the synchronizer instead of running on the caller's thread. Any other message throws.
		/// </summary>
		protected override void ProcessCoreMessage ( EnumCoreMessage msg, CoreUnit source )
		{
			switch ( msg )
			{
				case EnumCoreMessage.RangeChanged:
					NeedUpdateView ( false );
					break;
				case EnumCoreMessage.UnitsChanged:
					EmitOnCoreUnitChangedEvent ( EnumCoreUnitChangeType.UnitsChanged );
					break;
				case EnumCoreMessage.NewData:
					_DataReady = false;
					_NewData = true;
					Scheme.Synchronizer.EnqueueTask ( this, EnumSynchTaskType.SingleFirst, GetTaskOperations () );
					break;
				case EnumCoreMessage.AddData:
					_DataReady = false;
					Scheme.Synchronizer.EnqueueTask ( this, EnumSynchTaskType.SingleFirst, GetTaskOperations () );
					break;
				default:
					throw new ArgumentOutOfRangeException ( nameof ( msg ) );
			}
		}

		/// <summary>
		/// Operations run in this order: lock the upstream chain, pull and prepare data, raise
		/// OnUpdateView with synch true, and unlock. The iterator is lazy, so each call yields a
		/// fresh sequence.
		/// </summary>
		private IEnumerable<Action> GetTaskOperations ()
		{
			yield return Lock;
			yield return UpdateData;
			yield return NeedUpdateView;
			yield return UnLock;
		}

		public delegate void DelegateOnUpdateView ( CoreUnit sender, bool synch );

		public event DelegateOnUpdateView OnUpdateView;

		// событие необходимости обновить вид
		public void NeedUpdateView ()
		{
			NeedUpdateView ( true );
		}

		/// <summary>
		/// The handler is copied to a local first, so an unsubscribe between the null check and the
		/// call cannot null it.
		/// </summary>
		public void NeedUpdateView ( bool synch )
		{
			var handler = OnUpdateView;
			handler?.Invoke ( this, synch );
		}
	}

	#region Входы и выходы - связь блоков

	public class CoreInput
	{
		#region Проброс и отслеживание событий блока outputa

		private CoreOutput _sourceOutput;

		public CoreOutput SourceOutput
		{
			get { return _sourceOutput; }
			// Caches the source output's signal and rebinds the wrapper; null disconnects both.
			// The setter is internal, so rewiring happens inside the assembly, via
			// NetUnit_OnInputChanged and InputCollection.Count.
			internal set
			{
				if ( _sourceOutput == value )
					return;
				_sourceOutput = value;
				if ( null != _sourceOutput )
				{
					_signal = _sourceOutput.Signal;
					_SignalWrapper.Signal = _signal;
				}
				else
				{
					_signal = null;
					_SignalWrapper.Signal = null;
				}
			}
		}

		public CoreUnit SourceUnit => SourceOutput?.Owner;

		/// <summary>
		/// Units of the connected output, or null when the input is disconnected.
		/// </summary>
		public string SourceUnits => SourceOutput?.Units;

		#endregion

		private BaseSignal _signal;

		public BaseSignal Signal => _signal;

		/// <summary>
		/// The wrapper instance is readonly and is only rebound, so references taken through
		/// SignalWrappers stay the same object across rewiring.
		/// </summary>
		private readonly MF_CachedSignalWrapper _SignalWrapper = new MF_CachedSignalWrapper ( null );

		public MF_CachedSignalWrapper SignalWrapper => _SignalWrapper;

		public static string ClassType => typeof ( CoreInput ).FullName;

		/// <summary>
		/// A disconnected input writes only its Type; a connected one also records the source
		/// output's ID.
		/// </summary>
		public void SaveToXml ( XmlNode destNode )
		{
			destNode.AddXmlAttribute ( "Type", ClassType );
			if ( null != _sourceOutput )
				destNode.AddXmlNode ( "SourceID", _sourceOutput.ID );
		}
	}

	public class InputCollection : IEnumerable<CoreInput>
	{
		protected List<CoreInput> _List = new List<CoreInput> ();

		#region Количество входов

		public CoreUnit Owner { get; private set; }

		public InputCollection ( CoreUnit owner )
		{
			if ( null == owner )
				throw new ArgumentNullException ( nameof ( owner ) );
			Owner = owner;
		}

		public CoreInput this[int index] => _List[index];

		/// <summary>
		/// Growing adds unconnected inputs; shrinking removes from the end and disconnects each
		/// removed input first. Example: 3 to 1 removes index 2, then index 1. InputsCountChanged
		/// is raised once per actual change.
		/// </summary>
		public int Count
		{
			get { return _List.Count; }
			set
			{
				if ( Count == value )
					return;
				while ( Count < value )
				{
					_List.Add ( new CoreInput () );
				}
				while ( Count > value )
				{
					int last = _List.Count - 1;
					_List[last].SourceOutput = null;
					_List.RemoveAt ( last );
				}
				Owner.EmitOnCoreUnitChangedEvent ( EnumCoreUnitChangeType.InputsCountChanged );
			}
		}

		public int IndexOf ( CoreInput coreInput )
		{
			return _List.IndexOf ( coreInput );
		}

		#endregion

		#region Доступ к перечислениям по входам

		/// <summary>
		/// Empties the list without disconnecting inputs or raising InputsCountChanged.
		/// </summary>
		public void Clear ()
		{
			_List.Clear ();
		}

		/// <summary>
		/// One wrapper per input, in input order.
		/// </summary>
		public IEnumerable<ICoreMathFunction> SignalWrappers => _List.Select ( input => input.SignalWrapper )
			.Cast<ICoreMathFunction> ();

		public void ResetCaches ()
		{
			foreach ( var input in _List )
			{
				input.SignalWrapper.Reset ();
			}
		}

		/// <summary>
		/// Returns the latest last-sample time over connected inputs' active signals, ignoring NaN.
		/// Example: times 2.5, NaN and 4.0 give 4.0. The result is NaN when no input is connected
		/// or every time is NaN.
		/// </summary>
		public double GetLastTime ()
		{
			if ( Count < 0 )
				return double.NaN;
			double result = double.NaN;
			for ( int i = 0; i < Count; i++ )
			{
				if ( null != _List[i].Signal )
				{
					double value = BaseSignal.GetLastSample ( _List[i].Signal.ActiveSignal ).Time;
					if ( !double.IsNaN ( value ) )
					{
						if ( double.IsNaN ( result ) )
						{
							result = value;
						}
						else
						{
							if ( result < value )
								result = value;
						}
					}
				}
			}
			return result;
		}

		#endregion

		#region Сохранение и загрузка настроек в XML

		public static string ClassType => typeof ( InputCollection ).FullName;

		public void SaveToXml ( XmlNode destNode )
		{
			destNode.AddXmlAttribute ( "Type", ClassType );
			foreach ( var input in _List )
			{
				var input_node = destNode.AddXmlNode ( "Input" );
				input.SaveToXml ( input_node );
			}
		}

		#endregion

		public IEnumerator<CoreInput> GetEnumerator ()
		{
			return _List.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return _List.GetEnumerator ();
		}
	}

	public class CoreOutput
	{
		/// <summary>
		/// The MultiSignal is opened in the owner's scheme storage directory, so owner.Scheme must
		/// already be set; signalCount must be at least 1.
		/// </summary>
		public CoreOutput ( CoreUnit owner, int signalCount )
		{
			if ( null == owner )
				throw new ArgumentNullException ( nameof ( owner ) );
			if ( signalCount < 1 )
				throw new ArgumentOutOfRangeException ( nameof ( signalCount ) );
			Owner = owner;
			// Create signal and open file
			Signal = new MultiSignal ( signalCount );
			Signal.Open ( Owner.Scheme.StorageDir );
		}

		#region Сигнал - данные

		public BaseSignal Signal { get; }
		public CoreUnit Owner { get; }
		/// <summary>
		/// Same as the signal's ID; CoreInput.SaveToXml writes it as SourceID.
		/// </summary>
		public Guid ID => Signal.ID;

		public void ClearData ()
		{
			Signal.Clear ();
		}

		public bool HasData => Signal.HasData;

		#endregion

		#region Единицы измерения

		private string _defUnits;

		private string _userUnits;

		public string DefUnits
		{
			get { return _defUnits; }
			set
			{
				if ( _defUnits == value )
					return;
				_defUnits = value;
				ApplayUnits ();
			}
		}

		public string UserUnits
		{
			get { return _userUnits; }
			set
			{
				if ( _userUnits == value )
					return;
				_userUnits = value;
				ApplayUnits ();
			}
		}

		public string Units => Signal.Units;

		/// <summary>
		/// The effective units are UserUnits when non-empty, else DefUnits. Example: DefUnits "V"
		/// and empty UserUnits give "V"; setting UserUnits to "mV" changes Units, sends
		/// UnitsChanged downstream and raises the event. If the effective units stay the same,
		/// nothing is sent.
		/// </summary>
		private void ApplayUnits ()
		{
			var old_units = Units;
			Signal.Units = string.IsNullOrEmpty ( UserUnits ) ? DefUnits : UserUnits;
			if ( Units == old_units )
				return;
			Owner.ProcessCoreMessage ( EnumCoreMessage.UnitsChanged );
			Owner.EmitOnCoreUnitChangedEvent ( EnumCoreUnitChangeType.UnitsChanged );
		}

		#endregion

		#region Временная задержка сигнала

		public double TimeShift
		{
			// Stored as signal 0's X-axis offset; the setter sends NewData even when the value is
			// unchanged.
			get { return Signal.Signal ( 0 ).XAxisAdditionalOffset; }
			set
			{
				Signal.Signal ( 0 ).XAxisAdditionalOffset = value;
				Owner.ProcessCoreMessage ( EnumCoreMessage.NewData );
			}
		}

		public void SetLinearTransform ( float multiplier, float offset )
		{
			Signal.LinearTransform = new LinearTransform ( multiplier, offset );
			Owner.ProcessCoreMessage ( EnumCoreMessage.NewData );
		}

		#endregion

		#region Диапазон оси Y сигнала

		/// <summary>
		/// Equal values are ignored; otherwise RangeChanged is forwarded downstream by the owner
		/// and the change event is raised.
		/// </summary>
		public double Max
		{
			get { return Signal.MaxY; }
			set
			{
				if ( Max == value )
					return;
				Signal.MaxY = value;
				Owner.ProcessCoreMessage ( EnumCoreMessage.RangeChanged );
				Owner.EmitOnCoreUnitChangedEvent ( EnumCoreUnitChangeType.RangeChanged );
			}
		}

		public double Min
		{
			get { return Signal.MinY; }
			set
			{
				if ( Min == value )
					return;
				Signal.MinY = value;
				Owner.ProcessCoreMessage ( EnumCoreMessage.RangeChanged );
				Owner.EmitOnCoreUnitChangedEvent ( EnumCoreUnitChangeType.RangeChanged );
			}
		}

		/// <summary>
		/// Sets both bounds with a single notification, instead of the two that setting Min and Max
		/// separately would send.
		/// </summary>
		public void SetMinMax ( double min, double max )
		{
			if ( min == Min && max == Max )
				return;
			Signal.SetMinMax ( min, max );
			Owner.ProcessCoreMessage ( EnumCoreMessage.RangeChanged );
			Owner.EmitOnCoreUnitChangedEvent ( EnumCoreUnitChangeType.RangeChanged );
		}

		#endregion

		#region Состояние сигнала

		private bool _SignalIsValid = true;

		/// <summary>
		/// Raises only OutputsChanged; no core message is sent downstream.
		/// </summary>
		public bool SignalIsValid
		{
			get { return _SignalIsValid; }
			set
			{
				if ( SignalIsValid == value )
					return;
				_SignalIsValid = value;
				Owner.EmitOnCoreUnitChangedEvent ( EnumCoreUnitChangeType.OutputsChanged );
			}
		}

		#endregion

		#region Сохранение и загрузка настроек

		public static string ClassType => typeof ( CoreOutput ).FullName;

		/// <summary>
		/// Only UserUnits is saved, not DefUnits. LoadFromXml does not read ID back.
		/// </summary>
		public void SaveToXml ( XmlNode destNode )
		{
			destNode.AddXmlAttribute ( "Type", ClassType );
			destNode.AddXmlNode ( "ID", ID );
			destNode.AddXmlNode ( "Units", UserUnits );
			destNode.AddXmlNode ( "Min", Min );
			destNode.AddXmlNode ( "Max", Max );
			destNode.AddXmlNode ( "SignalIsValid", SignalIsValid );
			destNode.AddXmlNode ( "TimeShift", TimeShift );
		}

		/// <summary>
		/// Each value goes through its setter, so notifications fire for changed values. A present
		/// TimeShift always sends NewData.
		/// </summary>
		public void LoadFromXml ( XmlNode sourceNode )
		{
			var node_ = sourceNode.GetXmlNode ( "Units" );
			if ( null != node_ )
				UserUnits = node_.NodeToString ();
			node_ = sourceNode.GetXmlNode ( "Min" );
			if ( null != node_ )
				Min = node_.NodeToDouble ();
			node_ = sourceNode.GetXmlNode ( "Max" );
			if ( null != node_ )
				Max = node_.NodeToDouble ();
			node_ = sourceNode.GetXmlNode ( "SignalIsValid" );
			if ( null != node_ )
				SignalIsValid = node_.NodeToBool ();
			node_ = sourceNode.GetXmlNode ( "TimeShift" );
			if ( null != node_ )
				TimeShift = node_.NodeToDouble ();
		}

		#endregion

		#region Управление пост-обработкой данных

		public bool PostProcOn
		{
			// Any nonzero active index counts as on; turning it on makes signal 1, the
			// post-processed result, the active signal. NewPostProcData makes the owner rebuild
			// signal 1.
			get { return Signal.ActiveSignalIndex != 0; }
			set
			{
				if ( PostProcOn == value )
					return;
				Signal.ActiveSignalIndex = value ? 1 : 0;
				Owner.EmitOnCoreUnitChangedEvent ( EnumCoreUnitChangeType.OutputsSettingsChanged );
				Owner.ProcessCoreMessage ( EnumCoreMessage.NewPostProcData );
			}
		}

		private int _smoothingWindow = 20;

		public int SmoothingWindow
		{
			get { return _smoothingWindow; }
			// The value goes through Bound with 3 and 10000 as limits. Unlike PostProcType,
			// assigning the same value still notifies and triggers a rebuild.
			set
			{
				_smoothingWindow = value.Bound ( 3, 10000 );
				Owner.EmitOnCoreUnitChangedEvent ( EnumCoreUnitChangeType.OutputsSettingsChanged );
				Owner.ProcessCoreMessage ( EnumCoreMessage.NewPostProcData );
			}
		}

		private double _fcut = 50.0;

		public double Fcut
		{
			get { return _fcut; }
			set
			{
				_fcut = value.Bound ( 0, 100000000 );
				Owner.EmitOnCoreUnitChangedEvent ( EnumCoreUnitChangeType.OutputsSettingsChanged );
				Owner.ProcessCoreMessage ( EnumCoreMessage.NewPostProcData );
			}
		}

		private EnumPostProcType _postProcType = EnumPostProcType.Smoothing;

		public EnumPostProcType PostProcType
		{
			get { return _postProcType; }
			set
			{
				if ( PostProcType == value )
					return;
				_postProcType = value;
				Owner.EmitOnCoreUnitChangedEvent ( EnumCoreUnitChangeType.OutputsSettingsChanged );
				Owner.ProcessCoreMessage ( EnumCoreMessage.NewPostProcData );
			}
		}

		/// <summary>
		/// Returns null when post-processing is off or the type is not handled. Each call builds a
		/// new function reading signal 0 through a new wrapper, taking the current Fcut or window
		/// size.
		/// </summary>
		private ICoreMathFunction GetPostProcMath ()
		{
			if ( !PostProcOn )
				return null;
			if ( PostProcType == EnumPostProcType.LPFilter )
			{
				return new MF_ExpFilter ( new MF_CachedSignalWrapper ( Signal.Signal ( 0 ) ) )
					{ Mode = MF_ExpFilter.EnumExpFilterMode.Filter, Fcut = _fcut };
			}
			if ( PostProcType == EnumPostProcType.Smoothing )
			{
				return new MF_F_Smoothing ( new MF_CachedSignalWrapper ( Signal.Signal ( 0 ) ) )
					{ FrameSize = _smoothingWindow };
			}
			return null;
		}

		private ICoreMathFunction _curMath;

		// Подготовка данных выходов (рассчёты)
		internal void PreparePostProcData ( bool newData )
		{
			if ( newData )
			{
				_curMath = GetPostProcMath ();
				_curMath?.Reset ();
			}
			ProcessPostProcData ( newData );
		}

		/// <summary>
		/// Number of samples appended to signal 1 since the last rebuild; used as the start
		/// position for FillData.
		/// </summary>
		private long _outputCount;

		private void ProcessPostProcData ( bool newData )
		{
			// On new data signal 1 is cleared even when post-processing is off, so turning it off
			// leaves signal 1 empty.
			if ( newData )
			{
				Signal.Signal ( 1 ).Clear ();
				_outputCount = 0;
			}

			if ( null == _curMath )
				return;
			var loadedSamples = new List<DataSample> ( 128 );
			bool hasData = true;
			// Requests up to 128 samples from position _outputCount and appends them, advancing
			// _outputCount by loadedSamples.Count. The loop repeats while FillData returns true.
			do
			{
				hasData = _curMath.FillData ( loadedSamples, _outputCount, 128 );
				Signal.Signal ( 1 ).AddSamples ( loadedSamples );
				_outputCount += loadedSamples.Count;
			}
			while ( hasData );
		}

		#endregion
	}

	public class OutputCollection : IEnumerable<CoreOutput>
	{
		/// <summary>
		/// Each output is created with _signalCount signals; CoreUnit passes 2.
		/// </summary>
		protected List<CoreOutput> _List = new List<CoreOutput> ();

		#region Количество выходов

		public CoreUnit Owner { get; private set; }
		private readonly int _signalCount;

		public OutputCollection ( CoreUnit owner, int signalCount = 1 )
		{
			if ( null == owner )
				throw new ArgumentNullException ( nameof ( owner ) );
			if ( signalCount < 1 )
				throw new ArgumentOutOfRangeException ( nameof ( signalCount ) );
			Owner = owner;
			_signalCount = signalCount;
		}

		public CoreOutput this[int index] => _List[index];

		public int Count
		{
			get { return _List.Count; }
			// Growing creates outputs, each opening a new signal. Shrinking closes removed signals
			// with their files deleted. Unlike InputCollection, no change event is raised.
			set
			{
				if ( Count == value )
					return;
				while ( Count < value )
				{
					var new_output = new CoreOutput ( Owner, _signalCount );
					_List.Add ( new_output );
				}
				while ( Count > value )
				{
					_List[Count - 1].Signal.Close ( true );
					_List.RemoveAt ( Count - 1 );
				}
			}
		}

		public int IndexOf ( CoreOutput coreOutput )
		{
			return _List.IndexOf ( coreOutput );
		}

		public IEnumerator<CoreOutput> GetEnumerator ()
		{
			return _List.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return _List.GetEnumerator ();
		}

		#endregion

		#region Доступ к перечислениям по выходам

		public IEnumerable<BaseSignal> Signals => _List.Select ( output => output.Signal );

		public void ClearAllData ()
		{
			foreach ( var output in _List )
			{
				output.ClearData ();
			}
		}

		public void ReopenAll ()
		{
			foreach ( var signal in Signals )
			{
				signal.Reopen ();
			}
		}

		public void SaveAll ()
		{
			foreach ( var signal in Signals )
			{
				signal.Save ();
			}
		}

		public void CloseAll ( bool deleteFiles )
		{
			foreach ( var signal in Signals )
			{
				signal.Close ( deleteFiles );
			}
		}

		/// <summary>
		/// Closes every signal, optionally deleting files, then forgets all outputs.
		/// </summary>
		public void DeleteAll ( bool deleteFiles )
		{
			CloseAll ( deleteFiles );
			_List.Clear ();
		}

		/// <summary>
		/// Resizes to one output per Guid, then closes each output's current signal, deleting its
		/// files, and reopens it on the stored Guid. Outputs map to Guids in list order; newly
		/// grown outputs first open a fresh signal that is immediately closed.
		/// </summary>
		public void OpenSignals ( List<Guid> guids )
		{
			Count = guids.Count;
			for ( int i = 0; i < Count; i++ )
			{
				var output = _List[i];
				output.Signal.Close ( true );
				output.Signal.Open ( Owner.Scheme.StorageDir, guids[i] );
			}
		}

		/// <summary>
		/// Collects the strings returned by each signal's CropAndSave, in output order.
		/// </summary>
		public List<string> CropAndSaveToDir ( string tempDir, double beg, double end )
		{
			var result = new List<string> ();
			foreach ( BaseSignal signal in Signals )
			{
				result.AddRange ( signal.CropAndSave ( tempDir, beg, end ) );
			}
			return result;
		}

		public bool HasData => _List.Any ( output => output.HasData );

		public IEnumerable<string> AllUsedFiles => _List.SelectMany ( output => output.Signal.UsedFiles );

		public IEnumerable<Guid> AllIDs => _List.Select ( output => output.ID );

		#endregion

		#region Сохранение и загрузка настроек в XML

		public static string ClassType => typeof ( OutputCollection ).FullName;

		public void SaveToXml ( XmlNode destNode )
		{
			destNode.AddXmlAttribute ( "Type", ClassType );
			foreach ( var output in _List )
			{
				var outputNode = destNode.AddXmlNode ( "Output" );
				output.SaveToXml ( outputNode );
			}
		}

		/// <summary>
		/// Pairs Output nodes with existing outputs by position; extra nodes or extra outputs are
		/// left alone. Example: 3 nodes and 2 outputs apply only the first two nodes.
		/// </summary>
		public void LoadFromXml ( XmlNode sourceNode )
		{
			var collection = sourceNode.SelectNodes ( "Output" );
			int count = Math.Min ( collection.Count, Count );
			for ( int i = 0; i < count; i++ )
			{
				_List[i].LoadFromXml ( collection[i] );
			}
		}

		#endregion
	}

	#endregion
}
