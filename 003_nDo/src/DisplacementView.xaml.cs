/*
 * Drives the displacement detail controls, where a master slider spreads fill opacity across a
 * stack of height layers, both in the host document and in a list of per-layer sliders. Pressing
 * the master slider stores its value; releasing it runs EnhanceDetail only if the value changed,
 * then refreshes the previewer. While the value changes, UpdateSliders mirrors the same shifting
 * math on the list's sliders without touching the document. Changing the curve reruns the script,
 * the slider update and the refresh.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using nDo.Properties;
using System.Text.RegularExpressions;

namespace nDo
{
	public partial class DisplacementView : UserControl
	{
        /// <summary>
        /// Master slider value at mouse down, compared on release to skip the script when nothing
        /// moved.
        /// </summary>
        private double m_MouseDownValue;
		public DisplacementView()
		{
			InitializeComponent();
		}

        private void EnhanceDetail(double value, string curve)
        {
            // The value uses the invariant culture so the script always sees a '.' decimal point,
            // since a comma would split it into two arguments. The call precedes the function
            // declarations, which works because they are hoisted. With nine layers, Gaussian and
            // value 50: position 4.5, index 4, remainder 0.5; layer 0 gets 72 - (72-90)*0.5 = 81,
            // layers 1 to 4 get 93.5, 98, 99.5 and 100, layers 5 to 8 get 0, and the closing step
            // sets layer 4 to 100*(1-0.5) = 50.
            string javascript = @"
enhanceDetail(" + value.ToString(CultureInfo.InvariantCulture) + ", '" + EscapeJavaScript(curve) + @"');
function enhanceDetail(value, curve)
{
	var layers = activeDocument.layerSets['DISPLACEMENT'].layers;
	var numOfElements = layers.length;
    
    var heightElementOpacity;

    switch(curve)
    {
        case 'Gaussian':
            heightElementOpacity = [2, 5, 18, 49, 72, 90, 97, 99, 100];
            break;
        case 'Slope':
            heightElementOpacity = [1, 2, 4, 8, 16, 32, 48, 64, 100];
            break;
    }

	var heightElementName = ['Very Fine Height', 'Fine Height', 'Medium Fine Height', 'Medium Height', 'Medium Large Height', 'Large Height', 'Very Large Height', 'Extreme Height', 'Ultra Extreme Height'];

	var position = value/(100/numOfElements);
	var index = Math.floor(position);
	var remainder =  position-index;

	for(var i = 0; i < numOfElements; i++)
	{
		if(i + index < numOfElements)
		{
			heightElementOpacity[i] = heightElementOpacity[i + index];
			
			if(i + index + 1 < numOfElements) 
			{
				heightElementOpacity[i] -= (heightElementOpacity[i + index] - heightElementOpacity[i + index + 1])*(remainder); 
			}
		}
		else
		{
			heightElementOpacity[i] = 0;
		}
	
		setFillOpacity(heightElementOpacity[i], heightElementName[i]);
	}

    var idx = numOfElements - index - 1;
	var opacity = heightElementOpacity[idx]*(1 - remainder);
	if(idx < 0) setFillOpacity(100, heightElementName[0]);
	else if(idx != 0) setFillOpacity(opacity, heightElementName[idx]);

    setLevelsToAuto('Overall Contrast');
}

function setFillOpacity(fillOpacity, name) {
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putName( stringIDToTypeID( 'layer' ), name );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	var dsc2 = new ActionDescriptor();
	dsc2.putUnitDouble( stringIDToTypeID( 'fillOpacity' ), stringIDToTypeID( 'percentUnit' ), fillOpacity );
	dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function setLevelsToAuto(name) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putName( stringIDToTypeID( 'adjustmentLayer' ), name );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	var m_Dsc2 = new ActionDescriptor();
	var m_Lst1 = new ActionList();
	var m_Dsc3 = new ActionDescriptor();
	var m_Ref2 = new ActionReference();
	m_Ref2.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'channel' ), stringIDToTypeID( 'composite' ) );
	m_Dsc3.putReference( stringIDToTypeID( 'channel' ), m_Ref2 );
	m_Dsc3.putBoolean( stringIDToTypeID( 'auto' ), true );
	m_Lst1.putObject( stringIDToTypeID( 'levelsAdjustment' ), m_Dsc3 );
	m_Dsc2.putList( stringIDToTypeID( 'adjustment' ), m_Lst1 );
	m_Dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'levels' ), m_Dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'set' ), m_Dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		alert(e.toString());
		return false;
	}
}
            ";

            // Line breaks and tabs become spaces before escaping so the script fits one
            // double-quoted string argument; suspendHistory then runs it as a single history step
            // named 'Enhance Displacement Detail'.
            string historyJavascript = "activeDocument.suspendHistory(\"Enhance Displacement Detail\",\"" + EscapeJavaScript(Regex.Replace(javascript, "[\n\r\t]", " ")) + "\");";
            // When the wrapper's version string starts with '9', the plain script runs without the
            // history wrapper.
            EllaLor.EvvezoPSWrapper.App.DoJavaScript(EllaLor.EvvezoPSWrapper.Version.ToString().StartsWith("9") ? javascript : historyJavascript, null, null);
        }

        private static string EscapeJavaScript(string text)
        {
            if (text == null)
                return string.Empty;

            // Backslashes are doubled first so the backslashes added by the later replacements are
            // not doubled again; for example it's becomes it\'s and a line break becomes \n.
            return text.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        private void Slider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var slider = sender as Slider;
            var currentValue = slider.Value;

            // A click that leaves the value unchanged runs neither the script nor the previewer
            // refresh.
            if (currentValue != m_MouseDownValue)
            {
                EnhanceDetail(currentValue, Settings.Default.TweakingCurve);
                Data.PreviewerWindow.PropageateToPrevewier();
            }
        }

        private void UpdateSliders(double value)
        {
            // Reads the list through the main window's DisplacementView and uses its item count as
            // the layer count, in place of the document's layer set.
            var listBox = CWindowFunctions.mainWindow.DisplacementView.LayoutRoot;

            var numOfElements = listBox.Items.Count;
            double[] heightElementOpacity = null;

            switch (Settings.Default.TweakingCurve)
            {
                case "Gaussian":
                    heightElementOpacity = new double[] { 2, 5, 18, 49, 72, 90, 97, 99, 100 };
                    break;
                case "Slope":
                    heightElementOpacity = new double[] { 1, 2, 4, 8, 16, 32, 48, 64, 100 };

                    break;
            }

            // Same shifting as the script: each slider takes the curve value index places further
            // on, interpolated toward the next one by remainder, and sliders shifted past the end
            // drop to 0.
            var position = value / (100.0 / numOfElements);
            int index = (int)Math.Floor(position);
            var remainder = position - index;

            for (var i = 0; i < numOfElements; i++)
            {
                var item = listBox.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                var slider = FindFirstElementInVisualTree<Slider>(item);

                if (i + index < numOfElements)
                {
                    // Entries are overwritten in place in rising order, and i + index and i +
                    // index + 1 are never below i, so the reads always see unmodified curve
                    // values.
                    heightElementOpacity[i] = heightElementOpacity[i + index];

                    if (i + index + 1 < numOfElements)
                    {
                        heightElementOpacity[i] -= (heightElementOpacity[i + index] - heightElementOpacity[i + index + 1]) * (remainder);
                    }
                }
                else
                {
                    heightElementOpacity[i] = 0;
                }

                // Any exception while setting a slider is discarded so the remaining sliders still
                // update.
                try
                {
                    slider.Value = Math.Round(heightElementOpacity[i]);
                }
                catch (Exception)
                {
                }
            }

            // idx is the highest layer that still holds a shifted value; it is faded by 1 -
            // remainder, left alone when it is 0, and when idx is negative (value 100) the first
            // slider is set to 100.
            var idx = numOfElements - index - 1;
            if (idx >= 0)
            {
                var item = listBox.ItemContainerGenerator.ContainerFromIndex(idx) as ListBoxItem;
                var slider = FindFirstElementInVisualTree<Slider>(item);
                if (idx != 0)
                {
                    slider.Value = Math.Round(heightElementOpacity[idx] * (1 - remainder));
                }
            }
            else
            {
                var item = listBox.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                var slider = FindFirstElementInVisualTree<Slider>(item);
                slider.Value = 100;
            }
        }

        private void DisplacementSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var slider = sender as Slider;

            // Runs on every change during a drag and updates only the list; the document changes
            // on release.
            UpdateSliders(slider.Value);
        }

        private T FindFirstElementInVisualTree<T>(DependencyObject parentElement) where T : DependencyObject
        {
            // Depth-first search: each child is tested before its own children, so the first match
            // in child order is returned; a leaf or a tree with no match yields null.
            var count = VisualTreeHelper.GetChildrenCount(parentElement);
            if (count == 0)
                return null;

            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parentElement, i);

                if (child != null && child is T)
                {
                    return (T)child;
                }

                var result = FindFirstElementInVisualTree<T>(child);
                if (result != null)
                    return result;
            }
            return null;
        }

        private void DisplacementSlider_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var slider = sender as Slider;
            m_MouseDownValue = slider.Value;
        }

        private void Curve_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Skips the update while DisplacementSlider is not yet assigned.
                if (DisplacementSlider != null)
                {
                    var currentValue = DisplacementSlider.Value;

                    EnhanceDetail(currentValue, Settings.Default.TweakingCurve);
                    UpdateSliders(currentValue);
                    Data.PreviewerWindow.PropageateToPrevewier();
                }
            }
            catch (Exception exception)
            {
                // Failures are logged through the shared callback logger instead of being
                // rethrown.
                EllaLor.CEHWindowUtils.m_CallbackLogger.EHError(exception.ToString());
            }
           
        }
    }
}
