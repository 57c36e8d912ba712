/*
 * Maps the SOAP answer of the product by type request onto classes for XmlSerializer, from the
 * envelope down to the repeated product elements. An element is matched only when both its name
 * and its namespace fit; an element in another namespace is skipped and its property stays null.
 * All leaf values, including active, are kept as strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VetisApiGetter.ResponseClassesDeclaration.ProductByTypeList
{
    [XmlRoot(ElementName = "Envelope", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
    public class Envelope
    {
        [XmlElement(ElementName = "Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
        public Body Body { get; set; }
    }

    public class Body
    {
        [XmlElement(ElementName = "getProductByTypeListResponse", Namespace = "http://api.vetrf.ru/schema/cdm/registry/ws-definitions/v2")]
        public GetProductByTypeListResponse GetProductByTypeListResponse { get; set; }
    }

    public class GetProductByTypeListResponse
    {
        [XmlElement(ElementName = "productList", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public ProductList ProductList { get; set; }
    }

    public class ProductList
    {
        /// <summary>
        /// XmlElement on a list maps the repeated product elements that sit directly under
        /// productList, with no extra wrapper around each item.
        /// </summary>
        [XmlElement(ElementName = "product", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public List<Product> Product { get; set; }
    }

    public class Product
    {
        [XmlElement(ElementName = "guid", Namespace = "http://api.vetrf.ru/schema/cdm/base")]
        public string Guid { get; set; }
        [XmlElement(ElementName = "active", Namespace = "http://api.vetrf.ru/schema/cdm/base")]
        public string Active { get; set; }
        [XmlElement(ElementName = "name", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string Name { get; set; }
        [XmlElement(ElementName = "code", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string Code { get; set; }
    }
}
