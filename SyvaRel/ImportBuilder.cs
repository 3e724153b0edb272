/*
 * Imports customers, cost centres, ledger accounts and sales invoices from an already built Root
 * into the accounting database through ADO, using either an Access file opened with the Jet
 * provider or the SQL connection string. Each public Build method opens its own connection, walks
 * one list of the root, hands each item to an Append method, and closes the connection again. The
 * Append methods resolve foreign keys through Get…ID helpers, which run a query on the shared
 * connection and return null when no row matches. Failures are logged and the item is skipped, so
 * one bad record does not stop the rest. GetLengteRekeningnr must run before accounts or invoices
 * are built, and customers, cost centres and accounts must exist before the invoices that refer to
 * them.
 */
using System;
using System.Globalization;
using System.Linq;
using ADODB;
using Valsavan_eConfiguration;

namespace SyvaRel
{
	/// <summary>
	/// All database work goes through the one connection held in Cn, which every Build method
	/// replaces and clears, so calls on one instance must not overlap.
	/// </summary>
	public class ImportBuilder
	{
		private Valsavan_eSettings valsavan_eSettings;
		/// <summary>
		/// Parsed import data whose lists the Build methods read; each list may be null, and then
		/// nothing is written for it.
		/// </summary>
		private Root root;
		/// <summary>
		/// Optional subfolder under the database path; when it is null the Access file is looked up
		/// directly in DatabasePath.
		/// </summary>
		private string path_Dossier;
		/// <summary>
		/// Connection used by every query; it is set only after a successful open and reset to null
		/// on close, even when the close fails.
		/// </summary>
		private Connection Cn;
		/// <summary>
		/// Fixed length of an account number in this database, read by GetLengteRekeningnr;
		/// imported account numbers are padded or cut to it before they are stored or searched.
		/// </summary>
		private int mintLengteRekeningnr;

		/// <summary>
		/// Import vanuit XML
		/// </summary>
		/// <param name="gstrPath_Dossier"></param>
		/// <param name="rt"></param>
		public ImportBuilder(string gstrPath_Dossier, Root rt)
		{
			root = rt;
			path_Dossier = gstrPath_Dossier;
			Cn = null;
		}

