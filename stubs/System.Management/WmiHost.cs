// Stand-in for the WMI service, which these machines lack: an in-memory repository behind the
// System.Management calls that ConfigInfo makes. The host (a test) fills it through the real
// API's own calls (ManagementClass.CreateInstance, the indexer, Put) and answers method calls
// through WmiHost, the one class that the real assembly does not have.
using System.Collections.Generic;

namespace System.Management
{
    /// <summary>
    /// Answers a method call on an instance: takes the instance and its in-parameters, and returns
    /// the out-parameters.
    /// </summary>
    public delegate ManagementBaseObject WmiMethod(ManagementObject target, ManagementBaseObject inParameters);

    /// <summary>
    /// The repository: instances kept by class name (a derived class's instances also stand under
    /// each of its superclasses), and the methods that the host answers, by class and method name.
    /// </summary>
    public static class WmiHost
    {
        static readonly Dictionary<string, List<ManagementBaseObject>> _Instances =
            new Dictionary<string, List<ManagementBaseObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, KeyValuePair<WmiMethod, string[]>> _Methods =
            new Dictionary<string, KeyValuePair<WmiMethod, string[]>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Makes the class answer methodName with method; inParameters name its in-parameters in
        /// the order that InvokeMethod(string, object[]) fills them.
        /// </summary>
        public static void SetMethod(string className, string methodName, WmiMethod method, params string[] inParameters)
        {
            _Methods[className + "." + methodName] = new KeyValuePair<WmiMethod, string[]>(method, inParameters);
        }

        /// <summary>
        /// Empties the repository, as on a machine without any provider.
        /// </summary>
        public static void Clear()
        {
            _Instances.Clear();
            _Methods.Clear();
        }

        internal static void Put(ManagementBaseObject obj, bool isClass)
        {
            foreach (string className in obj.Derivation)
            {
                List<ManagementBaseObject> list;
                if (!_Instances.TryGetValue(className, out list))
                {
                    _Instances[className] = list = new List<ManagementBaseObject>();
                }
                if (!isClass && !list.Contains(obj))
                {
                    list.Add(obj);
                }
            }
        }

        internal static List<ManagementBaseObject> Instances(string className)
        {
            List<ManagementBaseObject> list;
            if (!_Instances.TryGetValue(className, out list))
            {
                throw new ManagementException(ManagementStatus.NotFound);
            }
            return new List<ManagementBaseObject>(list);
        }

        internal static KeyValuePair<WmiMethod, string[]> Method(ManagementBaseObject obj, string methodName)
        {
            KeyValuePair<WmiMethod, string[]> method;
            foreach (string className in obj.Derivation)
            {
                if (_Methods.TryGetValue(className + "." + methodName, out method))
                {
                    return method;
                }
            }
            throw new ManagementException(_Instances.ContainsKey(obj.ClassName) ? ManagementStatus.InvalidMethod : ManagementStatus.NotFound);
        }
    }
}
