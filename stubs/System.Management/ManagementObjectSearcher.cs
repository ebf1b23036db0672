// Stand-in for the WMI service (see WmiHost.cs): WQL queries over the in-memory repository.
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectCollection : IEnumerable
    {
        readonly List<ManagementBaseObject> _Objects;

        internal ManagementObjectCollection(List<ManagementBaseObject> objects)
        {
            _Objects = objects;
        }

        public int Count
        {
            get { return _Objects.Count; }
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(_Objects.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            List<ManagementBaseObject>.Enumerator _Enumerator;

            internal ManagementObjectEnumerator(List<ManagementBaseObject>.Enumerator enumerator)
            {
                _Enumerator = enumerator;
            }

            public ManagementBaseObject Current
            {
                get { return _Enumerator.Current; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                return _Enumerator.MoveNext();
            }

            public void Reset()
            {
                throw new NotSupportedException();
            }

            public void Dispose()
            {
                _Enumerator.Dispose();
            }
        }
    }

    /// <summary>
    /// Answers "SELECT * FROM class" and "SELECT * FROM class WHERE prop = 'value'", where the
    /// value escapes a quote or a backslash with a backslash; values compare ignoring case, as in
    /// WQL.
    /// </summary>
    public class ManagementObjectSearcher
    {
        static readonly Regex Select = new Regex(
            @"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s*=\s*'((?:[^'\\]|\\.)*)')?\s*$",
            RegexOptions.IgnoreCase);

        readonly string _Query;

        public ManagementObjectSearcher(string scope, string queryString)
        {
            _Query = queryString;
        }

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
            : this(query)
        {
        }

        public ManagementObjectSearcher(ObjectQuery query)
        {
            _Query = query.QueryString;
        }

        /// <summary>
        /// Only SELECT * FROM one class, with at most one equality test, is parsed here. A property
        /// list, another operator or an AND throws InvalidQuery, whereas the real searcher hands
        /// any WQL to WMI to run.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            Match match = Select.Match(_Query);
            if (!match.Success)
            {
                throw new ManagementException(ManagementStatus.InvalidQuery);
            }
            List<ManagementBaseObject> found = WmiHost.Instances(match.Groups[1].Value);
            if (match.Groups[2].Success)
            {
                string property = match.Groups[2].Value;
                string value = Regex.Replace(match.Groups[3].Value, @"\\(.)", "$1");
                found = found.FindAll(delegate (ManagementBaseObject obj)
                {
                    object actual;
                    try
                    {
                        actual = obj[property];
                    }
                    catch (ManagementException)
                    {
                        return false;
                    }
                    return actual != null && string.Equals(actual.ToString(), value, StringComparison.OrdinalIgnoreCase);
                });
            }
            return new ManagementObjectCollection(found);
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        public string QueryString { get; set; }
    }

    public class WqlObjectQuery : ObjectQuery
    {
        public WqlObjectQuery(string query)
            : base(query)
        {
        }
    }

    /// <summary>
    /// The repository keeps one namespace, so a scope is ignored.
    /// </summary>
    public class ManagementScope
    {
        public ManagementScope(string path, ConnectionOptions options)
        {
        }

        /// <summary>
        /// Connect does nothing here, whereas the real method connects to the namespace on the
        /// scope's path and throws when it cannot.
        /// </summary>
        public void Connect()
        {
        }
    }

    public class ConnectionOptions
    {
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementException : SystemException
    {
        internal ManagementException(ManagementStatus errorCode)
            : base(errorCode.ToString())
        {
            ErrorCode = errorCode;
        }

        public ManagementStatus ErrorCode { get; private set; }
    }

    public enum ManagementStatus
    {
        NotFound = unchecked((int)0x80041002),
        InvalidQuery = unchecked((int)0x80041017),
        InvalidMethod = unchecked((int)0x8004102E),
    }
}
