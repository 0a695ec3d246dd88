namespace Evritro.IdentityModel.ForwardedHeader
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// "forwarded:" support
    /// </summary>
    /// <example>Forwarded: for="192.0.2.43:47011";proto=http;by=_hidden</example>
    public class Forwarder : ICollection<ForwarderParameter>
    {
        /// <summary>
        /// Key/value hashset
        /// </summary>
        readonly HashSet<ForwarderParameter> _parameters;

        /// <summary>
        /// Creates an empty instance.
        /// </summary>
        public Forwarder()
        {
            // The comparer keys pairs by token without regard to case, so "For" and "for" occupy
            // the same slot.
            this._parameters = new HashSet<ForwarderParameter>(ForwarderParameterComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Needs to be of the form: " by= IDENTIFIER | \"[\" IPv6ADDRESS \"]\" (':' PORT)? "
        /// where by is: _gazonk | unknown | 192.168.56.220:80 | [fe80::1e7d:cfa:16d5:3816]:2022
        /// See http://tools.ietf.org/html/rfc7239#section-6
        /// </summary>
        public Forwarder(string value)
        {
            // A null value throws. An empty string gives an empty set because Parse drops empty
            // segments.
            this._parameters = Parse(value ?? throw new ArgumentNullException("value"));
        }

        /// <summary>
        /// Parses "Forwarded" pair value
        /// </summary>
        /// <param name="forwardedPair"><seealso cref="Forwarder"/> header value to parse</param>
        /// <returns>HashSet of pair values</returns>
        private static HashSet<ForwarderParameter> Parse(string forwardedPair)
        {
            // A token is a run of the listed token characters. A value is either such a token, a
            // double-quoted string or a backslash sequence.
            const string _pattern =
@"(?<param>[-!#$%&'*+.^_`|~0-9a-zA-Z]+)\s*=\s*(?<tokenOrQstring>(?<token>[-!#$%&'*+.^_`|~0-9a-zA-Z]+)|((?<qstring>""[\w\t\'\s#-\[!\]-\`~\{-\}]*"")|(?<quotedPair>\\[!-~\t\s]+)))";

            // Empty segments, such as those from ";;" or a trailing ";", are dropped. Each segment
            // is trimmed so that surrounding spaces do not fail the full-length check below.
            var stmts = forwardedPair
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim());

            var found = new List<ForwarderParameter>();


            foreach (var stmt in stmts)
            {
                var matches = Regex.Matches(stmt, _pattern, RegexOptions.ExplicitCapture);

                // The match must cover the whole segment exactly once, so trailing text such as
                // "proto=http x" is rejected instead of being ignored.
                if (matches.Count != 1 || matches[0].Length != stmt.Length)
                {
                    throw new FormatException("Malformed forwarded encountered, malformed segment = " + stmt);
                }

                string token = matches[0].Groups["param"].Value;
                if (string.IsNullOrWhiteSpace(token))
                {
                    throw new FormatException("Empty forwarded-pair token encountered for token-value pair " + stmt);
                }

                // For a quoted value the capture includes the quote characters, so for="_mdn" is
                // stored as "_mdn" with the quotes.
                string value = matches[0].Groups["tokenOrQstring"].Value;
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new FormatException("Empty forwarded-pair value encountered for token " + token);
                }

                found.Add(new ForwarderParameter(token, value));
            }


            // A token repeated in any letter case fails the whole entry rather than letting
            // one value win.
            var duplicates = found.GroupBy(x => x.Token, StringComparer.OrdinalIgnoreCase).Where(g => g.Count() > 1).Select(x => x.Key).ToList();
            if (duplicates.Any())
            {
                throw new FormatException("Duplicate key-value pair found in fields " + string.Join(",", duplicates));
            }

            // This set uses the same token comparer as the empty constructor, so later Add and Set
            // calls behave the same for parsed and built instances.
            return new HashSet<ForwarderParameter>(found, ForwarderParameterComparer.OrdinalIgnoreCase);
        }

        /// <returns>The pairs joined by ";"; an empty string if there are none.</returns>
        public override string ToString()
        {
            // HashSet does not define an enumeration order, so pairs may come out in a different
            // order than they were parsed.
            return string.Join(";", _parameters.Select(e => e.ToString()).ToArray());
        }

        /// <summary>
        /// Index access for token key/value pair
        /// </summary>
        public string this[string key]
        {
            get
            {
                var value = Get(key);
                // A key that is absent returns null rather than throwing.
                return value != null ? value.Value : null;
            }
            set
            {
                // Assigning null or whitespace removes the key. See Set.
                Set(new ForwarderParameter(key, value));
            }
        }

        /// <summary>
        /// Indicates the browser identifier.
        /// </summary>
        /// <example>for="_mdn"</example>
        public string For
        {
            get
            {
                var value = Get(Forwarded.ParameterNames.For);
                return value != null ? value.Value : null;
            }
            set
            {
                Set(Forwarded.ParameterNames.For, value);
            }
        }

        /// <summary>
        /// Indicates request source proto. May be "http" or "https"
        /// </summary>
        /// <example>proto=https</example>
        public string Proto
        {
            get
            {
                var value = Get(Forwarded.ParameterNames.Proto);
                return value != null ? value.Value : null;
            }
            set
            {
                Set(Forwarded.ParameterNames.Proto, value);
            }
        }

        /// <summary>
        /// Indicates the host request.
        /// </summary>
        /// <example>host="developer.mozilla.org"</example>
        public string Host
        {
            get
            {
                var value = Get(Forwarded.ParameterNames.Host);
                return value != null ? value.Value : null;
            }
            set
            {
                Set(Forwarded.ParameterNames.Host, value);
            }
        }

        /// <summary>
        /// how the service is known to server
        /// </summary>
        public string By
        {
            get
            {
                var value = Get(Forwarded.ParameterNames.By);
                return value != null ? value.Value : null;
            }
            set
            {
                Set(Forwarded.ParameterNames.By, value);
            }
        }

        internal ForwarderParameter Get(string key)
        {
            // The set holds at most one pair per token ignoring case, so SingleOrDefault cannot
            // find two matches.
            return this._parameters.SingleOrDefault(p => StringComparer.OrdinalIgnoreCase.Equals(key, p.Token));
        }

        internal void Set(string key, string value)
        {
            Set(new ForwarderParameter(key, value));
        }

        internal void Set(ForwarderParameter value)
        {
            // Contains compares tokens only, so the old pair is removed whatever its value.
            // Without this step Add would throw on an existing token.
            if (Contains(value))
            {
                Remove(value);
            }

            // A null or blank value leaves the key removed, so setting an empty value deletes the
            // pair.
            if (!value.IsNullOrEmpty())
            {
                Add(value);
            }
        }

        public IEnumerator<ForwarderParameter> GetEnumerator()
        {
            return this._parameters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this._parameters.GetEnumerator();
        }

        public void Add(ForwarderParameter item)
        {
            // Add never replaces an existing token, compared without regard to case. Use Set or
            // the indexer to overwrite one.
            if (!this._parameters.Add(item))
            {
                throw new ArgumentException("An entry with the same key already exists.");
            }
        }

        public void Clear()
        {
            this._parameters.Clear();
        }

        public bool Contains(ForwarderParameter item)
        {
            return this._parameters.Contains(item);
        }

        /// <summary>
        /// Copies to an array
        /// </summary>
        /// <param name="array"><seealso cref="ForwarderParameter"/> array</param>
        /// <param name="arrayIndex">Initial array offset</param>
        public void CopyTo(ForwarderParameter[] array, int arrayIndex)
        {
            this._parameters.CopyTo(array, arrayIndex);
        }

        public bool Remove(ForwarderParameter item)
        {
            return this._parameters.Remove(item);
        }

        /// <summary>
        /// Returns the current collection count
        /// </summary>
        public int Count { get { return _parameters.Count; } }

        public bool IsReadOnly { get { return false; } }
    }
}
