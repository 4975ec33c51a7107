using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ValreNor.Xml;

namespace MeterFramework.GraphNetwork {

    /// <summary>
    /// Базовый класс для всех классов, которые хотят участвовать в системе классов и связей
    /// Потомки будут использовать входы и выходы
    /// </summary>
    [Serializable]
    public class NetUnit<T> {
        /// <summary>
        /// Событие, возникающее при подключении другого элемента к одному из входов данного элемента
        /// </summary>
        public delegate void DelegateOnInputChanged( NetUnit<T> sender, int inputNo );

        // Входы - сами они никуда не подключены
        protected List<NetLink<T>> _Inputs;
        /// <summary>
        /// A public delegate field, not an event, so outside code can overwrite or call it
        /// directly.
        /// </summary>
        public DelegateOnInputChanged OnInputChanged;

        // Выходы - сами они ни к чему не подключены
        protected List<NetLink<T>> _Outputs;


        /// <summary>
        /// Конструктор для инициализации входов и выходов
        /// </summary>
        /// <param name="scheme">Схема, в которую нужно добавить этот элемент. Может быть null</param>
        /// <param name="obj">Указатель на объект, с которым будет связанно данный элемент</param>
        /// <param name="inputsCount">Количество начальных входов не менее 0</param>
        /// <param name="outputsCount">Количество начальных выходов не менее 0</param>
        public NetUnit( NetScheme<T> scheme, T obj, int inputsCount, int outputsCount ) {
            // Both counts are checked before anything is allocated, so a bad argument leaves no
            // half-built unit in the scheme.
            if( inputsCount < 0 ) {
                throw new ArgumentOutOfRangeException( "inputsCount", inputsCount,
                    "Должно быть >= 0" );
            }

            if( outputsCount < 0 ) {
                throw new ArgumentOutOfRangeException( "outputsCount", outputsCount,
                    "Должно быть >= 0" );
            }

            // Must run before the counts are set, because the count setters use the lists created
            // here.
            DefaultInit();

            Scheme = scheme;
            Object = obj;
            InputsCount = inputsCount;
            OutputsCount = outputsCount;
            // Runs last, so the scheme sees only a fully initialised unit; with a null scheme
            // nothing is added.
            AddToScheme();
        }

        /// <summary>
        /// Конструктор для инициализации входов и выходов
        /// </summary>
        /// <param name="scheme">Указатель на схему, на узлы которой будет ссылаться данный элемент</param>
        /// <param name="obj">Указатель на объект, с которым будет связанно данный элемент</param>
        public NetUnit( NetScheme<T> scheme, T obj ) :
            this( scheme, obj, 0, 0 ) {
        }

        /// <summary>
        /// Конструктор для инициализации входов и выходов
        /// </summary>
        /// <param name="scheme">Указатель на схему, на узлы которой будет ссылаться данный элемент</param>
        public NetUnit( NetScheme<T> scheme ) :
            this( scheme, default( T ), 0, 0 )
        {
        }

        private void DefaultInit() {
            _Inputs = new List<NetLink<T>>();
            _Outputs = new List<NetLink<T>>();
            ID = Guid.NewGuid();
        }


        public Guid ID { get; protected set; }

        /// <summary>
        /// Ссылка на объект, который должен работать с классом-узлом
        /// (Никак не контроллирует тип объекта)
        /// </summary>
        public T Object { get; set; }

        /// <summary>
        /// Ссылка на схему, в которой находится данный элемент
        /// </summary>
        public NetScheme<T> Scheme { get; protected set; }

        public void AddToScheme() {
            if( Scheme == null ) {
                return;
            }

            Scheme.Units.Add( this );
        }

        /// <summary>
        /// Links are cut even when there is no scheme; false then means only that nothing was
        /// removed from a list.
        /// </summary>
        public bool RemoveFromScheme() {
            DisconnectAllInputs();
            DisconnectAllOutputs();


            if( Scheme == null ) {
                return false;
            }

            return Scheme.Units.Remove( this );
        }


        #region INputs (входы)

        /// <summary>
        /// Коллекция входов, содержащих ссылки на классы - выходы
        /// </summary>
        public IEnumerable<NetLink<T>> Inputs => _Inputs;

        public NetLink<T> InputAt( int index ) {
            return _Inputs[index];
        }

