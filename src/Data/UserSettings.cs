/*
 * Stores app settings as static properties backed by the platform Preferences store, and each
 * access reads or writes that store directly. Lists of IDs are stored as ';'-separated strings,
 * and products and route stations are stored as JSON. Favourite sites and the favourite product
 * use separate keys for fuel and e-mobility, chosen by IsEmobility on each access. Switching
 * IsEmobility therefore changes what those properties return without any data being moved.
 */
using Newtonsoft.Json;
using TorroRel.Models;
using TorroRel.Models.Sites;

namespace TorroRel.Data;

public static class UserSettings
{
    /// <summary>
    /// Kept only in memory, so it resets to false on every start; it is not persisted.
    /// </summary>
    public static bool isUpToDate = false;

    public static DateTime AddCardLockedSince
    {
        get => Preferences.Get("AddCardLockedSince", new DateTime(2000, 1, 1));
        set => Preferences.Set("AddCardLockedSince", value);
    }

    public static int WrongPINCounter
    {
        get => Preferences.Get("WrongPINCounter", 0);
        set => Preferences.Set("WrongPINCounter", value);
    }

    public static DateTime LastStationUpdate
    {
        get => Preferences.Get("LastStationUpdate", new DateTime(2000, 1, 1));
        set => Preferences.Set("LastStationUpdate", value);
    }

    public static bool IsEmobility
    {
        get => Preferences.Get("IsEmobility", false);
        set => Preferences.Set("IsEmobility", value);
    }

    public static bool ForbiddenGeolocation
    {
        get => Preferences.Get("ForbiddenGeolocation", false);
        set => Preferences.Set("ForbiddenGeolocation", value);
    }

    /// <summary>
    /// Stored "3;7;12" reads back as [3, 7, 12]. An empty string splits into [""], which the check
    /// below turns into an empty list, and a non-numeric entry makes int.Parse throw a
    /// FormatException.
    /// </summary>
    private static List<int> FavouritFuelSites
    {
        get
        {
            var result = new List<int>();
            var idStrings = Preferences.Get("FavouritFuelSites", "").Trim(';').Split(';');
            if (string.IsNullOrWhiteSpace(idStrings[0]))
                return result;
            foreach (var s in idStrings)
                result.Add(int.Parse(s));
            return result;
        }
        set
        {
            // Assigning null keeps the stored value; an empty list stores "".
            if (value == null) return;
            var idString = "";
            foreach (var id in value)
                idString = $"{idString}{id};";
            // Trimming removes the trailing separator the loop adds, so [3, 7] becomes "3;7;" and
            // then "3;7".
            Preferences.Set("FavouritFuelSites", idString.Trim(';'));
        }
    }


    private static List<int> FavouritEmobilitySites
    {
        get
        {
            var result = new List<int>();
            var idStrings = Preferences.Get("FavouritEmobilitySites", "").Trim(';').Split(';');
            if (string.IsNullOrWhiteSpace(idStrings[0]))
                return result;
            foreach (var s in idStrings)
                result.Add(int.Parse(s));
            return result;
        }
        set
        {
            if (value == null) return;
            var idString = "";
            foreach (int id in value)
                idString = $"{idString}{id};";
            Preferences.Set("FavouritEmobilitySites", idString.Trim(';'));
        }
    }

    /// <summary>
    /// The key is chosen from IsEmobility on every get and set, so both halves must see the same
    /// mode.
    /// </summary>
    public static List<int> FavouritSites
    {
        get
        {
            var result = new List<int>();
            var idStrings = Preferences.Get((IsEmobility) ? "FavouritEmobilitySites" : "FavouritFuelSites", "")
                .Trim(';')
                .Split(';');

            if (string.IsNullOrWhiteSpace(idStrings[0]))
                return result;

            foreach (var s in idStrings)
                result.Add(int.Parse(s));
            return result;
        }
        set
        {
            if (value == null) return;
            var idString = "";
            foreach (var id in value)
                idString = $"{idString}{id};";
            Preferences.Set((IsEmobility) ? "FavouritEmobilitySites" : "FavouritFuelSites", idString.Trim(';'));
        }
    }

    /// <summary>
    /// Counts through the mode-specific private list, which uses the same key FavouritSites would
    /// pick.
    /// </summary>
    public static int FavoritSitesCount =>
        (IsEmobility) ? FavouritEmobilitySites.Count : FavouritFuelSites.Count;

    public static int FavoriteCharingPower
    {
        get => Preferences.Get("FavoriteCharingPower", 11);
        set => Preferences.Set("FavoriteCharingPower", value);
    }

