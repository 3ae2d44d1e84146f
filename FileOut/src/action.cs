/*
 * Holds one action as five strings with no checks; fichier_sortie creates, finds and saves these
 * objects.
 */
using System;

namespace FileOut
{
    /// <summary>
    /// Action : nom (code hexa), commande, valeur, commentaires et légende.
    /// </summary>
    public class action
    {
        private string _nom;
        private string _commande;
        private string _valeur;
        private string _commentaires;
        private string _legende;

        /// <summary>
        /// Lookup key for TrouverAction; on save only its first four characters are parsed as two
        /// hex bytes, low byte first, so "15FE" is written FE 15.
        /// </summary>
        public string nom
        {
            get { return _nom; }
            set { _nom = value; }
        }

        public string commande
        {
            get { return _commande; }
            set { _commande = value; }
        }

        /// <summary>
        /// Left null when AjouterAction gets an empty value.
        /// </summary>
        public string valeur
        {
            get { return _valeur; }
            set { _valeur = value; }
        }

        /// <summary>
        /// Saved in 128 bytes of code page 1252, cut if longer and padded with 0xFF.
        /// </summary>
        public string commentaires
        {
            get { return _commentaires; }
            set { _commentaires = value; }
        }

        public string legende
        {
            get { return _legende; }
            set { _legende = value; }
        }

        public action()
        {
        }
    }
}
