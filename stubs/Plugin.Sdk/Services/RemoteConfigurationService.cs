// Заглушка настроек SDK: JSON-файл вместо сервера настроек.
using System;
using System.IO;
using System.Reactive.Linq;
using Newtonsoft.Json;

namespace Plugin.Sdk.Services
{
    public sealed class RemoteConfigurationService<T>
    {
        private readonly string _path;

        public RemoteConfigurationService(string path)
        {
            _path = path;
            Changed = Observable.Interval(TimeSpan.FromSeconds(1))
                                .Select(_ => File.GetLastWriteTimeUtc(_path))
                                .DistinctUntilChanged()
                                .Skip(1)
                                .Select(_ => Get());
        }

        public T Get() => JsonConvert.DeserializeObject<T>(File.ReadAllText(_path));

        public IObservable<T> Changed { get; }
    }
}
