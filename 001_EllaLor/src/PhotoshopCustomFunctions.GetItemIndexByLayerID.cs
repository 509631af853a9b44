/*
 * Builds a Photoshop action reference that targets one layer by its ID and asks only for its item
 * index, then reads that index back.
 */
using System;
using ehmodulebridge;
using System.Windows;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Diagnostics.Contracts;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        // START GetItemIndexByLayerID
        // Retrieves the Item Index of a Photoshop Layer
        public static int GetItemIndexByLayerID(int _ID)
        {
            dynamic reference = EvvezoPSWrapper.GetActionReference();
            // Naming the property first limits the query to the item index.
            reference.PutProperty((int)App.CharIDToTypeID("Prpr"), (int)App.CharIDToTypeID("ItmI"));
            // Selects the layer by ID, not by name or position.
            reference.putIdentifier((int)App.CharIDToTypeID("Lyr "), _ID);
            // The integer is read under the same key that was requested.
            return App.ExecuteActionGet(reference).GetInteger((int)App.CharIDToTypeID("ItmI"));
        }
    }
}
