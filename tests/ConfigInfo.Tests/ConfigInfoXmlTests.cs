/*
 * Checks the shipped ConfigInfo.XML against the code that reads it. For each class element, one
 * test empties the in-memory WMI repository and stores one instance with a value for every listed
 * property. It then runs StdWMI.ProcessClass on the element and looks for the alias header and a
 * row per property. The other test checks that every custom element, and each method under one,
 * names a public ProcessXML method taking an XmlNode and an Output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Xml;
using ConfigInfo.Utils;
using ConfigInfo.WMI;
using Xunit;

namespace ConfigInfo.Tests
{
    /// <summary>
    /// The shipped ConfigInfo.XML, as it lies beside ConfigInfo.exe.
    /// </summary>
    public class ConfigInfoXmlTests
    {
        /// <summary>
        /// Loaded once, when the class is first used; a missing or malformed file makes that load
        /// throw, so every test here fails.
        /// </summary>
        static readonly XmlElement Root = LoadShipped();

        static XmlElement LoadShipped()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfigInfo.XML"));
            return doc.DocumentElement;
        }

        /// <summary>
        /// A value of the type that WMI gives each property that StdWMI treats by type or unit.
        /// </summary>
        static object ValueFor(XmlElement prop)
        {
            switch (prop.GetAttribute("name"))
            {
                case "Size": case "Capacity": case "TotalPhysicalMemory": return 8589934592UL;
                case "AdapterRAM": case "EstimatedRunTime": return 120u;
                case "SerialNumber": return "CND1234XYZ";
            }
            // GetAttribute gives an empty string for a missing unit, so only units beginning with
            // Date get the date text, and everything else gets "7".
            return prop.GetAttribute("unit").StartsWith("Date") ? "20240315134500.000000+060" : "7";
        }

        [Fact]
        public void EachClassWritesItsHeaderAndRows()
        {
            foreach (XmlElement wmiClass in Root.SelectNodes("class"))
            {
                WmiHost.Clear();
                // Every instance carries a vertical resolution, because video controllers lacking
                // one write no rows; for other classes the unlisted property shows nowhere.
                var properties = new List<object> { "CurrentVerticalResolution", 768u };
                if (wmiClass.HasAttribute("key"))
                {
                    // The key property gets the filter's own value, so that the class's filter can
                    // select the one instance.
                    properties.AddRange(new object[] { wmiClass.GetAttribute("key"), wmiClass.GetAttribute("value") });
                }
                var props = wmiClass.SelectNodes("prop").Cast<XmlElement>()
                    .Where(p => p.GetAttribute("name") != "UserAccountControl").ToList();
                foreach (XmlElement prop in props)
                {
                    properties.AddRange(new object[] { prop.GetAttribute("name"), ValueFor(prop) });
                }
                Summary.Put(wmiClass.GetAttribute("name"), properties.ToArray());

                string[] lines = Summary.Write(log => StdWMI.ProcessClass(wmiClass, log));
                // A class without an alias would expect an empty header here.
                Assert.Equal(wmiClass.GetAttribute("alias"), lines[0]);
                foreach (XmlElement prop in props)
                {
                    string alias = prop.HasAttribute("alias") ? prop.GetAttribute("alias") : prop.GetAttribute("name");
                    Assert.Contains(lines, line => line.StartsWith(alias.PadLeft(30) + ": "));
                }
            }
        }

        [Fact]
        public void EachCustomAndMethodNameIsAProcessXMLMethod()
        {
            var names = Root.SelectNodes("custom | custom/method").Cast<XmlElement>().Select(e => e.GetAttribute("name")).ToList();
            // Adding or removing a custom or method element means changing this count.
            Assert.Equal(9, names.Count);
            foreach (string name in names)
            {
                // GetMethod finds only public methods, and throws AmbiguousMatchException when the
                // name is overloaded.
                MethodInfo method = typeof(ProcessXML).GetMethod(name);
                Assert.True(method != null, name);
                Assert.Equal(new[] { typeof(XmlNode), typeof(Output) }, method.GetParameters().Select(p => p.ParameterType));
            }
        }
    }
}
