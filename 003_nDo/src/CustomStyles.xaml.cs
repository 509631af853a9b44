/*
 * Event handlers for the styled controls push edited values back to their bound source objects and
 * refresh the previewer window. Slider clicks and text box focus loss both commit through the
 * slider's Value binding and re-render the source unless the bound property is an opacity or
 * ZFactor. Slider value changes adjust tick spacing from the Ctrl, Shift and Alt keys. Checkboxes
 * toggle sculpt and zip modes on a NormalObject. The context-menu handler builds an editor view
 * for a layer, making it active in the wrapped application and then restoring the layer that was
 * active before.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using EllaLor;
using nDo.AmbientOcclusion;
namespace nDo
{
    public partial class CustomStyles
    {
        /// <summary>
        /// Commits the slider's value to its source at once rather than waiting for the binding's
        /// own update trigger, then refreshes the previewer.
        /// </summary>
        private void SliderClicked(object sender, MouseButtonEventArgs e)
        {
            UpdateBindingSource((Slider)sender, Slider.ValueProperty);
            Data.PreviewerWindow.PropageateToPrevewier();
        }

        private void SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider s = sender as Slider;
            // While Ctrl is held only the tick spacing changes and the value is left unsnapped.
            // Examples: range 256 gives 256 % 16 == 0, so 8; range 999 gives 10, then 100; range
            // 250 starts at 10 but is forced to 8; range 16 starts at 8 but is forced to 4.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                var max = s.Maximum;
                var min = s.Minimum;
                var range = max - min;
                double tick = ((range % 16) == 0) ? 8 : 10;
                if (range == 999)
                {
                    tick *= 10;
                }
                else if (range == 250)
                {
                    tick = 8;
                }
                else if (range == 16)
                {
                    tick = 4;
                }
                else if (range == 10)
                {
                    tick = 0.5;
                }
                // Shift doubles and Alt halves the tick. If both are held, Shift wins, so 8
                // becomes 16.
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    tick *= 2;
                }
                else if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
                {
                    tick /= 2;
                }
                s.TickFrequency = tick;
                return;
            }

            // Sliders with Maximum 10 step by 0.1, and the value is rounded to one decimal by
            // formatting and parsing, e.g. 3.14159 becomes "3.1" and then 3.1. Setting Value
            // raises this event again, but the value is already rounded by then, so it settles.
            if (s.Maximum == 10)
            {
                s.TickFrequency = 0.1;
                s.Value = Double.Parse(string.Format("{0:0.0}", s.Value));
            }
            else
            {
                s.TickFrequency = 1;
            }
        }

        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            UIElement element = e.OriginalSource as UIElement;
            // Return moves focus away from the text box, so its lost-focus commit runs instead of
            // the key being typed.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Last));
            }
        }

        private void TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // The text box's binding has a Slider as its DataItem, so its text is committed by
            // updating that slider's Value binding.
            UpdateParentBindingSource((TextBox)sender, TextBox.TextProperty);
            Data.PreviewerWindow.PropageateToPrevewier();
        }

        private void ButtonCheckBoxClick(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            NormalObject normalObject = checkBox.DataContext as NormalObject;

            // Only checkboxes named "Sculpt" or "Zip" do anything here; any other name is ignored.
            if (checkBox.Name == "Sculpt")
            {
                if (checkBox.IsChecked.Value)
                {
                    normalObject.EnterSculptMode();
                    // Entering sculpt mode starts the executable found under the wrapper's
                    // application path and selects the paintbrush tool. Leaving it gives the main
                    // window a fresh Layer(false) as DataContext.
                    Process.Start(EvvezoPSWrapper.App.Path + "/Photoshop.exe");
                    PhotoshopCustomFunctions.SelectTool("paintbrushTool");
                }
                else
                {
                    normalObject.ExitSculptMode();
                    CWindowFunctions.mainWindow.DataContext = new Layer(false);
                }
                Data.PreviewerWindow.PropageateToPrevewier();

            }
            else if (checkBox.Name == "Zip")
            {
                if (checkBox.IsChecked.Value)
                {
                    // Zip mode refreshes the previewer only when it is entered, not when it is
                    // left.
                    normalObject.EnterZipMode();
                    Data.PreviewerWindow.PropageateToPrevewier();
                }
                else
                {
                    normalObject.ExitZipMode();
                }
            }
        }
        private void ListBoxItemButtonClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            Layer layer = button.DataContext as Layer;
            layer.MakeActive();
            CWindowFunctions.ReloadUI();
        }

        private void UpdateParentBindingSource(dynamic _uiElement, DependencyProperty _property)
        {
            BindingExpression bindingExpression = _uiElement.GetBindingExpression(_property);
            var slider = bindingExpression.DataItem as Slider;
            UpdateBindingSource(slider, Slider.ValueProperty);
        }

        /// <summary>
        /// Compares the target property's string form with the source property's current value.
        /// Only when the source value is not null and the two differ does it push to the source and
        /// call Render through dynamic dispatch. Any exception from Render is swallowed, including
        /// the one thrown when the source has no Render member.
        /// </summary>
        private void UpdateBindingSource(dynamic _uiElement, DependencyProperty _property)
        {
            //try to retrieve the binding expression
            BindingExpression bindingExpression = _uiElement.GetBindingExpression(_property);

            //get the binding value
            dynamic sourceObject;
            var boundValue = GetBindingValue(bindingExpression, out sourceObject);

            //do the update only if there's a real change
            if (boundValue != null && _uiElement.GetValue(_property).ToString() != boundValue.ToString())
            {
                bindingExpression.UpdateSource();

                var propertyName = bindingExpression.ParentBinding.Path.Path;
                // Changes to Opacity, FillOpacity and ZFactor are written to the source without a
                // re-render.
                if (propertyName != "Opacity" && 
                    propertyName != "FillOpacity" &&
                    propertyName != "ZFactor")
                {
                    try
                    {
                        sourceObject.Render();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Reads the bound value by reflection, using the runtime type of the binding's DataItem
        /// and the path string as a property name. If the path does not name one public property of
        /// that type, propertyInfo is null, the call throws, and null is returned. The out
        /// parameter is still set to the DataItem.
        /// </summary>
        private object GetBindingValue(BindingExpression _bindingExpression, out dynamic _sourceObject)
        {
            //get the source object
             _sourceObject = _bindingExpression.DataItem;

            //resolve the source object’s properties using reflection
            Type type = _sourceObject.GetType();
            string propertyName = _bindingExpression.ParentBinding.Path.Path;
            var propertyInfo = type.GetProperty(propertyName);
            try
            {
                return propertyInfo.GetValue(_sourceObject, null);
            }
            catch (Exception)
            {
                return null;
            }
            
        }
        private void CheckBoxClick(object sender, RoutedEventArgs e)
        {
            Data.PreviewerWindow.PropageateToPrevewier();
            // Marking the event handled keeps ancestor click handlers from running.
            e.Handled = true; // Do not propagate event upwards
        }

        private void ListBoxButtonContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            Button button = sender as Button;
            Layer layer = button.DataContext as Layer;
            // The document's active layer is saved before MakeActive, because the views below are
            // built from document.ActiveLayer. It is restored at the end.
            dynamic document = EvvezoPSWrapper.App.ActiveDocument;
            dynamic activeLayer = document.ActiveLayer;
            layer.MakeActive();
            
            var contextMenu = button.ContextMenu;
            // The menu is cleared and made visible on every opening so its contents always match
            // the layer that was right-clicked.
            contextMenu.Items.Clear();
            contextMenu.Visibility = Visibility.Visible;
            var menuItem = new MenuItem
            {
                StaysOpenOnClick = true,
                MaxHeight = 320, // NB! Change this value if the layer UI size changes!.
                MinWidth = 256
            };
            // Path, shape and open variants get a NormalView with dropdowns and the scroll bar
            // hidden. Ambient occlusion gets its own view. Containers and groups get a
            // LayerSetView with a fixed-height item style, looked up from the button's window
            // resources. Any other root type hides the menu.
            switch (layer.RootType)
            {
                case ERootType.PathClosed:
                case ERootType.CLOSED_BYPASS:
                case ERootType.CLOSED_INHERIT:
                case ERootType.Shape:
                case ERootType.CLOSED_SOLID_BYPASS:
                case ERootType.CLOSED_SOLID_INHERIT:
                case ERootType.PathOpen:
                case ERootType.OPEN_BYPASS:
                case ERootType.OPEN_INHERIT:
                    var normalObject = new NormalObject(document.ActiveLayer);
                    var normalView = new NormalView(normalObject);
                    normalView.Dropdowns.Visibility = Visibility.Collapsed;
                    normalView.ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    menuItem.Header = normalView;
                    menuItem.Margin = new Thickness(0, 8, 8, 0);
                    contextMenu.Items.Add(menuItem);
                    break;
                case ERootType.AmbientOcclusion:
                    var ambientOcclusionObject = new AmbientOcclusionObject(document.ActiveLayer);
                    var ambientOcclusionView = new AmbientOcclusionView(ambientOcclusionObject);
                    menuItem.Header = ambientOcclusionView;
                    contextMenu.Items.Add(menuItem);
                    break;
                case ERootType.NormalContainer:
                case ERootType.COLOR_SET_BYPASS:
                case ERootType.Group:
                case ERootType.SELECT_SET_BYPASS:
                case ERootType.AmbientOcclusionContainer:
                    var layerSetView = new LayerSetView();
                    layerSetView.LayoutRoot.ItemsSource = new ObservableLayerSet();
                    var window = Window.GetWindow(button);
                    layerSetView.LayoutRoot.ItemContainerStyle = (Style)window.FindResource("LayerListBoxItemFixedHeight");
                    menuItem.Header = layerSetView;
                    menuItem.Margin = new Thickness(0, 8, 0, 8);
                    contextMenu.Items.Add(menuItem);
                    break;
                default:
                    contextMenu.Visibility = Visibility.Hidden;
                    break;
            }
            // Restores the previously active layer, so opening the menu does not leave the
            // right-clicked layer active in the document.
            document.ActiveLayer = activeLayer;
        }
    }
}
