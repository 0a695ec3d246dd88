namespace Evritro.IdentityModel.ForwardedHeader
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// HTTP 1.1. "Forwarded:" header
    /// </summary>
    public class Forwarded : ICollection<Forwarder>
    {
        /// <summary>
        /// Represents the "Forwarded" header
        /// </summary>
        public const string HeaderName = "forwarded";

        /// <summary>
        /// Forwarder set
        /// </summary>
        readonly ICollection<Forwarder> _forwarders;

        /// <summary>
        /// Creates a <seealso cref="Forwarded"/> instance with no entries
        /// </summary>
        /// <param name="options"><seealso cref="ForwardedOptions"/></param>
        public Forwarded(ForwardedOptions options) : this("", options)
        { }

        /// <summary>
        /// Creates a <seealso cref="Forwarded"/> instance from a header string. Format
        /// is of http://tools.ietf.org/html/rfc7239#section-5.1
        /// </summary>
        /// <param name="forwarded"></param>
        /// <param name="options"><seealso cref="ForwardedOptions"/></param>
        public Forwarded(string forwarded, ForwardedOptions options) : this(Split(forwarded).Reverse().ToArray(), options)
        { }

        /// <summary>
        /// Creates a <seealso cref="Forwarded"/> instance from a header string. Format
        /// is of http://tools.ietf.org/html/rfc7239#section-5.1
        /// </summary>
        /// <param name="forwarded">Array of "Forwarded" pair header values</param>
        /// <param name="options"><seealso cref="ForwardedOptions"/></param>
        private Forwarded(string[] forwarded, ForwardedOptions options)
        {
            // Split never returns null, so a blank header reaches this point as an empty array and
            // gives an empty collection rather than this exception.
            if (forwarded == null)
            {
                throw new ArgumentNullException(Forwarded.HeaderName);
            }

            if (options == null)
            {
                throw new ArgumentNullException("options");
            }


            // Entries were reversed by the public constructor, so Take keeps the last N entries of
            // the header. For "for=a, for=b, for=c" with a limit of 2, the list holds for=c then
            // for=b.
            if (options.ForwardLimit.HasValue)
            {
                // A limit of zero or below leaves no entries, since Take returns nothing for such
                // counts.
                if (forwarded.Length > options.ForwardLimit.Value)
                {
                    forwarded = forwarded.Take(options.ForwardLimit.Value).ToArray();
                }
            }

            // Every entry is parsed now, so one malformed entry makes the whole constructor throw
            // a FormatException. ToList keeps the collection mutable.
            _forwarders = forwarded.Select(f => new Forwarder(f)).ToList();
        }

        /// <summary>
        /// Parses the instance "comma-separated-values" case-insensitive into a collection of
        /// string
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>Sequence of parsed unquoted values</returns>
        private static string[] Split(string value)
        {
            var list = new List<string>();
            // Null, empty or whitespace-only input gives an empty array and therefore an empty
            // collection.
            if (string.IsNullOrWhiteSpace(value))
            {
                return list.ToArray();
            }

            try
            {
                // A value that starts with a double quote is captured without its quotes, and
                // commas inside it do not split it. Doubled "" inside such a value are kept as
                // they are. Any other value runs to the next comma and keeps trailing spaces.
                var regex = new Regex(@"
                        # Parse CSV line. Capture next value in named group: 'val'
                        \s*                      # Ignore leading whitespace.
                        (?:                      # Group of value alternatives.
                          ""                     # Either a double quoted string,
                          (?<val>                # Capture contents between quotes.
                            [^""]*(""""[^""]*)*  # Zero or more non-quotes, allowing 
                          )                      # doubled "" quotes within string.
                          ""\s*                  # Ignore whitespace following quote.
                        |  (?<val>[^,]*)         # Or... zero or more non-commas.
                        )                        # End value alternatives group.
                        (?:,|$)                  # Match end is comma or EOS",
                        RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace);

                // The pattern can match an empty string at the end of the input. Empty and
                // whitespace-only values are dropped, so "for=a,,for=b" yields two entries.
                for (var m = regex.Match(value); m.Success; m = m.NextMatch())
                {
                    string v = m.Groups["val"].Value;
                    if (!string.IsNullOrWhiteSpace(v))
                    {
                        list.Add(v);
                    }
                }
            }
            catch (ArgumentException)
            {
                // Ignore the regex errors
            }


            return list.ToArray();
        }

        /// <summary>
        /// Formats the "Forwarded" header value
        /// </summary>
        /// <returns>String representation of the Forwarded header values</returns>
        public override string ToString()
        {
            // Entries are joined in stored order, which is the reverse of the parsed header:
            // "for=a, for=b" formats as "for=b, for=a".
            return string.Join(", ", _forwarders.Select(f => f.ToString()).ToArray());
        }

        public IEnumerator<Forwarder> GetEnumerator()
        {
            return _forwarders.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _forwarders.GetEnumerator();
        }

        public void Add(Forwarder item)
        {
            _forwarders.Add(item);
        }

        public void Clear()
        {
            _forwarders.Clear();
        }

        public bool Contains(Forwarder item)
        {
            return _forwarders.Contains(item);
        }

        /// <summary>
        /// Copies to an array
        /// </summary>
        /// <param name="array"><seealso cref="Forwarder"/> array</param>
        /// <param name="arrayIndex">Initial array offset</param>
        public void CopyTo(Forwarder[] array, int arrayIndex)
        {
            _forwarders.CopyTo(array, arrayIndex);
        }

        public bool Remove(Forwarder item)
        {
            return _forwarders.Remove(item);
        }

        /// <summary>
        /// Returns the current collection count
        /// </summary>
        public int Count { get { return _forwarders.Count; } }

        /// <summary>
        /// This reports the state of the inner list, which is built by ToList, so it is false.
        /// </summary>
        public bool IsReadOnly { get { return _forwarders.IsReadOnly; } }

        /// <summary>
        /// Collection of certified "Forwarded" parameter names
        /// 
        ///   https://www.iana.org/assignments/forwarded/forwarded.xhtml
        /// </summary>
        public static class ParameterNames
        {
            /// <see cref="https://tools.ietf.org/html/rfc7239#section-5.2"/>
            public const string For = "for";

            /// <see cref="https://tools.ietf.org/html/rfc7239#section-5.3"/>
            public const string Host = "host";

            /// <see cref="https://tools.ietf.org/html/rfc7239#section-5.4"/>
            public const string Proto = "proto";

            /// <see cref="https://tools.ietf.org/html/rfc7239#section-5.1"/>
            public const string By = "by";
        }
    }

    /// <summary>
    /// Forwarded header processing options
    /// </summary>
    /// <see cref="http://tools.ietf.org/html/rfc7239#section-5.2"/>
    public class ForwardedOptions
    {
        /// <summary>
        /// "Forwarded" headers will be rejected with the internal or external server
        /// URI maps don't match up (as far as they can).
        /// </summary>
        public bool RequireSymmetry { get; set; }

        /// <summary>
        /// Supply a value that the maximum number of headers that will be processed (in
        /// FIFO order). Use this to prevent processing expensive header sets.
        /// </summary>
        public int? ForwardLimit { get; set; }
    }
}
