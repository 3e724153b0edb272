/*
 * Command-line entry point that deserializes the XML file named by the first argument into Root
 * and gives it to ImportBuilder, together with an optional dossier from the second argument. It
 * then runs the steps in a fixed order and prints what each Build step returns.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using SyvaRel;

namespace Import
{
	/// <summary>
	/// Import.exe bestand.xml [dossier]: leest het XML-bestand en voert alle Build-stappen uit.
	/// </summary>
	public class Program
	{
		public static void Main(string[] args)
		{
			Root root;
			using (var stream = File.OpenRead(args[0]))
			{
				root = (Root)new XmlSerializer(typeof(Root)).Deserialize(stream);
			}
			var builder = new ImportBuilder(args.Length > 1 ? args[1] : null, root);
			// Must run before BuildRekeningen, which pads or cuts account numbers to the length
			// read here.
			builder.GetLengteRekeningnr();
			Console.WriteLine("Klanten: " + builder.BuildKlanten());
			Console.WriteLine("Kostenplaatsen: " + builder.BuildKostenplaatsen());
			Console.WriteLine("Rekeningen: " + builder.BuildRekeningen());
			Console.WriteLine("Verkoopfacturen: " + builder.BuildVerkoopfacturen());
		}
	}
}
