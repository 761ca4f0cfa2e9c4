/*
 * Looks up settings by key, letting an appSettings entry win over the TiAssistCore resource string
 * of the same name, retries a failing call a fixed number of times with a pause between tries, and
 * doubles underscores in strings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq.Expressions;
using System.Resources;
using System.Threading;

namespace TiAssist.Core.Utils
{
    public static class ResourceUtil
    {
        public static string Get(string key)
        {
            // appsettings over resource file
            return ConfigurationManager.AppSettings[key] ?? TiAssistCore.ResourceManager.GetString(key);
        }

        public static string GetExp<T>(Expression<Func<T>> selector) where T : class
        {
            if (selector == null)
            {
                throw new ArgumentNullException(nameof(selector));
            }

            // The key is the selected member's name, so () => Foo looks up "Foo"; a body that is
            // not a plain member access fails this cast.
            var key = ((MemberExpression)selector.Body).Member.Name;

            // appsettings over resource file
            var value = ConfigurationManager.AppSettings[key] ?? TiAssistCore.ResourceManager.GetString(key);
            return value;
        }
    }

    public static class Retry
    {
        public static void Do(Action action, TimeSpan retryInterval, int maxAttemptCount = 3)
        {
            // Wrapping the action to return null lets both overloads share one retry loop.
            Do<object>(() =>
            {
                action();
                return null;
            }, retryInterval, maxAttemptCount);
        }

        /// <summary>
        /// Returns the first successful result; with 3 attempts and a 2s interval, up to two sleeps
        /// (4s) happen. If every attempt fails, all exceptions are thrown together in order; a
        /// count of 0 or less throws an empty AggregateException without running the action.
        /// </summary>
        public static T Do<T>(Func<T> action, TimeSpan retryInterval, int maxAttemptCount = 3)
        {
            var exceptions = new List<Exception>();

            for (var attempted = 0; attempted < maxAttemptCount; attempted++)
            {
                try
                {
                    if (attempted > 0)
                    {
                        Thread.Sleep(retryInterval);
                    }

                    return action();
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            throw new AggregateException(exceptions);
        }
    }

    public static class StringUtils
    {
        public static string ToDoubleUnderscore(this string source)
        {
            // "a_b" becomes "a__b".
            return source.Replace("_", "__");
        }
    }
}
