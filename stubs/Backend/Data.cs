// Stand-in for the TorroRel app's real servers (main API, payment service, Google Places/geocoding,
// image hosts) for runs and tests on machines without them. It is not the real thing.
// This file: the shape of data.json, its checks, and the geo, polyline and card-crypto helpers.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Backend;

public sealed class BackendData
{
    public CryptoSettings Crypto { get; set; } = new();
    public double FuelQuantityLiters { get; set; } = 35;
    public double ChargeEnergyKWh { get; set; } = 18.5;
    public AppVersionRec AppVersion { get; set; } = new();
    public CatalogueRec Catalogue { get; set; } = new();
    public List<SiteRec> Sites { get; set; } = new();
    public List<PayStationRec> PayStations { get; set; } = new();
    public List<CardRec> Cards { get; set; } = new();
    public List<TransactionRec> Transactions { get; set; } = new();
    public List<NewsRec> News { get; set; } = new();
    public List<PlaceRec> Places { get; set; } = new();

    public static BackendData Load(string path)
    {
        var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
        var data = JsonSerializer.Deserialize<BackendData>(File.ReadAllText(path), options);
        data.Check();
        return data;
    }

    /// The app's site import only ends when every site comes back with a non-empty ServicesString
    /// whose ids exist in the catalogue, so a data file that breaks that is refused at start.
    void Check()
    {
        foreach (var s in Sites)
        {
            var services = Ids(s.ServicesString);
            if (services.Count == 0) throw new InvalidDataException($"site {s.StationID}: empty ServicesString");
            foreach (var id in services.Where(id => !Catalogue.Services.Any(a => a.ID == id)))
                throw new InvalidDataException($"site {s.StationID}: service {id} not in the catalogue");
            foreach (var id in Ids(s.PaymentsString).Concat(s.Prices.Select(p => p.ID)).Where(id => !Catalogue.Products.Concat(Catalogue.Payments).Any(a => a.ID == id)))
                throw new InvalidDataException($"site {s.StationID}: product/payment {id} not in the catalogue");
            foreach (var p in s.Prices.Where(p => p.Price.Length < 5 || !int.TryParse(p.Price[4..], out _)))
                throw new InvalidDataException($"site {s.StationID}: price '{p.Price}' is not d.ddd");
        }
        if (Sites.GroupBy(s => s.StationID).Any(g => g.Count() > 1)) throw new InvalidDataException("duplicate StationID");
        foreach (var c in Cards.Where(c => c.CardNumber is not { Length: 3 } || !c.CardNumber.All(p => p.All(char.IsDigit))))
            throw new InvalidDataException($"card {c.ID}: CardNumber needs 3 numeric parts");
    }

    /// "1;4;20;" -> [1, 4, 20]; blanks and non-numbers are skipped.
    public static List<int> Ids(string s) =>
        (s ?? "").Split(';', ',').Select(x => int.TryParse(x.Trim(), out var i) ? (int?)i : null).Where(i => i != null).Select(i => i.Value).ToList();
}

public sealed class CryptoSettings { public string Password { get; set; } public string Salt { get; set; } }
public sealed class AppVersionRec { public string VersionCode { get; set; } public string PublishingDate { get; set; } public string[] Features { get; set; } = []; }

public sealed class CatalogueRec
{
    public List<AssetRec> Services { get; set; } = new();
    public List<AssetRec> Products { get; set; } = new();
    public List<AssetRec> Payments { get; set; } = new();
}

public sealed class AssetRec { public int ID { get; set; } public string Name { get; set; } public int Order { get; set; } public int[] Structures { get; set; } = [1, 2]; }

