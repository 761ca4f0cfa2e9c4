using System;
using System.Collections.Generic;

namespace TiAssist.Core.Utils
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Logs the exception with the place it came from; callers go on after it.
        /// </summary>
        public static void Handle(this Exception ex, string context)
        {
            Logger.Error(context, ex);
        }

        /// <summary>
        /// The messages of the exception, of every aggregated and of every inner exception.
        /// </summary>
        public static string GetAllMessages(this Exception ex)
        {
            var messages = new List<string>();
            Collect(ex, messages);
            return string.Join(" | ", messages);
        }

        private static void Collect(Exception ex, List<string> messages)
        {
            if (ex == null)
            {
                return;
            }

            var aggregate = ex as AggregateException;
            if (aggregate != null)
            {
                foreach (var inner in aggregate.InnerExceptions)
                {
                    Collect(inner, messages);
                }
                return;
            }

            messages.Add(ex.Message);
            Collect(ex.InnerException, messages);
        }
    }
}
