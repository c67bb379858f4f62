/*
 * Probes Data.Const.Probe_URL with a five-second timeout and returns true only for a success
 * status. Timeouts, network errors and any other exception return false.
 */
using Microsoft.Maui.Controls.PlatformConfiguration;
using TorroRel.Services.Interfaces;

namespace TorroRel.Services;

internal class SystemService : ISystemService
{
    public async Task<bool> ServerIsAvailable()
    {
		try
		{
			using var client = new HttpClient();
			client.Timeout = TimeSpan.FromSeconds(5);
			using HttpResponseMessage result = await client.GetAsync(Data.Const.Probe_URL);
			return result.IsSuccessStatusCode;
		}
		catch 
		{
			return false;
		};
	}
}
