/*
 * Builds the SOAP envelopes this program sends, one method per operation, each returning a new
 * XmlDocument. Each method joins circuit values or its arguments into fixed XML text and parses it
 * with LoadXml, which throws XmlException if the result is not well-formed. The values are
 * inserted unescaped, so they must not contain XML markup characters. The constructor copies the
 * needed fields into the generator's own Circuit, so later changes to the caller's object do not
 * affect requests built here. submitApplicationRequest and receiveApplicationResultRequest work as
 * a pair: the first submits a stock list application, and the second fetches an application's
 * result by its id.
 */
using System.Windows;
using System.Xml;

namespace VetisApiGetter
{
    class XmlRequestGenerator
    {
        /// <summary>
        /// The generator's own copy; name and the db and request settings are not copied, so they
        /// keep their defaults here, and none of them is used by this class.
        /// </summary>
        Circuit circuit = new Circuit();
        public XmlRequestGenerator(Circuit circuit)
        {
            // With null only a message is shown; the object is still created, and every request
            // then carries the empty default values.
            if (circuit == null)
            {
                MessageBox.Show("Не выбран контур.");
            }
            else
            {
                this.circuit.serviceID = circuit.serviceID;
                this.circuit.endpointUrl = circuit.endpointUrl;
                this.circuit.login = circuit.login;
                this.circuit.password = circuit.password;
                this.circuit.apiKey = circuit.apiKey;
                this.circuit.issureId = circuit.issureId;
                this.circuit.sysLogin = circuit.sysLogin;
                this.circuit.enterpriseGuid = circuit.enterpriseGuid;
                this.circuit.businessEntityGuid = circuit.businessEntityGuid;
            }
        }

        /// <summary>
        /// Asks the business-entity service for the entity whose guid is the circuit's
        /// businessEntityGuid.
        /// </summary>
        public XmlDocument getBusinessEntityByGuidRequest()
        {
            XmlDocument envelope = new XmlDocument();
            // LoadXml ignores whitespace around the root element, so the leading spaces and line
            // breaks in these literals do not affect the result.
            envelope.LoadXml(" \r\n" +
                             "                  <soapenv:Envelope \r\n" +
                             "                      xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n" +
                             "                      xmlns:ws=\"http://api.vetrf.ru/schema/cdm/cerberus/business-entity/ws-definitions\"\r\n" +
                             "                      xmlns:base=\"http://api.vetrf.ru/schema/cdm/base\">\r\n" +
                             "                  <soapenv:Header/>\r\n" +
                             "                  <soapenv:Body>\r\n" +
                             "                      <ws:getBusinessEntityByGuidRequest>\r\n" +
                             "                          <base:guid>" + circuit.businessEntityGuid + "</base:guid>\r\n" +
                             "                      </ws:getBusinessEntityByGuidRequest>\r\n" +
                             "                  </soapenv:Body>\r\n" +
                             "                </soapenv:Envelope>\r\n" +
                             "           ");
            return envelope;
        }

