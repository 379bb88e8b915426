// Stand-in for the fingerprint reader plugin. The reader is a device: whether it exists and how
// each scan ends are settings of the stand-in.
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public enum FingerprintAvailability
    {
        Available,
        NoSensor,
        NoFingerprint
    }

    public enum FingerprintAuthenticationResultStatus
    {
        Succeeded,
        Failed,
        Canceled
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public string ErrorMessage { get; set; }
    }

    public interface IFingerprint
    {
        Task<FingerprintAvailability> GetAvailabilityAsync();
        Task<FingerprintAuthenticationResult> AuthenticateAsync(string reason);
    }
}

namespace Plugin.Fingerprint
{
    public class FingerprintReader : IFingerprint
    {
        /// <summary>
        /// Whether the phone has a reader with enrolled fingers.
        /// </summary>
        public FingerprintAvailability Availability { get; set; } = FingerprintAvailability.NoSensor;

        /// <summary>
        /// How the next scans end.
        /// </summary>
        public FingerprintAuthenticationResultStatus ScanResult { get; set; } = FingerprintAuthenticationResultStatus.Canceled;

        public Task<FingerprintAvailability> GetAvailabilityAsync() => Task.FromResult(Availability);

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(string reason)
        {
            var status = Availability == FingerprintAvailability.Available ? ScanResult : FingerprintAuthenticationResultStatus.Failed;
            return Task.FromResult(new FingerprintAuthenticationResult
            {
                Status = status,
                ErrorMessage = status == FingerprintAuthenticationResultStatus.Succeeded ? null : "Fingerprint not recognized: " + status
            });
        }
    }

    public static class CrossFingerprint
    {
        public static FingerprintReader Current { get; } = new FingerprintReader();
    }
}
