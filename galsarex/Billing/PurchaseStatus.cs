/*
 * Result of a purchase lookup: starts as Unknown with no email, and SetPurchasedBy marks it
 * Purchased by the given email.
 */
namespace galsarex.Billing
{
    public class PurchaseStatus
    {
        public enum Status
        {
            Purchased, Unknown, NoHistory, CannotConnect
        }

        public Status CurrentStatus = Status.Unknown;

        public string Email;

        public void SetPurchasedBy(string email)
        {
            CurrentStatus = Status.Purchased;
            Email = email;
        }
    }
}
