/*
 * Pairs a byte register number with an array of T values, and Size always follows the current Data
 * array's length.
 */
namespace MeterFramework.Core.ControlProtocols
{
    public class Register<T>
    {
        public Register(byte number, T[] data)
        {
            Number = number;
            Data = data;
        }
        /// <summary>
        /// Allocates a new array of default T values, so Register&lt;byte&gt;(3, 4) starts as four
        /// zero bytes.
        /// </summary>
        public Register(byte number, int size) : this(number, new T[size]) { }

        public T[] Data { get; protected set; }

        public byte Number { get; private set; }

        public int Size { get { return Data.Length; } }
    }
}
