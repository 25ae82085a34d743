using System;
using System.Windows.Forms;

using System.IO.Ports;
using System.Runtime.CompilerServices;

namespace VFD_Setup
	{
    public partial class Form1 : Form
        {

        /// <summary>
        /// Forwards this button's click to ButtonClick; sender and event arguments are dropped, so
        /// the work cannot tell callers apart.
        /// </summary>
        private void ButtonClickHandler(object b, System.EventArgs c)
            {
            ButtonClick ();
            }

        /// <summary>
        /// Same pattern for the second button, forwarding to ButtonClick2.
        /// </summary>
        private void ButtonClick2Handler(object b, System.EventArgs c)
            {
            ButtonClick2 ();
            }
        }

    }
