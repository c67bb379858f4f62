/*
 * Fetches news items from the backend's News endpoint, either all items or those for one station,
 * using the APIKey header. Both methods return an empty list on a non-success status or any
 * exception, without logging anything.
 */
using System.Net.Http.Headers;
using Newtonsoft.Json;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Models;

namespace TorroRel.Data.APIs;

public class News_API : INews_API
{
    private static readonly string NewsAPI = $"{Const.Release_API}/News";

    public async Task<List<News>> GetAllNews()
    {
        try
        {
            var result = new List<News>();

            using var client = new HttpClient();
            client.DefaultRequestHeaders.Add("APIKey", Const.API_Key);

            var response = await client.GetAsync(new Uri($"{NewsAPI}/GetAllNews"));
            // The parsed list is returned directly, so a body of "null" would reach the caller as
            // null.
            if (response.IsSuccessStatusCode)
                return JsonConvert.DeserializeObject<List<News>>(await response.Content.ReadAsStringAsync());

            return result;
        }
        catch (Exception)
        {
            // Every exception is swallowed, so callers cannot tell a failure from having no news.
            return new List<News>();
        }
    }

    public async Task<List<News>> GetNewsForStation(int ID)
    {
        var result = new List<News>();
        // The client is created outside the try block, so only the request and parsing are
        // guarded.
        using var client = new HttpClient();
        client.DefaultRequestHeaders.Add("APIKey", Const.API_Key);

        try
        {
            var response = await client.GetAsync(new Uri($"{NewsAPI}/GetNewsForStation?ID={ID}"));
            if (response.IsSuccessStatusCode)
                return JsonConvert.DeserializeObject<List<News>>(await response.Content.ReadAsStringAsync());
            return result;
        }
        catch (Exception)
        {
            return result;
        }
    }
}
