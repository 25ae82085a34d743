/*
 * Subclasses ProgressBar without adding or overriding anything, so it acts as the base control.
 */
using System.Windows.Forms;

namespace VFD_Setup
{
    internal class CustomProgressBar : ProgressBar
    {
    }
}
