// Stand-in for the OneSignal push SDK. No push service is reached: the device's player id is a
// setting of the stand-in, new for each run unless set.
using System;
using System.Threading.Tasks;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal.Abstractions
{
    public class IdsAvailable
    {
        public string PlayerId { get; set; }
    }

    public interface IOneSignal
    {
        Task<IdsAvailable> IdsAvailableAsync();
    }
}

namespace Com.OneSignal
{
    public class OneSignal : IOneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();

        public string PlayerId { get; set; } = Guid.NewGuid().ToString();

        public Task<IdsAvailable> IdsAvailableAsync()
        {
            return Task.FromResult(new IdsAvailable { PlayerId = PlayerId });
        }
    }
}
