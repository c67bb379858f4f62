using System;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text.Json;
using TorroRel.Models;
using TorroRel.Services.Interfaces;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Models.Transactions;
using System.Linq;
using System.ComponentModel.DataAnnotations;


#if ANDROID
using _Microsoft.Android.Resource.Designer;
#endif

namespace TorroRel.Data.APIs
{
    public class LANTALORPay_API : ITNDPay_API
    {
        private readonly ICustomLogger _logger;

        private static readonly string APIstring = Const.Release_API_Pay;
        public LANTALORPay_API(ICustomLogger logger)
        {
            _logger = logger;
        }

        public static Action<string> onGetStationException;

        public async Task<List<LANTALORStation>> GetStationsNearby(Microsoft.Maui.Devices.Sensors.Location userPosition, int radius, ulong cardNumber)
        {
            // Convert the request data to JSON
            int structureFilter = UserSettings.IsEmobility ? 2 : 1;

            string json = JsonConvert.SerializeObject(new StationsNearbyRequest
            {
                cardNumber = cardNumber,
                latitude = userPosition.Latitude,
                longitude = userPosition.Longitude,
                radius = radius,
                structureFilter = structureFilter
            });

            // Create an HttpClient instance
            using HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("ApiKey",
                Const.API_Key);
            client.Timeout = TimeSpan.FromSeconds(7);

            StringContent requestContent = new StringContent(json, Encoding.UTF8, "application/json");

            try
            {
                HttpResponseMessage response = await client.PostAsync($"{APIstring}/StationsNearby", requestContent);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    List<LANTALORStation> stations = JsonConvert.DeserializeObject<List<LANTALORStation>>(await response.Content.ReadAsStringAsync());
                    stations = stations.OrderBy(x => x.distance).ToList();
                    return stations;
                }
                else
                {
                    HandleError(response.StatusCode);
                    return new List<LANTALORStation>();
                }
            }
            catch (HttpRequestException hre) when (hre.StatusCode.HasValue)
            {
                Console.WriteLine("Error code: {0}", (int)hre.StatusCode.Value);
                switch ((int)hre.StatusCode.Value)
                {
                    case 450:
                        onGetStationException.Invoke("450");
                        break;
                    case 451:
                        onGetStationException.Invoke("451");
                        break;
                    default:
                        await _logger.LogError(hre);
                        onGetStationException.Invoke("400");
                        break;
                }
                return null;
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
                // Handle any errors that occurred during the POST request
                return new List<LANTALORStation>();
            }
            finally
            {
                client?.Dispose();
            }
        }

        public async Task<LANTALORStation?> GetStationDetails(ulong cardNumber, int stationID)
        {
            // Convert the request data to JSON

            int structureFilter = 1;
            if (UserSettings.IsEmobility)
            {
                structureFilter = 2;
            }
            string json = JsonConvert.SerializeObject(new StationDetailsRequest(cardNumber, stationID, structureFilter));

            // Create an HttpClient instance

            using HttpClient client = new HttpClient();
            client.Timeout = TimeSpan.FromSeconds(10);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("ApiKey",
                Const.API_Key);

            var request = new HttpRequestMessage(HttpMethod.Post, $"{APIstring}/GetStationDetails");
            request.Content = new StringContent(json, Encoding.UTF8, "application/json");

            try
            {
                HttpResponseMessage response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    LANTALORStation station = JsonConvert.DeserializeObject<LANTALORStation>(await response.Content.ReadAsStringAsync());
                    return station;
                }
                HandleError(response.StatusCode);
                return null;
            }

