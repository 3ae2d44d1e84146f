/*
 * Event data for a day-type drop. It carries the dropped type's name, colour and identifier,
 * together with the calendar day it was dropped on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace MonoCalendar.MonthCalendar
{
    public class AddJTEventArgs : EventArgs
    {
        public string nom;
        public Color couleur;
        public DateTime date;
        public DateTime Id;

        public AddJTEventArgs(string strNom, Color cCouleur, DateTime dDate, DateTime Id)
        {
            nom = strNom;
            couleur = cCouleur;
            date = dDate;
            this.Id = Id;
        }
    }
}
