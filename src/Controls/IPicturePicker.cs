using System.IO;
using System.Threading.Tasks;

namespace ElvaRa.Controls
{
    /// <summary>
    /// Lets the user pick a picture on the phone; null when none is picked.
    /// </summary>
    public interface IPicturePicker
    {
        Task<Stream> GetImageStreamAsync();
    }
}
