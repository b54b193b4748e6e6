using System;

namespace JaldaLin
{
    public interface ISelmerelMessaging
    {
        void Register<TMessage>(Object recipient, Action<Object, TMessage> handler) where TMessage : class;

        void Send<TMessage>(TMessage message) where TMessage : class;

        void Unregister<TMessage>(Object recipient) where TMessage : class;
    }
}
