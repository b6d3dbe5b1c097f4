// Stand-in for the Valmebex utilities library: a message box that lists several messages.
using System.Drawing;
using System.Windows.Forms;

namespace Valmebex.Utilities
{
    /// <summary>
    /// A dialog listing messages, one a line, with an OK button.
    /// </summary>
    public class ListMsgBox : Form
    {
        public ListMsgBox(string[] messages, string strCaption)
        {
            Text = strCaption;
            ClientSize = new Size(360, 200);
            StartPosition = FormStartPosition.CenterParent;
            ListBox lstMessages = new ListBox { Name = "lstMessages", Dock = DockStyle.Fill };
            lstMessages.Items.AddRange(messages);
            Button btnOK = new Button { Name = "btnOK", Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(lstMessages);
            Controls.Add(btnOK);
            AcceptButton = btnOK;
        }
    }
}
