using System;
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
}