public sealed class SiteRec
{
    public int StationID { get; set; }
    public string StationNumber { get; set; } = "";
    public int CompanyID { get; set; }
    /// 1 = fuel, 2 = e-mobility (the app's structureFilter).
    public int Structure { get; set; } = 1;
    public string Name { get; set; } = "";
    public string Information { get; set; } = "";
    public string Street { get; set; } = "";
    public string Zip { get; set; } = "";
    public string City { get; set; } = "";
    public string Country { get; set; } = "";
    public string PhoneNumber { get; set; } = "";
    public string Website { get; set; } = "";
    public string HighwayConnectionsString { get; set; } = "";
    public string ShopTimes { get; set; } = "";
    public string StationTimes { get; set; } = "";
    public string ServicesString { get; set; } = "";
    public string PaymentsString { get; set; } = "";
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public DateTime LastUpdate { get; set; }
    public bool Closed { get; set; }
    public bool Disturbed { get; set; }
    /// The image hosts have a photo of the site.
    public bool HasImage { get; set; }
    /// The products the site sells (fuels or plugs) with their price strings "1.799".
    public List<PriceRec> Prices { get; set; } = new();
    public List<ChargePointRec> ChargePoints { get; set; } = new();
}

public sealed class PriceRec { public int ID { get; set; } public string Price { get; set; } public DateTime TransferTime { get; set; } }
public sealed class ChargePointRec { public string EvseId { get; set; } public int MaxPower { get; set; } public DateTime? LastUpdate { get; set; } public int State { get; set; } public int[] Plugs { get; set; } = []; }

public sealed class PayStationRec
{
    public int StationID { get; set; }
    public int TerminalType { get; set; } = 1;
    public bool NeedPrePIN { get; set; }
    public string VUNR { get; set; } = "";
    public bool IsLocked { get; set; }
    public List<PumpRec> Pumps { get; set; } = new();
}

public sealed class PumpRec { public int PumpID { get; set; } public string Mode { get; set; } = ""; public int[] Fuels { get; set; } = []; public PostPayRec PostPay { get; set; } }

/// A fuelling that already happened at a post-pay pump and waits to be paid.
public sealed class PostPayRec { public string HoseNumber { get; set; } public int FuelID { get; set; } public double Quantity { get; set; } public string IndexOfFuelingProcess { get; set; } public DateTime EndOfFueling { get; set; } }

public sealed class CardRec
{
    public int ID { get; set; }
    public string[] CardNumber { get; set; }
    public int PIN { get; set; }
    public bool IsLocked { get; set; }
    public bool EndCustomerIsLocked { get; set; }
    public string IMEI { get; set; } = "";
    public bool IsPrepaid { get; set; }
    public double CurrentPrepaidValue { get; set; }
    public double DailyLimit { get; set; }
    public int CreditLimit { get; set; }
    public double CurrentValue { get; set; }
    public int CurrentKilometer { get; set; }
    public string EndUser { get; set; }
    public bool HasNewCredit { get; set; }
    public CompanyRec Company { get; set; }
    public bool NeedAdditionalInformation { get; set; }
    public bool NeedMileage { get; set; }
    public string EMailAdress { get; set; } = "";
    public bool AutomatedDeliveryNoteDispatch { get; set; }
    public bool EmailIsVerified { get; set; }
    public bool TNDpayIsEnable { get; set; } = true;
    /// Product ids this card may buy; null = all.
    public int[] AllowedProducts { get; set; }
    public string Number => string.Concat(CardNumber);
}

public sealed class CompanyRec { public int CompanyID { get; set; } public string Name { get; set; } public string Street { get; set; } public string City { get; set; } public string Phone { get; set; } public bool ContactWanted { get; set; } }

public sealed class TransactionRec
{
    public int ID { get; set; }
    public int CardID { get; set; }
    public int StationID { get; set; }
    public int ProductID { get; set; }
    public DateTime TimeOfTransaction { get; set; }
    public double ProductPrice { get; set; }
    public double Value { get; set; }
    public string UnitDescription { get; set; } = "l";
    public int Mileage { get; set; }
    public int PumpID { get; set; }
    public int SystemID { get; set; } = 1;
    public int ReceiptID { get; set; }
    public string Information { get; set; } = "";
}

