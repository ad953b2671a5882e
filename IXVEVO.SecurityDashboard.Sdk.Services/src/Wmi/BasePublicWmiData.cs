using System;
using System.Collections.Generic;
using System.Reflection;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Wmi
{
    /// <summary>Base Interface for communication with Public Wmi Methods.</summary>
    public abstract class BasePublicWmiDataIn<T> : IPublicWmiDataIn where T : new()
    {
        /// <summary>
        /// Collects one message per WmiProperty attribute found on the public properties of T.
        /// GetProperties returns properties in no guaranteed order, so the order of this list is
        /// not fixed either.
        /// </summary>
        protected BasePublicWmiDataIn(string scope, string query)
        {
            Scope = scope;
            Query = query;
            Properties = new List<WmiPropertyMessage>();
            foreach (PropertyInfo property in typeof(T).GetProperties())
            {
                foreach (object attribute in property.GetCustomAttributes(false))
                {
                    if (attribute is WmiProperty wmiProperty)
                    {
                        Properties.Add(WmiPropertyMessage.Create(wmiProperty));
                    }
                }
            }
        }

        public string Scope { get; }
        public string Query { get; }
        public IList<WmiPropertyMessage> Properties { get; }
    }

    /// <summary> Specifies custom attributes for properties with which a WMI function may return in the WMI Hash Table returned.</summary>
    public sealed class WmiProperty : Attribute
    {
        /// <summary> Hashtable entry key string corresponding to property marked with this attribute.</summary>
        public string PropName { get; }

        /// <summary> The type of value to expect from the WMI hashtable.</summary>
        public Type PropType { get; }

        /// <summary>
        /// Defaults to "Value" when the constructor argument is omitted.
        /// </summary>
        public string PropValueName { get; }

        /// <summary> The constructor to associate a key string of a Wmi hashtable entry to a property. </summary>
        /// <param name="propName">Value to be used as a key to look up corresponding value in Hashtable entry. </param>
        public WmiProperty(string propName, Type propType, string propValueName = "Value")
        {
            PropName = propName;
            PropType = propType;
            PropValueName = propValueName;
        }
    }

    public sealed class WmiPropertyMessage
    {
        public string PropName { get; set; }
        public string PropValueName { get; set; }

        /// <summary>
        /// Only the two names are carried into the message; PropType stays on the attribute.
        /// </summary>
        public static WmiPropertyMessage Create(WmiProperty wmiProperty)
        {
            return new WmiPropertyMessage
            {
                PropName = wmiProperty.PropName,
                PropValueName = wmiProperty.PropValueName
            };
        }
    }
}
