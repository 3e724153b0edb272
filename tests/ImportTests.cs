/*
 * Builds a fresh database for each test, runs ImportBuilder steps against it, and compares the
 * rows written with expected strings. It also checks the settings that Valsavan_eSettings reads
 * from the registry. Access databases are SQLite files under DatabasePath/dossier, while the SQL
 * path drops and recreates a PostgreSQL database. Both schemas are built from db/<engine>.sql
 * followed by example/reference.sql. The tests share the registry key, the log file and the static
 * SQL switch, and each test restores what it changes.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Win32;
using Mono.Data.Sqlite;
using Npgsql;
using SyvaRel;
using Valsavan_eConfiguration;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The settings, and each import through ImportBuilder on a new database made from db/ and example/reference.sql.
	/// One class, so the tests run one after another: the SQL test switches Valsavan_eSettings.SQL.
	/// </summary>
	public class ImportTests
	{
		/// <summary>
		/// Four folders up from the test output folder; Schema reads db/ and example/ from here.
		/// </summary>
		private static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
		/// <summary>
		/// Also written to the registry as Path, so ImportBuilder opens the same dossier folders
		/// that NewAccessDatabase creates.
		/// </summary>
		private static readonly string DatabasePath = Path.Combine(Path.GetTempPath(), "valsavane-tests");
		/// <summary>
		/// Keeps the Provider pair; the settings test expects the same text without it from
		/// ConnectionStringSQLNoProvider.
		/// </summary>
		private const string ConnectionSQL = "Provider=SQLOLEDB;Host=/var/run/postgresql;Database=valsavane_test;";

		static ImportTests()
		{
			// Before anything touches Valsavan_eSettings, whose static constructor reads these once.
			WriteSettings("0", ConnectionSQL);
		}

		/// <summary>
		/// Passing null deletes ConnectionSQL to test the missing case; DeleteValue throws when the
		/// value is already absent, so that case relies on an earlier write.
		/// </summary>
		private static void WriteSettings(string sql, string connectionSQL)
		{
			var key = Registry.CurrentUser.CreateSubKey(@"Software\VB and VBA Program Settings\Valsavan-e\Database");
			key.SetValue("SQL", sql);
			key.SetValue("Path", DatabasePath);
			if (connectionSQL == null) key.DeleteValue("ConnectionSQL"); else key.SetValue("ConnectionSQL", connectionSQL);
			key.Close();
		}

		/// <summary>
		/// XML fragments without a Root wrapper, so Load can join them. The data covers a VAT
		/// number with a country prefix, one without, and none. Accounts are four, eight and six
		/// digits long to test padding and cutting.
		/// </summary>
		private const string Stamgegevens = @"
<Klanten>
  <Klant><Nummer>1</Nummer><Naam>Van 't Hof-X</Naam><PostCode>9000</PostCode><Gemeente>Gent</Gemeente><LandIsoCode2>BE</LandIsoCode2>
    <BTWnummer>BE0123456789</BTWnummer><Contact><Naam>Jan</Naam></Contact></Klant>
  <Klant><Nummer>2</Nummer><Naam>Stene BV</Naam><PostCode>8400</PostCode><Gemeente>Stene</Gemeente><LandIsoCode2>BE</LandIsoCode2>
    <BTWnummer>0987654321</BTWnummer></Klant>
  <Klant><Nummer>3</Nummer><Naam>Onbekend</Naam><PostCode>9999</PostCode><Gemeente>Nergens</Gemeente><LandIsoCode2>BE</LandIsoCode2></Klant>
  <Klant><Nummer>4</Nummer><Naam>De Vries</Naam><PostCode>1012</PostCode><Gemeente>Amsterdam</Gemeente><LandIsoCode2>NL</LandIsoCode2></Klant>
</Klanten>
<Kostenplaatsen><Kostenplaats><Code>GENT</Code><Omschrijving>Filiaal Gent</Omschrijving></Kostenplaats></Kostenplaatsen>
<Rekeningen>
  <Rekening><Nummer>7000</Nummer><Omschrijving>Kort</Omschrijving></Rekening>
  <Rekening><Nummer>40001234</Nummer><Omschrijving>Lang</Omschrijving></Rekening>
  <Rekening><Nummer>700100</Nummer><Omschrijving>Juist</Omschrijving></Rekening>
</Rekeningen>";

		/// <summary>
		/// F2 names unknown customer 99, and F4 has an unknown account 9999 and lines without BTW.
		/// F1's lines total 100 + 21 = 121, its Bedrag.
		/// </summary>
		private const string Facturen = @"
<VerkoopFacturen>
  <VerkoopFactuur><Nummer>F1</Nummer><DagboekCode>VD</DagboekCode><Datum>2026-02-15T00:00:00</Datum><VervalDag>2026-03-15T00:00:00</VervalDag>
    <Bedrag>121</Bedrag><Document>Factuur</Document><KlantRef nummer='1' /><Details>
    <Detail><RekeningRef nummer='7000' /><BTW voet='21' code='21' /><Totaal>100</Totaal><KostenplaatsRef code='GENT' /></Detail>
    <Detail><RekeningRef nummer='700100' /><BTW voet='0' code='0ex' /><Totaal>21</Totaal></Detail></Details></VerkoopFactuur>
  <VerkoopFactuur><Nummer>F2</Nummer><DagboekCode>VD</DagboekCode><Datum>2026-08-03T00:00:00</Datum><VervalDag>2026-09-03T00:00:00</VervalDag>
    <Bedrag>50</Bedrag><Document>Creditnota</Document><KlantRef nummer='99' /><Details>
    <Detail><RekeningRef nummer='7000' /><BTW voet='21' code='21' /><Totaal>50</Totaal></Detail></Details></VerkoopFactuur>
  <VerkoopFactuur><Nummer>F3</Nummer><DagboekCode>VD</DagboekCode><Datum>2026-08-03T00:00:00</Datum><VervalDag>2026-09-03T00:00:00</VervalDag>
    <Bedrag>60</Bedrag><Document>Creditnota</Document><KlantRef nummer='2' /><Details>
    <Detail><RekeningRef nummer='7000' /><BTW voet='21' code='21' /><Totaal>60</Totaal></Detail></Details></VerkoopFactuur>
  <VerkoopFactuur><Nummer>F4</Nummer><DagboekCode>VD</DagboekCode><Datum>2026-08-03T00:00:00</Datum><VervalDag>2026-09-03T00:00:00</VervalDag>
    <Bedrag>70</Bedrag><Document>Factuur</Document><KlantRef nummer='2' /><Details>
    <Detail><RekeningRef nummer='7000' /><Totaal>60</Totaal></Detail><Detail><RekeningRef nummer='9999' /><Totaal>10</Totaal></Detail></Details></VerkoopFactuur>
</VerkoopFacturen>";

		private static Root Load(string xml)
		{
			// The wrapper lets Stamgegevens + Facturen deserialize as a single document.
			return (Root)new XmlSerializer(typeof(Root)).Deserialize(new StringReader("<Root>" + xml + "</Root>"));
		}

		private static string Schema(string engine)
		{
			// The reference data script is appended to the schema and run as one command text.
			return File.ReadAllText(Path.Combine(Root, "db", engine + ".sql")) + File.ReadAllText(Path.Combine(Root, "example", "reference.sql"));
		}

		/// <summary>
		/// A new Access database (SQLite file) in the folder of the given dossier.
		/// </summary>
		private static DbConnection NewAccessDatabase(string dossier)
		{
			// Deletes an earlier folder so every run starts from a new file.
			var folder = Path.Combine(DatabasePath, dossier);
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
			Directory.CreateDirectory(folder);
			var cn = new SqliteConnection("Data Source=" + Path.Combine(folder, "Valsavan-e.mdb"));
			cn.Open();
			Execute(cn, Schema("sqlite"));
			return cn;
		}

		private static DbConnection NewSqlDatabase()
		{
			// Pooling off so the connections really close; PostgreSQL refuses DROP DATABASE while
			// other sessions are connected.
			using (var admin = new NpgsqlConnection("Host=/var/run/postgresql;Database=postgres;Pooling=false"))
			{
				admin.Open();
				Execute(admin, "DROP DATABASE IF EXISTS valsavane_test");
				Execute(admin, "CREATE DATABASE valsavane_test");
			}
			// ConnectionStringSQLNoProvider ends in ';', so the appended pair forms a valid
			// string.
			var cn = new NpgsqlConnection(Valsavan_eSettings.ConnectionStringSQLNoProvider + "Pooling=false");
			cn.Open();
			Execute(cn, Schema("postgres"));
			return cn;
		}

		private static void Execute(DbConnection cn, string sql)
		{
			using (var cmd = cn.CreateCommand())
			{
				cmd.CommandText = sql;
				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// The rows of a query, each as its values joined by '|'.
		/// </summary>
		private static List<string> Rows(DbConnection cn, string sql)
		{
			var rows = new List<string>();
			using (var cmd = cn.CreateCommand())
			{
				cmd.CommandText = sql;
				using (var reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						// DBNull becomes an empty field, so "2|STENEBV|1|3|||0987654321" shows two
						// null columns. Dates print in invariant MM/dd/yyyy HH:mm:ss form.
						rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture))));
					}
				}
			}
			return rows;
		}

		private static string Log()
		{
			// A missing log reads as empty, so Assert.Contains fails cleanly instead of throwing.
			return File.Exists(LogValsavan_e.Instance.LogFile) ? File.ReadAllText(LogValsavan_e.Instance.LogFile) : "";
		}

		[Fact]
		public void Settings_AreReadFromTheRegistry()
		{
			// Read once by Valsavan_eSettings' static constructor, after ImportTests' own static
			// constructor has written them.
			Assert.False(Valsavan_eSettings.SQL);
			Assert.Equal(DatabasePath, Valsavan_eSettings.DatabasePath);
			Assert.Equal(ConnectionSQL, Valsavan_eSettings.ConnectionStringSQL);
			Assert.Equal("Host=/var/run/postgresql;Database=valsavane_test;", Valsavan_eSettings.ConnectionStringSQLNoProvider);

			// SQL on without ConnectionSQL: SQL goes off and the path read stays.
			WriteSettings("1", null);
			try
			{
				// Reruns the static constructor so it reads the changed registry values; the
				// finally block rereads the restored ones for the other tests.
				typeof(Valsavan_eSettings).TypeInitializer.Invoke(null, null);
				Assert.False(Valsavan_eSettings.SQL);
				Assert.Equal(DatabasePath, Valsavan_eSettings.DatabasePath);
			}
			finally
			{
				WriteSettings("0", ConnectionSQL);
				typeof(Valsavan_eSettings).TypeInitializer.Invoke(null, null);
			}
		}

		[Fact]
		public void BuildKlanten_SplitsVatNumber_FindsMunicipality_AddsContact()
		{
			using (var cn = NewAccessDatabase("klanten"))
			{
				Assert.True(new ImportBuilder("klanten", Load(Stamgegevens)).BuildKlanten());

				// "Van 't Hof-X" becomes VANTHOFX, and BE0123456789 splits into BE and 0123456789.
				// Postcodes not found leave GemeentenID empty and fill Woonplaats as postcode, two
				// spaces, then town.
				Assert.Equal(new[] {
					"1|VANTHOFX|1|1||BE|0123456789",
					"2|STENEBV|1|3|||0987654321",
					"3|ONBEKEND|1||9999  Nergens||",
					"4|DEVRIES|2||1012  Amsterdam||" },
					Rows(cn, "SELECT Refnr, StrippedNaam, LandenID, GemeentenID, Woonplaats, ISOcode, BTWnr FROM Klanten ORDER BY Refnr"));
				Assert.Equal(new[] { "Jan|1" }, Rows(cn, "SELECT Naam3, Refnr FROM KlantenContacts INNER JOIN Klanten ON KlantenContacts.KlantenID = Klanten.KlantenID"));
			}
		}

		[Fact]
		public void BuildKostenplaatsen_AddsCostCentres()
		{
			using (var cn = NewAccessDatabase("kostenplaatsen"))
			{
				Assert.True(new ImportBuilder("kostenplaatsen", Load(Stamgegevens)).BuildKostenplaatsen());

				Assert.Equal(new[] { "GENT|Filiaal Gent" }, Rows(cn, "SELECT KostenplaatsCode, Omschrijving FROM Kostenplaatsen"));
			}
		}

		[Fact]
		public void BuildRekeningen_PadsOrCutsToTheLength_AndLinksClassGroupSubgroup()
		{
			using (var cn = NewAccessDatabase("rekeningen"))
			{
				// Must be set before GetLengteRekeningnr reads it.
				Execute(cn, "UPDATE ParametersBoekhouding SET LengteRekeningnr=7");
				var builder = new ImportBuilder("rekeningen", Load(Stamgegevens));
				builder.GetLengteRekeningnr();
				Assert.True(builder.BuildRekeningen());

				// With length 7, 7000 is padded to 7000000, 40001234 is cut to 4000123 and 700100
				// becomes 7001000.
				Assert.Equal(new[] { "7000000|Kort|2|2|2", "4000123|Lang|1|1|1", "7001000|Juist|2|2|2" },
					Rows(cn, "SELECT Rekeningnr, Omschrijving, RekeningKlassenID, RekeningGroepenID, RekeningSubgroepenID FROM Rekeningen ORDER BY RekeningenID"));
			}
		}

		[Fact]
		public void GetLengteRekeningnr_WithoutParameters_Uses6()
		{
			using (var cn = NewAccessDatabase("zonderparameters"))
			{
				// Without a parameter row the length falls back to 6, so 7000 becomes 700000.
				Execute(cn, "DELETE FROM ParametersBoekhouding");
				var builder = new ImportBuilder("zonderparameters", Load(Stamgegevens));
				builder.GetLengteRekeningnr();
				builder.BuildRekeningen();

				Assert.Equal("700000", Rows(cn, "SELECT Rekeningnr FROM Rekeningen")[0]);
			}
		}

		private static void BuildAll(string dossier)
		{
			// Master data goes first, because invoice lines are matched against the customers,
			// cost centres and accounts already written.
			var builder = new ImportBuilder(dossier, Load(Stamgegevens + Facturen));
			builder.GetLengteRekeningnr();
			builder.BuildKlanten();
			builder.BuildKostenplaatsen();
			builder.BuildRekeningen();
			Assert.True(builder.BuildVerkoopfacturen());
		}

		/// <summary>
		/// Shared so both engines are checked against the same expected rows.
		/// </summary>
		private static void AssertFacturen(DbConnection cn)
		{
			// F2's customer and the account of one of F4's lines are unknown: both skipped, while F1 and F3 are committed.
			Assert.Equal(new[] { "F1|02/01/2026 00:00:00|1|Factuur|1", "F3|08/01/2026 00:00:00|2|Creditnota|2" },
				Rows(cn, "SELECT Factuurnr, AangiftePeriode, Refnr, Soort, DocumentTypesID FROM VerkoopboekMaster INNER JOIN Klanten ON VerkoopboekMaster.KlantenID = Klanten.KlantenID ORDER BY Factuurnr"));
			// The 21% rate in force on the date (row 4 before July 2026, row 5 after), the zero rate by its code.
			Assert.Equal(new[] { "F1|700000|4|1", "F1|700100|2|", "F3|700000|5|" },
				Rows(cn, "SELECT Factuurnr, Rekeningnr, BTWvoetenPerCode_VerkoopID, KostenplaatsenID FROM (VerkoopboekDetail INNER JOIN VerkoopboekMaster ON VerkoopboekDetail.VerkoopboekMasterID = VerkoopboekMaster.VerkoopboekMasterID) INNER JOIN Rekeningen ON VerkoopboekDetail.RekeningenID = Rekeningen.RekeningenID ORDER BY Factuurnr, Rekeningnr"));
		}

		[Fact]
		public void BuildVerkoopfacturen_Access_SkipsUnknownCustomer_CommitsTheRest()
		{
			using (var cn = NewAccessDatabase("facturen"))
			{
				// Cleared so the message found can only come from this run.
				File.Delete(LogValsavan_e.Instance.LogFile);
				BuildAll("facturen");

				AssertFacturen(cn);
				Assert.Contains("Klant niet gevonden", Log());
			}
		}

		[Fact]
		public void BuildVerkoopfacturen_Sql()
		{
			// The SQL path needs no dossier, so BuildAll gets null; the finally block resets the
			// flag, since the other tests expect Access.
			Valsavan_eSettings.SQL = true;
			try
			{
				using (var cn = NewSqlDatabase())
				{
					BuildAll(null);

					AssertFacturen(cn);
				}
			}
			finally
			{
				Valsavan_eSettings.SQL = false;
			}
		}

		[Fact]
		public void WrongDossier_IsLogged_NothingWritten()
		{
			// The test still expects BuildKlanten to return true even though the connection fails.
			File.Delete(LogValsavan_e.Instance.LogFile);

			Assert.True(new ImportBuilder("bestaat-niet", Load(Stamgegevens)).BuildKlanten());

			Assert.Contains("ImportBuilder.OpenConnection", Log());
			// The provider opens SQLite with FailIfMissing=True, so a wrong dossier creates no
			// file.
			Assert.False(File.Exists(Path.Combine(DatabasePath, "bestaat-niet", "Valsavan-e.mdb")));
		}
	}
}
