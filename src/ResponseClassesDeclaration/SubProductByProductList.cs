/*
 * Maps the answer to a subproduct by product request for XmlSerializer, from the envelope down to
 * repeated subProduct elements. Each element holds guid, active, name and code as strings. Unlike
 * the other list answers here, the list element also carries count and total attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VetisApiGetter.ResponseClassesDeclaration.SubProductByProductList
{
    [XmlRoot(ElementName = "Envelope", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
    public class Envelope
    {
        [XmlElement(ElementName = "Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
        public Body Body { get; set; }
    }

    public class Body
    {
        [XmlElement(ElementName = "getSubProductByProductListResponse", Namespace = "http://api.vetrf.ru/schema/cdm/registry/ws-definitions/v2")]
        public GetSubProductByProductListResponse GetSubProductByProductListResponse { get; set; }
    }

    public class GetSubProductByProductListResponse
    {
        [XmlElement(ElementName = "subProductList", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public SubProductList SubProductList { get; set; }
    }

    public class SubProductList
    {
        [XmlElement(ElementName = "subProduct", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public List<SubProduct> SubProduct { get; set; }
        /// <summary>
        /// count and total are read as strings from unqualified attributes. The test data has count
        /// 2, matching its two subproducts, beside a total of 2500, so count can be far below
        /// total.
        /// </summary>
        [XmlAttribute(AttributeName = "count")]
        public string Count { get; set; }
        [XmlAttribute(AttributeName = "total")]
        public string Total { get; set; }
    }

    public class SubProduct
    {
        [XmlElement(ElementName = "guid", Namespace = "http://api.vetrf.ru/schema/cdm/base")]
        public string Guid { get; set; }
        [XmlElement(ElementName = "active", Namespace = "http://api.vetrf.ru/schema/cdm/base")]
        public string Active { get; set; }
        [XmlElement(ElementName = "name", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string Name { get; set; }
        /// <summary>
        /// code holds the longer classifier string, for example 0201100001 in the test data.
        /// </summary>
        [XmlElement(ElementName = "code", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string Code { get; set; }
    }
}