        /// <summary>
        /// Submits an application that wraps a getStockEntryListRequest for the circuit's
        /// enterprise, with sysLogin as the initiator and a NOT_BLANK blank filter.
        /// </summary>
        public XmlDocument submitApplicationRequest()
        {
            XmlDocument envelope = new XmlDocument();
            // apiKey goes in the outer submitApplicationRequest element, while serviceID and
            // issureId go in the application; the stock list request itself sits in apl:data.
            envelope.LoadXml("\r\n" +
                             "                <soapenv:Envelope \r\n" +
                             "                    xmlns:dt=\"http://api.vetrf.ru/schema/cdm/dictionary/v2\"\r\n" +
                             "                    xmlns:bs=\"http://api.vetrf.ru/schema/cdm/base\"\r\n" +
                             "                    xmlns:merc=\"http://api.vetrf.ru/schema/cdm/mercury/g2b/applications/v2\"\r\n" +
                             "                    xmlns:apldef=\"http://api.vetrf.ru/schema/cdm/application/ws-definitions\"\r\n" +
                             "                    xmlns:apl=\"http://api.vetrf.ru/schema/cdm/application\"\r\n" +
                             "                    xmlns:vd=\"http://api.vetrf.ru/schema/cdm/mercury/vet-document/v2\"\r\n" +
                             "                    xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\">\r\n" +
                             "                <soapenv:Header/>\r\n" +
                             "                <soapenv:Body>\r\n" +
                             "                    <apldef:submitApplicationRequest>\r\n" +
                             "                      <apldef:apiKey>" + circuit.apiKey + "</apldef:apiKey>\r\n" +
                             "                        <apl:application>\r\n" +
                             "                            <apl:serviceId>" + circuit.serviceID + "</apl:serviceId>\r\n" +
                             "                            <apl:issuerId>" + circuit.issureId + "</apl:issuerId>\r\n" +
                             "                            <apl:issueDate>2019-12-12T09:00:00+03:00</apl:issueDate>\r\n" +
                             "                            <apl:data>\r\n" +
                             "                                <merc:getStockEntryListRequest>\r\n" +
                             "                                    <merc:localTransactionId>a10f03</merc:localTransactionId>\r\n" +
                             "                                    <merc:initiator>\r\n" +
                             "                                        <vd:login>" + circuit.sysLogin + "</vd:login>\r\n" +
                             "                                        </merc:initiator>\r\n" +
                             "                                        <dt:enterpriseGuid>" + circuit.enterpriseGuid + "</dt:enterpriseGuid>\r\n" +
                             "                                        <merc:searchPattern>\r\n" +
                             "                                    <vd:blankFilter>NOT_BLANK</vd:blankFilter>\r\n" +
                             "                                    </merc:searchPattern>\r\n" +
                             "                                </merc:getStockEntryListRequest>\r\n" +
                             "                            </apl:data>\r\n" +
                             "                        </apl:application>\r\n" +
                             "                    </apldef:submitApplicationRequest>\r\n" +
                             "                </soapenv:Body>\r\n" +
                             "                </soapenv:Envelope>");
            return envelope;
        }
        /// <summary>
        /// requestAplId is the application id whose result is fetched; the same apiKey and issureId
        /// values as in the submission are sent with it.
        /// </summary>
        public XmlDocument receiveApplicationResultRequest(string requestAplId)
        {
            XmlDocument envelope = new XmlDocument();
            // This envelope binds SOAP-ENV instead of soapenv, and binds ws to the same namespace
            // as apldef; prefixes only name namespaces, so the elements mean the same.
            envelope.LoadXml(" \r\n" +
                            "                <SOAP-ENV:Envelope \r\n" +
                            "                    xmlns:dt=\"http://api.vetrf.ru/schema/cdm/dictionary/v2\" \r\n" +
                            "                    xmlns:bs=\"http://api.vetrf.ru/schema/cdm/base\"\r\n" +
                            "                    xmlns:merc=\"http://api.vetrf.ru/schema/cdm/mercury/g2b/applications/v2\"\r\n" +
                            "                    xmlns:apldef=\"http://api.vetrf.ru/schema/cdm/application/ws-definitions\"\r\n" +
                            "                    xmlns:apl=\"http://api.vetrf.ru/schema/cdm/application\"\r\n" +
                            "                    xmlns:vd=\"http://api.vetrf.ru/schema/cdm/mercury/vet-document/v2\"\r\n" +
                            "                    xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n" +
                            "                    xmlns:ws=\"http://api.vetrf.ru/schema/cdm/application/ws-definitions\">\r\n" +
                            "                <SOAP-ENV:Header/>\r\n" +
                            "                <SOAP-ENV:Body>\r\n" +
                            "                    <ws:receiveApplicationResultRequest>\r\n" +
                            "                        <ws:apiKey>" + circuit.apiKey + "</ws:apiKey>\r\n" +
                            "                        <ws:issuerId>" + circuit.issureId + "</ws:issuerId>\r\n" +
                            "                        <ws:applicationId>" + requestAplId + "</ws:applicationId>\r\n" +
                            "                    </ws:receiveApplicationResultRequest>\r\n" +
                            "                </SOAP-ENV:Body>\r\n" +
                            "                </SOAP-ENV:Envelope>\r\n" +
                             "           ");
            return envelope;
        }

        /// <summary>
        /// Asks the registry for the product items of the business entity whose guid is the
        /// circuit's businessEntityGuid.
        /// </summary>
        public XmlDocument getProductItemListRequest()
        {
            XmlDocument envelope = new XmlDocument();
            // The guid sits inside dt:businessEntity, so the result is limited to that one entity.
            envelope.LoadXml(" \r\n" +
                             "             <soapenv:Envelope \r\n" +
                             "                xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" \r\n" +
                             "                xmlns:ws=\"http://api.vetrf.ru/schema/cdm/registry/ws-definitions/v2\" \r\n" +
                             "                xmlns:bs=\"http://api.vetrf.ru/schema/cdm/base\" \r\n" +
                             "                xmlns:dt=\"http://api.vetrf.ru/schema/cdm/dictionary/v2\">\t\t\r\n" +
                             "             <soapenv:Header/>\r\n" +
                             "               <soapenv:Body>\r\n" +
                             "                  <ws:getProductItemListRequest>\r\n" +
                             "                  <dt:businessEntity>\r\n" +
                             "                  <bs:guid>" + circuit.businessEntityGuid + "</bs:guid>\r\n" +
                             "                  </dt:businessEntity>\r\n" +
                             "                  </ws:getProductItemListRequest>\r\n" +
                             "               </soapenv:Body>\r\n" +
                             "            </soapenv:Envelope>\r\n" +
                             "           ");
            return envelope;
        }

