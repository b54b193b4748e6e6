using System;
using Microsoft.Extensions.DependencyInjection;

namespace JaldaLin
{
    /// <summary>
    /// The app's services, as AppInit and the platform registered them.
    /// </summary>
    public class SelmerelContainer
    {
        private readonly IServiceProvider _provider;

        private SelmerelContainer(IServiceProvider provider)
        {
            _provider = provider;
        }

        public static SelmerelContainer Current { get; private set; }

        public static void Setup2(IServiceProvider provider)
        {
            Current = new SelmerelContainer(provider);
        }

        public T Resolve<T>()
        {
            return _provider.GetRequiredService<T>();
        }
    }
}