        /// <summary>
        /// Количество входов в данном классе
        /// </summary>
        public int InputsCount {
            // Growing appends empty inputs. Shrinking disconnects and removes from the end, so
            // inputs with lower numbers keep their index.
            get { return _Inputs.Count; }
            set {
                while( _Inputs.Count < value ) {
                    AddInput();
                }

                while( _Inputs.Count > value ) {
                    DeleteInput( _Inputs.Count - 1 );
                }
            }
        }

        /// <summary>
        /// Overwrites the slot without disconnecting any previous link there, so that link keeps
        /// this unit as a destination. The link must not be null.
        /// </summary>
        public void SetInput( int index, NetLink<T> link ) {
            _Inputs[index] = link;
            link.AddDestination( this );
            EmitOnInputChangedEvent( index );
        }

        /// <summary>
        /// Добавить один вход
        /// </summary>
        public void AddInput() {
            _Inputs.Add( null );
        }

        /// <summary>
        /// Удалить один вход с данным номером
        /// </summary>
        /// <param name="index"></param>
        public void DeleteInput( int index ) {
            DisconnectInput( index );
            _Inputs.RemoveAt( index );
        }

        /// <summary>
        /// Отключить вход с данным номером
        /// </summary>
        /// <param name="index"></param>
        public void DisconnectInput( int index ) {
            if( _Inputs[index] != null ) {
                // Одну ссылку можно подключить к нескольким входам
                // На один вход не может приходиться больше одной ссылки!!!
                if( CountInputs( _Inputs[index] ) < 2 ) {
                    _Inputs[index].DeleteDestination( this );
                }

                _Inputs[index] = null;
                EmitOnInputChangedEvent( index );
            }
        }

        /// <summary>
        /// Полностью отключить все входы
        /// </summary>
        public void DisconnectAllInputs() {
            // Runs from the last input to the first. The input count does not change, only the
            // slots are emptied.
            for( int i = InputsCount - 1; i >= 0; i-- ) {
                DisconnectInput( i );
            }
        }


