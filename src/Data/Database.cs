/*
 * Keeps the app's station, catalog, card and settings data in a local SQLite file through one
 * async connection, and creates the tables in the constructor before any method can run. Station
 * rows (SiteInformation) are seeded with bare IDs by InsertSiteIDs. An empty ServicesString marks
 * a station whose details still have to be fetched; the count and ID-list methods select those
 * rows, and InsertOrUpdateSites writes the details back. Services, products and payments are
 * cached in three in-memory lists that are filled on first read and cleared whenever their tables
 * are replaced or reset. GetListOfSites uses those caches to turn each station's
 * semicolon-separated ID strings into objects, and most methods log or swallow exceptions and
 * return a default instead of throwing.
 */
using System.Diagnostics;
using System.Text;
using SQLite;
using TorroRel.Helper;
using TorroRel.Models;
using TorroRel.Models.Sites;
using TorroRel.Services.Interfaces;

namespace TorroRel.Data
{
    public class Database : IDatabase
    {
        /// <summary>
        /// Single connection shared by every method; the second constructor argument tells
        /// sqlite-net to store DateTime values as ticks.
        /// </summary>
        readonly SQLiteAsyncConnection db;
        private readonly ICustomLogger _logger;
        /// <summary>
        /// The file lives in the app data directory, so its contents persist between launches.
        /// </summary>
        readonly string databasePath = Path.Combine(FileSystem.AppDataDirectory, "torrorel.db");

        /// <summary>
        /// Lazily filled caches: an empty list means "not loaded", so a table that really has no
        /// rows is read again on every call.
        /// </summary>
        private List<Product> ListOfProducts = new List<Product>();
        private List<Payment> ListOfPayments = new List<Payment>();
        private List<Service> ListOfService = new List<Service>();
        public Database(ICustomLogger logger)
        {
            _logger = logger;
            db = new SQLiteAsyncConnection(databasePath, true);
            try
            {
                // The constructor blocks until the tables exist. Running the work through Task.Run
                // keeps its continuations off the caller's synchronization context while Wait
                // blocks.
                Task.Run(async () => await CreateDatabase()).Wait();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex);
            }
        }

        /// <summary>
        /// Empties seven tables and the three caches, then re-runs table creation. Site,
        /// CardDBModel and Settings rows are kept, so cards and the local identifier survive a
        /// reset. It returns true even when an exception was logged.
        /// </summary>
        public async Task<bool> ResetDatabase()
        {
            try
            {
                await db.DeleteAllAsync<SiteInformation>();
                await db.DeleteAllAsync<Service>();
                await db.DeleteAllAsync<Product>();
                await db.DeleteAllAsync<Payment>();
                await db.DeleteAllAsync<SiteSmall>();
                await db.DeleteAllAsync<GasStationAsJSONString>();
                await db.DeleteAllAsync<eSite>();
                // Clearing the caches makes the next GetListOf* call reload from the now empty
                // tables instead of returning stale rows.
                ListOfProducts = new List<Product>();
                ListOfService = new List<Service>();
                ListOfPayments = new List<Payment>();
                await CreateDatabase();
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
            }

            return true;
        }
        /// <summary>
        /// Creates any missing table. Each call runs in order, so an exception skips every table
        /// after the failing one; it is logged, not rethrown.
        /// </summary>
        async Task CreateDatabase()
        {
            try
            {
                // The generic CreateTablesAsync overloads take at most five types, so the
                // remaining tables are created one call each.
                await db.CreateTablesAsync<Service, Product, Payment, SiteSmall, GasStationAsJSONString>();
                await db.CreateTableAsync<Site>();
                await db.CreateTableAsync<CardDBModel>();
                await db.CreateTableAsync<Settings>();
                await db.CreateTableAsync<eSite>();
                await db.CreateTableAsync<SiteInformation>();
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
            }
        }

