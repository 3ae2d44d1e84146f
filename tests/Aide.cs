using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What the tests share: closing the dialog a call opens, an empty project file, and what a
/// person does with the mouse and keys on a control.
/// </summary>
static class Aide
{
	/// <summary>
	/// Runs the call, closes each dialog it opens and returns the captions of those dialogs.
	/// </summary>
	public static string Fermer(Action appel)
	{
		return Repondre(appel, DialogResult.Cancel);
	}

	/// <summary>
	/// Runs the call, answers each dialog it opens as a person's button would and returns the
	/// captions of those dialogs.
	/// </summary>
	public static string Repondre(Action appel, DialogResult reponse)
	{
		string titres = "";
		Timer t = new Timer();
		t.Interval = 50;
		t.Tick += delegate
		{
			foreach (Form f in new ArrayList(Application.OpenForms))
				if (f.Modal)
				{
					titres += f.Text + ";";
					f.DialogResult = reponse;
				}
		};
		t.Start();
		appel();
		t.Stop();
		return titres;
	}

	/// <summary>
	/// A project file with no day type and no action for the device, laid out as
	/// fichier_sortie.Enregistrer writes it.
	/// </summary>
	public static string ProjetVide(string materiel)
	{
		byte[] b = Enumerable.Repeat((byte)0xFF, 75264).ToArray();
		Encoding.ASCII.GetBytes(materiel).CopyTo(b, 0);
		b[1600] = b[1601] = b[1602] = b[1603] = 0;
		string chemin = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tm2");
		File.WriteAllBytes(chemin, b);
		return chemin;
	}

	/// <summary>
	/// Raises a protected event method (OnMouseDown, OnKeyDown...) of a control, as a person's
	/// mouse or key does.
	/// </summary>
	public static void Appeler(Control c, string methode, EventArgs e)
	{
		typeof(Control).GetMethod(methode, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
	}

	public static void Clic(Control c, int x, int y, int clics)
	{
		Appeler(c, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, clics, x, y, 0));
		Appeler(c, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, clics, x, y, 0));
	}

	public static Bitmap Dessin(Control c)
	{
		Bitmap bmp = new Bitmap(c.Width, c.Height);
		c.DrawToBitmap(bmp, new Rectangle(0, 0, c.Width, c.Height));
		return bmp;
	}

	/// <summary>
	/// The first point, column by column, whose colour passes the test; Point.Empty if none.
	/// </summary>
	public static Point Trouver(Bitmap bmp, Func<Color, bool> test)
	{
		for (int x = 0; x < bmp.Width; x++)
			for (int y = 0; y < bmp.Height; y++)
				if (test(bmp.GetPixel(x, y)))
					return new Point(x, y);
		return Point.Empty;
	}
}
