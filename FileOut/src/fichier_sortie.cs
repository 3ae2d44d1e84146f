using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using FileDescCommandes;
using Languages;
using CalWidget;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Drawing;

namespace FileOut
{
    /// <summary>
    /// Description résumée de fichier_sortie.
    /// </summary>
    public class fichier_sortie
	{
		public static ArrayList col_journees_type = new ArrayList();
		public static ArrayList col_actions = new ArrayList();
        private static fichier_sortie me;
		/// <summary>
		/// Whole file image is assembled in this buffer and only the first posFichier bytes are
		/// written. With n day types and m actions the file is 75264 + n*(2880+192) + m*130 bytes,
		/// so n=3, m=10 gives 86780.
		/// </summary>
		private static byte[] tamponFichier = new byte[1000000];
		
		/*
		 * Description de l'entête du fichier 
		 */
		private static string _nom;
		private static string _path;
		private static string _flux;
        private static bool _modifie; //Si l'unité est modifiée, le programme le notera et demandera si on veut enregistrer le fichier avant de fermer le programme.

        /// <summary>
        /// Header fields keyed by name. AjouterHeader2 only overwrites keys created in the
        /// constructor, while SetHeader2 can add any key.
        /// </summary>
        private Hashtable fHeader;
		
		/*
		 * Propriétés 
		 */
		public static string nom
		{
			get { return _nom; }
			set{ _nom = value; }
		}

        public static string path
        {
            get { return _path; }
        }

        public static string flux
        {
            get { return _flux; }
        }

        public static bool modifie
        {
            get { return _modifie; }
            set { _modifie = value; }
        }
		public static fichier_sortie Me{ get{return me;}}

		#region Constructeur
		/// <summary>
		/// Each construction replaces the static instance used by the static header accessors, so
		/// only the most recent instance's header is read and written.
		/// </summary>
		public fichier_sortie()
		{
            me=this;
			_modifie = false;
            fHeader = new Hashtable();
            fHeader.Add("nom_projet", "");
            fHeader.Add("materiel", "");
            fHeader.Add("auteur", "");
            fHeader.Add("date", "");
            fHeader.Add("client", "");
            fHeader.Add("commentaires", "");
            fHeader.Add("version", "");
        }
		#endregion

		/*
		 * Efface le fichier de sortie en cours
		 */
        public static void EffacerFichier()
        {
            if (col_actions != null)
            {
                col_actions.Clear();
            }
            if (col_journees_type != null)
            {
                col_journees_type.Clear();
            }
            
            _modifie = false;
        }

        public static void EffacerActions()
        {
            if (col_actions != null)
            {
                col_actions.Clear();
            }
        }
        /*************************************************
		Fonctions relatives aux Propriétés
		*/
        
		/*
		 * Fonctions d'ajout Header
		 */
		private static void AjouterHeader(string cle, string valeur)
		{
			me.AjouterHeader2(cle,valeur);
			return;
		}
		/// <summary>
		/// Unknown keys are ignored, so a file can only fill the seven fields registered in the
		/// constructor.
		/// </summary>
		private void AjouterHeader2(string cle, string valeur)
		{
            if (fHeader[cle] != null)
            {
                fHeader[cle] = valeur;
            }
            return;
		}

		/*
		 * Fonctions de lecture des élements du Header du projet
		 */
		public static string GetHeader(string champ)
		{
			return me.GetHeader2(champ);
		}
		/// <summary>
		/// A missing field returns the literal "undefined" rather than null.
		/// </summary>
		private string GetHeader2(string champ)
		{
            if (fHeader[champ] != null)
            {
                return fHeader[champ].ToString();
            }
            return "undefined";
		}

        /// <summary>
        /// Any header change marks the project as modified, even if the value is unchanged.
        /// </summary>
        public static bool SetHeader(string champ,string valeur)
        {
            _modifie = true;
            return me.SetHeader2(champ,valeur);
        }
        private bool SetHeader2(string champ, string valeur)
        {
              fHeader[champ] = valeur;
              return true;
        }

        /* fonctions de gestion des infos globales du projet
        */
        public static bool AjouterLigne()
        {
            return true;
        }

        /*
		 * Fonction de vérification du format du fichier de projet
		 */
		public bool VerifierFormat()
		{
            if (_nom == "")
            {
                return false;
            }

            string file_name = Path.GetFileName(_nom);
            Regex regExpresFichier= new Regex(@"([a-zA-Z0-9_-]+\.tm2)"); //expression régulière
            if (regExpresFichier.IsMatch(file_name))
            {
                return true;
            }
            else
            {
                return false;
            }
            
		}

