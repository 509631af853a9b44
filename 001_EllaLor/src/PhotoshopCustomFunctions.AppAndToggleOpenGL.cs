/*
 * Builds an ExtendScript snippet that sets the application's 'CchP' property with openglEnabled
 * and a 58 percent 'MmrU' value, then runs it through a lazily cached dynamic application object.
 * Success means only that no exception was thrown.
 */
using System;
using System.Windows;
using Microsoft.Win32;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// All static members of this class share the application object stored in m_App.
        /// </summary>
        private static dynamic App
        {
            get
            {
                // The application object is fetched once and cached; if the connection fails, the
                // next access asks again.
                if (m_App == null)
                {
                    m_App = EvvezoPSWrapper.App;
                }

                return m_App;
            }
        }

        // Return Success
        public static bool ToggleOpenGL(bool toggle)
        {
            // The flag is spliced in lowercased because bool.ToString gives "True" and "False",
            // which are not JavaScript literals. DialogModes.NO runs the action without showing a
            // dialog.
            string jsxsrc =
            @"
                var idsetd = charIDToTypeID( 'setd' );
                var desc3 = new ActionDescriptor();
                var idnull = charIDToTypeID( 'null' );
                var ref2 = new ActionReference();
                var idPrpr = charIDToTypeID( 'Prpr' );
                var idCchP = charIDToTypeID( 'CchP' );
                ref2.putProperty( idPrpr, idCchP );
                var idcapp = charIDToTypeID( 'capp' );
                var idOrdn = charIDToTypeID( 'Ordn' );
                var idTrgt = charIDToTypeID( 'Trgt' );
                ref2.putEnumerated( idcapp, idOrdn, idTrgt );
                desc3.putReference( idnull, ref2 );
                var idT = charIDToTypeID( 'T   ' );
                var desc4 = new ActionDescriptor();
                var idMmrU = charIDToTypeID( 'MmrU' );
                var idPrc = charIDToTypeID( '#Prc' );
                desc4.putUnitDouble( idMmrU, idPrc, 58.000000 );
                var idopenglEnabled = stringIDToTypeID( 'openglEnabled' );
                desc4.putBoolean( idopenglEnabled, " + toggle.ToString().ToLower() + @" );
                var idCchP = charIDToTypeID( 'CchP' );
                desc3.putObject( idT, idCchP, desc4 );
                executeAction( idsetd, desc3, DialogModes.NO );
            ";
            try
            {
                // Any exception is turned into false rather than thrown, including one raised
                // while fetching App. The script's own return value is ignored.
                App.DoJavaScript(jsxsrc, null, null);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
