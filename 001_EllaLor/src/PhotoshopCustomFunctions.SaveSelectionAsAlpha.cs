/*
 * Duplicates the active document's current selection into a new channel by running an action
 * descriptor, then returns that channel from the document's channel list.
 */
using System.Windows;
using EllaLor;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static dynamic SaveSelectionAsAlpha()
        {
            dynamic rawDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic rawReference = EvvezoPSWrapper.GetActionReference();

            // The reference points at the selection channel, which the duplicate action copies.
            rawReference.PutProperty((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("selection"));
            rawDescriptor.PutReference((int)App.StringIDToTypeID("null"), rawReference);
            App.ExecuteAction((int)App.StringIDToTypeID("duplicate"), rawDescriptor, 3);

            // Indexing by Count picks the last channel, where the new duplicate is expected to
            // land.
            return App.ActiveDocument.Channels[App.ActiveDocument.Channels.Count];
        }
    }
}
