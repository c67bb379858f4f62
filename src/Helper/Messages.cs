/*
 * Shows short toast messages in German for user-facing errors and confirmations, such as no
 * internet, no GPS, a wrong PIN, a blocked card or received feedback. Three methods show text
 * passed in by the caller instead. Each one builds the toast with Toast.Make at short duration and
 * font size 14, then shows it on the main thread, so callers may run on any thread. All except
 * UnknownError return a task that completes once the show call on the main thread has finished.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;

namespace TorroRel.Helper
{
    public static class Messages
    {
        public static async Task NoConnectionToInternet()
        {
            string text = "Keine Verbindung zum Internet vorhanden!";
            // The toast is created on the calling thread; only Show is moved to the main thread.
            IToast toast = Toast.Make(text, CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
            // The outer call is already on the main thread, so the inner InvokeOnMainThreadAsync
            // runs the show there directly.
            await MainThread.InvokeOnMainThreadAsync(async () => await MainThread.InvokeOnMainThreadAsync(async () => await toast.Show()));
        }

        /// <summary>
        /// Says that no matching location was found.
        /// </summary>
        public static async Task NoPlaceFound()
        {
            string text = "Keinen entsprechenden Standort gefunden.";
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(text, duration, fontSize);
            await MainThread.InvokeOnMainThreadAsync(async () => await toast.Show());
        }

        public static async Task NoGPS()
        {
            string text = "GPS nicht aktiv!";
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(text, duration, fontSize);
            await MainThread.InvokeOnMainThreadAsync(async () => await toast.Show());
        }

        /// <summary>
        /// Says that the start place of a route could not be found.
        /// </summary>
        public static async Task StartNotFound()
        {
            string text = "Start-Ort wurde nicht gefunden";
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(text, duration, fontSize);
            await MainThread.InvokeOnMainThreadAsync(async () => await toast.Show());
        }
        /// <summary>
        /// Says that the destination place could not be found.
        /// </summary>
        public static async Task DestinationNotFound()
        {
            string text = "Ziel-Ort wurde nicht gefunden";
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(text, duration, fontSize);
            await MainThread.InvokeOnMainThreadAsync(async () => await toast.Show());
        }

        /// <summary>
        /// Unlike the others this method is void and queues the show with BeginInvokeOnMainThread.
        /// It returns at once, so callers that cannot await may use it, but they get no signal when
        /// the toast appears or if Show throws.
        /// </summary>
        public static void UnknownError()
        {
            string text = "Ups, da hat was nicht funktioniert...";
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(text, duration, fontSize);
            MainThread.BeginInvokeOnMainThread(() => toast.Show());
        }

        /// <summary>
        /// Says that no stations were found and suggests adjusting the filters.
        /// </summary>
        public static async Task NoStationsFound()
        {
            string text = "Keine Tankstellen gefunden, passe gegebenenfalls Deine Filter an.";
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(text, duration, fontSize);
            // Show's task is passed as the Func<Task> directly, which behaves the same as the
            // awaited lambdas in the other methods.
            await MainThread.InvokeOnMainThreadAsync(() => toast.Show());
        }
        
        /// <summary>
        /// Asks the user to enter a valid contact for feedback.
        /// </summary>
        public static async Task NoFeedbackSender()
        {
            string text = "Bitte gib eine korrekte Kontaktmöglichkeit ein.";
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(text, duration, fontSize);
            await MainThread.InvokeOnMainThreadAsync(async () => await toast.Show());
        }

        /// <summary>
        /// Asks the user to enter a feedback message as well.
        /// </summary>
        public static async Task NoFeedbackMessage()
        {
            string text = "Bitte gib auch eine Nachricht ein.";
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(text, duration, fontSize);
            await MainThread.InvokeOnMainThreadAsync(async () => await toast.Show());
        }

        /// <summary>
        /// The text says the PIN or the ID number is wrong without telling which of the two failed.
        /// </summary>
        public static async Task WrongPin()
        {
            string text = "PIN oder Ausweisnummer falsch!";
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(text, duration, fontSize);
            await MainThread.InvokeOnMainThreadAsync(async () => await toast.Show());
        }

        /// <summary>
        /// Tells the user the card cannot be set up for now and to contact the card issuer.
        /// </summary>
        public static async Task CompanyNotSupported()
        {
            string text = "Dein Ausweis kann derzeit nicht angelegt werden. Bitte wende Dich an Deinen Kartenausgeber.";
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(text, duration, fontSize);
            await MainThread.InvokeOnMainThreadAsync(async () => await toast.Show());
        }

        /// <summary>
        /// Shows the caller's text unchanged, so the caller decides its wording and language.
        /// </summary>
        public static async Task CustomError(string message)
        {
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(message, duration, fontSize);
            await MainThread.InvokeOnMainThreadAsync(async () => await toast.Show());
        }

        public static async Task FeedbackRecieved()
        {
            string text = "Vielen Dank für Dein Feeback!";
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(text, duration, fontSize);
            await MainThread.InvokeOnMainThreadAsync(async () => await toast.Show());
        }

        /// <summary>
        /// Confirms that the default card was removed again.
        /// </summary>
        public static async Task DefaultCardReset()
        {
            string text = "Standardausweis wurde wieder entfernt.";
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(text, duration, fontSize);
            await MainThread.InvokeOnMainThreadAsync(async () => await toast.Show());
        }

        public static async Task NoFavoritesCreated()
        {
            string text = "Noch keine Favoriten angelegt";
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(text, duration, fontSize);
            await MainThread.InvokeOnMainThreadAsync(async () => await toast.Show());
        }

        /// <summary>
        /// Tells the user that the card has been blocked.
        /// </summary>
        public static async Task CardIsBlocked()
        {
            string text = "Karte wurde gesperrt!";
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(text, duration, fontSize);
            await MainThread.InvokeOnMainThreadAsync(async () => await toast.Show());
        }

        /// <summary>
        /// Confirms that the request was passed on to the card issuer.
        /// </summary>
        public static async Task CashRequestRecieved()
        {
            string text = "Deine Anfrage wurde an Deinen Kartenherausgeber weiter geleitet.";
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(text, duration, fontSize);
            await MainThread.InvokeOnMainThreadAsync(async () => await toast.Show());
        }

        /// <summary>
        /// Shows the caller's message the same way CustomError does.
        /// </summary>
        public static async Task TransactionFailed(string msg)
        {
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(msg, duration, fontSize);
            await MainThread.InvokeOnMainThreadAsync(async () => await toast.Show());
        }

        /// <summary>
        /// Shows the caller's message the same way CustomError does.
        /// </summary>
        public static async Task Waypoint(string message)
        {
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(message, duration, fontSize);
            await MainThread.InvokeOnMainThreadAsync(async () => await toast.Show());
        }
    }
}
