/*
 * Round-trips two messages through one shared ProtobufSerializer: Main builds each object, Encode
 * writes it to a memory stream and prints its type name with the bytes as dash-separated hex, and
 * Decode reads those same bytes back into a new object of the requested type. Decode only ever
 * sees the array that Encode returned, so each pair of calls has to run in that order.
 */
using System;
using System.IO;
using System.Text;

namespace mobile.server.Example {
    // Encodes a login request and a service message, prints their bytes, and decodes them again.
    public static class Program {
        private static readonly ProtobufSerializer model = new ProtobufSerializer();

        private static byte[] Encode(object value) {
            using(var stream = new MemoryStream()) {
                model.Serialize(stream,value);
                var bytes = stream.ToArray();
                Console.WriteLine("{0}: {1}",value.GetType().Name,BitConverter.ToString(bytes));
                return bytes;
            }
        }

        private static T Decode<T>(byte[] bytes) {
            using(var stream = new MemoryStream(bytes)) {
                // Passing null as the existing instance makes the serializer build a new object
                // instead of merging into one.
                return (T)model.Deserialize(stream,null,typeof(T));
            }
        }

        public static void Main() {
            var request = new ConnectServerRequest();
            request.type = ConnectServerRequest.RequestType.REQUEST_Login;
            request.deviceid = Encoding.UTF8.GetBytes("device-42");
            var request2 = Decode<ConnectServerRequest>(Encode(request));
            Console.WriteLine("  type={0} deviceid={1}",request2.type,Encoding.UTF8.GetString(request2.deviceid));

            var message = new ServiceMessage();
            message.entity_msg = new EntityMessage();
            message.entity_msg.id = Encoding.UTF8.GetBytes("player-1");
            message.entity_msg.method = new Md5OrIndex();
            // Index is zigzag-encoded, so the 3 set here goes onto the wire as 6.
            message.entity_msg.method.index = 3;
            message.entity_msg.parameters = new byte[] { 1, 2 };
            message.service_id = new ServiceId();
            message.service_id.service_type = Encoding.UTF8.GetBytes("chat");
            message.service_id.service_subid = 1;
            // reliable and localid are never set, so the writer leaves them off and the decoded
            // copy prints their starting values, True and -1.
            var message2 = Decode<ServiceMessage>(Encode(message));
            var entityMsg = message2.entity_msg;
            Console.WriteLine("  entity_msg: id={0} method.index={1} parameters={2} reliable={3} localid={4}",
                Encoding.UTF8.GetString(entityMsg.id),entityMsg.method.index,BitConverter.ToString(entityMsg.parameters),entityMsg.reliable,entityMsg.localid);
            Console.WriteLine("  service_id: service_type={0} service_subid={1}",
                Encoding.UTF8.GetString(message2.service_id.service_type),message2.service_id.service_subid);
        }
    }
}
