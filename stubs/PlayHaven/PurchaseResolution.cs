// Stand-in for the PlayHaven SDK's purchase-resolution values (how a content-unit purchase ended).
namespace PlayHaven
{
    public enum PurchaseResolution
    {
        Buy,
        Cancel,
        Error
    }
}
