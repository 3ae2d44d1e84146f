/*
 * Tests the static reader of device description files against the Automate device in the Devices
 * folder: listing devices, reading its commands and values, looking up an action's command, legend
 * and colours, and loading an unknown device. Before each test the constructor rebuilds the
 * language and description statics and clears the loaded values.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FileDescCommandes;
using Languages;
using Xunit;

public class FichierDescriptionTests
{
	public FichierDescriptionTests()
	{
		new cs_langue("");
		new fichier_description_commandes();
		// Values are cleared so that ListeCommandes can load the device again; FenetrePrincipale
		// notes that it throws on colours of a device already loaded.
		fichier_description_commandes.EffacerValeurs();
	}

	private static string Paires(ArrayList liste)
	{
		// Lists are written as key=value pairs; command labels are trimmed, value labels are
		// compared as read.
		return string.Join(",", liste.Cast<object>().Select(o => o is fichier_description_commandes.ValeursPourAction
			? ((fichier_description_commandes.ValeursPourAction)o).Cle + "=" + ((fichier_description_commandes.ValeursPourAction)o).Valeur
			: ((fichier_description_commandes.CommandesParMateriel)o).Cle + "=" + ((fichier_description_commandes.CommandesParMateriel)o).Valeur.Trim()));
	}

	[Fact]
	public void ListeCommandes_LitLesQuatreTypesDuMateriel()
	{
		Assert.Equal(new[] { "Automate" }, fichier_description_commandes.GetMateriels());
		Assert.EndsWith("Automate_1.lib", fichier_description_commandes.GetFichierMateriel("Automate"));

		Assert.True(fichier_description_commandes.ListeCommandes("Automate"));

		// The expected order interleaves type entries with the commands read under each of them.
		Assert.Equal("rep=Directory,type02=Commands,0021=Start,0022=Stop,type03=Outputs,CMD0301=Output,type04=Levels,CMD0401=Level",
			Paires(fichier_description_commandes.GetCommandes()));
		Assert.Equal("0001=001,0002=002,0003=003", Paires(fichier_description_commandes.GetValeurs("rep")));
		Assert.Equal("0021=0021", Paires(fichier_description_commandes.GetValeurs("0021")));
		Assert.Equal("0100=0000,0101=0001,0102=0002,0103=0003", Paires(fichier_description_commandes.GetValeurs("CMD0301")));
		Assert.Equal("0200=0000,0201=0001,0202=0002", Paires(fichier_description_commandes.GetValeurs("CMD0401")));

		Hashtable info = fichier_description_commandes.RecupInfosAction("0101");
		Assert.Equal("CMD0301", info["commande"]);
		// An action's legend is its command label and value label joined by a colon; a command
		// with its own value, such as 0021, keeps its plain label.
		Assert.Equal("Output:0001", info["legende"]);
		Assert.Equal("Directory:002", fichier_description_commandes.RecupInfosAction("2")["legende"]);
		Assert.Equal("Start", fichier_description_commandes.RecupInfosAction("0021")["legende"]);
		Assert.Equal(Color.FromArgb(0xFF, 0xE6, 0x17, 0x17), fichier_description_commandes.GetCouleursType("0201").colorBorder);
		Assert.Equal(Color.FromArgb(0xFF, 0xF5, 0x76, 0x00), fichier_description_commandes.GetCouleursType("0022").colorBorder);
	}

	[Fact]
	public void UneCopieDuFichierDuMateriel_NEstPasUnAutreMateriel()
	{
		string fichier = Path.Combine(Application.StartupPath, "Devices", "Automate_1.lib");
		// A .bak copy next to the device file must not appear as a second device; finally removes
		// it even when the assertion fails.
		File.Copy(fichier, fichier + ".bak");
		try
		{
			new fichier_description_commandes();
			Assert.Equal(new[] { "Automate" }, fichier_description_commandes.GetMateriels());
		}
		finally
		{
			File.Delete(fichier + ".bak");
		}
	}

	[Fact]
	public void ListeCommandes_MaterielInconnu_NeChargeRien()
	{
		// An unknown device returns false, and a later lookup finds no command and gives back the
		// code as valeur.
		Assert.False(fichier_description_commandes.ListeCommandes("Inconnu"));
		Hashtable info = fichier_description_commandes.RecupInfosAction("0101");
		Assert.Null(info["commande"]);
		Assert.Equal("0101", info["valeur"]);
	}
}
