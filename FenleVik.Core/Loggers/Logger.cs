using System.Collections.Generic;

namespace FenleVik.Core.Loggers
{
    /// <summary>
    ///     Named logger, writing through the ILog instances of its configuration.
    /// </summary>
    public class Logger
    {
        private readonly IList<ILog> logs;

        public Logger(string name, IList<ILog> logs)
        {
            this.logs = logs;
            foreach (var log in logs)
            {
                log.SetName(name);
            }
        }
    }
}
