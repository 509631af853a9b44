/*
 * Builds host-side JavaScript that applies a bevel-and-emboss effect, an optional gray solid fill
 * and a stroke to one layer, chosen by a direction and a GUID, and reports whether the action ran.
 * SetDirectionalBevelJS bakes this object's current fields into the script text when it is built,
 * while SetDirectionalBevelJSCustomParams takes every setting as an argument instead.
 * SetDirectionalBevel and ApplyNormalPropertiesJS put one or more calls in front of the baked
 * definition; JavaScript hoists function declarations, so a call can come before the definition in
 * the same script. The script in use sets the layer named by the direction number followed by the
 * GUID, so those numbers must match the layer names.
 */
using System;
using System.Globalization;
using System.Windows;

namespace nDo
{
    public partial class NormalObject
    {
        /// <summary>
        /// Returns the definition of the JavaScript function SetDirectionalBevel(_direction,
        /// _directionValue) with this object's settings already written into the text. Only the two
        /// arguments change from call to call, so the string has to be built again after any field
        /// changes; SetDirectionalBevel and ApplyNormalPropertiesJS both rebuild it each time.
        /// Numbers are formatted with the invariant culture so the script always gets a '.' decimal
        /// point; under a culture that uses a comma, 25.5 would appear as "25,5" and JavaScript
        /// would read the comma as an operator. Enums go in as their integer values, and bools go
        /// in as lowercase "true"/"false" so they are valid JavaScript literals.
        /// </summary>
        private String SetDirectionalBevelJS()
        {
            return @"
            function SetDirectionalBevel(_direction, _directionValue)
            {
                var m_HColor_X = 0;
                var m_HColor_Y = 0;
                var m_HColor_Z = 0;
                var m_SColor_X = 0;
                var m_SColor_Y = 0;
                var m_SColor_Z = 0;
                var m_Angle = 0;
                var m_Altitude = 0;
                var m_bFillColor = false;

                if ('" + m_EditMode.ToString() + @"' == 'Normal')
                {
                    switch (_direction)
                    {
                        case 'Top':
                            m_HColor_X = 128;
                            m_HColor_Y = 255;
                            m_HColor_Z = 128;
                            m_Angle = 90;
                            m_Altitude = 0;
                            m_bFillColor = false;
                            break;
                        case 'Bottom':
                            m_HColor_X = 128;
                            m_HColor_Y = 0;
                            m_HColor_Z = 128;
                            m_Angle = -90;
                            m_Altitude = 0;
                            m_bFillColor = false;
                            break;
                        case 'Right':
                            m_HColor_X = 255;
                            m_HColor_Y = 128;
                            m_HColor_Z = 128;
                            m_Angle = 0;
                            m_Altitude = 0;
                            m_bFillColor = false;
                            break;
                        case 'Left':
                            m_HColor_X = 0;
                            m_HColor_Y = 128;
                            m_HColor_Z = 128;
                            m_Angle = 180;
                            m_Altitude = 0;
                            m_bFillColor = false;
                            break;
                        case 'Front':
                            m_SColor_X = 128;
                            m_SColor_Y = 128;
                            m_SColor_Z = 0;
                            m_Angle = 90;
                            m_Altitude = 90;
                            m_bFillColor = true;
                            m_HColor_Z = " + (m_ZFactor * (255 / 10d)).ToString(CultureInfo.InvariantCulture) + @";
                            break;
                    }
                }
                else if ('" + m_EditMode.ToString() + @"' == 'Sculpt')
                {
                    m_HColor_X = 0;
                    m_HColor_Y = 255;
                    m_HColor_Z = 42;
                    m_SColor_X = 146;
                    m_SColor_Y = 0;
                    m_SColor_Z = 72;
                    m_Angle = 122;
                    m_Altitude = 16;
                    m_bFillColor = true;
                }

                var m_Dsc1 = new ActionDescriptor();
                var m_Ref1 = new ActionReference();
                m_Ref1.putName(stringIDToTypeID('layer'), _directionValue + '" + (string)m_GUID + @"');
                m_Dsc1.putReference(stringIDToTypeID('null'), m_Ref1);
                var m_Dsc2 = new ActionDescriptor();
                m_Dsc2.putUnitDouble(stringIDToTypeID('opacity'), stringIDToTypeID('percentUnit'), 100);
                m_Dsc2.putUnitDouble(stringIDToTypeID('fillOpacity'), stringIDToTypeID('percentUnit'), 0);
                var m_Dsc3 = new ActionDescriptor();
                m_Dsc3.putUnitDouble(stringIDToTypeID('globalLightingAngle'), stringIDToTypeID('angleUnit'), 0);
                m_Dsc3.putUnitDouble(stringIDToTypeID('globalAltitude'), stringIDToTypeID('angleUnit'), 0);
                m_Dsc3.putUnitDouble(charIDToTypeID('Scl '), charIDToTypeID('#Prc'), " + m_Scale.ToString(CultureInfo.InvariantCulture) + @");
                var m_Dsc4 = new ActionDescriptor();
                m_Dsc4.putBoolean(stringIDToTypeID('enabled'), true);
                m_Dsc4.putEnumerated(stringIDToTypeID('highlightMode'), stringIDToTypeID('blendMode'), stringIDToTypeID('overlay'));
                var m_Dsc5 = new ActionDescriptor();
                m_Dsc5.putDouble(stringIDToTypeID('red'), m_HColor_X);
                m_Dsc5.putDouble(stringIDToTypeID('green'), m_HColor_Y);
                m_Dsc5.putDouble(stringIDToTypeID('blue'), m_HColor_Z);
                m_Dsc4.putObject(stringIDToTypeID('highlightColor'), stringIDToTypeID('RGBColor'), m_Dsc5);
                m_Dsc4.putUnitDouble(charIDToTypeID('hglO'), charIDToTypeID('#Prc'), " + m_Contrast.ToString(CultureInfo.InvariantCulture) + @");
                m_Dsc4.putEnumerated(stringIDToTypeID('shadowMode'), stringIDToTypeID('blendMode'), stringIDToTypeID('normal'));
                var m_Dsc6 = new ActionDescriptor();
                m_Dsc6.putDouble(stringIDToTypeID('red'), m_SColor_X);
                m_Dsc6.putDouble(stringIDToTypeID('green'), m_SColor_Y);
                m_Dsc6.putDouble(stringIDToTypeID('blue'), m_SColor_Z);
                m_Dsc4.putObject(stringIDToTypeID('shadowColor'), stringIDToTypeID('RGBColor'), m_Dsc6);
                m_Dsc4.putUnitDouble(charIDToTypeID('sdwO'), charIDToTypeID('#Prc'), " + m_Contrast.ToString(CultureInfo.InvariantCulture) + @");
                m_Dsc4.putEnumerated(stringIDToTypeID('bevelTechnique'), stringIDToTypeID('bevelTechnique'), " + (int)m_Shape + @");

                if (" + (int)m_Bevel + @" == " + (int)EBevel.StrokeInner + @" || " + (int)m_Bevel + @" == " + (int)EBevel.StrokeOuter + @" || " + (int)m_Bevel + @" == " + (int)EBevel.StrokeEmboss + @")
                {
                    m_Dsc4.putEnumerated(stringIDToTypeID('bevelStyle'), stringIDToTypeID('bevelEmbossStyle'), stringIDToTypeID('strokeEmboss'));
                }
                else
                {
                    m_Dsc4.putEnumerated(stringIDToTypeID('bevelStyle'), stringIDToTypeID('bevelEmbossStyle'), " + (int)m_Bevel + @");
                }

                m_Dsc4.putBoolean(charIDToTypeID('uglg'), false);
                m_Dsc4.putUnitDouble(stringIDToTypeID('localLightingAngle'), stringIDToTypeID('angleUnit'), m_Angle);
                m_Dsc4.putUnitDouble(stringIDToTypeID('localLightingAltitude'), stringIDToTypeID('angleUnit'), m_Altitude);
                m_Dsc4.putUnitDouble(charIDToTypeID('srgR'), charIDToTypeID('#Prc'), " + m_Depth.ToString(CultureInfo.InvariantCulture) + @");
                m_Dsc4.putUnitDouble(stringIDToTypeID('blur'), stringIDToTypeID('pixelsUnit'), " + m_Size.ToString(CultureInfo.InvariantCulture) + @");
                m_Dsc4.putEnumerated(stringIDToTypeID('bevelDirection'), stringIDToTypeID('bevelEmbossStampStyle'), " + (int)m_Slant + @");
                var m_Dsc7 = new ActionDescriptor();
                m_Dsc7.putString(stringIDToTypeID('name'), '" + m_BevelCurveType + @"');
                m_Dsc4.putObject(stringIDToTypeID('transferSpec'), stringIDToTypeID('shapeCurveType'), m_Dsc7);
                m_Dsc4.putBoolean(stringIDToTypeID('antialiasGloss'), " + m_bAntiAliasGloss.ToString().ToLower() + @");
                m_Dsc4.putUnitDouble(stringIDToTypeID('softness'), stringIDToTypeID('pixelsUnit'), " + m_Softness.ToString(CultureInfo.InvariantCulture) + @");
                m_Dsc4.putBoolean(stringIDToTypeID('useShape'), " + m_bUseContour.ToString().ToLower() + @");

                var m_Dsc8 = new ActionDescriptor();

                if ('" + m_Curve + @"' == 'Custom')
                {
                    m_Dsc8.putString(charIDToTypeID('Nm  '), '" + m_Curve + @"');
                }
                else
                {
                    m_Dsc8.putString(charIDToTypeID('Nm  '), '" + m_Curve + @"');
                }

                m_Dsc4.putObject(stringIDToTypeID('mappingShape'), stringIDToTypeID('shapeCurveType'), m_Dsc8);

                m_Dsc4.putBoolean(charIDToTypeID('AntA'), (" + m_AntiAlias.ToString(CultureInfo.InvariantCulture) + @" == 1) ? true : false);
                m_Dsc4.putUnitDouble(stringIDToTypeID('inputRange'), stringIDToTypeID('percentUnit'), " + m_Falloff.ToString(CultureInfo.InvariantCulture) + @");
                m_Dsc4.putBoolean(stringIDToTypeID('useTexture'), " + m_bUseBump.ToString().ToLower() + @");
                m_Dsc3.putObject(stringIDToTypeID('bevelEmboss'), stringIDToTypeID('bevelEmboss'), m_Dsc4);

                if (m_bFillColor)
                {
                    var m_Dsc9 = new ActionDescriptor();
                    m_Dsc9.putBoolean(charIDToTypeID('enab'), m_bFillColor);
                    m_Dsc9.putEnumerated(stringIDToTypeID('mode'), stringIDToTypeID('blendMode'), stringIDToTypeID('normal'));
                    m_Dsc9.putUnitDouble(charIDToTypeID('Opct'), charIDToTypeID('#Prc'), " + m_PlaneFill.ToString(CultureInfo.InvariantCulture) + @");
                    var m_Dsc10 = new ActionDescriptor();
                    m_Dsc10.putDouble(stringIDToTypeID('red'), 128);
                    m_Dsc10.putDouble(charIDToTypeID('Grn '), 128);
                    m_Dsc10.putDouble(stringIDToTypeID('blue'), 128);
                    m_Dsc9.putObject(stringIDToTypeID('color'), stringIDToTypeID('RGBColor'), m_Dsc10);
                    m_Dsc3.putObject(stringIDToTypeID('solidFill'), stringIDToTypeID('solidFill'), m_Dsc9);
                }

                var m_bStroke = true;
                if (m_bStroke)
                {
                    var m_Dsc15 = new ActionDescriptor();
                    m_Dsc15.putBoolean(charIDToTypeID('enab'), m_bStroke);
                    m_Dsc15.putEnumerated(stringIDToTypeID('style'), stringIDToTypeID('frameStyle'), " + (int)m_Bevel + @");
                    m_Dsc15.putEnumerated(stringIDToTypeID('paintType'), stringIDToTypeID('frameFill'), stringIDToTypeID('solidColor'));
                    m_Dsc15.putEnumerated(stringIDToTypeID('mode'), stringIDToTypeID('blendMode'), stringIDToTypeID('normal'));
                    m_Dsc15.putUnitDouble(charIDToTypeID('Opct'), charIDToTypeID('#Prc'), 0);
                    m_Dsc15.putUnitDouble(charIDToTypeID('Sz  '), charIDToTypeID('#Pxl'), " + m_Size.ToString(CultureInfo.InvariantCulture) + @" + 10);
                    var m_Dsc16 = new ActionDescriptor();
                    m_Dsc16.putDouble(charIDToTypeID('Rd  '), 128);
                    m_Dsc16.putDouble(charIDToTypeID('Grn '), 128);
                    m_Dsc16.putDouble(charIDToTypeID('Bl  '), 128);
                    m_Dsc15.putObject(stringIDToTypeID('color'), stringIDToTypeID('RGBColor'), m_Dsc16);
                    m_Dsc3.putObject(stringIDToTypeID('frameFX'), stringIDToTypeID('frameFX'), m_Dsc15);
                }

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
        /// Returns a SetDirectionalBevel definition that takes every setting as an argument (GUID,
        /// edit mode, scale, contrast, shape, bevel, depth, size, slant, curve type, gloss
        /// anti-alias, softness, contour, curve, anti-alias, falloff, bump, plane fill and
        /// z-factor) instead of reading fields. This lets one script text serve many objects or
        /// values. The caller must pass arguments in the declared order and with JavaScript types
        /// that fit each use. _editMode, _direction and _curve are compared as strings. Boolean
        /// flags are handed straight to putBoolean. _size must be a number, because _size + 10
        /// would join strings when given '5' and produce '510' rather than 15. Apart from where its
        /// values come from, the body builds the same descriptors as SetDirectionalBevelJS.
        /// </summary>
        private String SetDirectionalBevelJSCustomParams()
        {
            // This function has the same name as the baked one, so if both definitions end up in
            // one script, the later declaration replaces the earlier one when declarations are
            // hoisted. In the Front case, JavaScript division makes 255/10 equal 25.5, so a
            // _zFactor of 4 gives a blue of 102, matching the C# variant. The stroke-style test
            // compares _bevel with three fixed numbers written into the text; any of them makes
            // the bevel style 'strokeEmboss', and any other value is passed to putEnumerated
            // unchanged. _antiAlias == 1 is loose equality, so both 1 and '1' turn anti-aliasing
            // on. The layer is named _directionValue + _gUID, so a numeric direction value
            // followed by a string GUID gives a joined name such as "3abc". The return value, true
            // or false, only tells whether executeAction threw.
            return @"
            function SetDirectionalBevel(_direction, _directionValue, _gUID, _editMode, _scale, _contrast, _shape, _bevel, _depth, _size, _slant, _curveType, _antiAliasGloss, _softness, _useContour, _curve, _antiAlias, _fallOff, _useBump, _planeFill, _zFactor)
            {
                var m_HColor_X = 0;
                var m_HColor_Y = 0;
                var m_HColor_Z = 0;
                var m_SColor_X = 0;
                var m_SColor_Y = 0;
                var m_SColor_Z = 0;
                var m_Angle = 0;
                var m_Altitude = 0;
                var m_bFillColor = false;

                if (_editMode == 'Normal')
                {
                    switch (_direction)
                    {
                        case 'Top':
                            m_HColor_X = 128;
                            m_HColor_Y = 255;
                            m_HColor_Z = 128;
                            m_Angle = 90;
                            m_Altitude = 0;
                            m_bFillColor = false;
                            break;
                        case 'Bottom':
                            m_HColor_X = 128;
                            m_HColor_Y = 0;
                            m_HColor_Z = 128;
                            m_Angle = -90;
                            m_Altitude = 0;
                            m_bFillColor = false;
                            break;
                        case 'Right':
                            m_HColor_X = 255;
                            m_HColor_Y = 128;
                            m_HColor_Z = 128;
                            m_Angle = 0;
                            m_Altitude = 0;
                            m_bFillColor = false;
                            break;
                        case 'Left':
                            m_HColor_X = 0;
                            m_HColor_Y = 128;
                            m_HColor_Z = 128;
                            m_Angle = 180;
                            m_Altitude = 0;
                            m_bFillColor = false;
                            break;
                        case 'Front':
                            m_SColor_X = 128;
                            m_SColor_Y = 128;
                            m_SColor_Z = 0;
                            m_Angle = 90;
                            m_Altitude = 90;
                            m_bFillColor = true;
                            m_HColor_Z = _zFactor * (255/10);
                            break;
                    }
                }
                else if (_editMode == 'Sculpt')
                {
                    m_HColor_X = 0;
                    m_HColor_Y = 255;
                    m_HColor_Z = 42;
                    m_SColor_X = 146;
                    m_SColor_Y = 0;
                    m_SColor_Z = 72;
                    m_Angle = 122;
                    m_Altitude = 16;
                    m_bFillColor = true;
                }

                var m_Dsc1 = new ActionDescriptor();
                var m_Ref1 = new ActionReference();
                m_Ref1.putName(stringIDToTypeID('layer'), _directionValue + _gUID);
                m_Dsc1.putReference(stringIDToTypeID('null'), m_Ref1);
                var m_Dsc2 = new ActionDescriptor();
                m_Dsc2.putUnitDouble(stringIDToTypeID('opacity'), stringIDToTypeID('percentUnit'), 100);
                m_Dsc2.putUnitDouble(stringIDToTypeID('fillOpacity'), stringIDToTypeID('percentUnit'), 0);
                var m_Dsc3 = new ActionDescriptor();
                m_Dsc3.putUnitDouble(stringIDToTypeID('globalLightingAngle'), stringIDToTypeID('angleUnit'), 0);
                m_Dsc3.putUnitDouble(stringIDToTypeID('globalAltitude'), stringIDToTypeID('angleUnit'), 0);
                m_Dsc3.putUnitDouble(charIDToTypeID('Scl '), charIDToTypeID('#Prc'), _scale);
                var m_Dsc4 = new ActionDescriptor();
                m_Dsc4.putBoolean(stringIDToTypeID('enabled'), true);
                m_Dsc4.putEnumerated(stringIDToTypeID('highlightMode'), stringIDToTypeID('blendMode'), stringIDToTypeID('overlay'));
                var m_Dsc5 = new ActionDescriptor();
                m_Dsc5.putDouble(stringIDToTypeID('red'), m_HColor_X);
                m_Dsc5.putDouble(stringIDToTypeID('green'), m_HColor_Y);
                m_Dsc5.putDouble(stringIDToTypeID('blue'), m_HColor_Z);
                m_Dsc4.putObject(stringIDToTypeID('highlightColor'), stringIDToTypeID('RGBColor'), m_Dsc5);
                m_Dsc4.putUnitDouble(charIDToTypeID('hglO'), charIDToTypeID('#Prc'), _contrast);
                m_Dsc4.putEnumerated(stringIDToTypeID('shadowMode'), stringIDToTypeID('blendMode'), stringIDToTypeID('normal'));
                var m_Dsc6 = new ActionDescriptor();
                m_Dsc6.putDouble(stringIDToTypeID('red'), m_SColor_X);
                m_Dsc6.putDouble(stringIDToTypeID('green'), m_SColor_Y);
                m_Dsc6.putDouble(stringIDToTypeID('blue'), m_SColor_Z);
                m_Dsc4.putObject(stringIDToTypeID('shadowColor'), stringIDToTypeID('RGBColor'), m_Dsc6);
                m_Dsc4.putUnitDouble(charIDToTypeID('sdwO'), charIDToTypeID('#Prc'), _contrast);
                m_Dsc4.putEnumerated(stringIDToTypeID('bevelTechnique'), stringIDToTypeID('bevelTechnique'), _shape);

                if (_bevel == " + 1231975238 + @" || _bevel == " + 1333097542 + @" || _bevel == " + 1131704902 + @")
                {
                    m_Dsc4.putEnumerated(stringIDToTypeID('bevelStyle'), stringIDToTypeID('bevelEmbossStyle'), stringIDToTypeID('strokeEmboss'));
                }
                else
                {
                    m_Dsc4.putEnumerated(stringIDToTypeID('bevelStyle'), stringIDToTypeID('bevelEmbossStyle'), _bevel);
                }

                m_Dsc4.putBoolean(charIDToTypeID('uglg'), false);
                m_Dsc4.putUnitDouble(stringIDToTypeID('localLightingAngle'), stringIDToTypeID('angleUnit'), m_Angle);
                m_Dsc4.putUnitDouble(stringIDToTypeID('localLightingAltitude'), stringIDToTypeID('angleUnit'), m_Altitude);
                m_Dsc4.putUnitDouble(charIDToTypeID('srgR'), charIDToTypeID('#Prc'), _depth);
                m_Dsc4.putUnitDouble(stringIDToTypeID('blur'), stringIDToTypeID('pixelsUnit'), _size);
                m_Dsc4.putEnumerated(stringIDToTypeID('bevelDirection'), stringIDToTypeID('bevelEmbossStampStyle'), _slant);
                var m_Dsc7 = new ActionDescriptor();
                m_Dsc7.putString(stringIDToTypeID('name'), _curveType);
                m_Dsc4.putObject(stringIDToTypeID('transferSpec'), stringIDToTypeID('shapeCurveType'), m_Dsc7);
                m_Dsc4.putBoolean(stringIDToTypeID('antialiasGloss'), _antiAliasGloss);
                m_Dsc4.putUnitDouble(stringIDToTypeID('softness'), stringIDToTypeID('pixelsUnit'), _softness);
                m_Dsc4.putBoolean(stringIDToTypeID('useShape'), _useContour);

                var m_Dsc8 = new ActionDescriptor();

                if (_curve == 'Custom')
                {
                    m_Dsc8.putString(charIDToTypeID('Nm  '), _curve);
                }
                else
                {
                    m_Dsc8.putString(charIDToTypeID('Nm  '), _curve);
                }

                m_Dsc4.putObject(stringIDToTypeID('mappingShape'), stringIDToTypeID('shapeCurveType'), m_Dsc8);

                m_Dsc4.putBoolean(charIDToTypeID('AntA'), (_antiAlias == 1) ? true : false);
                m_Dsc4.putUnitDouble(stringIDToTypeID('inputRange'), stringIDToTypeID('percentUnit'), _fallOff);
                m_Dsc4.putBoolean(stringIDToTypeID('useTexture'), _useBump);
                m_Dsc3.putObject(stringIDToTypeID('bevelEmboss'), stringIDToTypeID('bevelEmboss'), m_Dsc4);

                if (m_bFillColor)
                {
                    var m_Dsc9 = new ActionDescriptor();
                    m_Dsc9.putBoolean(charIDToTypeID('enab'), m_bFillColor);
                    m_Dsc9.putEnumerated(stringIDToTypeID('mode'), stringIDToTypeID('blendMode'), stringIDToTypeID('normal'));
                    m_Dsc9.putUnitDouble(charIDToTypeID('Opct'), charIDToTypeID('#Prc'), _planeFill);
                    var m_Dsc10 = new ActionDescriptor();
                    m_Dsc10.putDouble(stringIDToTypeID('red'), 128);
                    m_Dsc10.putDouble(charIDToTypeID('Grn '), 128);
                    m_Dsc10.putDouble(stringIDToTypeID('blue'), 128);
                    m_Dsc9.putObject(stringIDToTypeID('color'), stringIDToTypeID('RGBColor'), m_Dsc10);
                    m_Dsc3.putObject(stringIDToTypeID('solidFill'), stringIDToTypeID('solidFill'), m_Dsc9);
                }

                var m_bStroke = true;
                if (m_bStroke)
                {
                    var m_Dsc15 = new ActionDescriptor();
                    m_Dsc15.putBoolean(charIDToTypeID('enab'), m_bStroke);
                    m_Dsc15.putEnumerated(stringIDToTypeID('style'), stringIDToTypeID('frameStyle'), _bevel);
                    m_Dsc15.putEnumerated(stringIDToTypeID('paintType'), stringIDToTypeID('frameFill'), stringIDToTypeID('solidColor'));
                    m_Dsc15.putEnumerated(stringIDToTypeID('mode'), stringIDToTypeID('blendMode'), stringIDToTypeID('normal'));
                    m_Dsc15.putUnitDouble(charIDToTypeID('Opct'), charIDToTypeID('#Prc'), 0);
                    m_Dsc15.putUnitDouble(charIDToTypeID('Sz  '), charIDToTypeID('#Pxl'), _size + 10);
                    var m_Dsc16 = new ActionDescriptor();
                    m_Dsc16.putDouble(charIDToTypeID('Rd  '), 128);
                    m_Dsc16.putDouble(charIDToTypeID('Grn '), 128);
                    m_Dsc16.putDouble(charIDToTypeID('Bl  '), 128);
                    m_Dsc15.putObject(stringIDToTypeID('color'), stringIDToTypeID('RGBColor'), m_Dsc16);
                    m_Dsc3.putObject(stringIDToTypeID('frameFX'), stringIDToTypeID('frameFX'), m_Dsc15);
                }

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
        /// Runs the baked script for a single direction: it sends the enum's name as _direction and
        /// its integer value as _directionValue. The name picks the colors and light angle, so it
        /// must spell one of 'Top', 'Bottom', 'Right', 'Left' or 'Front'; any other name leaves
        /// everything at zero. The integer becomes the start of the layer name, so it has to match
        /// the number that ApplyNormalPropertiesJS uses for the same direction's layer (Front 4,
        /// Left 3, Right 2, Bottom 1, Top 0). The script text is rebuilt on every call, so it
        /// always carries the object's current field values.
        /// </summary>
        private void SetDirectionalBevel(ENormalDirection _direction)
        {
            // The call is placed before the appended function definition; this works because
            // JavaScript hoists function declarations to the top of the script. The script's true
            // or false result is not read here.
            App.DoJavaScript(
                "SetDirectionalBevel('" + _direction.ToString() + "', " + (int)_direction + "); " + SetDirectionalBevelJS(), null, null
                );
        }

        /// <summary>
        /// Returns, without running it, a script that calls the baked SetDirectionalBevel once for
        /// each of the five direction layers, followed by one copy of the definition. The caller
        /// has to run this text for any layer to change. Each call targets a different layer,
        /// "4"+GUID through "0"+GUID, so all five receive the same field values and differ only in
        /// their direction-based colors and angles. The true or false result of each call is
        /// ignored, so a failure on one layer does not stop the ones after it.
        /// </summary>
        private String ApplyNormalPropertiesJS()
        {
            // Each number here is both the layer-name prefix and the _directionValue argument,
            // while the quoted word picks the color branch. Front is the only direction that turns
            // the solid fill on in Normal mode, so it alone uses m_PlaneFill.
            return
                "SetDirectionalBevel('Front', 4); SetDirectionalBevel('Left', 3); SetDirectionalBevel('Right', 2); " +
                   "SetDirectionalBevel('Bottom', 1); SetDirectionalBevel('Top', 0); " + 
                SetDirectionalBevelJS();
        }
    }
}
