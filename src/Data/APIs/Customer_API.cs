/*
 * Sends user feedback and requests to the backend Helper endpoints, and fetches the latest app
 * version record. Every feedback call is a POST with an empty body; all data goes into escaped
 * query parameters. Station, company and new-customer requests show a confirmation or an error
 * message through Messages, depending on the status code. App and company feedback first read the
 * locally stored cards and append all their names. Exceptions are logged through the injected
 * logger instead of reaching the caller.
 */
using System.Net.Http.Headers;
using Newtonsoft.Json;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Helper;
using TorroRel.Models;
using TorroRel.Models.ApiResponses.Helper;
using TorroRel.Services.Interfaces;

namespace TorroRel.Data.APIs;

internal class Customer_API : ICustomer_API
{
    /// <summary>
    /// Every request in this class is built on this base URL.
    /// </summary>
    private static readonly string apiPath = $"{Const.Release_API}/Helper";

    /// <summary>
    /// Used only to read the stored card list that is appended to app and company feedback.
    /// </summary>
    private IDatabase _database;
    private ICustomLogger _logger;

    public Customer_API(IDatabase _database, ICustomLogger _logger)
    {
        this._database = _database;
        this._logger = _logger;
    }

    /// <summary>
    /// As async void, this returns to the caller at the first await and cannot be awaited. The
    /// whole body is therefore inside try/catch, so errors are logged rather than escaping.
    /// </summary>
    public async void SendStationFeedback(int stationID, int stars, string message)
    {
        try
        {
            // Free text is escaped, with null sent as empty, so characters like '&' cannot break
            // the query string.
            var APIstring = $"{apiPath}/SendStationFeedback?stationID={stationID}&stars={stars}&message={Uri.EscapeDataString(message ?? "")}";

            using var client = new HttpClient();
            client.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
            HttpRequestMessage request = new()
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri(APIstring)
            };
            var response = await client.SendAsync(request);
            if (response.IsSuccessStatusCode)
            {
                await Messages.FeedbackRecieved();
            }
            else
            {
                Messages.UnknownError();
            }
        }
        catch (Exception e)
        {
            await _logger.LogError(e);
        }
    }

    public async void SendAppFeedback(string sender, string message, string companyID)
    {
        try
        {
            var APIstring = $"{apiPath}/SendAppFeedback?sender={Uri.EscapeDataString(sender ?? "")}&message={Uri.EscapeDataString(message ?? "")}&company={Uri.EscapeDataString(companyID ?? "")}";
            var cards = (await _database.GetlistOfCards()).ToList();
            if (cards.Count > 0)
            {
                // Names are joined with a trailing separator: cards "A" and "B" give "A;B;", which
                // is escaped to "A%3BB%3B". With no cards, the parameter is left out.
                var c = "";
                foreach (Card card in cards)
                    c = c + card.Name + ";";
                APIstring = APIstring + "&cards=" + Uri.EscapeDataString(c);
            }

            using var client = new HttpClient();
            client.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
            HttpRequestMessage request = new()
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri(APIstring)
            };
            // The status is not checked here, so the user sees no confirmation either way.
            var result = await client.SendAsync(request);
        }
        catch (Exception e)
        {
            await _logger.LogError(e);
        }
    }

    /// <summary>
    /// Unlike its async void siblings, this returns a Task, so callers can await it and sequence
    /// work after it.
    /// </summary>
    public async Task SendCompanyFeedback(int cardID, string subject, string message, string sender)
    {
        try
        {
            var APIstring = $"{apiPath}/SendCompanyFeedback?cardID={cardID}&sender={Uri.EscapeDataString(sender ?? "")}&message={Uri.EscapeDataString(message ?? "")}&subject={Uri.EscapeDataString(subject ?? "")}";
            var cards = (await _database.GetlistOfCards()).ToList();
            if (cards.Count > 0)
            {
                var c = "";
                foreach (Card card in cards)
                    c = c + card.Name + ";";
                APIstring = APIstring + "&cards=" + Uri.EscapeDataString(c);
            }

            using var client = new HttpClient();
            client.DefaultRequestHeaders.Add("APIKey", Const.API_Key);

            HttpRequestMessage request = new()
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri(APIstring)
            };
            var response = await client.SendAsync(request);
            if (response.IsSuccessStatusCode)
            {
                await Messages.FeedbackRecieved();
            }
            else
            {
                Messages.UnknownError();
            }
        }
        catch (Exception e)
        {
            await _logger.LogError(e);
        }
    }

    public async void SendNewCustomerRequest(string message)
    {
        try
        {
            var APIstring = $"{apiPath}/SendNewUserRequest?message={Uri.EscapeDataString(message ?? "")}";
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Add("APIKey", Const.API_Key);

            HttpRequestMessage request = new()
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri(APIstring)
            };
            var response = await client.SendAsync(request);
            if (response.IsSuccessStatusCode)
            {
                await Messages.FeedbackRecieved();
            }
            else
            {
                Messages.UnknownError();
            }
        }
        catch (Exception e)
        {
            await _logger.LogError(e);
        }
    }

    /// <summary>
    /// GetStringAsync throws on a non-success status, so that case is logged in the catch and
    /// returns null. No APIKey header is added to this request.
    /// </summary>
    public async Task<AppVersion> GetLatestAppVersion()
    {
        try
        {
            var APIstring = $"{apiPath}/GetCurrentAppVersion";

            using var client = new HttpClient();
            var response = await client.GetStringAsync(APIstring);

            // An empty or whitespace body also leads to the null return below.
            if (!string.IsNullOrWhiteSpace(response))
            {
                var result = JsonConvert.DeserializeObject<AppVersion>(response);
                return result;
            }
        }
        catch (Exception e)
        {
            await _logger.LogError(e);
        }

        return null;
    }
}