		/// <summary>
		/// Open database connection
		/// </summary>
		/// <returns></returns>
		private bool OpenConnection()
		{
			try
			{
				var cn = new ConnectionClass();
				// A client-side cursor makes RecordCount reliable, which GetGemeentenID depends on
				// to tell one matching postcode row from several.
				cn.CursorLocation = CursorLocationEnum.adUseClient;
				string network;
				// For Access, the database is DatabasePath, then the dossier folder if one is
				// given, then Valsavan-e.mdb.
				if (!Valsavan_eSettings.SQL)
				{
					network = "Provider=Microsoft.Jet.OLEDB.4.0;" +
							"Data Source=" + Valsavan_eSettings.DatabasePath;
					// For example, a dossier folder "D1" gives Data
					// Source=DatabasePath\D1\Valsavan-e.mdb; without one it gives
					// DatabasePath\Valsavan-e.mdb.
					if (path_Dossier != null)
					{
						network += @"\" + path_Dossier;
					}
					network += @"\Valsavan-e.mdb;";
				}
				else
				{
					network = Valsavan_eSettings.ConnectionStringSQL;
				}

				// Open a connection. 
				cn.Open(network, "", "", -1);
				// Cn is assigned only after Open succeeds, so a failed open leaves the previous
				// value and the caller sees false.
				Cn = cn;
				return true;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Sluit database connectie
		/// </summary>
		/// <returns></returns>
		private bool CloseConnection()
		{
			try
			{
				// A close that throws still clears Cn in the catch, so the next OpenConnection
				// always starts from a new connection object.
				Cn.Close();
				Cn = null;
				return true;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
				Cn = null;
				return false;
			}
		}

		/// <summary>
		/// Verkoopfacturen : lengte rekeningnummer
		/// </summary>
		/// <returns></returns>
		public void GetLengteRekeningnr()
		{
			var isOpen = false;
			try
			{
				// When the connection cannot be opened, no exception reaches this method and
				// mintLengteRekeningnr keeps its current value.
				isOpen = OpenConnection();
				if (isOpen)
				{
					var rs = new Recordset();
					// Only the settings row with ID 1 is read; when it is missing, reading the
					// field throws and the catch below applies the fallback.
					rs.Open("SELECT * From ParametersBoekhouding Where ParametersBoekhoudingID=1", Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);

					mintLengteRekeningnr = (Int32)rs.Fields["LengteRekeningnr"].Value;
					CloseConnection();
				}
			}
			catch (Exception ex1)
			{
				// Any failure while reading falls back to a length of 6, so later padding and
				// truncation still have a length to work with.
				mintLengteRekeningnr = 6;
				LogValsavan_e.Instance.Write(ex1.StackTrace, ex1.Message);
				if (isOpen) CloseConnection();
			}
		}

		/// <summary>
		/// Klanten creëren
		/// </summary>
		/// <returns></returns>
		public bool BuildKlanten()
		{
			var isOpen = false;
			try
			{
				isOpen = OpenConnection();
				if (isOpen)
				{
					// A null list counts as success: the connection is opened and closed and true
					// is returned.
					if (root.Klanten != null)
					{
						var klanten = root.Klanten.ToList();
						foreach (var klant in klanten)
						{
							// AppendKlant catches and logs its own errors, so a failing customer
							// is skipped and the loop goes on with the next one.
							AppendKlant(klant);
						}
					}
					if (isOpen) CloseConnection();
				}
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
				if (isOpen) CloseConnection();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Klant bijschrijven
		/// </summary>
		/// <param name="klant"></param>
		private void AppendKlant(Klant klant)
		{
			try
			{
				var rs = new Recordset();
				// The ID=0 filter stops existing rows from being loaded; the recordset only serves
				// as a target for AddNew.
				rs.Open("SELECT * From Klanten Where KlantenID=0", Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
				rs.AddNew();

				rs.Fields["Aanhef"].Value = klant.Aanhef;
				rs.Fields["Adres"].Value = klant.Adres1;
				rs.Fields["Adres2"].Value = klant.Adres2;

				if (klant.Banknummer != null)
				{
					rs.Fields["IBAN"].Value = klant.Banknummer.Iban;
					rs.Fields["BIC"].Value = klant.Banknummer.Bic;
				}
				// A VAT number that starts with two letters is split into country code and number,
				// for example "BE0123456789" gives ISOcode "BE" and BTWnr "0123456789".
				if (klant.BTWnummer != null && klant.BTWnummer.Length >= 2)
				{
					var isoCode = klant.BTWnummer.Substring(0, 2);
					var intWaarde = 0;
					// When the first two characters are digits, as in "0123456789", there is no
					// country prefix, so ISOcode stays empty and the whole value is kept.
					if (Int32.TryParse(isoCode, out intWaarde))
					{
						rs.Fields["ISOcode"].Value = "";
						rs.Fields["BTWnr"].Value = klant.BTWnummer;
					}
					else
					{
						rs.Fields["ISOcode"].Value = isoCode;
						rs.Fields["BTWnr"].Value = klant.BTWnummer.Replace(isoCode, "");
					}
				}

				rs.Fields["eMail"].Value = klant.EMail;
				rs.Fields["Faxnr"].Value = klant.Fax;

				// An unknown country code leaves LandenID unset instead of failing the customer.
				var land = GetLandenID(klant.LandIsoCode2);
				if (land != null)
				{
					rs.Fields["LandenID"].Value = land;
				}

				// Only Belgian customers are linked to a row in the Gemeenten table; all others,
				// and Belgian ones whose postcode cannot be resolved, get free text in Woonplaats.
				if (klant.LandIsoCode2 == "BE")
				{
					var gem = GetGemeentenID(klant.PostCode, klant.Gemeente);
					if (gem != null)
					{
						rs.Fields["GemeentenID"].Value = gem;
					}
					else
					{
						// Postcode and town are joined with two spaces, for example "9000  Gent".
						rs.Fields["Woonplaats"].Value = klant.PostCode + "  " + klant.Gemeente;
					}
				}
				else
				{
					rs.Fields["Woonplaats"].Value = klant.PostCode + "  " + klant.Gemeente;
				}

				rs.Fields["GSMnr"].Value = klant.Gsm;
				rs.Fields["Naam"].Value = klant.Naam;
				// Upper-cased search form of the name with spaces, apostrophes and hyphens
				// removed, for example "Ab 'c-d" becomes "ABCD".
				rs.Fields["StrippedNaam"].Value = klant.Naam.ToUpper().Replace(" ", "").Replace("'", "").Replace("-", "");
				// Refnr is stored as a number, so "00123" is saved as 123; GetKlantenID parses
				// invoice references the same way to match. A non-numeric number throws here
				// before Update, so the customer is logged and not saved.
				rs.Fields["Refnr"].Value = Int32.Parse(klant.Nummer);
				rs.Fields["Telefoonnr"].Value = klant.Telefoon;

				rs.Fields["Status"].Value = 1;
				rs.Fields["TalenID"].Value = 1;

				rs.Update();
				// The new key is read back after Update so that the contact row can point to this
				// customer.
				var klantenID = (Int32)rs.Fields["KlantenID"].Value;

				if (klant.Contact != null)
				{
					// Only one contact per customer is written, and only its name goes into Naam3.
					CreateKlantenContacts(klantenID, klant.Contact);
				}

				rs.Close();
				rs = null;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
		}

		private int? GetLandenID(string landIsoCode2)
		{
			try
			{
				var rs = new Recordset();
				rs.Open("SELECT * From Landen Where ISOcode='" + SqlText(landIsoCode2) + "'", Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
				if (!rs.EOF)
				{
					var landenID = (Int32)rs.Fields["LandenID"].Value;
					rs.Close();
					rs = null;
					return landenID;
				}
				rs.Close();
				rs = null;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
			return null;
		}

		private int? GetGemeentenID(string postCode, string gemeente)
		{
			try
			{
				var rs = new Recordset();
				// Several towns can share one postcode, so the row count decides how a town is
				// chosen.
				rs.Open("SELECT * From Gemeenten Where Postnr='" + SqlText(postCode) + "'", Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
				// A single row for the postcode is taken without comparing the town name.
				if (rs.RecordCount == 1)
				{
					var gemeentenID = (Int32)rs.Fields["GemeentenID"].Value;
					rs.Close();
					rs = null;
					return gemeentenID;
				}
				else if (rs.RecordCount > 1)
				{
					while (!rs.EOF)
					{
						var gemeente1 = (String)rs.Fields["Gemeente"].Value;
						// With several rows, the first whose Gemeente contains the imported name
						// wins, with case-sensitive matching; when none does, null is returned.
						if (gemeente1.Contains(gemeente))
						{
							var gemeentenID = (Int32)rs.Fields["GemeentenID"].Value;
							rs.Close();
							rs = null;
							return gemeentenID;
						}
						rs.MoveNext();
					}
				}
				rs.Close();
				rs = null;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
			return null;
		}

		private void CreateKlantenContacts(int klantenID, KlantContact contact)
		{
			try
			{
				var rs = new Recordset();
				// Empty target recordset again; the contact is linked to its customer only through
				// the klantenID passed in.
				rs.Open("SELECT * From KlantenContacts Where KlantenContactsID=0", Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
				rs.AddNew();

				rs.Fields["KlantenID"].Value = klantenID;
				rs.Fields["Naam3"].Value = contact.Naam;

				rs.Update();

				rs.Close();
				rs = null;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
		}

		/// <summary>
		/// Kostenplaatsen creëren
		/// </summary>
		/// <returns></returns>
		public bool BuildKostenplaatsen()
		{
			var isOpen = false;
			try
			{
				isOpen = OpenConnection();
				if (isOpen)
				{
					if (root.Kostenplaatsen != null)
					{
						var kostenplaatsen = root.Kostenplaatsen.ToList();
						foreach (var kostenplaats in kostenplaatsen)
						{
							AppendKostenplaats(kostenplaats);
						}
					}
					if (isOpen) CloseConnection();
				}
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
				if (isOpen) CloseConnection();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Kostenplaats bijschrijven
		/// </summary>
		/// <param name="kostenplaats"></param>
		private void AppendKostenplaats(Kostenplaats kostenplaats)
		{
			try
			{
				var rs = new Recordset();
				// Each cost centre is stored with its code, which GetKostenplaatsenID later
				// matches against the invoice lines' KostenplaatsRef code.
				rs.Open("SELECT * From Kostenplaatsen Where KostenplaatsenID=0", Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
				rs.AddNew();

				rs.Fields["KostenplaatsCode"].Value = kostenplaats.Code;
				rs.Fields["Omschrijving"].Value = kostenplaats.Omschrijving;

				rs.Update();
				rs.Close();
				rs = null;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
		}

		/// <summary>
		/// Grootboek creëren
		/// </summary>
		/// <returns></returns>
		public bool BuildRekeningen()
		{
			var isOpen = false;
			try
			{
				isOpen = OpenConnection();
				if (isOpen)
				{
					if (root.Rekeningen != null)
					{
						// Accounts depend on mintLengteRekeningnr, so GetLengteRekeningnr must
						// have run before this.
						var rekeningen = root.Rekeningen.ToList();
						foreach (var rekening in rekeningen)
						{
							AppendRekening(rekening);
						}
					}
					if (isOpen) CloseConnection();
				}
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
				if (isOpen) CloseConnection();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Rekening bijschrijven
		/// </summary>
		/// <param name="rekening"></param>
		private void AppendRekening(Rekening rekening)
		{
			try
			{
				var rs = new Recordset();
				rs.Open("SELECT * From Rekeningen Where RekeningenID=0", Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
				rs.AddNew();

				// With a length of 6, "604" is stored as "604000" and "6040001" as "604000".
				if (rekening.Nummer.Length < mintLengteRekeningnr)
				{
					rs.Fields["Rekeningnr"].Value = rekening.Nummer.PadRight(mintLengteRekeningnr, '0');
				}
				else if (rekening.Nummer.Length > mintLengteRekeningnr)
				{
					rs.Fields["Rekeningnr"].Value = rekening.Nummer.Substring(0, mintLengteRekeningnr);
				}
				else
				{
					rs.Fields["Rekeningnr"].Value = rekening.Nummer;
				}
					
				rs.Fields["Omschrijving"].Value = rekening.Omschrijving;
				rs.Fields["Domein"].Value = 1;

				// Class, group and subgroup use the first 1, 2 and 3 characters of the number as
				// imported, so "604000" looks up "6", "60" and "604". A number shorter than three
				// characters throws here and the account is logged and not saved.
				var klasseID = GetRekeningKlassenID(rekening.Nummer.Substring(0, 1));
				var groepID = GetRekeningGroepenID(rekening.Nummer.Substring(0, 2));
				var subgroepID = GetRekeningSubgroepenID(rekening.Nummer.Substring(0, 3));

				if (klasseID != null)
				{
					rs.Fields["RekeningKlassenID"].Value = klasseID;
				}
				if (groepID != null)
				{
					rs.Fields["RekeningGroepenID"].Value = groepID;
				}
				if (subgroepID != null)
				{
					rs.Fields["RekeningSubgroepenID"].Value = subgroepID;
				}

				rs.Update();
				rs.Close();
				rs = null;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
		}

		/// <summary>
		/// Zoek RekeningKlassenID
		/// </summary>
		/// <param name="klasse"></param>
		/// <returns></returns>
		private int? GetRekeningKlassenID(string klasse)
		{
			try
			{
				var rs = new Recordset();
				rs.Open("SELECT * From RekeningKlassen Where Klasse='" + SqlText(klasse) + "'", Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
				if (!rs.EOF)
				{
					var rekeningKlassenID = (Int32)rs.Fields["RekeningKlassenID"].Value;
					rs.Close();
					rs = null;
					return rekeningKlassenID;
				}
				rs.Close();
				rs = null;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Zoek RekeningGroepenID
		/// </summary>
		/// <param name="groep"></param>
		/// <returns></returns>
		private int? GetRekeningGroepenID(string groep)
		{
			try
			{
				var rs = new Recordset();
				rs.Open("SELECT * From RekeningGroepen Where Groep='" + SqlText(groep) + "'", Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
				if (!rs.EOF)
				{
					var rekeningGroepenID = (Int32)rs.Fields["RekeningGroepenID"].Value;
					rs.Close();
					rs = null;
					return rekeningGroepenID;
				}
				rs.Close();
				rs = null;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Zoek RekeningSubgroepenID
		/// </summary>
		/// <param name="subgroep"></param>
		/// <returns></returns>
		private int? GetRekeningSubgroepenID(string subgroep)
		{
			try
			{
				var rs = new Recordset();
				rs.Open("SELECT * From RekeningSubgroepen Where Subgroep='" + SqlText(subgroep) + "'", Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
				if (!rs.EOF)
				{
					var rekeningSubgroepenID = (Int32)rs.Fields["RekeningSubgroepenID"].Value;
					rs.Close();
					rs = null;
					return rekeningSubgroepenID;
				}
				rs.Close();
				rs = null;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Verkoopfacturen creëren
		/// Verkoopboek + details
		/// </summary>
		/// <returns></returns>
		public bool BuildVerkoopfacturen()
		{
			var isOpen = false;
			try
			{
				isOpen = OpenConnection();
				if (isOpen)
				{
					if (root.VerkoopFacturen != null)
					{
						// All invoices go into one transaction, which is committed after the loop;
						// errors inside AppendVerkoopFactuur are caught there and do not stop the
						// commit.
						Cn.BeginTrans();

						var facturen = root.VerkoopFacturen.ToList();
						foreach (var factuur in facturen)
						{
							// Customers, accounts and cost centres must already be in the
							// database, since each invoice and its lines are resolved against
							// them.
							AppendVerkoopFactuur(factuur);
						}

						Cn.CommitTrans();
					}
					CloseConnection();
				}
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
				if (isOpen) CloseConnection();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Verkoopfactuur bijschrijven
		/// Verkoopboek + details
		/// </summary>
		/// <param name="item"></param>
		private void AppendVerkoopFactuur(VerkoopFactuur item)
		{
			try
			{
				var rs = new Recordset();
				rs.Open("SELECT * From VerkoopboekMaster Where VerkoopboekMasterID=0", Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
				rs.AddNew();

				// A missing journal code gives null here, and that null is what is written to
				// DagboekenID.
				rs.Fields["DagboekenID"].Value = GetDagboekenID(item.DagboekCode);
				
				var boekmaanden = GetBoekmaandenID(item.Datum);
				// Each check below returns before rs.Update, so an invoice with a missing booking
				// month, customer, document type or currency is logged and not saved.
				if (boekmaanden == null)
				{
					LogValsavan_e.Instance.Write("AppendVerkoopFactuur", "Boekmaand niet gevonden");
					return;
				}
				rs.Fields["BoekmaandenID"].Value = boekmaanden.BoekmaandenID;
				rs.Fields["AangiftePeriode"].Value = boekmaanden.Boekmaand;

				rs.Fields["Factuurnr"].Value = item.Nummer;

				// The customer is found by its numeric Refnr, which AppendKlant filled from the
				// customer's Nummer.
				var klantenID = GetKlantenID(item.KlantRef.nummer);
				if (klantenID == null)
				{
					LogValsavan_e.Instance.Write("AppendVerkoopFactuur", "Klant niet gevonden");
					return;
				}
				rs.Fields["KlantenID"].Value = klantenID;

				// Info is cut to its first 50 characters; shorter text and null are stored as they
				// are.
				if (item.Info != null && item.Info.Length > 50)
				{
					rs.Fields["Info"].Value = item.Info.Substring(0, 50);
				}
				else
				{
					rs.Fields["Info"].Value = item.Info;
				}

				rs.Fields["Datum"].Value = item.Datum;
				rs.Fields["Vervaldag"].Value = item.VervalDag;
				rs.Fields["Bedrag"].Value = item.Bedrag;

				// The text form of Document is both stored as Soort and used as the Code to look
				// up the document type.
				rs.Fields["Soort"].Value = item.Document.ToString();

				var documentTypesID = GetDocumentTypesID(item.Document.ToString());
				if (documentTypesID == null)
				{
					LogValsavan_e.Instance.Write("AppendVerkoopFactuur", "Documenttype niet gevonden");
					return;
				}
				rs.Fields["DocumentTypesID"].Value = documentTypesID;

				rs.Fields["Openstaand"].Value = true;

				// The currency is always looked up as EUR, whatever the invoice holds.
				var muntenID = GetMuntenID();
				if (muntenID == null)
				{
					LogValsavan_e.Instance.Write("AppendVerkoopFactuur", "Munt niet gevonden");
					return;
				}
				rs.Fields["MuntenID"].Value = muntenID;

				// A line on an unknown account skips the whole invoice, so no invoice is saved
				// without all of its lines.
				if (item.Details.Any(detail => GetRekeningenID(detail.RekeningRef.nummer) == null))
				{
					LogValsavan_e.Instance.Write("AppendVerkoopFactuur", "Rekeningnummer niet gevonden");
					return;
				}

				// The master row is saved first because its new ID is needed by every detail line.
				rs.Update();
				var verkoopboekMasterID = (Int32)rs.Fields["VerkoopboekMasterID"].Value;
				rs.Close();
				rs = null;

				var details = item.Details.ToList();
				foreach (var detail in details)
				{
					// Each line is written on its own; a line that fails is logged and skipped
					// while the other lines and the master row stay saved.
					AppendVerkoopboekDetail(verkoopboekMasterID, item.Datum, detail);
				}
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
		}

		/// <summary>
		/// Zoek DagboekenID
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		private int? GetDagboekenID(string code)
		{
			try
			{
				// An empty journal code defaults to "VD"; a null code is passed on unchanged.
				if (code == "") code = "VD";
				var rs = new Recordset();
				rs.Open("SELECT * From Dagboeken Where Code='" + SqlText(code) + "'", Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
				if (!rs.EOF)
				{
					var dagboekenID = (Int32)rs.Fields["DagboekenID"].Value;
					rs.Close();
					rs = null;
					return dagboekenID;
				}
				rs.Close();
				rs = null;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Zoek BoekmaandenID
		/// </summary>
		/// <param name="datum"></param>
		/// <returns></returns>
		private Boekmaanden GetBoekmaandenID(DateTime datum)
		{
			var b = new Boekmaanden();
			try
			{
				var rs = new Recordset();
				// Picks the latest booking month that starts on or before the invoice date, for
				// example months 1 Jan, 1 Feb and 1 Mar with date 15 Feb give 1 Feb. The date is
				// written with DateTime's default string form and passed to CDate, which on SQL is
				// called as dbo.CDate.
				rs.Open("SELECT * From Boekmaanden Where Boekmaand<=" + (Valsavan_eSettings.SQL ? "dbo." : "") + "CDate('" + datum + "') ORDER BY Boekmaand DESC", Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
				if (!rs.EOF)
				{
					var boekmaandenID = (Int32)rs.Fields["BoekmaandenID"].Value;
					b.BoekmaandenID = boekmaandenID;
					b.Boekmaand = (DateTime) rs.Fields["Boekmaand"].Value;
					rs.Close();
					return b;
				}
				rs.Close();
				rs = null;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Zoek KlantenID
		/// </summary>
		/// <param name="nummer"></param>
		/// <returns></returns>
		private int? GetKlantenID(string nummer)
		{
			try
			{
				var rs = new Recordset();
				// Int32.Parse makes "00123" match Refnr 123; a non-numeric reference throws, is
				// logged and gives null.
				rs.Open("SELECT * From Klanten Where Refnr=" + Int32.Parse(nummer), Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
				if (!rs.EOF)
				{
					var klantenID = (Int32)rs.Fields["KlantenID"].Value;
					rs.Close();
					rs = null;
					return klantenID;
				}
				rs.Close();
				rs = null;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Zoek DocumentTypesID
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		private int? GetDocumentTypesID(string code)
		{
			try
			{
				var rs = new Recordset();
				rs.Open("SELECT * From DocumentTypes Where Code='" + SqlText(code) + "'", Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
				if (!rs.EOF)
				{
					var documentTypesID = (Int32)rs.Fields["DocumentTypesID"].Value;
					rs.Close();
					rs = null;
					return documentTypesID;
				}
				rs.Close();
				rs = null;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Zoek MuntenID
		/// </summary>
		/// <returns></returns>
		private int? GetMuntenID()
		{
			try
			{
				var rs = new Recordset();
				rs.Open("SELECT * From Munten Where Munt='EUR'", Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
				if (!rs.EOF)
				{
					var muntenID = (Int32)rs.Fields["MuntenID"].Value;
					rs.Close();
					rs = null;
					return muntenID;
				}
				rs.Close();
				rs = null;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Verkoopboek details bijschrijven
		/// </summary>
		/// <param name="verkoopboekMasterID"></param>
		/// <param name="datum"></param>
		/// <param name="detail"></param>
		private void AppendVerkoopboekDetail(long verkoopboekMasterID, DateTime datum, Detail detail)
		{
			try
			{
				var rs = new Recordset();
				rs.Open("SELECT * From VerkoopboekDetail Where VerkoopboekMasterID=0", Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
				rs.AddNew();

				rs.Fields["VerkoopboekMasterID"].Value = verkoopboekMasterID;

				// The account was already checked in AppendVerkoopFactuur, so this lookup normally
				// succeeds; when it fails, the line is logged and not saved.
				var rekeningenID = GetRekeningenID(detail.RekeningRef.nummer);
				if (rekeningenID == null)
				{
					LogValsavan_e.Instance.Write("AppendVerkoopboekDetail", "Rekeningnummer niet gevonden");
					return;
				}
				rs.Fields["RekeningenID"].Value = rekeningenID;

				// bij invoer van verkoopfacturen hoeft btwCode niet ingevuld te zijn
				int? btwvoetenperCodeID = null;
				// A line without VAT data, or whose rate cannot be resolved, is saved without
				// BTWvoetenPerCode_VerkoopID.
				if (detail.BTW != null)
				{
					btwvoetenperCodeID = GetBTWvoetenPerCode_VerkoopID(detail.BTW.voet, detail.BTW.code, datum);
				}
				if (btwvoetenperCodeID != null)
				{
					rs.Fields["BTWvoetenPerCode_VerkoopID"].Value = btwvoetenperCodeID;
				}

				rs.Fields["Bedrag"].Value = detail.Totaal;

				if (detail.Info != null && detail.Info.Length > 50)
				{
					rs.Fields["Info"].Value = detail.Info.Substring(0, 50);
				}
				else
				{
					rs.Fields["Info"].Value = detail.Info;
				}

				// An unknown cost-centre code leaves the field empty and the line is still saved.
				if (detail.KostenplaatsRef != null)
				{
					var kostenplaatsenID = GetKostenplaatsenID(detail.KostenplaatsRef.code);
					if (kostenplaatsenID != null)
					{
						rs.Fields["KostenplaatsenID"].Value = kostenplaatsenID;
					}
				}

				rs.Update();
				rs.Close();
				rs = null;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
		}

		/// <summary>
		/// Zoek RekeningenID
		/// </summary>
		/// <param name="nummer"></param>
		/// <returns></returns>
		private int? GetRekeningenID(string nummer)
		{
			try
			{
				// Uses the same padding and truncation as AppendRekening, so imported references
				// match the stored Rekeningnr; for example "70" with length 6 searches "700000".
				if (nummer.Length < mintLengteRekeningnr)
				{
					nummer = nummer.PadRight(mintLengteRekeningnr, '0');
				}
				else if (nummer.Length > mintLengteRekeningnr)
				{
					nummer = nummer.Substring(0, mintLengteRekeningnr);
				}

				var rs = new Recordset();
				rs.Open("SELECT * From Rekeningen Where Rekeningnr='" + SqlText(nummer) + "'", Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
				if (!rs.EOF)
				{
					var rekeningenID = (Int32)rs.Fields["RekeningenID"].Value;
					rs.Close();
					rs = null;
					return rekeningenID;
				}
				rs.Close();
				rs = null;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Zoek BTWvoetenPerCode_VerkoopID
		/// </summary>
		/// <param name="btwVoet"></param>
		/// <param name="btwCode"></param>
		/// <param name="datum"></param>
		/// <returns></returns>
		private int? GetBTWvoetenPerCode_VerkoopID(string btwVoet, string btwCode, DateTime datum)
		{
			try
			{
				// An empty rate or code skips the query and returns null without logging; a null
				// value is not caught by this check.
				if (btwVoet != "" && btwCode != "")
				{
					var rs = new Recordset();

					// Parsed and written into the SQL with a '.' as decimal point, as XML writes
					// numbers, whatever the current culture; for example "21" becomes 21.
					var btwvoetWaarde = Decimal.Parse(btwVoet, CultureInfo.InvariantCulture);
					// Joins the rate-per-code table to its rate and code tables so that one query
					// can filter on the rate value, the code and the valid-from date.
					var sqlString = "SELECT BTWvoetenPerCode_VerkoopID, BTWvoeten.BTWvoet, BTWcodes_Verkoop.BTWcode, Geldigheidsdatum " +
									"FROM ((BTWvoetenPerCode_Verkoop INNER JOIN BTWvoeten ON BTWvoetenPerCode_Verkoop.BTWvoetenID = BTWvoeten.BTWvoetenID) INNER JOIN " +
									"BTWcodes_Verkoop ON BTWvoetenPerCode_Verkoop.BTWcodes_VerkoopID = BTWcodes_Verkoop.BTWcodes_VerkoopID) " +
									"WHERE BTWvoet=" + btwvoetWaarde.ToString(CultureInfo.InvariantCulture);
					if (btwvoetWaarde == 0) sqlString += " AND BTWcode='" + SqlText(btwCode) + "'"; // indien vrijgesteld is er een code 0, 0ex, 0key,
					sqlString += " AND Geldigheidsdatum<=" + (Valsavan_eSettings.SQL ? "dbo." : "") + "CDate('" + datum + "')";
					sqlString += " ORDER BY Geldigheidsdatum DESC";

					// Ordered newest first, so the first row is the rate that was valid on the
					// invoice date, for example valid-from dates in 2010 and 2020 with a 2023
					// invoice give the 2020 row.
					rs.Open(sqlString, Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
					if (!rs.EOF)
					{
						var btwvoetenperCodeID = (Int32)rs.Fields["BTWvoetenPerCode_VerkoopID"].Value;
						rs.Close();
						rs = null;
						return btwvoetenperCodeID;
					}
					LogValsavan_e.Instance.Write("GetBTWvoetenPerCode_VerkoopID", "BTW-code niet gevonden: " + btwCode);
					rs.Close();
					rs = null;
				}
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Zoek KostenplaatsenID
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		private int? GetKostenplaatsenID(string code)
		{
			try
			{
				var rs = new Recordset();
				rs.Open("SELECT * From Kostenplaatsen Where KostenplaatsCode='" + SqlText(code) + "'", Cn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
				if (!rs.EOF)
				{
					var kostenplaatsenID = (Int32)rs.Fields["KostenplaatsenID"].Value;
					rs.Close();
					rs = null;
					return kostenplaatsenID;
				}
				rs.Close();
				rs = null;
			}
			catch (Exception ex)
			{
				LogValsavan_e.Instance.Write(ex.StackTrace, ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Tekstwaarde veilig maken voor gebruik binnen quotes in SQL
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private static string SqlText(string value)
		{
			// Doubles each single quote so the value stays inside one quoted SQL literal, for
			// example "d'Or" becomes "d''Or"; null is returned as null.
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Result of GetBoekmaandenID: the booking month's key and its start date, which
		/// AppendVerkoopFactuur writes to BoekmaandenID and AangiftePeriode.
		/// </summary>
		private class Boekmaanden
		{
			public int BoekmaandenID { get; set; }
			public DateTime Boekmaand { get; set; }
		}
	}
}
