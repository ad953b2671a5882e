/*
 * Holds a display name that can be set only once: the first non-empty value sticks, and an unset
 * name reads as null.
 */
using IXVEVO.SecurityDashboard.Sdk.Services; 

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public sealed class SuiteDisplayNameProvider : ISuiteDisplayNameProvider
    {
        public string SuiteDisplayName
        {
            get
            {
                return string.IsNullOrEmpty(_suiteDisplayName) ? null : _suiteDisplayName;
            }

            set
            {
                // Null or empty values never overwrite the field, and once a value is set the
                // field is non-empty, so later sets are ignored.
                _suiteDisplayName = _suiteDisplayName?.Length == 0 && value?.Length > 0 ? value : _suiteDisplayName;
            }
        }

        private string _suiteDisplayName = string.Empty;
    }
}
