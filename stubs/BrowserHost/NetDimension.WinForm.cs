// Stand-in for the form library's namespace NetDimension.WinForm (styled dialog form).
using System.Windows.Forms;

namespace NetDimension.WinForm
{
    public class ModernUIForm : Form
    {
    }
}
