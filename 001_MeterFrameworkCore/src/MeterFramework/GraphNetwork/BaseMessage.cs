/*
 * Message holding a source object and a payload that may itself be a nested message; log text
 * recurses through the nesting.
 */
using System;

namespace MeterFramework.GraphNetwork {
    public class BaseMessage : IMessage {
        public BaseMessage( object source, object data ) {
            Source = source;
            Data = data;
        }

        public BaseMessage( object source, IMessage msg )
            : this( source, (object)msg ) {
        }

        public object Source { get; }
        public object Data { get; }

        public IMessage Message => Data as IMessage;


        public string ToLog() {
            return CreateLog( this );
        }


        /// <summary>
        /// Without a nested message the data value is logged; otherwise the inner message's ToLog
        /// is embedded in brackets, one bracket level per wrapper.
        /// </summary>
        public static string CreateLog( IMessage msg ) {
            var innerMsg = msg.Message;
            if( innerMsg == null ) {
                return String.Format( "Source:{0}; MsgType:{1}; Value:{2}",
                    msg.Source.GetType().Name, msg.GetType().Name,
                    msg.Data );
            }

            return "Source:" + msg.Source.GetType().Name + "; MsgType:" + msg.GetType().Name + "; Msg:[" +
                   innerMsg.ToLog() + "]";
        }
    }
}
