/*
 * Turns free text into Places autocomplete suggestions by sending one GET and returning the
 * description of each prediction, in the order the API returns them.
 */
using Newtonsoft.Json;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Models;

namespace TorroRel.Data.APIs;

internal class Google_API : IGoogle_API
{
    public async Task<List<string>> GetAutocomplete(string query)
    {
        // The query is escaped, with null sent as empty, and results are requested in German
        // around a fixed location and radius.
        var APIString = Const.Places_API + "?input=" +
                        Uri.EscapeDataString(query ?? "") +
                        "&key=YOUR_GOOGLE_API_KEY&language=de-DE&location=51.470270%2C10.673153&radius=500000";
        var result = new List<string>();

        using var client = new HttpClient();

        using var response = await client.GetAsync(APIString);
        if (response.IsSuccessStatusCode)
        {
            var content = await response.Content.ReadAsStringAsync();

            var answer = JsonConvert.DeserializeObject<AutoCompleteAnswer>(content);

            foreach (var s in answer.predictions) result.Add(s.description);

            return result;
        }

        // A non-success status gives an empty list, not null; network exceptions are not caught
        // here.
        return result;
    }
}
