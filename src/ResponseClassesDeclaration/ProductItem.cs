/*
 * Maps the SOAP answer of the product item list request for XmlSerializer. Envelope, body,
 * response and list wrappers lead to repeated productItem elements, each with scalar fields and
 * with nested product, subproduct, packaging type and unit references that carry only a guid. Guid
 * and active use the base namespace while the other item fields use the dictionary namespace, so
 * each attribute names its own namespace. dbTableProductItem copies these strings into its rows
 * unchanged.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VetisApiGetter.ResponseClassesDeclaration.ProductItem
{
    [XmlRoot(ElementName = "Envelope", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
    public class Envelope
    {
        [XmlElement(ElementName = "Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
        public Body Body { get; set; }
    }

    public class Body
    {
        [XmlElement(ElementName = "getProductItemListResponse", Namespace = "http://api.vetrf.ru/schema/cdm/registry/ws-definitions/v2")]
        public GetProductItemListResponse GetProductItemListResponse { get; set; }
    }

    public class GetProductItemListResponse
    {
        [XmlElement(ElementName = "productItemList", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public ProductItemList ProductItemList { get; set; }
    }

    public class ProductItemList
    {
        /// <summary>
        /// Repeated productItem elements are collected into this list. dbTableProductItem treats a
        /// null list as an answer with no items.
        /// </summary>
        [XmlElement(ElementName = "productItem", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public List<ProductItem> ProductItem { get; set; }
    }

    public class ProductItem
    {
        /// <summary>
        /// guid and active are read from the base namespace, unlike the item's own fields below
        /// them.
        /// </summary>
        [XmlElement(ElementName = "guid", Namespace = "http://api.vetrf.ru/schema/cdm/base")]
        public string Guid { get; set; }
        [XmlElement(ElementName = "active", Namespace = "http://api.vetrf.ru/schema/cdm/base")]
        public string Active { get; set; }
        [XmlElement(ElementName = "globalID", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string GlobalID { get; set; }
        [XmlElement(ElementName = "name", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string Name { get; set; }
        [XmlElement(ElementName = "code", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string Code { get; set; }
        [XmlElement(ElementName = "productType", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string ProductType { get; set; }
        /// <summary>
        /// Product and SubProduct have the same shape but are separate classes, each mapped to its
        /// own element name.
        /// </summary>
        [XmlElement(ElementName = "product", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public Product Product { get; set; }
        [XmlElement(ElementName = "subProduct", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public SubProduct SubProduct { get; set; }
        [XmlElement(ElementName = "packaging", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public Packaging Packaging { get; set; }
    }

    public class Product
    {
        [XmlElement(ElementName = "guid", Namespace = "http://api.vetrf.ru/schema/cdm/base")]
        public string Guid { get; set; }
    }

    public class SubProduct
    {
        [XmlElement(ElementName = "guid", Namespace = "http://api.vetrf.ru/schema/cdm/base")]
        public string Guid { get; set; }
    }

    public class Packaging
    {
        [XmlElement(ElementName = "packagingType", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public PackagingType PackagingType { get; set; }
        /// <summary>
        /// Quantity and volume are kept as text, for example "10" and "1.5" in the test data.
        /// Deserializing therefore parses no numbers and does not depend on the culture.
        /// </summary>
        [XmlElement(ElementName = "quantity", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string Quantity { get; set; }
        [XmlElement(ElementName = "volume", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string Volume { get; set; }
        [XmlElement(ElementName = "unit", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public Unit Unit { get; set; }
    }

    /// <summary>
    /// As with the other reference types here, only guid is mapped. XmlSerializer ignores any other
    /// child elements in the answer by default.
    /// </summary>
    public class PackagingType
    {
        [XmlElement(ElementName = "guid", Namespace = "http://api.vetrf.ru/schema/cdm/base")]
        public string Guid { get; set; }
    }

    public class Unit
    {
        [XmlElement(ElementName = "guid", Namespace = "http://api.vetrf.ru/schema/cdm/base")]
        public string Guid { get; set; }
    }
}
