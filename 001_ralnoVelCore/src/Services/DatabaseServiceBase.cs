/*
 * Keeps purchase records, core settings and the chosen ad style in a SQLite database, and
 * announces changes through MessagingCenter. CreateBaseTables must run before any other instance
 * method, because it stores the connection in _db that all of them query. A single shared instance
 * is resolved on demand through the IIoCGateway found by DependencyService. The object returned is
 * whatever implementation is registered for IDatabaseServiceBase.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Xamarin.Forms;

using SQLite;

using ralnoVel.Core.Resources;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Model;

namespace ralnoVel.Core.Services
{
    public class DatabaseServiceBase : IDatabaseServiceBase
    {
        protected SQLiteConnection _db;
        
        public DatabaseServiceBase()
        {
        }

        protected static IDatabaseServiceBase _instance;
        
        protected static object _lock = new object();

        /// <summary>
        /// The lock makes the null check and the resolution one step, so concurrent first callers
        /// get the same instance; later calls return the cached one.
        /// </summary>
        public static IDatabaseServiceBase Instance()
        {
            lock (_lock)
            {
                if(_instance == null)
                {
                    _instance = DependencyService.Get<IIoCGateway>().Resolve<IDatabaseServiceBase>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Stores the connection for the other methods, then creates the purchase, core settings
        /// and privacy tables through it.
        /// </summary>
        public void CreateBaseTables(SQLiteConnection db)
        {
            _db = db;

            try
            {
                _db.CreateTable<Purchase>();
                _db.CreateTable<CoreSettings>();
                _db.CreateTable<PrivacySettings>();
            }
            catch (Exception ex)
            {

            }
        }
        
        protected virtual void OnFirstRun()
        {
            try
            {
                // InsertOrReplace overwrites a row with the same primary key instead of failing on
                // a duplicate.
                _db.InsertOrReplace(new CoreSettings { IsFirstStart = false });
            }
            catch (Exception ex)
            {
            }
        }

        public virtual bool GetPurchasedState(string productId)
        {
            // A product counts as purchased as soon as at least one row with a matching ProductId
            // exists.
            if (_db.Table<Purchase>().Where(p => p.ProductId.Equals(productId)).ToList().Count > 0)
            {
                return true;
            }
            return false;
        }

        public class PurchaseStateEvent
        {
            public bool Purchased;
            public string Sku;
            
            public PurchaseStateEvent(string sku, bool p)
            {
                Sku = sku;
                Purchased = p;
            }
        }

        /// <summary>
        /// Purchase state is the presence of rows for the id, and only a change sends
        /// PurchaseStateChanged. For example, calling with true twice inserts one row and sends one
        /// message, and calling with false when no row exists does nothing.
        /// </summary>
        public void SetPurchaseState(string productId, bool purchased)
        {
            bool found = false;

            // A null id returns before any query, with no change and no message.
            if (productId == null)
            {
                return;
            }

            List<Purchase> currentPurchases = _db.Table<Purchase>().Where(p => p.ProductId.Equals(productId)).ToList();

            if (currentPurchases.Count > 0)
            {
                found = true;
            }

            if (!found && purchased)
            {
                _db.Insert(new Purchase { ProductId = productId });

                MessagingCenter.Send<Application, PurchaseStateEvent>(Application.Current, "PurchaseStateChanged", new PurchaseStateEvent(productId, purchased));
            }
            else if (found && !purchased)
            {
                // Remove all
                foreach (Purchase purchase in currentPurchases)
                {
                    // Deletes every matching row by Id, so duplicate rows for the same product are
                    // cleared too.
                    _db.Delete<Purchase>(purchase.Id);
                }

                MessagingCenter.Send<Application, PurchaseStateEvent>(Application.Current, "PurchaseStateChanged", new PurchaseStateEvent(productId, purchased));
            }
        }

        public virtual void SetIntroShown()
        {
            // Sets the flag on the first settings row; HasIntroShown reads the same first row
            // back.
            CoreSettings cs = _db.Table<CoreSettings>().FirstOrDefault();
            cs.ShownIntro = true;
            _db.InsertOrReplace(cs);
        }

        public virtual bool HasIntroShown()
        {
            return _db.Table<CoreSettings>().FirstOrDefault().ShownIntro;
        }

        public AdStyle GetAdStyle()
        {
            // With no privacy row yet, the style is Unknown.
            if (_db.Table<PrivacySettings>().FirstOrDefault() == null)
                return AdStyle.Unknown;
            return _db.Table<PrivacySettings>().FirstOrDefault().AdStyle;
        }

        public void SetAdStyle(AdStyle priv)
        {
            PrivacySettings curr = _db.Table<PrivacySettings>().FirstOrDefault();

            if(curr == null)
            {
                PrivacySettings acceptPrivacy = new PrivacySettings
                {
                    AdStyle = priv,
                    AcceptDateTime = DateTime.UtcNow.Ticks,
                    AcceptedText = CoreStrings.GdprPrompt
                };
                _db.Insert(acceptPrivacy);
            }
            else
            {
                curr.AdStyle = priv;

                // Resetting to Unknown clears the acceptance time and text. Any other style
                // records the current UTC ticks and the prompt text.
                if(priv == AdStyle.Unknown)
                {
                    curr.AcceptDateTime = 0;
                    curr.AcceptedText = "";
                }
                else
                {
                    curr.AcceptDateTime = DateTime.UtcNow.Ticks;
                    curr.AcceptedText = CoreStrings.GdprPrompt;
                }

                _db.InsertOrReplace(curr);
            }

            // Sent on every call, including when the style is unchanged.
            MessagingCenter.Send<Application, AdStyle>(Application.Current, "GdprStateChanged", priv);
        }
    }
}
