// Stands in for Xamarin.Essentials.Email and EmailMessage: prints the mail that would be composed.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine($"[email] to {string.Join(", ", message.To)}: {message.Subject} {message.Body}");
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public EmailMessage(string subject, string body, params string[] to)
        {
            Subject = subject;
            Body = body;
            To = to;
        }

        internal string Subject { get; }

        internal string Body { get; }

        internal string[] To { get; }
    }
}
