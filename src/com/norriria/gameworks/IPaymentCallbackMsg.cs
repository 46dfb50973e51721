/*
 * Exposes the text message of a payment callback through one accessor.
 */
namespace com.norriria.gameworks
{
    public interface IPaymentCallbackMsg
    {
        string GetMsg();
    }
}
