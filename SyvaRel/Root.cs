/*
 * Holds the classes that XmlSerializer fills from the import XML. Root gathers customers, cost
 * centres, accounts and sales invoices, and each kind is read as a wrapper element with one item
 * element per entry, such as <Klanten><Klant>. Invoice lines point to customers, accounts and cost
 * centres through Referentie instead of nesting them. Element names follow the property names
 * exactly.
 */
using System;
using System.Xml.Serialization;

namespace SyvaRel
{
	/// <summary>
	/// Het importbestand (XML)
	/// </summary>
	public class Root
	{
		/// <summary>
		/// When a wrapper element such as &lt;VerkoopFacturen&gt; is absent, the array is left null
		/// rather than empty, as with master data loaded on its own.
		/// </summary>
		public Klant[] Klanten { get; set; }
		public Kostenplaats[] Kostenplaatsen { get; set; }
		public Rekening[] Rekeningen { get; set; }
		public VerkoopFactuur[] VerkoopFacturen { get; set; }
	}

	public class Klant
	{
		public string Nummer { get; set; }
		public string Naam { get; set; }
		public string Aanhef { get; set; }
		public string Adres1 { get; set; }
		public string Adres2 { get; set; }
		public string PostCode { get; set; }
		public string Gemeente { get; set; }
		public string LandIsoCode2 { get; set; }
		public string Telefoon { get; set; }
		public string Fax { get; set; }
		public string Gsm { get; set; }
		public string EMail { get; set; }
		public string BTWnummer { get; set; }
		public Banknummer Banknummer { get; set; }
		public KlantContact Contact { get; set; }
	}

	public class Banknummer
	{
		public string Iban { get; set; }
		public string Bic { get; set; }
	}

	public class KlantContact
	{
		public string Naam { get; set; }
	}

	public class Kostenplaats
	{
		public string Code { get; set; }
		public string Omschrijving { get; set; }
	}

	public class Rekening
	{
		public string Nummer { get; set; }
		public string Omschrijving { get; set; }
	}

	/// <summary>
	/// Documentsoort; de namen zijn de codes in DocumentTypes.Code
	/// </summary>
	public enum DocumentSoort
	{
		Factuur,
		Creditnota
	}

	public class VerkoopFactuur
	{
		public string Nummer { get; set; }
		public string DagboekCode { get; set; }
		public string Info { get; set; }
		/// <summary>
		/// Read from XML dateTime text in the form yyyy-MM-ddTHH:mm:ss.
		/// </summary>
		public DateTime Datum { get; set; }
		public DateTime VervalDag { get; set; }
		public decimal Bedrag { get; set; }
		/// <summary>
		/// Read from the element text by member name, for example
		/// &lt;Document&gt;Creditnota&lt;/Document&gt;; any other text makes deserialization fail.
		/// </summary>
		public DocumentSoort Document { get; set; }
		public Referentie KlantRef { get; set; }
		public Detail[] Details { get; set; }
	}

	public class Detail
	{
		public Referentie RekeningRef { get; set; }
		/// <summary>
		/// Null when a line has no &lt;BTW&gt; element.
		/// </summary>
		public BTW BTW { get; set; }
		public decimal Totaal { get; set; }
		public string Info { get; set; }
		public Referentie KostenplaatsRef { get; set; }
	}

	public class Referentie
	{
		/// <summary>
		/// Read as attributes, as in &lt;KlantRef nummer='1' /&gt; or &lt;KostenplaatsRef
		/// code='GENT' /&gt;; a reference usually fills only one of the two.
		/// </summary>
		[XmlAttribute]
		public string nummer { get; set; }
		[XmlAttribute]
		public string code { get; set; }
	}

	public class BTW
	{
		/// <summary>
		/// Both are attributes kept as text, for example &lt;BTW voet='0' code='0ex' /&gt;.
		/// </summary>
		[XmlAttribute]
		public string voet { get; set; }
		[XmlAttribute]
		public string code { get; set; }
	}
}
