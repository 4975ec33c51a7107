/*
 * Holds the units of a graph of NetUnit nodes and wires them with NetLink objects, where one
 * output link can feed many inputs. Saving writes each unit, with its outputs and their
 * destinations, as a Unit element; loading rebuilds all units first and then recreates links from
 * each unit's Output elements by matching saved unit IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ValreNor.Xml;


namespace MeterFramework.GraphNetwork {
    public class NetScheme<T> {
        private List<NetUnit<T>> _Units = new List<NetUnit<T>>();

        public List<NetUnit<T>> Units => _Units;

        public int UnitCount( int index ) {
            return _Units.Count;
        }

        public NetUnit<T> UnitAt( int index ) {
            return _Units[index];
        }


        /// <summary>
        /// Linear search by ID; null when no unit has it.
        /// </summary>
        public NetUnit<T> UnitBy( Guid id ) {
            return _Units.FirstOrDefault( unit => unit.ID == id );
        }


        /// <summary>
        /// Reuses the link already on that output, so every destination joined to one output shares
        /// one link; a null dest only makes sure the link exists.
        /// </summary>
        public static NetLink<T> CreateLink( NetUnit<T> source, int outputIndex,
                                             NetUnit<T> dest, int inputIndex ) {
            if( source.OutputAt( outputIndex ) == null ) {
                source.SetOutput( outputIndex, new NetLink<T>() );
            }

            NetLink<T> link = source.OutputAt( outputIndex );

            if( dest == null ) {
                return link;
            }

            dest.SetInput( inputIndex, link );

            return link;
        }


        #region Сериализация

        public static string ClassType => typeof( NetScheme<T> ).FullName;

        public void SaveToXml( XmlNode destNode ) {
            foreach( var unit in _Units ) {
                var unitNode = destNode.AddXmlNode( "Unit", "" );
                unit.SaveToXml( unitNode );
            }
        }


        /// <summary>
        /// Returns null and creates nothing when the Source ID, Source OutputIndex or Index
        /// attribute is missing, as for an output saved without a link, or when the source unit
        /// isn't found.
        /// </summary>
        private NetLink<T> CreateLink( XmlNode linkNode ) {
            XmlNode srcIDNode = linkNode.GetXmlNode( "Source/ID" );

            if( srcIDNode == null ) {
                return null;
            }

            XmlNode srcOutputIdxNode = linkNode.GetXmlNode( "Source/OutputIndex" );

            if( srcOutputIdxNode == null ) {
                return null;
            }

            if( linkNode.GetXmlAttribute( "Index" ) == null ) {
                return null;
            }


            NetUnit<T> srcUnit = UnitBy( srcIDNode.NodeToGuid() );

            if( srcUnit == null ) {
                return null;
            }

            int srcOutputIdx = srcOutputIdxNode.NodeToInt32();

            NetLink<T> link = CreateLink( srcUnit, srcOutputIdx, null, -1 );

            foreach( XmlNode destUnitNode in linkNode.SelectNodes( "Destination" ) ) {
                XmlNode idNode = destUnitNode.GetXmlNode( "ID" );
                if( idNode == null ) {
                    continue;
                }

                var inputIndexes = destUnitNode.SelectNodes( "InputIndex" );
                if( inputIndexes.Count < 1 ) {
                    continue;
                }

                // An unknown destination ID gives null here, and the static CreateLink then
                // returns without connecting anything.
                var destUnit = UnitBy( idNode.NodeToGuid() );
                foreach( XmlNode inputIdxNode in inputIndexes ) {
                    CreateLink( srcUnit, srcOutputIdx, destUnit, inputIdxNode.NodeToInt32() );
                }
            }

            return link;
        }

        /// <summary>
        /// Existing units aren't removed first; each new NetUnit adds itself to this scheme in its
        /// constructor, and all units are created before any link so IDs of later units resolve.
        /// </summary>
        public void LoadFromXml( XmlNode sourceNode ) {
            // Создаем все классы
            var unitNodes = sourceNode.SelectNodes( "Unit" );
            var unitCount = unitNodes.Count;
            for( int i = 0; i < unitCount; ++i ) {
                new NetUnit<T>( this, unitNodes[i] );
            }

            // Создаем все связи
            for( int i = 0; i < unitCount; ++i ) {
                foreach( XmlNode outputNode in unitNodes[i].SelectNodes( "Output" ) ) {
                    CreateLink( outputNode );
                }
            }
        }

        public void SaveToFile( string fileName ) {
            var doc = XMLLib.CreateEmptyXml();
            SaveToXml( doc.DocumentElement );
            doc.SaveXmlToFile( fileName, true );
        }

        public void LoadFromFile( string fileName ) {
            var doc = XMLLib.LoadXmlFromFile( fileName, true );
            LoadFromXml( doc.DocumentElement );
        }

        #endregion
    }
}
