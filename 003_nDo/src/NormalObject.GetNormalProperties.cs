using System;
using System.Text;
using EllaLor;

#region namespace nDo
namespace nDo
{
	/// <summary>
	///  Class contains the properties of a normal.
	/// </summary>
	public partial class NormalObject
	{
		// Get all of the normal's properties from the layer and its effects.
		void GetNormalProperties()
		{	
			#region Declarations
			dynamic layerReference;
			// This holds the bevel style code; the bevel's depth comes from srgR below.
			int bevelStyle;
			dynamic effectsDesc;
			dynamic bevelDesc;
			dynamic transferSpec;
			dynamic mappingShape;
			dynamic solidFill;
			dynamic frameFX;
			dynamic highlightColor;
			#endregion
			
			// Get the properties stored on the root layer.
			m_GUID = Normal.CNormalRoot.GetRootProperty(
				m_RootLayer, 
				"gUID");

			// Enum.Parse is case-sensitive and throws ArgumentException if the stored text is not
			// a name in EEditMode.
			m_EditMode = (EEditMode)Enum.Parse(
					typeof(EEditMode),
					Normal.CNormalRoot.GetRootProperty(
						m_RootLayer, 
						"editMode"));

			
			// Get a reference to the Normal.
			layerReference = EvvezoPSWrapper.GetActionReference();
			// An int plus a string concatenates, so the layer name looked up is the digit 4
			// followed by the GUID text.
			layerReference.PutName((int)App.StringIDToTypeID("layer"), 4 + (String)m_GUID);

			// Get the layer effects descriptor.
			effectsDesc = App.ExecuteActionGet(layerReference).GetObjectValue(
				(int)App.StringIDToTypeID("layerEffects"));
			
			// Get the bevel and emboss descriptor.
			bevelDesc = effectsDesc.GetObjectValue(
				(int)App.StringIDToTypeID("bevelEmboss"));

			// Every sub-descriptor is fetched before the other fields are assigned, so a failed
			// read here leaves only m_GUID and m_EditMode changed.
			transferSpec = bevelDesc.GetObjectValue(
				(int)App.StringIDToTypeID("transferSpec"));

			mappingShape = bevelDesc.GetObjectValue(
				(int)App.StringIDToTypeID("mappingShape"));

			solidFill = effectsDesc.GetObjectValue(
				(int)App.StringIDToTypeID("solidFill"));

			frameFX = effectsDesc.GetObjectValue(
				(int)App.StringIDToTypeID("frameFX"));

			// get the color.
			highlightColor = bevelDesc.GetObjectValue(
				(int)App.StringIDToTypeID("highlightColor"));

			// Get the name of the normal's layer.
			m_Name = m_Normal.Name;

			// Get the blend mode, stored as a property of the element.
			m_Blend = Enum.GetValues(typeof(EPsBlendMode))
					.GetValue((int)m_Normal.BlendMode);

			// Get the opacity of the normal.
			m_Opacity = Math.Round(m_Normal.Opacity);

			// Get the scale of the normal.
			m_Scale = effectsDesc.GetDouble((int)App.CharIDToTypeID("Scl "));

			// Get the shape of the bevel.
			m_Shape = (EShape)Enum.ToObject(typeof(EShape),
					bevelDesc.GetEnumerationValue((int)App.StringIDToTypeID("bevelTechnique")));

			// Get the style of the bevel.
			bevelStyle = (Int32)bevelDesc.GetEnumerationValue((int)App.StringIDToTypeID("bevelStyle"));
			
			// The test is on the number of characters, not the value. 1234 has four and reads
			// frameFX's style, while 12345 has five and uses bevelStyle as is. A negative like
			// -123 also has four characters, so it reads frameFX.
			if (bevelStyle.ToString().Length <= 4)
			{
				// Enum.ToObject does not check that the integer is a defined EBevel member.
				m_Bevel = (EBevel)Enum.ToObject(typeof(EBevel),
					frameFX.GetEnumerationValue((int)App.StringIDToTypeID("style")));
			}
			else
			{
				m_Bevel = (EBevel)Enum.ToObject(typeof(EBevel),
					bevelStyle);
			}

			// Get the depth of the bevel.
			m_Depth = bevelDesc.GetUnitDoubleValue(
				(int)App.CharIDToTypeID("srgR"));

			// Get the contrast from the highlight opacity.
			m_Contrast = bevelDesc.GetUnitDoubleValue(
				(int)App.CharIDToTypeID("hglO"));

			// Get the size of the bevel.
			m_Size = bevelDesc.GetDouble(
				(int)App.StringIDToTypeID("blur"));

			// Get the direction of the bevel.
			m_Slant = (ESlant)Enum.ToObject(typeof(ESlant),
					bevelDesc.GetEnumerationValue((int)App.StringIDToTypeID("bevelDirection")));

			// Get the bevel curve type
			m_BevelCurveType = PhotoshopCustomFunctions.ConvertToSafeCurve(
				transferSpec.GetString((int)App.StringIDToTypeID("name")));

			m_bAntiAliasGloss = bevelDesc.GetBoolean(
				(int)App.StringIDToTypeID("antialiasGloss"));
			m_Softness = bevelDesc.GetUnitDoubleValue(
				(int)App.StringIDToTypeID("softness"));
			m_bUseContour = bevelDesc.GetBoolean(
				(int)App.StringIDToTypeID("useShape"));
			        
			// If the contour's name cannot be read, the curve list goes into m_CurveList and any
			// failure there is ignored. m_Curve becomes "Custom" either way.
			try
            {
				m_Curve = PhotoshopCustomFunctions.ConvertToSafeCurve(
						mappingShape.GetString(
							(int)App.StringIDToTypeID("name")));

            }
			catch (System.Runtime.InteropServices.COMException)
            {
                try
                {
					m_CurveList = mappingShape.GetList(
						(int)App.StringIDToTypeID("curve"));
				}
                catch (System.Runtime.InteropServices.COMException)
                {
                }
				// a curve without a readable name is treated as custom
				m_Curve = "Custom";
            }

			// Get anti-aliasing mode setting.
			m_AntiAlias = bevelDesc.GetBoolean(
				(int)App.CharIDToTypeID("AntA")) ? 1 : 0;

			// Get the falloff mode setting.
			m_Falloff = bevelDesc.GetUnitDoubleValue(
				(int)App.StringIDToTypeID("inputRange"));

			// Get whether we should use a bump map or not.
			m_bUseBump = bevelDesc.GetBoolean((int)App.StringIDToTypeID("useTexture"));

			// and the background fill %
			m_PlaneFill = solidFill.GetUnitDoubleValue(
				(int)App.CharIDToTypeID("Opct"));

			// Get the Z factor from the highlight color.
			m_ZFactor = highlightColor.GetUnitDoubleValue(
				(int)App.StringIDToTypeID("blue")) / 25;
		}
	}
}
#endregion