        /// <summary>
        /// Takes no arguments and uses no circuit values; the body element is empty and carries no
        /// filter or list options.
        /// </summary>
        public XmlDocument getUnitListRequest()
        {
            XmlDocument envelope = new XmlDocument();
            envelope.LoadXml(" \r\n" +
                             "                <soapenv:Envelope \r\n" +
                             "                  xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" \r\n" +
                             "                  xmlns:ws=\"http://api.vetrf.ru/schema/cdm/registry/ws-definitions/v2\" \r\n" +
                             "                  xmlns:bs=\"http://api.vetrf.ru/schema/cdm/base\">\r\n" +
                             "                  <soapenv:Header/>\r\n" +
                             "                    <soapenv:Body>\r\n" +
                             "                      <ws:getUnitListRequest>\r\n" +
                             "                      </ws:getUnitListRequest>\r\n" +
                             "                   </soapenv:Body>\r\n" +
                             "                </soapenv:Envelope>\r\n" +
                             "           ");
            return envelope;
        }

        /// <summary>
        /// productType is sent as given inside dt:productType; an empty string leaves the element
        /// empty and still parses.
        /// </summary>
        public XmlDocument getProductByTypeListRequest(string productType)
        {
            XmlDocument envelope = new XmlDocument();
            envelope.LoadXml(" \r\n" +
                             "                <soapenv:Envelope \r\n" +
                             "                  xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" \r\n" +
                             "                  xmlns:ws=\"http://api.vetrf.ru/schema/cdm/registry/ws-definitions/v2\" \r\n" +
                             "                  xmlns:bs=\"http://api.vetrf.ru/schema/cdm/base\" \r\n" +
                             "                  xmlns:dt=\"http://api.vetrf.ru/schema/cdm/dictionary/v2\">\r\n" +
                             "                  <soapenv:Header/>\r\n" +
                             "                    <soapenv:Body>\r\n" +
                             "                      <ws:getProductByTypeListRequest>\r\n" +
                             "                        <dt:productType>" + productType + "</dt:productType>\r\n" +
                             "                      </ws:getProductByTypeListRequest>\r\n" +
                             "                   </soapenv:Body>\r\n" +
                             "                </soapenv:Envelope>\r\n" +
                             "           ");
            return envelope;
        }

        /// <summary>
        /// Asks for a page of at most 1000 items starting at offSet, so callers page by advancing
        /// the offset, for example "0", then "1000", then "2000".
        /// </summary>
        public XmlDocument getSubProductByProductListRequest(string productGuid, string offSet)
        {
            // count is fixed at 1000 and both arguments are inserted as text, so offSet must
            // already be a decimal number string.
            XmlDocument envelope = new XmlDocument();
            // listOptions comes before dt:productGuid inside the request element.
            envelope.LoadXml(" \r\n" +
                             "                <soapenv:Envelope \r\n" +
                             "                  xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" \r\n" +
                             "                  xmlns:ws=\"http://api.vetrf.ru/schema/cdm/registry/ws-definitions/v2\" \r\n" +
                             "                  xmlns:bs=\"http://api.vetrf.ru/schema/cdm/base\" \r\n" +
                             "                  xmlns:dt=\"http://api.vetrf.ru/schema/cdm/dictionary/v2\">\r\n" +
                             "                    <soapenv:Header/>\r\n" +
                             "                    <soapenv:Body>\r\n" +
                             "                      <ws:getSubProductByProductListRequest>\r\n      " +
                                                 "\t                 <bs:listOptions>\r\n" +
                                                 "                            <bs:count>1000</bs:count>\r\n" +
                                                 "                            <bs:offset>" + offSet + "</bs:offset>\r\n" +
                                                 "                         </bs:listOptions>\r\n" +
                                                 "                         <dt:productGuid>" + productGuid + "</dt:productGuid>\r\n" +
                             "                      </ws:getSubProductByProductListRequest>\r\n" +
                             "                    </soapenv:Body>\r\n" +
                             "                </soapenv:Envelope>\r\n" +
                             "           ");
            return envelope;
        }
    }
}
