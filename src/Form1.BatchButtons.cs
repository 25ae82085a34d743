using System;
using System.Windows.Forms;

using System.IO.Ports;
using System.Runtime.CompilerServices;

namespace VFD_Setup
	{
    public partial class Form1 : Form
        {

        /// <summary>
        /// Forwards this button's click to RunBatch; sender and event arguments are dropped, so
        /// the work cannot tell callers apart.
        /// </summary>
        private void RunBatchHandler(object b, System.EventArgs c)
            {
            RunBatch ();
            }

        /// <summary>
        /// Same pattern for the second button, forwarding to RemoveBatchButtons.
        /// </summary>
        private void RemoveBatchButtonsHandler(object b, System.EventArgs c)
            {
            RemoveBatchButtons ();
            }
        }

    }
