/*
 * Holds one shared Redis connection for the whole process. The connection string is built from
 * REDIS_SERVER or a fallback server, and the connection is opened on the first read of Connection.
 */
using StackExchange.Redis;
using System;
using QuabeVan.Domain;
using QuabeVan.Services;

namespace QuabeVan.Services
{
    public class RedisService
    {
        public static string Server = Environment.GetEnvironmentVariable("REDIS_SERVER") ?? "192.168.21.110:12000";
        public static string cacheConnection = Server + ",password=REDIS_PASSWORD";


        /// <summary>
        /// Lazy defers Connect until Connection is first read, and in its default thread-safe mode
        /// it runs the factory only once.
        /// </summary>
        public static Lazy<ConnectionMultiplexer> lazyConnection = new Lazy<ConnectionMultiplexer>(() =>
        {
            return ConnectionMultiplexer.Connect(cacheConnection);



        });

        public static ConnectionMultiplexer Connection
        {
            get
            {
                return lazyConnection.Value;
            }
        }
    }
}
