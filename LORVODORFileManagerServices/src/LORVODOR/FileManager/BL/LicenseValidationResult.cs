/*
 * Carries a licence check's status with its message text, id, code and an optional expiry.
 */
using System;

namespace LORVODOR.FileManager.BL
{
    public class LicenseValidationResult
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public LicenseStatus Status { get; set; }
        public string Result { get; set; }
        public DateTime? Expiry { get; set; }
    }
}
