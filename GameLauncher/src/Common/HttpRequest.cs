using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Common;

public static class HttpRequest
{
    public static string baseUrl = "";
    public static string channel = "";

    private static readonly HttpClient _client = new();

    /// <summary>
    /// Posts data plus the current channel as JSON to baseUrl + api and reads the JSON answer as T.
    /// Transport errors throw.
    /// </summary>
    public static async Task<T> RequestHttp<T>(string api, Dictionary<string, object> data)
    {
        var body = new Dictionary<string, object>(data) { ["channel"] = channel };
        using var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        using var response = await _client.PostAsync(baseUrl + api, content);
        string text = await response.Content.ReadAsStringAsync();
        return JsonConvert.DeserializeObject<T>(text)!;
    }
}
