/*
 * A Form subclass with an empty body; the configurator dialog derives from it.
 */
using System.Windows.Forms;

namespace Alphard.Forms
{
    public class AlphardWindowsForm : Form
    {
    }
}
