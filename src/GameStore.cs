/*
 * Custom Unity IAP store that only keeps the callback it is given. Product retrieval, purchase and
 * transaction finishing do nothing.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using System.Collections.ObjectModel;

public class GameStore : IStore
{
    IStoreCallback callback;

    public void Initialize(IStoreCallback callback)
    {
        this.callback = callback;
    }
    //获取商品
    public void RetrieveProducts(ReadOnlyCollection<ProductDefinition> products)
    {
    }

    public void Purchase(ProductDefinition product, string developerPayload)
    {
    }

    public void FinishTransaction(ProductDefinition product, string transactionId)
    {
    }
}
