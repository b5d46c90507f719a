// Stand-in for the SVG renderer of the DotNetProjects.SVGImage package, which the registry does not serve:
// the control keeps the path of its image in Source and draws nothing.
using System.Windows.Controls;

namespace SVGImage.SVG
{
    /// <summary>
    /// Draws nothing, unlike the package's control, which renders the image.
    /// </summary>
    public class SVGImage : Control
    {
        public string Source { get; set; }
    }
}
