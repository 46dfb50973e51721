/*
 * Declares the payment manager contract: initialize with a completion callback, register products,
 * buy consumables, toggle sandbox mode, and receive restored purchases and the price table through
 * callbacks.
 */
using System;
using System.Collections.Generic;

namespace com.norriria.gameworks
{
    public interface IPaymentMgr
    {
        void Init(Action onInitCallback);

        void AddProducts(GameStoreProduct product);

        void SetEnvironment();

        void BuyConsumable(GameStorePurchaserOptions option);

        void RestorePurchases(Action<string[]> p);

        void EnablePaymentSandbox(bool value);
        void GetPriceTable(Action<string> onPriceTableGetcallback);

        Dictionary<string, GameStoreProduct> GetProductDictionary();
    }
}
