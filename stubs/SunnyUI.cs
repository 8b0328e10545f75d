// Stand-in for Sunny.UI, which NuGet does not serve: only the form base and the dialog that the project calls.
using System.Windows.Forms;

namespace Sunny.UI
{
    public class UIForm : Form
    {
        public void ShowSuccessDialog(string message, bool showMask) => MessageBox.Show(this, message, Text);
    }
}