        /// <summary>
        /// Возвращает ссылку NetLink с указанного выхода указанного источника
        /// </summary>
        public NetLink<T> InputFrom( NetUnit<T> vertex ) {
            foreach( var item in _Inputs ) {
                if( item != null && item.Source == vertex ) {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Возвращает класс - источник выходного сигнала, который подключен к данному входу
        /// </summary>
        /// <param name="index">Номер входа от 0 до InputsCount - 1</param>
        /// <param name="outputIndex">Номер выхода классе - источника</param>
        /// <returns></returns>
        public NetUnit<T> InputSource( int index, out int outputIndex ) {
            outputIndex = -1;

            if( _Inputs[index] == null ) {
                return null;
            }

            outputIndex = _Inputs[index].OutputIndex;
            return _Inputs[index].Source;
        }

        public NetUnit<T> InputSource( int index ) {
            int outputIndex;
            return InputSource( index, out outputIndex );
        }

        public T InputObject( int index, out int outputIndex ) {
            var unit = InputSource( index, out outputIndex );

            return unit != null ? unit.Object : default( T );
        }

        public T InputObject( int index )
        {
            int outputIndex;

            return InputObject( index, out outputIndex );
        }


        /// <summary>
        /// Ищет индекс входа, к которому подключена указанная ссылка
        /// </summary>
        /// <param name="link">Ссылка, индекс входов которой надо найти</param>
        public List<int> FindInputs( NetLink<T> link ) {
            // Empty when the link is absent. Several indexes are possible because one link may
            // feed several inputs.
            List<int> ret = new List<int>( 3 );

            for( int i = 0; i < _Inputs.Count; i++ ) {
                if( link == _Inputs[i] ) {
                    ret.Add( i );
                }
            }

            return ret;
        }


        /// <summary>
        /// Оперделяем количество входов, к которым подключена данная ссылка
        /// </summary>
        /// <param name="link">Ссылка, для которой выполняется поиск</param>
        /// <returns>Количество найденных входов</returns>
        public int CountInputs( NetLink<T> link ) {
            return _Inputs.Count( item => item == link );
        }


        public void EmitOnInputChangedEvent( int inputNo ) {
            if( OnInputChanged != null ) {
                OnInputChanged( this, inputNo );
            }
        }

        #endregion

        #region OUTPUTS

        public IEnumerable<NetLink<T>> Outputs => _Outputs.AsReadOnly();

        public NetLink<T> OutputAt( int index ) {
            return _Outputs[index];
        }

        /// <summary>
        /// Количество выходов в данном классе
        /// </summary>
        public int OutputsCount {
            get { return _Outputs.Count; }
            set {
                while( _Outputs.Count < value ) {
                    AddOutput();
                }

                while( _Outputs.Count > value ) {
                    DeleteOutput( _Outputs.Count - 1 );
                }
            }
        }


        /// <summary>
        /// Binding the link to this source notifies every input the link already feeds.
        /// </summary>
        public void SetOutput( int index, NetLink<T> link ) {
            _Outputs[index] = link;
            link.SetSource( this );
        }

        /// <summary>
        /// Добавить один выход
        /// </summary>
        public virtual void AddOutput() {
            _Outputs.Add( null );
        }

        /// <summary>
        /// Удалить один выход с данным номером
        /// </summary>
        /// <param name="index">Индекс выхода</param>
        public virtual void DeleteOutput( int index ) {
            DisconnectOutput( index );
            _Outputs.RemoveAt( index );
        }

        /// <summary>
        /// Отключить выход с данным номером
        /// </summary>
        /// <param name="index"></param>
        protected void DisconnectOutput( int index ) {
            // The link object stays attached to its destinations' inputs but now has no source, so
            // their OutputIndex becomes -1.
            _Outputs[index]?.SetSource( null );
            _Outputs[index] = null;
        }

        /// <summary>
        /// Полностью отключить все выходы
        /// </summary>
        public void DisconnectAllOutputs() {
            for( int i = 0; i < OutputsCount; i++ ) {
                DisconnectOutput( i );
            }
        }


        public int FindOutput( NetLink<T> link ) {
            return _Outputs.IndexOf( link );
        }

        #endregion

        #region Сериализация (Сохранение, загрузка)

        /// <summary>
        /// Уникальная строка класса, для сохранения типа
        /// </summary>
        public static string ClassType => "NetUnit[T]";

        /// <summary>
        /// Уникальная строка данного типа, для сохранения типа
        /// </summary>
        public string InstanceType => ClassType;

        /// <summary>
        /// Сохраняет данные о данном классе в Xml-документ
        /// </summary>
        /// <param name="destNode">Узел, в котором будет созданы новые элементы</param>
        internal void SaveToXml( XmlNode destNode ) {
            // The ID is saved so that links, which refer to units only by ID, can be rebuilt on
            // load.
            destNode.AddXmlAttribute( "ID", ID );
            destNode.AddXmlAttribute( "Type", InstanceType );
            destNode.AddXmlNode( "InputsCount", InputsCount );
            destNode.AddXmlNode( "OutputsCount", OutputsCount );
            SaveOutputsToXml( destNode );
        }

        internal void SaveOutputsToXml( XmlNode destNode ) {
            for( int i = 0; i < _Outputs.Count; ++i ) {
                var outputNode = destNode.AddXmlNode( "Output" );
                outputNode.AddXmlAttribute( "Index", i );

                _Outputs[i]?.SaveToXml( outputNode );
            }
        }


        /// <summary>
        /// The base constructor has already added the unit under a fresh GUID; the stored ID
        /// replaces it, so a missing ID attribute leaves a new random one. Outputs are restored
        /// later by the scheme, not here.
        /// </summary>
        public NetUnit( NetScheme<T> scheme, XmlNode sourceNode ) :
            this( scheme, default( T ), 0, 0 ) {
            XmlAttribute idAttr = sourceNode.GetXmlAttribute( "ID" );
            if( idAttr != null ) {
                ID = idAttr.AttributeToGuid();
            }

            XmlNode inputsCountNode = sourceNode.GetXmlNode( "InputsCount" );
            if( inputsCountNode != null ) {
                InputsCount = inputsCountNode.NodeToInt32();
            }

            XmlNode outputsCountNode = sourceNode.GetXmlNode( "OutputsCount" );
            if( outputsCountNode != null ) {
                OutputsCount = outputsCountNode.NodeToInt32();
            }
        }
        #endregion
    }
}
