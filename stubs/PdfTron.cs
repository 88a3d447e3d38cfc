// Stand-in for the PDFTron SDK, whose libraries and licence cannot be had here. The licence check
// IsValid always refuses, so PreviewControl never makes a PDFViewCtrl; the viewer's members exist
// only so the code that names them compiles.
using System;
using System.Windows.Forms;

namespace BookBrowser
{
    public static class PdfTron
    {
        public static bool IsValid()
        {
            return false;
        }
    }

    public class PDFViewCtrl
    {
        public enum PagePresentationMode { e_single_page, e_single_continuous, e_facing, e_facing_continuous }
        public enum PageViewMode { e_fit_page, e_fit_width }

        public Control m_pdfView;
        public string m_filename;

        public void ShowNavPanel(bool show) { throw new NotSupportedException(); }
        public void SetPagePresentation(PagePresentationMode mode) { throw new NotSupportedException(); }
        public void SetDoc(string filename) { throw new NotSupportedException(); }
        public void SetCurrentPage(int page) { throw new NotSupportedException(); }
        public void Rotate(int degrees) { throw new NotSupportedException(); }
        public void SetPageViewMode(PageViewMode mode) { throw new NotSupportedException(); }
        public double GetZoom() { throw new NotSupportedException(); }
    }
}