        public async Task<bool> InsertSiteIDs(List<string> ids)
        {
            Stopwatch stopWatch = Stopwatch.StartNew();
            List<SiteInformation> allSites = await db.Table<SiteInformation>().ToListAsync();
            StringBuilder query = new StringBuilder();
            // Builds a single multi-row statement so every parsed ID is inserted in one round
            // trip. INSERT OR IGNORE leaves stations that already exist untouched, so their
            // downloaded details survive a re-import. ServicesString starts as '', the marker of
            // a station whose details are still missing, which SQL queries compare against too.
            query.AppendLine("INSERT OR IGNORE INTO SiteInformation (StationId, ServicesString) VALUES ");
            int i = 0;

            foreach (string id in ids)
            {
                try
                {
                    // IDs that are not integers are skipped, and only integers go into the SQL
                    // text, which keeps the literal values numeric. Example: ["12", "x", "40"]
                    // becomes "(12, ''),(40, '');".
                    if (int.TryParse(id, out int stationId))
                    {
                        query.Append($"({stationId}, ''),");
                        i++;
                    }
                }
                catch (Exception ex)
                {
                }
            }

            // Drops the comma after the last value tuple. If no ID parsed, the text ends in
            // "VALUES ;", ExecuteAsync throws, and the empty catch swallows it.
            string queryString = query.ToString().TrimEnd(',') + ";";

            try
            {
                await db.ExecuteAsync(queryString);
            }
            catch (Exception ex)
            {
            }
            stopWatch.Stop();
            // The result is true whether or not the insert succeeded.
            return true;
        }
        /// <summary>
        /// Loads every station row and counts, in memory, those whose ServicesString is exactly
        /// empty; rows with a null ServicesString are not counted.
        /// </summary>
        public async Task<int> CountMissingSites()
        {
            Stopwatch stopWatch = Stopwatch.StartNew();

            var count = 0;
            var siteInformations = await db.Table<SiteInformation>().ToListAsync();
            if (siteInformations != null)
            {
                var missing = siteInformations.Where(x => x.ServicesString == string.Empty);
                count = missing.Count();
            }

            stopWatch.Stop();
            return count;
        }

        /// <summary>
        /// Returns up to 200 pending station IDs in table order, joined by semicolons, e.g.
        /// stations 12 and 40 give "12;40". It returns an empty string when nothing is pending.
        /// </summary>
        public async Task<string> GetSiteIDsToImport()
        {
            Stopwatch stopWatch = Stopwatch.StartNew();

            var result = string.Empty;
            var sites = await db.Table<SiteInformation>().ToListAsync();
            if (sites != null)
            {
                var top200 = sites.Where(x => x.ServicesString == string.Empty).Take(200);
                foreach (var site in top200.ToList())
                {
                    result += site.StationID.ToString() + ";";
                }
            }

            stopWatch.Stop();
            return result.TrimEnd(';');
        }
        /// <summary>
        /// Loads the three catalogs first (from cache or table), then every station, and resolves
        /// each station's ID strings against them. Example: PaymentsString "3;7;" is trimmed to
        /// "3;7", split into ["3","7"], and payments 3 and 7 are appended if they exist. IDs with
        /// no catalog entry are skipped, but a non-numeric entry makes int.Parse throw, and the
        /// exception leaves the method.
        /// </summary>
        public async Task<List<SiteInformation>> GetListOfSites()
        {
            Stopwatch stopWatch = Stopwatch.StartNew();

            var listOfPayments = await GetListOfPayment();
            var listOfServices = await GetListOfServices();
            var listOfProduct = await GetListOfProducts();

            var sites = db.Table<SiteInformation>().ToListAsync().Result;

            foreach (var site in sites)
            {
                // Payments
                if (!string.IsNullOrWhiteSpace(site.PaymentsString))
                {
                    var paymentIdArray = site.PaymentsString.TrimEnd(';').Split(';');
                    foreach (var id in paymentIdArray)
                    {
                        var p = listOfPayments.FirstOrDefault(x => x.ID == int.Parse(id));
                        if (p != null) site.ListOfPayments.Add(p);
                    }
                }

                // Services
                if (!string.IsNullOrWhiteSpace(site.ServicesString))
                {
                    var serviceIdArray = site.ServicesString.TrimEnd(';').Split(';');
                    foreach (var id in serviceIdArray)
                    {
                        var s = listOfServices.FirstOrDefault(x => x.ID == int.Parse(id));
                        if (s != null) site.ListOfServices.Add(s);
                    }
                }

                // Products
                if (!string.IsNullOrWhiteSpace(site.ProductsString))
                {
                    var productIdArray = site.ProductsString.TrimEnd(';').Split(';');
                    foreach (var id in productIdArray)
                    {
                        var p = listOfProduct.FirstOrDefault(x => x.ID == int.Parse(id));
                        if (p != null) site.ListOfProducts.Add(p);
                    }
                }
            }

            stopWatch.Stop();
            return sites;
        }

