/*
 * Unit checks that need no box: how VelrilinBoxException builds its message from error traces, how
 * Retry.Do retries and collects failures, and how ResourceUtil lets App.config override resx
 * values.
 */
using System;
using System.Collections.Generic;
using TiAssist.Core.Connector;
using TiAssist.Core.Model;
using TiAssist.Core.Utils;
using Xunit;

namespace TiAssist.Core.Tests
{
    public class RuleTests
    {
        [Fact]
        public void BoxExceptionMessageIsBuiltFromTraces()
        {
            var error = new JsonErrorResponse
            {
                TRACES = new List<JsonErrorTraceEntry>
                {
                    new JsonErrorTraceEntry { code = 4001, msg = "Ungültige Eingabe" },
                    new JsonErrorTraceEntry { code = 20011, msg = "contract invalid" }
                }
            };

            // Entries are joined with \r\n as "[code] msg"; for 20011 the box's text is replaced
            // by a German message, while 4001 keeps its own.
            Assert.Equal("[4001] Ungültige Eingabe\r\n[20011] Prüfung der Vertragsnummer nicht erfolgreich!", new VelrilinBoxException(error).Message);
            // An empty TRACES list gives an empty message, whereas a null TRACES or a null
            // response gives the generic text.
            Assert.Equal("", new VelrilinBoxException(new JsonErrorResponse { TRACES = new List<JsonErrorTraceEntry>() }).Message);
            Assert.Equal("Ein unbekannter Fehler ist aufgetreten.", new VelrilinBoxException(new JsonErrorResponse()).Message);
            Assert.Equal("Ein unbekannter Fehler ist aufgetreten.", new VelrilinBoxException(null).Message);
        }

        [Fact]
        public void RetryStopsAtFirstSuccessAndAggregatesEveryFailure()
        {
            int calls = 0;
            // The first call throws and the second returns calls, which is 2, so Retry.Do stops at
            // the first success.
            Assert.Equal(2, Retry.Do(() => ++calls < 2 ? throw new InvalidOperationException("erst") : calls, TimeSpan.Zero));
            Assert.Equal(2, calls);

            calls = 0;
            // Every call throws; Retry.Do stops after 3 tries and throws an AggregateException
            // holding all three failures.
            var aggregate = Assert.Throws<AggregateException>(() => Retry.Do(() => { calls++; throw new InvalidOperationException("Versuch " + calls); }, TimeSpan.Zero));
            Assert.Equal(3, calls);
            Assert.Equal(3, aggregate.InnerExceptions.Count);
            // GetAllMessages joins the inner messages with " | " in the order of the calls.
            Assert.Equal("Versuch 1 | Versuch 2 | Versuch 3", aggregate.GetAllMessages());
        }

        [Fact]
        public void AppSettingsOverrideResourceValues()
        {
            // App.config of the tests sets ManagementWebPage; InitUriSuffix comes from the resx.
            Assert.Equal("/management/init", ResourceUtil.GetExp(() => TiAssistCore.InitUriSuffix));
            Assert.Equal("/override/", ResourceUtil.GetExp(() => TiAssistCore.ManagementWebPage));
            // Looking up by key name gives the same overridden value as the expression form.
            Assert.Equal("/override/", ResourceUtil.Get("ManagementWebPage"));
        }
    }
}