		/*
		 * Fonction de lecture du fichier
		 */
		public static bool Charger(string PathNameFile)
        {
            if (!File.Exists(PathNameFile))
            {
                return false;
            }


			_nom="";
            _path = "";
            _modifie = false;
            return ChargerFichier(PathNameFile);

		}

        /// user can save project on hard disk
        /// taking care of eventual existing project
        /// save project close
        /// 
        /// if Confirmer = false
        ///     save project close
        /// else
        ///     ask user to confirm save
        ///     if no confirm
        ///         just close the project
        ///     else 
        ///         if a project exists, well neglect user, but ask if user see confirmation... that's a bit out of logic but so be it.

        public static bool EnregistrerProjet(bool Confirmer)
        {
            bool oui = true; //par défaut on confirme l'enregistrement

            if (Confirmer)
            {
                DialogResult rep = MessageBox.Show(cs_langue.GetString("question_eng_projet"), me.GetHeader2("nom_projet"), MessageBoxButtons.YesNoCancel);
                if (rep == DialogResult.No) { oui = false; }
                else if (rep == DialogResult.Cancel)
                {
                    oui = false;
                    return false;
                    //No changes will be serialized to disk
                    
                }
            }
            if (oui)
            {
                modifie=!Enregistrer();
                return true;
            }
            else { return true; }
                
        }

