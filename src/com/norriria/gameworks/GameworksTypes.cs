namespace com.norriria.gameworks
{
    /// <summary>
    /// Store product named by IPaymentMgr.
    /// </summary>
    public class GameStoreProduct
    {
    }

    /// <summary>
    /// Purchase options named by IPaymentMgr.BuyConsumable.
    /// </summary>
    public class GameStorePurchaserOptions
    {
    }

    /// <summary>
    /// Banner listener named by IGameworksAdTemplate.SetBannerListener.
    /// </summary>
    public interface IGameworksAdBannerListener
    {
    }

    /// <summary>
    /// Banner position named by IGameworksAdTemplate.SetBannerLayout.
    /// </summary>
    public enum GameworksAdBannerGravity
    {
    }
}
