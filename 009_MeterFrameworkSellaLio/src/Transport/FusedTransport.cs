/*
 * Holds one transport per registered protocol and tracks which one is current. FusedCoreSettings
 * queries it through IsSupportType and GetProtocol, and switching CurrentTypeProtocol disconnects
 * the previous transport first.
 */
using System.Collections.Generic;
using System.IO;
using ValreNor.Transport;

namespace MeterFramework.SellaLio.Transport
{
    public class FusedTransport
    {
        private Dictionary<TypeProtocol, ITransport> _transportList;
        private TypeProtocol _currentTypeProtocol;

        /// <summary>
        /// Needs at least one protocol: protocols[0] throws on an empty call, and a repeated
        /// protocol makes Dictionary.Add throw. The first protocol becomes the current one.
        /// </summary>
        public FusedTransport(params TypeProtocol[] protocols)
        {
            _transportList = new Dictionary<TypeProtocol, ITransport>();

            foreach (TypeProtocol p in protocols)
            {
                _transportList.Add(p, FactoryTransport.CreateTransport(p));
            }

            _currentTypeProtocol = protocols[0];
        }

        public TypeProtocol CurrentTypeProtocol
        {
            get { return _currentTypeProtocol; }
            set
            {
                // Disconnects even when value equals the current protocol. A value that is not
                // registered is still stored, and CurrentTransport then throws
                // KeyNotFoundException.
                CurrentTransport.Disconnect();
                _currentTypeProtocol = value;
            }
        }

        public ITransport CurrentTransport
        {
            get { return _transportList[CurrentTypeProtocol]; }
        }

        /// <summary>
        /// Returns the first entry assignable to T in dictionary order; if none is found, it throws
        /// IOException.
        /// </summary>
        public T GetProtocol<T>() where T : ITransport
        {
            foreach (KeyValuePair<TypeProtocol, ITransport> transport in _transportList)
            {
                if (transport.Value is T)
                {
                    return (T)transport.Value;
                }
            }

            throw new IOException("Ошибка типа метода");
        }

        public List<TypeProtocol> GetSupportedProtocol()
        {
            List<TypeProtocol> list = new List<TypeProtocol>();
            foreach (KeyValuePair<TypeProtocol, ITransport> transport in _transportList)
            {
                list.Add(transport.Key);
            }
            return list;
        }

        public bool IsSupportType(TypeProtocol type)
        {
            return _transportList.ContainsKey(type);
        }
    }
}
