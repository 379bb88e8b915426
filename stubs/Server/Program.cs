// Runs the hospital web API stand-in on this machine: dotnet run --project stubs/Server [url]
// (by default http://localhost:5080, where the app looks for it).
namespace ElvaRa.Server
{
    static class Program
    {
        static void Main(string[] args)
        {
            Api.Create(args.Length > 0 ? args[0] : "http://localhost:5080").Run();
        }
    }
}
