/*
 * Checks DatabaseServiceBase.GetPurchasedState against a real sqlite file. Each test case gets its
 * own temporary file: the constructor creates the base tables in it, and Dispose closes the
 * connection and deletes it.
 */
using System;
using System.IO;
using ralnoVel.Core.Model;
using ralnoVel.Core.Services;
using SQLite;
using Xunit;

namespace ScaleTrainer.Tests.Rules
{
    /// <summary>
    /// The purchase rows on a real sqlite file.
    /// </summary>
    public class DatabaseServiceBaseTests : IDisposable
    {
        readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3");
        readonly SQLiteConnection _db;
        readonly DatabaseServiceBase _service = new DatabaseServiceBase();

        public DatabaseServiceBaseTests()
        {
            _db = new DatabaseFactory().Create(_path);
            _service.CreateBaseTables(_db);
        }

        public void Dispose()
        {
            _db.Close();
            File.Delete(_path);
        }

        /// <summary>
        /// "ad" is a prefix of the stored "ads", and "all" is stored nowhere. Both must read as not
        /// owned, so only a whole stored product id counts.
        /// </summary>
        [Theory]
        [InlineData("ads", true)]
        [InlineData("all", false)]
        [InlineData("ad", false)]
        public void GetPurchasedState_IsTrueOnlyForAStoredProduct(string sku, bool owned)
        {
            _db.Insert(new Purchase { ProductId = "ads" });
            _db.Insert(new Purchase { ProductId = "tabs" });

            Assert.Equal(owned, _service.GetPurchasedState(sku));
        }
    }
}
