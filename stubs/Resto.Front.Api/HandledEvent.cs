// Заглушка API кассы iikoFront.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;

namespace Resto.Front.Api
{
    public sealed class HandledEvent<T>
    {
        private readonly List<Func<T, bool>> _handlers = new List<Func<T, bool>>();

        public IDisposable Subscribe(Func<T, bool> handler)
        {
            _handlers.Add(handler);
            return Disposable.Create(() => _handlers.Remove(handler));
        }

        public bool Raise(T value) => _handlers.ToList().Any(handler => handler(value));
    }
}
