// Stands in for the ModernHttpClient package: the native HTTP stack is the plain .NET HttpClientHandler here.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
    }
}
