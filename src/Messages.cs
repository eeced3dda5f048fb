/*
 * Declares the message classes and enums that ProtobufSerializer maps to protobuf fields; Program
 * and the tests build these objects, encode them and read them back. A field's position sets its
 * wire number, so ConnectServerRequest puts routes at 1, type at 2 and deviceid at 3, and
 * inserting or reordering fields changes the bytes peers see. Every class derives from
 * protobuf-net's Extensible, which holds fields the class does not declare so that a decode
 * followed by an encode keeps them.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace mobile.server {
    // The network messages that ProtobufSerializer writes and reads. Fields are declared in wire
    // order. A field absent from the wire keeps its starting value, so each one starts at the
    // value the writer skips.

    public class ConnectServerReply : Extensible {
        /// <summary>
        /// Members take their numbers from position, REPLY_Okay being 0 and
        /// REPLY_NeedChangeGateServer 5; the serializer refuses numbers that no member holds, so a
        /// 6 read from the wire throws.
        /// </summary>
        public enum ReplyType {
            REPLY_Okay,
            REPLY_Error,
            REPLY_Map,
            REPLY_EntityDirty,
            REPLY_NoEntity,
            REPLY_NeedChangeGateServer
        }

        public byte[] routes;
        public ReplyType type;
        public byte[] entityid;
        public byte[] extramsg;
    }

    public class ConnectServerRequest : Extensible {
        public enum RequestType {
            REQUEST_Connect,
            REQUEST_Login,
            REQUEST_Reconnect
        }

        public byte[] routes;
        public RequestType type;
        public byte[] deviceid;
        public byte[] entityid;
        public byte[] authmsg;
    }

    public class CustomMessage : Extensible {
        public RouteData route;
        public byte[] msg;
    }

    public class EncryptString : Extensible {
        public byte[] encryptstr;
    }

    public class EntityInfo : Extensible {
        public byte[] routes;
        public Md5OrIndex type;
        public byte[] id;
        public byte[] info;
    }

    public class EntityMailbox : Extensible {
        public byte[] entityid;
        public ServerInfo serverinfo;
    }

    public class EntityMessage : Extensible {
        public byte[] routes;
        public byte[] id;
        public Md5OrIndex method;
        public byte[] parameters;
        /// <summary>
        /// Starts true because an unchanged true is skipped on the wire, while false goes out as
        /// field 5 with the value 0.
        /// </summary>
        public bool reliable = true;
        /// <summary>
        /// Written as a plain varint, so 3 goes out as 0x30 0x03.
        /// </summary>
        public int localid = -1;
    }

    public class FilterMessage : Extensible {
        public byte[] rule;
        public Md5OrIndex method;
        public byte[] parameters;
    }

    public class FilterObj : Extensible {
        public byte[] strexp;
        public int index = -1;
    }

    public class FilterRule : Extensible {
        public enum RuleType {
            RULE_AllowAll,
            RULE_AllowExlude,
            RULE_AllowWhite
        }

        public RuleType type;
        public FilterObj filter;
        /// <summary>
        /// Starts as an empty list that decoding appends to; each byte array on the wire becomes
        /// one entry, even when other fields come between them.
        /// </summary>
        public List<byte[]> idlist = new List<byte[]>();
    }

    public class ForwardAoiInfo : Extensible {
        public byte[] routes;
        public byte[] id;
        public byte[] info;
    }

    public class GlobalEntityMessage : Extensible {
        public byte[] target;
        public Md5OrIndex method;
        public byte[] parameters;
        public bool reliable = true;
    }

    public class Md5OrIndex : Extensible {
        public byte[] md5;
        /// <summary>
        /// Unlike localid, index is zigzag-encoded, so -2 becomes 3 and fits in one byte.
        /// </summary>
        public int index = -1;
    }

    public class OutBandInfo : Extensible {
        public byte[] routes;
        public byte[] message;
    }

    public class RouteData : Extensible {
        public enum RouteType {
            RT_STR_USER,
            RT_STR_CONNECTION,
            RT_STR_ALIAS,
            RT_STR_SERVICE,
            RT_INT_USER,
            RT_INT_CONNECTION,
            RT_INT_ALIAS,
            RT_INT_SERVICE
        }

        public RouteType type;
        public byte[] strid;
        public int intid = -1;
    }

    public class ServerInfo : Extensible {
        public enum SvrType {
            SVR_SERVICE
        }

        public byte[] ip;
        public int port;
        public int sid;
        public bool banclient;
        public int svrtype;
        public byte[] servername;
    }

    public class ServiceId : Extensible {
        public byte[] service_type;
        public int service_subid;
        public byte[] id;
    }

    public class ServiceInfo : Extensible {
        public enum ForwardType {
            FT_BROADCAST,
            FT_ALLCLIENT,
            FT_NOFORWARD
        }

        public enum LayoutType {
            LT_SINGLE,
            LT_MULTI
        }

        public EntityInfo entity_info;
        public ServiceId service_id;
        /// <summary>
        /// Stored as an int rather than as ForwardType and started at FT_NOFORWARD, which is 2; a
        /// ServiceInfo left at that value encodes to nothing.
        /// </summary>
        public int forward_type = (int)ForwardType.FT_NOFORWARD;
        public int layout_type;
    }

    public class ServiceMailbox : Extensible {
        public EntityMailbox entitymb;
        public ServiceId service_id;
    }

    public class ServiceMessage : Extensible {
        public EntityMessage entity_msg;
        public ServiceId service_id;
        public int hash_key;
    }

    public class SessionKey : Extensible {
        public byte[] random_padding_header;
        public byte[] session_key;
        public long seed;
        public byte[] random_padding_tail;
    }

    public class SessionSeed : Extensible {
        public long seed;
    }

    /// <summary>
    /// With no fields of its own, a Void puts every field it reads into its Extensible store and
    /// writes them back byte for byte.
    /// </summary>
    public class Void : Extensible {
    }
}