        /// <summary>
        /// Clearing _nom makes Enregistrer ask for a file name again.
        /// </summary>
        public static bool EnregistrerProjetSous()
        {
            _nom = "";
            return Enregistrer();
        }
        /// <summary>
        /// Writes the whole project into tamponFichier, then to disk in one call. Returns false
        /// if the dialog or the overwrite prompt is declined, or the file cannot be created.
        /// </summary>
        private static bool Enregistrer()
        {
            bool raz = true;
            //On sauvegarde le fichier de sortie de l'unité, c'est à dire un binaire.
            FileStream fichierBinaire = null; //on utilise pas encore le streamWriter pour détecter l'existence du fichier.
            BinaryWriter ecriturefichierBinaire = null;

            ////Enregistrement d'un fichier
            SaveFileDialog fdiag;

            // The overwrite prompt below is shown only when the name was just chosen in this
            // dialog (raz false). Saving again to a known path overwrites without asking.
            if ((_nom == null || _path== null || _nom == ""))
            {
                //on demande d'abord le nom du fichier au cas où il serait non défini.
                raz = false;

                fdiag = new SaveFileDialog();
                fdiag.Filter = "tm2 files (*.tm2)|*.tm2";
                fdiag.Title = cs_langue.GetString("choix_nom_fichier");
                
                if (fdiag.ShowDialog() == DialogResult.OK) //la personne a bien choisi un fichier on peut continuer.
                {
                    _nom = fdiag.FileName;
                    _path = fdiag.FileName;
                }
                else
                {
                    return false;
                }
            }
            //---------------

            if (File.Exists(_path))
            {
                if (raz == false)
                {
                    if (MessageBox.Show(cs_langue.GetString("fichier_a_remplacer"), me.GetHeader2("nom_projet"), MessageBoxButtons.YesNoCancel) != DialogResult.Yes)
                    {
                        return false;
                    }
                        
                }
            }
            //Ce fichier est composé de plusieurs parties :
            // HEADER de 2048 octets
            // LISTE des journées types sur une plage de 100 ans : de 2 octets par jour
            // SUIVI des caractéristiques de chacune des journées type.
            // LISTE des "actions" : de 1440 de 2 octets.
            int nJourheader = col_journees_type.Count;
            int nAction = col_actions.Count;

            //HEADER :
            AjoutArray(0, 128, GetHeader("materiel"));
            AjoutArray(128, 128, GetHeader("nom_projet"));
            AjoutArray(256, 128, GetHeader("auteur"));
            AjoutArray(384, 32, GetHeader("date"));
            AjoutArray(416, 128, GetHeader("client"));
            AjoutArray(544, 1024, GetHeader("commentaires"));                                    //header = le premier élément est le materiel&
            AjoutArray(1568, 32, GetNumVersion());                                   //la version en cours.
            // Both counts are stored as 2-byte little-endian values, so counts above 65535 wrap.
            IntToByte(1600, nJourheader, 2);
            IntToByte(1602, nAction, 2);     //on complète jusqu'à 2048
            // Pads the header with 0xFF up to offset 2048.
            AjoutArray(1604, 444, "");
            
            //On assigne un identifiant à chaque journée type.
            //Cet identifiant est entré à partir de l'emplacement 2048.
            //On entre ensuite uniquement l'identifiant de l'action sous le format WORD.
            
            int i=0;
            // position_fichier is the day type's index in the file. The day table and the section
            // order below both rely on it matching list order.
            foreach (journee_type j in col_journees_type)
            {
                j.position_fichier = i;
                i++;
            }
                         
            int posFichier = 2048; //on se positionne au niveau des 2048 octets 
            DateTime jourCourant = new DateTime(2000,1,1,0,0,0); //on commence le parcours des journées par le 1er janvier 2000.
            // Each year uses 366 slots of 2 bytes, i.e. 732 bytes. 100 years take 73200 bytes and
            // end at 2048+73200 = 75248.
            for (int x = 0; x < 36600;x++)
            {
                // A day with no day type is written as FF FF, which the loader reads as 0xFFFF and
                // skips.
                int iQuelleJT = QuelleJourneeType(jourCourant) ;
                if (iQuelleJT >= 0)
                {
                    IntToByte(posFichier, iQuelleJT, 2);
                }
                else
                {
                    AjoutArray(posFichier, 2, ""); //ici on s'occupe du cas où le jour n'est pas
                    //renseigné dans le planificateur...
                }
                posFichier = posFichier + 2;

                // In a non-leap year a blank slot follows 31 December, so every year starts at a
                // fixed offset. 2001 starts at 2048+732.
                if (jourCourant.Month ==12 && jourCourant.Day == 31 && !DateTime.IsLeapYear(jourCourant.Year))
                {
                    AjoutArray(posFichier, 2, ""); //ici on s'occupe du cas où le jour n'est pas
                    
                    posFichier = posFichier + 2;
                }

                jourCourant = jourCourant.Add(new TimeSpan(1, 0, 0, 0));
            }
            // 75264 = 588*128. The per-minute sections start there, and the loader hard-codes this
            // offset.
            AjoutArray(75248, 16, ""); //on complète à 75264 soit le multiple de 128
            //jusqu'ici 75248 on est bon !

            posFichier = 75264;
            
            // 1440 minutes * 2 bytes = 2880 bytes per day type, in list order. Minutes are read
            // from the agenda starting at the type's idJour, which serves as its own private day.
            foreach (journee_type j in col_journees_type)
            {
                DateTime dParcours = j.idJour;
                for (int unemin =0; unemin < 1440; unemin++)
                {
                   string chActions = QuelleAction(dParcours);
                   
                   if (chActions != null && chActions != "")
                   {
                        AjoutHexa(posFichier, 2, chActions);
                   }
                   else
                   {
                        AjoutArray(posFichier, 2, "");
                   }

                   posFichier = posFichier + 2;
                   dParcours = dParcours.Add(new TimeSpan(0, 1, 0));
                }
            } //on  incrémente le compteur de position dans le fichier.
            //jusqu'ici pas de problèmes on est bien à l'emplacement 75264 + ce qu'il faut.
            //Troisième étape : on enregistre les informations de chacune des journées types.
            //192 octets par journée type : nom (128), couleur (3), complément (61).
            foreach(journee_type jj in col_journees_type)
            {
                AjoutArray(posFichier, 128, jj.nom);
                posFichier = posFichier+128;
                IntToByte(posFichier, jj.couleur.R, 1);
                IntToByte(posFichier+1, jj.couleur.G, 1);
                IntToByte(posFichier+2, jj.couleur.B, 1);
                posFichier = posFichier + 3;
                AjoutArray(posFichier, 61, "");
                posFichier = posFichier + 61;
            } //on  incrémente le compteur de position dans le fichier.
            //jusqu'ici pas de problèmes on est bien à l'emplacement 75264 + ce qu'il faut.
            //Quatrième étape : on enregistre les informations des actions (nom - commmentaires)
            //Format : hexa [2o] + commentaires (128)
            foreach(action ac in col_actions)
            {
                if (ac.nom != null)
                {
                    AjoutHexa(posFichier, 2, ac.nom);
                    posFichier = posFichier + 2;
                }
                else
                {
                    AjoutArray(posFichier, 2, "");
                    posFichier = posFichier + 2;
                }
                if (ac.commentaires != null)
                {
                    AjoutArray(posFichier, 128, ac.commentaires);
                    posFichier = posFichier + 128;
                }
                else 
                {
                    AjoutArray(posFichier, 128, "");
                    posFichier = posFichier + 128;
                }
            }
            //on écrit directement en binaire pour gagner du temps
            byte[] tbWrite = new byte[posFichier];
            // Copies only the used prefix. Bytes past posFichier may still hold data from an
            // earlier, larger save.
            for(int b=0;b<tbWrite.Length;b++)
            {
                tbWrite[b] = tamponFichier[b];
            } 
            // The file is created only now, so a fault while the buffer is assembled leaves the
            // previous file whole.
            try
            {
                fichierBinaire = new FileStream(_path, FileMode.Create);
                ecriturefichierBinaire = new BinaryWriter(fichierBinaire);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);   
                return false;
            }
            ecriturefichierBinaire.Write(tbWrite);
            ecriturefichierBinaire.Close();
            fichierBinaire.Close();
            return true;
        }

