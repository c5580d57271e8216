using System;
using System.IO;
using ralnoVel.Core.Model;
using ralnoVel.Core.Services;
using SQLite;
using Xunit;

namespace ScaleTrainer.Tests.Rules
{
    /// <summary>
    /// The purchase, intro and ad-consent rows on a real sqlite file. Changes that send a message
    /// (a purchase bought or revoked, any SetAdStyle) need Application.Current, i.e. Forms.Init.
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

        [Theory]
        [InlineData("ads", true)]
        [InlineData("tabs", false)]
        [InlineData(null, true)]
        public void SetPurchaseState_ThatChangesNothing_LeavesTheRows(string sku, bool purchased)
        {
            _db.Insert(new Purchase { ProductId = "ads" });

            _service.SetPurchaseState(sku, purchased);

            Assert.Equal("ads", Assert.Single(_db.Table<Purchase>().ToList()).ProductId);
        }

        [Fact]
        public void GetAdStyle_IsUnknownUntilAChoiceIsStored()
        {
            Assert.Equal(AdStyle.Unknown, _service.GetAdStyle());

            _db.Insert(new PrivacySettings { AdStyle = AdStyle.NonPersonalised });

            Assert.Equal(AdStyle.NonPersonalised, _service.GetAdStyle());
        }
    }
}
