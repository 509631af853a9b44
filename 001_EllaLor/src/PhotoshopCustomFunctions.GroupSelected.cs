/*
 * Builds a Photoshop "make" action descriptor that groups the currently targeted layers into a new
 * layer group with the given name, runs it, and returns the active layer afterwards, or null if
 * the action fails.
 */
using System.Runtime.InteropServices;

namespace EllaLor
{
  public partial class PhotoshopCustomFunctions
  {
    public static object GroupSelected(string name)
    {
      dynamic actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
      dynamic actionReference = EvvezoPSWrapper.GetActionReference();
      actionReference.PutClass((int) App.StringIDToTypeID("layerSection"));
      // The null key names what to create: a layer section, Photoshop's class for groups.
      actionDescriptor.PutReference((int) App.StringIDToTypeID("null"), actionReference);
      dynamic referenceFrom = EvvezoPSWrapper.GetActionReference();
      int layerId = (int) App.StringIDToTypeID("layer");
      int ordinalId = (int) App.StringIDToTypeID("ordinal");
      // The from reference selects the targeted layers as the group's contents.
      referenceFrom.PutEnumerated(layerId, ordinalId, (int) App.StringIDToTypeID("targetEnum"));
      actionDescriptor.PutReference((int) App.StringIDToTypeID("from"), referenceFrom);
      dynamic groupDescriptor = EvvezoPSWrapper.GetActionDescriptor();
      groupDescriptor.PutString((int) App.StringIDToTypeID("name"), name);
      int usingId = (int) App.StringIDToTypeID("using");
      // Only the name is set on the new group's properties.
      actionDescriptor.PutObject(usingId, (int) App.StringIDToTypeID("layerSection"), groupDescriptor);
      try
      {
        App.ExecuteAction((int) App.StringIDToTypeID("make"), actionDescriptor, 3);
      }
      catch (COMException)
      {
        // A COM failure from Photoshop yields null instead of an exception.
        return null;
      }
      // Returns whatever layer is active once the make action has run.
      return App.ActiveDocument.ActiveLayer;
    }
  }
}
