using System;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Wraps MessagingCenter and uses the message type's full name as the key. Only messages sent
    /// from the private DummySender reach these handlers, and each handler receives its recipient
    /// in place of the sender.
    /// </summary>
    public class SelmerelMessagingImplementation : ISelmerelMessaging
    {
        private readonly DummySender _sender = new DummySender();

        private class DummySender { }

        public void Register<TMessage>(Object recipient, Action<Object, TMessage> handler) where TMessage : class
        {
            MessagingCenter.Subscribe<DummySender, TMessage>(recipient, typeof(TMessage).FullName, (s, m) => { handler(recipient, m); }, null);
        }

        public void Send<TMessage>(TMessage message) where TMessage : class
        {
            MessagingCenter.Send(this._sender, typeof(TMessage).FullName, message);
        }

        public void Unregister<TMessage>(Object recipient) where TMessage : class
        {
            MessagingCenter.Unsubscribe<DummySender, TMessage>(recipient, typeof(TMessage).FullName);
        }
    }
}
