// Stand-in for the Valmebex mapping library: a plain window in place of the map of a site.
using System.Drawing;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace Valmebex.Mapping
{
    /// <summary>
    /// Shows the name of the object the map was asked for; no map is drawn.
    /// </summary>
    public class MapForm : Form
    {
        private MapForm(PWObject objPWObject)
        {
            Text = "Map";
            ClientSize = new Size(300, 120);
            Controls.Add(new Label { Text = "Map of " + objPWObject.Name, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }

        public static void ShowInstance(DataBase objDataBase, PWObject objPWObject, IHostBI objHost, IBrowseCtrl objBrowseControl)
        {
            new MapForm(objPWObject).Show(objHost.MainForm);
        }
    }
}
