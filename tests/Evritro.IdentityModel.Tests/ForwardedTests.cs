/*
 * Checks that a Forwarded header value is split into entries at commas and into parameters at
 * semicolons, and that entries are stored last-first. It also covers the forward limit, format
 * errors, and building or editing a single Forwarder by its properties, its indexer and Add.
 */
using System;
using System.Linq;
using Evritro.IdentityModel.ForwardedHeader;
using Xunit;

namespace Evritro.IdentityModel.Tests
{
    public class ForwardedTests
    {
        [Fact]
        public void HeaderIsParsedIntoEntriesStoredLastFirst()
        {
            // Parameter names are matched without regard to case, so For is read as for. A quoted
            // value keeps its quotes.
            var forwarded = new Forwarded("for=\"[2001:db8:cafe::17]:4711\";proto=https, For=192.0.2.60;by=_proxy", new ForwardedOptions());

            Assert.Equal(2, forwarded.Count);
            // First() is the last entry of the header, because entries are stored in reverse.
            var last = forwarded.First();
            Assert.Equal("192.0.2.60", last.For);
            Assert.Equal("_proxy", last.By);
            var first = forwarded.Last();
            Assert.Equal("\"[2001:db8:cafe::17]:4711\"", first.For);
            Assert.Equal("https", first.Proto);
        }

        [Fact]
        public void ForwardLimitKeepsTheLastEntriesAndToStringWritesStoredOrder()
        {
            // With a limit of 2 and three entries, a is dropped and c, b remain. ToString writes
            // them in stored order, joined by a comma and a space.
            var forwarded = new Forwarded("for=a, for=b, for=c", new ForwardedOptions { ForwardLimit = 2 });

            Assert.Equal("for=c, for=b", forwarded.ToString());
            // A header of only whitespace gives no entries.
            Assert.Empty(new Forwarded(" ", new ForwardedOptions()));
        }

        [Fact]
        public void MalformedSegmentOrRepeatedTokenThrowsFormatException()
        {
            Assert.Throws<FormatException>(() => new Forwarded("for=a b", new ForwardedOptions()));
            // A name repeated within one entry is refused, just like a space inside a value.
            Assert.Throws<FormatException>(() => new Forwarded("for=a;proto=http;for=b", new ForwardedOptions()));
        }

        [Fact]
        public void ForwarderIsBuiltAndEdited()
        {
            var forwarder = new Forwarder { For = "client", Proto = "https", Host = "example.com", By = "_edge" }
                .SetForwarderType(PidConstants.ForwardedForTypes.Mfp);

            Assert.Equal("mfp", forwarder.GetFowarderType());
            Assert.Equal("example.com", forwarder["HOST"]);
            Assert.Equal(
                new[] { "by=_edge", "for=client", "host=example.com", "proto=https", "type=mfp" },
                forwarder.ToString().Split(';').OrderBy(p => p));
        }

        [Fact]
        public void TokensIgnoreCaseBlankValuesRemoveAndAddRefusesARepeat()
        {
            var forwarder = new Forwarder("for=a;proto=http");

            forwarder["FOR"] = "b";
            Assert.Equal("b", forwarder.For);
            Assert.Equal(2, forwarder.Count);

            // Setting a blank value removes the parameter, so the count drops from 2 to 1.
            forwarder.Proto = " ";
            Assert.Null(forwarder.Proto);
            Assert.Single(forwarder);

            // Add refuses a name that is already present, even in another case.
            Assert.Throws<ArgumentException>(() => forwarder.Add(new ForwarderParameter("For", "c")));
        }
    }
}
