/*
 * Checks the language tables: the available languages, English texts by default, French after a
 * change, and "undefined" for an unknown key. The second test reaches the internal CryptDecrypt
 * class by reflection, encrypts a small text file, decrypts it back to the same text and checks
 * that the encrypted file was released.
 */
using System;
using System.IO;
using System.Linq;
using Languages;
using Xunit;

public class LangueTests
{
	[Fact]
	public void ChangementLangue_DonneLesTextesDeLaNouvelleLangue()
	{
		new cs_langue("");
		Assert.Equal(new[] { "Anglais", "Francais" }, cs_langue.GetLanguesDispo().OrderBy(l => l));
		Assert.Equal("Error", cs_langue.GetString("erreur"));

		cs_langue.ChangementLangue("Francais");

		Assert.Equal("Erreur", cs_langue.GetString("erreur"));
		Assert.Equal("Répertoire", cs_langue.GetString("repertoire"));
		Assert.Equal("undefined", cs_langue.GetString("cle_inconnue"));
	}

	[Fact]
	public void DecryptFile_RendLeTexte_EtLibereLeFichier()
	{
		object crypt = Activator.CreateInstance(typeof(cs_langue).Assembly.GetType("Languages.CryptDecrypt"));
		string clair = Path.GetTempFileName(), chiffre = Path.GetTempFileName();
		File.WriteAllText(clair, "erreur;Error");
		crypt.GetType().GetMethod("EncryptFile").Invoke(crypt, new object[] { clair, chiffre });

		Assert.Equal("erreur;Error", crypt.GetType().GetMethod("DecryptFile").Invoke(crypt, new object[] { chiffre }));
		// Opening the file exclusively succeeds only if DecryptFile has closed it.
		File.Open(chiffre, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
	}
}
