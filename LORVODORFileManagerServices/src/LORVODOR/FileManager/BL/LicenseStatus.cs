/*
 * Outcome of a licence check: invalid, active or machine not registered.
 */
namespace LORVODOR.FileManager.BL
{
    public enum LicenseStatus
    {
        Invalid,
        Active,
        MachineNotRegistered
    }
}
