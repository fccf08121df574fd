/*
 * Defines the form created at startup, kept hidden and never shown.
 */
using System.Windows.Forms;

namespace MeldeNia
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
            this.Visible = false;
        }
    }
}
