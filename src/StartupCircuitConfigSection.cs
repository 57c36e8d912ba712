/*
 * Typed view of the "CircuitsList" configuration section: a collection of circuit elements keyed
 * by name, each holding an endpoint, credentials, identifiers and other settings as strings.
 * App.Main reads the section through ConfigurationManager.GetSection and picks a circuit by name;
 * RequestSender and XmlRequestGenerator then read the chosen circuit's fields. Values live in the
 * base ConfigurationElement's property bag, so every getter and setter goes through base[...] with
 * the attribute name.
 */
using System;
using System.Configuration;

namespace VetisApiGetter
{
    public class StartupCircuitConfigSection : ConfigurationSection
    {
        /// <summary>
        /// Maps the "Circuits" child element of the section to the collection below.
        /// </summary>
        [ConfigurationProperty("Circuits")]
        public CircuitCollection Circuits
        {
            get { return ((CircuitCollection)(base["Circuits"])); }
        }
    }
    /// <summary>
    /// Every property is a string, including numeric settings such as requestTimeInterval and
    /// requestAttempts, so they come back as text.
    /// </summary>
    public class Circuit : ConfigurationElement
    {
        /// <summary>
        /// IsKey makes name the element's identity, and IsRequired makes loading fail for an entry
        /// without a name attribute.
        /// </summary>
        [ConfigurationProperty("name", DefaultValue = "", IsKey = true, IsRequired = true)]
        public string name
        {
            get { return ((string)(base["name"])); }
            set { base["name"] = value; }
        }
        [ConfigurationProperty("serviceID", DefaultValue = "",
        IsKey = false, IsRequired = false)]
        public string serviceID
        {
            get { return ((string)(base["serviceID"])); }
            set { base["serviceID"] = value; }
        }
        /// <summary>
        /// Main compares this value as an exact string to choose which request to send in auto
        /// mode.
        /// </summary>
        [ConfigurationProperty("endpointUrl", DefaultValue = "",
        IsKey = false, IsRequired = true)]
        public string endpointUrl
        {
            get { return ((string)(base["endpointUrl"])); }
            set { base["endpointUrl"] = value; }
        }
        /// <summary>
        /// login and password become the NetworkCredential that RequestSender attaches to each
        /// request.
        /// </summary>
        [ConfigurationProperty("login", DefaultValue = "",
        IsKey = false, IsRequired = true)]
        public string login
        {
            get { return ((string)(base["login"])); }
            set { base["login"] = value; }
        }
        [ConfigurationProperty("password", DefaultValue = "",
        IsKey = false, IsRequired = true)]
        public string password
        {
            get { return ((string)(base["password"])); }
            set { base["password"] = value; }
        }
        [ConfigurationProperty("apiKey", DefaultValue = "",
        IsKey = false, IsRequired = false)]
        public string apiKey
        {
            get { return ((string)(base["apiKey"])); }
            set { base["apiKey"] = value; }
        }
        /// <summary>
        /// XmlRequestGenerator writes this attribute's value into issuerId elements.
        /// </summary>
        [ConfigurationProperty("issureId", DefaultValue = "",
        IsKey = false, IsRequired = false)]
        public string issureId
        {
            get { return ((string)(base["issureId"])); }
            set { base["issureId"] = value; }
        }
        [ConfigurationProperty("sysLogin", DefaultValue = "",
        IsKey = false, IsRequired = false)]
        public string sysLogin
        {
            get { return ((string)(base["sysLogin"])); }
            set { base["sysLogin"] = value; }
        }
        [ConfigurationProperty("enterpriseGuid", DefaultValue = "",
        IsKey = false, IsRequired = false)]
        public string enterpriseGuid
        {
            get { return ((string)(base["enterpriseGuid"])); }
            set { base["enterpriseGuid"] = value; }
        }
        [ConfigurationProperty("businessEntityGuid", DefaultValue = "",
        IsKey = false, IsRequired = false)]
        public string businessEntityGuid
        {
            get { return ((string)(base["businessEntityGuid"])); }
            set { base["businessEntityGuid"] = value; }
        }
        [ConfigurationProperty("dbRequestTn", DefaultValue = "",
        IsKey = false, IsRequired = false)]
        public string dbRequestTn
        {
            get { return ((string)(base["dbRequestTn"])); }
            set { base["dbRequestTn"] = value; }
        }

        [ConfigurationProperty("dbRequestSpecTn", DefaultValue = "",
        IsKey = false, IsRequired = false)]
        public string dbRequestSpecTn
        {
            get { return ((string)(base["dbRequestSpecTn"])); }
            set { base["dbRequestSpecTn"] = value; }
        }
        /// <summary>
        /// A non-empty value sends ProductService circuits down the product item branch in Main.
        /// </summary>
        [ConfigurationProperty("dbProductItemsTn", DefaultValue = "",
        IsKey = false, IsRequired = false)]
        public string dbProductItemsTn
        {
            get { return ((string)(base["dbProductItemsTn"])); }
            set { base["dbProductItemsTn"] = value; }
        }
        /// <summary>
        /// The defaults apply to Circuit objects built in code, such as the empty one in Main; in a
        /// loaded section this attribute must be present.
        /// </summary>
        [ConfigurationProperty("requestTimeInterval", DefaultValue = "60",
        IsKey = false, IsRequired = true)]
        public string requestTimeInterval
        {
            get { return ((string)(base["requestTimeInterval"])); }
            set { base["requestTimeInterval"] = value; }
        }
        [ConfigurationProperty("requestAttempts", DefaultValue = "5",
        IsKey = false, IsRequired = true)]
        public string requestAttempts
        {
            get { return ((string)(base["requestAttempts"])); }
            set { base["requestAttempts"] = value; }
        }
        [ConfigurationProperty("kodGrKau", DefaultValue = "5",
        IsKey = false, IsRequired = false)]
        public string kodGrKau
        {
            get { return ((string)(base["kodGrKau"])); }
            set { base["kodGrKau"] = value; }
        }
    }
    /// <summary>
    /// Tells the configuration runtime to build Circuit elements; with the default collection type,
    /// each child entry is written as an add element.
    /// </summary>
    [ConfigurationCollection(typeof(Circuit))]
    public class CircuitCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            // Called by the configuration runtime for each child entry it reads.
            return new Circuit();
        }
        protected override Object GetElementKey(ConfigurationElement element)
        {
            // The name is the key the collection uses to identify entries.
            return ((Circuit)element).name;
        }
        /// <summary>
        /// Access by position; Main instead enumerates the collection.
        /// </summary>
        public Circuit this[int idx]
        {
            get { return (Circuit)BaseGet(idx); }
        }
    }
}
