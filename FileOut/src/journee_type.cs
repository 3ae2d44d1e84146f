/*
 * Holds one type of day: name, colour, remarks, key date and its index in the saved file. XML
 * serialization skips the Color and writes it as HTML text through couleurHtml under the element
 * "couleur".
 */
using System;
using System.Collections;
using System.Drawing;
using System.Xml.Serialization;
using CalWidget;

namespace FileOut
{
    /// <summary>
    /// Journée type : nom, couleur, remarques et actions associées.
    /// </summary>
    [Serializable]
    [XmlRoot]
    public class journee_type
    {
        private string _remarques;
        /// <summary>
        /// Key date; new types get days counting back from 1999-12-31, and MAJjournee matches
        /// agenda tasks by this value rather than by name.
        /// </summary>
        private DateTime _IdJour;
        private ArrayList _actions;
        private ArrayList _actions_agenda;
        /// <summary>
        /// Enregistrer renumbers every type 0, 1, 2… in list order before writing, and the daily
        /// table stores this index.
        /// </summary>
        private int _position_fichier;
        private string _nom = "";
        private Color _couleur = Color.DarkBlue;

        public string nom
        {
            get { return _nom; }
            set { _nom = value; }
        }

        [XmlIgnore]
        public Color couleur
        {
            get { return _couleur; }
            set { _couleur = value; }
        }

        [XmlElement("couleur")]
        public string couleurHtml
        {
            get { return ColorTranslator.ToHtml(_couleur); }
            set { _couleur = ColorTranslator.FromHtml(value); }
        }

        public string remarques
        {
            get { return _remarques; }
            set { _remarques = value; }
        }

        public DateTime idJour
        {
            get { return _IdJour; }
            set { _IdJour = value; }
        }

        public ArrayList actions
        {
            get { return _actions; }
            set { _actions = value; }
        }

        [XmlArray]
        [XmlArrayItem("item", typeof(CalTask))]
        public ArrayList actions_agenda
        {
            get { return _actions_agenda; }
            set { _actions_agenda = value; }
        }

        public int position_fichier
        {
            get { return _position_fichier; }
            set { _position_fichier = value; }
        }

        public journee_type()
        {
            // Only actions_agenda is created here; actions stays null until set.
            _actions_agenda = new ArrayList();
        }
    }
}