		/*
		 * Trouver la position de la journee correspondant au nom sNom
		 */
		private static int PositionJT(string sNom)
		{
			foreach(journee_type jt in col_journees_type)
			{
				if (jt.nom == sNom)
				{
                    return jt.position_fichier ;
				}
			}
            return 1;
		}


		private static string ValeurAction(string sNom)
		{
            foreach (action ac in col_actions)
            {
                if (ac.nom == sNom)
                {
                    return ac.valeur;
                }
            }
            return "0000";
		}
        //on ajoute au fichier un array typé string
        private static void AjoutArray(int pos,int taille,string chaine)
        {
            byte[] zTampon = StringToByte(chaine,taille);
            zTampon.CopyTo(tamponFichier,pos);
            return;
        }

        //on ajoute au fichier un array typé valeur hexa ex. 15FE
        private static void AjoutHexa(int pos, int taille, string valeur)
        {
            byte[] zTampon = new byte[taille];
            if (valeur == null || valeur == "")
            {
                zTampon[0] = 0xFF;
                zTampon[1] = 0xFF;
            }
            else
            {
                string c1, c2;
                c1 = valeur.Substring(0, 2);
                c2 = valeur.Substring(2, 2);
                
                int p1, p2;
                p1 = int.Parse(c1, System.Globalization.NumberStyles.HexNumber);
                p2 = int.Parse(c2, System.Globalization.NumberStyles.HexNumber);
                
                zTampon[1] = System.Convert.ToByte(p1);
                zTampon[0] = System.Convert.ToByte(p2);
            }
           zTampon.CopyTo(tamponFichier,pos);
        }

       //on ajoute au fichier un élément typé integer
      
		private static void IntToByte(int pos, int valeur, int taille)
		{
            byte[] zTampon = new byte[taille];
            byte[] cle = BitConverter.GetBytes(valeur);
            //On ne prend que les "taille" octets correspondants.
            for (int i = 0; i < taille; i++)
            {
                zTampon[i] = cle[i];
            }
            zTampon.CopyTo(tamponFichier, pos);
        }

		/*
		 * Fonction de convertion de String en Byte[taille]
		 */
		private static byte[] StringToByte(string chaine, int taille)
		{
            
            byte[] tampon = new byte[taille]; //il faut convertir ce tampon "grand" en un tampon de longueur standardisé par ailleurs cohérent avec le C #.
            
            if (chaine == null || chaine.Length==0)
            {
                for (int i = 0; i < taille;i++ )
                {
                    tampon[i] = 0xff;
                }
            }
            else
            {
                // Only the first taille bytes are copied. Multibyte text is not an issue because
                // code page 1252 uses one byte per character.
                byte[] tbstring = Encoding.GetEncoding(1252).GetBytes(chaine);
                int longueur = Math.Min(tbstring.Length, taille);
                Array.Copy(tbstring, tampon, longueur);
                for (int i = longueur; i < taille; i++)
                {
                    tampon[i] = 0xff;
                }
            }
            return tampon;
		}

        /*
        * Quelle journée type --- Quelle action dans cette journée type?
        */

        private static int QuelleJourneeType(DateTime jour)
        {
                       
            // on doit parcourir l'agenda courant (les Calcellules).
            // on parcourt pour ce faire les tâches de l'agenda contenues dans CalList
            
            CalData cd = CurrentAgenda();

            if (cd == null) { return -1; }
            foreach (CalTask ct in cd.DataList)
            {
                    if (ct.start == jour)
                    {
                        //on retrouve la position de la journée type en question dans col_journee_type :
                        foreach(journee_type j in col_journees_type)
                        {
                            if (j.nom == ct.JT_nom)
                            {
                                return j.position_fichier;
                            }
                        }
                    }
                    
            }
            return -1;
        }

        public static journee_type GetJourneeType(DateTime jour)
        {

            // on doit parcourir l'agenda courant (les Calcellules).
            // on parcourt pour ce faire les tâches de l'agenda contenues dans CalList

            CalData cd = CurrentAgenda();

            journee_type jt = null;

            if (cd == null) { return jt; }
            foreach (CalTask ct in cd.DataList)
            {
                if (ct.start == jour)
                {
                    //on retrouve la position de la journée type en question dans col_journee_type :
                    foreach (journee_type j in col_journees_type)
                    {
                        if (j.nom == ct.JT_nom)
                        {
                            return j;
                        }
                    }
                }

            }
            return jt;
        }

