/*
 * Bundles the injected API clients and the local database behind one object. Consumers can then
 * take a single IRepositoryFactory dependency and reach each data source through its property.
 * Nothing is created here: all seven instances come from the constructor and are returned
 * unchanged.
 */
using TorroRel.Data;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Services.Interfaces;

namespace TorroRel.Services;

public class RepositoryFactory : IRepositoryFactory
{
    /// <summary>
    /// The fields are public as well as the properties below. Both expose the same instances, which
    /// cannot be reassigned after construction.
    /// </summary>
    public readonly ITNDPay_API _TNDpay_Api;
    public readonly ICustomer_API _Customer_Api;
    public readonly ICard_API _Card_Api;
    public readonly INews_API _News_Api;
    public readonly ISites_API _Sites_Api;
    public readonly IGoogle_API _Google_Api;

    public readonly IDatabase _Database;

    /// <summary>
    /// Each argument is stored as given, without null checks, so a null argument is later returned
    /// as null by its property.
    /// </summary>
    public RepositoryFactory(ITNDPay_API lantalorPay, ICustomer_API customer_API, ICard_API card_API, INews_API news_API, ISites_API sites_API, IGoogle_API google_API, IDatabase database)
    {
        _TNDpay_Api = lantalorPay;
        _Customer_Api = customer_API;
        _Card_Api = card_API;
        _News_Api = news_API;
        _Sites_Api = sites_API;

        _Google_Api = google_API;
        _Database = database;
    }

    public IDatabase Database
    { 
        get => _Database;
    }

    public ITNDPay_API TNDpay_Api
    {
        get => _TNDpay_Api;
    }

    public ICustomer_API Customer_Api
    {
        get => _Customer_Api;
    }

    public ICard_API Card_Api
    {
        get => _Card_Api;
    }

    public INews_API News_Api
    {
        get => _News_Api;
    }

    public ISites_API Sites_Api
    {
        get => _Sites_Api;
    }


    public IGoogle_API Google_Api
    {
        get => _Google_Api;
    }
}
