/*
 * Looks up a Photoshop layer's ID from its item index by asking Photoshop for just that one
 * property of the layer at the index.
 */
using System.Windows.Forms;
using System.Xml.XPath;
using MySql.Data.MySqlClient;
using Microsoft.CSharp.RuntimeBinder;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static int GetLayerIDByItemIndex(int _index)
        {
            dynamic reference = EvvezoPSWrapper.GetActionReference();
            reference.PutProperty((int)App.CharIDToTypeID("Prpr"), (int)App.CharIDToTypeID("LyrI"));
            reference.putIndex((int)App.CharIDToTypeID("Lyr "), _index);
            // The returned descriptor holds only the requested property, so the ID is read under
            // the same key.
            return App.ExecuteActionGet(reference).GetInteger((int)App.CharIDToTypeID("LyrI"));
        }
    }
}
