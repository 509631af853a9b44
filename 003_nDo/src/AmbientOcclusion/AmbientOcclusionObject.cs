/*
 * Builds and tunes an ambient occlusion group in Photoshop over COM. The settings live in the
 * private fields. Render turns them into a JavaScript that sets a drop shadow on each direction
 * layer, and GetProperties reads them back from an existing group. A new object either creates the
 * document and group and renders at once, or wraps a given group and loads its settings; if that
 * load throws a COM error the group is dropped. Distance, Blur and Curve reach the layers only on
 * the next Render, while Opacity and Blend are written straight through.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using EllaLor;

namespace nDo.AmbientOcclusion
{
    /// <summary>
    /// An ambient occlusion group: each direction layer casts a drop shadow towards its direction,
    /// and the group's opacity and blend mode mix the shadows over the white footer.
    /// </summary>
    public class AmbientOcclusionObject
    {
        private dynamic m_App;
        /// <summary>
        /// The occlusion group, or null when none was created or reading it failed; null turns
        /// Render and the Opacity and Blend setters into no-ops.
        /// </summary>
        private dynamic m_LayerSet;
        /// <summary>
        /// Suffix of each direction layer name, which is "ao" plus the direction digit plus this
        /// value; for example, Left gives "ao2" followed by the GUID.
        /// </summary>
        private ShortGuid m_GUID;
        private string m_Name;
        private string m_Curve;
        private EPsBlendMode m_Blend;
        private double m_Distance;
        private double m_Blur;
        private double m_Opacity;

        /// <summary>
        /// With _create the active normal map is turned into a new occlusion document and group;
        /// without it the object only holds the default settings.
        /// </summary>
        public AmbientOcclusionObject(bool _create)
        {
            // Defaults come first so the fresh GUID and name exist before Generate uses them.
            SetDefaultProperties();

            if (_create)
            {
                CAmbientOcclusionScaler.CreateScaler();
                m_LayerSet = CAmbientOcclusionGroup.Generate(m_GUID, m_Name);
                // Rendering right after Generate gives the new layers the default shadows:
                // distance 8, blur 16, the Linear curve, opacity 100 and the normal blend.
                Render();
            }
        }

        public AmbientOcclusionObject(dynamic _layerSet)
        {
            SetDefaultProperties();
            m_LayerSet = _layerSet;

            try
            {
                GetProperties();
            }
            catch (COMException)
            {
                // Any settings read before the failure stay in the fields, but the object no
                // longer touches any group.
                m_LayerSet = null;
            }
        }

        public void Render()
        {
            if (m_LayerSet == null)
            {
                return;
            }

            // Holds one call per direction followed by the function declaration; Up, for example,
            // adds "SetOcclusionShadow('ao0' + GUID, 90); ". Putting the declaration last works
            // because JavaScript hoists function declarations to the top of the script.
            string script = string.Empty;
            foreach (EShadowDirection direction in Enum.GetValues(typeof(EShadowDirection)))
            {
                script += "SetOcclusionShadow('ao" + (int)direction + (string)m_GUID + "', " + GetShadowAngle(direction) + "); ";
            }
            script += SetOcclusionShadowJS();

            // suspendHistory receives the script inside a double-quoted literal, so line breaks
            // and tabs become spaces to keep that literal on one line, and the whole tweak lands
            // in history as one step.
            string undoableScript = "activeDocument.suspendHistory(\"Ambient occlusion tweak\",\"" + Regex.Replace(script, @"[\n\r\t]", " ") + "\");";
            // When the version text starts with "9", the script runs directly without the history
            // wrapper.
            App.DoJavaScript(EvvezoPSWrapper.Version.ToString().StartsWith("9") ? script : undoableScript, null, null);

            // Opacity and blend mode belong to the group itself, so they are set through COM after
            // the shadows rather than in the script.
            m_LayerSet.Opacity = m_Opacity;
            m_LayerSet.BlendMode = (int)m_Blend;
        }

        /// <summary>
        /// Maps a direction to the local lighting angle in degrees: Up 90, Down -90, Left 180, and
        /// Right, which falls to the default, 0.
        /// </summary>
        private static int GetShadowAngle(EShadowDirection _direction)
        {
            switch (_direction)
            {
                case EShadowDirection.Up:
                    return 90;
                case EShadowDirection.Down:
                    return -90;
                case EShadowDirection.Left:
                    return 180;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Declares SetOcclusionShadow with the current settings baked in; the script uses single
        /// quotes only, so it can be flattened into the suspendHistory literal.
        /// </summary>
        private string SetOcclusionShadowJS()
        {
            // fillOpacity 0 hides the layer's own pixels, so only the black multiply shadow at
            // full opacity shows, and useGlobalAngle false lets each layer keep its own angle.
            // Distance and blur are written with the invariant culture, so 8.5 stays 8.5 rather
            // than 8,5 in a comma locale. A failing set is caught, so the later calls in the
            // script still run.
            return @"
            function SetOcclusionShadow(_layerName, _angle)
            {
                var m_Dsc1 = new ActionDescriptor();
                var m_Ref1 = new ActionReference();
                m_Ref1.putName(stringIDToTypeID('layer'), _layerName);
                m_Dsc1.putReference(stringIDToTypeID('null'), m_Ref1);
                var m_Dsc2 = new ActionDescriptor();
                m_Dsc2.putUnitDouble(stringIDToTypeID('fillOpacity'), stringIDToTypeID('percentUnit'), 0);
                var m_Dsc3 = new ActionDescriptor();
                m_Dsc3.putUnitDouble(charIDToTypeID('Scl '), charIDToTypeID('#Prc'), 100);
                var m_Dsc4 = new ActionDescriptor();
                m_Dsc4.putBoolean(stringIDToTypeID('enabled'), true);
                m_Dsc4.putEnumerated(stringIDToTypeID('mode'), stringIDToTypeID('blendMode'), stringIDToTypeID('multiply'));
                var m_Dsc5 = new ActionDescriptor();
                m_Dsc5.putDouble(stringIDToTypeID('red'), 0);
                m_Dsc5.putDouble(stringIDToTypeID('green'), 0);
                m_Dsc5.putDouble(stringIDToTypeID('blue'), 0);
                m_Dsc4.putObject(stringIDToTypeID('color'), stringIDToTypeID('RGBColor'), m_Dsc5);
                m_Dsc4.putUnitDouble(stringIDToTypeID('opacity'), stringIDToTypeID('percentUnit'), 100);
                m_Dsc4.putBoolean(stringIDToTypeID('useGlobalAngle'), false);
                m_Dsc4.putUnitDouble(stringIDToTypeID('localLightingAngle'), stringIDToTypeID('angleUnit'), _angle);
                m_Dsc4.putUnitDouble(stringIDToTypeID('distance'), stringIDToTypeID('pixelsUnit'), " + m_Distance.ToString(CultureInfo.InvariantCulture) + @");
                m_Dsc4.putUnitDouble(stringIDToTypeID('chokeMatte'), stringIDToTypeID('pixelsUnit'), 0);
                m_Dsc4.putUnitDouble(stringIDToTypeID('blur'), stringIDToTypeID('pixelsUnit'), " + m_Blur.ToString(CultureInfo.InvariantCulture) + @");
                var m_Dsc6 = new ActionDescriptor();
                m_Dsc6.putString(stringIDToTypeID('name'), '" + m_Curve + @"');
                m_Dsc4.putObject(stringIDToTypeID('transferSpec'), stringIDToTypeID('shapeCurveType'), m_Dsc6);
                m_Dsc3.putObject(stringIDToTypeID('dropShadow'), stringIDToTypeID('dropShadow'), m_Dsc4);
                m_Dsc2.putObject(stringIDToTypeID('layerEffects'), stringIDToTypeID('layerEffects'), m_Dsc3);
                m_Dsc1.putObject(stringIDToTypeID('to'), stringIDToTypeID('layer'), m_Dsc2);

                try
                {
                    executeAction(stringIDToTypeID('set'), m_Dsc1, DialogModes.NO);
                    return true;
                }
                catch (e)
                {
                    return false;
                }
            }";
        }

        /// <summary>
        /// Reads the settings back from the group and the drop shadow of its first direction layer.
        /// </summary>
        private void GetProperties()
        {
            m_Name = m_LayerSet.Name;
            // The opacity arrives as a dynamic double and is rounded to a whole percent.
            m_Opacity = Math.Round((double)m_LayerSet.Opacity);
            m_Blend = (EPsBlendMode)(int)m_LayerSet.BlendMode;

            // Photoshop's layer collection is indexed from 1 to Count.
            for (int i = 1; i <= m_LayerSet.Layers.Count; i++)
            {
                string layerName = m_LayerSet.Layers[i].Name;
                // Only the Up layer is read, since Render gives all four layers the same distance,
                // blur and curve. Without an "ao0" layer, the defaults and the new GUID stay.
                if (layerName.StartsWith("ao0"))
                {
                    // Drops the three characters "ao0" and keeps the GUID.
                    m_GUID = layerName.Substring(3);

                    dynamic reference = EvvezoPSWrapper.GetActionReference();
                    // The layer is looked up by name, and its descriptor yields the drop shadow
                    // inside its layer effects.
                    reference.PutName((int)App.StringIDToTypeID("layer"), layerName);
                    dynamic shadowDesc = App.ExecuteActionGet(reference)
                        .GetObjectValue((int)App.StringIDToTypeID("layerEffects"))
                        .GetObjectValue((int)App.StringIDToTypeID("dropShadow"));

                    m_Distance = shadowDesc.GetUnitDoubleValue((int)App.StringIDToTypeID("distance"));
                    m_Blur = shadowDesc.GetUnitDoubleValue((int)App.StringIDToTypeID("blur"));
                    m_Curve = shadowDesc.GetObjectValue((int)App.StringIDToTypeID("transferSpec"))
                        .GetString((int)App.StringIDToTypeID("name"));
                    // The first match ends the search.
                    return;
                }
            }
        }

        private void SetDefaultProperties()
        {
            m_GUID = ShortGuid.NewGuid();
            m_Name = "Ambient Occlusion";
            m_Curve = "Linear";
            m_Blend = EPsBlendMode.EPsNormalBlendMode;
            m_Distance = 8;
            m_Blur = 16;
            m_Opacity = 100;
        }

        /// <summary>
        /// Curve, Distance and Blur only change the field; the layers see them on the next Render.
        /// </summary>
        public string Curve
        {
            get { return m_Curve; }
            set { m_Curve = value; }
        }

        /// <summary>
        /// Written straight to the group, like Opacity, since the views do not render after
        /// either of them changes.
        /// </summary>
        public EPsBlendMode Blend
        {
            get { return m_Blend; }
            set
            {
                m_Blend = value;
                if (m_LayerSet != null)
                {
                    m_LayerSet.BlendMode = (int)value;
                }
            }
        }

        public double Distance
        {
            get { return m_Distance; }
            set { m_Distance = value; }
        }

        public double Blur
        {
            get { return m_Blur; }
            set { m_Blur = value; }
        }

        public double Opacity
        {
            get { return m_Opacity; }
            set
            {
                m_Opacity = value;
                if (m_LayerSet != null)
                {
                    m_LayerSet.Opacity = value;
                }
            }
        }

        /// <summary>
        /// Resolved on first use and cached in m_App.
        /// </summary>
        private dynamic App
        {
            get
            {
                if (m_App == null)
                {
                    m_App = EvvezoPSWrapper.App;
                }
                return m_App;
            }
        }
    }
}
