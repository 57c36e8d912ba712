/*
 * Maps the answer to a unit list request for XmlSerializer. Envelope, body, response and unitList
 * wrappers lead to repeated unit elements, each holding a guid, an active flag and a name as
 * strings. The unit reference in the product item answer carries only a guid, but these elements
 * also keep active and name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VetisApiGetter.ResponseClassesDeclaration.UnitList
{
    [XmlRoot(ElementName = "Envelope", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
    public class Envelope
    {
        [XmlElement(ElementName = "Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
        public Body Body { get; set; }
    }

    public class Body
    {
        [XmlElement(ElementName = "getUnitListResponse", Namespace = "http://api.vetrf.ru/schema/cdm/registry/ws-definitions/v2")]
        public GetUnitListResponse GetUnitListResponse { get; set; }
    }

    public class GetUnitListResponse
    {
        [XmlElement(ElementName = "unitList", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public UnitList UnitList { get; set; }
    }

    public class UnitList
    {
        /// <summary>
        /// Unit elements that are missing or in another namespace are not mapped into this list.
        /// </summary>
        [XmlElement(ElementName = "unit", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public List<Unit> Unit { get; set; }
    }

    public class Unit
    {
        [XmlElement(ElementName = "guid", Namespace = "http://api.vetrf.ru/schema/cdm/base")]
        public string Guid { get; set; }
        [XmlElement(ElementName = "active", Namespace = "http://api.vetrf.ru/schema/cdm/base")]
        public string Active { get; set; }
        [XmlElement(ElementName = "name", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string Name { get; set; }
    }
}
