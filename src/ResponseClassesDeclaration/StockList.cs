/*
 * Maps the answer to a stock entry list request for XmlSerializer. The entries sit deeper than in
 * the dictionary answers: envelope, body, receiveApplicationResultResponse, application, result
 * and getStockEntryListResponse all wrap the stockEntryList, and these wrappers use several
 * different namespaces. Each stock entry carries a batch with product references, a volume,
 * production and expiry dates split into year, month and day, and a list of packages with their
 * marks. Every leaf value is read as a string.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VetisApiGetter.ResponseClassesDeclaration.StockList
{
    [XmlRoot(ElementName = "Envelope", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
    public class Envelope
    {
        [XmlElement(ElementName = "Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
        public Body Body { get; set; }
    }

    public class Body
    {
        /// <summary>
        /// This answer element uses the application ws-definitions namespace, not the registry one
        /// that the dictionary answers use. A mismatch here would leave the whole subtree below it
        /// null.
        /// </summary>
        [XmlElement(ElementName = "receiveApplicationResultResponse", Namespace = "http://api.vetrf.ru/schema/cdm/application/ws-definitions")]
        public ReceiveApplicationResultResponse ReceiveApplicationResultResponse { get; set; }
    }

    public class ReceiveApplicationResultResponse
    {
        [XmlElement(ElementName = "application", Namespace = "http://api.vetrf.ru/schema/cdm/application")]
        public Application Application { get; set; }
    }

    public class Application
    {
        [XmlElement(ElementName = "result", Namespace = "http://api.vetrf.ru/schema/cdm/application")]
        public Result Result { get; set; }
    }

    public class Result
    {
        /// <summary>
        /// The result element holds the stock list answer itself, in the mercury g2b applications
        /// namespace.
        /// </summary>
        [XmlElement(ElementName = "getStockEntryListResponse", Namespace = "http://api.vetrf.ru/schema/cdm/mercury/g2b/applications/v2")]
        public GetStockEntryListResponse GetStockEntryListResponse { get; set; }
    }

    public class GetStockEntryListResponse
    {
        [XmlElement(ElementName = "stockEntryList", Namespace = "http://api.vetrf.ru/schema/cdm/mercury/vet-document/v2")]
        public StockEntryList StockEntryList { get; set; }
    }

    public class StockEntryList
    {
        /// <summary>
        /// Repeated stockEntry elements. RuleTests sets this list to null and expects a table with
        /// all its columns and no rows.
        /// </summary>
        [XmlElement(ElementName = "stockEntry", Namespace = "http://api.vetrf.ru/schema/cdm/mercury/vet-document/v2")]
        public List<StockEntry> StockEntry { get; set; }
    }

    public class StockEntry
    {
        [XmlElement(ElementName = "guid", Namespace = "http://api.vetrf.ru/schema/cdm/base")]
        public string Guid { get; set; }
        [XmlElement(ElementName = "status", Namespace = "http://api.vetrf.ru/schema/cdm/base")]
        public string Status { get; set; }
        /// <summary>
        /// createDate and updateDate are kept as the text that was sent and are not parsed into
        /// DateTime.
        /// </summary>
        [XmlElement(ElementName = "createDate", Namespace = "http://api.vetrf.ru/schema/cdm/base")]
        public string CreateDate { get; set; }
        [XmlElement(ElementName = "updateDate", Namespace = "http://api.vetrf.ru/schema/cdm/base")]
        public string UpdateDate { get; set; }
        [XmlElement(ElementName = "entryNumber", Namespace = "http://api.vetrf.ru/schema/cdm/mercury/vet-document/v2")]
        public string EntryNumber { get; set; }
        [XmlElement(ElementName = "batch", Namespace = "http://api.vetrf.ru/schema/cdm/mercury/vet-document/v2")]
        public Batch Batch { get; set; }
    }

    public class Batch
    {
        [XmlElement(ElementName = "productType", Namespace = "http://api.vetrf.ru/schema/cdm/mercury/vet-document/v2")]
        public string ProductType { get; set; }
        [XmlElement(ElementName = "product", Namespace = "http://api.vetrf.ru/schema/cdm/mercury/vet-document/v2")]
        public Product Product { get; set; }
        [XmlElement(ElementName = "subProduct", Namespace = "http://api.vetrf.ru/schema/cdm/mercury/vet-document/v2")]
        public SubProduct SubProduct { get; set; }
        /// <summary>
        /// This ProductItem is a different class from the one in the ProductItem namespace. It
        /// carries only globalID and name, and both are read from the dictionary namespace even
        /// though the batch's own elements use vet-document.
        /// </summary>
        [XmlElement(ElementName = "productItem", Namespace = "http://api.vetrf.ru/schema/cdm/mercury/vet-document/v2")]
        public ProductItem ProductItem { get; set; }
        [XmlElement(ElementName = "volume", Namespace = "http://api.vetrf.ru/schema/cdm/mercury/vet-document/v2")]
        public string Volume { get; set; }
        /// <summary>
        /// Production and expiry dates each wrap a firstDate whose year, month and day are separate
        /// strings, so no date value is built during deserialization.
        /// </summary>
        [XmlElement(ElementName = "dateOfProduction", Namespace = "http://api.vetrf.ru/schema/cdm/mercury/vet-document/v2")]
        public DateOfProduction DateOfProduction { get; set; }
        [XmlElement(ElementName = "expiryDate", Namespace = "http://api.vetrf.ru/schema/cdm/mercury/vet-document/v2")]
        public ExpiryDate ExpiryDate { get; set; }
        [XmlElement(ElementName = "batchID", Namespace = "http://api.vetrf.ru/schema/cdm/mercury/vet-document/v2")]
        public string BatchID { get; set; }
        [XmlElement(ElementName = "perishable", Namespace = "http://api.vetrf.ru/schema/cdm/mercury/vet-document/v2")]
        public string Perishable { get; set; }
        /// <summary>
        /// Each package carries its own level string, so packages at several levels can sit side by
        /// side in one list.
        /// </summary>
        [XmlElement(ElementName = "packageList", Namespace = "http://api.vetrf.ru/schema/cdm/mercury/vet-document/v2")]
        public PackageList PackageList { get; set; }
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

    public class ProductItem
    {
        [XmlElement(ElementName = "globalID", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string GlobalID { get; set; }
        [XmlElement(ElementName = "name", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string Name { get; set; }
    }

    public class DateOfProduction
    {
        [XmlElement(ElementName = "firstDate", Namespace = "http://api.vetrf.ru/schema/cdm/mercury/vet-document/v2")]
        public FirstDate FirstDate { get; set; }
    }

    public class ExpiryDate
    {
        [XmlElement(ElementName = "firstDate", Namespace = "http://api.vetrf.ru/schema/cdm/mercury/vet-document/v2")]
        public FirstDate FirstDate { get; set; }
    }

    public class FirstDate
    {
        [XmlElement(ElementName = "year", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string Year { get; set; }
        [XmlElement(ElementName = "month", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string Month { get; set; }
        [XmlElement(ElementName = "day", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string Day { get; set; }
    }

    public class PackageList
    {
        [XmlElement(ElementName = "package", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public List<Package> Package { get; set; }
    }

    public class Package
    {
        [XmlElement(ElementName = "level", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string Level { get; set; }
        [XmlElement(ElementName = "packingType", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public PackingType PackingType { get; set; }
        [XmlElement(ElementName = "quantity", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string Quantity { get; set; }
        /// <summary>
        /// productMarks repeats inside a package, and each mark keeps its class attribute and its
        /// text. RuleTests sets this list both to null and to an empty list.
        /// </summary>
        [XmlElement(ElementName = "productMarks", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public List<ProductMarks> ProductMarks { get; set; }
    }

    public class PackingType
    {
        [XmlElement(ElementName = "globalID", Namespace = "http://api.vetrf.ru/schema/cdm/dictionary/v2")]
        public string GlobalID { get; set; }
    }

    public class ProductMarks
    {
        /// <summary>
        /// The class attribute is unqualified, so it is matched without a namespace. The mark value
        /// itself comes from the element text through XmlText.
        /// </summary>
        [XmlAttribute(AttributeName = "class")]
        public string Class { get; set; }
        [XmlText]
        public string Text { get; set; }
    }
}
