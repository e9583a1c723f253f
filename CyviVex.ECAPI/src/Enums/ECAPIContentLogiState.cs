/*
 * Three content Logi states, 0 to 2, defaulting to EcapiContentLogiNoDongle.
 */
namespace CyviVex.ECAPI.Enums
{
    public enum ECAPIContentLogiState : int
    {
        EcapiContentLogiNoDongle,
        EcapiContentLogiConnected,
        EcapiContentLogiStreaming,
    }
}