public sealed class NewsRec
{
    public string Header { get; set; }
    public string Text { get; set; }
    public string ImagePath { get; set; } = "";
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public int NewsType { get; set; }
    public int NewsTarget { get; set; }
}

public sealed class PlaceRec { public string Name { get; set; } public string Address { get; set; } public double Lat { get; set; } public double Lng { get; set; } }

public static class Geo
{
    const double EarthKm = 6371.0;

    public static double Km(double lat1, double lon1, double lat2, double lon2)
    {
        double r(double d) => d * Math.PI / 180;
        var a = Math.Pow(Math.Sin(r(lat2 - lat1) / 2), 2) + Math.Cos(r(lat1)) * Math.Cos(r(lat2)) * Math.Pow(Math.Sin(r(lon2 - lon1) / 2), 2);
        return 2 * EarthKm * Math.Asin(Math.Min(1, Math.Sqrt(a)));
    }

    /// Distance in km from a point to the segment a-b, and how far along the segment (km from a) its
    /// nearest point lies, on a local flat projection (good enough for a few hundred km).
    public static (double Distance, double Along) ToSegment((double Lat, double Lng) p, (double Lat, double Lng) a, (double Lat, double Lng) b)
    {
        double kx = Math.Cos((a.Lat + b.Lat) / 2 * Math.PI / 180) * EarthKm * Math.PI / 180, ky = EarthKm * Math.PI / 180;
        double bx = (b.Lng - a.Lng) * kx, by = (b.Lat - a.Lat) * ky, px = (p.Lng - a.Lng) * kx, py = (p.Lat - a.Lat) * ky;
        double len2 = bx * bx + by * by;
        double t = len2 == 0 ? 0 : Math.Clamp((px * bx + py * by) / len2, 0, 1);
        return (Math.Sqrt(Math.Pow(px - t * bx, 2) + Math.Pow(py - t * by, 2)), t * Math.Sqrt(len2));
    }

    /// Google's encoded polyline format (precision 1e5).
    public static string EncodePolyline(IEnumerable<(double Lat, double Lng)> points)
    {
        var sb = new StringBuilder();
        long lastLat = 0, lastLng = 0;
        void put(long v)
        {
            v = v < 0 ? ~(v << 1) : v << 1;
            while (v >= 0x20) { sb.Append((char)((0x20 | (v & 0x1f)) + 63)); v >>= 5; }
            sb.Append((char)(v + 63));
        }
        foreach (var (lat, lng) in points)
        {
            long la = (long)Math.Round(lat * 1e5), ln = (long)Math.Round(lng * 1e5);
            put(la - lastLat); put(ln - lastLng);
            lastLat = la; lastLng = ln;
        }
        return sb.ToString();
    }
}

/// The app's card scheme (src/Services/Crypto.cs): AES-256-CBC, PKCS7, key then IV from one
/// Rfc2898DeriveBytes(password, ASCII salt, 1000, SHA256) stream, Base64.
public static class CardCrypto
{
    static Aes Algorithm(CryptoSettings c)
    {
        // The first 48 bytes of the PBKDF2 stream: 32 for the key, then 16 for the IV.
        var bytes = Rfc2898DeriveBytes.Pbkdf2(c.Password, Encoding.ASCII.GetBytes(c.Salt), 1000, HashAlgorithmName.SHA256, 48);
        var aes = Aes.Create();
        aes.KeySize = 256; aes.BlockSize = 128; aes.Mode = CipherMode.CBC; aes.Padding = PaddingMode.PKCS7;
        aes.Key = bytes[..32];
        aes.IV = bytes[32..];
        return aes;
    }

    /// Null when the text is not Base64 or does not decrypt with this password and salt.
    public static string Decrypt(string base64, CryptoSettings c)
    {
        try
        {
            var bytes = Convert.FromBase64String(base64);
            using var aes = Algorithm(c);
            return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
        }
        catch (Exception e) when (e is FormatException or CryptographicException) { return null; }
    }
}
