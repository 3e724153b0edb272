-- Stands in for the SQL Server database: the tables and columns that ImportBuilder uses, in PostgreSQL.
CREATE TABLE ParametersBoekhouding (ParametersBoekhoudingID SERIAL PRIMARY KEY, LengteRekeningnr INT);
CREATE TABLE Landen (LandenID SERIAL PRIMARY KEY, ISOcode TEXT);
CREATE TABLE Gemeenten (GemeentenID SERIAL PRIMARY KEY, Postnr TEXT, Gemeente TEXT);
CREATE TABLE Klanten (KlantenID SERIAL PRIMARY KEY, Refnr INT, Naam TEXT, StrippedNaam TEXT, Aanhef TEXT, Adres TEXT, Adres2 TEXT,
  LandenID INT, GemeentenID INT, Woonplaats TEXT, Telefoonnr TEXT, Faxnr TEXT, GSMnr TEXT, eMail TEXT, ISOcode TEXT, BTWnr TEXT,
  IBAN TEXT, BIC TEXT, Status INT, TalenID INT);
CREATE TABLE KlantenContacts (KlantenContactsID SERIAL PRIMARY KEY, KlantenID INT, Naam3 TEXT);
CREATE TABLE Kostenplaatsen (KostenplaatsenID SERIAL PRIMARY KEY, KostenplaatsCode TEXT, Omschrijving TEXT);
CREATE TABLE RekeningKlassen (RekeningKlassenID SERIAL PRIMARY KEY, Klasse TEXT);
CREATE TABLE RekeningGroepen (RekeningGroepenID SERIAL PRIMARY KEY, Groep TEXT);
CREATE TABLE RekeningSubgroepen (RekeningSubgroepenID SERIAL PRIMARY KEY, Subgroep TEXT);
CREATE TABLE Rekeningen (RekeningenID SERIAL PRIMARY KEY, Rekeningnr TEXT, Omschrijving TEXT, Domein INT,
  RekeningKlassenID INT, RekeningGroepenID INT, RekeningSubgroepenID INT);
CREATE TABLE Dagboeken (DagboekenID SERIAL PRIMARY KEY, Code TEXT);
CREATE TABLE Boekmaanden (BoekmaandenID SERIAL PRIMARY KEY, Boekmaand TIMESTAMP);
CREATE TABLE DocumentTypes (DocumentTypesID SERIAL PRIMARY KEY, Code TEXT);
CREATE TABLE Munten (MuntenID SERIAL PRIMARY KEY, Munt TEXT);
CREATE TABLE BTWvoeten (BTWvoetenID SERIAL PRIMARY KEY, BTWvoet DECIMAL);
CREATE TABLE BTWcodes_Verkoop (BTWcodes_VerkoopID SERIAL PRIMARY KEY, BTWcode TEXT);
CREATE TABLE BTWvoetenPerCode_Verkoop (BTWvoetenPerCode_VerkoopID SERIAL PRIMARY KEY, BTWvoetenID INT, BTWcodes_VerkoopID INT,
  Geldigheidsdatum TIMESTAMP);
CREATE TABLE VerkoopboekMaster (VerkoopboekMasterID SERIAL PRIMARY KEY, DagboekenID INT, BoekmaandenID INT, AangiftePeriode TIMESTAMP,
  Factuurnr TEXT, KlantenID INT, Info TEXT, Datum TIMESTAMP, Vervaldag TIMESTAMP, Bedrag DECIMAL, Soort TEXT, DocumentTypesID INT,
  Openstaand BOOLEAN, MuntenID INT);
CREATE TABLE VerkoopboekDetail (VerkoopboekDetailID SERIAL PRIMARY KEY, VerkoopboekMasterID INT, RekeningenID INT,
  BTWvoetenPerCode_VerkoopID INT, Bedrag DECIMAL, Info TEXT, KostenplaatsenID INT);
CREATE SCHEMA dbo;
CREATE FUNCTION dbo.CDate(text) RETURNS timestamp AS $$ SELECT $1::timestamp $$ LANGUAGE sql;
