/*
 * Ad consent enums: whether consent is required, the tracking authorization state, and a debug
 * geography setting; each defaults to its zero member.
 */
namespace Obneren
{
    public enum ConsentRequirementStatus
    {
        Unknown = 0,
        NotRequired = 1,
        Required = 2
    }

    public enum AuthorizationTrackingStatus
    {
        NOT_DETERMINED = 0,
        RESTRICTED = 1,
        DENIED = 2,
        AUTHORIZED = 3
    }

    public enum DebugGeography
    {
        Disabled = 0,
        EEA = 1,
        NotEEA = 2
    }
}
