using System;
using System.Collections.Generic;

using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
namespace Languages
{
    public class cs_langue
    {
        /// <summary>
        /// HashTable contenant les chaines pour la langue
        /// </summary>
        private Hashtable strings;
        /// <summary>
        /// On instancie la classe dans un objet static, pour ne pas avoir de recréation
        /// </summary>
        private static cs_langue me;


        /// <summary>
        /// Constructeur d'instance de la classe cs_langue
        /// On essai de charger le fichier de ressource correspondant à la langue demandée
        /// </summary>
        /// <param name="langue">
        /// Nom de la langue, tel qu'il figure au début du nom de fichier
        /// exemple : "Anglais"
        /// </param>
        public cs_langue(string langue)
        {
            me = this;
            strings = new Hashtable();
            //si aucune langue indiquée
            if (langue == "")
            {
                //on prend celle par défaut
                langue = "Anglais";
            }

            //on charge
            RecuperationFichiers(langue);
        }


        ///<summary>
        /// Procédure static permettant de modifier la langue
        /// </summary>
        /// <param name="nom_langue">
        /// Nom de la langue à charger
        ///</param>
        public static void ChangementLangue(string nom_langue)
        {
            //on vide notre variable statique
            me.strings.Clear();
            //on charge les fichiers
            me.RecuperationFichiers(nom_langue);
        }


        /// <summary>
        ///  Fonction static permettant de récupérer une variable de langue
        /// </summary>
        ///<param name="name">
        ///Nom de la variable
        /// </param>
        ///<returns>
        ///Retourne le texte correspondant à la variable transmise
        /// </returns>
        public static string GetString(string name)
        {
            return me.GetString2(name);
        }

        ///<summary>
        ///Fonction non static permettant de récupérer une variable de langue
        /// </summary>
        /// <param name="name">
        /// Nom de la variable
        /// </param>
        /// <returns>
        /// Retourne le texte correspondant à la variable transmise
        /// </returns>
        private string GetString2(string name)
        {
            if (strings[name] != null)
            {
                return strings[name].ToString();
            }
            return "undefined";
        }

        /// <summary>
        /// Variable static permettant de récupérer l'instanciation static de la classe courrante
        /// </summary>
        public static cs_langue Me
        {
            get
            {
                return me;
            }
        }

        private void RecuperationFichiers(string langue)
        {
            //regex permettant de comparer les noms de fichier;
            Regex reg = new Regex("^([a-zA-Z_-]+_[0-9]+\\.csv)$");
            Regex decoupe = new Regex("[_.]");
            List<string> liste_file = new List<string>();
            //Récupération des fichiers de langues
            //on génère pour récupérer les noms de fichiers dans le dossier /Language/
            foreach (string file_path in Directory.GetFiles(Application.StartupPath + "\\Language"))
            {
                
                //on récupère juste le nom de fichier
                string filename = Path.GetFileName(file_path);
                //on compare avec nos fichiers au format souhaité
                if (reg.IsMatch(filename))
                {
                    //on coupe en 2 pour récupérer uniquement la langue placée avant
                    string[] coupe_filename = decoupe.Split(filename);
                    //si on a le bon nom de langue, on stocke le nom du fichier dans un tableau
                    if (coupe_filename[0] == langue)
                        liste_file.Add(file_path);
                }
            }
         
            //si au moins un fichier langue correspond à la demande
            if (liste_file.Count > 0)
            {
                //on trie la liste selon le numéro de version, afin de choisir le fichier le plus récent
                Regex version = new Regex("_([0-9]+)\\.csv");
                liste_file.Sort((a, b) => int.Parse(version.Match(Path.GetFileName(a)).Groups[1].Value).CompareTo(int.Parse(version.Match(Path.GetFileName(b)).Groups[1].Value)));

                string fichier_a_charger="";
                //on prend le dernier fichier présent dans la liste
                //pour garantir que ce soit le plus récent
                foreach (string fichier in liste_file)
                {
                    fichier_a_charger = fichier ;
                
                }
                ChargementFichier(fichier_a_charger);
            }
        }
        /// <summary>
        /// Procédure permettant l'ajout des chaines d'une langue
        /// </summary>
        /// <param name="key">
        /// Nom de la variable de contenu
        /// </param>
        /// <param name="name">
        /// le texte à stocker
        /// </param>
        private string addHash(string key, string name)
        {
            //une clé en double prend le dernier texte
            strings[key] = name;
            return name;
        }



        private void ChargementFichier(string nameFile)
        {
            try
            {
                //on vide notre Hashtable pour une nouvelle langue
                strings.Clear();
                //Fonction permettant d'ouvrir le fichier passé en paramètre
                string line;

                using (System.IO.StreamReader file = new System.IO.StreamReader(nameFile))
                {
                    line = file.ReadLine();
                    //tant qu'on a pas atteint la fin du fichier
                    while (line != null)
                    {

                        string[] stringrow = line.Split(';');
                        //on stocke la chaine pour une clé de contenu, si la ligne en a une

                        if (stringrow.Length > 1)
                            addHash(stringrow[0], stringrow[1]);
                        line = file.ReadLine();
                    }
                }

            }
            //on catche les erreurs dues à la gestion de fichier
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        public static List<string> GetLanguesDispo()
        {
            //regex permettant de comparer les noms de fichier;
            Regex reg = new Regex("^([a-zA-Z_-]+_[0-9]+\\.csv)$");
            Regex decoupe = new Regex("[_.]");
            List<string> liste_langues = new List<string>();
            //Récupération des fichiers de langues
            //on génère pour récupérer les noms de fichiers dans le dossier /Language/
            foreach (string file_path in Directory.GetFiles(Application.StartupPath + "\\Language"))
            {

                //on récupère juste le nom de fichier
                string filename = Path.GetFileName(file_path);
                //on compare avec nos fichiers au format souhaité
                if (reg.IsMatch(filename))
                {
                    //on coupe en 2 pour récupérer uniquement la langue placée avant
                    string[] coupe_filename = decoupe.Split(filename);
                    //si on n'a pas encore ce nom de langue, on le stocke dans la liste
                    if (!liste_langues.Contains(coupe_filename[0]))
                        liste_langues.Add(coupe_filename[0]);
                }
            }

            return liste_langues;
        }
    }
}