    public static Product FavoriteProduct
    {
        get => (IsEmobility) ? FavoritePlug : FavoriteFuel;
        set
        {
            if (IsEmobility)
                FavoritePlug = value;
            else
                FavoriteFuel = value;
        }
    }

    public static Product FavoritePlug
    {
        get
        {
            // An empty stored string deserializes to null, which falls back to a new default
            // product; that default is returned but not saved.
            var product = JsonConvert.DeserializeObject<Product>(Preferences.Get("FavoritePlug", ""));
            product ??= new Product
            {
                ID = 20,
                Name = "Typ 2 -AC-"
            };
            return product;
        }
        // Setting null stores "null", which reads back as null and so returns the default again.
        set => Preferences.Set("FavoritePlug", JsonConvert.SerializeObject(value));
    }

    public static Product FavoriteFuel
    {
        get
        {
            var product = JsonConvert.DeserializeObject<Product>(Preferences.Get("FavoriteFuel", ""));
            product ??= new Product
            {
                ID = 4,
                Name = "Diesel"
            };
            return product;
        }
        set => Preferences.Set("FavoriteFuel", JsonConvert.SerializeObject(value));
    }


    public static bool TypeIsSet
    {
        get => Preferences.Get("TypeIsSet", false);
        set => Preferences.Set("TypeIsSet", value);
    }

    public static int LastSelectedCard
    {
        get => Preferences.Get("LastSelectedCard", 0);
        set => Preferences.Set("LastSelectedCard", value);
    }

    public static int DefaultTNDpayCard
    {
        get => Preferences.Get("DefaultTNDpayCard", 0);
        set => Preferences.Set("DefaultTNDpayCard", value);
    }

    public static int DistanceFromRoute
    {
        get => Preferences.Get("DistanceFromRoute", 3);
        set => Preferences.Set("DistanceFromRoute", value);
    }

    public static List<int> ErrorStations
    {
        get
        {
            var result = new List<int>();
            var idStrings = Preferences.Get("ErrorStations", "")
                .Trim(';')
                .Split(';');

            if (string.IsNullOrWhiteSpace(idStrings[0]))
                return result;

            foreach (var s in idStrings)
                result.Add(int.Parse(s));
            return result;
        }
        set
        {
            if (value == null) return;
            var idString = "";
            foreach (var id in value)
                idString = $"{idString}{id};";
            Preferences.Set("ErrorStations", idString.Trim(';'));
        }
    }


    /// <summary>
    /// This reads, modifies and writes the list without checking for duplicates, so adding an
    /// existing ID stores it twice.
    /// </summary>
    public static void AddFavoritStation(int ID)
    {
        var list = FavouritSites;
        list.Add(ID);
        FavouritSites = list;
    }

    public static void RemoveFavoritStation(int ID)
    {
        // Removes every occurrence of the ID, not just the first one.
        var list = FavouritSites.Where(x => x != ID).ToList();
        FavouritSites = list;
    }

    public static List<SiteInformation> RouteStations
    {
        // When nothing is stored, parsing the empty string returns null, so callers get null
        // instead of an empty list.
        get => JsonConvert.DeserializeObject<List<SiteInformation>>(Preferences.Get("RouteStations", ""));
        set => Preferences.Set("RouteStations", JsonConvert.SerializeObject(value));
    }

    public static bool AppIsRated
    {
        get => Preferences.Get("AppIsRated", false);
        set => Preferences.Set("AppIsRated", value);
    }

    public static string LastNewsIDs
    {
        get => Preferences.Get("LastNewsIDs", "");
        set => Preferences.Set("LastNewsIDs", value);
    }
    
    public static bool ShowWaypointHint
    {
        get => Preferences.Get("ShowWaypointHint", true);
        set => Preferences.Set("ShowWaypointHint", value);
    }

    public static int AppStartCount
    {
        get => Preferences.Get("AppStartCount", 0);
        set => Preferences.Set("AppStartCount", value);
    }

    public static bool PendingTransaction
    {
        // Defaults to true until a value has been stored.
        get => Preferences.Get("PendingTransaction", true);
        set => Preferences.Set("PendingTransaction", value);
    }

    public static string PendingTransactionID
    {
        get => Preferences.Get("PendingTransactionID", "");
        set => Preferences.Set("PendingTransactionID", value);
    }

    public static int PendingTransactionCardID
    {
        get => Preferences.Get("PendingTransactionCardID", 0);
        set => Preferences.Set("PendingTransactionCardID", value);
    }
}
