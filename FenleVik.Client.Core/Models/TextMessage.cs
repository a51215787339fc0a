/*
 * Immutable text content and its sender, both strings set once by the constructor.
 */
namespace FenleVik.Client.Core.Models
{
    public class TextMessage
    {
        public TextMessage(string sender, string content)
        {
            Sender = sender;
            Content = content;
        }

        public string Content { get; }
        public string Sender { get; }
    }
}
