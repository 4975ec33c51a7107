using System;
using System.Collections.Generic;
using System.Xml;
using ValreNor.Xml;


namespace MeterFramework.GraphNetwork {
    /// <summary>
    /// Класс, описывающий ссылку
    /// Содержит ссылку на класс-источник данных,
    /// Список классов-получателей данных - List<NetUnit<T>>;
    /// </summary>
    public class NetLink<T> {
        /// <summary>
        /// Источник - выход одного из классов, помеченных интерфейсом IGraphUnit
        /// </summary>
        private NetUnit<T> _Source;

        private List<NetUnit<T>> _Destinations;

        internal NetLink() {
            _Destinations = new List<NetUnit<T>>();
        }

        /// <summary>
        /// Источник - выход одного из классов, помеченных интерфейсом IGraphUnit
        /// </summary>
        public NetUnit<T> Source => _Source;

        /// <summary>
        /// Not stored: it is looked up on the source each time and is -1 while the link has no
        /// source.
        /// </summary>
        public int OutputIndex {
            get { return _Source == null ? -1 : _Source.FindOutput( this ); }
        }

        /// <summary>
        /// Список классов-получателей данных, помеченных интерфейсом IGraphUnit
        /// Нельзя изменять через него значения!!!
        /// </summary>
        public IList<NetUnit<T>> Destinations => _Destinations.AsReadOnly();

        /// <summary>
        /// Returns an empty list when the unit is not a destination, so callers can iterate without
        /// checking.
        /// </summary>
        public List<int> InputIndexes( NetUnit<T> dest ) {
            if( !_Destinations.Contains( dest ) ) {
                return new List<int>();
            }

            return dest.FindInputs( this );
        }

        /// <summary>
        /// Every input on every destination that carries this link is notified, so a unit connected
        /// twice by one link gets one event per input.
        /// </summary>
        internal void SetSource( NetUnit<T> unit ) {
            _Source = unit;
            foreach( var item in _Destinations ) {
                foreach( var i in item.FindInputs( this ) ) {
                    item.EmitOnInputChangedEvent( i );
                }
            }
        }

        /// <summary>
        /// A destination is listed only once even when several of its inputs take the same link.
        /// </summary>
        internal void AddDestination( NetUnit<T> unit ) {
            if( !_Destinations.Contains( unit ) ) {
                _Destinations.Add( unit );
            }
        }

        internal void DeleteDestination( NetUnit<T> unit ) {
            _Destinations.Remove( unit );
        }


        #region Сериализация (Сохранение, загрузка)

        /// <summary>
        /// Уникальная строка класса, для сохранения типа
        /// </summary>
        public static string ClassType => "NetLink[T]";

        /// <summary>
        /// Уникальная строка данного типа, для сохранения типа
        /// </summary>
        public string InstanceType => ClassType;


        /// <summary>
        /// Сохранить данные о ссылке в xml документ
        /// </summary>
        /// <param name="destNode">Узел в xml-документе, в котором нужно создать новый элемент</param>
        internal void SaveToXml( XmlNode destNode ) {
            // Only the source side and the destinations are written. The output node that holds
            // this element carries the "Index" attribute that loading requires.
            destNode.AddXmlAttribute( "Type", InstanceType );

            if( _Source != null ) {
                var sourceNode = destNode.AddXmlNode( "Source" );

                sourceNode.AddXmlNode( "ID", _Source.ID );
                sourceNode.AddXmlNode( "OutputIndex", OutputIndex );
            }

            if( _Destinations.Count > 0 ) {
                foreach( var item in _Destinations ) {
                    var destUnitNode = destNode.AddXmlNode( "Destination" );
                    destUnitNode.AddXmlNode( "ID", item.ID );

                    // One InputIndex element is written for each input of the destination that
                    // carries this link.
                    foreach( var index in InputIndexes( item ) ) {
                        destUnitNode.AddXmlNode( "InputIndex", index );
                    }
                }
            }
        }
        #endregion
    }
}
