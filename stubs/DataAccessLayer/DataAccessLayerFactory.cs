// Stands in for DataAccessLayer.DataAccessLayerFactory of the DataAccessLayer library, which is not
// available here: it hands out the data access layer of the project database named in the
// application's configuration.
using System.Collections.Generic;
using System.Configuration;

namespace DataAccessLayer
{
    /// <summary>
    /// Gives the data access layer for appSettings["ConnectionString"]. Callers ask for it afresh each
    /// time, so one layer (and so one connection) is kept per connection string: a transaction begun
    /// through it covers every caller until it is committed.
    /// </summary>
    public static class DataAccessLayerFactory
    {
        private static readonly Dictionary<string, DataAccessLayerBaseClass> _layers = new Dictionary<string, DataAccessLayerBaseClass>();

        public static DataAccessLayerBaseClass GetDataAccessLayer()
        {
            string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ConfigurationErrorsException("appSettings holds no ConnectionString.");
            }

            lock (_layers)
            {
                DataAccessLayerBaseClass layer;
                if (!_layers.TryGetValue(connectionString, out layer))
                {
                    layer = new SqliteDataAccessLayer(connectionString);
                    _layers.Add(connectionString, layer);
                }
                return layer;
            }
        }
    }
}
