/*
 * Backs a popup that adds a card once the server confirms its number and PIN, and locks further
 * tries after three wrong PINs. The constructor restores the lock from UserSettings. Verification
 * checks the input, sends the encrypted, URL-encoded card code and PIN to the card API, and then
 * either stores and selects the card and closes the popup, or counts a failure. WrongPINCounter
 * and AddCardLockedSince in UserSettings are shared by both paths and outlive each instance.
 */
using System.Web;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using TorroRel.Models;
using System.Net.Http;
using TorroRel.Services.Interfaces;
using TorroRel.Data;
using Microsoft.Maui.Networking;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Services;
using TorroRel.Data.APIs;
using TorroRel.Helper;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using AsyncAwaitBestPractices;

namespace TorroRel.ViewModels.CardData;

public partial class AddCard_VM : ObservableObject
{
    readonly ICustomLogger _logger;
    readonly IDatabase _database;
    readonly ICard_API _card_API;
    readonly IPopupController _popups;
    /// <summary>
    /// Static hook raised after a card is added and selected. It is null-checked, so having no
    /// subscriber is allowed.
    /// </summary>
    public static Action CardVerified;

    [ObservableProperty]
    string numberblock2;
    [ObservableProperty]
    string numberblock3;
    [ObservableProperty]
    string pIN;
    [ObservableProperty]
    bool isLocked;
    [ObservableProperty]
    string lockTime;
    [ObservableProperty]
    bool showPINisWrongHint;
    /// <summary>
    /// Lock length in minutes, counted from the most recent wrong PIN.
    /// </summary>
    private int addCardRestrictionTime = 10;

    public AddCard_VM(ICustomLogger logger, IRepositoryFactory repositoryFactory, IPopupController popups)
    {
        _logger = logger;
        _database = repositoryFactory.Database;
        _card_API = repositoryFactory.Card_Api;
        _popups = popups;

        // Clears the counter once the window has passed. For example, if the popup was locked at
        // 12:00, reopening it after 12:10 starts unlocked.
        if (UserSettings.AddCardLockedSince.AddMinutes(addCardRestrictionTime) < DateTime.Now)
        {
            UserSettings.WrongPINCounter = 0;
        }

        if (UserSettings.WrongPINCounter >= 3)
        {
            IsLocked = true;
            TimeSpan t = TimeSpan.FromMinutes(addCardRestrictionTime);
            // The remaining time is the lock length minus the time since the last wrong PIN. With
            // 3 min 20 s elapsed, the text shows 6:40.
            t = t.Subtract(DateTime.Now - UserSettings.AddCardLockedSince);
            LockTime = $"Bitte versuche es in {(int)t.TotalMinutes}:{t.Seconds:00} Minuten erneut";
        }
    }

    [RelayCommand]
    private async Task Cancel()
    {
        await _logger.TrackEvent("BUTTONCLICK_AddCard_Cancel");
        await _popups.PopLastPopup();
    }

    [RelayCommand]
    private async Task Verification()
    {
        await _logger.TrackEvent("BUTTONCLICK_AddCard_Ok");

        // Rejects a blank PIN, a PIN shorter than four characters, or "0000" before any network
        // call.
        if (string.IsNullOrWhiteSpace(PIN) || PIN == "0000" || PIN.Length < 4)
        {
            await Messages.WrongPin();
            return;
        }

        if (Connectivity.NetworkAccess == NetworkAccess.None)
        {
            await Messages.NoConnectionToInternet();
            return;
        }
        if (string.IsNullOrWhiteSpace(Numberblock2) || string.IsNullOrWhiteSpace(Numberblock3) || string.IsNullOrWhiteSpace(PIN))
            return;

        // Joins a fixed prefix, block 2 and block 3 with colons. Leading zeros are stripped from
        // block 3, so "0042" is sent as "42".
        string encryptedCode = HttpUtility.UrlEncode(Crypto.Encrypt("927600:" + Numberblock2 + ":" + (Numberblock3.TrimStart('0'))));
        string encryptedpin = HttpUtility.UrlEncode(Crypto.Encrypt(PIN));
        List<string> QueryResult = new List<string>();
        try
        {
            QueryResult = await this._card_API.GetVerificationForCardByID(encryptedCode, encryptedpin);
        }
        catch (System.Exception)
        {
            await Messages.NoConnectionToInternet();
            return;
        }

        try
        {
            // The first element is the status and the second is the card ID. A missing element or
            // a bad number falls through to the catch below.
            if (QueryResult[0] == "Pin correct")
            {
                UserSettings.WrongPINCounter = 0;
                // insert into database
                Card card = await _card_API.GetCardByID(int.Parse(QueryResult[1]));
                List<Card> storedCards = await _database.GetlistOfCards();
                // ID 0 means no matching card was returned.
                if (card.ID == 0)
                {
                    Messages.UnknownError();
                    return;
                }
                // An already stored card is not inserted again, but it is still selected.
                if (!storedCards.Exists(x => x.ID == card.ID))
                    await _database.InsertOrUpdateCard(card);
                UserSettings.LastSelectedCard = card.ID;
                CardVerified?.Invoke();
                await this._logger.TrackEvent("CardAdded");
                Numberblock2 = string.Empty;
                Numberblock3 = string.Empty;
                PIN = string.Empty;
                await this._popups.PopLastPopup();
            }
            else
            {
                // Each wrong PIN restarts the window, so the lock runs from the third miss.
                UserSettings.AddCardLockedSince = DateTime.Now;
                UserSettings.WrongPINCounter += 1;

                // Not awaited, so the lock check runs while the hint is showing.
                FlashPINisWrongHint()
                    .SafeFireAndForget();

                if (UserSettings.WrongPINCounter >= 3)
                {
                    IsLocked = true;
                    TimeSpan t = TimeSpan.FromMinutes(addCardRestrictionTime);
                    t = t.Subtract(DateTime.Now - UserSettings.AddCardLockedSince);
                    LockTime = $"Bitte versuche es in {(int)t.TotalMinutes}:{t.Seconds:00} Minuten erneut";
                }
            }
        }
        catch (Exception ex)
        {
            await this._logger.LogError(ex);
            Messages.UnknownError();
        }
    }

    /// <summary>
    /// Shows the wrong-PIN hint for two seconds.
    /// </summary>
    private async Task FlashPINisWrongHint()
    {
        ShowPINisWrongHint = true;
        await Task.Delay(2000);
        ShowPINisWrongHint = false;
    }
}