        /// <summary>
        /// GetAsync looks the row up by primary key and throws when none matches, which is turned
        /// into null.
        /// </summary>
        public async Task<SiteInformation?> GetSiteByID(int ID)
        {
            try
            {
                return await db.GetAsync<SiteInformation>(ID);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Here the empty-ServicesString filter and the limit are translated to SQL, unlike the
        /// in-memory filters above. Stations 12 and 40 produce "12,40" wrapped in double quotes. An
        /// empty string means no pending rows or a failed query.
        /// </summary>
        public async Task<string> GetSiteIDsToUpdate()
        {
            try
            {
                var sites = await db.Table<SiteInformation>()
                    .Where(x => x.ServicesString == string.Empty)
                    .Take(1000) // Nimmt maximal 1000 Elemente
                    .ToListAsync();

                if (sites.Count is 0)
                {
                    return string.Empty;
                }

                var query = "\"";
                foreach (var site in sites)
                {
                    query += $"{site.StationID},";
                }
                // Removes the comma after the last ID before the closing quote is added.
                query = query.Trim(',');
                query += "\"";
                return query.Trim(',');
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Stamps each station with today's date in the current culture's short format, then writes
        /// all of them in one UpdateAllAsync call. Rows are matched by primary key, which the rows
        /// seeded by InsertSiteIDs already have. An exception from UpdateAllAsync is not caught
        /// here.
        /// </summary>
        public async Task<bool> InsertOrUpdateSites(List<SiteInformation> sites)
        {
            bool success = true;
            foreach (SiteInformation site in sites)
            {
                try
                {
                    site.LastUpdate = DateTime.Now.ToShortDateString();
                }
                catch (Exception ex)
                {
                    success = false;
                }
            }
            await db.UpdateAllAsync(sites);

            return success;
        }

        /// <summary>
        /// Deletes stations one at a time by primary key. The first failure returns false at once,
        /// and the deletions already done stay in place.
        /// </summary>
        public async Task<bool> DeleteSitesByIDs(int[] ids)
        {
            foreach (int id in ids)
            {
                try
                {
                    await db.DeleteAsync<SiteInformation>(id);
                }
                catch (Exception ex)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces the whole Service table with the given list. Before dropping it, the old rows'
        /// isSelected flags are copied onto new entries with the same ID, so the user's selections
        /// survive a catalog refresh. New IDs keep whatever flag they arrived with.
        /// </summary>
        public async Task ReplaceServiceTable(List<Service> list)
        {
            try
            {
                List<Service> allFullServices = await db.Table<Service>().ToListAsync();

                foreach (var item in allFullServices.Where(x => x.isSelected))
                {
                    var first = list.FirstOrDefault(x => x.ID == item.ID);
                    if (first != null)
                    {
                        first.isSelected = true;
                    }
                }
                await db.DropTableAsync<Service>();
                await db.CreateTableAsync<Service>();
                // The true argument runs all inserts in one transaction.
                await db.InsertAllAsync(list, true);
                // The cached ListOfService is reset, so GetListOfServices reads the new list.
                ListOfService = new List<Service>();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same replacement as the Service overload, for products: keep selections by ID, drop,
        /// recreate, bulk insert, clear the cache.
        /// </summary>
        public async Task ReplaceServiceTable(List<Product> list)
        {
            try
            {
                var allFullServices = await db.Table<Product>().ToListAsync();

                foreach (var item in allFullServices.Where(x => x.isSelected))
                {
                    var first = list.FirstOrDefault(x => x.ID == item.ID);
                    if (first != null)
                    {
                        first.isSelected = true;
                    }
                }
                await db.DropTableAsync<Product>();
                await db.CreateTableAsync<Product>();
                await db.InsertAllAsync(list, true);
                ListOfProducts = new List<Product>();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same replacement for payments; selections whose ID no longer appears in the new list are
        /// dropped.
        /// </summary>
        public async Task ReplaceServiceTable(List<Payment> list)
        {
            try
            {
                List<Payment> allFullPayments = await db.Table<Payment>().ToListAsync();
                var selected = allFullPayments.Where(x => x.isSelected);
                foreach (var item in selected)
                {
                    var first = list.FirstOrDefault(x => x.ID == item.ID);
                    if (first != null)
                    {
                        first.isSelected = true;
                    }

                }
                await db.DropTableAsync<Payment>();
                await db.CreateTableAsync<Payment>();
                await db.InsertAllAsync(list, true);
                ListOfPayments = new List<Payment>();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns the cached products, loading them ordered by Order when the cache is empty. The
        /// ContinueWith task is awaited, so the field is assigned before it is returned. On error
        /// the message is shown and the current (possibly empty) cache is returned.
        /// </summary>
        public async Task<List<Product>> GetListOfProducts()
        {
            try
            {
                if (ListOfProducts is null || ListOfProducts.Count == 0)
                {
                    await db.Table<Product>().OrderBy(x => x.Order).ToListAsync().ContinueWith(x =>
                    {
                        ListOfProducts = x.Result.ToList();
                    });
                }

                return ListOfProducts;
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
                Helper.Messages.UnknownError();
            }

            return ListOfProducts;
        }
        /// <summary>
        /// Like GetListOfProducts, ordered by Sortierung. It first counts the rows and reads only
        /// when there are any.
        /// </summary>
        public async Task<List<Payment>> GetListOfPayment()
        {
            try
            {
                if (ListOfPayments is null || ListOfPayments.Count == 0)
                {
                    var count = await db.Table<Payment>().CountAsync();
                    if (count > 0)
                    {
                        await db.Table<Payment>().OrderBy(x => x.Sortierung).ToListAsync().ContinueWith(x =>
                        {
                            ListOfPayments = x.Result;
                        });
                    }
                }

                return ListOfPayments;
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
            }

            return ListOfPayments;
        }

        /// <summary>
        /// Loads services ordered by Order and rewrites their display names in memory only. The
        /// "LKW " prefix is removed wherever it occurs, one exact name is shortened, and with
        /// UserSettings.IsEmobility set one name is swapped. The renamed list is cached, so a later
        /// change of IsEmobility shows only after the cache is cleared. On a failed read the empty
        /// list is cached, and the next call tries again.
        /// </summary>
        public async Task<List<Service>> GetListOfServices()
        {
            if (ListOfService is null || ListOfService.Count == 0)
            {
                var services = new List<Service>();
                try
                {
                    var result = await db.Table<Service>().OrderBy(x => x.Order).ToListAsync();
                    services = result.ToList();
                }
                catch (SQLiteException ex)
                {
                    Helper.Messages.UnknownError();
                }
                catch (Exception ex)
                {
                    await _logger.LogError(ex);
                    Helper.Messages.UnknownError();
                }
                foreach (var item in services)
                {
                    item.Name = item.Name.Replace("LKW ", "");

                    if (item.Name == "bis 7,5t geeignet")
                    {
                        item.Name = "bis 7,5t";
                    }

                    if (UserSettings.IsEmobility && item.Name == "24h tanken")
                    {
                        item.Name = "24h laden";
                    }
                }
                ListOfService = services;
            }
            return ListOfService;
        }

        /// <summary>
        /// Returns the first product with this ID, or null when there is none or the query fails.
        /// </summary>
        public async Task<Product> GetProductById(int id)
        {
            try
            {
                return await db.Table<Product>().FirstOrDefaultAsync(x => x.ID == id);
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
                Helper.Messages.UnknownError();
                return null;
            }
        }

        /// <summary>
        /// Copies the six stored fields of CardDBModel into a new Card.
        /// </summary>
        public async Task<Card?> GetCardByID(int iD)
        {
            try
            {
                var card = await db.GetAsync<CardDBModel>(iD);
                // GetAsync throws when no card has this ID, and the catch then returns null.
                return new()
                {
                    ID = card.ID,
                    Name = card.Name,
                    isLocked = card.isLocked,
                    isPrepaid = card.isPrepaid,
                    CurrentPrepaidValue = card.CurrentPrepaidValue,
                    Identifier = card.Identifier,
                };
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Maps every stored card to a Card. If the read fails the error is logged and an empty
        /// list is returned.
        /// </summary>
        public async Task<List<Card>> GetlistOfCards()
        {
            List<Card> list = new();
            try
            {
                var fullCards = await db.Table<CardDBModel>().ToListAsync();
                foreach (var card in fullCards.ToList())
                {
                    Card c = new()
                    {
                        ID = card.ID,
                        Name = card.Name,
                        isLocked = card.isLocked,
                        isPrepaid = card.isPrepaid,
                        CurrentPrepaidValue = card.CurrentPrepaidValue,
                        Identifier = card.Identifier,
                    };
                    list.Add(c);
                }
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
            }


            return list;
        }

        /// <summary>
        /// InsertOrReplaceAsync matches on primary key, so an existing card with the same ID is
        /// overwritten in full, and a new ID adds a row.
        /// </summary>
        public async Task InsertOrUpdateCard(Card card)
        {
            try
            {
                CardDBModel cardDB = new()
                {
                    ID = card.ID,
                    Name = card.Name,
                    isLocked = card.isLocked,
                    isPrepaid = card.isPrepaid,
                    CurrentPrepaidValue = card.CurrentPrepaidValue,
                    Identifier = card.Identifier

                };

                await db.InsertOrReplaceAsync(cardDB);
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
            }
        }

        /// <summary>
        /// Unlike most methods here, exceptions from the delete reach the caller.
        /// </summary>
        public async Task DeleteCard(int cardID)
        {
            await db.DeleteAsync<CardDBModel>(cardID);
        }

        /// <summary>
        /// Writes each item separately, outside a shared transaction. A failing item is logged and
        /// the rest are still written.
        /// </summary>
        public async Task UpdateRange<T>(List<T> list)
        {
            foreach (T item in list)
            {
                try
                {
                    await db.InsertOrReplaceAsync(item);
                }
                catch (Exception ex)
                {
                    await _logger.LogError(ex);
                }
            }

        }

        public async Task UpdateItem<T>(T item)
        {
            try
            {
                await db.InsertOrReplaceAsync(item);
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
            }
        }

        /// <summary>
        /// One InsertAllAsync call, which by default runs in a transaction, so one failing row
        /// (e.g. a duplicate key) rolls back the whole batch. The exception is swallowed without
        /// logging.
        /// </summary>
        public async Task InsertRange<T>(List<T> list)
        {
            try
            {
                await db.InsertAllAsync(list);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// On first use a new GUID is generated, stored and returned; later calls return the stored
        /// value. If storing fails, the new GUID is still returned but not kept, so the next call
        /// generates another.
        /// </summary>
        public async Task<string> GetLocalIdentifier()
        {
            var settings = await db.Table<Settings>().ToListAsync();
            var identifier = settings.FirstOrDefault(x => x.Name == "LocalIdentifier");
            if (identifier == null)
            {
                var newID = Guid.NewGuid().ToString();
                await SetLocalIdentifier(newID);
                return newID;
            }
            return identifier.Value;
        }
        /// <summary>
        /// Finds the setting by Name in memory, then inserts a new row or writes the changed row
        /// back. It returns false after logging any exception.
        /// </summary>
        public async Task<bool> SetLocalIdentifier(string identifier)
        {
            try
            {
                var settings = await db.Table<Settings>().ToListAsync();
                var localIdentifier = settings.FirstOrDefault(x => x.Name == "LocalIdentifier");
                if (localIdentifier == null)
                {
                    Settings set = new()
                    {
                        Name = "LocalIdentifier",
                        Value = identifier,
                    };
                    await db.InsertOrReplaceAsync(set);
                }
                else
                {
                    localIdentifier.Value = identifier;
                    await db.InsertOrReplaceAsync(localIdentifier);
                }
                return true;
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
                return false;
            }

        }
    }
}
