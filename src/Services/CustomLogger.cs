/*
 * Sends diagnostics to two places: Sentry gets breadcrumbs and captured exceptions, and the
 * Aptabase analytics client gets named events whose payload is packed into a JSON string.
 * TrackEvent also leaves a breadcrumb first, so a later Sentry error shows the events that came
 * before it.
 */
using Aptabase.Maui;

using Newtonsoft.Json;
using Sentry;
using TorroRel.Services.Interfaces;

namespace TorroRel.Services;
internal class CustomLogger : ICustomLogger
{
	IAptabaseClient _analytics;
	public CustomLogger(IAptabaseClient analytics)
	{
		_analytics = analytics;
	}
	public async Task LogBreadcrumb(string msg)
	{
		SentrySdk.AddBreadcrumb(msg);
	}
	public async Task LogError(Exception exception, Dictionary<string, string> details = null)
	{

		if (details != null)
		{
			// The detail pairs are added as extras through the scope callback, so they attach only
			// to this one captured exception.
			await Task.Run(() =>
			{
				   return SentrySdk.CaptureException(exception,
						scope =>
						{
							foreach ((string key, string value) in details)
								scope.SetExtra(key, value);
						});
				});
		}
		else
		{
			await Task.Run(() =>
			{
				   return SentrySdk.CaptureException(exception);
				});
		}



	}

	public async Task LogApiError(string endpoint, HttpResponseMessage message)
	{
		var requestMessage = "no requestMessage";
		// A request without a body keeps the placeholder text instead of failing on null content.
		if (message.RequestMessage.Content != null)
		{
			requestMessage = await message.RequestMessage.Content.ReadAsStringAsync();
		}
		var responseContent = await message.Content.ReadAsStringAsync();
		var dict = new Dictionary<string, string>
		{
			{ "RequestMessage", $"{requestMessage}" },
			{ "ResponseContent", $"{responseContent}" }
		};

		// API errors go to analytics, not Sentry, with both bodies in one JSON string under the
		// "Exception" key.
		await _analytics.TrackEvent("Error", new Dictionary<string, object> { { "Exception", JsonConvert.SerializeObject(dict) } });
	}

	public async Task TrackEvent(string message, Dictionary<string, string> parameter = null)
	{
		await LogBreadcrumb(message);
		// A null parameter still sends an event; it serializes to the text "null".
		await _analytics.TrackEvent(message, new Dictionary<string, object> { { "Parameter", JsonConvert.SerializeObject(parameter) } });
	}



}
