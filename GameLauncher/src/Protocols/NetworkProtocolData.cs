/*
 * Response shapes for the launcher's HTTP calls, read with Newtonsoft.Json. Each response derives
 * from ResHttpBase for its code and carries a typed result for a version check, a server list or a
 * notice page. Nullable properties stay null when their key is absent from the JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Protocols
{
    public class NetworkProtocolData
    {
        public class ResHttpBase
        {
            /// <summary>
            /// code is a string, not a number, so callers compare it as text.
            /// </summary>
            public string? code { get; set; }
        }

        public class RespCheckVersion : ResHttpBase
        {
            public RespCheckVersionData? result { get; set; }
        }
        public class RespCheckVersionData
        {
            public string? gameUrl { get; set; }
            public string? resUrl { get; set; }
            public string? resUrl2 { get; set; }
            public string? gameVer { get; set; }
            public int time { get; set; }
            public bool forceCheckUpdate { get; set; }
            public string? verhash { get; set; }
        }

        // 服务器列表API定义
        public class ServerItemData
        {
            /// <summary>
            /// Newtonsoft's default case-insensitive property matching binds a JSON key spelled
            /// either "id" or "Id" here.
            /// </summary>
            public long Id { get; set; }
            public string? name { get; set; }
            public string? desc { get; set; }
            public string? ip { get; set; }
            public int port { get; set; }
            public string? mapname { get; set; }
            public string? roomname { get; set; }
            public string? gamemode { get; set; }
            public int status { get; set; }
        }

        public class ServerData
        {
            public List<ServerItemData>? servers { get; set; }
        }

        public class RespGetServerList : ResHttpBase
        {
            public ServerData? result { get; set; }
        }

        public class RespSysNoticePage : ResHttpBase
        {
            public SysNoticePageResult? result { get; set; }
        }

        public class SysNoticePageResult
        {
            public List<SysNoticeItem>? items { get; set; }
        }

        public class SysNoticeItem
        {
            public string? publicTime { get; set; }
            public string? content { get; set; }

            /// <summary>
            /// NullValueHandling.Ignore applies to this property only: a null title is left out of
            /// the output when serialized, and a JSON null leaves it unset when read.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string? title { get; set; }
        }
    }
}
