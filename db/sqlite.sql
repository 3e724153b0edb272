-- Stands in for the Access database Valsavan-e.mdb: the tables and columns that ImportBuilder uses, as an SQLite file.
CREATE TABLE ParametersBoekhouding (ParametersBoekhoudingID INTEGER PRIMARY KEY, LengteRekeningnr INT);
CREATE TABLE Landen (LandenID INTEGER PRIMARY KEY, ISOcode TEXT);
CREATE TABLE Gemeenten (GemeentenID INTEGER PRIMARY KEY, Postnr TEXT, Gemeente TEXT);
CREATE TABLE Klanten (KlantenID INTEGER PRIMARY KEY, Refnr INT, Naam TEXT, StrippedNaam TEXT, Aanhef TEXT, Adres TEXT, Adres2 TEXT,
  LandenID INT, GemeentenID INT, Woonplaats TEXT, Telefoonnr TEXT, Faxnr TEXT, GSMnr TEXT, eMail TEXT, ISOcode TEXT, BTWnr TEXT,
  IBAN TEXT, BIC TEXT, Status INT, TalenID INT);
CREATE TABLE KlantenContacts (KlantenContactsID INTEGER PRIMARY KEY, KlantenID INT, Naam3 TEXT);
CREATE TABLE Kostenplaatsen (KostenplaatsenID INTEGER PRIMARY KEY, KostenplaatsCode TEXT, Omschrijving TEXT);
CREATE TABLE RekeningKlassen (RekeningKlassenID INTEGER PRIMARY KEY, Klasse TEXT);
CREATE TABLE RekeningGroepen (RekeningGroepenID INTEGER PRIMARY KEY, Groep TEXT);
CREATE TABLE RekeningSubgroepen (RekeningSubgroepenID INTEGER PRIMARY KEY, Subgroep TEXT);
CREATE TABLE Rekeningen (RekeningenID INTEGER PRIMARY KEY, Rekeningnr TEXT, Omschrijving TEXT, Domein INT,
  RekeningKlassenID INT, RekeningGroepenID INT, RekeningSubgroepenID INT);
CREATE TABLE Dagboeken (DagboekenID INTEGER PRIMARY KEY, Code TEXT);
CREATE TABLE Boekmaanden (BoekmaandenID INTEGER PRIMARY KEY, Boekmaand DATETIME);
CREATE TABLE DocumentTypes (DocumentTypesID INTEGER PRIMARY KEY, Code TEXT);
CREATE TABLE Munten (MuntenID INTEGER PRIMARY KEY, Munt TEXT);
CREATE TABLE BTWvoeten (BTWvoetenID INTEGER PRIMARY KEY, BTWvoet DECIMAL);
CREATE TABLE BTWcodes_Verkoop (BTWcodes_VerkoopID INTEGER PRIMARY KEY, BTWcode TEXT);
CREATE TABLE BTWvoetenPerCode_Verkoop (BTWvoetenPerCode_VerkoopID INTEGER PRIMARY KEY, BTWvoetenID INT, BTWcodes_VerkoopID INT,
  Geldigheidsdatum DATETIME);
CREATE TABLE VerkoopboekMaster (VerkoopboekMasterID INTEGER PRIMARY KEY, DagboekenID INT, BoekmaandenID INT, AangiftePeriode DATETIME,
  Factuurnr TEXT, KlantenID INT, Info TEXT, Datum DATETIME, Vervaldag DATETIME, Bedrag DECIMAL, Soort TEXT, DocumentTypesID INT,
  Openstaand BIT, MuntenID INT);
CREATE TABLE VerkoopboekDetail (VerkoopboekDetailID INTEGER PRIMARY KEY, VerkoopboekMasterID INT, RekeningenID INT,
  BTWvoetenPerCode_VerkoopID INT, Bedrag DECIMAL, Info TEXT, KostenplaatsenID INT);
