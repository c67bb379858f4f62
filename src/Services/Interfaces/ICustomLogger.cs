/*
 * Asynchronous logging of breadcrumbs, API errors with their HTTP response, named events, and
 * exceptions; the dictionary arguments are optional and default to null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorroRel.Services.Interfaces
{
    public interface ICustomLogger
    {
        Task LogBreadcrumb(string msg);
        Task LogApiError(string endpoint, HttpResponseMessage message);
        Task TrackEvent(string message, Dictionary<string, string> parameter = null);
        Task LogError(Exception exception, Dictionary<string, string> details = null);
    }
}
