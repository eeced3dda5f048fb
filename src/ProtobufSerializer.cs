/*
 * Converts a fixed set of message and enum types to and from the protobuf wire format as a
 * hand-written protobuf-net TypeModel. The static constructor gives each of the 30 supported types
 * a number in knownTypes; GetKeyImpl turns a type into that number, and Serialize and Deserialize
 * switch on it to reach the matching private Write or Read overload. Each Write emits the fields
 * that are set, under fixed field numbers, nests sub-messages between StartSubItem and EndSubItem,
 * and finally re-emits unknown fields kept from an earlier read. Each Read walks field headers
 * until the message ends, creates its object lazily, merges into any instance passed in, and keeps
 * unrecognised fields as extension data. The numbers in knownTypes, Serialize and Deserialize must
 * stay in step.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

namespace mobile.server {
    /// <summary>
    /// Overloads are picked at compile time from the argument type, so every message type has one
    /// Write and one Read, and every enum has a standalone pair used when the enum itself is the
    /// root value. Each Write calls GetType on its object first, so it needs a non-null argument.
    /// Each Read accepts null and builds a new instance.
    /// </summary>
    public sealed class ProtobufSerializer : TypeModel {
        /// <summary>
        /// Maps each supported type to the key that Serialize and Deserialize switch on. It is
        /// filled once by the static constructor with exactly 30 entries, keys 0 to 29, which
        /// matches the initial capacity. After that the shown code only reads it.
        /// </summary>
        private static readonly Dictionary<Type, int> knownTypes = new Dictionary<Type, int>(30);

        /// <summary>
        /// Writes the four fields in ascending order: routes (1), type (2), entityid (3) and
        /// extramsg (4). The byte-array fields are skipped when null, but type is always written,
        /// even when it holds its default value.
        /// </summary>
        private static void Write(ConnectServerReply obj, ProtoWriter writer) {
            // Lookup is by exact type, so a subclass instance is rejected here instead of being
            // written as if it were the base message, which would silently drop the subclass's
            // extra data.
            if(obj.GetType() != typeof(ConnectServerReply)) ThrowUnexpectedSubtype(typeof(ConnectServerReply),obj.GetType());
            var routes = obj.routes;
            // A null array means "not set" and produces nothing on the wire. An empty, non-null
            // array still writes a header and a zero length, so the reader gets an empty array
            // instead of leaving the field untouched.
            if(routes != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                ProtoWriter.WriteBytes(routes,writer);
            }
            var type = obj.type;
            // Field 2 is written without a default check, so every encoded reply carries its type.
            // A peer that decodes it therefore never falls back to its own default for this field.
            ProtoWriter.WriteFieldHeader(2,WireType.Variant,writer);
            switch(type) {
            // Any value that is not one of the six named members, such as an int cast to the enum,
            // makes the writer raise an exception, so undefined codes never reach the wire.
            default:
                ProtoWriter.ThrowEnumException(writer,type);
                break;
            case ConnectServerReply.ReplyType.REPLY_Okay:
                ProtoWriter.WriteInt32((int)ConnectServerReply.ReplyType.REPLY_Okay,writer);
                break;
            case ConnectServerReply.ReplyType.REPLY_Error:
                ProtoWriter.WriteInt32((int)ConnectServerReply.ReplyType.REPLY_Error,writer);
                break;
            case ConnectServerReply.ReplyType.REPLY_Map:
                ProtoWriter.WriteInt32((int)ConnectServerReply.ReplyType.REPLY_Map,writer);
                break;
            case ConnectServerReply.ReplyType.REPLY_EntityDirty:
                ProtoWriter.WriteInt32((int)ConnectServerReply.ReplyType.REPLY_EntityDirty,writer);
                break;
            case ConnectServerReply.ReplyType.REPLY_NoEntity:
                ProtoWriter.WriteInt32((int)ConnectServerReply.ReplyType.REPLY_NoEntity,writer);
                break;
            case ConnectServerReply.ReplyType.REPLY_NeedChangeGateServer:
                ProtoWriter.WriteInt32((int)ConnectServerReply.ReplyType.REPLY_NeedChangeGateServer,writer);
                break;
            }
            var entityid = obj.entityid;
            if(entityid != null) {
                ProtoWriter.WriteFieldHeader(3,WireType.String,writer);
                ProtoWriter.WriteBytes(entityid,writer);
            }
            var extramsg = obj.extramsg;
            if(extramsg != null) {
                ProtoWriter.WriteFieldHeader(4,WireType.String,writer);
                ProtoWriter.WriteBytes(extramsg,writer);
            }
            // Re-emits fields that an earlier Read did not recognise and stored on the object. A
            // message can therefore pass through this code and keep fields added by a newer peer.
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads fields until ReadFieldHeader returns 0, which marks the end of this message or
        /// sub-item. When obj is non-null its fields are merged into: byte arrays are appended to
        /// and scalars are overwritten. When obj is null a new instance is created.
        /// </summary>
        private static ConnectServerReply Read(ConnectServerReply obj, ProtoReader reader) {
            // Holds the decoded enum so it can be assigned once the switch ends. If field 2 never
            // appears, obj.type is never assigned and keeps whatever the constructor or caller
            // gave it.
            ConnectServerReply.ReplyType type = default(ConnectServerReply.ReplyType);
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    // The object is created only when the first field arrives, and NoteObject
                    // registers it with the reader before any of its content is stored. Every
                    // branch repeats this guard because any field may come first.
                    if(obj == null) ProtoReader.NoteObject(obj = new ConnectServerReply(),reader);
                    // AppendBytes adds the new payload to the existing array. If the stream holds
                    // field 1 twice, first [1,2] and then [3], routes ends up as [1,2,3], and a
                    // routes array already on a passed-in object is extended the same way.
                    var routes = ProtoReader.AppendBytes(obj.routes,reader);
                    if(routes != null) obj.routes = routes;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ConnectServerReply(),reader);
                    // The raw value is read as a plain varint int32 and then checked against the
                    // known members. It is never cast straight to the enum, so an unknown number
                    // cannot become an undefined enum value.
                    int raw = reader.ReadInt32();
                    switch(raw) {
                    case (int)ConnectServerReply.ReplyType.REPLY_Okay:
                        type = ConnectServerReply.ReplyType.REPLY_Okay;
                        break;
                    case (int)ConnectServerReply.ReplyType.REPLY_Error:
                        type = ConnectServerReply.ReplyType.REPLY_Error;
                        break;
                    case (int)ConnectServerReply.ReplyType.REPLY_Map:
                        type = ConnectServerReply.ReplyType.REPLY_Map;
                        break;
                    case (int)ConnectServerReply.ReplyType.REPLY_EntityDirty:
                        type = ConnectServerReply.ReplyType.REPLY_EntityDirty;
                        break;
                    case (int)ConnectServerReply.ReplyType.REPLY_NoEntity:
                        type = ConnectServerReply.ReplyType.REPLY_NoEntity;
                        break;
                    case (int)ConnectServerReply.ReplyType.REPLY_NeedChangeGateServer:
                        type = ConnectServerReply.ReplyType.REPLY_NeedChangeGateServer;
                        break;
                    // An unrecognised code makes the reader raise an exception, so the whole read
                    // fails instead of storing a value the writer would reject later.
                    default:
                        reader.ThrowEnumException(typeof(ConnectServerReply.ReplyType),raw);
                        break;
                    }
                    obj.type = type;
                    continue;
                }
                if(field == 3) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ConnectServerReply(),reader);
                    var entityid = ProtoReader.AppendBytes(obj.entityid,reader);
                    if(entityid != null) obj.entityid = entityid;
                    continue;
                }
                if(field == 4) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ConnectServerReply(),reader);
                    var extramsg = ProtoReader.AppendBytes(obj.extramsg,reader);
                    if(extramsg != null) obj.extramsg = extramsg;
                    continue;
                }
                // Any field number other than 1 to 4 is kept as extension data on obj, which is
                // why obj must exist first. Write later puts these bytes back out through
                // AppendExtensionData.
                if(obj == null) ProtoReader.NoteObject(obj = new ConnectServerReply(),reader);
                reader.AppendExtensionData(obj);
            }
            // Reached when the loop ended without creating anything, for example with zero-length
            // input. Every caller then gets a default-constructed reply, never null.
            if(obj == null) ProtoReader.NoteObject(obj = new ConnectServerReply(),reader);
            return obj;
        }

        /// <summary>
        /// Used when a ReplyType is serialized on its own (key 1). It wraps the value as field 1 of
        /// a varint, and undefined members raise an exception just as they do inside the message
        /// writer.
        /// </summary>
        private static void Write(ConnectServerReply.ReplyType value, ProtoWriter writer) {
            ProtoWriter.WriteFieldHeader(1,WireType.Variant,writer);
            switch(value) {
            default:
                ProtoWriter.ThrowEnumException(writer,value);
                break;
            case ConnectServerReply.ReplyType.REPLY_Okay:
                ProtoWriter.WriteInt32((int)ConnectServerReply.ReplyType.REPLY_Okay,writer);
                break;
            case ConnectServerReply.ReplyType.REPLY_Error:
                ProtoWriter.WriteInt32((int)ConnectServerReply.ReplyType.REPLY_Error,writer);
                break;
            case ConnectServerReply.ReplyType.REPLY_Map:
                ProtoWriter.WriteInt32((int)ConnectServerReply.ReplyType.REPLY_Map,writer);
                break;
            case ConnectServerReply.ReplyType.REPLY_EntityDirty:
                ProtoWriter.WriteInt32((int)ConnectServerReply.ReplyType.REPLY_EntityDirty,writer);
                break;
            case ConnectServerReply.ReplyType.REPLY_NoEntity:
                ProtoWriter.WriteInt32((int)ConnectServerReply.ReplyType.REPLY_NoEntity,writer);
                break;
            case ConnectServerReply.ReplyType.REPLY_NeedChangeGateServer:
                ProtoWriter.WriteInt32((int)ConnectServerReply.ReplyType.REPLY_NeedChangeGateServer,writer);
                break;
            }
        }

        /// <summary>
        /// Gets the result only from the int32 read from the stream. The value argument just
        /// selects this overload. Codes that match no member raise an exception; otherwise the
        /// matching member is returned.
        /// </summary>
        private static ConnectServerReply.ReplyType Read(ConnectServerReply.ReplyType value, ProtoReader reader) {
            ConnectServerReply.ReplyType result = default(ConnectServerReply.ReplyType);
            int raw = reader.ReadInt32();
            switch(raw) {
            case (int)ConnectServerReply.ReplyType.REPLY_Okay:
                result = ConnectServerReply.ReplyType.REPLY_Okay;
                break;
            case (int)ConnectServerReply.ReplyType.REPLY_Error:
                result = ConnectServerReply.ReplyType.REPLY_Error;
                break;
            case (int)ConnectServerReply.ReplyType.REPLY_Map:
                result = ConnectServerReply.ReplyType.REPLY_Map;
                break;
            case (int)ConnectServerReply.ReplyType.REPLY_EntityDirty:
                result = ConnectServerReply.ReplyType.REPLY_EntityDirty;
                break;
            case (int)ConnectServerReply.ReplyType.REPLY_NoEntity:
                result = ConnectServerReply.ReplyType.REPLY_NoEntity;
                break;
            case (int)ConnectServerReply.ReplyType.REPLY_NeedChangeGateServer:
                result = ConnectServerReply.ReplyType.REPLY_NeedChangeGateServer;
                break;
            default:
                reader.ThrowEnumException(typeof(ConnectServerReply.ReplyType),raw);
                break;
            }
            return result;
        }

        /// <summary>
        /// Writes routes (1), type (2), deviceid (3), entityid (4) and authmsg (5) in order. Null
        /// byte arrays are left out, while the request type is written on every call.
        /// </summary>
        private static void Write(ConnectServerRequest obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(ConnectServerRequest)) ThrowUnexpectedSubtype(typeof(ConnectServerRequest),obj.GetType());
            var routes = obj.routes;
            if(routes != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                ProtoWriter.WriteBytes(routes,writer);
            }
            var type = obj.type;
            // Like the reply, the request type has no default check, so even the member whose
            // value equals the enum default is sent explicitly.
            ProtoWriter.WriteFieldHeader(2,WireType.Variant,writer);
            // Only the three named request kinds are accepted; any other numeric value makes the
            // writer raise an exception before any further fields are written.
            switch(type) {
            default:
                ProtoWriter.ThrowEnumException(writer,type);
                break;
            case ConnectServerRequest.RequestType.REQUEST_Connect:
                ProtoWriter.WriteInt32((int)ConnectServerRequest.RequestType.REQUEST_Connect,writer);
                break;
            case ConnectServerRequest.RequestType.REQUEST_Login:
                ProtoWriter.WriteInt32((int)ConnectServerRequest.RequestType.REQUEST_Login,writer);
                break;
            case ConnectServerRequest.RequestType.REQUEST_Reconnect:
                ProtoWriter.WriteInt32((int)ConnectServerRequest.RequestType.REQUEST_Reconnect,writer);
                break;
            }
            var deviceid = obj.deviceid;
            if(deviceid != null) {
                ProtoWriter.WriteFieldHeader(3,WireType.String,writer);
                ProtoWriter.WriteBytes(deviceid,writer);
            }
            var entityid = obj.entityid;
            if(entityid != null) {
                ProtoWriter.WriteFieldHeader(4,WireType.String,writer);
                ProtoWriter.WriteBytes(entityid,writer);
            }
            var authmsg = obj.authmsg;
            if(authmsg != null) {
                ProtoWriter.WriteFieldHeader(5,WireType.String,writer);
                ProtoWriter.WriteBytes(authmsg,writer);
            }
            // Unknown fields captured by an earlier Read are written after the known ones, so
            // their field numbers can be lower than fields already written. Protobuf readers
            // accept fields in any order.
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads the request fields in the same shape as the reply reader: lazy creation, byte
        /// arrays appended, the request type validated, and anything unrecognised kept as extension
        /// data.
        /// </summary>
        private static ConnectServerRequest Read(ConnectServerRequest obj, ProtoReader reader) {
            ConnectServerRequest.RequestType type = default(ConnectServerRequest.RequestType);
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ConnectServerRequest(),reader);
                    var routes = ProtoReader.AppendBytes(obj.routes,reader);
                    if(routes != null) obj.routes = routes;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ConnectServerRequest(),reader);
                    int raw = reader.ReadInt32();
                    // Only the three request codes are accepted. Any other number makes the reader
                    // raise an exception instead of producing an undefined enum value.
                    switch(raw) {
                    case (int)ConnectServerRequest.RequestType.REQUEST_Connect:
                        type = ConnectServerRequest.RequestType.REQUEST_Connect;
                        break;
                    case (int)ConnectServerRequest.RequestType.REQUEST_Login:
                        type = ConnectServerRequest.RequestType.REQUEST_Login;
                        break;
                    case (int)ConnectServerRequest.RequestType.REQUEST_Reconnect:
                        type = ConnectServerRequest.RequestType.REQUEST_Reconnect;
                        break;
                    default:
                        reader.ThrowEnumException(typeof(ConnectServerRequest.RequestType),raw);
                        break;
                    }
                    obj.type = type;
                    continue;
                }
                if(field == 3) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ConnectServerRequest(),reader);
                    var deviceid = ProtoReader.AppendBytes(obj.deviceid,reader);
                    if(deviceid != null) obj.deviceid = deviceid;
                    continue;
                }
                if(field == 4) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ConnectServerRequest(),reader);
                    var entityid = ProtoReader.AppendBytes(obj.entityid,reader);
                    if(entityid != null) obj.entityid = entityid;
                    continue;
                }
                // authmsg is field 5, the highest number this reader knows for a request. Higher
                // numbers go to extension data.
                if(field == 5) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ConnectServerRequest(),reader);
                    var authmsg = ProtoReader.AppendBytes(obj.authmsg,reader);
                    if(authmsg != null) obj.authmsg = authmsg;
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new ConnectServerRequest(),reader);
                reader.AppendExtensionData(obj);
            }
            // An empty stream still produces a new request object with constructor defaults.
            if(obj == null) ProtoReader.NoteObject(obj = new ConnectServerRequest(),reader);
            return obj;
        }

        /// <summary>
        /// Standalone writer for key 3; the enum goes out as varint field 1, and undefined numbers
        /// raise an exception.
        /// </summary>
        private static void Write(ConnectServerRequest.RequestType value, ProtoWriter writer) {
            ProtoWriter.WriteFieldHeader(1,WireType.Variant,writer);
            switch(value) {
            default:
                ProtoWriter.ThrowEnumException(writer,value);
                break;
            case ConnectServerRequest.RequestType.REQUEST_Connect:
                ProtoWriter.WriteInt32((int)ConnectServerRequest.RequestType.REQUEST_Connect,writer);
                break;
            case ConnectServerRequest.RequestType.REQUEST_Login:
                ProtoWriter.WriteInt32((int)ConnectServerRequest.RequestType.REQUEST_Login,writer);
                break;
            case ConnectServerRequest.RequestType.REQUEST_Reconnect:
                ProtoWriter.WriteInt32((int)ConnectServerRequest.RequestType.REQUEST_Reconnect,writer);
                break;
            }
        }

        /// <summary>
        /// Converts a raw int32 into a RequestType, raising an exception for unknown codes. The
        /// value parameter only picks the overload.
        /// </summary>
        private static ConnectServerRequest.RequestType Read(ConnectServerRequest.RequestType value, ProtoReader reader) {
            ConnectServerRequest.RequestType result = default(ConnectServerRequest.RequestType);
            int raw = reader.ReadInt32();
            switch(raw) {
            case (int)ConnectServerRequest.RequestType.REQUEST_Connect:
                result = ConnectServerRequest.RequestType.REQUEST_Connect;
                break;
            case (int)ConnectServerRequest.RequestType.REQUEST_Login:
                result = ConnectServerRequest.RequestType.REQUEST_Login;
                break;
            case (int)ConnectServerRequest.RequestType.REQUEST_Reconnect:
                result = ConnectServerRequest.RequestType.REQUEST_Reconnect;
                break;
            default:
                reader.ThrowEnumException(typeof(ConnectServerRequest.RequestType),raw);
                break;
            }
            return result;
        }

        /// <summary>
        /// Writes route (1) as a nested message and msg (2) as raw bytes, leaving out whichever is
        /// null.
        /// </summary>
        private static void Write(CustomMessage obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(CustomMessage)) ThrowUnexpectedSubtype(typeof(CustomMessage),obj.GetType());
            var route = obj.route;
            if(route != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                // StartSubItem opens a length-delimited block for route, and EndSubItem closes it,
                // so the nested writer's output is framed with its length. Every StartSubItem must
                // be paired with EndSubItem on the same writer.
                var token = ProtoWriter.StartSubItem(route,writer);
                // Calls the Write overload for route's declared type. That overload runs its own
                // subtype check and appends its own extension data inside the sub-item.
                Write(route,writer);
                ProtoWriter.EndSubItem(token,writer);
            }
            var msg = obj.msg;
            if(msg != null) {
                ProtoWriter.WriteFieldHeader(2,WireType.String,writer);
                ProtoWriter.WriteBytes(msg,writer);
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads route (1) and msg (2). Other field numbers go to extension data.
        /// </summary>
        private static CustomMessage Read(CustomMessage obj, ProtoReader reader) {
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new CustomMessage(),reader);
                    // StartSubItem limits the reader to the nested message's length, so the nested
                    // Read loop ends at that boundary and not at the end of the outer message.
                    var token = ProtoReader.StartSubItem(reader);
                    // Passing the existing route merges the new content into it. A repeated field
                    // 1 therefore updates one route object instead of replacing it.
                    var route = Read(obj.route,reader);
                    ProtoReader.EndSubItem(token,reader);
                    // The nested Read shown always returns an object, so this assignment happens
                    // every time the field is present.
                    if(route != null) obj.route = route;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new CustomMessage(),reader);
                    var msg = ProtoReader.AppendBytes(obj.msg,reader);
                    if(msg != null) obj.msg = msg;
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new CustomMessage(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new CustomMessage(),reader);
            return obj;
        }

        /// <summary>
        /// Wraps one byte array as field 1. A null array produces an empty message apart from any
        /// stored extension data.
        /// </summary>
        private static void Write(EncryptString obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(EncryptString)) ThrowUnexpectedSubtype(typeof(EncryptString),obj.GetType());
            var encryptstr = obj.encryptstr;
            if(encryptstr != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                ProtoWriter.WriteBytes(encryptstr,writer);
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads field 1 into encryptstr by appending bytes; every other field number is kept as
        /// extension data.
        /// </summary>
        private static EncryptString Read(EncryptString obj, ProtoReader reader) {
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new EncryptString(),reader);
                    var encryptstr = ProtoReader.AppendBytes(obj.encryptstr,reader);
                    if(encryptstr != null) obj.encryptstr = encryptstr;
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new EncryptString(),reader);
                reader.AppendExtensionData(obj);
            }
            // With no fields in the input, the result is a new instance whose encryptstr is
            // whatever the constructor set.
            if(obj == null) ProtoReader.NoteObject(obj = new EncryptString(),reader);
            return obj;
        }

        /// <summary>
        /// Writes routes (1), a nested message for type (2), id (3) and info (4). Only non-null
        /// members are written, and type is framed as a length-delimited sub-item.
        /// </summary>
        private static void Write(EntityInfo obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(EntityInfo)) ThrowUnexpectedSubtype(typeof(EntityInfo),obj.GetType());
            var routes = obj.routes;
            if(routes != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                ProtoWriter.WriteBytes(routes,writer);
            }
            var type = obj.type;
            // Here the member named type is an object written as a nested message, unlike the
            // enum-valued type fields of the reply, request and rule messages.
            if(type != null) {
                ProtoWriter.WriteFieldHeader(2,WireType.String,writer);
                var token = ProtoWriter.StartSubItem(type,writer);
                Write(type,writer);
                ProtoWriter.EndSubItem(token,writer);
            }
            var id = obj.id;
            if(id != null) {
                ProtoWriter.WriteFieldHeader(3,WireType.String,writer);
                ProtoWriter.WriteBytes(id,writer);
            }
            var info = obj.info;
            if(info != null) {
                ProtoWriter.WriteFieldHeader(4,WireType.String,writer);
                ProtoWriter.WriteBytes(info,writer);
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads routes, the nested type, id and info, merging into obj when it is supplied.
        /// </summary>
        private static EntityInfo Read(EntityInfo obj, ProtoReader reader) {
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new EntityInfo(),reader);
                    var routes = ProtoReader.AppendBytes(obj.routes,reader);
                    if(routes != null) obj.routes = routes;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new EntityInfo(),reader);
                    // The nested message is read inside its own length-limited scope and merged
                    // into any existing obj.type.
                    var token = ProtoReader.StartSubItem(reader);
                    var type = Read(obj.type,reader);
                    ProtoReader.EndSubItem(token,reader);
                    if(type != null) obj.type = type;
                    continue;
                }
                if(field == 3) {
                    if(obj == null) ProtoReader.NoteObject(obj = new EntityInfo(),reader);
                    var id = ProtoReader.AppendBytes(obj.id,reader);
                    if(id != null) obj.id = id;
                    continue;
                }
                if(field == 4) {
                    if(obj == null) ProtoReader.NoteObject(obj = new EntityInfo(),reader);
                    var info = ProtoReader.AppendBytes(obj.info,reader);
                    if(info != null) obj.info = info;
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new EntityInfo(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new EntityInfo(),reader);
            return obj;
        }

        /// <summary>
        /// Writes entityid (1) as bytes and serverinfo (2) as a nested sub-item, skipping nulls.
        /// </summary>
        private static void Write(EntityMailbox obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(EntityMailbox)) ThrowUnexpectedSubtype(typeof(EntityMailbox),obj.GetType());
            var entityid = obj.entityid;
            if(entityid != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                ProtoWriter.WriteBytes(entityid,writer);
            }
            var serverinfo = obj.serverinfo;
            if(serverinfo != null) {
                ProtoWriter.WriteFieldHeader(2,WireType.String,writer);
                var token = ProtoWriter.StartSubItem(serverinfo,writer);
                Write(serverinfo,writer);
                ProtoWriter.EndSubItem(token,writer);
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads entityid and the nested serverinfo, keeping other fields as extension data.
        /// </summary>
        private static EntityMailbox Read(EntityMailbox obj, ProtoReader reader) {
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new EntityMailbox(),reader);
                    var entityid = ProtoReader.AppendBytes(obj.entityid,reader);
                    if(entityid != null) obj.entityid = entityid;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new EntityMailbox(),reader);
                    var token = ProtoReader.StartSubItem(reader);
                    // Merges into an existing serverinfo when obj already has one. The nested
                    // reader's own rules for missing fields then apply inside that object.
                    var serverinfo = Read(obj.serverinfo,reader);
                    ProtoReader.EndSubItem(token,reader);
                    if(serverinfo != null) obj.serverinfo = serverinfo;
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new EntityMailbox(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new EntityMailbox(),reader);
            return obj;
        }

        /// <summary>
        /// Writes routes (1), id (2), the nested method (3) and parameters (4), then reliable (5)
        /// and localid (6) only when they differ from the values the writer treats as implicit:
        /// true and -1.
        /// </summary>
        private static void Write(EntityMessage obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(EntityMessage)) ThrowUnexpectedSubtype(typeof(EntityMessage),obj.GetType());
            var routes = obj.routes;
            if(routes != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                ProtoWriter.WriteBytes(routes,writer);
            }
            var id = obj.id;
            if(id != null) {
                ProtoWriter.WriteFieldHeader(2,WireType.String,writer);
                ProtoWriter.WriteBytes(id,writer);
            }
            var method = obj.method;
            if(method != null) {
                ProtoWriter.WriteFieldHeader(3,WireType.String,writer);
                var token = ProtoWriter.StartSubItem(method,writer);
                Write(method,writer);
                ProtoWriter.EndSubItem(token,writer);
            }
            var parameters = obj.parameters;
            if(parameters != null) {
                ProtoWriter.WriteFieldHeader(4,WireType.String,writer);
                ProtoWriter.WriteBytes(parameters,writer);
            }
            // reliable is written only when false. A reader that finds no field 5 leaves reliable
            // at whatever the constructor set, so both ends must agree that an absent field means
            // reliable.
            var reliable = obj.reliable;
            if(!reliable) {
                ProtoWriter.WriteFieldHeader(5,WireType.Variant,writer);
                ProtoWriter.WriteBoolean(reliable,writer);
            }
            var localid = obj.localid;
            // -1 is the "not set" marker and is never written. Any other value, including
            // negatives, goes out as a plain varint; a negative int32 there costs ten bytes on the
            // wire.
            if(localid != -1) {
                ProtoWriter.WriteFieldHeader(6,WireType.Variant,writer);
                ProtoWriter.WriteInt32(localid,writer);
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads the six entity-message fields. Scalars overwrite, byte arrays append, and the
        /// nested method is merged into any existing one.
        /// </summary>
        private static EntityMessage Read(EntityMessage obj, ProtoReader reader) {
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new EntityMessage(),reader);
                    var routes = ProtoReader.AppendBytes(obj.routes,reader);
                    if(routes != null) obj.routes = routes;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new EntityMessage(),reader);
                    var id = ProtoReader.AppendBytes(obj.id,reader);
                    if(id != null) obj.id = id;
                    continue;
                }
                if(field == 3) {
                    if(obj == null) ProtoReader.NoteObject(obj = new EntityMessage(),reader);
                    var token = ProtoReader.StartSubItem(reader);
                    var method = Read(obj.method,reader);
                    ProtoReader.EndSubItem(token,reader);
                    if(method != null) obj.method = method;
                    continue;
                }
                if(field == 4) {
                    if(obj == null) ProtoReader.NoteObject(obj = new EntityMessage(),reader);
                    var parameters = ProtoReader.AppendBytes(obj.parameters,reader);
                    if(parameters != null) obj.parameters = parameters;
                    continue;
                }
                if(field == 5) {
                    if(obj == null) ProtoReader.NoteObject(obj = new EntityMessage(),reader);
                    // A field 5 found in the stream always overwrites reliable, so an explicit
                    // true from another writer is accepted even though this writer never sends
                    // one.
                    obj.reliable = reader.ReadBoolean();
                    continue;
                }
                if(field == 6) {
                    if(obj == null) ProtoReader.NoteObject(obj = new EntityMessage(),reader);
                    // localid is read as a plain varint. A value of -1 sent by another writer
                    // arrives unchanged.
                    obj.localid = reader.ReadInt32();
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new EntityMessage(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new EntityMessage(),reader);
            return obj;
        }

        /// <summary>
        /// Writes rule (1) as bytes, the nested method (2) and parameters (3), each only when
        /// non-null.
        /// </summary>
        private static void Write(FilterMessage obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(FilterMessage)) ThrowUnexpectedSubtype(typeof(FilterMessage),obj.GetType());
            var rule = obj.rule;
            if(rule != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                ProtoWriter.WriteBytes(rule,writer);
            }
            var method = obj.method;
            if(method != null) {
                ProtoWriter.WriteFieldHeader(2,WireType.String,writer);
                var token = ProtoWriter.StartSubItem(method,writer);
                Write(method,writer);
                ProtoWriter.EndSubItem(token,writer);
            }
            var parameters = obj.parameters;
            if(parameters != null) {
                ProtoWriter.WriteFieldHeader(3,WireType.String,writer);
                ProtoWriter.WriteBytes(parameters,writer);
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads rule, method and parameters; the method sub-message merges into any existing
        /// obj.method.
        /// </summary>
        private static FilterMessage Read(FilterMessage obj, ProtoReader reader) {
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new FilterMessage(),reader);
                    var rule = ProtoReader.AppendBytes(obj.rule,reader);
                    if(rule != null) obj.rule = rule;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new FilterMessage(),reader);
                    var token = ProtoReader.StartSubItem(reader);
                    var method = Read(obj.method,reader);
                    ProtoReader.EndSubItem(token,reader);
                    if(method != null) obj.method = method;
                    continue;
                }
                if(field == 3) {
                    if(obj == null) ProtoReader.NoteObject(obj = new FilterMessage(),reader);
                    var parameters = ProtoReader.AppendBytes(obj.parameters,reader);
                    if(parameters != null) obj.parameters = parameters;
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new FilterMessage(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new FilterMessage(),reader);
            return obj;
        }

        /// <summary>
        /// Writes strexp (1) when non-null and index (2) unless it is -1, the value this writer
        /// treats as unset.
        /// </summary>
        private static void Write(FilterObj obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(FilterObj)) ThrowUnexpectedSubtype(typeof(FilterObj),obj.GetType());
            var strexp = obj.strexp;
            if(strexp != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                ProtoWriter.WriteBytes(strexp,writer);
            }
            // Example: index 3 is written as field 2 with varint 3; index -1 writes nothing, so
            // the reader keeps the constructor's value.
            var index = obj.index;
            if(index != -1) {
                ProtoWriter.WriteFieldHeader(2,WireType.Variant,writer);
                ProtoWriter.WriteInt32(index,writer);
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads strexp by appending bytes and index by overwriting with the decoded int32.
        /// </summary>
        private static FilterObj Read(FilterObj obj, ProtoReader reader) {
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new FilterObj(),reader);
                    var strexp = ProtoReader.AppendBytes(obj.strexp,reader);
                    if(strexp != null) obj.strexp = strexp;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new FilterObj(),reader);
                    obj.index = reader.ReadInt32();
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new FilterObj(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new FilterObj(),reader);
            return obj;
        }

        /// <summary>
        /// Writes the rule type (1) only when it differs from the enum default, then the nested
        /// filter (2), then each idlist entry as its own field 3.
        /// </summary>
        private static void Write(FilterRule obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(FilterRule)) ThrowUnexpectedSubtype(typeof(FilterRule),obj.GetType());
            var type = obj.type;
            // A rule whose type equals the enum default puts no field 1 on the wire. The reader
            // then keeps its constructor value, so both sides must agree on that default.
            if(type != default(FilterRule.RuleType)) {
                ProtoWriter.WriteFieldHeader(1,WireType.Variant,writer);
                switch(type) {
                default:
                    // Non-default values outside the three named members make the writer raise an
                    // exception.
                    ProtoWriter.ThrowEnumException(writer,type);
                    break;
                case FilterRule.RuleType.RULE_AllowAll:
                    ProtoWriter.WriteInt32((int)FilterRule.RuleType.RULE_AllowAll,writer);
                    break;
                case FilterRule.RuleType.RULE_AllowExlude:
                    ProtoWriter.WriteInt32((int)FilterRule.RuleType.RULE_AllowExlude,writer);
                    break;
                case FilterRule.RuleType.RULE_AllowWhite:
                    ProtoWriter.WriteInt32((int)FilterRule.RuleType.RULE_AllowWhite,writer);
                    break;
                }
            }
            var filter = obj.filter;
            if(filter != null) {
                ProtoWriter.WriteFieldHeader(2,WireType.String,writer);
                var token = ProtoWriter.StartSubItem(filter,writer);
                Write(filter,writer);
                ProtoWriter.EndSubItem(token,writer);
            }
            var idlist = obj.idlist;
            if(idlist != null) {
                // Each element gets its own header; the list is not packed. An empty list writes
                // nothing, exactly like a null list.
                foreach(var id in idlist) {
                    ProtoWriter.WriteFieldHeader(3,WireType.String,writer);
                    ProtoWriter.WriteBytes(id,writer);
                }
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads the rule type, the nested filter, and a repeated byte-array list, with unknown
        /// fields going to extension data.
        /// </summary>
        private static FilterRule Read(FilterRule obj, ProtoReader reader) {
            FilterRule.RuleType type = default(FilterRule.RuleType);
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new FilterRule(),reader);
                    // The raw code is checked against the three rule types; anything else makes
                    // the reader raise an exception.
                    int raw = reader.ReadInt32();
                    switch(raw) {
                    case (int)FilterRule.RuleType.RULE_AllowAll:
                        type = FilterRule.RuleType.RULE_AllowAll;
                        break;
                    case (int)FilterRule.RuleType.RULE_AllowExlude:
                        type = FilterRule.RuleType.RULE_AllowExlude;
                        break;
                    case (int)FilterRule.RuleType.RULE_AllowWhite:
                        type = FilterRule.RuleType.RULE_AllowWhite;
                        break;
                    default:
                        reader.ThrowEnumException(typeof(FilterRule.RuleType),raw);
                        break;
                    }
                    obj.type = type;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new FilterRule(),reader);
                    var token = ProtoReader.StartSubItem(reader);
                    var filter = Read(obj.filter,reader);
                    ProtoReader.EndSubItem(token,reader);
                    if(filter != null) obj.filter = filter;
                    continue;
                }
                if(field == 3) {
                    if(obj == null) ProtoReader.NoteObject(obj = new FilterRule(),reader);
                    // The list is created on first use and stored on obj. Entries from later
                    // field-3 runs are added to the same list, and a list already on a passed-in
                    // obj is extended, not replaced.
                    var idlist = obj.idlist;
                    if(idlist == null) {
                        idlist = new List<byte[]>();
                        obj.idlist = idlist;
                    }
                    // Captures the field number so the loop below can keep consuming directly
                    // following entries with the same number.
                    var fieldNumber = reader.FieldNumber;
                    do {
                        // Passing null makes each entry a new array, so consecutive entries stay
                        // separate list items instead of being concatenated.
                        idlist.Add(ProtoReader.AppendBytes(null,reader));
                    } while(reader.TryReadFieldHeader(fieldNumber));
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new FilterRule(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new FilterRule(),reader);
            return obj;
        }

        /// <summary>
        /// Standalone writer for key 12: the rule type as varint field 1, with an exception for
        /// undefined values. Unlike the message writer, it writes even the default member.
        /// </summary>
        private static void Write(FilterRule.RuleType value, ProtoWriter writer) {
            ProtoWriter.WriteFieldHeader(1,WireType.Variant,writer);
            switch(value) {
            default:
                ProtoWriter.ThrowEnumException(writer,value);
                break;
            case FilterRule.RuleType.RULE_AllowAll:
                ProtoWriter.WriteInt32((int)FilterRule.RuleType.RULE_AllowAll,writer);
                break;
            case FilterRule.RuleType.RULE_AllowExlude:
                ProtoWriter.WriteInt32((int)FilterRule.RuleType.RULE_AllowExlude,writer);
                break;
            case FilterRule.RuleType.RULE_AllowWhite:
                ProtoWriter.WriteInt32((int)FilterRule.RuleType.RULE_AllowWhite,writer);
                break;
            }
        }

        /// <summary>
        /// Turns a raw int32 into a RuleType, raising an exception for unknown codes; the passed
        /// value is not used for the result.
        /// </summary>
        private static FilterRule.RuleType Read(FilterRule.RuleType value, ProtoReader reader) {
            FilterRule.RuleType result = default(FilterRule.RuleType);
            int raw = reader.ReadInt32();
            switch(raw) {
            case (int)FilterRule.RuleType.RULE_AllowAll:
                result = FilterRule.RuleType.RULE_AllowAll;
                break;
            case (int)FilterRule.RuleType.RULE_AllowExlude:
                result = FilterRule.RuleType.RULE_AllowExlude;
                break;
            case (int)FilterRule.RuleType.RULE_AllowWhite:
                result = FilterRule.RuleType.RULE_AllowWhite;
                break;
            default:
                reader.ThrowEnumException(typeof(FilterRule.RuleType),raw);
                break;
            }
            return result;
        }

        /// <summary>
        /// Writes routes (1), id (2) and info (3) as byte arrays, each only when non-null.
        /// </summary>
        private static void Write(ForwardAoiInfo obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(ForwardAoiInfo)) ThrowUnexpectedSubtype(typeof(ForwardAoiInfo),obj.GetType());
            var routes = obj.routes;
            if(routes != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                ProtoWriter.WriteBytes(routes,writer);
            }
            var id = obj.id;
            if(id != null) {
                ProtoWriter.WriteFieldHeader(2,WireType.String,writer);
                ProtoWriter.WriteBytes(id,writer);
            }
            var info = obj.info;
            if(info != null) {
                ProtoWriter.WriteFieldHeader(3,WireType.String,writer);
                ProtoWriter.WriteBytes(info,writer);
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads the three byte fields by appending; other numbers become extension data.
        /// </summary>
        private static ForwardAoiInfo Read(ForwardAoiInfo obj, ProtoReader reader) {
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ForwardAoiInfo(),reader);
                    var routes = ProtoReader.AppendBytes(obj.routes,reader);
                    if(routes != null) obj.routes = routes;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ForwardAoiInfo(),reader);
                    var id = ProtoReader.AppendBytes(obj.id,reader);
                    if(id != null) obj.id = id;
                    continue;
                }
                if(field == 3) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ForwardAoiInfo(),reader);
                    var info = ProtoReader.AppendBytes(obj.info,reader);
                    if(info != null) obj.info = info;
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new ForwardAoiInfo(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new ForwardAoiInfo(),reader);
            return obj;
        }

        /// <summary>
        /// Writes target (1), the nested method (2) and parameters (3) when non-null, and reliable
        /// (4) only when false.
        /// </summary>
        private static void Write(GlobalEntityMessage obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(GlobalEntityMessage)) ThrowUnexpectedSubtype(typeof(GlobalEntityMessage),obj.GetType());
            var target = obj.target;
            if(target != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                ProtoWriter.WriteBytes(target,writer);
            }
            var method = obj.method;
            if(method != null) {
                ProtoWriter.WriteFieldHeader(2,WireType.String,writer);
                var token = ProtoWriter.StartSubItem(method,writer);
                Write(method,writer);
                ProtoWriter.EndSubItem(token,writer);
            }
            var parameters = obj.parameters;
            if(parameters != null) {
                ProtoWriter.WriteFieldHeader(3,WireType.String,writer);
                ProtoWriter.WriteBytes(parameters,writer);
            }
            // Same rule as the entity message: true is never sent, so an absent field 4 means the
            // reader keeps its constructor value.
            var reliable = obj.reliable;
            if(!reliable) {
                ProtoWriter.WriteFieldHeader(4,WireType.Variant,writer);
                ProtoWriter.WriteBoolean(reliable,writer);
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads target, method, parameters and reliable; a field 4 found in the stream overwrites
        /// reliable with the decoded value.
        /// </summary>
        private static GlobalEntityMessage Read(GlobalEntityMessage obj, ProtoReader reader) {
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new GlobalEntityMessage(),reader);
                    var target = ProtoReader.AppendBytes(obj.target,reader);
                    if(target != null) obj.target = target;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new GlobalEntityMessage(),reader);
                    var token = ProtoReader.StartSubItem(reader);
                    var method = Read(obj.method,reader);
                    ProtoReader.EndSubItem(token,reader);
                    if(method != null) obj.method = method;
                    continue;
                }
                if(field == 3) {
                    if(obj == null) ProtoReader.NoteObject(obj = new GlobalEntityMessage(),reader);
                    var parameters = ProtoReader.AppendBytes(obj.parameters,reader);
                    if(parameters != null) obj.parameters = parameters;
                    continue;
                }
                if(field == 4) {
                    if(obj == null) ProtoReader.NoteObject(obj = new GlobalEntityMessage(),reader);
                    obj.reliable = reader.ReadBoolean();
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new GlobalEntityMessage(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new GlobalEntityMessage(),reader);
            return obj;
        }

        /// <summary>
        /// Writes md5 (1) when non-null and index (2) unless it is -1. Index uses zigzag encoding,
        /// unlike the other int fields in this serializer.
        /// </summary>
        private static void Write(Md5OrIndex obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(Md5OrIndex)) ThrowUnexpectedSubtype(typeof(Md5OrIndex),obj.GetType());
            var md5 = obj.md5;
            if(md5 != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                ProtoWriter.WriteBytes(md5,writer);
            }
            var index = obj.index;
            if(index != -1) {
                // SignedVariant applies zigzag encoding, so small negatives stay short. Example:
                // -2 encodes as 3 and 5 as 10, one byte each, where a plain varint -2 would take
                // ten bytes.
                ProtoWriter.WriteFieldHeader(2,WireType.SignedVariant,writer);
                ProtoWriter.WriteInt32(index,writer);
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        private static Md5OrIndex Read(Md5OrIndex obj, ProtoReader reader) {
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new Md5OrIndex(),reader);
                    var md5 = ProtoReader.AppendBytes(obj.md5,reader);
                    if(md5 != null) obj.md5 = md5;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new Md5OrIndex(),reader);
                    // Hint switches the pending read to zigzag decoding so it matches the
                    // SignedVariant writer. Without it, an encoded 3 would be read back as 3
                    // instead of -2.
                    reader.Hint(WireType.SignedVariant);
                    obj.index = reader.ReadInt32();
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new Md5OrIndex(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new Md5OrIndex(),reader);
            return obj;
        }

        /// <summary>
        /// Writes routes (1) and message (2) as byte arrays when non-null.
        /// </summary>
        private static void Write(OutBandInfo obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(OutBandInfo)) ThrowUnexpectedSubtype(typeof(OutBandInfo),obj.GetType());
            var routes = obj.routes;
            if(routes != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                ProtoWriter.WriteBytes(routes,writer);
            }
            var message = obj.message;
            if(message != null) {
                ProtoWriter.WriteFieldHeader(2,WireType.String,writer);
                ProtoWriter.WriteBytes(message,writer);
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads routes and message by appending bytes, keeping unknown fields as extension data.
        /// </summary>
        private static OutBandInfo Read(OutBandInfo obj, ProtoReader reader) {
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new OutBandInfo(),reader);
                    var routes = ProtoReader.AppendBytes(obj.routes,reader);
                    if(routes != null) obj.routes = routes;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new OutBandInfo(),reader);
                    var message = ProtoReader.AppendBytes(obj.message,reader);
                    if(message != null) obj.message = message;
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new OutBandInfo(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new OutBandInfo(),reader);
            return obj;
        }

        /// <summary>
        /// Writes the route type (1) unless it is the enum default, strid (2) when non-null, and
        /// intid (3) unless it is -1.
        /// </summary>
        private static void Write(RouteData obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(RouteData)) ThrowUnexpectedSubtype(typeof(RouteData),obj.GetType());
            var type = obj.type;
            // The default route type is left off the wire, so a reader keeps its constructor value
            // for that case.
            if(type != default(RouteData.RouteType)) {
                ProtoWriter.WriteFieldHeader(1,WireType.Variant,writer);
                switch(type) {
                default:
                    // Any non-default number outside the eight named route types makes the writer
                    // raise an exception.
                    ProtoWriter.ThrowEnumException(writer,type);
                    break;
                case RouteData.RouteType.RT_STR_USER:
                    ProtoWriter.WriteInt32((int)RouteData.RouteType.RT_STR_USER,writer);
                    break;
                case RouteData.RouteType.RT_STR_CONNECTION:
                    ProtoWriter.WriteInt32((int)RouteData.RouteType.RT_STR_CONNECTION,writer);
                    break;
                case RouteData.RouteType.RT_STR_ALIAS:
                    ProtoWriter.WriteInt32((int)RouteData.RouteType.RT_STR_ALIAS,writer);
                    break;
                case RouteData.RouteType.RT_STR_SERVICE:
                    ProtoWriter.WriteInt32((int)RouteData.RouteType.RT_STR_SERVICE,writer);
                    break;
                case RouteData.RouteType.RT_INT_USER:
                    ProtoWriter.WriteInt32((int)RouteData.RouteType.RT_INT_USER,writer);
                    break;
                case RouteData.RouteType.RT_INT_CONNECTION:
                    ProtoWriter.WriteInt32((int)RouteData.RouteType.RT_INT_CONNECTION,writer);
                    break;
                case RouteData.RouteType.RT_INT_ALIAS:
                    ProtoWriter.WriteInt32((int)RouteData.RouteType.RT_INT_ALIAS,writer);
                    break;
                case RouteData.RouteType.RT_INT_SERVICE:
                    ProtoWriter.WriteInt32((int)RouteData.RouteType.RT_INT_SERVICE,writer);
                    break;
                }
            }
            var strid = obj.strid;
            if(strid != null) {
                ProtoWriter.WriteFieldHeader(2,WireType.String,writer);
                ProtoWriter.WriteBytes(strid,writer);
            }
            var intid = obj.intid;
            // -1 marks intid as unset. Other values go out as a plain varint, so a negative intid
            // takes ten bytes.
            if(intid != -1) {
                ProtoWriter.WriteFieldHeader(3,WireType.Variant,writer);
                ProtoWriter.WriteInt32(intid,writer);
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads the route type, strid and intid. Only the eight named route codes are accepted for
        /// field 1.
        /// </summary>
        private static RouteData Read(RouteData obj, ProtoReader reader) {
            RouteData.RouteType type = default(RouteData.RouteType);
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new RouteData(),reader);
                    int raw = reader.ReadInt32();
                    switch(raw) {
                    case (int)RouteData.RouteType.RT_STR_USER:
                        type = RouteData.RouteType.RT_STR_USER;
                        break;
                    case (int)RouteData.RouteType.RT_STR_CONNECTION:
                        type = RouteData.RouteType.RT_STR_CONNECTION;
                        break;
                    case (int)RouteData.RouteType.RT_STR_ALIAS:
                        type = RouteData.RouteType.RT_STR_ALIAS;
                        break;
                    case (int)RouteData.RouteType.RT_STR_SERVICE:
                        type = RouteData.RouteType.RT_STR_SERVICE;
                        break;
                    case (int)RouteData.RouteType.RT_INT_USER:
                        type = RouteData.RouteType.RT_INT_USER;
                        break;
                    case (int)RouteData.RouteType.RT_INT_CONNECTION:
                        type = RouteData.RouteType.RT_INT_CONNECTION;
                        break;
                    case (int)RouteData.RouteType.RT_INT_ALIAS:
                        type = RouteData.RouteType.RT_INT_ALIAS;
                        break;
                    case (int)RouteData.RouteType.RT_INT_SERVICE:
                        type = RouteData.RouteType.RT_INT_SERVICE;
                        break;
                    default:
                        // An unknown route code raises an exception, so obj.type never holds an
                        // undefined value.
                        reader.ThrowEnumException(typeof(RouteData.RouteType),raw);
                        break;
                    }
                    obj.type = type;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new RouteData(),reader);
                    var strid = ProtoReader.AppendBytes(obj.strid,reader);
                    if(strid != null) obj.strid = strid;
                    continue;
                }
                if(field == 3) {
                    if(obj == null) ProtoReader.NoteObject(obj = new RouteData(),reader);
                    // intid is overwritten by each field 3 occurrence; with repeats, the last one
                    // wins.
                    obj.intid = reader.ReadInt32();
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new RouteData(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new RouteData(),reader);
            return obj;
        }

        /// <summary>
        /// Standalone writer for key 18. It writes any of the eight named members, including the
        /// default one, as varint field 1.
        /// </summary>
        private static void Write(RouteData.RouteType value, ProtoWriter writer) {
            ProtoWriter.WriteFieldHeader(1,WireType.Variant,writer);
            switch(value) {
            default:
                ProtoWriter.ThrowEnumException(writer,value);
                break;
            case RouteData.RouteType.RT_STR_USER:
                ProtoWriter.WriteInt32((int)RouteData.RouteType.RT_STR_USER,writer);
                break;
            case RouteData.RouteType.RT_STR_CONNECTION:
                ProtoWriter.WriteInt32((int)RouteData.RouteType.RT_STR_CONNECTION,writer);
                break;
            case RouteData.RouteType.RT_STR_ALIAS:
                ProtoWriter.WriteInt32((int)RouteData.RouteType.RT_STR_ALIAS,writer);
                break;
            case RouteData.RouteType.RT_STR_SERVICE:
                ProtoWriter.WriteInt32((int)RouteData.RouteType.RT_STR_SERVICE,writer);
                break;
            case RouteData.RouteType.RT_INT_USER:
                ProtoWriter.WriteInt32((int)RouteData.RouteType.RT_INT_USER,writer);
                break;
            case RouteData.RouteType.RT_INT_CONNECTION:
                ProtoWriter.WriteInt32((int)RouteData.RouteType.RT_INT_CONNECTION,writer);
                break;
            case RouteData.RouteType.RT_INT_ALIAS:
                ProtoWriter.WriteInt32((int)RouteData.RouteType.RT_INT_ALIAS,writer);
                break;
            case RouteData.RouteType.RT_INT_SERVICE:
                ProtoWriter.WriteInt32((int)RouteData.RouteType.RT_INT_SERVICE,writer);
                break;
            }
        }

        /// <summary>
        /// Converts a raw int32 into a RouteType, raising an exception for unknown codes.
        /// </summary>
        private static RouteData.RouteType Read(RouteData.RouteType value, ProtoReader reader) {
            RouteData.RouteType result = default(RouteData.RouteType);
            int raw = reader.ReadInt32();
            switch(raw) {
            case (int)RouteData.RouteType.RT_STR_USER:
                result = RouteData.RouteType.RT_STR_USER;
                break;
            case (int)RouteData.RouteType.RT_STR_CONNECTION:
                result = RouteData.RouteType.RT_STR_CONNECTION;
                break;
            case (int)RouteData.RouteType.RT_STR_ALIAS:
                result = RouteData.RouteType.RT_STR_ALIAS;
                break;
            case (int)RouteData.RouteType.RT_STR_SERVICE:
                result = RouteData.RouteType.RT_STR_SERVICE;
                break;
            case (int)RouteData.RouteType.RT_INT_USER:
                result = RouteData.RouteType.RT_INT_USER;
                break;
            case (int)RouteData.RouteType.RT_INT_CONNECTION:
                result = RouteData.RouteType.RT_INT_CONNECTION;
                break;
            case (int)RouteData.RouteType.RT_INT_ALIAS:
                result = RouteData.RouteType.RT_INT_ALIAS;
                break;
            case (int)RouteData.RouteType.RT_INT_SERVICE:
                result = RouteData.RouteType.RT_INT_SERVICE;
                break;
            default:
                reader.ThrowEnumException(typeof(RouteData.RouteType),raw);
                break;
            }
            return result;
        }

        /// <summary>
        /// Writes ip (1), port (2) always, then sid (3) and svrtype (5) when non-zero, banclient
        /// (4) only when true, and servername (6) when non-null.
        /// </summary>
        private static void Write(ServerInfo obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(ServerInfo)) ThrowUnexpectedSubtype(typeof(ServerInfo),obj.GetType());
            var ip = obj.ip;
            if(ip != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                ProtoWriter.WriteBytes(ip,writer);
            }
            // port has no default check, so a port of 0 is still sent explicitly.
            ProtoWriter.WriteFieldHeader(2,WireType.Variant,writer);
            ProtoWriter.WriteInt32(obj.port,writer);
            var sid = obj.sid;
            if(sid != 0) {
                ProtoWriter.WriteFieldHeader(3,WireType.Variant,writer);
                ProtoWriter.WriteInt32(sid,writer);
            }
            var banclient = obj.banclient;
            // Only true is written. A false banclient is left out and the reader keeps its
            // constructor value.
            if(banclient) {
                ProtoWriter.WriteFieldHeader(4,WireType.Variant,writer);
                ProtoWriter.WriteBoolean(banclient,writer);
            }
            var svrtype = obj.svrtype;
            // svrtype is handled here as a plain int, not through the SvrType enum writer, so any
            // value is accepted and 0 is left out.
            if(svrtype != 0) {
                ProtoWriter.WriteFieldHeader(5,WireType.Variant,writer);
                ProtoWriter.WriteInt32(svrtype,writer);
            }
            var servername = obj.servername;
            if(servername != null) {
                ProtoWriter.WriteFieldHeader(6,WireType.String,writer);
                ProtoWriter.WriteBytes(servername,writer);
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads the six server fields. Ints and the bool overwrite, and ip and servername append
        /// bytes.
        /// </summary>
        private static ServerInfo Read(ServerInfo obj, ProtoReader reader) {
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ServerInfo(),reader);
                    var ip = ProtoReader.AppendBytes(obj.ip,reader);
                    if(ip != null) obj.ip = ip;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ServerInfo(),reader);
                    obj.port = reader.ReadInt32();
                    continue;
                }
                if(field == 3) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ServerInfo(),reader);
                    obj.sid = reader.ReadInt32();
                    continue;
                }
                if(field == 4) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ServerInfo(),reader);
                    obj.banclient = reader.ReadBoolean();
                    continue;
                }
                if(field == 5) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ServerInfo(),reader);
                    obj.svrtype = reader.ReadInt32();
                    continue;
                }
                if(field == 6) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ServerInfo(),reader);
                    var servername = ProtoReader.AppendBytes(obj.servername,reader);
                    if(servername != null) obj.servername = servername;
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new ServerInfo(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new ServerInfo(),reader);
            return obj;
        }

        /// <summary>
        /// Standalone writer for key 20. SvrType has a single named member here, and every other
        /// value raises an exception.
        /// </summary>
        private static void Write(ServerInfo.SvrType value, ProtoWriter writer) {
            ProtoWriter.WriteFieldHeader(1,WireType.Variant,writer);
            switch(value) {
            default:
                ProtoWriter.ThrowEnumException(writer,value);
                break;
            case ServerInfo.SvrType.SVR_SERVICE:
                ProtoWriter.WriteInt32((int)ServerInfo.SvrType.SVR_SERVICE,writer);
                break;
            }
        }

        /// <summary>
        /// Accepts only the single SvrType code and raises an exception for any other number.
        /// </summary>
        private static ServerInfo.SvrType Read(ServerInfo.SvrType value, ProtoReader reader) {
            ServerInfo.SvrType result = default(ServerInfo.SvrType);
            int raw = reader.ReadInt32();
            switch(raw) {
            case (int)ServerInfo.SvrType.SVR_SERVICE:
                result = ServerInfo.SvrType.SVR_SERVICE;
                break;
            default:
                reader.ThrowEnumException(typeof(ServerInfo.SvrType),raw);
                break;
            }
            return result;
        }

        /// <summary>
        /// Writes service_type (1) when non-null, service_subid (2) when non-zero, and id (3) when
        /// non-null.
        /// </summary>
        private static void Write(ServiceId obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(ServiceId)) ThrowUnexpectedSubtype(typeof(ServiceId),obj.GetType());
            var serviceType = obj.service_type;
            if(serviceType != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                ProtoWriter.WriteBytes(serviceType,writer);
            }
            var serviceSubid = obj.service_subid;
            // A sub-id of 0 is treated as unset and not written, so the reader keeps its
            // constructor value for it.
            if(serviceSubid != 0) {
                ProtoWriter.WriteFieldHeader(2,WireType.Variant,writer);
                ProtoWriter.WriteInt32(serviceSubid,writer);
            }
            var id = obj.id;
            if(id != null) {
                ProtoWriter.WriteFieldHeader(3,WireType.String,writer);
                ProtoWriter.WriteBytes(id,writer);
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads service_type and id by appending bytes and service_subid by overwriting.
        /// </summary>
        private static ServiceId Read(ServiceId obj, ProtoReader reader) {
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ServiceId(),reader);
                    var serviceType = ProtoReader.AppendBytes(obj.service_type,reader);
                    if(serviceType != null) obj.service_type = serviceType;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ServiceId(),reader);
                    obj.service_subid = reader.ReadInt32();
                    continue;
                }
                if(field == 3) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ServiceId(),reader);
                    var id = ProtoReader.AppendBytes(obj.id,reader);
                    if(id != null) obj.id = id;
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new ServiceId(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new ServiceId(),reader);
            return obj;
        }

        /// <summary>
        /// Writes the nested entity_info (1) and service_id (2), then forward_type (3) and
        /// layout_type (4) as plain ints when they differ from their implicit values.
        /// </summary>
        private static void Write(ServiceInfo obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(ServiceInfo)) ThrowUnexpectedSubtype(typeof(ServiceInfo),obj.GetType());
            var entityInfo = obj.entity_info;
            if(entityInfo != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                var token = ProtoWriter.StartSubItem(entityInfo,writer);
                Write(entityInfo,writer);
                ProtoWriter.EndSubItem(token,writer);
            }
            var serviceId = obj.service_id;
            if(serviceId != null) {
                ProtoWriter.WriteFieldHeader(2,WireType.String,writer);
                var token = ProtoWriter.StartSubItem(serviceId,writer);
                Write(serviceId,writer);
                ProtoWriter.EndSubItem(token,writer);
            }
            var forwardType = obj.forward_type;
            // forward_type is an int compared with the FT_NOFORWARD member, so that member is the
            // implicit value and is never sent. Other members, and any other int, are written as a
            // varint without an enum check.
            if(forwardType != (int)ServiceInfo.ForwardType.FT_NOFORWARD) {
                ProtoWriter.WriteFieldHeader(3,WireType.Variant,writer);
                ProtoWriter.WriteInt32(forwardType,writer);
            }
            var layoutType = obj.layout_type;
            // layout_type is left out only when it is 0. It is not checked against the LayoutType
            // members.
            if(layoutType != 0) {
                ProtoWriter.WriteFieldHeader(4,WireType.Variant,writer);
                ProtoWriter.WriteInt32(layoutType,writer);
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads the two nested messages by merging, and the two int fields by overwriting with the
        /// raw varint. No enum validation happens here.
        /// </summary>
        private static ServiceInfo Read(ServiceInfo obj, ProtoReader reader) {
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ServiceInfo(),reader);
                    var token = ProtoReader.StartSubItem(reader);
                    var entityInfo = Read(obj.entity_info,reader);
                    ProtoReader.EndSubItem(token,reader);
                    if(entityInfo != null) obj.entity_info = entityInfo;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ServiceInfo(),reader);
                    var token = ProtoReader.StartSubItem(reader);
                    var serviceId = Read(obj.service_id,reader);
                    ProtoReader.EndSubItem(token,reader);
                    if(serviceId != null) obj.service_id = serviceId;
                    continue;
                }
                if(field == 3) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ServiceInfo(),reader);
                    obj.forward_type = reader.ReadInt32();
                    continue;
                }
                if(field == 4) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ServiceInfo(),reader);
                    obj.layout_type = reader.ReadInt32();
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new ServiceInfo(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new ServiceInfo(),reader);
            return obj;
        }

        /// <summary>
        /// Standalone writer for key 23. It accepts the three named forward types, including
        /// FT_NOFORWARD, and raises an exception for any other value.
        /// </summary>
        private static void Write(ServiceInfo.ForwardType value, ProtoWriter writer) {
            ProtoWriter.WriteFieldHeader(1,WireType.Variant,writer);
            switch(value) {
            default:
                ProtoWriter.ThrowEnumException(writer,value);
                break;
            case ServiceInfo.ForwardType.FT_BROADCAST:
                ProtoWriter.WriteInt32((int)ServiceInfo.ForwardType.FT_BROADCAST,writer);
                break;
            case ServiceInfo.ForwardType.FT_ALLCLIENT:
                ProtoWriter.WriteInt32((int)ServiceInfo.ForwardType.FT_ALLCLIENT,writer);
                break;
            case ServiceInfo.ForwardType.FT_NOFORWARD:
                ProtoWriter.WriteInt32((int)ServiceInfo.ForwardType.FT_NOFORWARD,writer);
                break;
            }
        }

        /// <summary>
        /// Converts a raw int32 into a ForwardType and raises an exception for codes outside the
        /// three members.
        /// </summary>
        private static ServiceInfo.ForwardType Read(ServiceInfo.ForwardType value, ProtoReader reader) {
            ServiceInfo.ForwardType result = default(ServiceInfo.ForwardType);
            int raw = reader.ReadInt32();
            switch(raw) {
            case (int)ServiceInfo.ForwardType.FT_BROADCAST:
                result = ServiceInfo.ForwardType.FT_BROADCAST;
                break;
            case (int)ServiceInfo.ForwardType.FT_ALLCLIENT:
                result = ServiceInfo.ForwardType.FT_ALLCLIENT;
                break;
            case (int)ServiceInfo.ForwardType.FT_NOFORWARD:
                result = ServiceInfo.ForwardType.FT_NOFORWARD;
                break;
            default:
                reader.ThrowEnumException(typeof(ServiceInfo.ForwardType),raw);
                break;
            }
            return result;
        }

        /// <summary>
        /// Standalone writer for key 24 that accepts only the two named layout types.
        /// </summary>
        private static void Write(ServiceInfo.LayoutType value, ProtoWriter writer) {
            ProtoWriter.WriteFieldHeader(1,WireType.Variant,writer);
            switch(value) {
            default:
                ProtoWriter.ThrowEnumException(writer,value);
                break;
            case ServiceInfo.LayoutType.LT_SINGLE:
                ProtoWriter.WriteInt32((int)ServiceInfo.LayoutType.LT_SINGLE,writer);
                break;
            case ServiceInfo.LayoutType.LT_MULTI:
                ProtoWriter.WriteInt32((int)ServiceInfo.LayoutType.LT_MULTI,writer);
                break;
            }
        }

        /// <summary>
        /// Converts a raw int32 into a LayoutType and raises an exception for codes outside the two
        /// members.
        /// </summary>
        private static ServiceInfo.LayoutType Read(ServiceInfo.LayoutType value, ProtoReader reader) {
            ServiceInfo.LayoutType result = default(ServiceInfo.LayoutType);
            int raw = reader.ReadInt32();
            switch(raw) {
            case (int)ServiceInfo.LayoutType.LT_SINGLE:
                result = ServiceInfo.LayoutType.LT_SINGLE;
                break;
            case (int)ServiceInfo.LayoutType.LT_MULTI:
                result = ServiceInfo.LayoutType.LT_MULTI;
                break;
            default:
                reader.ThrowEnumException(typeof(ServiceInfo.LayoutType),raw);
                break;
            }
            return result;
        }

        /// <summary>
        /// Writes entitymb (1) and service_id (2) as nested sub-messages, skipping either when
        /// null.
        /// </summary>
        private static void Write(ServiceMailbox obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(ServiceMailbox)) ThrowUnexpectedSubtype(typeof(ServiceMailbox),obj.GetType());
            var entitymb = obj.entitymb;
            if(entitymb != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                var token = ProtoWriter.StartSubItem(entitymb,writer);
                Write(entitymb,writer);
                ProtoWriter.EndSubItem(token,writer);
            }
            var serviceId = obj.service_id;
            if(serviceId != null) {
                ProtoWriter.WriteFieldHeader(2,WireType.String,writer);
                var token = ProtoWriter.StartSubItem(serviceId,writer);
                Write(serviceId,writer);
                ProtoWriter.EndSubItem(token,writer);
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads both nested messages inside their own length-limited scopes, merging into existing
        /// members.
        /// </summary>
        private static ServiceMailbox Read(ServiceMailbox obj, ProtoReader reader) {
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ServiceMailbox(),reader);
                    var token = ProtoReader.StartSubItem(reader);
                    var entitymb = Read(obj.entitymb,reader);
                    ProtoReader.EndSubItem(token,reader);
                    if(entitymb != null) obj.entitymb = entitymb;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ServiceMailbox(),reader);
                    var token = ProtoReader.StartSubItem(reader);
                    var serviceId = Read(obj.service_id,reader);
                    ProtoReader.EndSubItem(token,reader);
                    if(serviceId != null) obj.service_id = serviceId;
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new ServiceMailbox(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new ServiceMailbox(),reader);
            return obj;
        }

        /// <summary>
        /// Writes the nested entity_msg (1) and service_id (2) when non-null, and hash_key (3) when
        /// non-zero.
        /// </summary>
        private static void Write(ServiceMessage obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(ServiceMessage)) ThrowUnexpectedSubtype(typeof(ServiceMessage),obj.GetType());
            var entityMsg = obj.entity_msg;
            if(entityMsg != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                var token = ProtoWriter.StartSubItem(entityMsg,writer);
                Write(entityMsg,writer);
                ProtoWriter.EndSubItem(token,writer);
            }
            var serviceId = obj.service_id;
            if(serviceId != null) {
                ProtoWriter.WriteFieldHeader(2,WireType.String,writer);
                var token = ProtoWriter.StartSubItem(serviceId,writer);
                Write(serviceId,writer);
                ProtoWriter.EndSubItem(token,writer);
            }
            var hashKey = obj.hash_key;
            // A hash_key of 0 is never sent. Negative keys go out as plain varints of ten bytes.
            if(hashKey != 0) {
                ProtoWriter.WriteFieldHeader(3,WireType.Variant,writer);
                ProtoWriter.WriteInt32(hashKey,writer);
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads entity_msg and service_id by merging and hash_key by overwriting.
        /// </summary>
        private static ServiceMessage Read(ServiceMessage obj, ProtoReader reader) {
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ServiceMessage(),reader);
                    var token = ProtoReader.StartSubItem(reader);
                    var entityMsg = Read(obj.entity_msg,reader);
                    ProtoReader.EndSubItem(token,reader);
                    if(entityMsg != null) obj.entity_msg = entityMsg;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ServiceMessage(),reader);
                    var token = ProtoReader.StartSubItem(reader);
                    var serviceId = Read(obj.service_id,reader);
                    ProtoReader.EndSubItem(token,reader);
                    if(serviceId != null) obj.service_id = serviceId;
                    continue;
                }
                if(field == 3) {
                    if(obj == null) ProtoReader.NoteObject(obj = new ServiceMessage(),reader);
                    obj.hash_key = reader.ReadInt32();
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new ServiceMessage(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new ServiceMessage(),reader);
            return obj;
        }

        /// <summary>
        /// Writes random_padding_header (1), session_key (2) and random_padding_tail (4) when
        /// non-null, with seed (3) always written between them.
        /// </summary>
        private static void Write(SessionKey obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(SessionKey)) ThrowUnexpectedSubtype(typeof(SessionKey),obj.GetType());
            var paddingHeader = obj.random_padding_header;
            if(paddingHeader != null) {
                ProtoWriter.WriteFieldHeader(1,WireType.String,writer);
                ProtoWriter.WriteBytes(paddingHeader,writer);
            }
            var sessionKey = obj.session_key;
            if(sessionKey != null) {
                ProtoWriter.WriteFieldHeader(2,WireType.String,writer);
                ProtoWriter.WriteBytes(sessionKey,writer);
            }
            // seed has no default check, so a 0 seed is still encoded as field 3 with a one-byte
            // varint.
            ProtoWriter.WriteFieldHeader(3,WireType.Variant,writer);
            ProtoWriter.WriteInt64(obj.seed,writer);
            var paddingTail = obj.random_padding_tail;
            if(paddingTail != null) {
                ProtoWriter.WriteFieldHeader(4,WireType.String,writer);
                ProtoWriter.WriteBytes(paddingTail,writer);
            }
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads the four session-key fields. The byte arrays are appended to and seed is
        /// overwritten as an int64.
        /// </summary>
        private static SessionKey Read(SessionKey obj, ProtoReader reader) {
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new SessionKey(),reader);
                    var paddingHeader = ProtoReader.AppendBytes(obj.random_padding_header,reader);
                    if(paddingHeader != null) obj.random_padding_header = paddingHeader;
                    continue;
                }
                if(field == 2) {
                    if(obj == null) ProtoReader.NoteObject(obj = new SessionKey(),reader);
                    var sessionKey = ProtoReader.AppendBytes(obj.session_key,reader);
                    if(sessionKey != null) obj.session_key = sessionKey;
                    continue;
                }
                if(field == 3) {
                    if(obj == null) ProtoReader.NoteObject(obj = new SessionKey(),reader);
                    obj.seed = reader.ReadInt64();
                    continue;
                }
                if(field == 4) {
                    if(obj == null) ProtoReader.NoteObject(obj = new SessionKey(),reader);
                    var paddingTail = ProtoReader.AppendBytes(obj.random_padding_tail,reader);
                    if(paddingTail != null) obj.random_padding_tail = paddingTail;
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new SessionKey(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new SessionKey(),reader);
            return obj;
        }

        /// <summary>
        /// Always writes seed as field 1, even when it is 0, then any stored unknown fields.
        /// </summary>
        private static void Write(SessionSeed obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(SessionSeed)) ThrowUnexpectedSubtype(typeof(SessionSeed),obj.GetType());
            ProtoWriter.WriteFieldHeader(1,WireType.Variant,writer);
            ProtoWriter.WriteInt64(obj.seed,writer);
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Reads seed from field 1 as an int64; a repeated field 1 leaves the last value.
        /// </summary>
        private static SessionSeed Read(SessionSeed obj, ProtoReader reader) {
            int field;
            while((field = reader.ReadFieldHeader()) > 0) {
                if(field == 1) {
                    if(obj == null) ProtoReader.NoteObject(obj = new SessionSeed(),reader);
                    obj.seed = reader.ReadInt64();
                    continue;
                }
                if(obj == null) ProtoReader.NoteObject(obj = new SessionSeed(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new SessionSeed(),reader);
            return obj;
        }

        /// <summary>
        /// Has no known fields, so the output holds only extension data kept from an earlier read
        /// and is otherwise zero bytes long.
        /// </summary>
        private static void Write(Void obj, ProtoWriter writer) {
            if(obj.GetType() != typeof(Void)) ThrowUnexpectedSubtype(typeof(Void),obj.GetType());
            ProtoWriter.AppendExtensionData(obj,writer);
        }

        /// <summary>
        /// Every field found is unknown and is kept as extension data. An empty stream yields a
        /// new, empty instance.
        /// </summary>
        private static Void Read(Void obj, ProtoReader reader) {
            while(reader.ReadFieldHeader() > 0) {
                if(obj == null) ProtoReader.NoteObject(obj = new Void(),reader);
                reader.AppendExtensionData(obj);
            }
            if(obj == null) ProtoReader.NoteObject(obj = new Void(),reader);
            return obj;
        }

        /// <summary>
        /// Looks up the exact runtime type, so subclasses and unregistered types get -1, which
        /// tells the base TypeModel that this model cannot handle them.
        /// </summary>
        protected override int GetKeyImpl(Type type) {
            int key;
            if(knownTypes.TryGetValue(type,out key)) return key;
            return -1;
        }

        /// <summary>
        /// Dispatches on the key from GetKeyImpl. Message cases cast value to the message class,
        /// and enum cases unbox it, so value must be exactly the type registered under that key or
        /// the cast throws.
        /// </summary>
        protected override void Serialize(int key, object value, ProtoWriter dest) {
            switch(key) {
            // A key outside 0 to 29 writes nothing and raises no error.
            default:
                break;
            case 0:
                Write((ConnectServerReply)value,dest);
                break;
            case 1:
                Write((ConnectServerReply.ReplyType)value,dest);
                break;
            case 2:
                Write((ConnectServerRequest)value,dest);
                break;
            case 3:
                Write((ConnectServerRequest.RequestType)value,dest);
                break;
            case 4:
                Write((CustomMessage)value,dest);
                break;
            case 5:
                Write((EncryptString)value,dest);
                break;
            case 6:
                Write((EntityInfo)value,dest);
                break;
            case 7:
                Write((EntityMailbox)value,dest);
                break;
            case 8:
                Write((EntityMessage)value,dest);
                break;
            case 9:
                Write((FilterMessage)value,dest);
                break;
            case 10:
                Write((FilterObj)value,dest);
                break;
            case 11:
                Write((FilterRule)value,dest);
                break;
            case 12:
                Write((FilterRule.RuleType)value,dest);
                break;
            case 13:
                Write((ForwardAoiInfo)value,dest);
                break;
            case 14:
                Write((GlobalEntityMessage)value,dest);
                break;
            case 15:
                Write((Md5OrIndex)value,dest);
                break;
            case 16:
                Write((OutBandInfo)value,dest);
                break;
            case 17:
                Write((RouteData)value,dest);
                break;
            case 18:
                Write((RouteData.RouteType)value,dest);
                break;
            case 19:
                Write((ServerInfo)value,dest);
                break;
            case 20:
                Write((ServerInfo.SvrType)value,dest);
                break;
            case 21:
                Write((ServiceId)value,dest);
                break;
            case 22:
                Write((ServiceInfo)value,dest);
                break;
            case 23:
                Write((ServiceInfo.ForwardType)value,dest);
                break;
            case 24:
                Write((ServiceInfo.LayoutType)value,dest);
                break;
            case 25:
                Write((ServiceMailbox)value,dest);
                break;
            case 26:
                Write((ServiceMessage)value,dest);
                break;
            case 27:
                Write((SessionKey)value,dest);
                break;
            case 28:
                Write((SessionSeed)value,dest);
                break;
            case 29:
                Write((Void)value,dest);
                break;
            }
        }

        /// <summary>
        /// Dispatches on the key to the matching reader. For messages a null value casts to null
        /// and the reader builds a new object; for enums the ReadXxx helpers handle null because
        /// unboxing null would throw.
        /// </summary>
        protected override object Deserialize(int key, object value, ProtoReader source) {
            switch(key) {
            // Unknown keys return null instead of reading from the stream, so the reader's
            // position does not change.
            default:
                return null;
            case 0:
                return Read((ConnectServerReply)value,source);
            case 1:
                // Enum keys go through helpers that check value for null before unboxing.
                return ReadReplyType(value,source);
            case 2:
                return Read((ConnectServerRequest)value,source);
            case 3:
                return ReadRequestType(value,source);
            case 4:
                return Read((CustomMessage)value,source);
            case 5:
                return Read((EncryptString)value,source);
            case 6:
                return Read((EntityInfo)value,source);
            case 7:
                return Read((EntityMailbox)value,source);
            case 8:
                return Read((EntityMessage)value,source);
            case 9:
                return Read((FilterMessage)value,source);
            case 10:
                return Read((FilterObj)value,source);
            case 11:
                return Read((FilterRule)value,source);
            case 12:
                return ReadRuleType(value,source);
            case 13:
                return Read((ForwardAoiInfo)value,source);
            case 14:
                return Read((GlobalEntityMessage)value,source);
            case 15:
                return Read((Md5OrIndex)value,source);
            case 16:
                return Read((OutBandInfo)value,source);
            case 17:
                return Read((RouteData)value,source);
            case 18:
                return ReadRouteType(value,source);
            case 19:
                return Read((ServerInfo)value,source);
            case 20:
                return ReadSvrType(value,source);
            case 21:
                return Read((ServiceId)value,source);
            case 22:
                return Read((ServiceInfo)value,source);
            case 23:
                return ReadForwardType(value,source);
            case 24:
                return ReadLayoutType(value,source);
            case 25:
                return Read((ServiceMailbox)value,source);
            case 26:
                return Read((ServiceMessage)value,source);
            case 27:
                return Read((SessionKey)value,source);
            case 28:
                return Read((SessionSeed)value,source);
            case 29:
                return Read((Void)value,source);
            }
        }

        /// <summary>
        /// Unboxes value only when it is present and otherwise passes the enum default. Either way,
        /// the result comes from the int read from the stream.
        /// </summary>
        internal static object ReadReplyType(object value, ProtoReader reader) {
            if(value != null) return Read((ConnectServerReply.ReplyType)value,reader);
            return Read(default(ConnectServerReply.ReplyType),reader);
        }

        /// <summary>
        /// Same null handling as ReadReplyType, for request types; an unknown wire code raises an
        /// exception in the typed reader.
        /// </summary>
        internal static object ReadRequestType(object value, ProtoReader reader) {
            if(value != null) return Read((ConnectServerRequest.RequestType)value,reader);
            return Read(default(ConnectServerRequest.RequestType),reader);
        }

        /// <summary>
        /// Null-tolerant entry for RuleType. The returned object is the boxed enum read from the
        /// stream.
        /// </summary>
        internal static object ReadRuleType(object value, ProtoReader reader) {
            if(value != null) return Read((FilterRule.RuleType)value,reader);
            return Read(default(FilterRule.RuleType),reader);
        }

        /// <summary>
        /// Null-tolerant entry for RouteType, used by Deserialize for key 18.
        /// </summary>
        internal static object ReadRouteType(object value, ProtoReader reader) {
            if(value != null) return Read((RouteData.RouteType)value,reader);
            return Read(default(RouteData.RouteType),reader);
        }

        /// <summary>
        /// Null-tolerant entry for SvrType. Only the single named member can come back without an
        /// exception.
        /// </summary>
        internal static object ReadSvrType(object value, ProtoReader reader) {
            if(value != null) return Read((ServerInfo.SvrType)value,reader);
            return Read(default(ServerInfo.SvrType),reader);
        }

        /// <summary>
        /// Null-tolerant entry for ForwardType, used by Deserialize for key 23.
        /// </summary>
        internal static object ReadForwardType(object value, ProtoReader reader) {
            if(value != null) return Read((ServiceInfo.ForwardType)value,reader);
            return Read(default(ServiceInfo.ForwardType),reader);
        }

        /// <summary>
        /// Null-tolerant entry for LayoutType, used by Deserialize for key 24.
        /// </summary>
        internal static object ReadLayoutType(object value, ProtoReader reader) {
            if(value != null) return Read((ServiceInfo.LayoutType)value,reader);
            return Read(default(ServiceInfo.LayoutType),reader);
        }

        /// <summary>
        /// Registers all 30 types with consecutive keys before any lookup, since the static
        /// constructor runs before the first use of the class. Adding a type means adding its entry
        /// here and a matching case to both Serialize and Deserialize; a duplicate type would make
        /// Add throw and the class unusable.
        /// </summary>
        static ProtobufSerializer() {
            knownTypes.Add(typeof(ConnectServerReply),0);
            knownTypes.Add(typeof(ConnectServerReply.ReplyType),1);
            knownTypes.Add(typeof(ConnectServerRequest),2);
            knownTypes.Add(typeof(ConnectServerRequest.RequestType),3);
            knownTypes.Add(typeof(CustomMessage),4);
            knownTypes.Add(typeof(EncryptString),5);
            knownTypes.Add(typeof(EntityInfo),6);
            knownTypes.Add(typeof(EntityMailbox),7);
            knownTypes.Add(typeof(EntityMessage),8);
            knownTypes.Add(typeof(FilterMessage),9);
            knownTypes.Add(typeof(FilterObj),10);
            knownTypes.Add(typeof(FilterRule),11);
            knownTypes.Add(typeof(FilterRule.RuleType),12);
            knownTypes.Add(typeof(ForwardAoiInfo),13);
            knownTypes.Add(typeof(GlobalEntityMessage),14);
            knownTypes.Add(typeof(Md5OrIndex),15);
            knownTypes.Add(typeof(OutBandInfo),16);
            knownTypes.Add(typeof(RouteData),17);
            knownTypes.Add(typeof(RouteData.RouteType),18);
            knownTypes.Add(typeof(ServerInfo),19);
            knownTypes.Add(typeof(ServerInfo.SvrType),20);
            knownTypes.Add(typeof(ServiceId),21);
            knownTypes.Add(typeof(ServiceInfo),22);
            knownTypes.Add(typeof(ServiceInfo.ForwardType),23);
            knownTypes.Add(typeof(ServiceInfo.LayoutType),24);
            knownTypes.Add(typeof(ServiceMailbox),25);
            knownTypes.Add(typeof(ServiceMessage),26);
            knownTypes.Add(typeof(SessionKey),27);
            knownTypes.Add(typeof(SessionSeed),28);
            knownTypes.Add(typeof(Void),29);
        }
    }
}
