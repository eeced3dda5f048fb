/*
 * Pins ProtobufSerializer's behaviour by encoding message objects to byte arrays and decoding them
 * back, either into a new object or merged into one the test supplies. Expected bytes are written
 * out by hand as protobuf tags and values, so a change to field order, defaults, zigzag use or
 * enum ranges in the message classes shows up as a byte mismatch. Other cases cover nested
 * messages, repeated fields, unknown fields kept for re-encoding, and the errors raised for values
 * the serializer cannot map.
 */
using System;
using System.IO;
using ProtoBuf;
using Xunit;

namespace mobile.server.Tests {
    public class ProtobufSerializerTests {
        private static readonly ProtobufSerializer model = new ProtobufSerializer();

        private static byte[] Encode(object value) {
            using(var stream = new MemoryStream()) {
                model.Serialize(stream,value);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A non-null into makes the serializer fill that instance in place and return it, rather
        /// than build a new one.
        /// </summary>
        private static T Decode<T>(byte[] data, object into = null) {
            using(var stream = new MemoryStream(data)) {
                return (T)model.Deserialize(stream,into,typeof(T));
            }
        }

        /// <summary>
        /// Exists only to show that a subclass of a mapped message type is refused when encoded.
        /// </summary>
        private class DerivedMd5OrIndex : Md5OrIndex {
        }

        [Fact]
        public void HandshakeEncodesItsFieldsAndDecodesBack() {
            var request = new ConnectServerRequest { type = ConnectServerRequest.RequestType.REQUEST_Login, deviceid = new byte[] { 0xAB, 0xCD } };
            var requestBytes = Encode(request);
            // 0x10 is field 2 as a varint and 0x1A is field 3 as length-delimited; routes is null
            // and so writes no field 1.
            Assert.Equal(new byte[] { 0x10, 0x01, 0x1A, 0x02, 0xAB, 0xCD },requestBytes);
            var request2 = Decode<ConnectServerRequest>(requestBytes);
            Assert.Equal(ConnectServerRequest.RequestType.REQUEST_Login,request2.type);
            Assert.Equal(request.deviceid,request2.deviceid);

            var reply = new ConnectServerReply { type = ConnectServerReply.ReplyType.REPLY_Okay, entityid = new byte[] { 7 } };
            var replyBytes = Encode(reply);
            // type is written even as REPLY_Okay, giving 0x10 0x00, whereas a fresh RouteData,
            // whose type also starts at 0, encodes to nothing.
            Assert.Equal(new byte[] { 0x10, 0x00, 0x1A, 0x01, 0x07 },replyBytes);
            var reply2 = Decode<ConnectServerReply>(replyBytes);
            Assert.Equal(ConnectServerReply.ReplyType.REPLY_Okay,reply2.type);
            Assert.Equal(reply.entityid,reply2.entityid);
            Assert.Null(reply2.routes);
        }

        [Fact]
        public void NestedMessagesComeBackFieldForField() {
            var message = new ServiceMessage {
                entity_msg = new EntityMessage { id = new byte[] { 1 }, method = new Md5OrIndex { index = -2 }, parameters = new byte[] { 2, 3 } },
                service_id = new ServiceId { service_type = new byte[] { 4 }, service_subid = 5, id = new byte[] { 6 } },
                hash_key = 9
            };
            var decoded = Decode<ServiceMessage>(Encode(message));
            Assert.Equal(message.entity_msg.id,decoded.entity_msg.id);
            Assert.Null(decoded.entity_msg.method.md5);
            Assert.Equal(-2,decoded.entity_msg.method.index);
            Assert.Equal(message.entity_msg.parameters,decoded.entity_msg.parameters);
            // reliable and localid were never set, so they come back at their starting values
            // rather than at false and 0.
            Assert.True(decoded.entity_msg.reliable);
            Assert.Equal(-1,decoded.entity_msg.localid);
            Assert.Equal(message.service_id.service_type,decoded.service_id.service_type);
            Assert.Equal(5,decoded.service_id.service_subid);
            Assert.Equal(message.service_id.id,decoded.service_id.id);
            Assert.Equal(9,decoded.hash_key);
        }

        [Fact]
        public void DefaultsStayOffTheWireAndOtherValuesGoOn() {
            // Each message starts at the values its writer skips.
            Assert.Empty(Encode(new EntityMessage()));
            Assert.Empty(Encode(new GlobalEntityMessage()));
            Assert.Empty(Encode(new FilterObj()));
            Assert.Empty(Encode(new Md5OrIndex()));
            Assert.Empty(Encode(new RouteData()));
            Assert.Empty(Encode(new ServiceInfo()));
            var changed = new EntityMessage { reliable = false, localid = 3 };
            var bytes = Encode(changed);
            // 0x28 is field 5, reliable, carrying false as 0; 0x30 is field 6, localid, carrying 3
            // as a plain varint.
            Assert.Equal(new byte[] { 0x28, 0x00, 0x30, 0x03 },bytes);
            var decoded = Decode<EntityMessage>(bytes);
            Assert.False(decoded.reliable);
            Assert.Equal(3,decoded.localid);

            // Md5OrIndex.index is zigzag: -2 goes out as 3, in one byte.
            Assert.Equal(new byte[] { 0x10, 0x03 },Encode(new Md5OrIndex { index = -2 }));
            Assert.Equal(-2,Decode<Md5OrIndex>(new byte[] { 0x10, 0x03 }).index);
        }

        [Fact]
        public void FilterRuleKeepsItsIdsInOrderBesideItsFilter() {
            var rule = new FilterRule { type = FilterRule.RuleType.RULE_AllowWhite, filter = new FilterObj { strexp = new byte[] { 0x61 }, index = 4 } };
            rule.idlist.Add(new byte[] { 1 });
            rule.idlist.Add(new byte[] { 2, 2 });
            rule.idlist.Add(new byte[] { 3 });
            var decoded = Decode<FilterRule>(Encode(rule));
            Assert.Equal(FilterRule.RuleType.RULE_AllowWhite,decoded.type);
            Assert.Equal(rule.filter.strexp,decoded.filter.strexp);
            Assert.Equal(4,decoded.filter.index);
            Assert.Equal(rule.idlist,decoded.idlist);

            // Ids split up by another field still join the same list, each as its own entry.
            var split = Decode<FilterRule>(new byte[] { 0x1A, 0x01, 0x0A, 0x08, 0x01, 0x1A, 0x01, 0x0B });
            Assert.Equal(new[] { new byte[] { 0x0A }, new byte[] { 0x0B } },split.idlist);
            Assert.Equal(FilterRule.RuleType.RULE_AllowExlude,split.type);

            // A rule whose idlist is null gets a new list that holds the decoded ids.
            var empty = new FilterRule { idlist = null };
            // The return value is ignored because the rule is filled in place.
            Decode<FilterRule>(new byte[] { 0x1A, 0x01, 0x0C },empty);
            Assert.Equal(new[] { new byte[] { 0x0C } },empty.idlist);
        }

        [Fact]
        public void StandaloneEnumIsFieldOne() {
            var bytes = Encode(RouteData.RouteType.RT_INT_ALIAS);
            // RT_INT_ALIAS is the seventh member, so its value is 6, written under field 1 as
            // though the enum were a one-field message.
            Assert.Equal(new byte[] { 0x08, 0x06 },bytes);
            Assert.Equal(RouteData.RouteType.RT_INT_ALIAS,Decode<RouteData.RouteType>(bytes));
        }

        [Fact]
        public void DecodingIntoAnInstanceMerges() {
            var reply = new ConnectServerReply { routes = new byte[] { 1, 2, 3 }, type = ConnectServerReply.ReplyType.REPLY_Error };
            var incoming = Encode(new ConnectServerReply { routes = new byte[] { 4, 5 }, type = ConnectServerReply.ReplyType.REPLY_Map });
            Assert.Same(reply,Decode<ConnectServerReply>(incoming,reply));
            // A bytes field arriving during a merge is appended to what the instance held, 1 2 3
            // followed by 4 5, while the enum field is simply replaced.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 },reply.routes);
            Assert.Equal(ConnectServerReply.ReplyType.REPLY_Map,reply.type);

            var inner = new EntityMessage { id = new byte[] { 1 }, localid = 7 };
            var message = new ServiceMessage { entity_msg = inner, hash_key = 1 };
            var update = Encode(new ServiceMessage { entity_msg = new EntityMessage { parameters = new byte[] { 9 } }, hash_key = 2 });
            Decode<ServiceMessage>(update,message);
            // A nested message merges into the object already in place instead of replacing it, so
            // inner keeps its id and localid and only gains parameters.
            Assert.Same(inner,message.entity_msg);
            Assert.Equal(new byte[] { 1 },inner.id);
            Assert.Equal(new byte[] { 9 },inner.parameters);
            Assert.Equal(7,inner.localid);
            Assert.Equal(2,message.hash_key);
        }

        [Fact]
        public void UnknownFieldsSurviveDecodeThenEncode() {
            var unknown = new byte[] { 0x08, 0x05, 0x12, 0x02, 0x41, 0x42 };
            // Void declares no fields, so a varint field 1 and a length-delimited field 2 are both
            // kept as unknown and re-encoded unchanged.
            Assert.Equal(unknown,Encode(Decode<Void>(unknown)));
            Assert.NotNull(Decode<Void>(new byte[0]));

            var seedBytes = new byte[] { 0x08, 0x07, 0x18, 0x2A };
            var seed = Decode<SessionSeed>(seedBytes);
            Assert.Equal(7,seed.seed);
            // Field 1 fills seed; the varint field 3, 0x18 0x2A, has no place in SessionSeed yet
            // still comes back after it.
            Assert.Equal(seedBytes,Encode(seed));
        }

        [Fact]
        public void RefusesWhatItCannotMap() {
            // 6 is one past the last ReplyType member, so reading it throws rather than storing an
            // undeclared value; LayoutType likewise has only 0 and 1.
            Assert.Throws<ProtoException>(() => Decode<ConnectServerReply>(new byte[] { 0x10, 0x06 }));
            Assert.Throws<ProtoException>(() => Decode<ServiceInfo.LayoutType>(new byte[] { 0x08, 0x02 }));
            Assert.Throws<ProtoException>(() => Encode(new ConnectServerRequest { type = (ConnectServerRequest.RequestType)3 }));
            // Writing fails the same way: RequestType stops at 2 and SvrType at 0.
            Assert.Throws<ProtoException>(() => Encode((ServerInfo.SvrType)1));

            // A bad number leaves the type that a merged-into rule already held.
            var rule = new FilterRule { type = FilterRule.RuleType.RULE_AllowWhite };
            Assert.Throws<ProtoException>(() => Decode<FilterRule>(new byte[] { 0x08, 0x05 },rule));
            // The failed read leaves the earlier value in place rather than storing 5.
            Assert.Equal(FilterRule.RuleType.RULE_AllowWhite,rule.type);

            var derived = new EntityMessage { method = new DerivedMd5OrIndex() };
            // A subclass of Md5OrIndex nested in a message, or a plain object, is refused with
            // InvalidOperationException rather than ProtoException.
            Assert.Throws<InvalidOperationException>(() => Encode(derived));
            Assert.Throws<InvalidOperationException>(() => Encode(new object()));
        }
    }
}
