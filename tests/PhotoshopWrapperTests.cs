/*
 * Checks EvvezoPSWrapper against Photoshop.Application objects. It covers connecting, creating
 * host objects, counting open documents and their channel depth, and storing a context filename in
 * the active document's Info.Instructions. WriteToPreviewerCache then uses that filename to name a
 * Targa export sent through DoJavaScript. Each test calls Photoshop.Application.Reset first, so
 * documents and recorded calls from an earlier test do not count; the second test relies on this
 * when it expects zero open documents.
 */
using System.Linq;
using EllaLor;
using Xunit;

namespace Tests
{
    public class PhotoshopWrapperTests
    {
        [Fact]
        public void AppConnectsThroughTheVersionSuffix()
        {
            Photoshop.Application.Reset();
            dynamic App = EvvezoPSWrapper.App;
            Assert.Equal("15.0.0", (string)App.Version);
            Assert.Equal(80, (int)EvvezoPSWrapper.Version);
            Assert.IsType<Photoshop.ActionDescriptor>(EvvezoPSWrapper.GetActionDescriptor());
            Assert.IsType<Photoshop.PhotoshopSaveOptions>(EvvezoPSWrapper.GetPhotoshopSaveOptions());
        }

        [Fact]
        public void OpenDocumentsCountsWhatIsOpen()
        {
            Photoshop.Application.Reset();
            Assert.Equal(0, EvvezoPSWrapper.OpenDocuments());
            // Has8BitChannel is false with no document and true after the default 8-bit document.
            // It is false again once a 16-bit document is added, so it does not merely ask whether
            // any open document is 8-bit.
            Assert.False(EvvezoPSWrapper.Has8BitChannel());

            var Documents = new Photoshop.Application().Documents;
            Documents.Add(512, 512, 72, "First");
            Assert.True(EvvezoPSWrapper.Has8BitChannel());
            Documents.Add(256, 256, 72, "Second", BitsPerChannel: 16);
            Assert.Equal(2, EvvezoPSWrapper.OpenDocuments());
            Assert.False(EvvezoPSWrapper.Has8BitChannel());
        }

        [Fact]
        public void ContextFilenameRoundTripsAndNamesTheCacheExport()
        {
            Photoshop.Application.Reset();
            Assert.Equal("", EvvezoPSWrapper.WriteToPreviewerCache(@"C:\nDo\cache", "_n"));

            var Document = new Photoshop.Application().Documents.Add(512, 512, 72, "Doc");
            Assert.True(EvvezoPSWrapper.SetContextFilename("context_7"));
            Assert.Equal("context_7", Document.Info.Instructions);
            Assert.Equal("context_7", EvvezoPSWrapper.GetContextFilename());

            Assert.Equal(@"C:\nDo\cache\context_7_n.tga", EvvezoPSWrapper.WriteToPreviewerCache(@"C:\nDo\cache", "_n"));
            Photoshop.HostCall Export = Photoshop.Application.Calls.Single();
            Assert.Equal("DoJavaScript", Export.Kind);
            // Backslashes in the cache path become forward slashes inside the script, while the
            // returned path keeps them.
            Assert.Contains("activeDocument.saveAs(new File('C:/nDo/cache/context_7_n.tga'), new TargaSaveOptions(), true, null);", Export.Script);

            Assert.True(EvvezoPSWrapper.SetContextFilename("it's"));
            Assert.Equal(@"C:\nDo\cache\it's_n.tga", EvvezoPSWrapper.WriteToPreviewerCache(@"C:\nDo\cache", "_n"));
            // A quote in the context name is escaped with a backslash inside the JavaScript string
            // literal, while the returned path keeps it unescaped.
            Assert.Contains("new File('C:/nDo/cache/it\\'s_n.tga')", Photoshop.Application.Calls.Last().Script);
        }
    }
}
