/*
 * Wraps Unity IAP. init registers product ids and types and starts UnityPurchasing with this
 * object as listener; OnInitialized then stores the controller and extension provider that iap and
 * restore depend on. iap stores one-shot success and fail callbacks, sets IsPurchase and starts a
 * purchase. ProcessPurchase either fires the success callback or, when no purchase is pending,
 * treats the product as restored and hands its id to the configAfterRestore callback. restore asks
 * the Apple extension to replay past transactions, which also arrive through ProcessPurchase, then
 * runs its own one-shot finish callback.
 */
namespace CommonCode
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Purchasing;
    using UnityEngine.Purchasing.Security;
    public class IAPManager : MonoBehaviour, IStoreListener {
        /// IAP

        static IAPManager instance;
        static readonly object _lock = new object();

        /// <summary>
        /// Creates the singleton on first access, on a new GameObject kept across scene loads; the
        /// second null check inside the lock stops two callers from both creating one.
        /// </summary>
        public static IAPManager Instance {
            get {
                if (instance == null) {
                    lock (_lock) {
                        if (instance == null) {
                            GameObject singletonObject = new GameObject("IAPManager");
                            instance = singletonObject.AddComponent<IAPManager>();
                            DontDestroyOnLoad(singletonObject);
                        }
                    }
                }
                return instance;
            }
        }

        public IStoreController Controller;
        public IExtensionProvider Extensions;
        [HideInInspector]
        public bool Initialized;
        Action<string> ConfigAfterRestore;
        Action OnIAPSuccess;//IAP成功回调
        Action OnRestoreFinish;//请求Restore成功回调
        Action OnIAPFail;//IAP失败回调
        bool IsPurchase;//当ProcessPurchase被执行的时候是用户充值还是其他原因如断网导致IAP支付回调无法立即执行导致调用ProcessPurchase

        /// <summary>
        /// products maps each product id to its type. Initialization finishes asynchronously
        /// through OnInitialized or OnInitializeFailed, so Controller stays null until then.
        /// </summary>
        public void init(Dictionary<string, ProductType> products, Action<string> configAfterRestore) {
            ConfigAfterRestore = configAfterRestore;
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (string id in products.Keys) {
                builder.AddProduct(id, products[id]);
            }
            UnityPurchasing.Initialize(this, builder);
        }
        /// <summary>
        /// Checks the stored references rather than the Initialized flag; both are set together in
        /// OnInitialized.
        /// </summary>
        public bool IsInitialized() {
            return this.Controller != null && this.Extensions != null;
        }
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
            Debug.Log("IAPManager OnInitialized");
            Initialized = true;
            Controller = controller;
            Extensions = extensions;
        }
        public void OnInitializeFailed(InitializationFailureReason error) {
            Debug.Log("IAPManager OnInitializeFailed " + error.ToString());
        }
        public void OnPurchaseFailed(Product product, PurchaseFailureReason p) {
            Debug.Log("IAPManager OnPurchaseFailed " + product + " " + p.ToString());
            // The callback is cleared after it runs so a later failure cannot call it a second
            // time.
            if (OnIAPFail != null) {
                OnIAPFail();
                OnIAPFail = null;
            }
        }
        /// <summary>
        /// Returning Complete tells the store that this transaction is finished and need not be
        /// delivered again.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
            Debug.Log("IAPManager ProcessPurchase " + e.purchasedProduct.definition.id);
            // IsPurchase is set only by iap, so a delivery without a pending purchase is treated
            // as a restore and goes to restoreFinish.
            if (IsPurchase) {
                IsPurchase = false;
                if (OnIAPSuccess != null) {
                    OnIAPSuccess();
                    OnIAPSuccess = null;
                }
            } else {
                restoreFinish(e.purchasedProduct.definition.id);
            }
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Controller must already be set by OnInitialized. Each call replaces any earlier
        /// callbacks, and if the product is missing or not purchasable only a log line is written
        /// and neither callback runs.
        /// </summary>
        public void iap(string id, Action onIAPSuccess, Action onIAPFail) {
            Debug.Log("IAPManager iap " + id);
            OnIAPSuccess = onIAPSuccess;
            OnIAPFail = onIAPFail;
            IsPurchase = true;
            Product product = Controller.products.WithID(id);
            if (product != null && product.availableToPurchase) {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                Controller.InitiatePurchase(product);
            } else {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }

        //请求restore 恢复历史已购内容（商品类型不是Consumable的）
        public void restore(Action onRestoreFinish) {
            OnRestoreFinish = onRestoreFinish;
            // Restored purchases reach ProcessPurchase one by one; result only says whether the
            // request succeeded, and OnRestoreFinish runs in both cases.
            Extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => {               
                if (result) {
                    Debug.Log("IAPManager restore success");
                } else {
                    Debug.Log("IAPManager restore fail");
                }
                if (OnRestoreFinish != null) {
                    OnRestoreFinish();
                    OnRestoreFinish = null;
                }
            });
        }

        /// <summary>
        /// Forwards each restored product id to the callback given to init, if one was given.
        /// </summary>
        public void restoreFinish(string id) {            
            Debug.Log("IAPManager onRestoreFinish " + id);
            if (ConfigAfterRestore != null) {
                ConfigAfterRestore(id);
            }
        }
    }
}