        /// <summary>
        /// Returns the Nom of the first task starting exactly at this minute. Save stores it as the
        /// action code.
        /// </summary>
        private static string QuelleAction(DateTime jour)
        {
            // on doit parcourir l'agenda courant (les Calcellules).
            // on parcourt pour ce faire les tâches de l'agenda contenues dans CalList

            CalData cd = CurrentAgenda();

            if (cd == null) { return ""; }

            foreach (CalTask ct in cd.DataList)
            {
                if (ct.start == jour)
                {
                    return ct.Nom;
                }
            }
            return "";
        }

        /// <summary>
        /// If several agendas are selected and visible, the last one wins. null if none.
        /// </summary>
        private static CalData CurrentAgenda()
        {
            CalData cd = null;
            
            foreach (CalData c in Calendar.cd)
            {
                if (c.Selected && c.Visible)
                {
                    cd = c;
                }
            }
            return cd;
        }
        /*
         * Fonction utilties...
         */

        private static string GetNumVersion()
        {
            // In the C# program where version information is needed, 
            // use the FileMajorPart, and FileMinorPart instead of hard coding the version...
            FileVersionInfo oFileVersion = FileVersionInfo.GetVersionInfo(Environment.GetCommandLineArgs()[0]);
            string sValeur = oFileVersion.FileMajorPart + "." + oFileVersion.FileMinorPart + "."
            + oFileVersion.FileBuildPart + "."
            + oFileVersion.FilePrivatePart; return sValeur;
        }
        /*
         * Emphase "métier" (Couleur des journée-type) - Actions
         */
        public static bool AjouterJourneeType(journee_type JT)
        {
            journee_type j = TrouverJournee(JT.idJour);
            

            if (j == null)
            {
                // A new day type whose name already exists is refused with a message.
                if (TrouverJourneeParNom(JT.nom))
                {
                    MessageBox.Show(cs_langue.GetString("nom_journee_type_existe_deja"), cs_langue.GetString("erreur"));
                    return false;
                }
            }

            if (j != null)
            {
                //c'est une modification d'une journée type existante
                if (JT.idJour == DateTime.MinValue)
                {
                    MessageBox.Show(cs_langue.GetString("nom_journee_type_existe_deja"), cs_langue.GetString("erreur"));
                    return false;  
                }
                else
                {
                    MAJjournee(JT);
                }
                return true;
            }

            if (j == null) //c'est un ajout
            {
                if (JT.idJour == DateTime.MinValue)
                {
                    if (JT.nom == "_new_")
                    {
                        //tentative de saisie d'une journée avant le 01/01/2000
                        return false;
                    }
                    // The key is 1999-12-31 minus the current count, e.g. the third type (count 2)
                    // gets 1999-12-29, or the first free day before it when a type was deleted.
                    // Its minutes are planned on that date.
                    int i = col_journees_type.Count;
                    
                    DateTime dt = new DateTime(1999, 12, 31, 0, 0, 0);
                    JT.idJour = dt.Subtract(new TimeSpan(i, 0, 0, 0));
                    while (TrouverJournee(JT.idJour) != null)
                        JT.idJour = JT.idJour.Subtract(new TimeSpan(1, 0, 0, 0));
                    col_journees_type.Add(JT);
                    return true;
                }
                else
                {
                MAJjournee(JT);
                return true;
                
                }
            }
            return true;
        }

        private static journee_type TrouverJournee(DateTime dJT)
        {
            foreach (journee_type j in col_journees_type)
            {
                if (j.idJour == dJT)
                {
                    return j;
                }
            }
            return null;
        }

        private static journee_type TrouverJourneeParId(int id)
        {
            foreach(journee_type j in col_journees_type)
            {
                if (j.position_fichier == id)
                {
                    return j;
                }
            }
            return null;
            
        }

        private static bool TrouverJourneeParNom(string nom)
        {
            foreach (journee_type j in col_journees_type)
            {
                if (j.nom == nom)
                {
                    return true;
                }
            }
            return false;
        }

        public static ArrayList ListeJourneesType()
        {
            //renvoit une liste des journées type dans col_Journées_type
            ArrayList cJournees = new ArrayList();
            foreach (journee_type j in col_journees_type)
            {
                cJournees.Add(j.nom);
            }
            return cJournees;
        }

