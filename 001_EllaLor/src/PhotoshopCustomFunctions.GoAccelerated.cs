/*
 * Sets the PbkO property of the current target application to the "accelerated" performance value
 * by building Photoshop action descriptors and running them through "setd".
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Security.Cryptography;
using MySql.Data.MySqlClient;


namespace EllaLor
{
	public partial class PhotoshopCustomFunctions
	{

        public static void GoAccelerated()
        {
           
            dynamic ActionDescriptor                                = EvvezoPSWrapper.GetActionDescriptor();

            dynamic Reference                            = EvvezoPSWrapper.GetActionReference();

            string sKey = "accelerated";
            string sID = "performance";

            // The reference names the PbkO property first, then the targeted capp object that owns
            // it.
            Reference.PutProperty(App.CharIDToTypeID("Prpr"), App.CharIDToTypeID("PbkO"));


            Reference.PutEnumerated(App.CharIDToTypeID("capp"), App.CharIDToTypeID("Ordn"), App.CharIDToTypeID("Trgt"));


            ActionDescriptor.PutReference(App.CharIDToTypeID("null"), Reference);


            dynamic performanceDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            // The same "performance" string ID serves as both key and enumeration type, with
            // "accelerated" as the value.
            performanceDescriptor.PutEnumerated(App.StringIDToTypeID(sID), App.StringIDToTypeID(sID), App.StringIDToTypeID(sKey));






            // The "T   " key holds the new PbkO value that the set action applies.
            ActionDescriptor.PutObject(App.CharIDToTypeID("T   "), App.CharIDToTypeID("PbkO"), performanceDescriptor);

            try
            {
                App.ExecuteAction(App.CharIDToTypeID("setd"), ActionDescriptor, 3);
            }
            catch (System.Runtime.InteropServices.COMException)
            { }



        }
	}
}
