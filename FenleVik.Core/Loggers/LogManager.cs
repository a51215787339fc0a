using System;
using System.Collections.Generic;
using System.Linq;

namespace FenleVik.Core.Loggers
{
    public static class LogManager
    {
        public static LogConfiguration DefaultConfiguration { get; } = new LogConfiguration();
    }

    public class LogConfiguration
    {
        private readonly List<Func<ILog>> factories = new List<Func<ILog>>();

        public LogConfiguration AddDebugLogger()
        {
            lock (factories)
            {
                factories.Add(() => new DebugLog());
            }
            return this;
        }

        public Logger GetFor<T>()
        {
            return GetFor(typeof(T));
        }

        public Logger GetFor(Type type)
        {
            lock (factories)
            {
                return new Logger(type.FullName, factories.Select(f => f()).ToList());
            }
        }
    }
}
