/*
 * Wraps the backend's Card and Transactions endpoints, returning parsed results or a fallback
 * value to callers. Each method creates its own HttpClient, adds the APIKey header from Const and
 * sends a GET request. Most methods parse the body as JSON with Newtonsoft;
 * UpdateDeliveryNotDispatchSettings parses it with Enum.Parse instead. On a non-success status the
 * response goes to the injected logger, and the method returns null, 0 or Failure. Only
 * GetTransactionsByCardID and GetCardByID catch exceptions; in the other methods, network and
 * parsing errors reach the caller.
 */
using System.Net.Http.Headers;
using Newtonsoft.Json;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Models;
using TorroRel.Services.Interfaces;

namespace TorroRel.Data.APIs;

internal class Card_API : ICard_API
{
    /// <summary>
    /// Receives every non-success response, plus the exceptions caught in the two methods that
    /// catch them.
    /// </summary>
    private readonly ICustomLogger _logger;

    public Card_API(ICustomLogger logger) => _logger = logger;

    /// <summary>
    /// Static field initializers run in textual order, so BaseUrl must stay above the two URLs
    /// derived from it, or they would be built from null, for example as "/Card".
    /// </summary>
    private static readonly string BaseUrl = Const.Release_API;
    private static readonly string card_API = $"{BaseUrl}/Card";
    private static readonly string transaction_API = $"{BaseUrl}/Transactions";

    public async Task<List<string>> GetVerificationForCardByID(string CardNumber, string CardPin)
    {
        using var client = new HttpClient();

        // A null card number or PIN is sent as an empty parameter, and escaping keeps characters
        // such as '&' or '+' from splitting the query.
        var APIstring = $"{card_API}/VerifyCard?CardNumber={Uri.EscapeDataString(CardNumber ?? "")}&CardPin={Uri.EscapeDataString(CardPin ?? "")}";
        client.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
        // There is no try block here, so a failed connection throws to the caller instead of being
        // logged.
        var response = await client.GetAsync(new Uri(APIstring));
        if (response.IsSuccessStatusCode)
        {
            var content = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<List<string>>(content);
            return result;
        }
        else
            await _logger.LogApiError("CardAPI_GetVerificationForCardByID", response);

        // Null means the request failed and was logged, which callers can tell apart from an empty
        // list.
        return null;
    }

    public async Task<List<Transaction>> GetTransactionsByCardID(int ID, int Days)
    {
        try
        {
            var result = new List<Transaction>();
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Add("APIKey", Const.API_Key);

            var response = await client.GetAsync(new Uri($"{transaction_API}/GetAllTransactionsForCardIDV2?ID={ID}&Days={Days}"));
            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<List<Transaction>>(await response.Content.ReadAsStringAsync());
                foreach (Transaction transaction in result)
                {
                    // Trim strips only leading and trailing digits and hyphens, so "12-Main
                    // Street-3" becomes "Main Street" and inner digits stay. A null StationName
                    // throws here; the catch below handles it and the whole call returns null.
                    transaction.StationName = transaction.StationName.Trim('0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '-');
                }
                return result;
            }
            await _logger.LogApiError("CardAPI_GetTransactionsByCardID", response);
        }
        catch (Exception e)
        {
            // Any exception, from the network, parsing or the trim loop, is logged and falls
            // through to return null.
            await _logger.LogError(e);
        }

        return null;
    }

    public async Task<Transaction> GetTransactionById(int transactionID)
    {
        using var client = new HttpClient();
        client.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
        var APIString = $"{transaction_API}/GetByID?id={transactionID}";

        var response = await client.GetAsync(new Uri(APIString));
        if (response.IsSuccessStatusCode)
        {
            var result = JsonConvert.DeserializeObject<Transaction>(await response.Content.ReadAsStringAsync());
            return result;
        }
        else
            await _logger.LogApiError("CardAPI_GetTransactionById", response);

        return null;
    }

    public async Task<double> GetCurrentCreditForCardID(int cardID)
    {
        using var client = new HttpClient();
        client.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
        var APIString = $"{card_API}/GetCredit?cardID={cardID}";

        var response = await client.GetAsync(new Uri(APIString));
        if (response.IsSuccessStatusCode)
        {
            // A failed request also returns 0, so callers cannot tell it from a real zero credit.
            var result = JsonConvert.DeserializeObject<double>(await response.Content.ReadAsStringAsync());
            return result;
        }
        else
            await _logger.LogApiError("CardAPI_GetCurrentCreditForCardID", response);

        return 0;
    }

    public async Task<Card> GetCardByID(int CardID)
    {
        using var client = new HttpClient();
        client.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
        try
        {
            var APIstring = $"{card_API}/GetByID?id={CardID}";
            var response = await client.GetAsync(new Uri(APIstring));
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                var result = JsonConvert.DeserializeObject<Card>(content);
                // A card that parses with ID 0 counts as not found and returns null, the same as a
                // failure. A body of "null" leaves result null, and the exception this raises is
                // caught below.
                if (result.ID == 0)
                    return null;
                return result;
            }
            else
                await _logger.LogApiError("CardAPI_GetCardByID", response);
        }
        catch (Exception e)
        {
            await _logger.LogError(e);
        }

        return null;
    }

    public async Task<int> DisableCard(int CardID)
    {
        using var client = new HttpClient();
        client.DefaultRequestHeaders.Add("APIKey", Const.API_Key);

        // The card is disabled through a GET request, and the integer in the response body is
        // passed back to the caller unchanged.
        var response = await client.GetAsync(new Uri($"{card_API}/DisableCard?CardID={CardID}"));
        if (response.IsSuccessStatusCode)
        {
            var result = JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync());
            return result;
        }
        else
            await _logger.LogApiError("CardAPI_DisableCard", response);

        return 0;
    }

    public async Task<EMailVerificationStatus> UpdateDeliveryNotDispatchSettings(Card card)
    {
        using var client = new HttpClient();
        client.DefaultRequestHeaders.Add("APIKey", Const.API_Key);

        // The email address is escaped, with null sent as empty, and the bool is written as "True"
        // or "False" by interpolation.
        var response = await client.GetAsync(new Uri($"{card_API}/UpdateDeliveryNoteDispatchSettings?cardID={card.ID}&adress={Uri.EscapeDataString(card.EMailAdress ?? "")}&isAutomated={card.AutomatedDeliveryNoteDispatch}"));
        if (response.IsSuccessStatusCode)
        {
            var result = await response.Content.ReadAsStringAsync();
            // Enum.Parse reads the raw body as a member name or number, not as JSON; an unknown
            // value throws, and nothing in this method catches it.
            var resenum = (EMailVerificationStatus)Enum.Parse(typeof(EMailVerificationStatus), result);
            return resenum;
        }
        else
            await _logger.LogApiError("CardAPI_UpdateDeliveryNotDispatchSettings", response);

        return EMailVerificationStatus.Failure;
    }
}
