/*
 * Builds an in-memory catalogue of devices and their commands from text description files, and
 * answers lookups on it for the user interface. Creating an instance scans the Devices folder
 * beside the executable and maps each device name to its file. The static methods then reach that
 * last-created instance, so one must be constructed before they are called. ListeCommandes parses
 * one device file into shared static lists: directory entries, single-code type 02 commands, and
 * type 03/04 commands expanded into numbered ranges of hex codes, with one colour set per type.
 * GetCommandes and GetValeurs turn these lists into display entries, while RecupInfosAction and
 * GetCouleursType go from a code back to its command, legend and colours.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;
using Languages;

namespace FileDescCommandes
{
	/// <summary> Lecture des informations contenues dans les fichiers
	/// de description des commandes</summary>
	public class fichier_description_commandes
	{
		/// <summary>
		/// Device name to the full path of its description file, filled only by the constructor's
		/// folder scan.
		/// </summary>
		private static SortedList materiels;
		/// <summary>
		/// Directory number as written in the file, such as "001", to its four-character code;
		/// created when a type 01 header is read.
		/// </summary>
		private static SortedList repertoires;
		/// <summary>
		/// Command name such as "CMD0201" to its single code, kept exactly as spelled in the file.
		/// </summary>
		private static SortedList commandes_type_2;
		/// <summary>
		/// Command name to a SortedList of index to code: "CMD0301:0100;010F" gives "0000" to
		/// "0100" through "0015" to "010F", sixteen entries.
		/// </summary>
		private static SortedList commandes_type_3;
		private static SortedList commandes_type_4;
		/// <summary>
		/// Type number "1" to "4" to its colour set, added once per type header read.
		/// </summary>
		private static Hashtable CouleursTypes;
		/// <summary>
		/// Last instance built; every static wrapper delegates to it.
		/// </summary>
		private static fichier_description_commandes me;
		
		public fichier_description_commandes()
		{
			// Building again resets the device list and the colours but leaves any loaded command
			// lists in place.
			me = this;
			materiels = new SortedList();
			CouleursTypes = new Hashtable();
			RecuperationFichiers();
		}


		/// <summary>
		/// The device list is kept, so another device can be loaded without rescanning the folder.
		/// Lists are emptied rather than set to null, so GetCommandes2 still shows the type 02, 03
		/// and 04 headings, with nothing under them, even when the next file lacks those types.
		/// </summary>
		public static void EffacerValeurs()
		{
            if (repertoires != null)
			    repertoires.Clear();
            if (commandes_type_2 != null)
			    commandes_type_2.Clear();
            if (commandes_type_3 != null)
			    commandes_type_3.Clear();
            if (commandes_type_4 != null)
			    commandes_type_4.Clear();
            // The colour table must be empty before the next ListeCommandes, because its Add calls
            // throw on a key already present.
            if (CouleursTypes != null)
			    CouleursTypes.Clear();
		}


		public static fichier_description_commandes Me
		{
			get { return me; }
		}


		public static string[] GetMateriels()
		{
			return me.GetMateriels2();
		}


		/// <summary>
		/// Keys come out in SortedList order, so the names are returned sorted.
		/// </summary>
		private string[] GetMateriels2()
		{
			string[] m = new string[materiels.Count];
			int i=0;

			foreach (string key in materiels.Keys)
			{
				m[i] = key;
				i++;
			}
			return m;
		}


		public static string GetFichierMateriel(string nomMateriel)
		{
			return me.GetFichierMateriel2(nomMateriel);
		}


		/// <summary>
		/// An unknown name gives "", which File.Exists reports as missing, so ListeCommandes
		/// returns false for it.
		/// </summary>
		private string GetFichierMateriel2(string nom)
		{
			if (materiels.ContainsKey(nom)) 
			{
				return materiels[nom].ToString();
			}
			return "";
		}


		public static ArrayList GetCommandes()
		{
			return me.GetCommandes2();
		}


		/// <summary>
		/// Builds one flat list for a menu: each type heading followed by its commands indented
		/// with four spaces. For type 02 the Cle is the command's code, which GetValeurs2 returns
		/// as its own single value; for types 03 and 04 it is the command name, which GetValeurs2
		/// expands to its range. Heading keys such as "type02" match no branch there and give an
		/// empty list.
		/// </summary>
		private ArrayList GetCommandes2()
		{
			ArrayList listeCmdType = new ArrayList();

			// The directory heading needs at least one entry, while the other headings only need
			// their list to exist.
			if (repertoires != null && repertoires.Count > 0)
			{
				listeCmdType.Add(new CommandesParMateriel(cs_langue.GetString("repertoire"), "rep"));
			}
			if (commandes_type_2 != null)
			{
				listeCmdType.Add(new CommandesParMateriel(cs_langue.GetString("type02"), "type02"));
				foreach (DictionaryEntry entree in commandes_type_2)
				{
					listeCmdType.Add(new CommandesParMateriel("    " + cs_langue.GetString(entree.Key.ToString()), entree.Value.ToString()));
				}
			}
			if (commandes_type_3 != null)
			{
				listeCmdType.Add(new CommandesParMateriel(cs_langue.GetString("type03"), "type03"));
				foreach (DictionaryEntry entree in commandes_type_3)
				{
					listeCmdType.Add(new CommandesParMateriel("    " + cs_langue.GetString(entree.Key.ToString()), entree.Key.ToString()));
				}
			}
			if (commandes_type_4 != null)
			{
				listeCmdType.Add(new CommandesParMateriel(cs_langue.GetString("type04"), "type04"));
				foreach (DictionaryEntry entree in commandes_type_4)
				{
					listeCmdType.Add(new CommandesParMateriel("    " + cs_langue.GetString(entree.Key.ToString()), entree.Key.ToString()));
				}
			}

			return listeCmdType;
		}


		public static ArrayList GetValeurs(string strCommande)
		{
			return me.GetValeurs2(strCommande);
		}


		private ArrayList GetValeurs2(string strCommande)
		{
			ArrayList listeValeursPossibles = new ArrayList();

			// Commande de type 0
			Regex rxValeursType0 = new Regex(@"^[0-9A-F]{4}$");
			// Commande de type 3
			Regex rxCommandesType3 = new Regex(@"^CMD03[0-9]{2}$"); // 03xx
			// Commande de type 4 
			Regex rxCommandesType4 = new Regex(@"^CMD04[0-9]{2}$"); //04xx

			// Reperoire
			if (strCommande == "rep")
			{
				// Each item has the number "001" as Valeur and the code as Cle; this needs a
				// loaded file with a type 01 header, since repertoires is otherwise null.
				foreach (DictionaryEntry entree in repertoires)
				{
					listeValeursPossibles.Add(new ValeursPourAction(entree.Key.ToString(),entree.Value.ToString()));
				}
			}
			else if (rxValeursType0.IsMatch(strCommande))
			{
				// A code of four digits or capitals A to F stands for itself; a code with
				// lowercase letters fails the pattern and yields an empty list.
				listeValeursPossibles.Add(new ValeursPourAction(strCommande,strCommande));
			}
			else if (rxCommandesType3.IsMatch(strCommande))
			{
				// Only "CMD03" plus two digits reaches here; each item has the index as Valeur and
				// the code as Cle.
				foreach (DictionaryEntry entree in commandes_type_3)
				{
					if (entree.Key.ToString() == strCommande)
					{
						SortedList listeTmp = (SortedList)entree.Value;
						foreach (DictionaryEntry uneEntree in listeTmp)
						{
							listeValeursPossibles.Add(new ValeursPourAction(uneEntree.Key.ToString(),uneEntree.Value.ToString()));
						}
					}
				}
			}
			else if (rxCommandesType4.IsMatch(strCommande))
			{
				foreach (DictionaryEntry entree in commandes_type_4)
				{
					if (entree.Key.ToString() == strCommande)
					{
						SortedList listeTmp = (SortedList)entree.Value;
						foreach (DictionaryEntry uneEntree in listeTmp)
						{
							listeValeursPossibles.Add(new ValeursPourAction(uneEntree.Key.ToString(),uneEntree.Value.ToString()));
						}
					}
				}
			}

			return listeValeursPossibles;
		}


		private void RecuperationFichiers()
		{
			materiels.Clear();
	
			// les fichiers de description du M250T sont de la forme : nom_symbole_xxxx.lib
			Regex rx = new Regex(@"^([a-zA-Z0-9_-]+_[0-9]+\.lib)$");
			Regex splitLib = new Regex(@"[_.]");
			// M250T
			string répertoireDesLibs = Application.StartupPath + @"\Devices";
			string nomFichier;
			string[] splittedS;
			// Only files whose whole name is a name, an underscore, digits and ".lib" are kept, so a
			// copy such as "abc_12.lib.bak" is not. The device name is the text before the first
			// "_" or ".", so "abc_def_12.lib" is listed as "abc". SortedList.Add throws on a
			// duplicate key, so two files that share this first part cannot both be loaded.
			foreach (string f in Directory.GetFiles(répertoireDesLibs))
			{
				nomFichier = Path.GetFileName(f);
				if (rx.IsMatch(nomFichier))
				{
					splittedS = splitLib.Split(nomFichier);
					addHash(splittedS[0], f);
				}
			}

		}


		private string addHash(string key, string name)
		{
			materiels.Add(key, name);
			return name;
		}


		/// <summary>
		/// Returns false only when the device's file is absent. Malformed lines of a recognised
		/// shape can still throw, for example a non-hex range bound or a directory line before any
		/// type 01 header.
		/// </summary>
		public static bool ListeCommandes(string nomMateriel)
		{
			string nomFichier;

			nomFichier = GetFichierMateriel(nomMateriel);

			// #CMDTYPE02
			Regex rxStringCmdType = new Regex(@"^(#CMDTYPE){1}[0-9]{2}");
			// 001:166D
			Regex rxCommandeRepertoire = new Regex(@"^[0-9]{3}:[a-fA-F0-9]{4}");
			// CMD0001:xxxx
			Regex rxCommande = new Regex(@"^(CMD){1}[0-9]{4}:[a-fA-F0-9]{4}");

			if (!File.Exists(nomFichier)) return false;
			// Lecture du fichier, entier, pour qu'il ne reste pas ouvert si une ligne est fausse
			MemoryStream f = new MemoryStream(File.ReadAllBytes(nomFichier));
			// Structure de lecture
			StreamReader monStream = new StreamReader(f);

			// Fonctionnement du décodeur
			string typeCmd="";

			// Lines are sorted only by how they start and others are skipped; typeCmd persists
			// until the next header and decides where later CMD lines go.
			string uneLigne=monStream.ReadLine();
			while (uneLigne != null)
			{
				if (rxStringCmdType.IsMatch(uneLigne))
				{
					Regex myRegex = new Regex(@"(CMDTYPE)");
					// Splitting on a captured group keeps the separator, so "#CMDTYPE02" gives
					// "#", "CMDTYPE", "02" and index 2 is the type; "#CMDTYPE02 x" yields "02 x",
					// which matches no case.
					string[] splitResult = myRegex.Split(uneLigne);
					typeCmd = splitResult[2];

					switch(typeCmd)
					{
						case "01" : 
							// A header replaces its list, dropping entries from an earlier header
							// of the same type, and CouleursTypes.Add then throws because that key
							// is already present.
							repertoires = new SortedList();
							CouleurType uneCouleur = new CouleurType();
							uneCouleur.colorBorder = Color.FromArgb(0xFF, 0x00, 0x51, 0xD4);
							// Alpha 0xC8 makes every type's unselected background partly
							// transparent.
							uneCouleur.colorBgUnselected = Color.FromArgb(0xC8, 0x8D, 0xB5, 0xF2);
							uneCouleur.colorBgSelectedLeft = Color.FromArgb(0xFF, 0x1C, 0x68, 0xE0);
							uneCouleur.colorBgSelectedRight = Color.FromArgb(0xFF, 0x5A, 0x95, 0xF5);
							CouleursTypes.Add("1", uneCouleur);
							break;
						case "02" : 
							commandes_type_2 = new SortedList();
							CouleurType uneCouleur2 = new CouleurType();
							uneCouleur2.colorBorder = Color.FromArgb(0xFF, 0xF5, 0x76, 0x00);
							uneCouleur2.colorBgUnselected = Color.FromArgb(0xC8, 0xF5, 0xD3, 0xB4);
							uneCouleur2.colorBgSelectedLeft = Color.FromArgb(0xFF, 0xF7, 0x81, 0x11);
							uneCouleur2.colorBgSelectedRight = Color.FromArgb(0xFF, 0xFF, 0xA4, 0x4F);
							CouleursTypes.Add("2", uneCouleur2);
							break;
						case "03" : 
							commandes_type_3 = new SortedList();		
							CouleurType uneCouleur3 = new CouleurType();
							uneCouleur3.colorBorder = Color.FromArgb(0xFF, 0x49, 0x2B, 0xA1);
							uneCouleur3.colorBgUnselected = Color.FromArgb(0xC8, 0xC3, 0xB7, 0xE9);
							uneCouleur3.colorBgSelectedLeft = Color.FromArgb(0xFF, 0x5C, 0x40, 0xB0);
							uneCouleur3.colorBgSelectedRight = Color.FromArgb(0xFF, 0xAB, 0x95, 0xED);
							CouleursTypes.Add("3", uneCouleur3);				
							break;
						case "04" : 
							commandes_type_4 = new SortedList();
							CouleurType uneCouleur4 = new CouleurType();
							uneCouleur4.colorBorder = Color.FromArgb(0xFF, 0xE6, 0x17, 0x17);
							uneCouleur4.colorBgUnselected = Color.FromArgb(0xC8, 0xFB, 0xAB, 0xAB);
							uneCouleur4.colorBgSelectedLeft = Color.FromArgb(0xFF, 0xF4, 0x2C, 0x2C);
							uneCouleur4.colorBgSelectedRight = Color.FromArgb(0xFF, 0xFA, 0x61, 0x61);
							CouleursTypes.Add("4", uneCouleur4);										
							break;
					}
				}
				else if (rxCommandeRepertoire.IsMatch(uneLigne))
				{
					Regex myRegex = new Regex(":");
					string[] splitResult = myRegex.Split(uneLigne);
					// "001:166D" stores "001" to "166D"; a repeated number throws in
					// SortedList.Add.
					repertoires.Add(splitResult[0], splitResult[1]);
				}
				else if (rxCommande.IsMatch(uneLigne))
				{
					// A fresh list for each line, because it is stored by reference; the Clear
					// calls below therefore act on an empty list. CMD lines under type 01 or an
					// unknown type are ignored.
					SortedList tmpListe = new SortedList();
					switch(typeCmd)
					{
						case "02" : 
							Regex sepType02 = new Regex(@":|;");
							string[] typeCmd02 = sepType02.Split(uneLigne);
							// "CMD0201:1A2B" stores "CMD0201" to "1A2B"; a repeated name throws.
							commandes_type_2.Add(typeCmd02[0], typeCmd02[1]);
							break;
						case "03" :
							Regex sepType03 = new Regex(@":|;");
							string[] splitResult = sepType03.Split(uneLigne);
							// Both bounds are parsed as hex; the pattern checks only the first, so
							// a missing second bound after ";" makes index 2 out of range.
							int iNb = Convert.ToInt32(splitResult[1], 16);
							int jNb = Convert.ToInt32(splitResult[2], 16);
							tmpListe.Clear();
							// Keys count from "0000" in decimal, while values are uppercase
							// four-digit hex; if the first bound exceeds the second, the range is
							// empty.
							for (int cpt = 0; iNb <= jNb; iNb++)
							{
								tmpListe.Add(cpt.ToString("D4"), iNb.ToString("X4"));
								cpt++;
							}
							commandes_type_3.Add(splitResult[0], tmpListe);							
							break;
						case "04" :
							Regex sepType04 = new Regex(@":|;");
							string[] splitResult4 = sepType04.Split(uneLigne);
							int iNb4 = Convert.ToInt32(splitResult4[1], 16);
							int jNb4 = Convert.ToInt32(splitResult4[2], 16);
							tmpListe.Clear();
							for (int cpt = 0; iNb4 <= jNb4; iNb4++)
							{
								tmpListe.Add(cpt.ToString("D4"), iNb4.ToString("X4"));
								cpt++;
							}
							commandes_type_4.Add(splitResult4[0], tmpListe);							
							break;
					}
				}
				uneLigne=monStream.ReadLine();
			}
			f.Close();

			return true;
		}


		/// <summary>
		/// Returns "commande", "legende" and "valeur", or only "valeur" when the code is found
		/// nowhere. Directories are searched first, then type 02, 03 and 04; the first hit wins,
		/// and the Count checks keep Add from throwing on a second hit.
		/// </summary>
		public static Hashtable RecupInfosAction(string sNom)
		{
			Hashtable infoAction = new Hashtable();
			sNom = sNom.ToLower();
			// Left padding: "a" becomes "000a"; longer codes are left as they are.
			if (sNom.Length < 4)
			{
				while (sNom.Length != 4)
				{
					sNom = "0" + sNom;
				}
			}
			if (repertoires != null)
			{
				if (repertoires.ContainsValue(sNom))
				{
					infoAction.Add("commande", "rep");
					// The legend number is the code read as hex, written in decimal with at least
					// three digits: "000a" gives 10, shown as "010"; "166d" gives 5741.
					int tmp = System.Int32.Parse(sNom, System.Globalization.NumberStyles.HexNumber);
					infoAction.Add("legende", cs_langue.GetString("repertoire") + ":" + tmp.ToString("D3"));
				}
			}
			if ((commandes_type_2 != null) && (infoAction.Count == 0))
			{
				if (commandes_type_2.ContainsValue(sNom))
				{
					foreach (DictionaryEntry entree in commandes_type_2)
					{
						if (entree.Value.ToString() == sNom)
						{
							infoAction.Add("commande", entree.Value);
							infoAction.Add("legende", cs_langue.GetString(entree.Key.ToString()));
							break;
						}
					}
				}
			}
			if (infoAction.Count == 0)
			{
				// Range codes were generated with X4, so the code is uppercased first; "valeur"
				// therefore comes back uppercase unless a directory or type 02 entry matched.
				sNom = sNom.ToUpper();
				if (commandes_type_3 != null)
				{
					foreach (DictionaryEntry entree in commandes_type_3)
					{
						foreach (DictionaryEntry uneEntree in (SortedList)entree.Value)
						{
							if (uneEntree.Value.ToString() == sNom)
							{
								infoAction.Add("commande", entree.Key.ToString());
								// The legend is the translated command name plus the position
								// within its range, such as ":0003" for the fourth code.
								infoAction.Add("legende", cs_langue.GetString(entree.Key.ToString()) + ":" + uneEntree.Key.ToString());
								break;
							}
						}
						// le premier intervalle qui contient le code l'emporte
						if (infoAction.Count != 0)
							break;
					}
				}
				if ((commandes_type_4 != null) && (infoAction.Count == 0))
				{
					foreach (DictionaryEntry entree in commandes_type_4)
					{
						foreach (DictionaryEntry uneEntree in (SortedList)entree.Value)
						{
							if (uneEntree.Value.ToString() == sNom)
							{
								infoAction.Add("commande", entree.Key.ToString());
								infoAction.Add("legende", cs_langue.GetString(entree.Key.ToString()) + ":" + uneEntree.Key.ToString());
								break;
							}
						}
						// le premier intervalle qui contient le code l'emporte
						if (infoAction.Count != 0)
							break;
					}
				}
			}
			infoAction.Add("valeur", sNom);

			return infoAction;
		}

		/// <summary>
		/// Uses the same padding and search order as RecupInfosAction and returns the colour set of
		/// the first category holding the code. An unmatched code gets a new CouleurType, whose
		/// defaults equal the type 01 colours.
		/// </summary>
		public static CouleurType GetCouleursType(string sNom)
		{
			CouleurType colorType = new CouleurType();
			sNom = sNom.ToLower();
			if (sNom.Length < 4)
			{
				while (sNom.Length != 4)
				{
					sNom = "0" + sNom;
				}
			}
			if (repertoires != null)
			{
				if (repertoires.ContainsValue(sNom))
				{
					colorType = (CouleurType)CouleursTypes["1"];
					return colorType;
				}
			}
			if (commandes_type_2 != null)
			{
				if (commandes_type_2.ContainsValue(sNom))
				{
					foreach (DictionaryEntry entree in commandes_type_2)
					{
						if (entree.Value.ToString() == sNom)
						{
							colorType = (CouleurType)CouleursTypes["2"];
							return colorType;
						}
					}
				}
			}
			sNom = sNom.ToUpper();
			if (commandes_type_3 != null)
			{
				foreach (DictionaryEntry entree in commandes_type_3)
				{
					foreach (DictionaryEntry uneEntree in (SortedList)entree.Value)
					{
						if (uneEntree.Value.ToString() == sNom)
						{
							colorType = (CouleurType)CouleursTypes["3"];
							return colorType;
						}
					}
				}
			}
			if (commandes_type_4 != null)
			{
				foreach (DictionaryEntry entree in commandes_type_4)
				{
					foreach (DictionaryEntry uneEntree in (SortedList)entree.Value)
					{
						if (uneEntree.Value.ToString() == sNom)
						{
							colorType = (CouleurType)CouleursTypes["4"];
							return colorType;
						}
					}
				}
			}

			return colorType;
		}

		/// <summary>
		/// The constructor takes the display text first and stores it in Valeur; the second
		/// argument becomes Cle.
		/// </summary>
		public class CommandesParMateriel
		{
			private string myCle;
			private string myValeur;
			public CommandesParMateriel(string strLongName, string strShortName)
			{
				myCle = strShortName;
				myValeur = strLongName;
			}
			public string Cle { get { return myCle; } }
			public string Valeur { get { return myValeur; } }
		}

		/// <summary>
		/// Holds four colours for drawing an item of one type; the defaults match the type 01 set.
		/// </summary>
		public class CouleurType
		{
			private Color _colorBorder;
			private Color _colorBgUnselected;
			private Color _colorBgSelectedLeft;
			private Color _colorBgSelectedRight;
			public CouleurType()
			{
				_colorBorder = Color.FromArgb(0xFF, 0x00, 0x51, 0xD4);
				_colorBgUnselected = Color.FromArgb(0xC8, 0x8D, 0xB5, 0xF2);
				_colorBgSelectedLeft = Color.FromArgb(0xFF, 0x1C, 0x68, 0xE0);
				_colorBgSelectedRight = Color.FromArgb(0xFF, 0x5A, 0x95, 0xF5);
			}
			public Color colorBorder { get { return _colorBorder; } set { _colorBorder = value; } }
			public Color colorBgUnselected { get { return _colorBgUnselected; } set { _colorBgUnselected = value; } }
			public Color colorBgSelectedLeft { get { return _colorBgSelectedLeft; } set { _colorBgSelectedLeft = value; } }
			public Color colorBgSelectedRight { get { return _colorBgSelectedRight; } set { _colorBgSelectedRight = value; } }
		}

		/// <summary>
		/// Same argument order as CommandesParMateriel: the first argument goes to Valeur, the
		/// second to Cle.
		/// </summary>
		public class ValeursPourAction
		{
			private string myCle;
			private string myValeur;
			public ValeursPourAction(string strLongName, string strShortName)
			{
				myCle = strShortName;
				myValeur = strLongName;
			}
			public string Cle { get { return myCle; } }
			public string Valeur { get { return myValeur; } }
		}
	}
}
