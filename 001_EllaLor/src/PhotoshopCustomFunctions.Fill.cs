/*
 * Runs a Photoshop fill through the action interface by putting the fill source, opacity and blend
 * mode into a descriptor as type IDs, then executing "fill" and returning whether it succeeded.
 */
using System.Windows;
using System.Windows.Controls; //for Button, TextBox etc
using System.Windows.Media; //for global text color
using System.Windows.Forms;
using System.Diagnostics; //for Process.Start

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool Fill(string use, double opacity, string mode)
        {
            dynamic actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            actionDescriptor.PutEnumerated((int)App.StringIDToTypeID("using"), (int)App.StringIDToTypeID("fillContents"), (int)App.StringIDToTypeID(use));
            // Opacity is given in percent units, so 50 means half strength.
            actionDescriptor.PutUnitDouble((int)App.StringIDToTypeID("opacity"), (int)App.StringIDToTypeID("percentUnit"), opacity);
            actionDescriptor.PutEnumerated((int)App.StringIDToTypeID("mode"), (int)App.StringIDToTypeID("blendMode"), (int)App.StringIDToTypeID(mode));
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("fill"), actionDescriptor, 3);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Only COM errors from executing the action become false; errors while building
                // the descriptor are outside the try and still throw.
                return false;
            }
        }
    }
}
