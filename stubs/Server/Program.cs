// Stand-in for the ticketing backend the app talks to: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--TokenLifetime hh:mm:ss]
namespace FenleVik.Server
{
    public static class Program
    {
        public static void Main(string[] args) => ServerHost.Build(args, new ServerState()).Run();
    }
}