            catch (Exception ex)
            {
                await _logger.LogError(ex);
                // Handle any errors that occurred during the POST request
                return null;
            }
            finally
            {
                client?.Dispose();
            }
        }

        private static void HandleError(HttpStatusCode statusCode)
        {
            Console.WriteLine("Error code: {0}", (int)statusCode);
            switch ((int)statusCode)
            {
                case 450:
                    onGetStationException.Invoke("450");
                    break;
                case 451:
                    onGetStationException.Invoke("451");
                    break;
                default:
                    onGetStationException.Invoke("400");
                    break;
            }
        }

        public async Task<string> StartTNDpayFuel(TransactionRequest transactionRequest)
        {
            // Convert the request data to JSON
            if (string.IsNullOrWhiteSpace(transactionRequest.mileage))
            {
                // Set the default value if it's null, empty, or contains only whitespace
                transactionRequest.mileage = "0";
            }

            string json = JsonConvert.SerializeObject(transactionRequest);
            // Create an HttpClient instance
            using HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(APIstring);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("ApiKey",
                Const.API_Key);
            client.Timeout = TimeSpan.FromSeconds(5);

            var request = new HttpRequestMessage(HttpMethod.Post, $"StartTransaction");
            request.Content = new StringContent(json, Encoding.UTF8, "application/json");

            try
            {
                HttpResponseMessage response = await client.SendAsync(request);
                var responseContent = await response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    string content = JsonConvert.DeserializeObject<string>(responseContent);
                    return content; // Success case
                }
                else
                {
                    return responseContent.Trim('"');
                }
            }
            catch (HttpRequestException hre)
            {
                return hre.StatusCode.HasValue
                    ? "Fehler: " + hre.StatusCode.Value
                    : "Fehler: " + hre.Message;
            }
            finally
            {
                client?.Dispose();
            }
        }

        public async Task<(bool, string)> StartTNDpayPower(int cardId, string evseId)
        {
            var apiUrl = $"{APIstring}/OCHPdirect/StartChargingProcess?cardid={cardId}&evseId={evseId}";

            using HttpClient client = new HttpClient();

            client.DefaultRequestHeaders.Add("ApiKey",
                Const.API_Key);

            var response = await client.PostAsync(apiUrl, null);
            var resultJson = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return await Task.FromResult((true, resultJson.Trim('"')));
            }
            return await Task.FromResult((false, resultJson));
        }

        public async Task<TransactionState> GetStatusForTransaction(string transactionID)
        {
            if (UserSettings.IsEmobility)
            {
                using HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("ApiKey",
                    Const.API_Key);
                var apiurl = $"{APIstring}/OCHPdirect/GetChargingState?transactionId={transactionID}";
                var response = await client.GetAsync(apiurl);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return JsonConvert.DeserializeObject<TransactionState>(await response.Content.ReadAsStringAsync());
                }
                return null;
            }
            else
            {
                string json = JsonConvert.SerializeObject(new TransactionStateRequest
                {
                    transactionID = transactionID,
                });
                using HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("ApiKey",
                    Const.API_Key);
                StringContent requestContent = new StringContent(json, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync($"{APIstring}/GetTransactionStatus", requestContent);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<TransactionState>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    return null;
                }
            }
        }

        public async Task<bool> CancelTransaction(string TransactionID, string cardNumber)
        {
            if (UserSettings.IsEmobility)
            {
                var apiUrl = $"{APIstring}/OCHPdirect/StopChargingProcess?transactionId={TransactionID}";
                using HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("ApiKey",
                    Const.API_Key);
                var response = await client.GetAsync(apiUrl);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return true;
                }
                return false;
            }
            else
            {
                string json = JsonConvert.SerializeObject(new AbortCommand
                {
                    transactionID = TransactionID,
                    cardNumber = cardNumber
                });

                using HttpClient client = new HttpClient();

                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("ApiKey",
                    Const.API_Key);
                StringContent requestContent = new StringContent(json, Encoding.UTF8, "application/json");

                try
                {
                    HttpResponseMessage response = await client.PostAsync($"{APIstring}/CancelTransaction", requestContent);
                    if (response.IsSuccessStatusCode)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        
        public async Task<bool> RequestDeliveryNote(int transactionID)
        {
            using HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("APIKey", Const.API_Key);

            var requestUri = new Uri($"{APIstring}/Data/RequestDeliveryNote?transactionID={transactionID}");
            var response = await client.GetAsync(requestUri);
            
            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }

        public async Task<CardSecurityStatus> GetCardSecurityStatusAsync(int ID)
        {
            using HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("APIKey", Const.API_Key);

            var requestUri = new Uri($"{APIstring}/Security/GetCardSecurityStatus?cardID={ID}");
            try
            {
                var response = await client.GetAsync(requestUri);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<CardSecurityStatus>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
            }
            return null;
        }

        public async Task<bool> AssignIMEIToCard(AssignNewIMEIRequest newRequest)
        {
            // Convert the request data to JSON
            string json = JsonConvert.SerializeObject(newRequest);

            // Create an HttpClient instance
            using HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("ApiKey",
                Const.API_Key);
            StringContent requestContent = new StringContent(json, Encoding.UTF8, "application/json");

            try
            {
                // Send the POST request to the API
                HttpResponseMessage response = await client.PostAsync($"{APIstring}/Security/AssignNewIMEI", requestContent);
                var ret = response.IsSuccessStatusCode && JsonConvert.DeserializeObject<bool>(await response.Content.ReadAsStringAsync());
                return ret;
            }
            catch (HttpRequestException)
            {
                return false;
            }
            finally
            {
                client?.Dispose();
            }
        }
    }
}