        /// <summary>
        /// Updates the stored type and renames or recolours every agenda day from 2000 on that
        /// points to it by Identifiant.
        /// </summary>
        private static void MAJjournee(journee_type fJT)
        {
            foreach(journee_type j in col_journees_type)
            {
                if (j.idJour == fJT.idJour)
                {
                    j.remarques = fJT.remarques;
                    j.couleur = fJT.couleur;
                    j.nom = fJT.nom;

                    CalData cd = CurrentAgenda();
                    
                    if (cd == null)
                        return;
                    DateTime dTemp = new DateTime(2000, 1, 1, 0, 0, 0);
                    foreach (CalTask cal in cd.DataList)
                    {
                        //pour ne prendre en compte que les dates en 2000 ou + et en plus comparer l'identifiant plutôt que
                        //le nom..
                        if (cal.start >= dTemp && cal.Identifiant == fJT.idJour)
                        {
                            cal.JT_nom = fJT.nom;
                            cal.Couleur = fJT.couleur;
                            cal.Summary = fJT.nom;
                        }
                    }
                    break;
                }
            }
        }

        public static journee_type GetJourneeTypeInfos(string sNom)
        {
            //renvoit le couple remarques-couleurs d'une journee type
            foreach (journee_type jt in col_journees_type)
            {
                if (jt.nom == sNom)
                {
                    return jt;
                }
            }
            return null;
        }

        /// <summary>
        /// permet de renvoyer la couleur associée à une journée type
        /// </summary>
        public static Color GetCouleur(string sNomJT)
        {
            foreach (journee_type jt in col_journees_type)
            {
                if (jt.nom == sNomJT)
                {
                    return jt.couleur;
                }
            }
            return Color.Black;
        }

        /// <summary>
        /// Removing by reference and returning right away keeps the foreach from seeing a modified
        /// list.
        /// </summary>
        public static void SupprimerJourneeType(DateTime id)
        {
            foreach (journee_type j in col_journees_type)
            {
                if (j.idJour == id)
                {
                    col_journees_type.Remove(j);
                    return;
                }
            }
        }
        /*
        * Fonctions de traitement des Actions
        */
        public static string AjouterAction(string commande, string valeur, string commentaires, string legende)
        {
            string sValeur = valeur;
            
            if (valeur == "")
            {
                sValeur = commande;
            }
            action act = TrouverAction(sValeur);
            
                      
            
            if (act != null)
            {
                act.commentaires = commentaires;
                act.commande = commande;
                if (valeur != "")
                {
                    act.valeur = valeur;
                }
                act.legende = legende;
            }
            else
            {
                action a = new action();
                a.commentaires = commentaires;
                a.nom = sValeur;
                a.commande = commande;
                a.legende = legende;

                if (valeur != "")
                {
                    //si pas de valeur, c'est un "exit" par exemple.
                    a.valeur = valeur;
                }
                
                col_actions.Add(a);
                
            }
            return sValeur;
        }

        public static action TrouverAction(string sNom)
        {
            foreach (action a in col_actions)
            {
                if (a.nom == sNom)
                {
                    return a;
                }
            }
            return null;
        }

        public static action TrouverNomActionParLegende(string sLegende)
        {
            foreach (action a in col_actions)
            {
                if (a.legende == sLegende)
                {
                    return a;
                }
            }
            return null;
        }

        /*
         * Fonctions de traitement du fichier _sortie
         */

