/*
 * Fetches one page of system notices from the server and shortens date-time strings to their date
 * part.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Protocols;
using Common;

namespace GameLauncher.Common;

internal static class SysNoticeClient
{
    /// <summary>
    /// Keeps the text before the first 'T', as in ISO 8601 values, or else the text before the
    /// first space. Other strings come back unchanged, and null gives "".
    /// </summary>
    public static string QuickRemoveTime(string dateStr)
    {
        if (string.IsNullOrEmpty(dateStr))
            return "";
        if (dateStr.IndexOf('T') >= 0)
            return dateStr.Split('T')[0];
        if (dateStr.IndexOf(' ') >= 0)
            return dateStr.Split(' ')[0];
        return dateStr;
    }

    public static async Task<List<NetworkProtocolData.SysNoticeItem>> FetchPageNoticesAsync(int page = 0, int pageSize = 20)
    {
        var data = new Dictionary<string, object>
        {
            ["page"] = page,
            ["pageSize"] = pageSize,
            ["title"] = "",
            ["type"] = 2
        };

        try
        {
            var result = await HttpRequest.RequestHttp<NetworkProtocolData.RespSysNoticePage>("/api/sysNotice/getAllPageNotice", data);
            // Only code "200" counts as success. Every other outcome, including an exception,
            // gives an empty list, so callers never get null.
            if (result != null && result.code == "200")
                return result.result?.items ?? new List<NetworkProtocolData.SysNoticeItem>();
            return new List<NetworkProtocolData.SysNoticeItem>();
        }
        catch (Exception ex)
        {
            SimpleLogger.log("获取公告日志失败: " + ex.Message, "INFO");
            return new List<NetworkProtocolData.SysNoticeItem>();
        }
    }
}
