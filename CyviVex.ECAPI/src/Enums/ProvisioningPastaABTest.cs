/*
 * A single Pasta A/B test case, PostMomSignup, with value 0.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ProvisioningPastaABTest : int
    {
        PostMomSignup,
    }
}
