/*
 * XML mapping read through XmlSerializer. A Certificate holds CertificateData, which holds a
 * KycRes, which in turn holds UidData with its Poi, Poa and LData children and a Pht string. The
 * names given in the Xml attributes must match the document exactly, because the serializer binds
 * by those names and not by the property names. DigiLockerListResp is a separate wrapper holding a
 * list of Item.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;

namespace AdminPanelAPI.Models.Digilocker
{
    /// <summary>
    /// XmlRoot names the element only when Certificate is the top-level type given to
    /// XmlSerializer; for the nested classes, the XmlElement on the parent property sets the
    /// element name.
    /// </summary>
    [XmlRoot(ElementName = "Certificate")]
    public class Certificate
    {

        [XmlElement(ElementName = "CertificateData")]
        public CertificateData CertificateData { get; set; }
    }

    [XmlRoot(ElementName = "Poi")]
    public class Poi
    {

        /// <summary>
        /// Dob is a DateTime, so the dob attribute must be in XML schema date-time form, or
        /// deserialization throws.
        /// </summary>
        [XmlAttribute(AttributeName = "dob")]
        public DateTime Dob { get; set; }

        [XmlAttribute(AttributeName = "gender")]
        public string Gender { get; set; }

        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }
    }

    [XmlRoot(ElementName = "Poa")]
    public class Poa
    {

        [XmlAttribute(AttributeName = "co")]
        public string Co { get; set; }

        [XmlAttribute(AttributeName = "country")]
        public string Country { get; set; }

        [XmlAttribute(AttributeName = "dist")]
        public string Dist { get; set; }

        [XmlAttribute(AttributeName = "house")]
        public string House { get; set; }

        /// <summary>
        /// Pc is an int, so an empty or non-numeric pc attribute makes deserialization fail, and a
        /// leading zero such as in 012345 is lost, giving 12345.
        /// </summary>
        [XmlAttribute(AttributeName = "pc")]
        public int Pc { get; set; }

        [XmlAttribute(AttributeName = "po")]
        public string Po { get; set; }

        [XmlAttribute(AttributeName = "state")]
        public string State { get; set; }

        [XmlAttribute(AttributeName = "street")]
        public string Street { get; set; }

        [XmlAttribute(AttributeName = "subdist")]
        public string Subdist { get; set; }

        [XmlAttribute(AttributeName = "vtc")]
        public string Vtc { get; set; }
    }

    [XmlRoot(ElementName = "LData")]
    public class LData
    {

        [XmlAttribute(AttributeName = "co")]
        public string Co { get; set; }

        [XmlAttribute(AttributeName = "country")]
        public string Country { get; set; }

        [XmlAttribute(AttributeName = "dist")]
        public string Dist { get; set; }

        [XmlAttribute(AttributeName = "house")]
        public string House { get; set; }

        /// <summary>
        /// Lang is bound as an integer, so the lang attribute must be numeric.
        /// </summary>
        [XmlAttribute(AttributeName = "lang")]
        public int Lang { get; set; }

        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        [XmlAttribute(AttributeName = "pc")]
        public int Pc { get; set; }

        [XmlAttribute(AttributeName = "state")]
        public string State { get; set; }

        [XmlAttribute(AttributeName = "street")]
        public string Street { get; set; }

        [XmlAttribute(AttributeName = "vtc")]
        public string Vtc { get; set; }
    }

    [XmlRoot(ElementName = "UidData")]
    public class UidData
    {

        [XmlElement(ElementName = "Poi")]
        public Poi Poi { get; set; }

        [XmlElement(ElementName = "Poa")]
        public Poa Poa { get; set; }

        [XmlElement(ElementName = "LData")]
        public LData LData { get; set; }

        /// <summary>
        /// The text content of the Pht element lands in this string as is, and nothing here decodes
        /// it.
        /// </summary>
        [XmlElement(ElementName = "Pht")]
        public string Pht { get; set; }

        [XmlAttribute(AttributeName = "tkn")]
        public string Tkn { get; set; }

        [XmlAttribute(AttributeName = "uid")]
        public string Uid { get; set; }

        /// <summary>
        /// XmlText gathers any character data placed directly inside UidData, next to its child
        /// elements.
        /// </summary>
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "KycRes")]
    public class KycRes
    {

        [XmlElement(ElementName = "UidData")]
        public UidData UidData { get; set; }

        [XmlAttribute(AttributeName = "code")]
        public string Code { get; set; }

        [XmlAttribute(AttributeName = "ret")]
        public string Ret { get; set; }

        /// <summary>
        /// ts and ttl both bind to DateTime, so they follow the same format rule as Dob.
        /// </summary>
        [XmlAttribute(AttributeName = "ts")]
        public DateTime Ts { get; set; }

        [XmlAttribute(AttributeName = "ttl")]
        public DateTime Ttl { get; set; }

        [XmlAttribute(AttributeName = "txn")]
        public string Txn { get; set; }

        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "CertificateData")]
    public class CertificateData
    {

        [XmlElement(ElementName = "KycRes")]
        public KycRes KycRes { get; set; }
    }

    public class DigiLockerListResp
    {
        public List<Item> items { get; set; }
    }
   
    public class Item
    {
    }
}