        private static bool ChargerFichier(string PathNameFile)
        {
            string filename = Path.GetFileName(PathNameFile);
            //On lit le fichier entier en binaire, pour qu'il ne reste pas ouvert si la lecture échoue...
            MemoryStream fichierBinaire = new MemoryStream(File.ReadAllBytes(PathNameFile));
            BinaryReader lecturefichierBinaire = new BinaryReader(fichierBinaire);



            //Avant toute chose, il nous faut nettoyer l'agenda en cours
            CalData cd = CurrentAgenda();
            // The current agenda and both lists are emptied before reading, so a file rejected
            // below still leaves an empty project.
            if (cd != null)
            cd.DataList.Clear();
            
            col_journees_type.Clear();
            col_actions.Clear();
                        
            //on lit le header contenant le nom du matériel
            string materiel = ConvertByteToString(lecturefichierBinaire.ReadBytes(128));
            // The first 128 bytes name the hardware. Loading stops unless its command description
            // can be loaded.
            if (!fichier_description_commandes.ListeCommandes(materiel))
            {
                MessageBox.Show(cs_langue.GetString("aucun_fichier_materiel"), cs_langue.GetString("erreur"));
                lecturefichierBinaire.Close();
                fichierBinaire.Close();
                return false;
            }

            AjouterHeader("materiel",materiel);
            AjouterHeader("nom_projet",ConvertByteToString(lecturefichierBinaire.ReadBytes(128)));
            AjouterHeader("auteur",ConvertByteToString(lecturefichierBinaire.ReadBytes(128)));
            AjouterHeader("date",ConvertByteToString(lecturefichierBinaire.ReadBytes(32)));
            AjouterHeader("client",ConvertByteToString(lecturefichierBinaire.ReadBytes(128)));
            AjouterHeader("commentaires",ConvertByteToString(lecturefichierBinaire.ReadBytes(1024)));
            AjouterHeader("version", ConvertByteToString(lecturefichierBinaire.ReadBytes(32)));

            int nJourTypeHeader = ConvertByteToInt(lecturefichierBinaire.ReadBytes(2));
            int nActionHeader = ConvertByteToInt(lecturefichierBinaire.ReadBytes(2));


            /* Lecture du corps du fichier */

            //identifiants des journées types
            System.DateTime dAMemoriser = new System.DateTime(1999,12,31, 0, 0, 0);

            //la plage sur laquelle le tableau est conçu est 2000- 2099.
            //il faut se positionner après les actions des journées types
            long position = 75264 + nJourTypeHeader*(1440*2);
            while (fichierBinaire.Position < position) {
                lecturefichierBinaire.ReadByte();
            }

            //On dimensionne les informations concernant les journées types.
            for (int tt = 0; tt < nJourTypeHeader; tt++)
            {
                journee_type j = new journee_type();
                j.nom = ConvertByteToString(lecturefichierBinaire.ReadBytes(128));
                //pour la couleur 3 octets.
                int iR = ConvertByteToInt(lecturefichierBinaire.ReadBytes(1));
                int iG = ConvertByteToInt(lecturefichierBinaire.ReadBytes(1));
                int iB = ConvertByteToInt(lecturefichierBinaire.ReadBytes(1));
                
                Color c = new Color();
                // ConvertByteToInt never returns a negative, so this test always passes.
                if (iR > -1 && iG > -1 && iB > -1)
                {
                    c = Color.FromArgb(iR, iG, iB);
                }
                else
                {
                    c = Color.Black;
                }
                j.couleur = c;
                j.position_fichier = tt;
                j.idJour = dAMemoriser;
                col_journees_type.Add(j);

                dAMemoriser = dAMemoriser.Subtract(new TimeSpan(1, 0, 0, 0));

                position += 192;
                while (fichierBinaire.Position < position)
                {
                    lecturefichierBinaire.ReadByte();
                }

                
            } 

            //On dimensionne les informations concernant les actions.
            for (int i = 0; i < nActionHeader; i++ )
            {
                action act = new action();
                act.nom = ConvertHexaToString(lecturefichierBinaire.ReadBytes(2));
                act.commentaires = ConvertByteToString(lecturefichierBinaire.ReadBytes(128));
                // The command and legend come from the hardware description, not from the file.
                // Only the code and comment are stored.
                Hashtable htInfosAction = fichier_description_commandes.RecupInfosAction(act.nom);

                if (htInfosAction["commande"] != null)
                { 
                    act.commande = htInfosAction["commande"].ToString();
                    act.legende = htInfosAction["legende"].ToString();
                }

                act.valeur = htInfosAction["valeur"].ToString();
                                
                col_actions.Add(act);

            }
            
            fichierBinaire.Seek(2048, SeekOrigin.Current);
            //Ici on arrive au 2048 = 2000
            System.DateTime jourCourant;
            jourCourant = new DateTime(2000, 1, 1, 0, 0, 0); //on commence par le 1er janvier 2000.

            fichierBinaire.Position = 2048;

            // Reads 366 slots per year up to 75264, skipping the pad slot after 31 December of
            // non-leap years in step with the writer.
            while (fichierBinaire.Position < 75264) //on va se caler à ce moment là pour reconnaître les actions...
            {
                int valJour = ConvertByteToInt(lecturefichierBinaire.ReadBytes(2));
                if (valJour != 0xffff && valJour !=-1) // on récupère le jour correspondant.
                {
                    // The end is 23h59m59s after the start, the last second of the same day.
                    DateTime date_fin = jourCourant.Add(new TimeSpan(23, 59, 59));
                    journee_type jt = TrouverJourneeParId(valJour);
                    if (jt != null)
                    {
                       
                       CalTask cTask = new CalTask();
                       cTask.Start = jourCourant;
                       cTask.End = date_fin;
                       cTask.Nom = jt.nom;
                       cTask.Legende = jt.nom;
                       cTask.Couleur = jt.couleur;
                       cTask.Summary = jt.nom;
                       cTask.Identifiant = jt.idJour; //on enregistre l'identifiant (la clé primaire de la table = le jour)
                       cTask.JT_nom = jt.nom;         //pour utilisation par CalTask.
                       if (cd!=null)
                       cd.DataList.Add(cTask);
                       
                    }
                }

                if (jourCourant.Month == 12 && jourCourant.Day == 31 && !DateTime.IsLeapYear(jourCourant.Year))
                {
                    //il faut ajouter 2 bytes car le fichier est standardisé pour être sur 366 jours...
                    ConvertByteToInt(lecturefichierBinaire.ReadBytes(2));

                }
                

                jourCourant = jourCourant.Add(new TimeSpan(1, 0, 0, 0)); //on passe au jour suivant...

            }

            // Minutes of day type i are replayed on its synthetic day. After 1440 minutes the
            // cursor is on the next day, so subtracting 2 days lands on the previous type's key
            // (1999-12-31, then 12-30, and so on).
            System.DateTime dMemorisation = new DateTime(1999, 12, 31, 0, 0, 0); //31 décembre 1999 sera le jour d'avant
            for (int i = 0; i < nJourTypeHeader; i++)
            {
                //on va parcourir toutes les minutes
               for (int j = 0; j < 1440; j++) //normalement asc...
                {
                    /*couple type action - jour */
                    string nomAction = ConvertHexaToString(lecturefichierBinaire.ReadBytes(2));
                    if (nomAction != null && nomAction != "")
                    {
                        action actionTempo = TrouverAction(nomAction);
                        if (actionTempo != null)
                        {
                            System.DateTime dFinAction = dMemorisation.Add(new TimeSpan(0, 1, 0));

                            fichier_description_commandes.CouleurType color = fichier_description_commandes.GetCouleursType(nomAction);   
                            
                            CalTask cTask = new CalTask();
                            cTask.Start = dMemorisation;
                            cTask.End = dFinAction;
                            cTask.Nom = actionTempo.nom;
                            cTask.Legende = actionTempo.legende;
                            cTask.Summary = actionTempo.legende;
                            
                            cTask.Commentaire = actionTempo.commentaires;
                            cTask.ColorBgSelectedLeft = color.colorBgSelectedLeft;
                            cTask.ColorBgSelectedRight = color.colorBgSelectedRight;
                            cTask.ColorBgUnselected = color.colorBgUnselected;
                            cTask.ColorBorder = color.colorBorder;
                            if (cd != null)
                            cd.DataList.Add(cTask);
                        }
                    }
                    dMemorisation = dMemorisation.Add(new TimeSpan(0, 1, 0));
                    
                } //Troisième boucle qui analyse séquentiellement les minutes...
               dMemorisation = dMemorisation.Subtract(new TimeSpan(2, 0, 0, 0)); //on ajoute le temps de lecture pour pas
               //redémarrer le décompte au début
            } //première boucle qui analyse une à une les journées types du fichier...
            
            _nom = filename;
            _path = PathNameFile;
            
            lecturefichierBinaire.Close(); //on ferme le lecteur puis le fichier.
            fichierBinaire.Close();
            return true;
        }
        //fonction de conversion d'un tableau de byte en chaîne string pour resto le type...
        //Dans le fichier, la chaîne est stockée avec des "0xff" pour les caractères non utilisés.
        private static string ConvertByteToString(byte[] tableau) 
        {
            if (tableau == null)
            {
                return "";
            }
            string chaine = "";
            int nombre_elements = 0;
            foreach (byte element in tableau)
            {
                if (element != 0xff)
                {
                    nombre_elements++;
                }
            }

            chaine = Encoding.GetEncoding(1252).GetString(tableau, 0, nombre_elements);
            return chaine;
        }

        /// <summary>
        /// One byte is returned as-is. Otherwise the first two bytes are read as unsigned
        /// little-endian, so FF FF gives 65535.
        /// </summary>
        private static UInt16 ConvertByteToInt(byte[] tableau)
        {
            if (tableau == null)
            {
                return 0;
            }
            if (tableau.Length == 1) //si on a pas 2 octets...
            {
                return tableau[0];
            }
            return BitConverter.ToUInt16(tableau, 0);
            
        }

        //on va traiter les éléments hexadécimaux pour pouvoir les convertir en string.
        //on les entre à l'envers.
        private static string ConvertHexaToString(byte[] tableau)
        {
            if (tableau == null)
            {
                return "";
            }
            string chaine = "";
            foreach (byte element in tableau)
            {
                if (element != 0xff)
                {
                    chaine = element.ToString("X2") + chaine;
                }
            }
            
            return chaine;
        }
	}

    

}
