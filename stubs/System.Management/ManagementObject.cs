// Stand-in for the WMI service (see WmiHost.cs): WMI objects as property bags in memory.
using System.Collections.Generic;

namespace System.Management
{
    /// <summary>
    /// A class, instance or parameter object. Property names ignore case, as in WMI; reading a
    /// property that was never set throws NotFound, and __CLASS gives the class name.
    /// </summary>
    public class ManagementBaseObject
    {
        readonly Dictionary<string, object> _Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The class, then its superclasses.
        /// </summary>
        internal readonly string[] Derivation;

        internal ManagementBaseObject(string[] derivation)
        {
            Derivation = derivation;
        }

        internal string ClassName
        {
            get { return Derivation[0]; }
        }

        public object this[string propertyName]
        {
            get { return GetPropertyValue(propertyName); }
            set { _Properties[propertyName] = value; }
        }

        public object GetPropertyValue(string propertyName)
        {
            object value;
            if (string.Equals(propertyName, "__CLASS", StringComparison.OrdinalIgnoreCase))
            {
                return ClassName;
            }
            if (!_Properties.TryGetValue(propertyName, out value))
            {
                throw new ManagementException(ManagementStatus.NotFound);
            }
            return value;
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(string[] derivation)
            : base(derivation)
        {
        }

        /// <summary>
        /// Stores the object in the repository: an instance under its class and superclasses, a
        /// class as a known class without instances.
        /// </summary>
        public void Put()
        {
            WmiHost.Put(this, this is ManagementClass);
        }

        /// <summary>
        /// A new object holding each in-parameter that the host named for the method, set to null.
        /// </summary>
        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            ManagementBaseObject inParameters = new ManagementBaseObject(new string[] { "__PARAMETERS" });
            foreach (string name in WmiHost.Method(this, methodName).Value)
            {
                inParameters[name] = null;
            }
            return inParameters;
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            return WmiHost.Method(this, methodName).Key(this, inParameters);
        }

        /// <summary>
        /// Fills the in-parameters in order from args, and returns the method's ReturnValue.
        /// </summary>
        public object InvokeMethod(string methodName, object[] args)
        {
            string[] names = WmiHost.Method(this, methodName).Value;
            ManagementBaseObject inParameters = GetMethodParameters(methodName);
            for (int i = 0; i < names.Length && i < args.Length; i++)
            {
                inParameters[names[i]] = args[i];
            }
            ManagementBaseObject outParameters = InvokeMethod(methodName, inParameters, null);
            return outParameters == null ? null : outParameters["ReturnValue"];
        }
    }

    public class ManagementClass : ManagementObject
    {
        public ManagementClass(string path)
            : base(new string[] { path })
        {
        }

        /// <summary>
        /// The scope is ignored: the repository keeps one set of classes.
        /// </summary>
        public ManagementClass(string scope, string path, ObjectGetOptions options)
            : this(path)
        {
        }

        ManagementClass(string[] derivation)
            : base(derivation)
        {
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(WmiHost.Instances(ClassName));
        }

        /// <summary>
        /// A new instance of this class, not yet stored.
        /// </summary>
        public ManagementObject CreateInstance()
        {
            return new ManagementObject(Derivation);
        }

        public ManagementClass Derive(string newClassName)
        {
            List<string> derivation = new List<string>(Derivation);
            derivation.Insert(0, newClassName);
            return new ManagementClass(derivation.ToArray());
        }
    }

    public class ObjectGetOptions
    {
        public ObjectGetOptions(ManagementNamedValueCollection context, TimeSpan timeout, bool useAmendedQualifiers)
        {
        }
    }

    public class ManagementNamedValueCollection
    {
    }

    public class InvokeMethodOptions
    {
    }
}
